/*
 * Pairs a Serie string with an Int32 Numerator value.
 */
using System;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class InteractionNumeratorModel
    {
        public String Serie { get; set; }

        public Int32 Numerator { get; set; }
    }
}
