/*
 * Describes a query with optional key lookup, paging, ordering and a filter. The filter is a tree
 * of QuerySettingsCondition nodes. A node can join its Clauses with a logical operator, or compare
 * a named attribute with a value through a clause operator. Because Clauses holds further
 * conditions, filters can nest to any depth.
 */
using System.Collections.Generic;

namespace LanveVel.Connector.Contracts
{
    public class QuerySettings
    {
        public string Query { get; set; }

        public string QueryKeyParameter { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// Take and Page are nullable shorts, so either can be left unset, and neither can exceed
        /// 32767.
        /// </summary>
        public short? Take { get; set; }

        public short? Page { get; set; }

        public QuerySettingsCondition Condition { get; set; }

        public List<QuerySettingsOrder> Order { get; set; }
    }

    public class QuerySettingsOrder
    {
        public string Name { get; set; }

        public QuerySettingsOrderType Type { get; set; }
    }

    public class QuerySettingsCondition
    {
        public QuerySettingsCondition()
        {
            // Starts Clauses as an empty list, so a new condition never has null Clauses unless it
            // is reassigned.
            Clauses = new List<QuerySettingsCondition>();
        }

        public QuerySettingsLogicalOperatorType? LogicalOperator { get; set; }

        public List<QuerySettingsCondition> Clauses { get; set; }

        public QuerySettingsClauseOperatorType? Operator { get; set; }

        public QuerySettingsAttribute Attribute { get; set; }

        public object Value { get; set; }
    }

    public class QuerySettingsAttribute
    {
        public string Name { get; set; }
    }

    public enum QuerySettingsLogicalOperatorType
    {
        AND,
        OR
    }

    public enum QuerySettingsClauseOperatorType
    {
        Equal,
        GreaterThan,
        LessThan,
        NotEqual,
        Like
    }

    public enum QuerySettingsOrderType
    {
        Ascending,
        Descending,
    }
}
