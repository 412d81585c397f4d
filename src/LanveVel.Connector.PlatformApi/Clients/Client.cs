/*
 * Base for tenant-scoped API clients: keeps the connection and the tenant code for subclasses.
 */
using Newtonsoft.Json;
using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;
using RestSharp;

namespace LanveVel.Connector.PlatformApi.Clients
{
    public class Client
    {
        protected readonly IApiConnection _apiConnection;
        protected string _tenant = string.Empty;

        public Client(IApiConnection connection, string tenant)
        {
            this._apiConnection = connection;
            this._tenant = tenant;
        }

        /// <summary>
        /// Fills {0} with the tenant: "{0}/Entity" with tenant T1 gives "T1/Entity"; any other
        /// unescaped brace throws FormatException.
        /// </summary>
        public string Format (string resource) {
            return string.Format(resource, this._tenant);
        }
    }
}
