/*
 * Holds a server endpoint and a tenant, and after authentication exposes six service clients that
 * share one authenticated connection. The constructor only stores the endpoint and tenant.
 * Authenticate gets a token from the OAuth client, wraps it with the endpoint in one
 * ApiConnection, and builds every client over that connection with the tenant. Until Authenticate
 * has run, every client property is null.
 */
using System;
using LanveVel.Connector.PlatformApi.Clients;
using LanveVel.Connector.PlatformApi.Connection;

namespace LanveVel.Connector.PlatformApi
{
    [Serializable]
    public class ApiClient : IApiClient
    {        
        private string _tenant { get; set; }
        private string _serviceAddress { get; set; }

        public IEntityClient Entity { get; private set; }
        public IScriptClient Script { get; private set; }
        public IQueryClient Query { get; private set; }
        public IProcessInteractionClient ProcessInteraction { get; private set; }
        public IOperationClient Operation { get; private set; }
        public IBinaryDataClient BinaryData { get; private set; }

        #region Constructors
        /// <summary>
        /// Construct an instance of the ApiClient for a server endpoint and a tenant.
        /// You must explicitly call the Authenticate method before you start use
        /// any services of the ApiClient.
        /// </summary>
        public ApiClient(string serverEndpoint, string tenant)
        {
            _tenant = tenant;
            _serviceAddress = serverEndpoint;
        }
        #endregion

        /// <summary>
        /// Calling this again replaces all six clients with new ones built on a fresh token, and
        /// client references taken earlier keep the old connection.
        /// </summary>
        public void Authenticate(string username, string password)
        {
            var token = Authentication.OAuthClient.getToken(_serviceAddress, username, password);

            IApiConnection conn = new ApiConnection(_serviceAddress, token);

            Entity = new EntityClient(conn, _tenant);
            Script = new ScriptClient(conn, _tenant);
            Query = new QueryClient(conn, _tenant);
            ProcessInteraction = new ProcessInteractionClient(conn, _tenant);
            Operation = new OperationClient(conn, _tenant);
            BinaryData = new BinaryDataClient(conn, _tenant);
        }
    }
}
