/*
 * Holds a script's code, version and source text for execution.
 */
using System;

namespace LanveVel.Scripting.Core.Contracts {
    public class Script {
        public string Code    { get; set; }
        public short  Version { get; set; }
        public string Text    { get; set; }
    }
}
