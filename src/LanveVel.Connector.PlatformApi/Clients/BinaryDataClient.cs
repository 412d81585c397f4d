/*
 * Downloads a named file from the tenant's BinaryData endpoint and buffers the whole response in
 * memory, so the caller gets a readable stream back.
 */
using System;
using System.IO;
using LanveVel.Connector.PlatformApi.Connection;
using RestSharp;

namespace LanveVel.Connector.PlatformApi.Clients
{
    public class BinaryDataClient : Client, IBinaryDataClient
    {
        public BinaryDataClient(IApiConnection connection, string tenant)
            :base(connection, tenant)
        {
        }

        public Stream GetFile(string fileName)
        {
            var request = new ApiRequest(Format("{0}/BinaryData/Get"));
            request.AddParameter("filename", fileName);

            var memoryStream = new MemoryStream();
            request.ResponseWriter = responseStream => responseStream.CopyTo(memoryStream);
            _apiConnection.FileStreamRequest(request);

            // Rewinds the buffer because copying left its position at the end, where a caller's
            // read would return nothing.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }
    }
}
