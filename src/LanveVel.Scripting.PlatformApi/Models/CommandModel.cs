/*
 * Data carrier for one command record: its identifiers, its operation id, its tenant, nullable
 * created, started and completed times, and status and result text. IsLog, CommandParameters and
 * UserLanguageCode are typed Object, so they accept any value and callers must check the runtime
 * type before using them.
 */
using System;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class CommandModel
    {
        public String CommandId { get; set; }

        public String OperationId { get; set; }

        public String CommandName { get; set; }

        public String CommandAlias { get; set; }


        public String Email { get; set; }

        public String Tenant { get; set; }
        
        public DateTime? CommandCreatedTime { get; set; }
        
        public DateTime? CommandStartedTime { get; set; }
        
        public DateTime? CommandCompletedTime { get; set; }
        
        public String CommandStatus { get; set; }
        
        public String CommandStatusMessage { get; set; }
        
        public String CommandResult { get; set; }
        
        public Object IsLog { get; set; }
        
        public String OperationUsername { get; set; }
        
        public Object CommandParameters { get; set; }

        public Object UserLanguageCode { get; set; }
    }
}
