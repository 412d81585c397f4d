/*
 * Builds the request payloads for one event row of a process document. GetCreateObject copies the
 * row's fields into a dictionary for creation. The two GetUpdateObject overloads both run each
 * field through the inherited checkForPropertyValueUpdates into a fresh dictionary, with nested
 * Attributes collected separately. One overload compares against null and the other against an
 * earlier EventModel. SetInitialState does nothing, so a caller that wants a diff must keep and
 * pass the earlier copy itself.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.PlatformApi.Models
{
    /// <summary>
    /// An event row inside a process document. Its TransactionKind is always set to "Event" here,
    /// and Duration starts at 0.
    /// </summary>
    public class EventModel : TransactionalEntityModel
    {
        /// <summary>
        /// Whole-number duration, sent as is in the create payload and compared like any other
        /// field on update.
        /// </summary>
        public Int32 Duration { get; set; }

        public String CommitmentToFulfillQuantityFulfilled { get; set; }

        public String CommitmentToFulfillQuantity { get; set; }

        public EventModel()
        {
            // Set in the constructor so every new event carries this kind in its create payload
            // without the caller setting it.
            this.TransactionKind = "Event";
            this.Duration = 0;
        }

        /// <summary>
        /// Builds the create payload. Optional references are sent only when they are not null or
        /// empty; Relationships is always sent.
        /// </summary>
        internal Dictionary<String, Object> GetCreateObject()
        {
            Dictionary<String, Object> obj = new Dictionary<String, Object>();

            // EntityType, TransactionKind, Code and RowNumber appear only in the create payload;
            // neither update overload sends them, so changing them after creation has no effect on
            // update requests.
            obj["EntityType"] = this.EntityType;
            obj["TransactionKind"] = this.TransactionKind;
            obj["Code"] = this.Code;
            obj["RowNumber"] = this.RowNumber;
            obj["Duration"] = this.Duration;
            obj["DateOccurred"] = this.DateOccurred;
            obj["WhenNoticed"] = this.WhenNoticed;
            obj["ProviderAgent"] = this.ProviderAgent;
            obj["ReceiverAgent"] = this.ReceiverAgent;
            obj["Resource"] = this.Resource;
            obj["Amount"] = this.Amount;
            obj["Quantity"] = this.Quantity;
            obj["Inactive"] = this.Inactive;
            obj["ExternalSystemCode"] = this.ExternalSystemCode;
            obj["ExternalCode"] = this.ExternalCode;
            obj["Relationships"] = this.Relationships;

            // The check is on string content, not just null: with CommitmentToFulfill = "" the key
            // is left out entirely, while any non-empty value such as "X" adds it. The same holds
            // for the next three references.
            if (!String.IsNullOrEmpty(CommitmentToFulfill))
            {
                obj["CommitmentToFulfill"] = this.CommitmentToFulfill;
            }

            if (!String.IsNullOrEmpty(CloseCommitment))
            {
                obj["CloseCommitment"] = this.CloseCommitment;
            }

            if (!String.IsNullOrEmpty(TransactionalEntityToRectify))
            {
                obj["TransactionalEntityToRectify"] = this.TransactionalEntityToRectify;
            }

            if (!String.IsNullOrEmpty(AmountToFulfill))
            {
                obj["AmountToFulfill"] = this.AmountToFulfill;
            }

            // The model's own Attributes dictionary is placed in the payload whole, unlike the
            // update paths, which rebuild it entry by entry. A null Attributes is sent as null
            // here.
            obj["Attributes"] = this.Attributes;

            return obj;
        }

        /// <summary>
        /// With no earlier copy, each field is compared against null, so every field that is not
        /// null is sent.
        /// </summary>
        internal override Object GetUpdateObject(Boolean approveFields = false)
        {
            // Unlike the create payload, this dictionary starts empty and gets entries only
            // through the helper, in the order of the calls below.
            Dictionary<String, Object> obj = new Dictionary<String, Object>();

            // DateOccurred, Duration, Amount and Inactive are value types, so they are always
            // included here.
            checkForPropertyValueUpdates("DateOccurred", null, DateOccurred, obj);
            // Duration is an Int32, so the value 0 set by the constructor is still a real value
            // compared against null.
            checkForPropertyValueUpdates("Duration", null, Duration, obj);
            checkForPropertyValueUpdates("WhenNoticed", null, WhenNoticed, obj);
            checkForPropertyValueUpdates("ProviderAgent", null, ProviderAgent, obj);
            checkForPropertyValueUpdates("ReceiverAgent", null, ReceiverAgent, obj);
            checkForPropertyValueUpdates("Resource", null, Resource, obj);
            checkForPropertyValueUpdates("Amount", null, Amount, obj);
            checkForPropertyValueUpdates("Quantity", null, Quantity, obj);
            checkForPropertyValueUpdates("Inactive", null, Inactive, obj);
            checkForPropertyValueUpdates("ExternalSystemCode", null, ExternalSystemCode, obj);
            checkForPropertyValueUpdates("ExternalCode", null, ExternalCode, obj);
            checkForPropertyValueUpdates("CommitmentToFulfill", null, CommitmentToFulfill, obj);
            checkForPropertyValueUpdates("TransactionalEntityToRectify", null, TransactionalEntityToRectify, obj);
            checkForPropertyValueUpdates("AmountToFulfill", null, AmountToFulfill, obj);
            checkForPropertyValueUpdates("CloseCommitment", null, CloseCommitment, obj);
            checkForPropertyValueUpdates("Relationships", null, Relationships, obj);

            Dictionary<String, Object> attrs = new Dictionary<String, Object>();

            // Attributes must not be null here: foreach over a null dictionary throws
            // NullReferenceException, although the create payload accepts a null.
            foreach (KeyValuePair<String, Object> attr in this.Attributes)
            {
                checkForPropertyValueUpdates(attr.Key, null, attr.Value, attrs);
            }

            obj["Attributes"] = attrs;

            return obj;
        }

        /// <summary>
        /// Compares against an earlier copy of the same event; objToCompare must be an EventModel
        /// or the cast throws.
        /// </summary>
        internal override Object GetUpdateObject(Object objToCompare)
        {
            // A null objToCompare passes the cast but then throws on the first evt member read
            // below.
            EventModel evt = (EventModel)objToCompare;

            Dictionary<String, Object> obj = new Dictionary<String, Object>();

            // Each call passes the field name, the earlier value, the current value and the target
            // dictionary, in that order. Swapping the middle two would compare the wrong way
            // round.
            checkForPropertyValueUpdates("DateOccurred", evt.DateOccurred, DateOccurred, obj);
            checkForPropertyValueUpdates("Duration", evt.Duration, Duration, obj);
            checkForPropertyValueUpdates("WhenNoticed", evt.WhenNoticed, WhenNoticed, obj);
            checkForPropertyValueUpdates("ProviderAgent", evt.ProviderAgent, ProviderAgent, obj);
            checkForPropertyValueUpdates("ReceiverAgent", evt.ReceiverAgent, ReceiverAgent, obj);
            checkForPropertyValueUpdates("Resource", evt.Resource, Resource, obj);
            checkForPropertyValueUpdates("Amount", evt.Amount, Amount, obj);
            checkForPropertyValueUpdates("Quantity", evt.Quantity, Quantity, obj);
            checkForPropertyValueUpdates("Inactive", evt.Inactive, Inactive, obj);
            checkForPropertyValueUpdates("ExternalSystemCode", evt.ExternalSystemCode, ExternalSystemCode, obj);
            checkForPropertyValueUpdates("ExternalCode", evt.ExternalCode, ExternalCode, obj);
            checkForPropertyValueUpdates("CommitmentToFulfill", evt.CommitmentToFulfill, CommitmentToFulfill, obj);
            checkForPropertyValueUpdates("TransactionalEntityToRectify", evt.TransactionalEntityToRectify, TransactionalEntityToRectify, obj);
            checkForPropertyValueUpdates("AmountToFulfill", evt.AmountToFulfill, AmountToFulfill, obj);
            checkForPropertyValueUpdates("CloseCommitment", evt.CloseCommitment, CloseCommitment, obj);
            checkForPropertyValueUpdates("Relationships", evt.Relationships, Relationships, obj);

            Dictionary<String, Object> attrs = new Dictionary<String, Object>();

            // A key that is absent from evt.Attributes is compared against null, so it is always
            // sent.
            foreach (KeyValuePair<String, Object> attr in this.Attributes)
            {
                // Only keys of this.Attributes are visited, so a key present in evt.Attributes but
                // removed from this model never appears in attrs. evt.Attributes must also be
                // non-null or ContainsKey throws.
                checkForPropertyValueUpdates(attr.Key, evt.Attributes.ContainsKey(attr.Key) ? evt.Attributes[attr.Key] : null, attr.Value, attrs);
            }

            // The Attributes key is always present in the update payload, holding an empty
            // dictionary when no attribute was added by the loop.
            obj["Attributes"] = attrs;

            return obj;
        }

        /// <summary>
        /// Left empty because the parent InteractionModel holds the baseline.
        /// </summary>
        internal override void SetInitialState()
        {
        }
    }
}
