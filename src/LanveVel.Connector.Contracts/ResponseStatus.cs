/*
 * Holds two status strings, OK and GenericException, as compile-time constants.
 */
namespace LanveVel.Connector.Contracts
{
    public static class ResponseStatus
    {
        public const string OK = "OK";
        public const string GENERIC_EXCEPTION = "GenericException";
    }
}
