/*
 * Exchanges user credentials for a token by posting a password grant as form fields to the token
 * resource and reading access_token from the JSON reply, which is null if a 200 reply lacks it.
 */
using System;
using System.Net;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace LanveVel.Scripting.PlatformApi.Authentication
{
    /// <summary>
    /// Asks the platform's token endpoint for a bearer token with the user's credentials.
    /// </summary>
    public static class OAuthClient
    {
        public static string getToken(string serverEndpoint, string username, string password)
        {
            var request = new RestRequest("token", Method.POST);
            request.AddParameter("grant_type", "password");
            request.AddParameter("username", username);
            request.AddParameter("password", password);

            var response = new RestClient(serverEndpoint).Execute(request);
            // An empty body is treated as an empty object; a body that is not JSON makes Parse
            // throw, whatever the status.
            var reply = string.IsNullOrEmpty(response.Content) ? new JObject() : JObject.Parse(response.Content);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                // The message is taken from error_description, then error, then RestSharp's
                // transport error.
                throw new UnauthorizedAccessException((string)reply["error_description"] ?? (string)reply["error"] ?? response.ErrorMessage);
            }
            return (string)reply["access_token"];
        }
    }
}
