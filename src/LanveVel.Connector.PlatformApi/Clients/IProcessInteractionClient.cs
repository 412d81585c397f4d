/*
 * Declares reading, creating, updating and annulling process interactions, identified by process
 * type, interaction type and numeric id, plus reading approval trails.
 */
using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;
using System.Collections.Generic;

namespace LanveVel.Connector.PlatformApi.Clients
{
    public interface IProcessInteractionClient
    {
        InteractionModel GetByID(string processType, string interactionType, long id);
        CommandResponseModel Create(object interaction);
        CommandResponseModel Update(object interaction);
        CommandResponseModel Annul(string processType, string interactionType, long id, string reason);
        /// <summary>
        /// The serie argument defaults to an empty string, so callers can leave it out when asking
        /// for a company's next number.
        /// </summary>
        InteractionNumeratorModel GetNextNumber(string processType, string interactionType, string company, string serie = "");
        List<ApprovalTrailModel> GetApprovalTrail(long id);
    }
}
