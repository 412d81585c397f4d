/*
 * Data holder for one approval-stage move of an entity: the user who made it, when it happened,
 * the stage codes and names it went from and to, an optional note, and a reverted flag.
 */
using System;

namespace LanveVel.Connector.PlatformApi.Models
{
    public class ApprovalTrailModel
    {
        public int ID { get; set; }

        public int EntityID { get; set; }

        public string MisEntityType { get; set; }
                   
        public int UserID { get; set; }
     
        public string UserEmail { get; set; }

        public DateTime DateTime { get; set; }

        public string FromApprovalStageCode { get; set; }

        public string FromApprovalStage { get; set; }

        public string ToApprovalStageCode { get; set; }

        public string ToApprovalStage { get; set; }

        public string Note { get; set; }

        public bool IsReverted { get; set; }
    }
}
