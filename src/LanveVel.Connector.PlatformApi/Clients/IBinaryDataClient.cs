/*
 * Declares fetching a stored file by name as a readable stream.
 */
using System.IO;
using LanveVel.Connector.PlatformApi.Connection;
using RestSharp;

namespace LanveVel.Connector.PlatformApi.Clients
{
    public interface IBinaryDataClient
    {
        Stream GetFile(string fileName);
    }
}
