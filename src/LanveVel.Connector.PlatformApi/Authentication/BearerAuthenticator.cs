/*
 * Adds a bearer Authorization header to each outgoing RestSharp request, using a value built once
 * from the access token given to the constructor.
 */
using System.Linq;
using System.Net;
using RestSharp;
using RestSharp.Authenticators;

namespace LanveVel.Connector.PlatformApi.Authentication
{
    public class BearerAuthenticator : IAuthenticator
    {
        readonly string _authorizationValue;

        public BearerAuthenticator(string accessToken)
        {
            _authorizationValue = "Bearer " + accessToken;
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {
            // A request that already has an Authorization parameter, matched by name
            // case-insensitively, is left as is, so it never gets a second one.
            if (!request.Parameters.Any(p => p.Name.Equals("Authorization", System.StringComparison.OrdinalIgnoreCase)))
            {
                request.AddParameter("Authorization", _authorizationValue, ParameterType.HttpHeader);                                
            }
        }      
    }
}
