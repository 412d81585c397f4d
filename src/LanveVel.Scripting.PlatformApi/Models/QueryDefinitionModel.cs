/*
 * Data shapes for a query request and its result, exchanged as JSON through Newtonsoft.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanveVel.Scripting.PlatformApi.Models
{
    public class QueryDefinitionModel
    {
        /// <summary>
        /// Enums marked with StringEnumConverter are written as their member names rather than as
        /// numbers.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityKind MisEntityKind { get; set; }
        public string ProcessTypeCode { get; set; }
        public string InteractionTypeCode { get; set; }
        public string CompanyCode { get; set; }
        public string Code { get; set; }
        public string Select { get; set; }
        public string GroupBy { get; set; }
        public string OrderBy { get; set; }
        public string Aggregate { get; set; }
        public string AggregateType { get; set; }
        public string Where { get; set; }
        /// <summary>
        /// Date bounds are split into nullable parts, and unset parts stay null in the JSON.
        /// </summary>
        public int ? BeginYear { get; set; }
        public int ? BeginMonth { get; set; }
        public int ? BeginDay { get; set; }
        public int ? EndYear { get; set; }
        public int ? EndMonth { get; set; }
        public int ? EndDay { get; set; }
        /// <summary>
        /// Take and Page are short, so values above 32767 cannot be set.
        /// </summary>
        public short ? Take { get; set; }
        public short ? Page { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public QueryContext QueryContext { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityKind? RelatedToEntity { get; set; }
        public bool IncludeInactives { get; set; }
        public string DateField { get; set; }

        /// <summary>
        /// Defaults CompanyCode to an empty string and the context to List; the other strings and
        /// the related entity start as null.
        /// </summary>
        public QueryDefinitionModel()
        {
            this.CompanyCode = "";
            this.QueryContext = QueryContext.List;
        }
    }

    /// <summary>
    /// Query result: an optional record count, a header list and the rows, each row a string-keyed
    /// dictionary.
    /// </summary>
    public class QueryResultModel
    {
        public int? NumberOfRecords { get; set; }
        public System.Collections.Generic.List<string> Headers { get; set; }
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string,object>> Data { get; set; }
    }
}
