/*
 * One item row of an entity or interaction, with a code, flags, untyped external references and an
 * attribute dictionary that the constructor creates empty.
 */
using System.Collections.Generic;

namespace LanveVel.Connector.PlatformApi.Models
{
    public class EntityItemModel
    {
        public long ID { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }

        public object ExternalSystem { get; set; }

        public object ExternalCode { get; set; }

        public int RowNumber { get; set; }

        public Dictionary<string, object> Attributes { get; set; }

        public EntityItemModel()
        {
            Attributes = new Dictionary<string, object>();
        }
    }
}
