/*
 * Keeps a connection, table and parser in a shared context, plus two result sets. One set is
 * stored by SetResultSet and read by GetItems; the other is stored by SetReader. The table
 * accessors return null when no table is held. GetLastResults returns items only for a matching
 * table name, and Close closes both result sets.
 */
using System;
using EvdeFen.Sql;

namespace Asn1Codec
{
	public class ResultSetWrapper
	{
		private EvdeFen.Sql.IResultSet resultSet;
		private MelmeTro.Formatters.current_date.SqlStatementInfo context;

		public ResultSetWrapper(ApiServerConnectionBase conn, SqlTable table, SqlParser stmt)
		{
			this.context.Connection = conn;
			this.context.Table = table;
			this.context.Parser = stmt;
		}

		public String GetCatalog() {
			return this.context.Table==null ? null : this.context.Table.GetCatalog();
		}

		/// <summary>
		/// Gets the schema name of the table.
		/// </summary>
		/// <returns>The schema name of the table.</returns>
		public String GetSchema()
		{
			return (this.context.Table == null ? null : this.context.Table.GetSchema());
		}

		public String GetTableName() {
			return this.context.Table==null ? null : this.context.Table.GetName();
		}

		public SqlTable GetTable() { return this.context.Table;}
		
		public void SetResultSet(EvdeFen.Sql.IResultSet rs)
		{
			this.resultSet = rs;
		}

		public void SetReader(EvdeFen.Sql.IResultSet rs)
		{
			this.context.ResultSet = rs;
		}

		public TypedList<MelmeTro.MIRORELItem> GetItems()
		{
			// Items exist only when the stored result set is an EmptyResultSet; any other set, or
			// none, yields null.
			if(this.resultSet is EmptyResultSet) {
				return ((EmptyResultSet)this.resultSet).GetItems();
			} else {
				return(null);
			}
		}

		public TypedList<MelmeTro.MIRORELItem> GetLastResults(String name) {
			TypedList<MelmeTro.MIRORELItem> lastItem = GetItems();
			if(!StringUtil.IsNullOrEmpty(name) && lastItem is TypedList<MelmeTro.MIRORELItem> && lastItem.GetCount() > 0) {
				// The match is ordinal and ignores case, so "orders" matches a table named
				// "ORDERS".
				if(name != null && !(name == "") && ByteConverter.EqualsOrdinalIgnoreCase(name, GetTableName())) {
					// Verbosity defaults to 1, so logging needs a configured level of at least 5
					// and a non-empty log file.
					int m= this.context.Connection.GetConnectionInt("Verbosity", 1);
					String logFile= this.context.Connection.GetLogFile();
					if(m>=5 && StringUtil.IsNullOrEmpty(logFile)==false) {
						try {
							String r="";
							// Only the newest item is logged, as "key : value" pairs joined by " ;
							// ".
							MelmeTro.MIRORELItem rsbi = lastItem.Get(lastItem.GetCount()-1);
							String[] keys= rsbi.ListAttrs();
							for(int z=0; z<keys.Length; z++) {
								if(r.Length > 0) {
									r = r + " ; ";
								}
								r= r + keys[z] + " : " + rsbi.GetAttr(keys[z], 0);
							}
							this.context.Connection.LogMessage("[LastResults] " + r + "\r\n", 5);
						} catch(MelmeTro.MIRORELException) {}
					}
					return lastItem;
				}
			}
			// Any mismatch returns a fresh empty list rather than null.
			return new TypedList<MelmeTro.MIRORELItem>();
		}

		/// <summary>
		/// Releases used memory
		/// </summary>
		public void Close()
		{
			if (context.ResultSet != null)
			{
				// Each close has its own guard, so a failure here still lets the other set be
				// closed.
				try
				{
					context.ResultSet.Close();
				}
				catch (Exception)
				{
				}
			}

			if (resultSet != null)
			{
				try
				{
					resultSet.Close();
				}
				catch (Exception)
				{
				}
			}
		}

	}
}
