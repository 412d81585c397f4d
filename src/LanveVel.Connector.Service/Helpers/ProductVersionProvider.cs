/*
 * Returns this assembly's version in dotted form, such as 1.2.0.0.
 */
namespace LanveVel.Connector.Service.Helpers
{
    public static class ProductVersionProvider
    {
        public static string GetVersion()
        {
            return typeof(ProductVersionProvider).Assembly.GetName().Version.ToString();
        }
    }
}
