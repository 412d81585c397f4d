/*
 * Wraps the platform's entity endpoints. Each method builds an ApiRequest on an Entity route
 * through the base class's Format, adds query parameters or a body, and passes it to the shared
 * connection. That connection either deserialises a typed result or returns a CommandResponseModel
 * for commands. Reads come in two shapes: a typed EntityModel stamped with the requested type and
 * kind and put into its initial state, or a raw dictionary shaped by caller-supplied select and
 * where expressions. Writes accept any object, and Update and Approve first reduce an EntityModel
 * through GetUpdateObject.
 */
using LanveVel.Scripting.PlatformApi.Connection;
using LanveVel.Scripting.PlatformApi.Models;
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.PlatformApi.Clients
{
    public class EntityClient : Client, IEntityClient
    {
        public EntityClient(IApiConnection connection, string tenant)
            : base(connection, tenant)
        { }

        /// <summary>
        /// Sends Select and Where as empty strings, unlike the dictionary overload below, which
        /// lets the caller set both.
        /// </summary>
        public EntityModel GetByCode(string entityCode, string typeCode, EntityKind entityKind)
        {
            var request = new ApiRequest(Format("{0}/Entity/GetByCode"), RestSharp.Method.GET);
            request.AddParameter("EntityCode", entityCode);
            request.AddParameter("TypeCode", typeCode);
            request.AddParameter("MisEntityKind", entityKind.ToString());
            request.AddParameter("Select", "");
            request.AddParameter("Where", "");
            var entity = _apiConnection.Request<EntityModel>(request);
            // The caller's type code and kind are written onto the model before SetInitialState,
            // so both are already set when that call runs.
            if (entity != null)
            {
                entity.EntityTypeCode = typeCode;
                entity.MisEntityKind = entityKind;
                entity.SetInitialState();
                return entity;
            }
            return null;
        }
        /// <summary>
        /// The connection's dictionary is returned as is, with no initial-state step, so a null
        /// reply reaches the caller unchanged.
        /// </summary>
        public Dictionary<string, object> GetByCode(string entityCode, string typeCode, EntityKind entityKind, string select, string where)
        {
            var request = new ApiRequest(Format("{0}/Entity/GetByCode"), RestSharp.Method.GET);
            request.AddParameter("EntityCode", entityCode);
            request.AddParameter("TypeCode", typeCode);
            request.AddParameter("MisEntityKind", entityKind.ToString());
            request.AddParameter("Select", select);
            request.AddParameter("Where", where);
            return _apiConnection.Request<Dictionary<string, object>>(request);
        }

        public CommandResponseModel Create(object entity)
        {
            var request = new ApiRequest(Format("{0}/Entity/Create"), RestSharp.Method.POST);
            // The object is sent as given even when it is an EntityModel, unlike Update and
            // Approve, which send the model's GetUpdateObject result.
            request.AddBody(entity);
           return  _apiConnection.CommandRequest(request);
        }
        public CommandResponseModel Update(object entity)
        {
            var request = new ApiRequest(Format("{0}/Entity/Update"), RestSharp.Method.PUT);
          // An EntityModel is replaced by what GetUpdateObject(false) builds; any other object,
          // such as a dictionary, is serialised unchanged.
          if (entity is EntityModel)
                {
                    var body = ((EntityModel)entity).GetUpdateObject(false);
                    request.AddBody(body);
                }
                else
                {
                    request.AddBody(entity);
                }

                return _apiConnection.CommandRequest(request);
            }
        
        public CommandResponseModel Delete(string entityCode, string typeCode, EntityKind entityKind)
        {
            var request = new ApiRequest(Format("{0}/Entity/Remove"), RestSharp.Method.DELETE);
            // This route takes the entity code under the name Code rather than EntityCode, and
            // RequestID is always sent empty.
            request.AddParameter("Code", entityCode);
            request.AddParameter("TypeCode", typeCode);
            request.AddParameter("MisEntityKind", entityKind.ToString());
            request.AddParameter("RequestID", "");
            return _apiConnection.CommandRequest(request);
        }
        public List<ApprovalTrailModel> GetApprovalTrail(long id)
        {
            var request = new ApiRequest(Format("{0}/Entity/ApprovalTrail"), RestSharp.Method.GET);
            request.AddParameter("ID", id);
            return _apiConnection.Request<List<ApprovalTrailModel>>(request);
        }


        public CommandResponseModel Approve(object entity)
        {
            var request = new ApiRequest(Format("{0}/Entity/Approve"), RestSharp.Method.PUT);
            // Same branching as Update, but here GetUpdateObject receives true, the only call in
            // this class that passes it.
            if (entity is EntityModel)
            {
                var body = ((EntityModel)entity).GetUpdateObject(true);
                request.AddBody(body);
            }
            else
            {
                request.AddBody(entity);
            }

            return _apiConnection.CommandRequest(request);
        }

    }
}
