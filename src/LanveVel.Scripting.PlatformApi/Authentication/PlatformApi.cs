/*
 * Declares a RestSharp bearer-token authenticator and the contracts of a platform API client: a
 * root client that exposes one client per area, the enums those clients share, and a connection
 * that runs RestSharp requests. The authenticator builds its header value once and adds it to a
 * request only when no parameter of that name is already present. The area clients take codes,
 * kinds and ids and return models, while the connection offers synchronous, asynchronous, file and
 * command forms of a request.
 */
namespace LanveVel.Scripting.PlatformApi.Authentication
{
    using RestSharp;
    using RestSharp.Authenticators;
    using System.Linq;

    public class BearerAuthenticator : IAuthenticator
    {
        /// <summary>
        /// The complete header value, built once in the constructor so every request gets the same
        /// string.
        /// </summary>
        private readonly string _authorizationValue;

        public BearerAuthenticator(string accessToken)
        {
            // Example: the token "abc" gives "Bearer abc". A null token gives "Bearer " with a
            // trailing space, because interpolation renders null as empty.
            _authorizationValue = $"Bearer {accessToken}";
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {
            // The name check ignores case and parameter type. A header or any other parameter
            // named "authorization" that the caller already set blocks this one, so the
            // authenticator never overwrites or duplicates it.
            if (!request.Parameters.Any(p => p.Name.Equals("Authorization", System.StringComparison.OrdinalIgnoreCase)))
            {
                request.AddParameter("Authorization", _authorizationValue, ParameterType.HttpHeader);
            }
        }
    }
}


namespace LanveVel.Scripting.PlatformApi
{
    using Clients;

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

namespace LanveVel.Scripting.PlatformApi.Models
{
    public enum EntityKind
    {
        Agent,
        Resource,
        UserDefinedEntity,
        MisEntityItem,
        Commitment,
        Event,
        Interaction
    }

    public enum QueryContext
    {
        List,
        Approve,
        DataAccess
    }

    public enum OperationStatus
    {
        Error,
        Processing,
        Created,
        Completed
    }
}

namespace LanveVel.Scripting.PlatformApi.Clients
{
    using Models;
    using System.Collections.Generic;
    using System.IO;

    public interface IBinaryDataClient
    {
        Stream GetFile(string fileName);

        string UploadFile(MemoryStream file, string fileName);
    }

    public interface IEntityClient
    {
        /// <summary>
        /// Unlike the overload below, this one returns raw name-to-value pairs instead of an
        /// EntityModel. It takes select and where strings to shape what comes back.
        /// </summary>
        Dictionary<string, object> GetByCode(string entityCode, string typeCode, EntityKind entityKind, string select, string where);
        EntityModel GetByCode(string entityCode, string typeCode, EntityKind entityKind);
        CommandResponseModel Create(object entity);
        CommandResponseModel Update(object entity);
        CommandResponseModel Approve(object entity);
        CommandResponseModel Delete(string entityCode, string typeCode, EntityKind entityKind);
        List<ApprovalTrailModel> GetApprovalTrail(long id);
    }

    public interface IOperationClient
    {
        List<OperationModel> TrackOperations(string[] operations);

        List<CommandModel> GetOperationDetails(string operation);

        CommandModel GetCommandDetails(string operation, string command);
    }

    public interface IProcessInteractionClient
    {
        InteractionModel GetByID(string processType, string interactionType, long id);

        CommandResponseModel Create(object interaction);

        CommandResponseModel Update(object interaction);

        CommandResponseModel Approve(object interaction);

        CommandResponseModel Annul(string processType, string interactionType, long id, string reason);

        /// <summary>
        /// serie defaults to the empty string, so callers may leave it out.
        /// </summary>
        InteractionNumeratorModel GetNextNumber(string processType, string interactionType, string company, string serie = "");
        List<ApprovalTrailModel> GetApprovalTrail(long id);
    }

    public interface IQueryClient
    {
        QueryResultModel Execute(QueryDefinitionModel query);

        QueryResultModel ExecuteToEntityItems(QueryDefinitionModel query);

        List<QueryResultModel> ExecuteToEntityItems(List<QueryDefinitionModel> queries);
    }

    public interface IScriptClient
    {
        string Download(string code);
    }
}

namespace LanveVel.Scripting.PlatformApi.Connection
{
    using RestSharp;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Models;

    public interface IApiConnection
    {
        void Request(IRestRequest request);

        /// <summary>
        /// The constraint requires T to be a reference type with a public parameterless
        /// constructor. RequestListAsync below has no such constraint on its element type.
        /// </summary>
        T Request<T>(IRestRequest request) where T : class, new();

        Task RequestAsync(IRestRequest request);

        Task<T> RequestAsync<T>(IRestRequest request) where T : class, new();

        Task<IEnumerable<T>> RequestListAsync<T>(IRestRequest request);

        string FileRequest(IRestRequest request);

        byte[] FileStreamRequest(IRestRequest request);

        CommandResponseModel CommandRequest(IRestRequest request);
    }
}
