/*
 * Runs a connector in one of two modes: a one-shot script runner or a long-lived SignalR client.
 * Start reads the configuration and builds a ScriptAdapter. If a script name is given, it runs
 * that script and ends the process. Otherwise it opens a hub connection authenticated by a secret
 * decrypted from License.lic and answers server requests for logs, commands, queries, file pulls
 * and script runs through the adapter. Lost connections go to the Closed handler, which waits on a
 * growing schedule before restarting, using initConnection, resolveDNS and delay as helpers. The
 * server endpoint and the decrypted credentials are added to the options or context of every
 * Command, Query and Execute request.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using LanveVel.Connector.Service.Helpers;
using LanveVel.Connector.Service.Models;
using LanveVel.Connector.ScriptAdapter;
using NLog;
using Microsoft.AspNet.SignalR.Client;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using RestSharp;
using LanveVel.Connector.Contracts;
using System.Net;
using System.Linq;
using LanveVel.Scripting.Core.Contracts;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Text;
using System.Reflection;

namespace LanveVel.Connector.Service
{
    /// <summary>
    /// Keeps the constructor arguments until Start is called, and Start does all the work. Stop,
    /// Pause, Continue and Shutdown only write log entries.
    /// </summary>
    public class LanveVelConnector
    {
    /// <summary>
    /// Values parsed from the decrypted license. ConnectorSecret becomes the hub's secret header,
    /// and the user and password are passed to the adapter with each Command, Query and Execute
    /// request. A value with no matching license line stays null.
    /// </summary>
    private struct secret
    {
        internal string ConnectorSecret { get; set; }
        internal string ConnectorUser { get; set; }
        internal string ConnectorUserPassword { get; set; }
    }
    
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// A null or empty _script selects hub mode in Start. _context and _entity are used only in
    /// script mode.
    /// </summary>
    private string _script { get; set; }
    private string _context { get; set; }
    private string _entity { get; set; }

    /// <summary>
    /// Only stores the arguments and logs the non-empty ones. No configuration or network access
    /// happens until Start.
    /// </summary>
    public LanveVelConnector(string script, string context, string entity)
    {
        logger.Info("Starting Connector version " + ProductVersionProvider.GetVersion());
        logger.Info("................................");

        _script = script;
        _context = context;
        _entity = entity;

        if (!string.IsNullOrEmpty(script))
        {
            logger.Info(string.Format("Script: {0}", script));
        }
        if (!string.IsNullOrEmpty(context))
        {
            logger.Info(string.Format("Context: {0}", context));
        }
        if (!string.IsNullOrEmpty(entity))
        {
            logger.Info(string.Format("Entity: {0}", entity));
        }
    }

    public void Start()
    {
        var service = new ConfigurationService();
        logger.Info("Start - " + DateTime.Now.ToString());
        logger.Info(".NET Framework: " + getDotNetFramework());

        Configuration configuration = service.GetConfigurations();

        // Collects the non-empty reference paths from configuration and adds the directory of the
        // core runtime assembly, so scripts can resolve framework types. Distinct below drops a
        // path that is listed twice.
        List<string> references = configuration.References
            .Where(r => !string.IsNullOrEmpty(r.Path))
            .Select(r => r.Path)
            .ToList();
        references.Add(System.IO.Path.GetDirectoryName(typeof(object).Assembly.Location));

        LanveVel.Connector.ScriptAdapter.ScriptAdapter externalSystemAdapter = new LanveVel.Connector.ScriptAdapter.ScriptAdapter(references.Distinct().ToArray());

        if (!string.IsNullOrEmpty(_script))
        {
            try
            {
                // Script mode runs the script once and then ends the process. The exit code is 0
                // only when StatusCode equals the exact string "OK" (case-sensitive). Any other
                // status, or any exception, gives -1.
                var response = externalSystemAdapter.Execute(logger, _script, _context, _entity);
                logger.Error(string.Format("{0}: {1}", response.StatusCode, response.StatusMessage));
                if (!"OK".Equals(response.StatusCode))
                {
                    Environment.Exit(-1);
                }
                else
                {
                    Environment.Exit(0);
                }
            }
            catch (Exception e)
            {
                logger.Error(string.Format("Error: {0}", e.Message));
                Environment.Exit(-1);
            }
        }
        else
        {
            // Captured by the Closed and StateChanged handlers. It counts restart attempts,
            // chooses the backoff in Closed, and is reset to 1 whenever the state becomes
            // Connected.
            int reconnectionAttempts = 1;

            try
            {
                HubConnection connection = new HubConnection(configuration.Server.Endpoint);
                IHubProxy myHub = connection.CreateHubProxy("LanveVelConnector");

                logger.Debug("Set headers");
                // Headers are added before the first Start so they go with the handshake.
                // getSecret throws if License.lic is missing or the connector code is too short,
                // and that lands in the outer catch, so no connection is made.
                connection.Headers.Add("endpoint", string.Format("TENANT:{0}", configuration.Connector.Code));
                connection.Headers.Add("mymisconnectorversion", ProductVersionProvider.GetVersion());
                secret secret = getSecret(configuration.Connector.Code);
                connection.Headers.Add("secret", secret.ConnectorSecret);

                // The Error, Reconnecting, Reconnected, ConnectionSlow and Received handlers only
                // log. Each body is wrapped so that a logging failure cannot escape into the
                // SignalR client.
                connection.Error += (ex) =>
                {
                    try
                    {
                        logger.Error("SignalR error: {0}", ex.Message);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on SignalR Error event");
                    }
                };

                connection.Reconnecting += () =>
                {
                    try
                    {
                        logger.Warn("SignalR Reconnecting.");
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on Reconnecting");
                    }
                };

                connection.Reconnected += () =>
                {
                    try
                    {
                        logger.Warn("SignalR Reconnected.");
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on reconnected");
                    }
                };

                connection.ConnectionSlow += () =>
                {
                    try
                    {
                        logger.Error("SignalR Connection problems.");
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on SignalR ConnectionSlow event");
                    }
                };

                connection.Received += (st) =>
                {
                    try
                    {
                        logger.Debug("SignalR Data Received: " + st);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on SignalR Received event");
                    }
                };

                connection.StateChanged += (st) =>
                {

                    try
                    {
                        logger.Warn("SignalR State Changed from '" + st.OldState + "' to '" + st.NewState + "'");
                        if (st.NewState.Equals(ConnectionState.Connected))
                        {
                            logger.Warn("ConnectionID: " + connection.ConnectionId);
                            reconnectionAttempts = 1;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on state change");
                    }
                };

                // Backoff by attempt count: attempts 1 to 10 wait 3 s, 11 to 29 wait one minute,
                // 30 to 59 wait 15 minutes, and 60 to 79 wait 30 minutes. From attempt 80 the
                // handler logs a fatal entry, calls Stop and returns without scheduling another
                // restart.
                connection.Closed += () =>
                {
                    try
                    {
                        logger.Warn("SignalR Connection closed.");

                        logger.Info("Waiting to start...");
                        int milliseconds = 0;
                        if (reconnectionAttempts <= 10) { milliseconds = 3000; }
                        else if (reconnectionAttempts < 30) { milliseconds = 1000 * 60; }
                        else if (reconnectionAttempts < 60) { milliseconds = 1000 * 60 * 15; }
                        else if (reconnectionAttempts < 80) { milliseconds = 1000 * 60 * 30; }
                        else
                        {
                            logger.Fatal(string.Format("Re-starting connection attempts exceed the limit. Attempts: {0}", reconnectionAttempts));
                            Stop();

                            return;
                        }

                        // delay does not block the Closed event, and the restart runs in a
                        // continuation once the timer fires. The inner Wait keeps that
                        // continuation until the start attempt has been logged.
                        delay(milliseconds).ContinueWith(t =>
                        {
                            try
                            {
                                logger.Info(string.Format("Re-starting - Attempt: {0}", reconnectionAttempts));
                                connection.Start().ContinueWith(reconnectTask =>
                                {
                                    if (reconnectTask.IsFaulted)
                                    {
                                        logger.Error(reconnectTask.Exception.GetBaseException(), "RE-START FAIL - There was an error opening the connection: ");
                                        // On a failed restart the connection is stopped explicitly
                                        // before the counter is incremented.
                                        connection.Stop();
                                    }
                                    else
                                    {
                                        logger.Info("Connected");
                                    }
                                }).Wait();
                                // Incremented after every restart attempt, whether it succeeded or
                                // faulted. A success later resets it to 1 through StateChanged.
                                reconnectionAttempts++;
                            }
                            catch (Exception e)
                            {
                                // If anything in the restart throws, this flushes DNS and falls
                                // back to the blocking retry loop in initConnection.
                                logger.Error(e, "Error re-starting connection");

                                resolveDNS();
                                if (!initConnection(connection, configuration.Server.Endpoint))
                                {
                                    logger.Fatal("Error starting connection...");
                                    Stop();
                                }
                            }
                        });

                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error re-starting connection");

                        resolveDNS();
                        if (!initConnection(connection, configuration.Server.Endpoint))
                        {
                            logger.Fatal("Error starting connection...");
                            Stop();
                        }

                    }
                };

                // The first connection flushes DNS, pings the endpoint, then blocks in
                // initConnection for up to 10 attempts. The hub handlers below are registered
                // after it returns, whatever it returned.
                resolveDNS(configuration.Server.Endpoint);
                if (!initConnection(connection, configuration.Server.Endpoint))
                {
                    logger.Fatal("Error starting connection...");
                    Stop();
                }

                logger.Info("Going to watch events on Connection ID: " + connection.ConnectionId);

                // Replies with this connector's Application event log entries between two optional
                // dates, sent back through LogsResult.
                myHub.On<DateTime?, DateTime?, string>("Logs", (startDate, endDate, to) =>
                {
                    try
                    {
                        logger.Info("GetLogs request received for connectionID: " + connection.ConnectionId);

                        // A missing start date defaults to 2015-01-01, and a missing end date
                        // defaults to the current UTC time.
                        if (!startDate.HasValue) { startDate = new DateTime(2015, 01, 01); }
                        if (!endDate.HasValue) { endDate = DateTime.UtcNow; }

                        // XPath filter on the Application log for the 'lanveVel Connector'
                        // provider. The start is formatted with .000Z and the end with .999Z, so
                        // both boundary seconds are fully included. The given values are formatted
                        // without any UTC conversion.
                        string query = "*[System[Provider[@Name='lanveVel Connector'] and TimeCreated[@SystemTime>='{0}' and @SystemTime<='{1}']]]";
                        query = string.Format(query, startDate.Value.ToString("yyyy-MM-ddTHH:mm:ss.000Z"), endDate.Value.ToString("yyyy-MM-ddTHH:mm:ss.999Z"));
                        using EventLogReader logReader = new EventLogReader(new EventLogQuery("Application", PathType.LogName, query));

                        List<string> logs = new List<string>();
                        var log = logReader.ReadEvent();
                        while (log != null)
                        {
                            // Each line is the creation time (empty when unset) plus the event's
                            // first property. An event with no properties throws here, the catch
                            // logs it, and no LogsResult is sent.
                            logs.Add(string.Format("[{0}] {1}", (log.TimeCreated.HasValue ? log.TimeCreated.Value.ToString("yyyy-MM-dd HH:mm:ss") : ""), log.Properties[0].Value));
                            // Each record is disposed as soon as it is read, because EventRecord
                            // is disposable.
                            log.Dispose();
                            log = logReader.ReadEvent();
                        }

                        // The to argument is sent back unchanged with every result, in this
                        // handler and in those below.
                        myHub.Invoke("LogsResult", logs, to);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on GetLogs event: ");
                    }
                });

                // Builds a fresh options dictionary with the endpoint and credentials and runs one
                // adapter command. It replies through CommandResult with a one-element list. Any
                // exception is only logged, so the caller gets no reply.
                myHub.On<ContextDataObject, List<OperationObject>, object, string>("Command", (context, operations, data, to) =>
                {
                    try
                    {
                        logger.Info("Command request received for connectionID: " + connection.ConnectionId);

                        List<GenericResponseObject> responses = new List<GenericResponseObject>();

                        logger.Info("CallCommand...");

                        IDictionary<string, object> options = new Dictionary<string, object>();

                        options["ServerEndpoint"] = configuration.Server.Endpoint;
                        options["ConnectorUser"] = secret.ConnectorUser;
                        options["ConnectorUserPassword"] = secret.ConnectorUserPassword;
                        responses.Add(externalSystemAdapter.Command(logger, context, operations, data, options));

                        foreach (var response in responses)
                        {
                            logger.Info("Status Code: " + response.StatusCode);
                            logger.Info("Status Message: " + response.StatusMessage);
                        }
                        myHub.Invoke("CommandResult", responses, to);

                        logger.Info("Command request processed");
                        logger.Info("...");
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on Command event: ");
                    }
                });

                myHub.On<ContextDataObject, Dictionary<string, object>, string, string>("Query", (context, options, query, to) =>
                {
                    try
                    {
                        logger.Info("Query request received for connectionID: " + connection.ConnectionId);

                        List<GenericResponseObject> responses = new List<GenericResponseObject>();

                        logger.Info("CallQuery...");
                        // Options from the caller are kept, but the three server keys always
                        // overwrite caller values under the same names. Null options become an
                        // empty dictionary first.
                        if (options == null) { options = new Dictionary<string, object>(); }

                        options["ServerEndpoint"] = configuration.Server.Endpoint;
                        options["ConnectorUser"] = secret.ConnectorUser;
                        options["ConnectorUserPassword"] = secret.ConnectorUserPassword;
                        responses.Add(externalSystemAdapter.Query(logger, context, query, options));

                        foreach (var response in responses)
                        {
                            logger.Info("Status Code: " + response.StatusCode);
                            logger.Info("Status Message: " + response.StatusMessage);
                        }
                        myHub.Invoke("QueryResult", responses, to);

                        logger.Info("Query request processed");
                        logger.Info("...");
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on Query event: ");
                    }
                });

                // Only PullType.File is handled. For any other type the handler logs completion
                // and sends nothing.
                myHub.On<ContextDataObject, PullType, object[], string>("Pull", (context, type, parameters, to) =>
                {
                    try
                    {
                        logger.Info("Pull request received for connectionID: " + connection.ConnectionId);

                        if (type.Equals(PullType.File))
                        {
                            // The path is the first parameter cast to string. With no parameters
                            // the path is empty and uploadFile rejects it. A non-string first
                            // parameter throws InvalidCastException. In both cases the error is
                            // logged and no PullResult is sent.
                            string filePath = parameters != null && parameters.Length > 0 ? (string)parameters[0] : string.Empty;

                            string tenantCode = context.Tenant;
                            string authorizationKey = context.GetDecryptedAuthorizationCode();

                            logger.Info("Going to uploadFile. Parameters: ");
                            logger.Info("TenantCode: " + tenantCode);
                            // The key is logged only as "***" or empty, never in clear text.
                            logger.Info("AuthorizationKey: " + (string.IsNullOrEmpty(authorizationKey) ? "" : "***"));
                            logger.Info("File Path: " + filePath);
                            logger.Info("To: " + to);

                            string uri = uploadFile(tenantCode, authorizationKey, filePath, configuration.Server.Endpoint);
                            logger.Info("Got upload URI: " + uri);

                            myHub.Invoke("PullResult", uri, to);
                            logger.Info("Hub invoked.");
                        }

                        logger.Info("Pull request processed");
                        logger.Info("...");
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on Pull event: ");
                    }
                });

                myHub.On<ExecuteRequestModel, string>("Execute", (request, to) =>
                {
                    try
                    {
                        logger.Info("Execute request received for connectionID: " + connection.ConnectionId);

                        logger.Info("CallExecute...");
                        // Replaces any Api data the server sent with the local endpoint and
                        // license credentials before the adapter runs the script.
                        request.ContextData.Api = new ContextDataApi
                        {
                            Endpoint = configuration.Server.Endpoint,
                            Email = secret.ConnectorUser,
                            Password = secret.ConnectorUserPassword
                        };

                        var response = externalSystemAdapter.Execute(logger, request.Script.Code, request.Script.Version, request.ContextData, request.Entity, request.Parameters);


                        logger.Info("Status Code: " + response.StatusCode);
                        logger.Info("Status Message: " + response.StatusMessage);

                        myHub.Invoke("ExecuteResult", response, to);

                        logger.Info("Execute request processed");
                        logger.Info("...");
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on Execute event: ");
                    }
                });

                // Blocks this handler's thread for 10 s, then stops the connection. Any further
                // restart comes from the Closed handler.
                myHub.On("Disconnected", () =>
                {
                    try
                    {
                        logger.Info("Waiting connection...");
                        System.Threading.Thread.Sleep(10000);
                        logger.Info("Restarting connection...");
                        connection.Stop();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on Disconnected event: ");
                    }
                });

                // This handler and the UnauthorizedEndpoint handler both call Stop and do not
                // start a restart themselves.
                myHub.On("DisconnectedByAnotherEndpoint", () =>
                {
                    try
                    {
                        logger.Fatal("Another is connected with your endpoint.");
                        logger.Info("Stopping connection...");
                        Stop();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on DisconnectedByAnotherEndpoint event: ");
                    }
                });

                myHub.On("UnauthorizedEndpoint", () =>
                {
                    try
                    {
                        logger.Fatal("Unauthorized Endpoint");
                        logger.Info("Stopping connection...");
                        Stop();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error on UnauthorizedEndpoint event: ");
                    }
                });
            }
            catch (Exception e)
            {
                // Catches setup failures such as a missing license or a connector code shorter
                // than 32 characters. Start then returns without a connection.
                logger.Error(e, "Cannot connect: ");
            }
        }
    }

    public void Stop()
    {
        logger.Info("Stoping service.");
    }

    public void Pause()
    {
        logger.Warn("Pausing service.");
    }

    public void Continue()
    {
        logger.Warn("Continue service.");
    }

    public void Shutdown()
    {
        logger.Warn("Shutting down service.");
    }

    /// <summary>
    /// Blocks until the connection starts or 10 attempts have failed. isInit is set inside the
    /// continuation, and Wait makes sure it has run before the check. After each failure, DNS is
    /// flushed and the wait grows by 30 s: 30 s after the first failure, 60 s after the second, up
    /// to 300 s after the tenth. That is 1650 s in total before returning false.
    /// </summary>
    private static bool initConnection(HubConnection connection, string endpoint)
    {

        int retryAttempts = 10;

        bool isInit = false;
        while (!isInit && retryAttempts > 0)
        {
            connection.Start().ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        logger.Error(task.Exception.GetBaseException(), "There was an error opening the connection");
                    }
                    else
                    {
                        isInit = true;
                        logger.Info("Connecting");
                    }
                }).Wait();

            if (!isInit)
            {
                retryAttempts = retryAttempts - 1;
                resolveDNS(endpoint);
                System.Threading.Thread.Sleep(30 * (10 - retryAttempts) * 1000);
                logger.Info("re-try connection");
            }
        }

        return isInit;
    }

    /// <summary>
    /// A task-based delay built on a one-shot timer. The timer is created without a due time and
    /// only armed by Change, so timer is already assigned when the callback disposes it. A period
    /// of -1 disables repeats, and the callback completes the task.
    /// </summary>
    private Task delay(int milliseconds)
    {
        var tcs = new TaskCompletionSource<object>();

        System.Threading.Timer timer = null;
        timer = new System.Threading.Timer(_ => { timer.Dispose(); tcs.SetResult(null); });
        timer.Change(milliseconds, -1);

        return tcs.Task;
    }

    /// <summary>
    /// Runs ipconfig /flushdns in a hidden window and waits for it to exit. When an endpoint is
    /// given, it then sends one ping, which forces a new name lookup. PingException is ignored, but
    /// other exceptions from Send propagate to the caller.
    /// </summary>
    private static void resolveDNS(string endpoint = "")
    {

        var processToDNS = new Process
        {
            StartInfo = { FileName = "ipconfig.exe", Arguments = "/flushdns /c", WindowStyle = ProcessWindowStyle.Hidden }
        };
        processToDNS.Start();
        processToDNS.WaitForExit();
        processToDNS.Dispose();

        if (!string.IsNullOrEmpty(endpoint))
        {
            var pingSender = new Ping();
            try
            {
                pingSender.Send(endpoint);
            }
            catch (PingException) { /* ignore this type of exceptions */ }

            pingSender.Dispose();
        }
    }

    /// <summary>
    /// Checks that all four arguments are non-empty, throwing InvalidOperationException otherwise.
    /// It then POSTs the file as form field "myfile" to the tenant's uploadtoinbox route with a
    /// bearer token and returns the response body.
    /// </summary>
    private string uploadFile(string tenant, string authorizationToken, string filename, string serverEndpoint)
    {
        if (string.IsNullOrEmpty(tenant))
        {
            logger.Error("UploadFile: Tenant is not defined.");
            throw new InvalidOperationException("Error uploading file: Tenant is not defined.");
        }

        if (string.IsNullOrEmpty(authorizationToken))
        {
            logger.Error("UploadFile: Authorization Token is not defined.");
            throw new InvalidOperationException("Error uploading file: Security Token is empty.");
        }
        if (string.IsNullOrEmpty(filename))
        {
            logger.Error("UploadFile: File path is not defined.");
            throw new InvalidOperationException("Error uploading file: File path is empty.");
        }
        if (string.IsNullOrEmpty(serverEndpoint))
        {
            logger.Error("UploadFile: Endpoint is not defined.");
            throw new InvalidOperationException("Error uploading file: Endpoint is empty.");
        }

        var request = new RestRequest("/v1/" + tenant + "/binarydata/uploadtoinbox", Method.POST);
        request.AddFile("myfile", filename);
        request.AddHeader("Authorization", "Bearer " + authorizationToken);

        var client = new RestClient(serverEndpoint);

        var result = client.Execute(request);
        if (result.StatusCode == HttpStatusCode.Created)
        {
            var url = result.Content;
            // Removes one pair of surrounding JSON quotes. For example, a body of "abc" in quotes
            // (5 characters) becomes Substring(1, 3), which is abc.
            if (url.StartsWith("\"") && url.EndsWith("\""))
            {
                url = url.Substring(1, url.Length - 2);
            }
            return url;
        }

        // Any status other than 201 Created throws, and the message includes RestSharp's
        // ErrorMessage.
        throw new InvalidOperationException("Error uploading file: " + result.ErrorMessage);
    }

    /// <summary>
    /// Returns the Version value under the v4 Client key if that key exists. Otherwise it uses the
    /// last subkey of NDP in the order GetSubKeyNames returns. Any exception, including a missing
    /// NDP key, leaves "Unknown version".
    /// </summary>
    private string getDotNetFramework()
    {
        string result = "Unknown version";
        var dotNetFramework = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Client");
        try
        {
            if (dotNetFramework != null)
            {
                result = Convert.ToString(dotNetFramework.GetValue("Version"));
            }
            else
            {
                var ndpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
                var versionNames = ndpKey.GetSubKeyNames();
                result = Convert.ToString(ndpKey.OpenSubKey(versionNames[versionNames.Length - 1]).GetValue("Version"));
            }
        }
        catch (Exception) { }
        return result;
    }

    /// <summary>
    /// Reads License.lic from the current working directory and decrypts it with the connector code
    /// as password and its first 32 characters as salt. It then scans the UTF-8 text line by line
    /// for the three prefixed values. A missing file is logged and rethrown; other failures
    /// propagate without a log entry.
    /// </summary>
    private secret getSecret(string endpoint)
    {
        try
        {
            string filename = "License.lic";

            secret secret = new secret();

            byte[] fileBytes;
            using (FileStream file = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                int filesize = (int)file.Length;
                fileBytes = new byte[filesize];

                int offset = 0;
                int len;

                // Read may return fewer bytes than requested, so offset advances until the whole
                // length is read or Read returns 0.
                while ((len = file.Read(fileBytes, offset, filesize - offset)) > 0)
                {
                    offset += len;
                }
            }

            var salt = getSaltFromConnectorCode(endpoint);

            var passwordBytes = System.Text.Encoding.UTF8.GetBytes(endpoint);
            var saltBytes = System.Text.Encoding.UTF8.GetBytes(salt);

            var decryptedBytes = AES_Decrypt(fileBytes, passwordBytes, saltBytes);

            using (var reader = new System.IO.StringReader(Encoding.UTF8.GetString(decryptedBytes)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Each branch cuts off its fixed-length prefix and the final character. For
                    // example, "p:abc;" becomes "abc;" after Substring(2) and "abc" after Remove.
                    // The other branches do the same with prefix lengths 3 and 4.
                    if (Regex.IsMatch(line, @"p:.*;"))
                    {
                        var serverEndpoint = line.Substring(2, line.Length - 2);
                        secret.ConnectorSecret = serverEndpoint.Remove(serverEndpoint.Length - 1);
                    }
                    else if (Regex.IsMatch(line, @"uc:.*;"))
                    {
                        var connectorCode = line.Substring(3, line.Length - 3);
                        secret.ConnectorUser = connectorCode.Remove(connectorCode.Length - 1);
                    }
                    else if (Regex.IsMatch(line, @"upc:.*;"))
                    {
                        var serverUser = line.Substring(4, line.Length - 4);
                        secret.ConnectorUserPassword = serverUser.Remove(serverUser.Length - 1);
                    }

                }
            }

            return secret;
        }
        catch (FileNotFoundException)
        {
            logger.Error("License file not found!");
            throw;
        }
    }

    /// <summary>
    /// Key and IV come from one PBKDF2 stream with 1000 iterations: the first 32 bytes (256/8) form
    /// the key and the next 16 (128/8) the IV. With PaddingMode.Zeros no padding is checked or
    /// removed, so trailing zero bytes stay in the result and a wrong password gives unreadable
    /// bytes instead of an exception. Input whose length is not a multiple of 16 throws when the
    /// stream closes.
    /// </summary>
    public byte[] AES_Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes, byte[] saltBytes)
    {
        byte[] decryptedBytes = null;

        using (RijndaelManaged RGNCryptor = new RijndaelManaged())
        {
            MemoryStream ms = new MemoryStream();

            int rFC2898_iterations = 1000;
            int keyBytes = 256;
            int blockSizeBytes = 128;

            RGNCryptor.KeySize = keyBytes;
            RGNCryptor.BlockSize = blockSizeBytes;
            RGNCryptor.Padding = PaddingMode.Zeros;


            var key = new Rfc2898DeriveBytes(passwordBytes, saltBytes, rFC2898_iterations);

            RGNCryptor.Key = key.GetBytes(RGNCryptor.KeySize / 8);
            RGNCryptor.IV = key.GetBytes(RGNCryptor.BlockSize / 8);

            RGNCryptor.Mode = CipherMode.CBC;

            CryptoStream cs = new CryptoStream(ms, RGNCryptor.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
            // Closing flushes the final decrypted block into ms, so ms is read only after Close.
            cs.Close();

            decryptedBytes = ms.ToArray();
        }

        return decryptedBytes;
    }

    /// <summary>
    /// Returns the characters at indices 0 through 31 in order, which are the first 32 characters
    /// of the code. A code of 40 characters gives its first 32, and a code shorter than 32 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private string getSaltFromConnectorCode(string connectorCode)
    {
        int[] salt = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31 };
        var result = "";
        foreach (int number in salt)
        {
            result += connectorCode[number];
        }

        return result;
    }
    }
}
