/*
 * Decodes response bodies with Newtonsoft into the requested type, ignoring RootElement, Namespace
 * and DateFormat; ApiConnection registers it for application/json replies.
 */
using RestSharp;
using RestSharp.Deserializers;
using Newtonsoft.Json;

namespace LanveVel.Connector.PlatformApi.Connection
{
    public class DynamicJsonDeserializer : IDeserializer
    {
        public T Deserialize<T>(IRestResponse response)
        {
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        public string RootElement { get; set; }
        public string Namespace { get; set; }
        public string DateFormat { get; set; }
    }
}
