/*
 * Identifies one script file attached to a request, with version and execution type.
 */
using System;

namespace LanveVel.Scripting.Engine.Contracts
{
    public class RequestScriptFile
    {
        public string PhysicalName { get; set; }

        public short Version { get; set; }

        public string ExecutionType { get; set; }
    }
}
