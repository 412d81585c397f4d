// Stands in for the cloud platform: an HttpListener on loopback that issues bearer tokens and
// dispatches the REST API (PlatformApi.cs) and the connector hub (Hub.cs). Not the real platform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanveVel.Platform
{
    public partial class PlatformServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _users = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _scripts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new object();

        public string Address { get; private set; }

        public void AddUser(string email, string password) { lock (_lock) _users[email] = password; }

        public void AddScript(string code, string text) { lock (_lock) _scripts[code] = text; }

        /// <summary>Starts on the given address, or on a free loopback port when none is given.</summary>
        public PlatformServer Start(string url = null)
        {
            if (url == null)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
            }
            Address = url.EndsWith("/") ? url : url + "/";
            _listener.Prefixes.Add(Address);
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); } catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
            return this;
        }

        public void Dispose() { _listener.Close(); }

        private void Handle(HttpListenerContext context)
        {
            var request = new Call(context);
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                if (path.Equals("token", StringComparison.OrdinalIgnoreCase)) Token(request);
                else if (path.StartsWith("signalr", StringComparison.OrdinalIgnoreCase)) Hub(request, path.Substring(7).Trim('/').ToLowerInvariant());
                else if (path.StartsWith("v1/", StringComparison.OrdinalIgnoreCase)) Api(request, path.Split(new[] { '/' }, 3));
                else request.Reply(404, new { Message = "Not found" });
            }
            catch (Exception e)
            {
                request.Reply(500, e.Message, "text/plain");
            }
        }

        private void Token(Call call)
        {
            string user = call["username"], password = call["password"];
            lock (_lock)
            {
                if (call["grant_type"] != "password" || user == null || !_users.TryGetValue(user, out var known) || known != password)
                {
                    call.Reply(400, new { error = "invalid_grant", error_description = "The user name or password is incorrect." });
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                _tokens[token] = user;
                call.Reply(200, new { access_token = token, token_type = "bearer" });
            }
        }

        /// <summary>The user of the request's bearer token, or null.</summary>
        private string UserOf(Call call)
        {
            string header = call.Context.Request.Headers["Authorization"] ?? "";
            string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
            lock (_lock) return _tokens.TryGetValue(token, out var user) ? user : null;
        }

        /// <summary>One request: its query and form fields, its body, and the reply.</summary>
        private class Call
        {
            public readonly HttpListenerContext Context;
            public readonly byte[] Body;
            private readonly System.Collections.Specialized.NameValueCollection _fields;

            public Call(HttpListenerContext context)
            {
                Context = context;
                using (var memory = new MemoryStream()) { context.Request.InputStream.CopyTo(memory); Body = memory.ToArray(); }
                _fields = HttpUtility.ParseQueryString(context.Request.Url.Query);
                // The SignalR client's form posts arrive without a content type.
                string type = context.Request.ContentType ?? "";
                if (type == "" || type.StartsWith("application/x-www-form-urlencoded"))
                    _fields.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(Body)));
            }

            /// <summary>A query or form field; null when it is missing or empty.</summary>
            public string this[string name] => string.IsNullOrEmpty(_fields[name]) ? null : _fields[name];

            public JToken Json => JToken.Parse(Encoding.UTF8.GetString(Body));

            public void Reply(int status, object body, string contentType = "application/json")
            {
                string text = contentType == "application/json" ? JsonConvert.SerializeObject(body) : (string)body;
                Send(status, Encoding.UTF8.GetBytes(text), contentType);
            }

            public void Send(int status, byte[] bytes, string contentType)
            {
                var response = Context.Response;
                response.StatusCode = status;
                response.ContentType = contentType;
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        }
    }
}
