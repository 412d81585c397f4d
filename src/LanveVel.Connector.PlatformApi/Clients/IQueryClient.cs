/*
 * Declares running one query definition, or a batch of definitions that returns a list of results.
 */
using System.Collections.Generic;
using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;

namespace LanveVel.Connector.PlatformApi.Clients
{
    public interface IQueryClient
    {
        QueryResultModel Execute(QueryDefinitionModel query);

        List<QueryResultModel> ExecuteToEntityItems(List<QueryDefinitionModel> queries);        
    }
}
