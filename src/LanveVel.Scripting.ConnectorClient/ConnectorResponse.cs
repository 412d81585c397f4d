/*
 * Data shapes for a connector's reply: a status code and message, plus a list of results that can
 * each carry a message, a tabular query result, entity updates, a redirect and named actions.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace LanveVel.Scripting.ConnectorClient
{
	public class ConnectorResponse
	{
		public string StatusCode { get; set; }
		public string StatusMessage { get; set; }
		/// <summary>
		/// ConnectorClient passes this list on only when StatusCode is "OK" (ignoring case), and
		/// reports a null list as "Timeout".
		/// </summary>
		public List<ResponseResult> Result { get; set; }
	}

	public class ResponseResult
	{
		public string Message { get; set; }
		public QueryResponseResult Result { get; set; }
		public object UpdateEntityProperties { get; set; }
		public object RedirectUrl { get; set; }
		public IDictionary<string, object> Actions { get; set; }
	}

	public class QueryResponseResult
	{
		public int? NumberOfRecords { get; set; }
		public string[] Headers { get; set; }
		public object[,] Data { get; set; }
	}
}
