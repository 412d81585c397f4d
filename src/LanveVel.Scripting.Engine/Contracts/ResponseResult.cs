/*
 * Payload of a script run: message, result, entity property updates, redirect target and named
 * actions, mostly typed as object.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.Engine.Contracts
{
    public class ResponseResult
    {
        public String Message { get; set; }

        public Object Result { get; set; }

        public Object UpdateEntityProperties { get; set; }

        public Object RedirectUrl { get; set; }

        public IDictionary<String, Object> Actions { get; set; }
    }
}
