/*
 * Collects the rows queued for one target table and one operation kind, then builds a single
 * set-based statement that moves them from a staging table into the target. A caller creates it
 * with the target and staging table paths and an operation code, adds each queued entry and the
 * columns that entry wrote, and calls BuildQuery when the batch runs. GetEntries returns the
 * entries in the order they were added, so per-row results can be matched back to them by
 * position.
 */
using System;

using SqlFunctions;

namespace SqlFunctions
{
	internal class BatchCommandGroup
	{
		/// <summary> string </summary>
		private string sourceTableName;

		/// <summary> string </summary>
		private string tempTableName;

		/// <summary> int </summary>
		private int operation;

		/// <summary> SqlFunctions.TypedHashtable&lt;string, string&gt; </summary>
		private TypedHashtable<string, string> columnKeys = new TypedHashtable<string, string>();

		/// <summary> SqlFunctions.ExpressionList&lt;string&gt; </summary>
		private ExpressionList<string> columns = new ExpressionList<string>();

		/// <summary> int </summary>
		private int useCount = 0;

		/// <summary> SqlFunctions.ExpressionList&lt;SqlFunctions.BatchEntry&gt; </summary>
		private ExpressionList<BatchEntry> entries = new ExpressionList<BatchEntry>();

		/// <summary> SqlFunctions.BatchCommandGroup(string, string, int) </summary>
		/// <param name="sourceTableName"> sourceTableName </param>
		/// <param name="destTableName"> destTableName </param>
		/// <param name="operation"> operation </param>
		public BatchCommandGroup(string sourceTableName, string destTableName, int operation)
		{
			this.sourceTableName = sourceTableName;
			// The staging table path passed in as destTableName is kept here; BuildQuery reads
			// from it and the manager drops it when clearing.
			tempTableName = destTableName;
			this.operation = operation;
		}

		/// <summary> void SqlFunctions.BatchCommandGroup.AddEntry(SqlFunctions.BatchEntry) </summary>
		/// <param name="insertInfo"> insertInfo </param>
		public void AddEntry(BatchEntry insertInfo)
		{
			entries.Add(insertInfo);
		}

		/// <summary> string SqlFunctions.BatchCommandGroup.GetKey() </summary>
		public string GetKey()
		{
			// The key ignores case, so "[t@INSERT#Temp]" and "[T@insert#temp]" both give
			// "[T@INSERT#TEMP]" and end up in one group.
			string result = tempTableName.ToUpper();
			return result;
		}

		/// <summary> string SqlFunctions.BatchCommandGroup.GetTempTableName() </summary>
		public string GetTempTableName()
		{
			string result = tempTableName;
			return result;
		}

		/// <summary> int SqlFunctions.BatchCommandGroup.GetOperationType() </summary>
		public int GetOperationType()
		{
			int result = operation;
			return result;
		}

		/// <summary> void SqlFunctions.BatchCommandGroup.AddColumn(string) </summary>
		/// <param name="columnName"> columnName </param>
		public void AddColumn(string columnName)
		{
			// Column names are compared without case and the first spelling wins: AddColumn("Id")
			// then AddColumn("ID") leaves only "Id", in the order it was first seen.
			string key = columnName.ToUpper();
			if (!(columnKeys.ContainsKey(key)))
			{
				columnKeys.Replace(key, columnName);
				this.columns.Add(columnName);
			}
		}

		/// <summary> void SqlFunctions.BatchCommandGroup.IncrementUse() </summary>
		public void IncrementUse()
		{
			useCount++;
		}

		/// <summary> string SqlFunctions.BatchCommandGroup.BuildQuery() </summary>
		public string BuildQuery()
		{
			TextBuilder cols = new TextBuilder();
			// Builds the bracketed column list shared by every statement form, e.g. columns A and
			// B give "[A], [B]".
			for (int i = 0; i < this.columns.GetCount(); ++i)
			{
				if (cols.GetLength() > 0)
				{
					cols.Append(", ");
				}
				cols.Append("[").Append(this.columns.GetAt(i)).Append("]");
			}
			string result;
			// The codes are the ones AddBatch assigns: 1 insert, 2 update, 3 delete, 4 upsert. For
			// code 1 with target "[dbo].[T]" the result is "INSERT INTO [dbo].[T] ([A], [B])
			// SELECT [A], [B] FROM [dbo].[T@INSERT#Temp]".
			if (operation == 1)
			{
				TextBuilder sb = new TextBuilder();
				sb.Append("INSERT INTO ").Append(this.sourceTableName).Append(" (").Append(cols.ToString()).Append(") ");
				sb.Append("SELECT ").Append(cols.ToString()).Append(" FROM ").Append(tempTableName);
				result = sb.ToString();
			}
			else if (operation == 2)
			{
				TextBuilder sb = new TextBuilder();
				sb.Append("UPDATE ").Append(this.sourceTableName).Append(" (").Append(cols.ToString()).Append(") ");
				sb.Append("SELECT ").Append(cols.ToString()).Append(" FROM ").Append(tempTableName);
				result = sb.ToString();
			}
			else if (operation == 3)
			{
				TextBuilder sb = new TextBuilder();
				// The delete form puts the collected columns in the EXISTS subquery over the
				// staging table instead of a column list after the table name.
				sb.Append("DELETE FROM ").Append(this.sourceTableName).Append(" ");
				sb.Append("WHERE EXISTS (SELECT ").Append(cols.ToString()).Append(" FROM ").Append(tempTableName).Append(")");
				result = sb.ToString();
			}
			else if (operation == 4)
			{
				TextBuilder sb = new TextBuilder();
				sb.Append("UPSERT INTO ").Append(this.sourceTableName).Append(" (").Append(cols.ToString()).Append(") ");
				sb.Append("SELECT ").Append(cols.ToString()).Append(" FROM ").Append(tempTableName);
				result = sb.ToString();
			}
			else
			{
				// Any other code, including 0, throws with the target table path in the message.
				throw new Exception(ErrorFactory.Format("Invalid query [{0}].", new object[] { this.sourceTableName }));
			}
			return result;
		}

		/// <summary> SqlFunctions.BatchEntry[] SqlFunctions.BatchCommandGroup.GetEntries() </summary>
		public BatchEntry[] GetEntries()
		{
			// Returns an array in insertion order, which ExecuteOperation pairs index by index
			// with rows of LastResultInfo.
			BatchEntry[] result = entries.ToTypedArray(typeof(BatchEntry));
			return result;
		}
	}
}
