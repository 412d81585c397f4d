/*
 * Abstract base for the event and commitment lines of an interaction. It holds their shared
 * fields: codes, row number, dates, agents, resource, amounts, approval text, external references,
 * fulfilment and rectification references, and attributes. It inherits the Updatable contract and
 * leaves SetInitialState and both GetUpdateObject overloads to subclasses.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Connector.PlatformApi.Models
{
    /// <summary>
    /// Represents a an Event or a Commitment inside an interaction.
    /// </summary>
    public abstract class TransactionalEntityModel : Updatable
    {
        public string EntityType { get; set; }
        public string TransactionKind { get; set; }
        public int ID { get; set; }
        public string Code { get; set; }
        public int RowNumber { get; set; }
        public DateTime DateOccurred { get; set; }
        public DateTime WhenNoticed { get; set; }
        public string ProviderAgent { get; set; }
        public string ReceiverAgent { get; set; }
        public string Resource { get; set; }
        public double Amount { get; set; }
        public double Quantity { get; set; }
        public string ApprovalStatus { get; set; }
        public string ApprovalNote { get; set; }
        public bool Inactive { get; set; }
        public string ExternalSystemCode { get; set; }
        public string ExternalCode { get; set; }
        /// <summary>
        /// These four references are strings, and the subclass create payloads include each one
        /// only when it is non-empty.
        /// </summary>
        public string  CommitmentToFulfill { get; set; }              
        public string  AmountToFulfill { get; set; } 
        public string  CloseCommitment { get; set; } 
        public string  TransactionalEntityToRectify{ get; set; } 
        public Dictionary<string, object> Attributes { get; set; }  
        /// <summary>
        /// Both dates default to today at local midnight, and Attributes starts empty, so the
        /// subclass payload builders can read them without null checks.
        /// </summary>
        public TransactionalEntityModel()
        {
            DateOccurred = DateTime.Today;
            WhenNoticed = DateTime.Today;
            Attributes = new Dictionary<string, object>();
        }
    }
}
