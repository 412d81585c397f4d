/*
 * Checks the bearer authenticators of the Connector and Scripting API clients and the Scripting
 * logger's path into NLog. CaptureLogs replaces the process-wide NLog configuration with one
 * memory target, so the tests that use it share the "NLog" collection, which xUnit runs one test
 * at a time, and they reset the configuration when done.
 */
using System;
using System.Linq;
using NLog;
using NLog.Config;
using NLog.Targets;
using RestSharp;
using Xunit;

namespace LanveVel.Tests
{
    [Collection("NLog")]
    public class AuthenticatorAndLoggerTests
    {
        [Fact]
        public void BearerAuthenticatorAddsItsHeaderUnlessOneIsSet()
        {
            var plain = new RestRequest();
            // The client argument is null here, so the test expects the header to be built from
            // the request alone.
            new LanveVel.Connector.PlatformApi.Authentication.BearerAuthenticator("tok").Authenticate(null, plain);
            Assert.Equal("Bearer tok", plain.Parameters.Single(p => p.Name == "Authorization").Value);

            var own = new RestRequest();
            own.AddHeader("authorization", "Basic x");
            new LanveVel.Scripting.PlatformApi.Authentication.BearerAuthenticator("tok").Authenticate(null, own);
            // The existing header is named in lower case, and Single() also proves that no second
            // Authorization parameter was added beside it.
            Assert.Equal("Basic x", own.Parameters.Single().Value);
        }

        /// <summary>Sends every NLog entry to a memory target; tests that use it share the "NLog" collection.</summary>
        internal static MemoryTarget CaptureLogs(string layout)
        {
            var memory = new MemoryTarget { Layout = layout };
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(memory);
            LogManager.Configuration = config;
            return memory;
        }

        [Fact]
        public void LoggerWritesTraceAndCallerPrefixedErrorToNLog()
        {
            var memory = CaptureLogs("${level}|${message}|${exception}");

            var logger = new LanveVel.Scripting.Infrastructure.Logs.Logger();
            logger.Trace("tracing");
            logger.Error(new InvalidOperationException("boom"), "failed {0} of {1}", 1, 2, memberName: "Run", sourceFilePath: "Runner.cs", sourceLineNumber: 42);

            Assert.Equal("Trace|tracing|", memory.Logs[0]);
            Assert.Equal("Error|Runner.cs(42):Run:failed 1 of 2|boom", memory.Logs[1]);
            // Clearing the configuration stops later tests from writing into this memory target.
            LogManager.Configuration = null;
        }
    }
}
