/*
 * Declares the transport that sends prepared RestSharp requests in synchronous and Task-based
 * forms, either discarding the body or turning it into T, a list, a string, raw bytes or a command
 * response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanveVel.Connector.PlatformApi.Models;
using Newtonsoft.Json;
using RestSharp;

namespace LanveVel.Connector.PlatformApi.Connection
{
    public interface IApiConnection
    {
        void Request(IRestRequest request);
        T Request<T>(IRestRequest request) where T : class, new();
        Task RequestAsync(IRestRequest request);
        Task<T> RequestAsync<T>(IRestRequest request) where T : class, new();
        Task<IEnumerable<T>> RequestListAsync<T>(IRestRequest request);
        string FileRequest(IRestRequest request);
        byte[] FileStreamRequest(IRestRequest request);
        CommandResponseModel CommandRequest(IRestRequest request);
    }
}
