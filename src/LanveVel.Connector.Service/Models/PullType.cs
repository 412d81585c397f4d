/*
 * Kinds of pull; File, with value 0, is the only one.
 */
namespace LanveVel.Connector.Service.Models
{
    public enum PullType
    {
        File
    }
}
