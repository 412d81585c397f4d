/*
 * Data record for one operation: its identifier, nullable created, started and completed times,
 * alias, status, status message, result text, user name and tenant.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace LanveVel.Connector.PlatformApi.Models
{
  public class OperationModel
  {    
    public string OperationId { get; set; }
    public DateTime? OperationCreatedTime { get; set; }
    public DateTime? OperationStartedTime { get; set; }
    public DateTime? OperationCompletedTime { get; set; }
    public string OperationAlias { get; set; }
    public Models.OperationStatus OperationStatus { get; set; }
    public string OperationStatusMessage { get; set; }
    public string OperationResult { get; set; }
    public string Username { get; set; }
    public string Tenant { get; set; }
  }
}
