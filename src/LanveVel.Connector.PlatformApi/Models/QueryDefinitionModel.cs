/*
 * Describes a query request: the entity kind and type codes to read, text fragments for Select,
 * Where, GroupBy, OrderBy and aggregation, optional date-range parts, paging, context and an
 * inactive-records switch. Its enum properties use StringEnumConverter, so they serialize by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanveVel.Connector.PlatformApi.Models
{
    public class QueryDefinitionModel
    {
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
        /// Each date-range part is a separate nullable int, so a year can be given without a month
        /// or day.
        /// </summary>
        public int? BeginYear { get; set; }
        public int? BeginMonth { get; set; }
        public int? BeginDay { get; set; }
        public int? EndYear { get; set; }
        public int?  EndMonth { get; set; }
        public int? EndDay { get; set; }
        /// <summary>
        /// Take and Page are nullable shorts, which caps each at 32767.
        /// </summary>
        public short? Take { get; set; }
        public short? Page { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public QueryContext QueryContext { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityKind? RelatedToEntity { get; set; }
        public bool IncludeInactives { get; set; }
        public string DateField { get; set; }
 
        /// <summary>
        /// CompanyCode starts as an empty string rather than null, and QueryContext starts as List.
        /// Everything else keeps its type default, for example IncludeInactives false.
        /// </summary>
        public QueryDefinitionModel()
        {
            CompanyCode = "";
            QueryContext = QueryContext.List;
        }

    }
}
