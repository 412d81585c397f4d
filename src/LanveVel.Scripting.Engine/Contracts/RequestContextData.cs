/*
 * Holds caller context for a script request: identifiers, user, attached script files and external
 * system connections.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.Engine.Contracts
{
    public class RequestContextData
    {
        public RequestContextData()
        {
            // Lists start empty, so new instances never expose null here unless a setter assigns
            // it.
            Files = new List<RequestScriptFile>();
            Systems = new List<RequestExternalSystem>();
        }

        public string OperationID { get; set; }

        public Guid CommandID { get; set; }

        public RequestUserData User { get; set; }

        public List<RequestScriptFile> Files { get; set; }

        public List<RequestExternalSystem> Systems { get; set; }
    }
}
