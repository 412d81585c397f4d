/*
 * Runs reporting queries against the platform. Execute flattens one QueryDefinitionModel into
 * individual GET parameters on the Query route. ExecuteToEntityItems instead posts a list of
 * definitions, wrapped in an object, to the entity-item route and receives one result per
 * definition. The single-query overload of ExecuteToEntityItems wraps its argument in a
 * one-element list and unwraps the first result, so both overloads share one request path.
 */
using LanveVel.Scripting.PlatformApi.Connection;
using LanveVel.Scripting.PlatformApi.Models;
using System.Collections.Generic;
using System.Linq;

namespace LanveVel.Scripting.PlatformApi.Clients
{
    public class QueryClient : Client, IQueryClient
    {
        public QueryClient(IApiConnection connection, string tenant)
            : base(connection, tenant)
        { }

        public QueryResultModel Execute(QueryDefinitionModel query)
        {
            var request = new ApiRequest(Format("{0}/Reporting/Query"), RestSharp.Method.GET);
            // Every definition property is sent as its own parameter, including unset ones, and
            // the two enum-like values are sent by name through ToString.
            request.AddParameter("Aggregate", query.Aggregate);
            request.AddParameter("AggregateType", query.AggregateType);
            request.AddParameter("BeginDay", query.BeginDay);
            request.AddParameter("BeginMonth", query.BeginMonth);
            request.AddParameter("BeginYear", query.BeginYear);
            request.AddParameter("Code", query.Code);
            request.AddParameter("CompanyCode", query.CompanyCode);
            request.AddParameter("DateField", query.DateField);
            request.AddParameter("EndDay", query.EndDay);
            request.AddParameter("EndMonth", query.EndMonth);
            request.AddParameter("EndYear", query.EndYear);
            request.AddParameter("GroupBy", query.GroupBy);
            request.AddParameter("IncludeInactives", query.IncludeInactives);
            request.AddParameter("InteractionTypeCode", query.InteractionTypeCode);
            request.AddParameter("MisEntityKind", query.MisEntityKind.ToString());
            request.AddParameter("OrderBy", query.OrderBy);
            request.AddParameter("Page", query.Page);
            request.AddParameter("ProcessTypeCode", query.ProcessTypeCode);
            request.AddParameter("QueryContext", query.QueryContext.ToString());
            // With a value, RelatedToEntity is sent as its text; without one, an empty string is
            // sent, so the parameter is always present.
            request.AddParameter("RelatedToEntity", query.RelatedToEntity.HasValue ? query.RelatedToEntity.ToString() : "");
            request.AddParameter("Select", query.Select);
            request.AddParameter("Take", query.Take);
            request.AddParameter("Where", query.Where);
            return _apiConnection.Request<QueryResultModel>(request);
        }

        /// <summary>
        /// Gives the posted body a single IDs property, so the list of definitions is serialised
        /// inside an object rather than as a bare array.
        /// </summary>
        class IDWrapper<T>
        {
            public IDWrapper(T entityIDs)
            {
                IDs = entityIDs;
            }
            public T IDs { get; set; }
        }

        public QueryResultModel ExecuteToEntityItems(QueryDefinitionModel query)
        {
            var result = this.ExecuteToEntityItems(new List<QueryDefinitionModel> { query });
            // A null or empty list both yield null; if the service returns more than one result,
            // only the first is kept.
            if (result != null && result.Count > 0)
            {
                return result.First();
            }

            return null;
        }

        public List<QueryResultModel> ExecuteToEntityItems(List<QueryDefinitionModel> queries)
        {
            var request = new ApiRequest(Format("{0}/Reporting/MisEntityItemQuery"), RestSharp.Method.POST);
            request.AddBody(new IDWrapper<List<QueryDefinitionModel>>(queries));
            return _apiConnection.Request<List<QueryResultModel>>(request);
        }

    }
}
