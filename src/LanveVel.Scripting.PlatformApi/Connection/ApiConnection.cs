/*
 * Wraps a RestSharp client that is fixed to one API base address and one bearer token, and runs
 * the requests of the platform clients. Responses with JSON content are read by
 * DynamicJsonDeserializer. The synchronous typed, file and command calls turn a 403 into
 * UnauthorizedAccessException with the message from the body, and a 404 into null. The async calls
 * wrap RestSharp's callback in a TaskCompletionSource and map only a 404 to null.
 * FileStreamRequest and the untyped calls do no status handling.
 */
using Newtonsoft.Json;
using LanveVel.Scripting.PlatformApi.Authentication;
using LanveVel.Scripting.PlatformApi.Models;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace LanveVel.Scripting.PlatformApi.Connection
{
    public class ApiConnection : RestClient, IApiConnection
    {
        public ApiConnection(string endpoint, string token)
        {
            // make sure endpoint ends in a "/" so we map results
            //correctly to the Uri passed as the argument of the constructor
            // of the Uri class
            if (!endpoint.EndsWith("/"))
            {
                endpoint = endpoint + "/";
            }

            BaseUrl = new Uri(new Uri(endpoint), "v1");
            Authenticator = new BearerAuthenticator(token);

            // Registers the Newtonsoft-based reader for application/json, so Execute<T> fills
            // response.Data through it.
            AddHandler("application/json", new DynamicJsonDeserializer());
        }

        /// <summary>
        /// Sends the request and ignores the response, so neither failures nor status codes reach
        /// the caller.
        /// </summary>
        public void Request(IRestRequest request) {
                Execute(request);
        }

        /// <summary>
        /// Any status other than 403 and 404, other errors included, returns response.Data with no
        /// further check.
        /// </summary>
        public T Request<T>(IRestRequest request) where T : class, new()
        {
            var response = Execute<T>(request);

            if (response.StatusCode == HttpStatusCode.Forbidden) {
                 // Reads the server's error text from the 403 body through ExceptionModel.Message.
                 var exceptionMessage = JsonConvert.DeserializeObject<ExceptionModel>(response.Content).Message;
                 throw new UnauthorizedAccessException(exceptionMessage);
            }

            if (response.StatusCode == HttpStatusCode.NotFound) {
                return null;
            }

            return response.Data;
        }

        /// <summary>
        /// The task completes with no result as soon as the callback runs, whatever the status, and
        /// it carries no response data.
        /// </summary>
        public Task RequestAsync(IRestRequest request) {
            var tcs = new TaskCompletionSource<object>();

            ExecuteAsync(request, (response, handle) =>
            {
                try
                {
                    tcs.SetResult(null);
                }
                catch(Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Unlike Request&lt;T&gt;, a 403 does not become an exception here; a 404 yields null and
        /// every other status yields response.Data.
        /// </summary>
        public Task<T> RequestAsync<T>(IRestRequest request) where T : class, new()
        {
            var tcs = new TaskCompletionSource<T>();

            ExecuteAsync<T>(request,
                (response, handle) =>
                {
                    try
                    {
                        tcs.SetResult(response.StatusCode == HttpStatusCode.NotFound ? null : response.Data);
                    }
                    catch(Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                });

            return tcs.Task;
        }

        
        /// <summary>
        /// Deserializes the body as List&lt;T&gt; and returns it as IEnumerable&lt;T&gt;; a 404
        /// yields null, not an empty sequence.
        /// </summary>
        public Task<IEnumerable<T>> RequestListAsync<T>(IRestRequest request)
        {
            var tcs = new TaskCompletionSource<IEnumerable<T>>();

            ExecuteAsync<List<T>>(request,
                (response, handle) =>
                {
                    try
                    {
                        tcs.SetResult(response.StatusCode == HttpStatusCode.NotFound ? null : response.Data);
                    }
                    catch(Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                });

            return tcs.Task;
        }

        /// <summary>
        /// Returns the raw response text instead of a typed object, with the same 403 and 404
        /// handling as Request&lt;T&gt;.
        /// </summary>
        public string FileRequest(IRestRequest request) {
            var response = Execute<object>(request);
            if (response.StatusCode == HttpStatusCode.Forbidden) {
                 var exceptionMessage = JsonConvert.DeserializeObject<ExceptionModel>(response.Content).Message;
                 throw new UnauthorizedAccessException(exceptionMessage);
            }

            if (response.StatusCode == HttpStatusCode.NotFound) {
                return null;
            }

            return response.Content;
        }

        /// <summary>
        /// Returns the body bytes from RestSharp's DownloadData with no status checks.
        /// </summary>
        public byte[] FileStreamRequest(IRestRequest request) {
            return DownloadData(request);
        }

        public CommandResponseModel CommandRequest(IRestRequest request)
        {
            var response = Execute<object>(request);
            // Data is captured before the status checks, so a 500 can overwrite it with the raw
            // body below.
            var returnValue = new CommandResponseModel(){Data = response.Data};

            if (response.StatusCode == HttpStatusCode.Forbidden) {
                 var exceptionMessage = JsonConvert.DeserializeObject<ExceptionModel>(response.Content).Message;
                 throw new UnauthorizedAccessException(exceptionMessage);
            }

            if (response.StatusCode == HttpStatusCode.NotFound) {
                return null;
            }

            // On a 500, Data becomes the raw body string instead of the parsed value.
            if (response.StatusCode == HttpStatusCode.InternalServerError) {
                returnValue.Data = response.Content;
            }

            // Header names are matched ignoring case, as HTTP header names are.
            Parameter commandHeader = response.Headers.FirstOrDefault(p => p.Name.Equals("lanvevel-command", StringComparison.OrdinalIgnoreCase));
            if(commandHeader != null && commandHeader.Value != null)
            {
                returnValue.Command = commandHeader.Value.ToString();
            }

            Parameter operationHeader = response.Headers.FirstOrDefault(p => p.Name.Equals("lanvevel-operation", StringComparison.OrdinalIgnoreCase));
            if(operationHeader != null && operationHeader.Value != null)
            {
                returnValue.Operation = operationHeader.Value.ToString();
            }

            return returnValue;
        }
    }
}
