/*
 * Query response: an optional record count, column header names, and rows as name-to-value
 * dictionaries.
 */
using System;
using System.Collections.Generic;

namespace LanveVel.Connector.PlatformApi.Models
{
  public class QueryResultModel
  {
    public Nullable<int> NumberOfRecords { get; set; }
    public List<string> Headers { get; set; }
    public List<Dictionary<string, object>> Data { get; set; }
  }
}
