/*
 * Models an event line of an interaction and builds its create and change payloads as string-keyed
 * dictionaries. The constructor sets TransactionKind to "Event" and Duration to 0. GetCreateObject
 * writes every field but includes the four optional reference strings only when they are
 * non-empty. The parameterless GetUpdateObject compares every field with null through
 * checkForPropertyValueUpdates, so each non-null value is reported as {null, current}. The
 * overload taking an object compares against another event instead. SetInitialState keeps no
 * snapshot, so comparisons depend only on the object that is passed in.
 */
using System.Collections.Generic;

namespace LanveVel.Connector.PlatformApi.Models
{
    /// <summary>
    /// Represents an Event inside an interaction.
    /// </summary>
    public class EventModel : TransactionalEntityModel
    {
        /// <summary>
        /// An int that starts at 0. Being a value type, it is never null, so the parameterless
        /// update always includes it.
        /// </summary>
        public int Duration { get; set; }
        public string CommitmentToFulfillQuantityFulfilled { get; set; }
        public string CommitmentToFulfillQuantity { get; set; }

        public EventModel()
        {
            TransactionKind = "Event";
            Duration = 0;
        }

        /// <summary>
        /// Builds the full payload for a new event. InteractionModel.GetCreateObject sets
        /// EntityType to the dictionary key and RowNumber to the 1-based list position right before
        /// calling this. For example, the second event under key "X" is sent with EntityType "X"
        /// and RowNumber 2.
        /// </summary>
        internal Dictionary<string, object> GetCreateObject()
        {
            var dataToUpdate = new Dictionary<string, object>();

            dataToUpdate["EntityType"] = EntityType;
            dataToUpdate["TransactionKind"] = TransactionKind;

            dataToUpdate["Code"] = Code;
            dataToUpdate["RowNumber"] = RowNumber;
            dataToUpdate["Duration"] = Duration;
            dataToUpdate["DateOccurred"] = DateOccurred;
            dataToUpdate["WhenNoticed"] = WhenNoticed;
            dataToUpdate["ProviderAgent"] = ProviderAgent;
            dataToUpdate["ReceiverAgent"] = ReceiverAgent;
            dataToUpdate["Resource"] = Resource;
            dataToUpdate["Amount"] = Amount;
            dataToUpdate["Quantity"] = Quantity;
            dataToUpdate["Inactive"] = Inactive;
            dataToUpdate["ExternalSystemCode"] = ExternalSystemCode;
            dataToUpdate["ExternalCode"] = ExternalCode;

            // A null or empty reference string produces no key at all, rather than an empty value.
            if (!string.IsNullOrEmpty(CommitmentToFulfill))
                dataToUpdate["CommitmentToFulfill"] = CommitmentToFulfill;

            if (!string.IsNullOrEmpty(CloseCommitment))
                dataToUpdate["CloseCommitment"] = CloseCommitment;

            if (!string.IsNullOrEmpty(TransactionalEntityToRectify))
                dataToUpdate["TransactionalEntityToRectify"] = TransactionalEntityToRectify;

            if (!string.IsNullOrEmpty(AmountToFulfill))
                dataToUpdate["AmountToFulfill"] = AmountToFulfill;

            // The Attributes dictionary itself is stored, not a copy, so changes made to it before
            // serialization still appear in the payload.
            dataToUpdate["Attributes"] = Attributes;

            return dataToUpdate;
        }

        /// <summary>
        /// Because the original side is always null, any non-null current value is reported.
        /// Duration, Amount, Quantity, Inactive and both dates are value types, so they always
        /// appear. For example, Duration 0 gives {null, 0}. EntityType, TransactionKind, Code and
        /// RowNumber are not sent here.
        /// </summary>
        internal override object GetUpdateObject()
        {
            var dataToUpdate = new Dictionary<string, object>();

            //Check for updated properties
            checkForPropertyValueUpdates("DateOccurred", null, DateOccurred, dataToUpdate);
            checkForPropertyValueUpdates("Duration", null, Duration, dataToUpdate);
            checkForPropertyValueUpdates("WhenNoticed", null, WhenNoticed, dataToUpdate);
            checkForPropertyValueUpdates("ProviderAgent", null, ProviderAgent, dataToUpdate);
            checkForPropertyValueUpdates("ReceiverAgent", null, ReceiverAgent, dataToUpdate);
            checkForPropertyValueUpdates("Resource", null, Resource, dataToUpdate);
            checkForPropertyValueUpdates("Amount", null, Amount, dataToUpdate);
            checkForPropertyValueUpdates("Quantity", null, Quantity, dataToUpdate);
            checkForPropertyValueUpdates("Inactive", null, Inactive, dataToUpdate);
            checkForPropertyValueUpdates("ExternalSystemCode", null, ExternalSystemCode, dataToUpdate);
            checkForPropertyValueUpdates("ExternalCode", null, ExternalCode, dataToUpdate);
            checkForPropertyValueUpdates("CommitmentToFulfill", null, CommitmentToFulfill, dataToUpdate);
            checkForPropertyValueUpdates("TransactionalEntityToRectify", null, TransactionalEntityToRectify, dataToUpdate);
            checkForPropertyValueUpdates("AmountToFulfill", null, AmountToFulfill, dataToUpdate);
            checkForPropertyValueUpdates("CloseCommitment", null, CloseCommitment, dataToUpdate);

            //Check for updated attributes
            var attCollectionUpd = new Dictionary<string, object>();

            // Attributes go into their own dictionary, and null-valued attributes are skipped.
            foreach (var kvp in Attributes)
            {
                checkForPropertyValueUpdates(kvp.Key, null, kvp.Value, attCollectionUpd);
            }

            // This key is always written, even when the attribute dictionary is empty.
            dataToUpdate["Attributes"] = attCollectionUpd;

            return dataToUpdate; //For commitment and events always return the generated data to store into the interaction updated object.
        }

