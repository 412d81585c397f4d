/*
 * Newtonsoft binds properties by name, except ContextData, which is bound to the JSON key
 * "context".
 */
using System.Collections.Generic;
using LanveVel.Scripting.Core.Contracts;
using Newtonsoft.Json;

namespace LanveVel.Connector.Service.Models
{
    /// <summary>The hub's Execute request, as ConnectorClient sends it.</summary>
    public class ExecuteRequestModel
    {
        public Script Script { get; set; }

        [JsonProperty("context")]
        public ContextData ContextData { get; set; }

        /// <summary>
        /// Typed as object, so it holds whatever JSON shape arrives, such as a JObject.
        /// </summary>
        public object Entity { get; set; }

        public Dictionary<string, object> Parameters { get; set; }
    }
}
