/*
 * Supplies schema text for tables. It holds the run-info table map, filled elsewhere, and the
 * process-values column definitions. GetProcValFieldsEx lists the same columns in the same order
 * as GetProcValsSchema, and the bulk-insert format built from that list depends on this order.
 */
using System.Collections.Generic;

namespace AOLUtils
{
    public static class SchemaUtils
    {
        // Run-info DB tables: name -> column definitions; filled by AOLSystemHelper.InitializeSchema.
        public static Dictionary<string, string> m_dicRunInfoTableSchema;

        public static string GetProcValsSchema()
        {
            return "ID int NOT NULL, ReadOnly bit NOT NULL DEFAULT 0, TagName nvarchar(255) NULL, [Value] float NULL, " +
                   "CharValue nvarchar(255) NULL, Quality nvarchar(10) NULL, AverageValue float NULL, AverageQuality nvarchar(10) NULL, " +
                   "Linktype nvarchar(50) NULL, VariableName nvarchar(255) NULL";
        }
        public static string GetProcValFieldsEx()
        {
            return "ID, ReadOnly, TagName, [Value], CharValue, Quality, AverageValue, AverageQuality, Linktype, VariableName";
        }
    }
}
