/*
 * Plain data carrier for one approval-trail record: the entity and user involved, a timestamp, the
 * stage moved from and to (each as a code and a name), a note, and a reverted flag.
 */
using System;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class ApprovalTrailModel
    {
        public Int32 ID { get; set; }

        public Int32 EntityID { get; set; }

        public String MisEntityType { get; set; }

        public Int32 UserID { get; set; }

        public String UserEmail { get; set; }

        public DateTime DateTime { get; set; }

        public String FromApprovalStageCode { get; set; }

        public String FromApprovalStage { get; set; }

        public String ToApprovalStageCode { get; set; }

        public String ToApprovalStage { get; set; }

        public String Note { get; set; }

        public Boolean IsReverted { get; set; }
    }
}
