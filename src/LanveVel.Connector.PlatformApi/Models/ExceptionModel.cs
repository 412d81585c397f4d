/*
 * Error record with a code, type code, message and details text.
 */
using System;

namespace LanveVel.Connector.PlatformApi.Models
{
    public class ExceptionModel
    {
        public string Code { get; set; }

        public string TypeCode { get; set; }

        public string Message { get; set; }

        public string Details { get; set; }
    }
}
