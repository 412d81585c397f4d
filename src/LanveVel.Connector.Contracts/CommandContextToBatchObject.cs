/*
 * Holds the user name, password, company and a string-keyed parameter map that go with a batch
 * command.
 */
using System.Collections.Generic;

namespace LanveVel.Connector.Contracts
{
    public class CommandContextToBatchObject
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string Company { get; set; }

        public IDictionary<string, object> Parameters { get; set; }
    }
}
