/*
 * Models a commitment line of an interaction and builds its create and change payloads as
 * string-keyed dictionaries. The constructor sets TransactionKind to "Commitment" and
 * ScheduledDate to today. GetCreateObject writes every field but adds the four optional reference
 * strings only when they are non-empty. Both GetUpdateObject overloads use the inherited
 * checkForPropertyValueUpdates, which stores each differing value as a two-element array {null,
 * current}. The parameterless overload compares against null, so it reports every non-null field.
 * The other compares against a given commitment. SetInitialState keeps no snapshot, so comparisons
 * rely only on the object that is passed in.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Connector.PlatformApi.Models
{
    /// <summary>
    /// Represents a Commitment inside an interaction.
    /// </summary>
    public class CommitmentModel : TransactionalEntityModel
    {
        /// <summary>
        /// Defaults to today's date at midnight, and only commitments carry it in their payloads.
        /// </summary>
        public DateTime ScheduledDate { get; set; }
        public string FulfillmentStatus { get; set; }
        public decimal QuantityFulfilled { get; set; }
        public CommitmentModel()
        {
            TransactionKind = "Commitment";
            ScheduledDate = DateTime.Today;
            // The base constructor has already set WhenNoticed and DateOccurred to today, so a new
            // commitment starts with all three dates equal.
            WhenNoticed = DateTime.Today;
        }

        /// <summary>
        /// Builds the full payload for a new commitment. InteractionModel.GetCreateObject sets
        /// EntityType to the dictionary key and RowNumber to the 1-based list position just before
        /// calling this, so those two values come from the commitment's place in the interaction.
        /// </summary>
        internal Dictionary<string, object> GetCreateObject()
        {
            var dataToUpdate = new Dictionary<string, object>();

            dataToUpdate["EntityType"] = EntityType;
            dataToUpdate["TransactionKind"] = TransactionKind;

            dataToUpdate["Code"] = Code;
            dataToUpdate["RowNumber"] = RowNumber;
            dataToUpdate["ScheduledDate"] = ScheduledDate;
            dataToUpdate["DateOccurred"] = DateOccurred;
            dataToUpdate["WhenNoticed"] = WhenNoticed;
            dataToUpdate["ProviderAgent"] = ProviderAgent;
            dataToUpdate["ReceiverAgent"] = ReceiverAgent;
            dataToUpdate["Resource"] = Resource;
            dataToUpdate["Amount"] = Amount;
            dataToUpdate["Quantity"] = Quantity;
            dataToUpdate["Inactive"] = Inactive;
            dataToUpdate["QuantityFulfilled"] = QuantityFulfilled;
            dataToUpdate["ExternalSystemCode"] = ExternalSystemCode;
            dataToUpdate["ExternalCode"] = ExternalCode;

            // A null or empty reference string is left out entirely rather than sent as an empty
            // value. For example, CommitmentToFulfill = "" produces no key.
            if (!string.IsNullOrEmpty(CommitmentToFulfill))
                dataToUpdate["CommitmentToFulfill"] = CommitmentToFulfill;

            if (!string.IsNullOrEmpty(CloseCommitment))
                dataToUpdate["CloseCommitment"] = CloseCommitment;

            if (!string.IsNullOrEmpty(TransactionalEntityToRectify))
                dataToUpdate["TransactionalEntityToRectify"] = TransactionalEntityToRectify;

            if (!string.IsNullOrEmpty(AmountToFulfill))
                dataToUpdate["AmountToFulfill"] = AmountToFulfill;

            // The instance's own Attributes dictionary is stored by reference, so edits made to it
            // before the payload is serialized still show up.
            dataToUpdate["Attributes"] = Attributes;

            return dataToUpdate;
        }

        /// <summary>
        /// Because every original value is null, any non-null current value counts as changed.
        /// Value-type fields such as Amount, Quantity, Inactive and the dates are therefore always
        /// included. For example, Amount 5.0 gives dataToUpdate["Amount"] = {null, 5.0}, while a
        /// null ExternalCode is omitted. EntityType, TransactionKind, Code and RowNumber are not
        /// part of this payload.
        /// </summary>
        internal override object GetUpdateObject()
        {
            var dataToUpdate = new Dictionary<string, object>();

            //Check for updated properties
            checkForPropertyValueUpdates("ScheduledDate", null, ScheduledDate, dataToUpdate);
            checkForPropertyValueUpdates("DateOccurred", null, DateOccurred, dataToUpdate);
            checkForPropertyValueUpdates("WhenNoticed", null, WhenNoticed, dataToUpdate);
            checkForPropertyValueUpdates("ProviderAgent", null, ProviderAgent, dataToUpdate);
            checkForPropertyValueUpdates("ReceiverAgent", null, ReceiverAgent, dataToUpdate);
            checkForPropertyValueUpdates("Resource", null, Resource, dataToUpdate);
            checkForPropertyValueUpdates("Amount", null, Amount, dataToUpdate);
            checkForPropertyValueUpdates("Quantity", null, Quantity, dataToUpdate);
            checkForPropertyValueUpdates("Inactive", null, Inactive, dataToUpdate);
            checkForPropertyValueUpdates("QuantityFulfilled", null, QuantityFulfilled, dataToUpdate);
            checkForPropertyValueUpdates("ExternalSystemCode", null, ExternalSystemCode, dataToUpdate);
            checkForPropertyValueUpdates("ExternalCode", null, ExternalCode, dataToUpdate);
            checkForPropertyValueUpdates("CommitmentToFulfill", null, CommitmentToFulfill, dataToUpdate);
            checkForPropertyValueUpdates("TransactionalEntityToRectify", null, TransactionalEntityToRectify, dataToUpdate);
            checkForPropertyValueUpdates("AmountToFulfill", null, AmountToFulfill, dataToUpdate);
            checkForPropertyValueUpdates("CloseCommitment", null, CloseCommitment, dataToUpdate);

            //Check for updated attributes
            var attCollectionUpd = new Dictionary<string, object>();

            // Attributes are collected into their own dictionary, so an attribute whose value is
            // null is dropped.
            foreach (var kvp in Attributes)
            {
                checkForPropertyValueUpdates(kvp.Key, null, kvp.Value, attCollectionUpd);
            }

            // The Attributes key is always present, even when no attribute qualified and the
            // dictionary is empty.
            dataToUpdate["Attributes"] = attCollectionUpd;

            return dataToUpdate; //For commitment and events always return the generated data to store into the interaction updated object.
        }

        /// <summary>
        /// Diffs this commitment against objToCompare and keeps only the fields whose values
        /// differ. The argument must be a CommitmentModel: any other type makes the cast throw
        /// InvalidCastException, and null fails with NullReferenceException at the first property
        /// read.
        /// </summary>
        internal override object GetUpdateObject(object objToCompare)
        {
            //Changes always need to update the object here, not the original object.
            var cmmtToCompare = (CommitmentModel)objToCompare; 

            var dataToUpdate = new Dictionary<string, object>();

            //Check for updated properties
            checkForPropertyValueUpdates("ScheduledDate", cmmtToCompare.ScheduledDate, ScheduledDate, dataToUpdate);
            checkForPropertyValueUpdates("DateOccurred", cmmtToCompare.DateOccurred, DateOccurred, dataToUpdate);
            checkForPropertyValueUpdates("WhenNoticed", cmmtToCompare.WhenNoticed, WhenNoticed, dataToUpdate);
            checkForPropertyValueUpdates("ProviderAgent", cmmtToCompare.ProviderAgent, ProviderAgent, dataToUpdate);
            checkForPropertyValueUpdates("ReceiverAgent", cmmtToCompare.ReceiverAgent, ReceiverAgent, dataToUpdate);
            checkForPropertyValueUpdates("Resource", cmmtToCompare.Resource, Resource, dataToUpdate);
            checkForPropertyValueUpdates("Amount", cmmtToCompare.Amount, Amount, dataToUpdate);
            // Each entry holds this instance's value. For example, Quantity 10 here against 8
            // there gives {null, 10.0}, and equal quantities give no entry.
            checkForPropertyValueUpdates("Quantity", cmmtToCompare.Quantity, Quantity, dataToUpdate);
            checkForPropertyValueUpdates("Inactive", cmmtToCompare.Inactive, Inactive, dataToUpdate);
            checkForPropertyValueUpdates("QuantityFulfilled", cmmtToCompare.QuantityFulfilled, QuantityFulfilled, dataToUpdate);
            checkForPropertyValueUpdates("ExternalSystemCode", cmmtToCompare.ExternalSystemCode, ExternalSystemCode, dataToUpdate);
            checkForPropertyValueUpdates("ExternalCode", cmmtToCompare.ExternalCode, ExternalCode, dataToUpdate);
            checkForPropertyValueUpdates("CommitmentToFulfill", cmmtToCompare.CommitmentToFulfill, CommitmentToFulfill, dataToUpdate);
            // EntityType, Code and RowNumber are never compared.
            checkForPropertyValueUpdates("TransactionalEntityToRectify",
                                         cmmtToCompare.TransactionalEntityToRectify,
                                         TransactionalEntityToRectify,
                                         dataToUpdate);
            checkForPropertyValueUpdates("AmountToFulfill", cmmtToCompare.AmountToFulfill, AmountToFulfill, dataToUpdate);         
            checkForPropertyValueUpdates("CloseCommitment", cmmtToCompare.CloseCommitment, CloseCommitment, dataToUpdate);

            //Check for updated attributes
            var attCollectionUpd = new Dictionary<string, object>();

            // Only keys present on this instance are examined. A key that exists only on
            // objToCompare produces nothing, and a key missing there is compared with null, so it
            // is reported whenever its value here is non-null.
            foreach (var att in Attributes)
            {
                // The ContainsKey check avoids the KeyNotFoundException that the indexer would
                // throw for a key objToCompare lacks.
                if (cmmtToCompare.Attributes.ContainsKey(att.Key))
                    checkForPropertyValueUpdates(att.Key, cmmtToCompare.Attributes[att.Key], att.Value, attCollectionUpd);
                else
                    checkForPropertyValueUpdates(att.Key, null, att.Value, attCollectionUpd);
            }

            dataToUpdate["Attributes"] = attCollectionUpd;

            return dataToUpdate;
        }

        /// <summary>
        /// Does nothing, so the comparison baseline must always come from the object passed to
        /// GetUpdateObject(object).
        /// </summary>
        internal override void SetInitialState()
        {
            //no need to store initial state in a subentity
        }
    }
}
