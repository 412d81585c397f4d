/*
 * Declares reading, creating, updating and deleting platform entities, addressed by entity code,
 * type code and EntityKind, plus reading approval trails by numeric id.
 */
using System.Collections.Generic;
using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;

namespace LanveVel.Connector.PlatformApi.Clients
{
    public interface IEntityClient
    {
        /// <summary>
        /// Returns raw values keyed by name, shaped by the select and where arguments.
        /// </summary>
        Dictionary<string, object> GetByCode(string entityCode, string typeCode, EntityKind entityKind, string select, string where);
        EntityModel GetByCode(string entityCode, string typeCode, EntityKind entityKind);
        CommandResponseModel Create(object entity);
        CommandResponseModel Update(object entity);
        CommandResponseModel Delete(string entityCode, string typeCode, EntityKind entityKind);
        List<ApprovalTrailModel> GetApprovalTrail(long id);
    }
}
