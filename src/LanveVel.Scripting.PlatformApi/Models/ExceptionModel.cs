/*
 * Data carrier for an error: a code, a type code, a message and details.
 */
using System;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class ExceptionModel
    {
        public String Code { get; set; }

        public String TypeCode { get; set; }

        public String Message { get; set; }

        public String Details { get; set; }
    }
}
