using System;
using System.IO;
using LanveVel.Connector.Service.Models;
using Newtonsoft.Json;

namespace LanveVel.Connector.Service.Helpers
{
    public class ConfigurationService
    {
        /// <summary>Reads Configuration.json from the program's folder.</summary>
        public Configuration GetConfigurations()
        {
            // CodeBase, not Location: the folder the program was started from, also when it runs shadow-copied.
            string folder = Path.GetDirectoryName(new Uri(typeof(ConfigurationService).Assembly.CodeBase).LocalPath);
            return JsonConvert.DeserializeObject<Configuration>(File.ReadAllText(Path.Combine(folder, "Configuration.json")));
        }
    }
}
