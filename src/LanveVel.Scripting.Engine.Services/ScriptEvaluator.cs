/*
 * Runs a script through the injected engine and turns the outcome into a status-coded response, so
 * exceptions never escape to the caller. On success, the engine's result fields are copied into a
 * new response result and the status becomes "OK". On failure, the status becomes
 * "ScriptException" and only an error message is reported.
 */
using LanveVel.Scripting.Core;
using LanveVel.Scripting.Core.Contracts;
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.Engine.Services
{
    public class ScriptEvaluator : IScriptEvaluator
    {
        private readonly IScriptEngine _scriptEngine;
        public ScriptEvaluator(IScriptEngine scriptEngine)
        {
            _scriptEngine = scriptEngine;
        }

        public Contracts.Response ExecuteWithText(Guid tenantCode, Script script, Object entity, ContextData context, Dictionary<string, Object> parameters)
        {
            var response = new Contracts.Response();

            try
            {
                // The engine's result object is not returned directly; the fields it exposes are
                // copied one by one below.
                var r = _scriptEngine.Execute(script, entity, context, parameters);
                response.Result = new Contracts.ResponseResult
                {
                    Message = r.Message,
                    UpdateEntityProperties = r.UpdateEntityProperties,
                    Actions = r.Actions,
                    RedirectUrl = r.RedirectUrl,
                    Result = r.Result
                };
                response.StatusMessage = response.Result.Message;
                response.StatusCode = "OK";
            }
            catch (Exception ex)
            {
                response.StatusCode = "ScriptException";
                // Only one level of nesting is unwrapped, and Result is not assigned on this path.
                response.StatusMessage = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }
            return response;
        }
    }
}
