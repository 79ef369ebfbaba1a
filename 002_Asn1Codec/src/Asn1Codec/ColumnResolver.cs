/*
 * Rewrites column names in parsed SQL statements so each fits a length limit and stays distinct
 * within its table. Visit renames general columns through a cache keyed by the table's full name
 * plus the bracketed column name. It re-runs the modifier over a clone of any subquery column and
 * leaves other column kinds to the base SqlModifier. ResolveColumnName strips vowels when asked
 * and cuts the name to length. On a clash it calls ResolveConflict, which numbers a shortened
 * prefix and checks each candidate with HasConflict against every name already in the cache.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;

namespace Asn1Codec
{
	public class ColumnResolver : SqlModifier
	{
		public ColumnResolver()
		{
			// q caches each resolved name, so a column that appears several times is resolved once
			// and always gets the same name. HasConflict scans q to find names that are already
			// taken.
			q = new TypedHashtable<string, string>();
		}
		/// <summary>
		/// Specifies the maximum length of a column to be shown, beyond which, the column will be truncated.  Negative value means no restrictions.
		/// </summary>
		public void SetMaxLength(int length)
		{
			// H is later passed to ResolveColumnName as maxColumnSize, and dgj as the shorten
			// flag.
			base.H = length;
		}
		/// <summary>
		/// Sets whether to shorten column names by removing vowels or not.
		/// </summary>
		public void SetRemoveVowels(bool shorten)
		{
			dgj = shorten;
		}
		protected override SqlColumn Visit(SqlColumn column)
		{
			if (column is SqlGeneralColumn)
			{
				ISqlCloneable name_resolved_table_ = column.GetTable();
				// A column with no table passes null to GetResolvedTable. The result is cast to
				// SqlTable and its full name is used, so this lookup must yield a table.
				ISqlCloneable sqlCloneable = _statement.GetResolvedTable(((SqlTable)name_resolved_table_ == null) ? null : ((SqlTable)name_resolved_table_).GetName());
				object column_name = column.GetColumnName();
				string column_full_name = StringUtil.Rl(ParameterHandlerBase.ConcatStrings<string, string, string, string>((sqlCloneable as SqlTable).GetFullName(), "[", column_name as string, "]", 'ǐ', 505));
				object column_trans_name;
				// On a cache hit the earlier name is reused. On a miss the name is resolved with
				// the current H and dgj settings and stored, so later conflict checks see it.
				if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(q, column_full_name, 149, 170))
				{
					column_trans_name = q.Get2(column_full_name);
				}
				else
				{
					column_trans_name = ResolveColumnName(q, (SqlTable)sqlCloneable, column_name as string, base.H, dgj);
					q.Put(column_full_name, (string)column_trans_name);
				}
				SqlColumn fixed_column;
				// Only columns in the statement's own column list keep their alias; other
				// references are rebuilt without one.
				if (_statement.GetColumns().IndexOf(column) > -1)
				{
					fixed_column = new SqlGeneralColumn(column.GetTable(), column_trans_name as string, column.GetAlias(), column.GetValueExpr());
				}
				else
				{
					fixed_column = new SqlGeneralColumn(column.GetTable(), (string)column_trans_name, column.GetValueExpr());
				}
				return fixed_column;
			}
			else if (column is SqlSubQueryColumn)
			{
				// The subquery is cloned before Modify so the original expression stays as it is
				// when nothing changes. A new column wrapping the clone, with the same alias, is
				// built only if Modify reports a change.
				object sub_statement = (SqlQueryStatement)((SqlSubQueryExpression)column.GetExpr()).GetQuery().Clone();
				bool modified = Modify(new SqlParser((SqlStatement)sub_statement));
				SqlColumn fixed_column;
				if (modified)
				{
					fixed_column = new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression((SqlQueryStatement)sub_statement));
				}
				else
				{
					fixed_column = column;
				}
				return fixed_column;
			}
			else
			{
				return base.Visit(column);
			}
		}
		/// <summary>
		/// Returns a column name that fits the maximum size and does not conflict with the names already resolved.  A conflicting name is shortened and numbered.
		///</summary>
		///<param name="columnTrans">Map of [table name[column name]] to the resolved column name.</param>
		///<param name="table">The SQL table.</param>
		///<param name="columnName">The column name.</param>
		///<param name="maxColumnSize">The maximum size of the column name.</param>
		///<param name="shorten">Whether to remove vowels from the column name.</param>
		public static string ResolveColumnName(TypedHashtable<string, string> columnTrans, SqlTable table, string columnName, int maxColumnSize, bool shorten)
		{
			string fixedColumnName = columnName;
			if (shorten)
			{
				// Vowels include y and Y, so with shortening on, CustomerNumber becomes CstmrNmbr
				// before any length check.
				foreach (string vowel in Vowels)
				{
					fixedColumnName = ItemCollector2.ReplaceText<string, string, string>(fixedColumnName, vowel, "", 724, 668);
				}
			}
			// One character of the limit is reserved: a limit of 10 allows 9-character names. A
			// limit of 1 or below, including negative values, disables truncation because the
			// decremented value is not above zero.
			maxColumnSize--;
			if (maxColumnSize > 0 && ValueHelper.MeasureStringLength<string>(fixedColumnName, 663, 642) > maxColumnSize)
			{
				fixedColumnName = ByteConverter.Substring(fixedColumnName, 0, maxColumnSize);
			}
			// A null result from ResolveConflict means no free numbered name was found, and this
			// is reported as an error naming the original column.
			if (HasConflict(columnTrans, table, fixedColumnName))
			{
				fixedColumnName = ResolveConflict(columnTrans, table, fixedColumnName, maxColumnSize);
				if (fixedColumnName == null)
				{
					throw new MelmeTro.MIRORELException("ColumnNameNormalizer", StringUtil.FM("Can not resolve the conflicted column '{0}'.", new string[]{columnName}));
				}
			}
			return fixedColumnName;
		}
		private static bool HasConflict(TypedHashtable<string, string> columnTrans, SqlTable table, string columnName)
		{
			string fullTableName;
			if (columnTrans != null)
			{
				// Keys have the form full table name, "[", column name, "]". A key therefore
				// belongs to this table when it is longer than the table name plus "[" and starts
				// with it.
				fullTableName = StringUtil.Rl(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(table.GetFullName(), "[", 125, 'D'));
				object it_columnTrans = columnTrans.GetKeyList();
				while (((ArrayListEnumerator)it_columnTrans).HasNext())
				{
					string key_columnTrans = (string)((ArrayListEnumerator)it_columnTrans).Next();
					// A conflict needs both a translated value that ru matches against columnName
					// and a key from the same table, so translations stored for other tables never
					// count.
					if (StringUtil.ru(columnName, columnTrans.Get2(key_columnTrans)) && (ValueHelper.MeasureStringLength<string>(key_columnTrans, 187, 174) > ValueHelper.MeasureStringLength<string>(fullTableName, 104, 125)))
					{
						string partTableName = ByteConverter.Substring(key_columnTrans, 0, ValueHelper.MeasureStringLength<string>(fullTableName, 17, 4));
						if (StringUtil.ru(fullTableName, partTableName))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		private static string ResolveConflict(TypedHashtable<string, string> columnTrans, SqlTable table, string fixedColumnName, int maxColumnSize)
		{
			// When aR holds on the name there is nothing left to shorten, so null is returned and
			// ResolveColumnName throws.
			if (StringUtil.aR(fixedColumnName))
			{
				return null;
			}
			// The last character is dropped to make room for a number. length is how many digits
			// fit under the limit, with no bound when maxColumnSize is not positive.
			string prefix = ByteConverter.Substring(fixedColumnName, 0, ValueHelper.MeasureStringLength<string>(fixedColumnName, 602, 591) - 1);
			int length = maxColumnSize > 0 ? maxColumnSize - ValueHelper.MeasureStringLength<string>(prefix, 302, 315) : int.MaxValue;
			// Worked example with maxColumnSize 9 and name CstmrNmbr: the prefix CstmrNmb leaves
			// room for 1 digit, so CstmrNmb0 to CstmrNmb9 are tried. At 10 the two digits exceed
			// the room and the call recurses on CstmrNmb, trying CstmrNm0, CstmrNm1 and onward
			// with 2 digits allowed.
			for (int idx_ = 0; true; ++idx_)
			{
				if (ValueHelper.MeasureStringLength<string>(ColumnVisitor.ConcatToString<object, object>(idx_, "", 1005, 929), 854, 835) > length)
				{
					return ResolveConflict(columnTrans, table, prefix, maxColumnSize);
				}
				else if (!HasConflict(columnTrans, table, ColumnVisitor.ConcatToString<object, object>(prefix, idx_, 36, 104)))
				{
					return string.Concat(prefix, idx_);
				}
			}
		}
		static ColumnResolver()
		{
			Vowels = new string[]{"a","e","i","o","u","y","A","E","I","O","U","Y"};
		}
		private static string[] Vowels;
	}
}
