/*
 * Data carrier for one operation: its id, alias, status enum with message and result text,
 * username and tenant. It also holds created, started and completed times, each of which is
 * nullable.
 */
using System;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class OperationModel
    {
        public String OperationId { get; set; }

        public DateTime? OperationCreatedTime { get; set; }

        public DateTime? OperationStartedTime { get; set; }

        public DateTime? OperationCompletedTime { get; set; }

        public String OperationAlias { get;set; }

        public OperationStatus OperationStatus { get; set; }

        public String OperationStatusMessage { get; set; }

        public String OperationResult { get; set; }
        
        public String Username { get; set; }

        public String Tenant { get; set; }
    }
}
