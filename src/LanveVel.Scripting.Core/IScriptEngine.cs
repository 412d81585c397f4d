/*
 * Contract for engines that run a Script against an entity, context and named parameters and
 * return a ScriptResponse.
 */
using System.Collections.Generic;
using LanveVel.Scripting.Core.Contracts;

namespace LanveVel.Scripting.Core {
    public interface IScriptEngine {
        ScriptResponse Execute(Script script, object entity, ContextData context, Dictionary<string, object> parameters);
    }
}
