/*
 * Serializable data classes that carry the context for a script run: tenant and operation
 * identifiers, an optional command, the user, API connection settings, script file descriptors,
 * and external systems keyed by string.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.Core.Contracts {
    [Serializable]
    public class ContextData {
        public Guid            Tenant          { get; set; }
        public string          OperationID     { get; set; }
        /// <summary>
        /// Nullable, so a context may have no command.
        /// </summary>
        public Guid?           CommandID       { get; set; }
        public ContextDataUser User            { get; set; }
        public ContextDataApi  Api             { get; set; }
        /// <summary>
        /// Starts empty, so a new instance can be enumerated without a null check unless null is
        /// assigned.
        /// </summary>
        public List<ContextDataScriptFile> Files { get; set; } = new List<ContextDataScriptFile>();
        /// <summary>
        /// Also starts empty, and the default comparer makes key lookups case-sensitive.
        /// </summary>
        public Dictionary<string, ContextDataExternalSystem> ExternalSystems { get; set; } = new Dictionary<string, ContextDataExternalSystem>();
    }
    [Serializable]
    public class ContextDataUser {
        public string Email { get; set; }
        public string Language { get; set; }
    }
    [Serializable]
    public class ContextDataApi {
        public string Endpoint { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
    [Serializable]
    public class ContextDataScriptFile {
        public string Code { get; set; }
        public string PhysicalName { get; set; }
        public string Name { get; set; }
        public short Version { get; set; }
        public short EngineVersion { get; set; }
        public string ExecutionType { get; set; }
        public string LanguageType { get; set; }
    }
    [Serializable]
    public class ContextDataExternalSystem {
        public string Code { get; set; }
        public string ConnectorCode { get; set; }
        /// <summary>
        /// Not initialized, so it stays null until assigned.
        /// </summary>
        public IDictionary<string, object> Parameters { get; set; }
    }
}
