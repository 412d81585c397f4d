/*
 * Reads operation tracking data. Each method sends a GET to an Operation route with the operation
 * and command names as query parameters, then returns whatever the shared connection deserialises,
 * with no local processing.
 */
using LanveVel.Scripting.PlatformApi.Connection;
using LanveVel.Scripting.PlatformApi.Models;
using System.Collections.Generic;
using System.Linq;

namespace LanveVel.Scripting.PlatformApi.Clients
{
    public class OperationClient : Client, IOperationClient
    {
        public OperationClient(IApiConnection connection, string tenant)
            : base(connection, tenant)
        { }

        public List<CommandModel> GetOperationDetails(string operation)
        {
            var request = new ApiRequest(Format("{0}/Operation/Details"), RestSharp.Method.GET);
            request.AddParameter("Operation", operation);
            return _apiConnection.Request<List<CommandModel>>(request);
        }
        public CommandModel GetCommandDetails(string operation, string command)
        {
            var request = new ApiRequest(Format("{0}/Operation/TrackingCommand"), RestSharp.Method.GET);
            request.AddParameter("Operation", operation);
            request.AddParameter("Command", command);
            return _apiConnection.Request<CommandModel>(request);
        }
        public List<OperationModel> TrackOperations(string[] operations)
        {
            var request = new ApiRequest(Format("{0}/Operation/Tracking"), RestSharp.Method.GET);
            // All names travel in one comma-joined parameter: {"A","B"} becomes "A,B" and an empty
            // array becomes "". A null array makes string.Join throw ArgumentNullException before
            // any request is sent.
            request.AddParameter("Operations", string.Join(",", operations));

            return _apiConnection.Request<List<OperationModel>>(request);
        }

    }
}
