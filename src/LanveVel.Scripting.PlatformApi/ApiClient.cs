/*
 * Holds a server address and a tenant, and once credentials are supplied it builds the typed
 * sub-clients that scripts use to call the platform. Authenticate gets a token through OAuthClient
 * and wraps it with the address in one ApiConnection. It then hands that same connection and the
 * tenant to all six sub-clients, so they share one token. Until Authenticate runs, every
 * sub-client property is null.
 */
using System;

using LanveVel.Scripting.PlatformApi.Authentication;
using LanveVel.Scripting.PlatformApi.Connection;
using LanveVel.Scripting.PlatformApi.Clients;

namespace LanveVel.Scripting.PlatformApi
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

        public ApiClient(String serverEndpoint, String tenant)
        {
            this._tenant = tenant;
            this._serviceAddress = serverEndpoint;
        }

        public ApiClient(String serverEndpoint, Guid tenant)
        {
            // A Guid tenant is stored in its default ToString form, which is 32 lowercase hex
            // digits separated by hyphens.
            this._tenant = tenant.ToString();
            this._serviceAddress = serverEndpoint;
        }

        public void Authenticate(String username, String password)
        {
            String token = OAuthClient.getToken(_serviceAddress, username, password);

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
