using System;
using System.Collections.Generic;
using System.Linq;
using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;
using RestSharp;

namespace LanveVel.Connector.PlatformApi.Clients
{
    /// <summary>
    /// Exposes functionality tom manage platform interactions
    /// </summary>
    public class ProcessInteractionClient : Client, IProcessInteractionClient
    {

        /// <summary>
        /// Creates a new instance of <see cref="LanveVel.Connector.PlatformApi.Clients.ProcessInteractionClient"/>
        /// </summary>
        /// <param name="connection"><see cref="LanveVel.Connector.PlatformApi.Connection.IApiConnection"/>> used to invoke API methods</param>
        /// <param name="tenant">Platform Tenant</param>
        public ProcessInteractionClient(IApiConnection connection, string tenant) : base(connection, tenant) { }

        /// <summary>
        /// Retrieves an interaction from the platform
        /// </summary>
        /// <param name="processType">Process Type code</param>
        /// <param name="interactionType">Interaction Type code</param>
        /// <param name="id">Interaction ID</param>
        /// <returns><see cref="LanveVel.Connector.PlatformApi.Models.InteractionModel"/></returns>
        public InteractionModel GetByID(string processType, string interactionType, long id)
        {
            ApiRequest request = new ApiRequest(Format("{0}/ProcessInteraction/GetProcessInteraction"), Method.GET);
            request.AddParameter("ID", id);
            var item = this._apiConnection.Request<InteractionModel>(request);
            // Every fetched model passes through SetInitialState before the caller sees it; not
            // found gives null.
            if (item != null)
                item.SetInitialState();
            return item;
        }

        /// <summary>
        /// Creates an interaction
        /// </summary>
        /// <param name="interaction">
        /// An instance of <see cref="LanveVel.Connector.PlatformApi.Models.InteractionModel"/>> or an object<br />
        /// </param>
        /// <returns>A <see cref="LanveVel.Connector.PlatformApi.Models.CommandResponseModel"/></returns>
        public CommandResponseModel Create(object interaction)
        {
            ApiRequest request = new ApiRequest(Format("{0}/ProcessInteraction/Create"), Method.POST);
            // The is test also matches subclasses of InteractionModel. Those are reduced to
            // GetCreateObject, while any other object, such as an anonymous type, is serialized as
            // given.
            if (interaction is InteractionModel)
            {
                request.AddBody(((InteractionModel)interaction).GetCreateObject());
            }
            else
            {
                request.AddBody(interaction);
            }
            return this._apiConnection.CommandRequest(request);
        }

        /// <summary>
        /// Updates an interaction in the platform
        /// </summary>
        /// <param name="interaction">
        /// An instance of <see cref="LanveVel.Connector.PlatformApi.Models.InteractionModel"/>> or an object<br />
        /// In order to use the object as input the following properties must be set:<br />
        /// <code>ID</code>: Interaction ID<br />
        /// <code>ProcessTypeCode</code>: Process Type code where the interaction will be created<br />
        /// <code>InteractionTypeCode</code>: Interaction Type code where the interaction will be created
        /// </param>
        /// <returns>A <see cref="LanveVel.Connector.PlatformApi.Models.CommandResponseModel"/></returns>
        public CommandResponseModel Update(object interaction)
        {
            ApiRequest request = new ApiRequest(Format("{0}/ProcessInteraction/Update"), Method.PUT);
            // Same split as Create, but a model contributes GetUpdateObject. A plain object is
            // sent unchanged, so nothing here checks that it carries the properties listed above.
            if (interaction is InteractionModel)
            {
                request.AddBody(((InteractionModel)interaction).GetUpdateObject());
            }
            else
            {
                request.AddBody(interaction);
            }

            return this._apiConnection.CommandRequest(request);
        }

        /// <summary>
        /// Annuls an interaction
        /// </summary>
        /// <param name="processType">Process Type code</param>
        /// <param name="interactionType">Interaction Type code</param>
        /// <param name="id">Interaction ID</param>
        /// <param name="reason">Post operation reason</param>
        /// <returns>A <see cref="LanveVel.Connector.PlatformApi.Models.CommandResponseModel"/></returns>
        public CommandResponseModel Annul(string processType, string interactionType, long id, string reason)
        {
            // Annulment goes to the Revert endpoint as a POST. The dictionary keys become the
            // body's property names, so renaming a key changes what the server receives.
            ApiRequest request = new ApiRequest(Format("{0}/ProcessInteraction/Revert"), Method.POST);
            var body = new Dictionary<string, object>();
            body["ProcessTypeCode"] = processType;
            body["InteractionTypeCode"] = interactionType;
            body["ID"] = id;
            body["Reason"] = reason;
            request.AddBody(body);
            return this._apiConnection.CommandRequest(request);
        }

        /// <summary>
        /// Fetches the next document number for a process type, interaction type and company. Serie
        /// defaults to an empty string and is still sent when the caller leaves it out.
        /// </summary>
        public InteractionNumeratorModel GetNextNumber(string processType, string interactionType, string company, string serie = "")
        {
            ApiRequest request = new ApiRequest(Format("{0}/ProcessInteractionType/GetNumberByProcessInteraction"), Method.GET);
            request.AddParameter("ProcessTypeCode", processType);
            request.AddParameter("InteractionTypeCode", interactionType);
            request.AddParameter("Serie", serie);
            request.AddParameter("Company", company);
            return this._apiConnection.Request<InteractionNumeratorModel>(request);
        }

        /// <summary>
        /// Fetches the approval history of one interaction, identified only by its ID.
        /// </summary>
        public List<ApprovalTrailModel> GetApprovalTrail(long id)
        {
            ApiRequest request = new ApiRequest(Format("{0}/ProcessInteraction/ApprovalTrail"), Method.GET);
            request.AddParameter("ID", id);
            return this._apiConnection.Request<List<ApprovalTrailModel>>(request);
        }

    }
}
