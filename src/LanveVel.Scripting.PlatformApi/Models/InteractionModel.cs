/*
 * Models a process interaction with attributes, grouped events and commitments, comments and
 * items, and builds its create and update payloads. GetCreateObject stamps each event and
 * commitment with its group key and 1-based row number, then collects each row's own create
 * dictionary. The update path diffs against a Json.NET snapshot taken by SetInitialState. It uses
 * checkForPropertyValueUpdates for attributes and Util helpers for items, events, commitments and
 * comments. SetInitialState must be called before GetUpdateObject.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class InteractionModel : Updatable
    {
        /// <summary>
        /// Null until SetInitialState runs. GetUpdateObject reads it without a check.
        /// </summary>
        private InteractionModel _originalValue;

        public String ProcessTypeCode { get; set; }

        public String InteractionTypeCode { get; set; }

        public String View { get; set; }

        public String Operation { get; set; }

        public Int32 ID { get; set; }

        public String NumberSerieCode { get; set; }

        public Int64 NumberSerieID { get; set; }

        public Int32 Number { get; set; }

        public String CompanyCode { get; set; }

        public DateTime DateCreated { get; set; }

        public String ApprovalStage { get; set; }

        public String ApprovalStageName { get; set; }

        public Boolean ApprovalFinished { get; set; }
        
        public String ExternalSystemCode { get; set; }

        public String ExternalCode { get; set; }

        public Dictionary<String, object> Attributes { get; set; }

        public Dictionary<String, List<CommitmentModel>> Commitments { get; set; }

        public Dictionary<String, List<EventModel>> Events { get; set; }

        public List<CommentModel> Comments { get; set; }

        public Dictionary<String, List<EntityItemModel>> Items { get; set; }

        /// <summary>
        /// Every collection starts empty rather than null, so GetCreateObject can iterate them
        /// directly. DateCreated is not set here and stays DateTime.MinValue unless assigned.
        /// </summary>
        public InteractionModel()
        {
            this.Operation = "SAVE";
            this.View = "Default";

            this.Attributes = new Dictionary<String, object>();
            this.Commitments = new Dictionary<String, List<CommitmentModel>>();
            this.Events = new Dictionary<String, List<EventModel>>();
            this.Comments = new List<CommentModel>();
            this.Items = new Dictionary<String, List<EntityItemModel>>();
        }

        internal override void SetInitialState()
        {
            // The round-trip creates new EventModel and CommitmentModel instances inside the
            // snapshot, so editing a row in the live lists leaves its snapshot copy unchanged for
            // the diff helpers.
            String serialized = Newtonsoft.Json.JsonConvert.SerializeObject(this);

            _originalValue = Newtonsoft.Json.JsonConvert.DeserializeObject<InteractionModel>(serialized);
        }

        /// <summary>
        /// Number and NumberSerieID are always sent as 0, whatever the properties hold. ID, View,
        /// the approval fields and the external codes are not included in the create payload.
        /// </summary>
        internal Object GetCreateObject()
        {
            Dictionary<String, Object> obj = new Dictionary<String, Object>();

            obj["Operation"] = this.Operation;
            obj["ProcessTypeCode"] = this.ProcessTypeCode;
            obj["InteractionTypeCode"] = this.InteractionTypeCode;
            obj["NumberSerieCode"] = this.NumberSerieCode;
            obj["Number"] = 0;
            obj["NumberSerieID"] = 0;
            obj["CompanyCode"] = this.CompanyCode;
            obj["DateCreated"] = this.DateCreated;
            obj["Attributes"] = this.Attributes;

            Dictionary<String, Object> events = new Dictionary<String, Object>();

            foreach (KeyValuePair<String, List<EventModel>> kvp in this.Events)
            {
                List<Object> evts = new List<Object>();

                foreach (EventModel evt in kvp.Value)
                {
                    // Changes the caller's event objects: EntityType and RowNumber keep these
                    // values after the call returns.
                    evt.EntityType = kvp.Key;
                    // IndexOf returns the first matching position, so the same instance listed
                    // twice gets the first position's number both times. For example, the list [a,
                    // b, a] stamps rows 1, 2 and 1, and a ends with RowNumber 1.
                    evt.RowNumber = kvp.Value.IndexOf(evt) + 1;

                    evts.Add(evt.GetCreateObject());
                }

                events[kvp.Key] = evts;
            }

            obj["Events"] = events;

            Dictionary<String, Object> commitments = new Dictionary<String, Object>();

            foreach (KeyValuePair<String, List<CommitmentModel>> kvp in this.Commitments)
            {
                List<Object> comms = new List<Object>();

                foreach (CommitmentModel com in kvp.Value)
                {
                    com.EntityType = kvp.Key;
                    // Same stamping as for events. CommitmentModel.GetCreateObject reads both
                    // values, so they must be set before that call.
                    com.RowNumber = kvp.Value.IndexOf(com) + 1;

                    comms.Add(com.GetCreateObject());
                }

                commitments[kvp.Key] = comms;
            }

            obj["Commitments"] = commitments;

            // Comments and Items go in as the live collections, not as per-row create
            // dictionaries.
            obj["Comments"] = this.Comments;
            obj["Items"] = this.Items;

            return obj;
        }

        internal override Object GetUpdateObject(Boolean approveFields = false)
        {
            Dictionary < String, Object> obj = new Dictionary<String, Object>();

            obj["Operation"] = this.Operation;
            obj["ProcessTypeCode"] = this.ProcessTypeCode;
            obj["InteractionTypeCode"] = this.InteractionTypeCode;
            obj["ID"] = this.ID;

            // Approval updates add the approval stage under the key ApprovalStageCode, plus the
            // numbering and company fields, sent as they are rather than diffed.
            if(approveFields)
            {
                obj["ApprovalStageCode"] = this.ApprovalStage;
                obj["NumberSerieID"] = this.NumberSerieID;
                obj["NumberSerieCode"] = this.NumberSerieCode;
                obj["CompanyCode"] = this.CompanyCode;
                obj["Number"] = this.Number;
            }
            
            Dictionary<String, Object> attrs = new Dictionary<String, Object>();

            // Only keys in the current Attributes are visited, so a key removed since the snapshot
            // produces no entry.
            foreach (KeyValuePair<String, Object> attr in this.Attributes)
            {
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
            // approveFields is passed on only to the event and commitment diffs; the item and
            // comment diffs do not receive it.
            obj["Events"] = Util.getTransactionalEntitiesDiff(this.Events, this._originalValue.Events, this, approveFields);
            obj["Commitments"] = Util.getTransactionalEntitiesDiff(this.Commitments, this._originalValue.Commitments, this, approveFields);

            // When approveFields is true, the payload has no Comments key at all.
            if(!approveFields)
            {
                obj["Comments"] = Util.getCommentsDiff(Comments, this._originalValue.Comments, this);
            }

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
