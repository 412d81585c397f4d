/*
 * Pairs a Serie string with an integer Numerator.
 */
namespace LanveVel.Connector.PlatformApi.Models
{
    public class InteractionNumeratorModel
    {
        public string Serie { get; set; }
       
        public int Numerator { get; set; }
    }
}
