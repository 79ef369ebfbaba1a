using System;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Functions;

namespace Asn1Codec
{
	/// <summary>
	/// Builds one batched statement per run of row changes that share an execution type and table;
	/// every statement reads its rows from the table name followed by "#Temp".
	/// </summary>
	public class MergeStatementBuilder
	{
		//Execution types.
		private static int ExecInsert = 1;
		private static int ExecUpdate = 2;
		private static int ExecUpsert = 3;
		private static int ExecDelete = 4;
		
		public string TableName = "";
		
		public TypedList<string> Statements = new TypedList<string>();
		public TypedList<TypedList<ColumnValue>> Batches = new TypedList<TypedList<ColumnValue>>();
		
		public TypedList<string> KeyColumns = new TypedList<string>();
		public TypedList<string> DataColumns = new TypedList<string>();
		
		//Type of the Execution.
		private int executionType = 0;
		
		/// <summary>
		/// Generates the statement with the given columns and the table from the available
		/// information inside this object.
		/// </summary>
		/// <returns></returns>
		public string BuildStatement()
		{
			TextBuilder t = new TextBuilder();
			//Add the columns to the statement
			TextBuilder cols = new TextBuilder();
			// Before-columns are used when there are any; otherwise the after-columns are used. On
			// an empty change both lists are empty, but CanBatch throws before such a row is
			// added.
			TypedList<string> k_l = this.DataColumns.GetCount() == 0 ? this.KeyColumns : this.DataColumns;
			using (var jdd = k_l.GetTypedEnumerator())
			{
				while (jdd.MoveNext())
				{
					string js = jdd.Current;
					if (cols.Length > 0)
					{
						cols.Append(",");
					}
					// Each name is quoted and then wrapped in brackets, so a name like a b becomes
					// [a b] with any inner quoting applied.
					cols.Append("[" + RowChange.QuoteIdentifier(js) + "]");
				}
			}

			// A delete only needs the column list for its sub-select, so it returns before the
			// insert and update branches.
			if (this.executionType == ExecDelete)
			{
				t.Append("DELETE FROM " + TableName + " WHERE EXISTS (SELECT " + ValueHelper2.ConvertToString<object>(cols, '˜', 767) + " FROM " + TableName + "#Temp)");
				return ValueHelper2.ConvertToString<object>(t, '͑', 882);
			}

			if (this.executionType == ExecInsert || this.executionType == ExecUpsert)
			{
				t.Append((this.executionType == ExecUpsert ? "UPSERT" : "INSERT") + " INTO " + TableName + " (" + ValueHelper2.ConvertToString<object>(cols, 'Ɠ', 432) + " ) SELECT ");
				t.Append(ValueHelper2.ConvertToString<object>(cols, '\u0003', 32) + " FROM " + TableName + "#Temp");
				return ValueHelper2.ConvertToString<object>(t, '̑', 818);
			}

			//Execution type is Update
			t.Append("UPDATE ");
			t.Append(TableName + " (" + ValueHelper2.ConvertToString<object>(cols, 'Ĭ', 271) + " ) SELECT ");
			t.Append(cols.ToString() + " FROM " + TableName + "#Temp");

			return t.ToString();
		}
		
		/// <summary>
		/// Groups the records of the rowset into commands that can be executed as batch.
		/// </summary>
		/// <param name="rs"></param>
		/// <returns></returns>
		public static TypedList<MergeStatementBuilder> GroupCommands(ChangeSet rs)
		{

			var commands = new TypedList<MergeStatementBuilder>();

			MergeStatementBuilder current_cmd = null; //Current command.
			for (int i = 0; i < rs.Count(); i++)
			{ //Process all the records in the result set.

				RowChange cr = rs.GetRow(i); //Current record

				// A new command starts on the first row and whenever the type or table changes, so
				// batches keep input order and only consecutive matching rows are merged.
				if (current_cmd == null || !current_cmd.CanBatch(cr))
				{
					current_cmd = new MergeStatementBuilder();
					commands.Add(current_cmd);
				}

				//Add inserted values to the command.
				current_cmd.AddRecord(cr);
			}

			return commands;
		}
		
		
		/// <summary>
		/// Checks if the given record can be executed on this command as batch.
		/// </summary>
		/// <returns></returns>
		private bool CanBatch(RowChange r)
		{

			if (r.beforeColumns.GetCount() == 0 && r.afterColumns.GetCount() == 0)
			{
				throw new System.Exception("Unable to execute the command. Either 'after' or 'before' element must be presented.");
			}

			// This throws for a row with neither before nor after columns, so a bad row stops the
			// whole grouping.
			int t = this.GetExecutionType(r);

			// Zero means no row has been added yet, so a fresh command accepts any row.
			if (this.executionType != 0 && this.executionType != t)
			{
				return false;
			}
			else if (this.executionType == t && !StringUtil.ru(TableName, r.tableName))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Extracts and adds the information from the given rss record to the consistent collections
		/// of this command.
		/// </summary>
		/// <param name="r"></param>
		private void AddRecord(RowChange r)
		{

			//Type of the execution can be deducted when we have the first record
			this.executionType = this.GetExecutionType(r);

			// The last added row sets the table, but CanBatch has already required the name to
			// match.
			TableName = r.tableName;

			//Name of the columns and values
			for (int i = 0; i < r.afterColumns.GetCount(); i++)
			{
				// Column lists skip duplicates, so repeated names across rows in one batch add
				// only one column.
				string col_name = StringUtil.Rl(r.afterColumns.Get(i).ColumnName);
				//Add the column if it's not already added.
				if (!KeyColumns.Contains(col_name))
				{
					KeyColumns.Add(col_name);
				}
			}

			for (int i = 0; i < r.beforeColumns.GetCount(); i++)
			{
				string key_name = StringUtil.Rl(r.beforeColumns.Get(i).ColumnName);
				if (!this.DataColumns.Contains(key_name))
				{
					this.DataColumns.Add(key_name);
				}
			}

			//Add the ordered and structured values
			Statements.Add(r.BuildSqlStatement(true));
			// Statements and Batches grow together, so index i in both refers to the same row.
			Batches.Add(r.parameters);
		}

		/// <summary>
		/// Returns the type of the execution for the given record.
		/// </summary>
		/// <param name="r"></param>
		/// <returns></returns>
		private int GetExecutionType(RowChange r)
		{
			//If we can't filter on the source , this means we should delete the records.
			if (r.beforeColumns.GetCount() == 0)
			{
				return ExecDelete;
			}
			else if (r.exists)
			{
				return ExecUpsert;
			}
			else if (r.afterColumns.GetCount() == 0)
			{
				return ExecInsert;
			}

			return ExecUpdate;
		}
	}
}
