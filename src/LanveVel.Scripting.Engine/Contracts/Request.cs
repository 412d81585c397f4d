/*
 * Plain data carrier for one script run: tenant, caller context, target entity, script source and
 * loosely typed parameters.
 */
using System;

namespace LanveVel.Scripting.Engine.Contracts
{
    public class Request
    {
        public Guid Tenant { get; set; }

        public RequestContextData ContextData { get; set; }

        public object Entity { get; set; }

        public string ScriptText { get; set; }

        public Object Parameters { get; set; }
    }
}
