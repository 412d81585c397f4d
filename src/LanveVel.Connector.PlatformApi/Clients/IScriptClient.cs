/*
 * Declares downloading a script's content as a string by its code.
 */
using LanveVel.Connector.PlatformApi.Connection;

namespace LanveVel.Connector.PlatformApi.Clients
{
    public interface IScriptClient
    {
        string Download(string code);
    }
}
