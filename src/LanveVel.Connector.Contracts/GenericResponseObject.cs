/*
 * Carries a status code and message as strings, plus a result of any type.
 */
namespace LanveVel.Connector.Contracts
{
    public class GenericResponseObject
    {
        public string StatusCode { get; set; }

        public string StatusMessage { get; set; }

        public object Result { get; set; }
    }
}
