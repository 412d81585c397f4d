/*
 * Exercises the connector service in several ways. It runs the executable on a script file and
 * reads the exit code and console output, and it starts the service object with no licence. It
 * also calls ScriptAdapter's Command, Query and Execute and the private uploadFile against the
 * server from PlatformFixture. The constructor registers three more scripts on the shared server.
 * SAVE and LIST load the contracts assembly so they can cast Entity and Parameters to its types.
 * Options supplies the server address and credentials that the adapter calls need.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using LanveVel.Connector.Contracts;
using LanveVel.Connector.Service;
using LanveVel.Scripting.Core.Contracts;
using NLog;
using Xunit;

namespace LanveVel.Tests
{
    // The program (003): script mode, the service's start without its licence, and what the hub
    // handlers call behind the licence (ScriptAdapter, uploadFile) against the platform stand-in.
    [Collection("NLog")]
    public class ConnectorServiceTests : IClassFixture<PlatformFixture>
    {
        /// <summary>
        /// This folder is both the adapter's folder list and the working directory for the
        /// executable, so the executable must sit in the test output folder.
        /// </summary>
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        private readonly PlatformFixture _platform;
        private readonly LanveVel.Connector.ScriptAdapter.ScriptAdapter _adapter = new LanveVel.Connector.ScriptAdapter.ScriptAdapter(new[] { Folder });
        private readonly Logger _logger = LogManager.GetLogger("test");

        public ConnectorServiceTests(PlatformFixture platform)
        {
            _platform = platform;
            // xUnit builds a new instance for each test, so these AddScript calls run again for
            // the same codes before every test.
            const string contracts = "#r \"LanveVel.Connector.Contracts.dll\"\nusing LanveVel.Connector.Contracts;\n";
            // SAVE builds "<Reference> by <Username>: <Data>", e.g. "first by clerk: order 7" for
            // the first operation below.
            platform.Server.AddScript("SAVE", contracts + "var batch = (CommandToBatchObject)Entity;\nnew ScriptResponse { Message = ((OperationObject)Parameters[\"Operation\"]).Reference + \" by \" + batch.Context.Username + \": \" + batch.Data }");
            platform.Server.AddScript("FAIL", "throw new Exception(\"stock too low\");");
            platform.Server.AddScript("LIST", contracts + "new ScriptResponse { Result = new QueryResult { Headers = new[] { \"Key\" }, Data = new object[,] { { ((QuerySettings)Entity).Key } }, NumberOfRecords = 1 } }");
        }

        /// <summary>
        /// This is a property, so each access builds a new dictionary.
        /// </summary>
        private Dictionary<string, object> Options => new Dictionary<string, object> { ["ServerEndpoint"] = _platform.Address, ["ConnectorUser"] = PlatformFixture.User, ["ConnectorUserPassword"] = PlatformFixture.Password };

        private static Tuple<int, string> RunProgram(string script)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csx");
            File.WriteAllText(path, script);
            // After the script path come the JSON texts {} and "world". The escaping keeps the
            // inner quotes, so the script sees Entity as world and prints hello world.
            var start = new ProcessStartInfo("mono", "LanveVel.Connector.Service.exe \"" + path + "\" \"{}\" \"\\\"world\\\"\"") { WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return Tuple.Create(process.ExitCode, output);
            }
        }

        [Fact]
        public void ScriptModeExitsWithTheScriptsStatus()
        {
            var ok = RunProgram("new ScriptResponse { Message = \"hello \" + Entity }");
            Assert.Equal(0, ok.Item1);
            Assert.Contains("OK: hello world", ok.Item2);
            var broken = RunProgram("this is not C#");
            Assert.Equal(255, broken.Item1);
            Assert.Contains("ScriptException", broken.Item2);
        }

        [Fact]
        public void ServiceStartWithoutLicenceLogsAndReturns()
        {
            var memory = AuthenticatorAndLoggerTests.CaptureLogs("${message}");
            try
            {
                // With null arguments Start finds no licence, logs that and returns without
                // throwing. Stop still writes its message as the last log entry.
                var connector = new LanveVelConnector(null, null, null);
                connector.Start();
                connector.Stop();
                Assert.Contains("License file not found!", memory.Logs);
                Assert.Equal("Stoping service.", memory.Logs.Last());
            }
            finally { LogManager.Configuration = null; }
        }

        [Fact]
        public void CommandReturnsTheResultsAskedForAndStopsAtAFailure()
        {
            var context = new ContextDataObject { Tenant = "acme", Username = "clerk" };
            var operations = new List<OperationObject>
            {
                new OperationObject { Reference = "first", Script = "SAVE", ReturnInResponse = true },
                new OperationObject { Reference = "second", Script = "SAVE" },
            };
            // Only operations with ReturnInResponse set appear in Result, keyed by Reference. That
            // is why "second" is left out.
            var response = _adapter.Command(_logger, context, operations, "order 7", Options);
            Assert.Equal(ResponseStatus.OK, response.StatusCode);
            var result = (IDictionary<string, object>)response.Result;
            Assert.Equal("first", result.Keys.Single());
            Assert.Equal("first by clerk: order 7", ((LanveVel.Scripting.Engine.Contracts.ResponseResult)result["first"]).Message);

            operations.Add(new OperationObject { Reference = "third", Script = "FAIL" });
            // Adding FAIL turns the whole command into GENERIC_EXCEPTION carrying the thrown
            // message, even though the two SAVE operations come first.
            var failed = _adapter.Command(_logger, context, operations, null, Options);
            Assert.Equal(new[] { ResponseStatus.GENERIC_EXCEPTION, "stock too low" }, new[] { failed.StatusCode, failed.StatusMessage });
        }

        [Fact]
        public void QueryReturnsTheScriptsQueryResult()
        {
            // The Query field names the script to run. The script receives the JSON as
            // QuerySettings, and LIST puts its Key into the single data cell.
            var response = _adapter.Query(_logger, new ContextDataObject { Tenant = "acme" }, "{\"Query\":\"LIST\",\"Key\":\"K1\"}", Options);
            Assert.Equal(ResponseStatus.OK, response.StatusCode);
            Assert.Equal("K1", ((QueryResult)response.Result).Data[0, 0]);
        }

        [Fact]
        public void HubExecuteDownloadsAndRunsTheScript()
        {
            // Execute takes the server address and credentials from ContextData.Api, downloads
            // HELLO and runs it with the entity "world".
            var context = new ContextData { Tenant = Guid.NewGuid(), Api = new ContextDataApi { Endpoint = _platform.Address, Email = PlatformFixture.User, Password = PlatformFixture.Password } };
            var response = _adapter.Execute(_logger, "HELLO", 1, context, "world", null);
            Assert.Equal(new[] { "OK", "hello world" }, new[] { response.StatusCode, response.StatusMessage });
        }

        [Fact]
        public void PullUploadsTheFileWithTheDecryptedAuthorizationCode()
        {
            // A real token from the server is encrypted in the platform's form and recovered
            // through GetDecryptedAuthorizationCode. The upload therefore uses the same token as
            // the download check below.
            string token = LanveVel.Connector.PlatformApi.Authentication.OAuthClient.getToken(_platform.Address, PlatformFixture.User, PlatformFixture.Password);
            var context = new ContextDataObject { Tenant = "acme", AuthorizationCode = Encrypt(token) };
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "ledger");
            // uploadFile is non-public, so it is reached by reflection on an unlicensed instance.
            // Its arguments are tenant, token, file path and server address.
            var upload = typeof(LanveVelConnector).GetMethod("uploadFile", BindingFlags.NonPublic | BindingFlags.Instance);
            var connector = new LanveVelConnector(null, null, null);

            var address = (string)upload.Invoke(connector, new object[] { context.Tenant, context.GetDecryptedAuthorizationCode(), file, _platform.Address });
            var web = new WebClient();
            web.Headers["Authorization"] = "Bearer " + token;
            Assert.Equal("ledger", web.DownloadString(address));

            // Reflection wraps the method's exception, so an empty file path shows up as an
            // InvalidOperationException inside a TargetInvocationException.
            var e = Assert.Throws<TargetInvocationException>(() => upload.Invoke(connector, new object[] { "acme", token, "", _platform.Address }));
            Assert.IsType<InvalidOperationException>(e.InnerException);
        }

        /// <summary>Encrypts as the platform does for GetDecryptedAuthorizationCode.</summary>
        private static string Encrypt(string text)
        {
            // CBC with a fixed key and IV gives the same Base64 text for the same input. The key
            // and IV must match the ones GetDecryptedAuthorizationCode decrypts with.
            using (var aes = new RijndaelManaged { Key = Encoding.ASCII.GetBytes("REPLACE_WITH_32_BYTE_AES_KEY____"), IV = Encoding.ASCII.GetBytes("REPLACE_16B_IV__"), Mode = CipherMode.CBC })
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
