/*
 * Models a platform entity and builds a change payload by diffing against a snapshot.
 * SetInitialState stores a separate copy in _originalValue. GetUpdateObject then always sends
 * Operation, kind, type code and ID, adds Code, Name, Description and Inactive only when they
 * differ from the snapshot, and diffs attributes and items. SetInitialState must run before
 * GetUpdateObject, otherwise _originalValue is null and the first comparison throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace LanveVel.Connector.PlatformApi.Models
{
    /// <summary>
    /// Entity object is used to represent objects from LanveVel systems.
    /// </summary>
    public class EntityModel : Updatable 
    {
        /// <summary>
        /// Snapshot that SetInitialState takes by a JSON round trip; it stays null until that call.
        /// </summary>
        private EntityModel _originalValue;

        #region Properties
        public long ID { get; set; }

        public string Operation { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public EntityKind MisEntityKind { get; set; }

        public string EntityTypeCode { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Inactive { get; set; }

        public string ApprovalStatus { get; set; }

        public object ApprovalNote { get; set; }

        public object ApprovalStage { get; set; }

        public object ApprovalStageName { get; set; }

        public bool CanRevert { get; set; }

        public bool ApprovalFinished { get; set; }

        public object ExternalSystemCode { get; set; }

        public object ExternalCode { get; set; }

        public Dictionary<string, object> Attributes { get; set; }

        public Dictionary<string, List<EntityItemModel>> Items { get; set; }
        #endregion

        #region Constructors
        public EntityModel()
        {
            // New entities default to the SAVE operation, and both collections start empty rather
            // than null.
            Operation = "SAVE";
            Attributes = new Dictionary<string, object>();
            Items = new Dictionary<string, List<EntityItemModel>>();
        }
        #endregion

        /// <summary>
        /// Serializing and then deserializing produces a copy that is independent of this instance,
        /// nested dictionaries and item lists included, so later edits here leave the snapshot
        /// unchanged.
        /// </summary>
        internal override void SetInitialState()
        {
            var tmp = JsonConvert.SerializeObject(this);
            _originalValue = JsonConvert.DeserializeObject<EntityModel>(tmp);
        }

        /// <summary>
        /// Compare the original version with the updated version
        /// and generates an object with the updated properties only
        /// </summary>
        internal override object GetUpdateObject()
        {
            // These four keys are written on every update, whether or not anything changed.
            var jo = new Dictionary<string, object>();

            //Add mandatory fields for an update operation
            jo["Operation"] = Operation;
            // Sent as the enum name, matching the StringEnumConverter applied to this property
            // during serialization.
            jo["MisEntityKind"] = MisEntityKind.ToString();
            jo["EntityTypeCode"] = EntityTypeCode;
            jo["ID"] = ID;

            //Check for updatable properties
            checkForPropertyValueUpdates("Code", _originalValue.Code, Code, jo);
            // A changed property is stored as {null, current}. For example, Name going from "A" to
            // "B" gives jo["Name"] = {null, "B"}, and an unchanged Name adds nothing.
            checkForPropertyValueUpdates("Name", _originalValue.Name, Name, jo);
            checkForPropertyValueUpdates("Description", _originalValue.Description, Description, jo);
            checkForPropertyValueUpdates("Inactive", _originalValue.Inactive, Inactive, jo);

            //Check for updatable attributes
            var attCollectionUpd = new Dictionary<string, object>();

            // An attribute absent from the snapshot is compared with null, so a new non-null
            // attribute is reported. An attribute removed from this instance is never visited, so
            // it produces no entry.
            foreach (var att in Attributes)
            {
                if (_originalValue.Attributes.ContainsKey(att.Key))
                    checkForPropertyValueUpdates(att.Key, _originalValue.Attributes[att.Key], att.Value, attCollectionUpd);
                else
                    checkForPropertyValueUpdates(att.Key, null, att.Value, attCollectionUpd);
            }

            // This key is always present, even when no attribute changed and the dictionary is
            // empty.
            jo["Attributes"] = attCollectionUpd;

            //Check for updatable items
            jo["Items"] = Util.getItemsDiff(Items, _originalValue.Items, this);

            return jo;
        }

        /// <summary>
        /// Ignores objToCompare and always diffs against the stored snapshot.
        /// </summary>
        internal override object GetUpdateObject(object objToCompare)
        {
            return GetUpdateObject();
        }
    }
}