        /// <summary>
        /// Diffs this event against objToCompare field by field. The argument must be an
        /// EventModel, otherwise the cast throws InvalidCastException. A null argument passes the
        /// cast but throws NullReferenceException at the first property read.
        /// </summary>
        internal override object GetUpdateObject(object objToCompare)
        {
            //Changes always need to update the object here, not the original object.
            var evtToCompare = (EventModel)objToCompare;

            var dataToUpdate = new Dictionary<string, object>();

            //Check for updated properties
            checkForPropertyValueUpdates("DateOccurred", evtToCompare.DateOccurred, DateOccurred, dataToUpdate);
            // Stored values are taken from this instance. For example, Duration 30 here against 15
            // there gives {null, 30}, and equal durations give no entry.
            checkForPropertyValueUpdates("Duration", evtToCompare.Duration, Duration, dataToUpdate);
            checkForPropertyValueUpdates("WhenNoticed", evtToCompare.WhenNoticed, WhenNoticed, dataToUpdate);
            checkForPropertyValueUpdates("ProviderAgent", evtToCompare.ProviderAgent, ProviderAgent, dataToUpdate);
            checkForPropertyValueUpdates("ReceiverAgent", evtToCompare.ReceiverAgent, ReceiverAgent, dataToUpdate);
            checkForPropertyValueUpdates("Resource", evtToCompare.Resource, Resource, dataToUpdate);
            checkForPropertyValueUpdates("Amount", evtToCompare.Amount, Amount, dataToUpdate);
            checkForPropertyValueUpdates("Quantity", evtToCompare.Quantity, Quantity, dataToUpdate);
            checkForPropertyValueUpdates("Inactive", evtToCompare.Inactive, Inactive, dataToUpdate);
            checkForPropertyValueUpdates("ExternalSystemCode", evtToCompare.ExternalSystemCode, ExternalSystemCode, dataToUpdate);
            checkForPropertyValueUpdates("ExternalCode", evtToCompare.ExternalCode, ExternalCode, dataToUpdate);
            checkForPropertyValueUpdates("CommitmentToFulfill", evtToCompare.CommitmentToFulfill, CommitmentToFulfill, dataToUpdate);
            checkForPropertyValueUpdates("TransactionalEntityToRectify", evtToCompare.TransactionalEntityToRectify, TransactionalEntityToRectify, dataToUpdate);
            checkForPropertyValueUpdates("AmountToFulfill", evtToCompare.AmountToFulfill, AmountToFulfill, dataToUpdate);
            checkForPropertyValueUpdates("CloseCommitment", evtToCompare.CloseCommitment, CloseCommitment, dataToUpdate);

            //Check for updated attributes
            var attCollectionUpd = new Dictionary<string, object>();

            // Only this instance's attribute keys are visited. A key found only on objToCompare is
            // not reported, and a key missing there is compared with null.
            foreach (var kvp in Attributes)
            {
                // The ContainsKey check keeps the indexer from throwing KeyNotFoundException for
                // keys objToCompare does not have.
                if (evtToCompare.Attributes.ContainsKey(kvp.Key))
                    checkForPropertyValueUpdates(kvp.Key, evtToCompare.Attributes[kvp.Key], kvp.Value, attCollectionUpd);
                else
                    checkForPropertyValueUpdates(kvp.Key, null, kvp.Value, attCollectionUpd);
            }

            dataToUpdate["Attributes"] = attCollectionUpd;

            return dataToUpdate;
        }

        /// <summary>
        /// Does nothing, so the only comparison baseline is the object handed to
        /// GetUpdateObject(object).
        /// </summary>
        internal override void SetInitialState()
        {
            //no need to store initial state in a subentity
        }
    }
}
