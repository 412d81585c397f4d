using System;
using System.Linq;
using NLog;
using NLog.Config;
using NLog.Targets;
using RestSharp;
using Xunit;

namespace LanveVel.Tests
{
    public class AuthenticatorAndLoggerTests
    {
        [Fact]
        public void BearerAuthenticatorAddsItsHeaderUnlessOneIsSet()
        {
            var plain = new RestRequest();
            new LanveVel.Connector.PlatformApi.Authentication.BearerAuthenticator("tok").Authenticate(null, plain);
            Assert.Equal("Bearer tok", plain.Parameters.Single(p => p.Name == "Authorization").Value);

            var own = new RestRequest();
            own.AddHeader("authorization", "Basic x");
            new LanveVel.Scripting.PlatformApi.Authentication.BearerAuthenticator("tok").Authenticate(null, own);
            Assert.Equal("Basic x", own.Parameters.Single().Value);
        }

        [Fact]
        public void LoggerWritesTraceAndCallerPrefixedErrorToNLog()
        {
            var memory = new MemoryTarget { Layout = "${level}|${message}|${exception}" };
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(memory);
            LogManager.Configuration = config;

            var logger = new LanveVel.Scripting.Infrastructure.Logs.Logger();
            logger.Trace("tracing");
            logger.Error(new InvalidOperationException("boom"), "failed {0} of {1}", 1, 2, memberName: "Run", sourceFilePath: "Runner.cs", sourceLineNumber: 42);

            Assert.Equal("Trace|tracing|", memory.Logs[0]);
            Assert.Equal("Error|Runner.cs(42):Run:failed 1 of 2|boom", memory.Logs[1]);
            LogManager.Configuration = null;
        }
    }
}
