/*
 * Base for transactional rows such as commitments, holding the fields they share. Its constructor
 * sets DateOccurred and WhenNoticed to today's local date at midnight and Attributes to an empty
 * dictionary. It does not implement SetInitialState or either GetUpdateObject overload; subclasses
 * override them to build payloads from these properties.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public abstract class TransactionalEntityModel : Updatable
    {
        public String EntityType { get; set; }

        public String TransactionKind { get; set; }

        public Int32 ID { get; set; }

        public String Code { get; set; }

        public Int32 RowNumber { get; set; }

        public DateTime DateOccurred { get; set; }

        public DateTime WhenNoticed { get; set; }

        public String ProviderAgent { get; set; }

        public String ReceiverAgent { get; set; }

        public String Resource { get; set; }

        public Double Amount { get; set; }

        public Double Quantity { get; set; }
        
        public String ApprovalStatus { get; set; }

        public String ApprovalNote { get; set; }

        public Boolean Inactive { get; set; }

        public String ExternalSystemCode { get; set; }

        public String ExternalCode { get; set; }

        public String CommitmentToFulfill { get; set; }

        public String AmountToFulfill { get; set; }

        public String CloseCommitment { get; set; }

        public String TransactionalEntityToRectify { get; set; }

        public Dictionary<String, Object> Attributes { get; set; }

        /// <summary>
        /// Relationships has no default and stays null until set. Attributes is the only collection
        /// the constructor creates.
        /// </summary>
        public Int16[] Relationships { get; set; }

        public TransactionalEntityModel()
        {
            this.DateOccurred = DateTime.Today;
            this.WhenNoticed = DateTime.Today;

            this.Attributes = new Dictionary<String, Object>();
        }
    }
}
