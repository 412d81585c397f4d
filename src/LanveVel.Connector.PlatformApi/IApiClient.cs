/*
 * Groups the entity, script, query, process interaction and operation clients behind one entry
 * point, with Authenticate taking a username and password.
 */
using LanveVel.Connector.PlatformApi.Clients;
using RestSharp;

namespace LanveVel.Connector.PlatformApi
{
    public interface IApiClient
    {
        IEntityClient Entity { get; }
        IScriptClient Script { get; }
        IQueryClient Query { get; }
        IProcessInteractionClient ProcessInteraction { get; }
        IOperationClient Operation { get; }

        void Authenticate(string username, string password);
    }
}
