/*
 * Data carrier for one item row: ID, code, inactive flag, untyped external references, row number,
 * and an attribute dictionary. The constructor creates that dictionary empty, so callers can add
 * keys straight away.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class EntityItemModel
    {
        public Int64 ID { get; set; }

        public String Code { get; set; }

        public Boolean Inactive { get; set; }

        public Object ExternalSystem { get; set; }

        public Object ExternalCode { get; set; }

        public Int32 RowNumber { get; set; }

        public Dictionary<String, Object> Attributes { get; set; }

        public EntityItemModel()
        {
            Attributes = new Dictionary<String, Object>();
        }
    }
}
