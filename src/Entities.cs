/*
 * Declares three entity classes on EntityObject whose properties each carry an AttributeMapping
 * naming a table and a column: the item table PARTBLM, the unit table UOMTBLM, and UOMMKTM, which
 * pairs an item and unit with a second unit code and holds audit and security columns. The classes
 * hold no logic of their own. Every string property starts as "" rather than null, while the
 * DateTime, decimal and int properties start at their type's default.
 */
using System;
using Dot.StreamObject;

namespace Ixlelin.Entity
{
    /// <summary>An item (table PARTBLM): its names and stock unit.</summary>
    public class PARTBLMEntity : EntityObject
    {
        /// <summary>
        /// Each mapping in a class names the same table as the other mappings in that class, so a
        /// property added here must repeat TableName = "PARTBLM" along with its own column.
        /// </summary>
        [AttributeMapping(TableName = "PARTBLM", ColumnName = "ITEM_NO")]
        public string ITEM_NO { get; set; } = "";

        [AttributeMapping(TableName = "PARTBLM", ColumnName = "ITEM_NAME01")]
        public string ITEM_NAME01 { get; set; } = "";

        [AttributeMapping(TableName = "PARTBLM", ColumnName = "ITEM_NAME02")]
        public string ITEM_NAME02 { get; set; } = "";

        [AttributeMapping(TableName = "PARTBLM", ColumnName = "UOM_CODE")]
        public string UOM_CODE { get; set; } = "";
    }

    /// <summary>A unit of measure (table UOMTBLM).</summary>
    public class UOMTBLMEntity : EntityObject
    {
        [AttributeMapping(TableName = "UOMTBLM", ColumnName = "UOM_CODE")]
        public string UOM_CODE { get; set; } = "";
    }

    /// <summary>An item's unit and its market unit (table UOMMKTM), with the audit and security columns.</summary>
    public class UOMMKTMEntity : EntityObject
    {
        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ITEM_NO")]
        public string ITEM_NO { get; set; } = "";

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "UOM_CODE")]
        public string UOM_CODE { get; set; } = "";

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "MK_UOM_CODE")]
        public string MK_UOM_CODE { get; set; } = "";

        /// <summary>
        /// Being a non-nullable decimal, UOM_XCHG reads 0 until it is set.
        /// </summary>
        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "UOM_XCHG")]
        public decimal UOM_XCHG { get; set; }

        /// <summary>
        /// The date columns are non-nullable DateTime, so an entity built here and never filled
        /// holds DateTime.MinValue in them, not null.
        /// </summary>
        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZADD_DATE")]
        public DateTime ZADD_DATE { get; set; }

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZADD_USER")]
        public string ZADD_USER { get; set; } = "";

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZCHG_DATE")]
        public DateTime ZCHG_DATE { get; set; }

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZCHG_USER")]
        public string ZCHG_USER { get; set; } = "";

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZSECURITY_CODE1")]
        public string ZSECURITY_CODE1 { get; set; } = "";

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZSECURITY_CODE2")]
        public string ZSECURITY_CODE2 { get; set; } = "";

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZSECURITY_CODE3")]
        public string ZSECURITY_CODE3 { get; set; } = "";

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZSECURITY_CODE4")]
        public string ZSECURITY_CODE4 { get; set; } = "";

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZSECURITY_CODE5")]
        public string ZSECURITY_CODE5 { get; set; } = "";

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZSECURITY_CODE6")]
        public string ZSECURITY_CODE6 { get; set; } = "";

        /// <summary>
        /// ZSECURITY_RIGHT is a plain int and starts at 0 until it is set.
        /// </summary>
        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ZSECURITY_RIGHT")]
        public int ZSECURITY_RIGHT { get; set; }
    }
}
