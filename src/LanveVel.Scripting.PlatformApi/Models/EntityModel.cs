/*
 * Models an entity record that snapshots its own state and later sends only what changed.
 * SetInitialState round-trips the object through Json.NET to get an independent copy in
 * _originalValue. GetUpdateObject always sends the identifying fields and passes the original and
 * current values of selected fields and of each attribute to checkForPropertyValueUpdates. It
 * hands the item lists to Util.getItemsDiff. SetInitialState must run before GetUpdateObject,
 * because the diff reads _originalValue.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class EntityModel : Updatable
    {
        /// <summary>
        /// Null until SetInitialState runs. GetUpdateObject dereferences it without a check, so
        /// calling that first throws NullReferenceException.
        /// </summary>
        private EntityModel _originalValue;

        public Int64 ID { get; set; }

        public String Operation { get; set; }

        /// <summary>
        /// Json.NET writes and reads this enum as its name rather than its integer value.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityKind MisEntityKind { get; set; }

        public String EntityTypeCode { get; set; }

        public String Code { get; set; }

        public String Name { get; set; }

        public String Description { get; set; }

        public Boolean Inactive { get; set; }

        public String ApprovalStatus { get; set; }

        public Object ApprovalNote { get; set; }
        
        public Object ApprovalStage { get; set; }

        public Object ApprovalStageName { get; set; }

        public Boolean CanRevert { get;  set; }

        public Boolean ApprovalFinished { get; set; }

        public Object ExternalSystemCode { get; set; }

        public Object ExternalCode { get; set; }

        public Dictionary<String, Object> Attributes { get; set; }

        public Dictionary<String, List<EntityItemModel>> Items { get; set; }

        public EntityModel()
        {
            // Every new entity defaults to the SAVE operation with empty attribute and item
            // collections, so the loops in GetUpdateObject never see null collections unless a
            // setter replaces them.
            Operation = "SAVE";
            Attributes = new Dictionary<String, Object>();
            Items = new Dictionary<String, List<EntityItemModel>>();
        }

        internal override void SetInitialState()
        {
            // Serializing and deserializing gives the snapshot its own Attributes and Items
            // collections, so later edits to this object do not change it. A plain field copy
            // would share the dictionaries.
            String serialized = JsonConvert.SerializeObject(this);

            _originalValue = JsonConvert.DeserializeObject<EntityModel>(serialized);
        }

        internal override Object GetUpdateObject(Boolean approveFields = false)
        {
            Dictionary < String, Object> obj = new Dictionary<String, Object>();

            obj["Operation"] = this.Operation;
            obj["MisEntityKind"] = this.MisEntityKind.ToString();
            obj["EntityTypeCode"] = this.EntityTypeCode;
            obj["ID"] = this.ID;

            // With approveFields, Code is sent unconditionally and only the approval status and
            // note are diffed. Otherwise Code, Name, Description and Inactive are diffed and the
            // approval fields are skipped.
            if(approveFields)
            {
                obj["Code"] = this.Code;

                checkForPropertyValueUpdates("ApprovalStatus", this._originalValue.ApprovalStatus, this.ApprovalStatus, obj);
                checkForPropertyValueUpdates("ApprovalNote", this._originalValue.ApprovalNote, this.ApprovalNote, obj);
            } 
            else
            {
                checkForPropertyValueUpdates("Code", this._originalValue.Code, this.Code, obj);
                checkForPropertyValueUpdates("Name", this._originalValue.Name, this.Name, obj);
                checkForPropertyValueUpdates("Description", this._originalValue.Description, this.Description, obj);
                checkForPropertyValueUpdates("Inactive", this._originalValue.Inactive, this.Inactive, obj);
            }
            
            Dictionary<String, Object> attrs = new Dictionary<String, Object>();

            foreach (KeyValuePair<String, Object> attr in this.Attributes)
            {
                // Snapshot attribute values come back from Json.NET as its own types. An Int32 5
                // stored as Object is read back as an Int64 5, so the old and current values can
                // differ in runtime type.
                if(_originalValue.Attributes.ContainsKey(attr.Key))
                {
                    checkForPropertyValueUpdates(attr.Key, this._originalValue.Attributes[attr.Key], attr.Value, attrs);
                }
                else
                {
                    checkForPropertyValueUpdates(attr.Key, null, attr.Value, attrs);
                }
            }
            
            obj["Attributes"] = attrs;
            obj["Items"] = Util.getItemsDiff(this.Items, this._originalValue.Items, this);

            return obj;
        }

        /// <summary>
        /// Ignores objToCompare and diffs against the snapshot taken by SetInitialState.
        /// </summary>
        internal override Object GetUpdateObject(Object objToCompare)
        {
            return GetUpdateObject();
        }
    }
}
