/*
 * Downloads an extensibility script by its code with a GET and returns the response through the
 * connection's FileRequest as a string, not as a deserialised model.
 */
using LanveVel.Scripting.PlatformApi.Connection;
using LanveVel.Scripting.PlatformApi.Models;

namespace LanveVel.Scripting.PlatformApi.Clients
{
    public class ScriptClient : Client, IScriptClient
    {
        public ScriptClient(IApiConnection connection, string tenant)
            : base(connection, tenant)
        { }

        public string Download(string code)
        {
            var request = new ApiRequest(Format("{0}/ExtensibilityScript/GetScript"), RestSharp.Method.GET);
            request.AddParameter("ScriptCode", code);

            return _apiConnection.FileRequest(request);
        }
    }
}
