using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// A statement pass that gives output columns unique, length-limited names.
	/// </summary>
	internal class ColumnAliasRewriter : SqlModifier {
		/// <summary>
		/// Strip vowels from long column names.
		/// </summary>
		private bool doRemoveVowels;
		/// <summary>
		/// Maximum length of an output column name.
		/// </summary>
		private int maxLength;
		/// <summary>
		/// Known output column names.
		/// </summary>
		private TypedHashtable<string, string> columnNames;
		
		public ColumnAliasRewriter() {
			columnNames = new TypedHashtable<string, string>();
		}

		/// <summary>
		/// Sets the maximum length of an output column name.
		/// </summary>
		public void SetMaxNameLength(int maxLength) {
			this.maxLength = maxLength;
		}

		/// <summary>
		/// Enable vowel removal for shortening column names that go beyond the max length.
		/// </summary>
		public void SetRemoveVowels(bool doRemoveVowels) {
			this.doRemoveVowels = doRemoveVowels;
		}

		/// <summary>
		/// Visit a column during traversal.
		/// </summary>
		/// <param name="c">The column to visit.</param>
		protected override SqlColumn Visit(SqlColumn c) {
			SqlColumn result;
			if (c is SqlGeneralColumn) {
				var gct = (SqlGeneralColumn) c;
				var tDef = gct.GetTable();
				tDef = _statement.GetResolvedTable(tDef == null?null:tDef.GetName());
				string serverName = gct.GetColumnName();
				// The key is "fulltable[column]", lower-cased. InUse relies on this prefix form to
				// find names already given to the same table.
				string qualifiedTable = Utilities.ToLowerInvariant(tDef.GetFullName() + "[" + serverName + "]");
				string normalizedName;
				// The same table column always gets the same generated name, however often it is
				// visited.
				if(columnNames.ContainsKey(qualifiedTable)){
					normalizedName = columnNames.Get(qualifiedTable);
				}
				else {
					normalizedName = GenerateColumnName(columnNames, tDef, serverName, maxLength, doRemoveVowels);
					columnNames.Replace(qualifiedTable, normalizedName);
				}

				// The alias is kept only for columns in the select list; columns used elsewhere
				// are rebuilt without one.
				if(this._statement.GetColumns().IndexOf(c)>-1){
					result = new SqlGeneralColumn(c.GetTable(), normalizedName, c.GetAlias(), c.GetValueExpr());
				}
				else result = new SqlGeneralColumn(c.GetTable(), normalizedName, c.GetValueExpr());
			} else if(c is SqlSubQueryColumn){
				var src = (SqlSubQueryExpression)c.GetExpr();
				// The subquery is rewritten on a clone and substituted only if Modify reports a
				// change, so the source statement is left as it was.
				var clonedQuery = (SqlQueryStatement)src.GetQuery().Clone();
				bool done = this.Modify(new SqlParser((SqlStatement)clonedQuery));
				if(done){
					result = new SqlSubQueryColumn(c.GetAlias(), new SqlSubQueryExpression(clonedQuery));
				}else{
					result = c;
				}
			}
			else {
				result = base.Visit(c);
			}
			return result;
		}

		/// <summary>
		/// Normalize the column name.
		/// </summary>
		/// <param name="columnNames">Known output column names.</param>
		/// <param name="table">The table.</param>
		/// <param name="serverName">Server side column name.</param>
		/// <param name="maxLength">Maximum length of column name.</param>
		/// <param name="removeVowels">True if vowel removal is allowed, false otherwise.</param>
		/// <returns>A normalized column name.</returns>
		public static string GenerateColumnName(TypedHashtable<string, string> columnNames, SqlTable table, string serverName,
			int maxLength, bool removeVowels) {
			string started = serverName;
			if (removeVowels) {
				foreach(string vowel in vowels){
					started = started.Replace(vowel, "");
				}
			}
			// One character is held back so a numeric suffix can be added. For example, a max of
			// 10 truncates names to 9 characters. A max of 0 or 1 disables truncation.
			maxLength--;	// room for a suffix
			if ((maxLength > 0) && (started.Length > maxLength)) {
				started = StringUtil.Substring(started, 0, maxLength);
			}
			// A name counts as taken only if it is already used for the same table. Other tables
			// may reuse it.
			if (InUse(columnNames, table, started)) {
				started = GetNextName(columnNames, table, started, maxLength);
				if (started == null) {
					string repeated = "ColumnNameNormalizer";
					string detail = "Can not resolve the conflicted column '{0}'.";
					string[] arguments = new string[]{serverName};
					throw new NamedException(repeated, Utilities.FormatWith(detail, arguments));
				}
			}
			string resolvedName = started;
			return resolvedName;
		}

		/// <summary>
		/// Search known output column names.
		/// </summary>
		/// <param name="columnNames">The output column names.</param>
		/// <param name="table">The table.</param>
		/// <param name="name">The column name to search.</param>
		/// <returns>True found, false otherwise.</returns>
		private static bool InUse(TypedHashtable<string, string> columnNames, SqlTable table, string name) {
		    bool inUse = false;
			bool proceed = columnNames != null;
			if (proceed) {
			    string tableName = Utilities.ToLowerInvariant(table.GetFullName() + "[");
				ListEnumerator keys = columnNames.GetKeyList();
				while (keys.HasMore()) {
					string columnName = (string) keys.NextItem();
					bool res3 = Utilities.EqualsIgnoreCase(name, columnNames.Get(columnName));
					// The length check makes sure the key is longer than the "table[" prefix
					// before its start is compared.
					if (res3 && (columnName.Length>tableName.Length))
					{
						string sub = StringUtil.Substring(columnName, 0, tableName.Length);
						bool res2 = Utilities.EqualsIgnoreCase(tableName, sub);
						if (res2)
						{
							inUse = true;
							break;
						}
					}
				}
			}
			bool exist = inUse;
			return exist;
		}

		/// <summary>
		/// Generate the next name in the queue.
		/// </summary>
		/// <param name="columnNames">Output column names.</param>
		/// <param name="table">The table.</param>
		/// <param name="name">The name to start from.</param>
		/// <param name="maxLength">Maximum length of a column name.</param>
		/// <returns>A string value that is the name.</returns>
		private static string GetNextName(TypedHashtable<string, string> columnNames, SqlTable table, string name, int maxLength) {
		    string nextName;
			// Null is returned once the stem is used up. GenerateColumnName turns that into a
			// conflict error.
			if (Utilities.IsNullOrEmpty(name)) {
				nextName = null;
				return nextName;
			}
			// One more character is dropped to make room for the suffix. The digits 0, 1, 2… are
			// tried in turn. For example, with maxLength 9, "abcdefghi" is tried as "abcdefgh0" to
			// "abcdefgh9". When the digits no longer fit, the stem is shortened again and the
			// search recurses.
			string started = StringUtil.Substring(name, 0, name.Length - 1);
			int allowed = maxLength > 0 ? maxLength - started.Length : int.MaxValue;
			int i = 0;
			while(true){
				if (string.Concat(i).Length > allowed) {
					nextName = GetNextName(columnNames, table, started, maxLength);
					break;
				}
				if (!InUse(columnNames, table, started + i)) {
					nextName = started + i;
					break;
				} else {
					i++;
				}
			}
			return nextName;
		}
		/// <summary>
		/// "y" counts as a vowel here, both upper and lower case.
		/// </summary>
		private static String[] vowels = new String[]{"a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y"};
	}
}
