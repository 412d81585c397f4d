/*
 * Pairs command and operation strings with an untyped Data payload.
 */
using System;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class CommandResponseModel
    {
        public String Command { get; set; }

        public String Operation { get; set; }

        public Object Data { get; set; }
    }
}
