/*
 * Data record for one command inside an operation, with its identity, user, tenant, nullable
 * created, started and completed times, status and result text.
 */
using System;

namespace LanveVel.Connector.PlatformApi.Models
{
  public class CommandModel
  {
    public string CommandId { get; set; }
    public string OperationId { get; set; }
    public string CommandName { get; set; }
    public string CommandAlias { get; set; }
    public string Email { get; set; }
    public string Tenant { get; set; }
    public DateTime? CommandCreatedTime { get; set; }
    public DateTime? CommandStartedTime { get; set; }
    public DateTime? CommandCompletedTime { get; set;  }
    public string CommandStatus { get; set; }
    public string CommandStatusMessage { get; set; }
    public string CommandResult { get; set; }
    /// <summary>
    /// IsLog, CommandParameters and UserLanguageCode are typed object, so they hold whatever value
    /// is assigned or deserialized, with no fixed shape.
    /// </summary>
    public Object IsLog { get; set;  }
    public string OperationUsername { get;  set;  }
    public Object CommandParameters { get;  set;  }
    public Object UserLanguageCode { get; set; }
  }
}
