/*
 * Pairs command and operation strings with an untyped Data payload.
 */
using System;

namespace LanveVel.Connector.PlatformApi.Models
{
  public class CommandResponseModel
  {
    public string Command { get; set; } 
    public string Operation { get; set; }
    public Object Data { get; set; }
  }
}
