using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;
using RestSharp;
using System.Collections.Generic;

namespace LanveVel.Connector.PlatformApi.Clients
{
    /// <summary>
    /// Entity reads and commands, scoped to the tenant passed to the base Client.
    /// </summary>
    public class EntityClient : Client, IEntityClient
    {
        public EntityClient(IApiConnection connection, string tenant)
            :base(connection, tenant)
        {
        }

        /// <summary>
        /// Get entity by its entity code.
        /// </summary>
        /// <param name="entityCode">Entity code.</param>
        /// <param name="typeCode">Type code of entity to retreive.</param>
        /// <param name="entityKind">Kind of entity to retreive.</param>
        public EntityModel GetByCode(string entityCode, string typeCode, EntityKind entityKind)
        {
            var request = new ApiRequest(Format("{0}/Entity/GetByCode"));
            request.AddParameter("EntityCode", entityCode);
            request.AddParameter("TypeCode", typeCode);
            // The kind is sent by enum member name, so renaming a member changes the value sent to
            // the server.
            request.AddParameter("MisEntityKind", entityKind.ToString());
            // Select and Where are sent as empty strings rather than omitted.
            request.AddParameter("Select", "");
            request.AddParameter("Where", "");

            var entity = _apiConnection.Request<EntityModel>(request);

            // A null reply from the connection is passed back as null.
            if (null != entity)
            {
                entity.EntityTypeCode = typeCode;
                entity.MisEntityKind = entityKind;
                // Called after the type code and kind are set, so the recorded state includes
                // them.
                entity.SetInitialState();
                return entity;
            }

            return null;
        }

        /// <summary>
        /// Get a list of Attributes and thier values.
        /// </summary>
        /// <param name="entityCode">Entity code.</param>
        /// <param name="typeCode">Type code of entity to retreive.</param>
        /// <param name="entityKind">Kind of entity to retreive.</param>
        public Dictionary<string, object> GetByCode(string entityCode, string typeCode, EntityKind entityKind, string select, string where)
        {
            var request = new ApiRequest(Format("{0}/Entity/GetByCode"));
            request.AddParameter("EntityCode", entityCode);
            request.AddParameter("TypeCode", typeCode);
            request.AddParameter("MisEntityKind", entityKind.ToString());
            request.AddParameter("Select", select);
            request.AddParameter("Where", where);

            // Returns whatever the connection yields, including null. Values stay plain objects.
            var entity = _apiConnection.Request<Dictionary<string,object>>(request);

            return entity;
        }

        /// <summary>
        /// Create entity.
        /// </summary>
        /// <param name="entity">Entity to create.</param>
        public CommandResponseModel Create(object entity)
        {
            var request = new ApiRequest(Format("{0}/Entity/Create"), Method.POST);
            request.AddBody(entity);

            return _apiConnection.CommandRequest(request);
        }

        /// <summary>
        /// Update entity.
        /// </summary>
        /// <param name="entity">Entity to update.</param>
        public CommandResponseModel Update(object entity)
        {
            var request = new ApiRequest(Format("{0}/Entity/Update"), Method.PUT);

            // An EntityModel is sent as the object from GetUpdateObject, not whole. Any other
            // object is serialized as given.
            if (entity is EntityModel)
            {
                var updateObject = ((EntityModel) entity).GetUpdateObject();
                request.AddBody(updateObject);  
            }
            else
            {
                request.AddBody(entity);
            }
                

            return _apiConnection.CommandRequest(request);
        }

        /// <summary>
        /// Delete Entity.
        /// </summary>
        /// <param name="entityCode">Entity code to delete.</param>
        /// <param name="typeCode">Type code of entity to delete.</param>
        /// <param name="entityKind">Kind of entity to delete.</param>
        public CommandResponseModel Delete(string entityCode, string typeCode, EntityKind entityKind)
        {
            var request = new ApiRequest(Format("{0}/Entity/Remove"), Method.DELETE);
            request.AddParameter("Code", entityCode);
            request.AddParameter("TypeCode", typeCode);
            request.AddParameter("MisEntityKind", entityKind.ToString());
            // RequestID is always sent, as an empty string.
            request.AddParameter("RequestID", "");

            return _apiConnection.CommandRequest(request);
        }

        /// <summary>
        /// Get approval trail of a given entity.
        /// </summary>
        /// <param name="id">Id of internal approval request generated by MIS platform.</param>
        public List<ApprovalTrailModel> GetApprovalTrail(long id)
        {
            var request = new ApiRequest(Format("{0}/Entity/ApprovalTrail"));
            // This id identifies an approval request, not the entity code used elsewhere in this
            // client.
            request.AddParameter("ID", id);

            return _apiConnection.Request<List<ApprovalTrailModel>>(request);
        }
    }
}
