/*
 * Tests ConnectorClient.Execute by having a SignalR hub connection take the connector's part. The
 * connection registers under an endpoint header, captures the request pushed to it and replies
 * with a prepared Response. Each call uses its own endpoint code (C1, C2, C3, NOBODY). The checks
 * cover an OK reply with a result, a non-OK reply, an OK reply without a result, and a call with
 * nothing registered.
 */
using System;
using System.Collections.Generic;
using LanveVel.Scripting.ConnectorClient;
using LanveVel.Scripting.Core.Contracts;
using LanveVel.Scripting.Engine.Contracts;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LanveVel.Tests
{
    // ConnectorClient.Execute through the stand-in's hub. The connector can't connect without its
    // licence, so this test's own hub connection plays the connector and answers with ExecuteResult,
    // in the connector's own type: the engine's Response, as ScriptAdapter.Execute returns it.
    public class ConnectorClientTests : IClassFixture<PlatformFixture>
    {
        private readonly PlatformFixture _platform;

        public ConnectorClientTests(PlatformFixture platform) { _platform = platform; }

        private ConnectorResponse ExecuteAgainst(string code, Response answer)
        {
            using (var connector = new HubConnection(_platform.Address))
            {
                connector.Headers.Add("endpoint", "TENANT:" + code);
                var hub = connector.CreateHubProxy("LanveVelConnector");
                JObject received = null;
                // The handler keeps the request for the check below and answers through
                // ExecuteResult, passing the second argument back unchanged.
                hub.On<JObject, string>("Execute", (request, to) => { received = request; hub.Invoke("ExecuteResult", answer, to); });
                // Waiting on Start makes sure the connection is up before the client sends
                // anything.
                connector.Start().Wait();

                var response = new ConnectorClient(_platform.Address, code).Execute(Guid.NewGuid(), new Script { Code = "HELLO" }, new ContextData(), "world", new Dictionary<string, object>());
                // received is set only inside the handler, so this also proves that the request
                // reached this connection.
                Assert.Equal("HELLO", (string)received["script"]["Code"]);
                return response;
            }
        }

        [Fact]
        public void AnOkAnswerWithAResultComesBack()
        {
            var response = ExecuteAgainst("C1", new Response { StatusCode = "OK", StatusMessage = "done", Result = new LanveVel.Scripting.Engine.Contracts.ResponseResult { Message = "hello world" } });
            Assert.Equal(new[] { "OK", "done", "hello world" }, new[] { response.StatusCode, response.StatusMessage, response.Result[0].Message });
        }

        [Fact]
        public void OtherAnswersAreErrorsOrTimeouts()
        {
            // A non-OK status comes back as ErrorOnExternalSystem with the message kept, and an OK
            // answer with no Result is reported as Timeout.
            var failed = ExecuteAgainst("C2", new Response { StatusCode = "ScriptException", StatusMessage = "bad input" });
            Assert.Equal(new[] { "ErrorOnExternalSystem", "bad input" }, new[] { failed.StatusCode, failed.StatusMessage });
            Assert.Equal("Timeout", ExecuteAgainst("C3", new Response { StatusCode = "OK" }).StatusCode);
        }

        [Fact]
        public void WithNoConnectorConnectedTheAnswerIsAnError()
        {
            var response = new ConnectorClient(_platform.Address, "NOBODY").Execute(Guid.NewGuid(), new Script { Code = "HELLO" }, new ContextData(), null, null);
            Assert.Equal("ErrorOnExternalSystem", response.StatusCode);
        }
    }
}
