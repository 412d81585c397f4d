/*
 * QueryClient runs platform reporting queries through the shared API connection, on paths built by
 * the base class Format helper. Execute sends one QueryDefinitionModel to Reporting/Query as a
 * GET, with each definition field as a query-string parameter. ExecuteToEntityItems posts a whole
 * list of definitions in one request body to the item-entity query endpoint.
 */
using System.Collections.Generic;
using System.Linq;
using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;
using RestSharp;

namespace LanveVel.Connector.PlatformApi.Clients
{
    /// <summary>
    /// Provides functionality to execute queries in the Platform
    /// </summary>
    public class QueryClient : Client, IQueryClient
    {
        /// <summary>
        /// Creates a new instance of <see cref="LanveVel.Connector.PlatformApi.Clients.QueryClient"/>
        /// </summary>
        /// <param name="connection"><see cref="LanveVel.Connector.PlatformApi.Connection.IApiConnection"/>> used to invoke API methods</param>
        /// <param name="tenant">Platform Tenant</param>
        public QueryClient(IApiConnection connection, string tenant) : base(connection, tenant) { }

        /// <summary>
        /// Implements a query against the platform
        /// </summary>
        /// <param name="query">Query Options</param>
        /// <returns>Query results</returns>
        public QueryResultModel Execute(QueryDefinitionModel query)
        {
            // Every definition field is added as its own parameter whatever its value, so unset
            // fields still go out with their default values.
            ApiRequest request = new ApiRequest(Format("{0}/Reporting/Query"), Method.GET);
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
            // MisEntityKind and QueryContext are sent as their ToString text rather than being
            // passed to AddParameter directly.
            request.AddParameter("MisEntityKind", query.MisEntityKind.ToString());
            request.AddParameter("OrderBy", query.OrderBy);
            request.AddParameter("Page", query.Page);
            request.AddParameter("ProcessTypeCode", query.ProcessTypeCode);
            request.AddParameter("QueryContext", query.QueryContext.ToString());
            // RelatedToEntity is nullable; when it has no value an empty string is sent, so the
            // parameter is present but blank.
            request.AddParameter("RelatedToEntity", query.RelatedToEntity.HasValue ? query.RelatedToEntity.ToString() : "");
            request.AddParameter("Select", query.Select);
            request.AddParameter("Take", query.Take);
            request.AddParameter("Where", query.Where);
            // The reply is deserialized into a single QueryResultModel by the connection's generic
            // Request.
            return this._apiConnection.Request<QueryResultModel>(request);
        }

        /// <summary>
        /// Executes a bulk query to the Item entity
        /// </summary>
        /// <param name="queries">List of queries</param>
        public List<QueryResultModel> ExecuteToEntityItems(List<QueryDefinitionModel> queries)
        {
            // This uses POST rather than the GET of Execute, so the definitions travel in the body
            // instead of the query string.
            ApiRequest request = new ApiRequest(Format("{0}/Reporting/MisEntityItemQuery"), Method.POST);
            // The list is wrapped in an anonymous object, so the body has a single Queries
            // property holding all definitions.
            request.AddBody(new {Queries = queries});
            // The reply is read back as a list of QueryResultModel.
            return this._apiConnection.Request<List<QueryResultModel>>(request);
        }
    }
 }
