/*
 * Serializable outcome of a script run: a message, an optional tabular result, untyped update and
 * redirect values, and named actions.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.Core.Contracts {
    [Serializable]
    public class ScriptResponse {
        public string Message { get; set; }
        public QueryResult Result { get; set; }
        public object UpdateEntityProperties { get; set; }
        public object RedirectUrl { get; set; }
        public IDictionary<string, object> Actions { get; set; }
    }
    [Serializable]
    public class QueryResult {
        public string[] Headers     { get; set; }
        /// <summary>
        /// Rectangular, so every row has equal length.
        /// </summary>
        public object[,] Data       { get; set; }
        public int NumberOfRecords  { get; set; }
    }
}
