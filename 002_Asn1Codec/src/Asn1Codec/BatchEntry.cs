/*
 * Groups the batched statements that share one target table, one staging table and one operation
 * kind, and builds the single set-based statement that moves the staged rows into the target. As
 * rows are staged, the manager adds items and columns to the entry and bumps its execution count.
 * It calls BuildSql when the batch runs. The columns stay in first-seen order, and that order is
 * used in every column list the entry generates.
 */
using System;
using System.Collections;

namespace Asn1Codec
{
    public class BatchEntry
    {
        /// <summary>
        /// Operation codes. The manager maps each parsed statement kind to one of these and applies
        /// the entries in the order Insert, Update, Upsert, Delete.
        /// </summary>
        public const int Insert = 1;

        public const int Update = 2;

        public const int Delete = 3;

        public const int Upsert = 4;

        private string tableName;

        /// <summary>
        /// Maps the key derived from each column name to the name as first given, so a column that
        /// several staged rows use is recorded once.
        /// </summary>
        private TypedHashtable<string, string> columnKeys;

        /// <summary>
        /// Column names in first-seen order. BuildSql emits them in this order.
        /// </summary>
        private TypedList<string> columns;

        private int executionCount;

        private TypedList<BatchItem> items;

        /// <summary>
        /// Holds the staging table name and the operation code passed to the constructor.
        /// </summary>
        private OutputWindow.CommandInfo info;

        public BatchEntry(string tableName, string tempTableName, int operation)
        {
            info = new OutputWindow.CommandInfo();
            columnKeys = new TypedHashtable<string, string>();
            columns = new TypedList<string>();
            executionCount = 0;
            items = new TypedList<BatchItem>();

            this.tableName = tableName;
            info.y = tempTableName;
            info.a = operation;
        }

        public void AddItem(BatchItem item)
        {
            items.Add(item);
        }

        /// <summary>
        /// The manager stores the entry under this key. The key is derived only from the staging
        /// table name, which carries the operation suffix when the table has a name, so different
        /// operations on one table get separate entries.
        /// </summary>
        public string ComputeKey()
        {
            return MelmeTro.unauth_rst.NormalizeName<string>(info.y, 256, 342);
        }

        public string GetTableName()
        {
            return tableName;
        }

        /// <summary>
        /// Returns the staging table name rather than SQL text. ClearBatch drops the staging table
        /// by this name.
        /// </summary>
        public string GetCommandText()
        {
            return info.y;
        }

        public int GetOperation()
        {
            return info.a;
        }

        public void AddColumn(string column)
        {
            // A column is recorded in both the map and the ordered list only when its derived key
            // is not already in columnKeys.
            string key = MelmeTro.unauth_rst.NormalizeName<string>(column, 294, 368);
            if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(columnKeys, key, 321, 382))
            {
                columnKeys.Put(key, column);
                columns.Add(column);
            }
        }

        public void IncrementExecutionCount()
        {
            executionCount++;
        }

        public int GetExecutionCount()
        {
            return executionCount;
        }

        /// <summary>
        /// Bracket-quotes each staged column, joins them with commas, and wraps that list in a
        /// statement chosen by the operation code that reads from the staging table. Example:
        /// columns Id and Name with Insert give INSERT INTO target ([Id], [Name]) SELECT [Id],
        /// [Name] FROM staging.
        /// </summary>
        public string BuildSql()
        {
            TextBuilder columnList = new TextBuilder();
            TextBuilder builder;
            string sql;

            for (int index = 0; index < columns.GetCount(); index++)
            {
                if (columnList.Length > 0)
                {
                    columnList.Append(", ");
                }
                columnList.Append("[").Append(columns.Get(index)).Append("]");
            }
            if (info.a == Insert)
            {
                builder = new TextBuilder();
                builder.Append("INSERT INTO ").Append(tableName).Append(" (").Append(ValueHelper2.ConvertToString<object>(columnList, '\u031E', 829)).Append(") ");
                builder.Append("SELECT ").Append(ValueHelper2.ConvertToString<object>(columnList, '\u03CA', 1001)).Append(" FROM ").Append(info.y);
                sql = ValueHelper2.ConvertToString<object>(builder, '\u0104', 295);
            }
            else
            {
                if (info.a == Update)
                {
                    builder = new TextBuilder();
                    builder.Append("UPDATE ").Append(tableName).Append(" (").Append(ValueHelper2.ConvertToString<object>(columnList, '\u0262', 577)).Append(") ");
                    builder.Append("SELECT ").Append(ValueHelper2.ConvertToString<object>(columnList, '\u0277', 596)).Append(" FROM ").Append(info.y);
                    sql = ValueHelper2.ConvertToString<object>(builder, '\u03B9', 922);
                }
                else
                {
                    if (info.a == Delete)
                    {
                        builder = new TextBuilder();
                        builder.Append("DELETE FROM ").Append(tableName).Append(" ");
                        builder.Append("WHERE EXISTS (SELECT ").Append(ValueHelper2.ConvertToString<object>(columnList, '\u0353', 880)).Append(" FROM ").Append(info.y).Append(")");
                        sql = ValueHelper2.ConvertToString<object>(builder, '\u02BD', 670);
                    }
                    else
                    {
                        if (info.a == Upsert)
                        {
                            builder = new TextBuilder();
                            builder.Append("UPSERT INTO ").Append(tableName).Append(" (").Append(ValueHelper2.ConvertToString<object>(columnList, '\u0142', 353)).Append(") ");
                            builder.Append("SELECT ").Append(ValueHelper2.ConvertToString<object>(columnList, '\u01E5', 454)).Append(" FROM ").Append(info.y);
                            sql = builder.ToString();
                        }
                        else
                        {
                            // Any operation code other than the four constants ends here.
                            throw new Exception(ErrorFactory2.a("Invalid query [{0}].", new object[1] { tableName }));
                        }
                    }
                }
            }
            return sql;
        }

        /// <summary>
        /// Returns the items in the order they were added. ExecuteOperation pairs them by index
        /// with the result rows it reads back.
        /// </summary>
        public BatchItem[] GetItems()
        {
            return (BatchItem[])items.ToArrayOf(typeof(BatchItem));
        }
    }
}
