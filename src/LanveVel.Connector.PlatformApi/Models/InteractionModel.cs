using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanveVel.Connector.PlatformApi.Models
{
    /// <summary>
    /// Represent a PCA's interaction between agents.
    /// </summary>
    public class InteractionModel : Updatable
    {
        private InteractionModel _originalValue;


        #region Constructors
        public InteractionModel()
        {
            Operation = "SAVE";
            View = "Default";
            Attributes = new Dictionary<string, object>();
            Commitments = new Dictionary<string, List<CommitmentModel>>();
            Events = new Dictionary<string, List<EventModel>>();
            Comments = new List<CommentModel>();
            Items = new Dictionary<string, List<EntityItemModel>>();
        }
        #endregion 

        /// <summary>
        /// JSON round-trip copy so nested events, commitments and comments are not shared with the
        /// live object. Must run before GetUpdateObject.
        /// </summary>
        internal override void SetInitialState()
        {
            var tmp = JsonConvert.SerializeObject(this);
            _originalValue = JsonConvert.DeserializeObject<InteractionModel>(tmp);
        }

        /// <summary>
        /// Builds the insert payload with every field, not a diff.
        /// </summary>
        internal object GetCreateObject()
        {
            var jo = new Dictionary<string, object>();

            jo["Operation"] = Operation;
            jo["ProcessTypeCode"] = ProcessTypeCode;
            jo["InteractionTypeCode"] = InteractionTypeCode;
            jo["NumberSerieCode"] = NumberSerieCode;
            // Number and serie ID are sent as zero regardless of the properties, so only the serie
            // code picks the numbering on insert.
            jo["Number"] = 0;
            jo["NumberSerieID"] = 0;
            jo["CompanyCode"] = CompanyCode;
            jo["DateCreated"] = DateCreated;
            jo["Attributes"] = Attributes;

            var events = new Dictionary<string, Object>();

            foreach (var kvp in Events)
            {
                var lstEvents = new List<object>();

                foreach (var evt in kvp.Value)
                {
                    // Mutates each child: its type is set from the dictionary key it sits under.
                    evt.EntityType = kvp.Key;
                    // Row numbers count from 1 in list order, so a second entry gets 2. IndexOf
                    // uses the child's equality, and since the models do not override Equals it
                    // finds this same instance; a duplicate instance in one list gets the number
                    // of its first place.
                    evt.RowNumber = kvp.Value.IndexOf(evt)+1;
                    lstEvents.Add(evt.GetCreateObject());
                }

                events[kvp.Key] = lstEvents;
            }

            jo["Events"] = events;

            var commitments = new Dictionary<string, object>();

            foreach (var kvp in Commitments)
            {
                var lstCommitments = new List<object>();

                foreach (var cmmt in kvp.Value)
                {
                    cmmt.EntityType = kvp.Key;
                    cmmt.RowNumber = kvp.Value.IndexOf(cmmt)+1;
                    lstCommitments.Add(cmmt.GetCreateObject());
                }

                commitments[kvp.Key] = lstCommitments;
            }

            jo["Commitments"] = commitments;
            // Comments and items are passed whole, without per-row shaping.
            jo["Comments"] = Comments;   
            jo["Items"] = Items;

            return jo;
        }

        /// <summary>
        /// Compare the original version with the updated version
        /// and generates an object with the updated properties only
        /// </summary>
        internal override object GetUpdateObject()
        {
            var jo = new Dictionary<string, object>();

            //Add mandatory fields for an update operation
            jo["Operation"] = Operation;
            jo["ProcessTypeCode"] = ProcessTypeCode;
            jo["InteractionTypeCode"] = InteractionTypeCode;
            jo["ID"] = ID;

            //Check for upadted attributes
            var attCollectionUpd = new Dictionary<string, object>();

            // Removed attribute keys are not reported; new keys are compared against null.
            foreach (var kvp in Attributes)
            {
                if (_originalValue.Attributes.ContainsKey(kvp.Key))
                    checkForPropertyValueUpdates(kvp.Key, _originalValue.Attributes[kvp.Key], kvp.Value, attCollectionUpd);
                else
                    checkForPropertyValueUpdates(kvp.Key, null, kvp.Value, attCollectionUpd);
            }

            jo["Attributes"] = attCollectionUpd;

            // Items, events, commitments and comments are each diffed against the snapshot by
            // Util.
            jo["Items"] = Util.getItemsDiff(Items, _originalValue.Items, this);

            //Check for updated events
            jo["Events"] = Util.getTransactionalEntitiesDiff<EventModel>(Events, _originalValue.Events, this); 

            //Check for updated commitments
            jo["Commitments"] = Util.getTransactionalEntitiesDiff<CommitmentModel>(Commitments, _originalValue.Commitments, this); 

            //Check for updated comments
            jo["Comments"] = Util.getCommentsDiff(Comments, _originalValue.Comments, this);
           
            return jo;
        }

        /// <summary>
        /// Compare the original version with the updated version
        /// and generates an object with the updated properties only.
        /// Used to check the internal updates and does not make any request to the server.
        /// </summary>
        internal override object GetUpdateObject(object objToCompare)
        {
            //Just call the default method, as each object will be compared individually in their own class.
            return GetUpdateObject();
        }

        #region Properties
        /// <summary>
        /// The process' key. It indicates which process this interaction belongs to.
        /// </summary>
        public string ProcessTypeCode { get; set; }
        /// <summary>
        /// The interaction's key. It indicates which interaction type this interaction is.
        /// </summary>
        public string InteractionTypeCode { get; set; }
        public string View { get; set; }
        /// <summary>
        /// The operation made on the system.
        /// </summary>
        public string Operation { get; set; }
        /// <summary>
        /// The system's ID. Should always be 0 on inserts and
        /// different from 0 on updates.
        /// </summary>
        public int ID { get; set; } 
        public string NumberSerieCode { get; set; }
        /// <summary>
        /// The number serie's key. It must match an exiting number serie key
        /// related to the interaction type.
        /// </summary>
        public long NumberSerieID { get; set; }
        /// <summary>
        /// The interaction's number.
        /// </summary>
        public int Number { get; set; } 
        public string CompanyCode { get; set; }
        /// <summary>
        /// The interaction date.
        /// </summary>
        public DateTime DateCreated { get; set; }
        public string ApprovalStage { get; set; }
        public string ApprovalStageName { get; set; }
        public bool ApprovalFinished { get; set; } 
        public string ExternalSystemCode { get; set; }
        public string ExternalCode { get; set; } 
        public Dictionary<string, object> Attributes { get; set; }
        public Dictionary<string, List<CommitmentModel>> Commitments { get; set; }
        public Dictionary<string, List<EventModel>> Events { get; set; }
        public List<CommentModel> Comments { get; set; }
        public Dictionary<string, List<EntityItemModel>> Items { get; set; }

        #endregion

    }
}
