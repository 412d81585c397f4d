/*
 * Calls two tenant-scoped BinaryData endpoints: GetFile downloads a named file into memory, and
 * UploadFile posts an in-memory buffer as a multipart file and blocks for the reply.
 */
using System;
using System.IO;
using LanveVel.Scripting.PlatformApi.Connection;
using Newtonsoft.Json;
using RestSharp;

namespace LanveVel.Scripting.PlatformApi.Clients
{
    public class BinaryDataClient : Client, IBinaryDataClient
    {
        public BinaryDataClient(IApiConnection connection, string tenant) : base(connection, tenant) { }

        /// <inheritdoc />
        public Stream GetFile(string fileName)
        {
            var request = new ApiRequest(Format("{0}/BinaryData/Get"), Method.GET);
            request.AddParameter("filename", fileName);

            var stream = new MemoryStream();

            // Each response body is copied into the local stream as it is read, so the whole file
            // ends up in memory.
            request.ResponseWriter = responseStream => responseStream.CopyTo(stream);

            _apiConnection.FileStreamRequest(request);
            // Rewinds so the caller reads from the first byte.
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }


        /// <inheritdoc />
        public string UploadFile(MemoryStream file, string fileName)
        {
            var request = new ApiRequest(Format("{0}/BinaryData/UploadToInbox"), Method.POST);
            // ToArray copies the whole buffer, whatever the stream's current position.
            byte[] bytes = file.ToArray();
            request.AddFile("file", bytes, fileName);

            // To avoid text/JSON also being appended to body.. 
            request.AlwaysMultipartFormData = true;

            // Send request.
            var requestTask = _apiConnection.RequestAsync<object>(request);

            // Wait for result of request - not ideal for async.
            requestTask.Wait();

            // Returns null when the response result is null.
            return requestTask.Result?.ToString();
        }
    }
}
