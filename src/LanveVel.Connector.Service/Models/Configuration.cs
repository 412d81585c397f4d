using System.Collections.Generic;

namespace LanveVel.Connector.Service.Models
{
    /// <summary>The connector's settings, read from Configuration.json.</summary>
    public class Configuration
    {
        public List<ConfigurationReference> References { get; set; } = new List<ConfigurationReference>();
        public ConfigurationServer Server { get; set; }
        public ConfigurationConnector Connector { get; set; }
    }

    /// <summary>A folder searched for the assemblies that scripts reference.</summary>
    public class ConfigurationReference
    {
        public string Path { get; set; }
    }

    public class ConfigurationServer
    {
        /// <summary>The platform's address: its hub and its REST API.</summary>
        public string Endpoint { get; set; }
    }

    public class ConfigurationConnector
    {
        public string Code { get; set; }
    }
}
