/*
 * Models a commitment row and turns it into dictionaries for create and update payloads.
 * GetCreateObject copies a fixed set of fields, and adds four reference fields only when they are
 * non-empty. The two GetUpdateObject overloads pass each field and attribute to
 * checkForPropertyValueUpdates, which decides what goes into the result. For the old value they
 * pass either null or the matching value from another CommitmentModel. SetInitialState keeps no
 * snapshot, so a diff against earlier values needs the caller to supply that earlier object.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class CommitmentModel : TransactionalEntityModel
    {
        public DateTime ScheduledDate { get; set; }

        public String FulfillmentStatus { get; set; }

        public Decimal QuantityFulfilled { get; set; }

        /// <summary>
        /// TransactionKind is fixed to Commitment. ScheduledDate and WhenNoticed start as today's
        /// local date at midnight; the base constructor has already given WhenNoticed the same
        /// value.
        /// </summary>
        public CommitmentModel()
        {
            this.TransactionKind = "Commitment";
            this.ScheduledDate = DateTime.Today;
            WhenNoticed = DateTime.Today;
        }

        /// <summary>
        /// Builds the full create payload. EntityType and RowNumber must be set first:
        /// InteractionModel.GetCreateObject assigns them from the dictionary key and the 1-based
        /// list position just before calling this. Attributes and Relationships go in by reference,
        /// not as copies, so later edits to them show up in the returned dictionary. ID,
        /// ApprovalStatus and ApprovalNote are not part of this payload.
        /// </summary>
        internal Dictionary<String, Object> GetCreateObject()
        {
            Dictionary<String, Object> obj = new Dictionary<String, Object>();

            obj["EntityType"] = this.EntityType;
            obj["TransactionKind"] = this.TransactionKind;
            obj["Code"] = this.Code;
            obj["RowNumber"] = this.RowNumber;
            obj["ScheduledDate"] = this.ScheduledDate;
            obj["DateOccurred"] = this.DateOccurred;
            obj["WhenNoticed"] = this.WhenNoticed;
            obj["ProviderAgent"] = this.ProviderAgent;
            obj["ReceiverAgent"] = this.ReceiverAgent;
            obj["Resource"] = this.Resource;
            obj["Amount"] = this.Amount;
            obj["Quantity"] = this.Quantity;
            obj["Inactive"] = this.Inactive;
            obj["QuantityFulfilled"] = this.QuantityFulfilled;
            obj["ExternalSystemCode"] = this.ExternalSystemCode;
            obj["ExternalCode"] = this.ExternalCode;

            // These four reference fields are left out rather than sent as null or empty. For
            // example, CommitmentToFulfill = "" produces no CommitmentToFulfill key at all.
            if(!String.IsNullOrEmpty(CommitmentToFulfill))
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

            obj["Attributes"] = this.Attributes;
            obj["Relationships"] = this.Relationships;

            return obj;
        }

        /// <summary>
        /// With no earlier copy, each field is compared against null, so every field that is not
        /// null is sent.
        /// </summary>
        internal override Object GetUpdateObject(Boolean approveFields = false)
        {
            // Unlike the create payload, EntityType, TransactionKind, Code and RowNumber are not
            // passed here, so this method never puts them in the update dictionary.
            Dictionary<String, Object> obj = new Dictionary<String, Object>();

            checkForPropertyValueUpdates("ScheduledDate", null, ScheduledDate, obj);
            checkForPropertyValueUpdates("DateOccurred", null, DateOccurred, obj);
            checkForPropertyValueUpdates("WhenNoticed", null, WhenNoticed, obj);
            checkForPropertyValueUpdates("ProviderAgent", null, ProviderAgent, obj);
            checkForPropertyValueUpdates("ReceiverAgent", null, ReceiverAgent, obj);
            checkForPropertyValueUpdates("Resource", null, Resource, obj);
            checkForPropertyValueUpdates("Amount", null, Amount, obj);
            checkForPropertyValueUpdates("Quantity", null, Quantity, obj);
            checkForPropertyValueUpdates("Inactive", null, Inactive, obj);
            checkForPropertyValueUpdates("QuantityFulfilled", null, QuantityFulfilled, obj);
            checkForPropertyValueUpdates("ExternalSystemCode", null, ExternalSystemCode, obj);
            checkForPropertyValueUpdates("ExternalCode", null, ExternalCode, obj);
            checkForPropertyValueUpdates("CommitmentToFulfill", null, CommitmentToFulfill, obj);
            checkForPropertyValueUpdates("TransactionalEntityToRectify", null, TransactionalEntityToRectify, obj);
            checkForPropertyValueUpdates("AmountToFulfill", null, AmountToFulfill, obj);
            checkForPropertyValueUpdates("CloseCommitment", null, CloseCommitment, obj);
            checkForPropertyValueUpdates("Relationships", null, Relationships, obj);

            Dictionary<String, Object> attrs = new Dictionary<String, Object>();

            // Attribute diffs are collected in their own dictionary and nested under the
            // Attributes key, not mixed with the top-level fields. Attributes must not be null.
            // The base constructor creates an empty dictionary, but the public setter can replace
            // it.
            foreach (KeyValuePair<String, Object> attr in this.Attributes)
            {
                checkForPropertyValueUpdates(attr.Key, null, attr.Value, attrs);
            }

            obj["Attributes"] = attrs;

            return obj;
        }

        /// <summary>
        /// Diffs this commitment against objToCompare field by field, using each of its values as
        /// the old value. objToCompare must be a CommitmentModel. Another type throws
        /// InvalidCastException at the cast. Null passes the cast but throws NullReferenceException
        /// at the first field read.
        /// </summary>
        internal override Object GetUpdateObject(Object objToCompare)
        {
            CommitmentModel comm = (CommitmentModel)objToCompare;

            Dictionary<String, Object> obj = new Dictionary<String, Object>();

            checkForPropertyValueUpdates("ScheduledDate", comm.ScheduledDate, ScheduledDate, obj);
            checkForPropertyValueUpdates("DateOccurred", comm.DateOccurred, DateOccurred, obj);
            checkForPropertyValueUpdates("WhenNoticed", comm.WhenNoticed, WhenNoticed, obj);
            checkForPropertyValueUpdates("ProviderAgent", comm.ProviderAgent, ProviderAgent, obj);
            checkForPropertyValueUpdates("ReceiverAgent", comm.ReceiverAgent, ReceiverAgent, obj);
            checkForPropertyValueUpdates("Resource", comm.Resource, Resource, obj);
            checkForPropertyValueUpdates("Amount", comm.Amount, Amount, obj);
            checkForPropertyValueUpdates("Quantity", comm.Quantity, Quantity, obj);
            checkForPropertyValueUpdates("Inactive", comm.Inactive, Inactive, obj);
            checkForPropertyValueUpdates("QuantityFulfilled", comm.QuantityFulfilled, QuantityFulfilled, obj);
            checkForPropertyValueUpdates("ExternalSystemCode", comm.ExternalSystemCode, ExternalSystemCode, obj);
            checkForPropertyValueUpdates("ExternalCode", comm.ExternalCode, ExternalCode, obj);
            checkForPropertyValueUpdates("CommitmentToFulfill", comm.CommitmentToFulfill, CommitmentToFulfill, obj);
            checkForPropertyValueUpdates("TransactionalEntityToRectify", comm.TransactionalEntityToRectify, TransactionalEntityToRectify, obj);
            checkForPropertyValueUpdates("AmountToFulfill", comm.AmountToFulfill, AmountToFulfill, obj);
            checkForPropertyValueUpdates("CloseCommitment", comm.CloseCommitment, CloseCommitment, obj);
            checkForPropertyValueUpdates("Relationships", comm.Relationships, Relationships, obj);

            Dictionary<String, Object> attrs = new Dictionary<String, Object>();

            // An attribute missing from comm.Attributes is compared against null, so a new key is
            // always sent.
            foreach (KeyValuePair<String, Object> attr in this.Attributes)
            {
                // Only keys present in this.Attributes are visited. A key found only in
                // comm.Attributes produces no entry, so removing an attribute is not expressed in
                // this payload.
                checkForPropertyValueUpdates(attr.Key, comm.Attributes.ContainsKey(attr.Key) ? comm.Attributes[attr.Key] : null, attr.Value, attrs);
            }

            obj["Attributes"] = attrs;

            return obj;
        }

        /// <summary>
        /// Takes no snapshot, unlike EntityModel and InteractionModel. The only old values are
        /// therefore null or the object passed to GetUpdateObject(Object).
        /// </summary>
        internal override void SetInitialState()
        {
        }
    }
}
