using System.Linq;
using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;
using RestSharp;

namespace LanveVel.Connector.PlatformApi.Clients
{
    /// <summary>
    /// Provides functionality to download extensibility scripts from the Platform
    /// </summary>
    public class ScriptClient : Client, IScriptClient
    {
        /// <summary>
        /// Creates a new instance of <see cref="LanveVel.Connector.PlatformApi.Clients.ScriptClient"/>
        /// </summary>
        /// <param name="connection"><see cref="LanveVel.Connector.PlatformApi.Connection.IApiConnection"/>> used to invoke API methods</param>
        /// <param name="tenant">Platform Tenant</param>
        public ScriptClient(IApiConnection connection, string tenant) : base(connection, tenant) { }

        /// <summary>
        /// FileRequest returns the script named by code as a raw string rather than a deserialized
        /// model.
        /// </summary>
        public string Download(string code)
        {
            ApiRequest request = new ApiRequest(Format("{0}/ExtensibilityScript/GetScript"), Method.GET);
            request.AddParameter("ScriptCode", code);
            return this._apiConnection.FileRequest(request);
        }
    }
}
