#region Using Directives

using Microsoft.AspNet.SignalR.Client;

using LanveVel.Scripting.Core.Contracts;

using System;
using System.Collections.Generic;
using System.Threading;


#endregion

namespace LanveVel.Scripting.ConnectorClient
{
    /// <summary>
    /// Each Execute call opens its own hub connection, sends one request and waits for a single
    /// reply before closing.
    /// </summary>
    public class ConnectorClient
    {
        private string _apiAddress { get; set; }
		private string _endpoint { get; set; }

		public ConnectorClient(string apiAddress, string endpoint)
		{
			_apiAddress = apiAddress;
			_endpoint = endpoint;
		}


		public ConnectorResponse Execute(Guid tenant, Script script, ContextData context, object entity, Dictionary<string, object> parameters)
        {

			var request = new { tenant, script, context, entity, parameters };

			bool answered = false;
            ConnectorResponse responseObject = null;

			// Default response object
			ConnectorResponse defaultResponseObject = new ConnectorResponse();
			defaultResponseObject.StatusCode = "OK";
			
            using (var connection = new HubConnection(_apiAddress))
            {
				connection.Headers.Add("endpoint", "YOUR_ENDPOINT_ID");
				connection.Headers.Add("secret", "YOUR_ENDPOINT_SECRET");

				var proxy = connection.CreateHubProxy("LanveVelConnector");

				// Set up the response callback
				var responseReceived = new ManualResetEvent(false);
				// Wait for an answer from the connector, registered before the call so that an
				// answer arriving as soon as Execute returns is not missed
				proxy.On<ConnectorResponse>("Response", (resp) =>
				{
					responseObject = resp;
					responseReceived.Set();
				});

				connection.Start().Wait();
				try
				{
					// Call the execute server side and check for errors encountered
					var result = proxy.Invoke<bool>("Execute", _endpoint, request).Result;

					if(result)
                    {
						// WaitOne returns true only when the handler signalled within 25000 ms; the
						// check after the using block treats false as the timeout.
						answered = responseReceived.WaitOne(25000);
					}
                    else
                    {
						defaultResponseObject.StatusCode = "ErrorOnExternalSystem";
					}
				}
				catch (AggregateException exc)
				{
					defaultResponseObject.StatusCode = "ErrorOnExternalSystem";
					foreach (Exception inner in exc.InnerExceptions)
						defaultResponseObject.StatusMessage = defaultResponseObject.StatusMessage + inner.Message + " ";
					// An AggregateException comes from the blocking .Result on Invoke; each inner
					// message is appended with a trailing space, so the message ends in a space.
					responseReceived.Dispose();
					return defaultResponseObject;
				}
				catch (Exception exc)
				{
					defaultResponseObject.StatusCode = "ErrorOnExternalSystem";
					defaultResponseObject.StatusMessage = exc.Message;
					responseReceived.Dispose();
					return defaultResponseObject;
				}

				// The early returns in the catch blocks dispose the wait handle themselves and leave
				// the Stop to the using block.
				responseReceived.Dispose();
                connection.Stop();

            }
            // Error checking

            // Verification if the endpoint has been connected
            if (defaultResponseObject.StatusCode.Equals("ErrorOnExternalSystem"))
            {
                return defaultResponseObject;
            }
            // Timeout
            if (!answered)
            {
                defaultResponseObject.StatusCode = "Timeout";
                return defaultResponseObject;
            }
            // Error from external api
            if (!responseObject.StatusCode.Equals("OK", StringComparison.InvariantCultureIgnoreCase))
            {
                defaultResponseObject.StatusCode = "ErrorOnExternalSystem";
                defaultResponseObject.StatusMessage = responseObject.StatusMessage;
                return defaultResponseObject;
            }
            // Final check, respond with a timeout message if not all properties are met
            if (responseObject.Result == null)
            {
                defaultResponseObject.StatusCode = "Timeout";
                return defaultResponseObject;
            }
            // No error, give the original object as a response
            defaultResponseObject.Result = responseObject.Result;
            defaultResponseObject.StatusMessage = responseObject.StatusMessage;
            return defaultResponseObject;
        }
    }
}
