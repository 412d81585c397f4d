/*
 * Runs C# script text through ScriptEvaluator with a fixed context user, entity 2 and parameter x
 * = 3. The tests check the OK response and how runtime and compile errors are reported.
 */
using System;
using System.Collections.Generic;
using LanveVel.Scripting.Core.Contracts;
using LanveVel.Scripting.Engine.Services;
using Xunit;

namespace LanveVel.Tests
{
    public class ScriptEngineTests
    {
        /// <summary>
        /// One evaluator, built over an empty folder list, serves both tests.
        /// </summary>
        private static readonly ScriptEvaluator Evaluator = new ScriptEvaluator(new CSharpScriptEngine(new string[0]));

        private static LanveVel.Scripting.Engine.Contracts.Response Run(string text) =>
            Evaluator.ExecuteWithText(Guid.Empty, new Script { Code = "T", Text = text }, 2, new ContextData { User = new ContextDataUser { Email = "a@b" } }, new Dictionary<string, object> { ["x"] = 3 });

        [Fact]
        public void ScriptSeesItsGlobalsAndReturnsItsResponse()
        {
            // Entity 2 times x 3 gives 6, so the message is the user email, a space and 6, and the
            // List Sum gives NumberOfRecords 3.
            var response = Run("new ScriptResponse { Message = Context.User.Email + \" \" + ((int)Entity * (int)Parameters[\"x\"]), Result = new QueryResult { NumberOfRecords = new List<int> { 1, 2 }.Sum() } }");
            Assert.Equal("OK", response.StatusCode);
            Assert.Equal("a@b 6", response.StatusMessage);
            Assert.Equal(3, ((QueryResult)response.Result.Result).NumberOfRecords);
        }

        [Fact]
        public void ErrorsBecomeScriptExceptions()
        {
            var runtime = Run("throw new InvalidOperationException(\"bad input\");");
            Assert.Equal(new[] { "ScriptException", "bad input" }, new[] { runtime.StatusCode, runtime.StatusMessage });
            // A compile failure also becomes a response, and its message contains the compiler's
            // error code text.
            Assert.Contains("error CS", Run("not C#").StatusMessage);
        }
    }
}
