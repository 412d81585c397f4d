/*
 * Serializer that RestSharp uses for JSON request bodies; Serialize calls Newtonsoft with default
 * settings and ignores RootElement, Namespace and DateFormat, and ContentType starts as
 * application/json.
 */
using Newtonsoft.Json;
using RestSharp.Serializers;

namespace LanveVel.Scripting.PlatformApi.Connection
{
    public class ApiJsonSerializer : ISerializer
    {
        public ApiJsonSerializer()
        {
            this.ContentType = "application/json";
        }
        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public string RootElement { get; set; }
        public string Namespace { get; set; }
        public string DateFormat { get; set; }
        public string ContentType { get; set; }
    }
}
