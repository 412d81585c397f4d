using System.Collections.Generic;
using System.Linq;
using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;
using RestSharp;

namespace LanveVel.Connector.PlatformApi.Clients
{
    /// <summary>
    /// Exposes functionality for working with MisBooster Platform Operations
    /// </summary>
    public class OperationClient : Client, IOperationClient
    {

        /// <summary>
        /// Creates a new instance of <see cref="LanveVel.Connector.PlatformApi.Clients.OperationClient"/>
        /// </summary>
        /// <param name="connection"><see cref="LanveVel.Connector.PlatformApi.Connection.IApiConnection"/>> used to invoke API methods</param>
        /// <param name="tenant">Platform Tenant</param>
        public OperationClient(IApiConnection connection, string tenant) : base(connection, tenant) { }

        /// <summary>
        /// Retrieves Operation Details
        /// </summary>
        /// <param name="operation">Operation Code</param>
        /// <returns>List of steps associated with the operation</returns>
        public List<CommandModel> GetOperationDetails(string operation)
        {
            // The {0} placeholder is filled by the base class Format before the request is built.
            // The operation code travels as a query-string parameter.
            ApiRequest request = new ApiRequest(Format("{0}/Operation/Details"), Method.GET);
            request.AddParameter("Operation", operation);
            return this._apiConnection.Request<List<CommandModel>>(request);
        }

        /// <summary>
        /// Retrieves the Command Step Details
        /// </summary>
        /// <param name="operation">Operation Code</param>
        /// <param name="command">Command Step Code</param>
        /// <returns><see cref="LanveVel.Connector.PlatformApi.Models.CommandModel"/> instance, <code>null</code> if not found</returns>
        public CommandModel GetCommandDetails(string operation, string command)
        {
            ApiRequest request = new ApiRequest(Format("{0}/Operation/TrackingCommand"), Method.GET);
            request.AddParameter("Operation", operation);
            request.AddParameter("Command", command);
            return this._apiConnection.Request<CommandModel>(request);
        }

        /// <summary>
        /// Tracks a list fo operations
        /// </summary>
        /// <param name="operations">Operation code list</param>
        /// <returns>List of Operations</returns>
        public List<OperationModel> TrackOperations(string[] operations)
        {
            ApiRequest request = new ApiRequest(Format("{0}/Operation/Tracking"), Method.GET);
            // Codes are sent as one comma-separated value, so a code that itself contains a comma
            // would be read as two. An empty array sends an empty string, and a null array makes
            // string.Join throw ArgumentNullException.
            request.AddParameter("Operations", string.Join(",", operations));
            return this._apiConnection.Request<List<OperationModel>>(request);
        }
    }
}
