/*
 * Declares tracking the status of several operations at once and reading an operation's commands,
 * all of them or a single one.
 */
using System.Collections.Generic;
using LanveVel.Connector.PlatformApi.Connection;
using LanveVel.Connector.PlatformApi.Models;

namespace LanveVel.Connector.PlatformApi.Clients
{
    public interface IOperationClient
    {
        List<OperationModel> TrackOperations(string[] operations);
        List<CommandModel> GetOperationDetails(string operation);
        CommandModel GetCommandDetails(string operation, string command);
    }
}
