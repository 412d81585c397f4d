/*
 * Contract for running script text for a tenant against an entity, context and named parameters,
 * returning a Response.
 */
using LanveVel.Scripting.Core.Contracts;
using LanveVel.Scripting.Engine.Contracts;
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.Engine
{
    public interface IScriptEvaluator
    {
        Response ExecuteWithText(System.Guid tenantCode, Script script, Object entity, ContextData context, Dictionary<string, Object> parameters);
    }
}
