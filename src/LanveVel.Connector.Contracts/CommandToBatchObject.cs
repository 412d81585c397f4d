/*
 * Bundles a context, an ordered list of operations and an untyped data payload into one batch
 * command.
 */
using System.Collections.Generic;

namespace LanveVel.Connector.Contracts
{
    public class CommandToBatchObject
    {
        public CommandContextToBatchObject Context { get; set; }
        public List<OperationObject> Operations { get; set; }
        public object Data { set; get; }
    }
}
