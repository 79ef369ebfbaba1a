/*
 * Builds a result set from the rows held by the connection's active session. It forms a bracketed
 * table name and loads that table's column metadata. It then rewrites the current query to select
 * only the key columns and copies those columns from each session row into new writable items,
 * which are paged through PagedResultSet.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace Asn1Codec {
	internal sealed class SelectStatementHandler : BaseDataStatement {

		public SelectStatementHandler (ApiServerConnectionBase connection) {
			ConnectionContext = connection;
		}

		protected internal override EvdeFen.Sql.IResultSet CreateResultSet () {
			return null as IResultSet;
		}

		public override EvdeFen.Sql.IResultSet ExecuteQuery2 (QueryParameterCollection parameters) {
			object session = ConnectionContext.GetActiveSession ();
			// With no active session of type ResultSetWrapper there are no rows to read, so the
			// query gives null.
			if ((session as ResultSetWrapper) == null)
				return null;

			object items = new TypedList<MelmeTro.MIRORELItem> ();
			string tableName = "";

			// Catalog and schema prefixes are added only when their config options are on and the
			// table carries them. With both, catalog C, schema S and table T come out as
			// [C].[S].[T].
			if (AppConfig.ConfigReader.GetConfigAsBoolean (EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && (!StringUtil.IsNullOrEmpty ((session as ResultSetWrapper).GetTable ().GetCatalog ())))
				tableName = MessageFormatter.FormatMessage<string, string, string> ("[", (session as ResultSetWrapper).GetTable ().GetCatalog (), "]", '\0', 44);

			if (AppConfig.ConfigReader.GetConfigAsBoolean (EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) && (!StringUtil.IsNullOrEmpty ((session as ResultSetWrapper).GetTable ().GetSchema ()))) {
				if (ValueHelper.MeasureStringLength<string> (tableName, 256, 277) > 0) {
					tableName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string> (tableName, ".", 937, '\u0390');
				}

				tableName = ParameterHandlerBase.ConcatStrings<string, string, string, string> (tableName, "[", (session as ResultSetWrapper).GetTable ().GetSchema (), "].", '\u03DC', 1013);
			}

			// When only a catalog was written, the name ends in "]" and still needs its dot
			// separator. The schema branch already ends with "].".
			if (tableName.EndsWith ("]"))
				tableName = tableName + ".";

			tableName = ParameterHandlerBase.ConcatStrings<string, string, string, string> (tableName, "[", (session as ResultSetWrapper).GetTableName (), "]", '\u015C', 373);

			// With an empty table name, this block is skipped, so no rows are copied and the paged
			// result is built from an empty list and the existing parser.
			if (!StringUtil.IsNullOrEmpty ((session as ResultSetWrapper).GetTableName ())) {
				object parser = EvdeFen.Sql.SqlParser.Parse (MessageFormatter.FormatMessage<string, string, string> ("SELECT * FROM ", tableName, "", '\u0259', 629));
				object columnMap = ConnectionContext.CollectStatementColumns ((parser as EvdeFen.Sql.SqlParser).GetStatement ());
				ColumnInfoCollection columns = (ColumnInfoCollection) (object) (columnMap as TypedHashtable<string, ColumnInfoCollection>).Get2 (MelmeTro.includes.infoModal_rst.GetPathPart<string> ((session as ResultSetWrapper).GetTableName (), 692, 643));
				object columnList = new TextBuilder ();
				int index = 0;

				// Only key columns go into the select list, each bracketed and separated by ", ".
				while (index < columns.Count ()) {
					if (columns.IsKeyAt (index)) {
						if (((TextBuilder) columnList).Length > 0)
							((TextBuilder) columnList).Append (", ");
						((TextBuilder) columnList).Append ("[").Append (columns.ColumnNameAt (index)).Append ("]");
					}
					index++;
				}
				object queryParts = new string [] { "SELECT ", ValueHelper2.ConvertToString<object> ((TextBuilder) columnList, '\u0299', 698), " FROM ", tableName, " " };
				string query = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings ((string[]) queryParts, 44, 49);
				// The rewritten key-column query replaces the current parser. The resolver is then
				// run over its select so its columns carry the table's metadata.
				ReplaceParser (EvdeFen.Sql.SqlParser.Parse (query));
				object keyColumnMap = new TypedHashtable<string, ColumnInfoCollection> ();
				(keyColumnMap as TypedHashtable<string, ColumnInfoCollection>).Put (MelmeTro.includes.infoModal_rst.GetPathPart<string> ((session as ResultSetWrapper).GetTableName (), 855, 864), columns);
				object resolver = new ColumnMetadataResolver (ConnectionContext, (FormulaLookup) null, (string) null, (string) null, (session as ResultSetWrapper).GetTableName (), (keyColumnMap as TypedHashtable<string, ColumnInfoCollection>));
				Parser.GetSelect ().Accept (resolver as ColumnMetadataResolver);
				object rows = (session as ResultSetWrapper).GetItems ();
				if ((rows as TypedList<MelmeTro.MIRORELItem>) != null) {
					// Each session row becomes a new writable item. It holds only the columns
					// named in the rewritten select, copied by column name.
					using (TypedEnumerator<MelmeTro.MIRORELItem> rowEnum = (rows as TypedList<MelmeTro.MIRORELItem>).GetTypedEnumerator ()) {
						while (rowEnum.MoveNext ()) {
							object row = rowEnum.Current;
							FeedElement node;
							node = new FeedElement ();

							MelmeTro.MIRORELItem item = new AttributeItem (node);
							((AttributeItem) item).SetWritable (true);
							object columnEnum = Parser.GetSelect ().GetColumns ().GetEnumerator ();
							try {
								while (((EvdeFen.Sql.SqlCollectionEnum<SqlColumn>) columnEnum).MoveNext ()) {
									EvdeFen.Sql.SqlExpression column = ((EvdeFen.Sql.SqlCollectionEnum<SqlColumn>) columnEnum).Current;
									string columnName = (column as EvdeFen.Sql.SqlColumn).GetColumnName ();
									((AttributeItem) item).SetAttr (columnName, ((MelmeTro.MIRORELItem) row).GetAttr (columnName));
								}
							} finally {
								if (columnEnum is IDisposable)
									((IDisposable) columnEnum).Dispose ();
							}
							(items as TypedList<MelmeTro.MIRORELItem>).Add (item as AttributeItem);
						}
					}
				}
			}
			// Any failure while building the paged result is logged, and the call then returns
			// null instead of throwing.
			try {
				return new PagedResultSet ((TypedList<MelmeTro.MIRORELItem>) items, ((SqlStatement) Parser.GetSelect ()), ConnectionContext, (BaseDataStatement) this);
			} catch (Exception ex) {
				ConnectionContext.LogMessage (MimeCodecException.GetExceptionText (ex), 0);
			}
			return null;
		}

		/// <summary>
		/// Moves the reader to its next result set and returns false when no more result sets
		/// remain.
		/// </summary>
		internal static bool ReadNextResult<T0> (T0 reader, int f, int j) where T0 : System.Data.Common.DbDataReader {
			return ((System.Data.Common.DbDataReader) reader).NextResult ();
		}

		}
	}
