/*
 * Connects the connector's entry points to the script engine. Script mode reads a local .csx file.
 * The hub's Execute, Command and Query fetch the script text from the platform by its code, and
 * all of them run it through one shared ScriptEvaluator. Command and Query go through Run, which
 * authenticates with the connector user from options and builds the ContextData that scripts
 * receive. Evaluate downloads each script, runs it and raises any response that is not OK, and Run
 * turns every exception into a GENERIC_EXCEPTION response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanveVel.Connector.Contracts;
using LanveVel.Scripting.Core.Contracts;
using LanveVel.Scripting.Engine.Contracts;
using LanveVel.Scripting.Engine.Services;
using Newtonsoft.Json;
using NLog;

namespace LanveVel.Connector.ScriptAdapter
{
    /// <summary>Runs the connector's scripts through ScriptEvaluator with the C# script engine.</summary>
    public class ScriptAdapter
    {
        /// <summary>
        /// Built once in the constructor and shared by every call on this adapter.
        /// </summary>
        private readonly ScriptEvaluator _evaluator;

        /// <param name="references">Folders searched for the assemblies that scripts reference.</param>
        public ScriptAdapter(string[] references)
        {
            _evaluator = new ScriptEvaluator(new CSharpScriptEngine(references));
        }

        /// <summary>Script mode: runs a .csx file with a ContextData and an entity, both JSON and optional.</summary>
        public Response Execute(Logger logger, string script, string context, string entity)
        {
            // Without a context string, a default ContextData is used, so no tenant or API
            // settings come from input.
            var contextData = string.IsNullOrEmpty(context) ? new ContextData() : JsonConvert.DeserializeObject<ContextData>(context);
            // With no target type, Json.NET gives the script a JSON token tree rather than a typed
            // model.
            var entityObject = string.IsNullOrEmpty(entity) ? null : JsonConvert.DeserializeObject(entity);
            // The code is the bare file name, so "scripts/Invoice.csx" gives "Invoice". No version
            // is set.
            var text = new Script { Code = Path.GetFileNameWithoutExtension(script), Text = File.ReadAllText(script) };
            logger.Info("Executing script " + text.Code);
            return _evaluator.ExecuteWithText(contextData.Tenant, text, entityObject, contextData, new Dictionary<string, object>());
        }

        /// <summary>The hub's Execute: downloads the script by its code with the context's API credentials, then runs it.</summary>
        public Response Execute(Logger logger, string code, short version, ContextData contextData, object entity, Dictionary<string, object> parameters)
        {
            // Here the credentials come from the caller's context, whereas Run uses the connector
            // user from options.
            var api = new LanveVel.Scripting.PlatformApi.ApiClient(contextData.Api.Endpoint, contextData.Tenant);
            api.Authenticate(contextData.Api.Email, contextData.Api.Password);
            // A failed download throws straight to the caller, because this overload catches
            // nothing.
            var script = new Script { Code = code, Version = version, Text = api.Script.Download(code) };
            logger.Info("Executing script " + code);
            return _evaluator.ExecuteWithText(contextData.Tenant, script, entity, contextData, parameters ?? new Dictionary<string, object>());
        }

        /// <summary>Runs each operation's script in order; the results of those marked ReturnInResponse go back under their Reference.</summary>
        public GenericResponseObject Command(Logger logger, ContextDataObject context, List<OperationObject> operations, object data, IDictionary<string, object> options)
        {
            return Run(logger, context, options, (api, contextData) =>
            {
                // Every operation's script gets the same batch, holding all operations and the
                // data, as its Entity. The current operation goes in Parameters["Operation"].
                var batch = new CommandToBatchObject { Context = BatchContext(context), Operations = operations, Data = data };
                var results = new Dictionary<string, object>();
                foreach (var operation in operations)
                {
                    // A failing script throws out of Evaluate, which stops the loop. Later
                    // operations never run, and Run discards the results collected so far.
                    var response = Evaluate(logger, api, operation.Script, contextData, batch, new Dictionary<string, object> { ["Operation"] = operation });
                    // Only a value of true keeps the result. If two operations share a Reference,
                    // the later result replaces the earlier one.
                    if (operation.ReturnInResponse == true)
                    {
                        results[operation.Reference] = response;
                    }
                }
                return results;
            });
        }

        /// <summary>Runs the script named by the query settings; the result is the QueryResult that it returns.</summary>
        public GenericResponseObject Query(Logger logger, ContextDataObject context, string query, IDictionary<string, object> options)
        {
            return Run(logger, context, options, (api, contextData) =>
            {
                // The whole settings object becomes the script's Entity, while the batch context
                // goes in Parameters["Context"].
                var settings = JsonConvert.DeserializeObject<QuerySettings>(query);
                return Evaluate(logger, api, settings.Query, contextData, settings, new Dictionary<string, object> { ["Context"] = BatchContext(context) }).Result;
            });
        }

        /// <summary>
        /// The tenant is not copied into the batch context.
        /// </summary>
        private static CommandContextToBatchObject BatchContext(ContextDataObject context) =>
            new CommandContextToBatchObject { Username = context.Username, Password = context.Password, Company = context.Company, Parameters = context.Parameters };

        /// <summary>Authenticates with the connector's user and runs the work; any failure becomes a GenericException.</summary>
        private GenericResponseObject Run(Logger logger, ContextDataObject context, IDictionary<string, object> options, Func<LanveVel.Connector.PlatformApi.ApiClient, ContextData, object> work)
        {
            try
            {
                // A missing key or a value that is not a string throws here, and the catch below
                // reports it.
                string endpoint = (string)options["ServerEndpoint"], user = (string)options["ConnectorUser"], password = (string)options["ConnectorUserPassword"];
                var api = new LanveVel.Connector.PlatformApi.ApiClient(endpoint, context.Tenant);
                api.Authenticate(user, password);
                // The parse result is ignored, so a tenant that is not a GUID leaves the tenant at
                // its default value instead of failing.
                Guid.TryParse(context.Tenant, out var tenant);
                var contextData = new ContextData { Tenant = tenant, Api = new ContextDataApi { Endpoint = endpoint, Email = user, Password = password } };
                return new GenericResponseObject { StatusCode = ResponseStatus.OK, Result = work(api, contextData) };
            }
            catch (Exception e)
            {
                // Only the message reaches the caller; the full exception is only logged.
                logger.Error(e, "Script failed");
                return new GenericResponseObject { StatusCode = ResponseStatus.GENERIC_EXCEPTION, StatusMessage = e.Message };
            }
        }

        /// <summary>Downloads and runs one script; a response other than OK throws with its message.</summary>
        private ResponseResult Evaluate(Logger logger, LanveVel.Connector.PlatformApi.ApiClient api, string code, ContextData contextData, object entity, Dictionary<string, object> parameters)
        {
            logger.Info("Executing script " + code);
            var response = _evaluator.ExecuteWithText(contextData.Tenant, new Script { Code = code, Text = api.Script.Download(code) }, entity, contextData, parameters);
            if (response.StatusCode != ResponseStatus.OK)
            {
                throw new InvalidOperationException(response.StatusMessage);
            }
            return response.Result;
        }
    }
}
