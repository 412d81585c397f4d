// Stands in for the platform's connector hub: the part of the classic SignalR protocol that the
// .NET SignalR client 2.x speaks over server-sent events (negotiate, connect, start, send, abort),
// and the LanveVelConnector hub that relays a caller's Execute to a connector and the connector's
// answers back. It checks no connector secret: it stands in for the platform's sign-in as well.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanveVel.Platform
{
    public partial class PlatformServer
    {
        private const string HubName = "LanveVelConnector";

        private class HubClient
        {
            public string Id, Endpoint;
            public HttpListenerResponse Stream;
        }

        private readonly Dictionary<string, HubClient> _hubClients = new Dictionary<string, HubClient>();
        private long _messageId;

        private void Hub(Call call, string action)
        {
            string token = call["connectionToken"];
            switch (action)
            {
                case "negotiate":
                    string id = Guid.NewGuid().ToString();
                    call.Reply(200, new
                    {
                        Url = "/signalr", ConnectionToken = id, ConnectionId = id, KeepAliveTimeout = (double?)null, DisconnectTimeout = 30.0,
                        ConnectionTimeout = 110.0, TryWebSockets = false, ProtocolVersion = "1.5", TransportConnectTimeout = 5.0, LongPollDelay = 0.0
                    });
                    return;
                case "connect":
                    var response = call.Context.Response;
                    response.ContentType = "text/event-stream";
                    response.SendChunked = true;
                    var client = new HubClient { Id = token, Endpoint = call.Context.Request.Headers["endpoint"], Stream = response };
                    lock (_hubClients) _hubClients[token] = client;
                    // A SignalR server first writes data: initialized on a new event stream and
                    // then sends the init message; this stub sends only the init message, with S
                    // set to 1.
                    Push(client, new JObject { ["C"] = token, ["S"] = 1, ["M"] = new JArray() });
                    return;
                case "start":
                    call.Reply(200, new { Response = "started" });
                    return;
                case "send":
                    // The hub name in the invocation's H field is not read, so every invocation
                    // goes to the one hub, whereas SignalR rejects a hub name it cannot resolve.
                    var invocation = JObject.Parse(call["data"]);
                    call.Reply(200, new JObject { ["I"] = invocation["I"], ["R"] = Invoke(token, (string)invocation["M"], (JArray)invocation["A"]) });
                    return;
                case "abort":
                    HubClient gone;
                    lock (_hubClients) { _hubClients.TryGetValue(token ?? "", out gone); _hubClients.Remove(token ?? ""); }
                    try { gone?.Stream.Close(); } catch (Exception) { }
                    call.Reply(200, "", "text/plain");
                    return;
                default:
                    call.Reply(404, new { Message = "Not found" });
                    return;
            }
        }

        /// <summary>The hub's methods: Execute relays to the connector; the results go back as Response.</summary>
        private JToken Invoke(string caller, string method, JArray args)
        {
            // Method names are matched here with case counted, unlike SignalR, which matches hub
            // method names ignoring case; an unknown name throws instead of coming back in the E
            // field of the reply as SignalR does.
            switch (method)
            {
                case "Execute":
                    HubClient connector;
                    lock (_hubClients) connector = _hubClients.Values.FirstOrDefault(c => c.Endpoint == "TENANT:" + (string)args[0]);
                    return connector != null && CallClient(connector, "Execute", args[1], caller);
                case "ExecuteResult": case "CommandResult": case "QueryResult": case "LogsResult": case "PullResult":
                    HubClient to;
                    lock (_hubClients) _hubClients.TryGetValue((string)args[1] ?? "", out to);
                    // The connector answers one Result; the caller reads a list of them.
                    if (method == "ExecuteResult" && args[0] is JObject answer && answer["Result"] is JObject single) answer["Result"] = new JArray(single);
                    return to != null && CallClient(to, "Response", args[0]);
                default:
                    throw new InvalidOperationException("Unknown hub method " + method);
            }
        }

        /// <summary>Calls a client method on one connection.</summary>
        private bool CallClient(HubClient client, string method, params JToken[] args)
        {
            var message = new JObject { ["H"] = HubName, ["M"] = method, ["A"] = new JArray(args) };
            return Push(client, new JObject { ["C"] = System.Threading.Interlocked.Increment(ref _messageId).ToString(), ["M"] = new JArray(message) });
        }

        private bool Push(HubClient client, JObject payload)
        {
            var bytes = Encoding.UTF8.GetBytes("data: " + payload.ToString(Formatting.None) + "\n\n");
            try
            {
                lock (client) { client.Stream.OutputStream.Write(bytes, 0, bytes.Length); client.Stream.OutputStream.Flush(); }
                return true;
            }
            catch (Exception)
            {
                lock (_hubClients) _hubClients.Remove(client.Id);
                return false;
            }
        }
    }
}
