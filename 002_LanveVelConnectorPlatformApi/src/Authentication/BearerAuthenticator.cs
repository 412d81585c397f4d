using System.Linq;
using System.Net;
using RestSharp;

namespace LanveVel.Connector.PlatformApi.Authentication
{
    public class BearerAuthenticator : OAuth2Authenticator
    {
        readonly string _authorizationValue;

        public BearerAuthenticator(string accessToken) : base(accessToken)
        {
            _authorizationValue = "Bearer " + accessToken;
        }

        public override void Authenticate(IRestClient client, IRestRequest request)
        {
            // An Authorization header already on the request is left untouched, so a header the
            // caller sets wins over this token.
            if (!request.Parameters.Any(p => p.Name.Equals("Authorization", System.StringComparison.OrdinalIgnoreCase)))
            {
                request.AddParameter("Authorization", _authorizationValue, ParameterType.HttpHeader);                                
            }
        }      
    }
}
