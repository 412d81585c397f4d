using LanveVel.Scripting.Core;
using LanveVel.Scripting.Core.Contracts;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using ScriptOptions = Microsoft.CodeAnalysis.Scripting.ScriptOptions;
using ScriptMetadataResolver = Microsoft.CodeAnalysis.Scripting.ScriptMetadataResolver;
using System.Collections.Generic;

namespace LanveVel.Scripting.Engine.Services
{
    /// <summary>
    /// Runs a script's text as C#; the script sees Entity, Context and Parameters and its last
    /// expression is the ScriptResponse.
    /// </summary>
    public class CSharpScriptEngine : IScriptEngine
    {
        private readonly ScriptOptions _options;

        /// <param name="references">Folders searched for the assemblies that a script names with #r.</param>
        public CSharpScriptEngine(string[] references)
        {
            _options = ScriptOptions.Default
                .WithMetadataResolver(ScriptMetadataResolver.Default.WithSearchPaths(references))
                .AddReferences(typeof(ScriptResponse).Assembly, typeof(System.Linq.Enumerable).Assembly)
                .AddImports("System", "System.Collections.Generic", "System.Linq", "LanveVel.Scripting.Core.Contracts");
        }

        public ScriptResponse Execute(Script script, object entity, ContextData context, Dictionary<string, object> parameters)
        {
            var globals = new ScriptGlobals { Entity = entity, Context = context, Parameters = parameters };
            return CSharpScript.EvaluateAsync<ScriptResponse>(script.Text, _options, globals, typeof(ScriptGlobals)).Result;
        }
    }

    /// <summary>What a script sees as its globals.</summary>
    public class ScriptGlobals
    {
        public object Entity { get; set; }
        public ContextData Context { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
    }
}
