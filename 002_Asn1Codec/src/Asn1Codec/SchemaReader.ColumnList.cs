using System;
using System.Collections.Generic;
using System.Data;

namespace Asn1Codec
{
    /// <summary>
    /// Reads the columns of a table from the schema the provider reports for a query on it that
    /// returns no rows.
    /// </summary>
    public partial class SchemaReader
    {
        /// <summary>
        /// A column as the list-columns operation writes it out: every value as text.
        /// </summary>
        public sealed class ColumnInfo2
        {
            public string Name;
            public string DsType;
            public string Length;
            public string PrimaryKey;
            public string Nullable;
            public string ReadOnly;
            public string AutoIncrement;
        }

        /// <summary>
        /// The table is named as the caller wrote it (schema-qualified or quoted as the database
        /// wants); the provider name is not needed, as every provider fills the same schema table.
        /// </summary>
        public List<ColumnInfo2> GetColumnsListFromDB(IDbConnection connection, string table, string provider)
        {
            List<ColumnInfo2> columns = new List<ColumnInfo2>();
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM " + table;
                using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
                {
                    DataTable schema = reader.GetSchemaTable();
                    foreach (DataRow row in schema.Rows)
                    {
                        ColumnInfo2 column = new ColumnInfo2();
                        column.Name = Text(row, "ColumnName");
                        Type type = schema.Columns.Contains("DataType") ? row["DataType"] as Type : null;
                        column.DsType = type != null ? type.FullName : Text(row, "DataTypeName");
                        column.Length = Text(row, "ColumnSize");
                        column.PrimaryKey = Text(row, "IsKey");
                        column.Nullable = Text(row, "AllowDBNull");
                        column.ReadOnly = Text(row, "IsReadOnly");
                        column.AutoIncrement = Text(row, "IsAutoIncrement");
                        columns.Add(column);
                    }
                }
            }
            return columns;
        }

        private static string Text(DataRow row, string name)
        {
            if (!row.Table.Columns.Contains(name) || row[name] is DBNull)
            {
                return "";
            }
            return Convert.ToString(row[name], System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
