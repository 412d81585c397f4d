/*
 * Wraps the process-interaction endpoints: reading one interaction by id, create, update, approve,
 * annul, the approval trail and next-number lookup. An InteractionModel gets special handling.
 * GetByID puts a returned model into its initial state, Create sends GetCreateObject, and Update
 * and Approve send GetUpdateObject with false and true respectively. Any other object is used as
 * the body unchanged. Numbering goes to a ProcessInteractionType route rather than
 * ProcessInteraction, and all requests run through the shared connection from the base class.
 */
using LanveVel.Scripting.PlatformApi.Connection;
using LanveVel.Scripting.PlatformApi.Models;
using System.Collections.Generic;

namespace LanveVel.Scripting.PlatformApi.Clients
{
    public class ProcessInteractionClient : Client, IProcessInteractionClient
    {
        public ProcessInteractionClient(IApiConnection connection, string tenant)
            : base(connection, tenant)
        { }

        /// <summary>
        /// Returns null when the service answers not found; otherwise SetInitialState is called on
        /// the returned model before it is handed to the caller.
        /// </summary>
        public InteractionModel GetByID(string processType, string interactionType, long id)
        {
            var request = new ApiRequest(Format("{0}/ProcessInteraction/GetProcessInteraction"), RestSharp.Method.GET);
            // Only ID is added to the request.
            request.AddParameter("ID", id);
            var entity = _apiConnection.Request<InteractionModel>(request);
            if (entity != null)
            {
                entity.SetInitialState();
            }
            return entity;
        }

        public CommandResponseModel Create(object interaction)
        {
            var request = new ApiRequest(Format("{0}/ProcessInteraction/Create"), RestSharp.Method.POST);
            // The type test decides the body: a model is reduced to its create shape, while
            // dictionaries or other objects are posted as they are.
            if (interaction is InteractionModel)
            {
                request.AddBody(((InteractionModel)interaction).GetCreateObject());
            }
            else
            {
                request.AddBody(interaction);
            }
            return _apiConnection.CommandRequest(request);
        }
        public CommandResponseModel Update(object interaction)
        {
            var request = new ApiRequest(Format("{0}/ProcessInteraction/Update"), RestSharp.Method.PUT);
            // Uses the update shape with false, the value that distinguishes a plain update from
            // Approve below.
            if (interaction is InteractionModel)
            {
                request.AddBody(((InteractionModel)interaction).GetUpdateObject(false));
            }
            else
            {
                request.AddBody(interaction);
            }
            return _apiConnection.CommandRequest(request);
        }

        public CommandResponseModel Annul(string processType, string interactionType, long id, string reason)
        {
            var request = new ApiRequest(Format("{0}/ProcessInteraction/Revert"), RestSharp.Method.POST);
            // Annul builds its body as a dictionary with four fixed keys instead of a model, and
            // posts it to the Revert route.
            var body = new Dictionary<string, object>();
            body["ProcessTypeCode"] = processType;
            body["InteractionTypeCode"] = interactionType;
            body["ID"] = id;
            body["Reason"] = reason;
            request.AddBody(body);
            return _apiConnection.CommandRequest(request);
        }

        /// <summary>
        /// serie defaults to an empty string and is always sent, so the Serie parameter is present
        /// even when the caller gives none.
        /// </summary>
        public InteractionNumeratorModel GetNextNumber(string processType, string interactionType, string company, string serie = "")
        {
            var request = new ApiRequest(Format("{0}/ProcessInteractionType/GetNumberByProcessInteraction"), RestSharp.Method.GET);
            request.AddParameter("ProcessTypeCode", processType);
            request.AddParameter("InteractionTypeCode", interactionType);
            request.AddParameter("Serie", serie);
            request.AddParameter("Company", company);
            return _apiConnection.Request<InteractionNumeratorModel>(request);
        }

        public List<ApprovalTrailModel> GetApprovalTrail(long id)
        {
            var request = new ApiRequest(Format("{0}/ProcessInteraction/ApprovalTrail"), RestSharp.Method.GET);
            request.AddParameter("ID", id);
            return _apiConnection.Request<List<ApprovalTrailModel>>(request);
        }

        public CommandResponseModel Approve(object interaction)
        {
            var request = new ApiRequest(Format("{0}/ProcessInteraction/Approve"), RestSharp.Method.PUT);
            if (interaction is InteractionModel)
            {
                // Passing true to GetUpdateObject is the only difference from the model branch in
                // Update.
                request.AddBody(((InteractionModel)interaction).GetUpdateObject(true));
            }
            else
            {
                request.AddBody(interaction);
            }
            return _apiConnection.CommandRequest(request);
        }

    }
}
