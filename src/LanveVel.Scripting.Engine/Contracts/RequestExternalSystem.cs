/*
 * Connection details for one external system a script may reach: endpoint, version, credentials,
 * tenant and free-form parameters.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.Engine.Contracts
{
    public class RequestExternalSystem
    {
        public RequestExternalSystem()
        {
            // Parameters starts as an empty dictionary with case-sensitive keys, so values can be
            // added without a null check.
            Parameters = new Dictionary<string, Object>();
        }

        public string Company { get; set; }

        public string SystemCode { get; set; }

        public string Endpoint { get; set; }

        public string Version { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public Guid Tenant { get; set; }

        public Dictionary<String, Object> Parameters { get; set; }
    }
}
