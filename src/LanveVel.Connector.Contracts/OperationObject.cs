/*
 * Describes one operation by reference, namespace, type and action strings, with positional
 * parameters and an optional script.
 */
namespace LanveVel.Connector.Contracts
{
    public class OperationObject
    {
        public string Reference { get; set; }

        public string Namespace { get; set; }

        public string Type { get; set; }

        public string Action { get; set; }

        public object[] Parameters { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays distinct from an explicit false.
        /// </summary>
        public bool? ReturnInResponse { get; set; }

        public string Script { get; set; }

        public string ScriptVersion { get; set; }
    }
}
