/*
 * Request type whose DELETE, POST and PUT instances send their bodies as JSON through
 * ApiJsonSerializer; requests with other methods keep RestSharp's default format and serializer.
 */
using RestSharp;
using RestSharp.Serializers;

namespace LanveVel.Scripting.PlatformApi.Connection
{
    public class ApiRequest : RestRequest
    {
        public ApiRequest(Method method)
            : base(method)
        {
            // Both constructors hold the same method check, so a change to it must be made in
            // each.
            if (method.Equals(Method.DELETE) || method.Equals(Method.POST) || method.Equals(Method.PUT))
            {
                RequestFormat = DataFormat.Json;

                JsonSerializer = new ApiJsonSerializer();
            }
        }

        public ApiRequest(string resource, Method method) : base(resource, method)
        {
            if (method.Equals(Method.DELETE) || method.Equals(Method.POST) || method.Equals(Method.PUT))
            {
                RequestFormat = DataFormat.Json;

                JsonSerializer = new ApiJsonSerializer();
            }
        }
    }
}
