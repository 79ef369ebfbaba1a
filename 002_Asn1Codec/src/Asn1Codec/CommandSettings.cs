/*
 * Serves OData-style queries against a log database for operations derived from CommandSettings.
 * EnsureInitialized picks a connection: the user database when available, otherwise an SQLite file
 * named by the subclass's OperationState. It then runs the subclass's CreateSchema once per shared
 * state, under that state's lock. ExecuteODataSelect resolves the query options, optionally counts
 * rows with GetCount, reads rows with SelectItems and emits them through WriteItems, closing the
 * connection on every path. Subclasses supply the shared state through ResolveState and the tables
 * through CreateSchema, and BuildIndexSql helps them write index statements.
 */
namespace Asn1Codec {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;
	public abstract partial class CommandSettings {
		/// <summary>
		/// Per-subclass state shared by every instance that returns it from ResolveState. It holds
		/// the fallback database file, whether the user database is still worth trying (IsReady),
		/// whether the schema has been created, and the lock that guards that creation.
		/// </summary>
		public class OperationState {
			public string DatabaseFile;
			public bool IsReady = true;
			public bool IsCreated = false;
			public object SyncLock = new object();
			public OperationState(string databaseFile) {
				this.DatabaseFile = databaseFile;
			}
		}
		public const string CommandTimeoutKey = "commandtimeout";
		/// <summary>
		/// Declares the select, filter, top, skip and orderby inputs that ExecuteODataSelect reads
		/// from the context.
		/// </summary>
		protected internal const string ParameterDefinitions = "<input name='select' desc='Selected column'/><input name='filter' desc='Filter'/><input name='top' desc='top'/><input name='skip' desc='skip'/><input name='orderby' desc='orderby'/>";
		protected internal DbConnection2 Connection = null;
		/// <summary>
		/// Applied as the connection timeout in EnsureInitialized; it is static, so a change
		/// affects every subclass.
		/// </summary>
		public static int DefaultTimeout = 60;
		protected internal abstract CommandSettings.OperationState ResolveState(MelmeTro.MIRORELContext context);
		protected internal abstract void CreateSchema();
		protected internal virtual void EnsureInitialized(MelmeTro.MIRORELContext context) {
			object obj = this.ResolveState(context);
			// Once GetUserDatabase returns null, IsReady is cleared on the shared state, so later
			// calls go straight to the SQLite file instead of asking again.
			if (((CommandSettings.OperationState)obj).IsReady && (this.Connection = DatabaseConnector.GetUserDatabase()) == null) {
				((CommandSettings.OperationState)obj).IsReady = false;
			}
			if (this.Connection == null) {
				this.Connection = DatabaseConnector.CreateSqliteDatabase(context, ((CommandSettings.OperationState)obj).DatabaseFile);
			}
			// A row limit of -1 and the default timeout are set on every call, whichever
			// connection was chosen.
			this.Connection.SetRowLimit((long)-1);
			this.Connection.SetTimeout(CommandSettings.DefaultTimeout);
			object obj2 = ((CommandSettings.OperationState)obj).SyncLock;
			object @object;
			// CreateSchema runs under the state's SyncLock, so concurrent first calls create the
			// schema only once. IsCreated is set only after CreateSchema returns, so a throwing
			// CreateSchema leaves it false and the next call tries again.
			ItemForwarder.EnterLock<object>(@object = obj2, 'Ύ', 998);
			try {
				if (!(obj as CommandSettings.OperationState).IsCreated) {
					this.CreateSchema();
					(obj as CommandSettings.OperationState).IsCreated = true;
				}
			} finally {
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(@object, 177, 185);
			}
		}
		/// <summary>
		/// Builds the statement with ODataParser, then runs it through ExecuteCount with the
		/// parser's parameter names, values and type map. Any failure is rethrown as a
		/// MIRORELException tagged GetCount.
		/// </summary>
		protected internal int GetCount(string url, string table, string select, string filter, string top, string skip, string orderBy, TypedStack<string> keys, TypedHashtable<string, string> columnTypes) {
			object obj = null;
			int result;
			try {
				obj = EvdeFen.OData.ODataParser.ParseSelect(url, table, select, filter, top, skip, orderBy, keys, columnTypes);
				object sql = DatabaseConnector.BuildSql(((EvdeFen.OData.ODataParser)obj).Statement);
				result = DatabaseConnector.ExecuteCount(this.Connection, sql as string, ((EvdeFen.OData.ODataParser)obj).ParameterNames, ((EvdeFen.OData.ODataParser)obj).ParameterValues, ((EvdeFen.OData.ODataParser)obj).ParameterTypeMap);
			} catch (Exception e2) {
				object exception = e2;
				throw new MelmeTro.MIRORELException("GetCount", MimeCodecException.GetExceptionText(exception as Exception));
			}
			return result;
		}
		protected internal TypedStack<MelmeTro.MIRORELItem> SelectItems(MelmeTro.MIRORELContext context, string url, string table, string select, string filter, string top, string skip, string orderBy, TypedStack<string> keys, TypedHashtable<string, string> columnTypes) {
			object obj = null;
			object items;
			TypedStack<MelmeTro.MIRORELItem> result;
			try {
				obj = EvdeFen.OData.ODataParser.ParseSelect(url, table, select, filter, top, skip, orderBy, keys, columnTypes);
				object sql = DatabaseConnector.BuildSql(((EvdeFen.OData.ODataParser)obj).Statement);
				// Parameters are bound on the shared connection before QueryRows, so they must
				// come from the same parser that produced the SQL.
				DatabaseConnector.BindParameters(this.Connection, ((EvdeFen.OData.ODataParser)obj).ParameterNames, ((EvdeFen.OData.ODataParser)obj).ParameterValues, ((EvdeFen.OData.ODataParser)obj).ParameterTypeMap);
				items = DatabaseConnector.ReadItems(context, this.Connection.QueryRows((string)sql));
			} catch (Exception e2) {
				System.Runtime.InteropServices._Exception exception = e2;
				throw new MelmeTro.MIRORELException("Select", MimeCodecException.GetExceptionText((object)exception as Exception));
			}
			result = (items as TypedStack<MelmeTro.MIRORELItem>);
			return result;
		}
		protected internal void ExecuteODataSelect(MelmeTro.MIRORELContext context, string entitySet, string table, TypedStack<string> defaultKeys, TypedHashtable<string, string> columnTypes) {
			object obj;
			try {
				this.EnsureInitialized(context);
				obj = context.GetMetaItem();
				// Each query option is resolved by StringUtil.rj from the operation input of that
				// name and the meta item's matching odata: attribute.
				IComparable comparable = StringUtil.rj(context.GetInput("select"), ((MelmeTro.MIRORELItem)obj).GetAttr("odata:select"));
				object obj2 = StringUtil.rj(context.GetInput("filter"), ((MelmeTro.MIRORELItem)obj).GetAttr("odata:filter"));
				IComparable comparable2 = StringUtil.rj(context.GetInput("top"), ((MelmeTro.MIRORELItem)obj).GetAttr("odata:top"));
				IComparable comparable3 = StringUtil.rj(context.GetInput("skip"), ((MelmeTro.MIRORELItem)obj).GetAttr("odata:skip"));
				object obj3 = StringUtil.rj(context.GetInput("orderby"), ((MelmeTro.MIRORELItem)obj).GetAttr("odata:orderby"));
				// When StringUtil.aR accepts the resolved order, results are ordered by timestamp
				// descending instead.
				if (StringUtil.aR((string)obj3)) {
					obj3 = "timestamp desc";
				}
				string navigation = StringUtil.rj(((MelmeTro.MIRORELItem)obj).GetAttr("odata:navigation"), entitySet);
				object keys = DatabaseConnector.GetKeys((MelmeTro.MIRORELItem)obj);
				// Keys from the meta item take precedence; an empty list falls back to
				// defaultKeys.
				if ((keys as TypedStack<string>).GetCount() <= 0) {
					keys = defaultKeys;
				}
				// -1 marks that no count was computed; WriteItems and the branch below both test
				// against it.
				int num = -1;
				if (DatabaseConnector.IsCountRequested(context)) {
					// The count query receives only the filter, so it counts every filtered row
					// regardless of select, top, skip and orderby.
					num = this.GetCount(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(table, "/$count", 448, 'ǹ'), table, null, obj2 as string, null, null, null, null, columnTypes);
					// In count-only mode a single item carrying the count is pushed and the method
					// returns; the outer finally still closes the connection.
					if (DatabaseConnector.IsCountOnly(context)) {
						context.SetOutput("count", ColumnVisitor.ConcatToString<object, object>("", num, 693, 761));
						context.PushItem();
						return;
					}
				}
				try {
					// Rows are read only when StringUtil.rW of the top value and 1 is positive.
					// Otherwise only the count, if one was computed, is pushed as a single item.
					if (StringUtil.rW((string)comparable2, 1) > 0) {
						object items = this.SelectItems(context, StringUtil.gh(navigation, entitySet, table), table, comparable as string, obj2 as string, comparable2 as string, comparable3 as string, (string)obj3, keys as TypedStack<string>, columnTypes);
						this.WriteItems(context, (TypedStack<MelmeTro.MIRORELItem>)items, num);
					} else {
						if (num > -1) {
							context.SetOutput("count", ColumnVisitor.ConcatToString<object, object>("", num, 957, 1009));
							context.PushItem();
						}
					}
				} catch (Exception e2) {
					object exception = e2;
					throw new MelmeTro.MIRORELException("ODataSelect", MimeCodecException.GetExceptionText(exception as Exception));
				}
			} finally {
				// Runs on every exit, including early returns and failures. Connection may be null
				// if EnsureInitialized threw before assigning it.
				if (this.Connection != null) {
					this.Connection.Close();
				}
			}
		}
		/// <summary>
		/// Copies each item's attributes to the context's outputs and pushes one output item per
		/// row. The count is attached to every row but only when it is positive, so both -1 (not
		/// requested) and 0 are left out here. The no-rows path in ExecuteODataSelect, by contrast,
		/// emits a zero count.
		/// </summary>
		protected internal void WriteItems(MelmeTro.MIRORELContext context, TypedStack<MelmeTro.MIRORELItem> items, int count) {
			object obj = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(items, '£', 164);
			using (obj as IDisposable) {
				while ((obj as IEnumerator).MoveNext()) {
					MelmeTro.MIRORELItem miroRelItem = (MelmeTro.MIRORELItem)((IEnumerator)obj).Current;
					Array array = miroRelItem.ListAttrs();
					Array array2 = array as string[];
					for (int i = 0; i < (array2 as string[]).Length; i++) {
						IComparable comparable = (array2 as string[])[i];
						IComparable comparable2 = miroRelItem.GetAttr((string)comparable);
						context.SetOutput((string)comparable, (string)comparable2);
					}
					if (count > 0) {
						context.SetOutput("count", StringUtil.RG(count));
					}
					context.PushItem();
				}
			}
		}
		/// <summary>
		/// Returns CREATE INDEX name ON table(column), with all three identifiers quoted by the
		/// provider's rebuild options. The index name is built by MessageFormatter.y from the
		/// table, "_" and the column.
		/// </summary>
		protected internal static string BuildIndexSql(ConnectionProvider provider, string table, string column) {
			return MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
			{
				"CREATE INDEX ",
				provider.GetRebuildOptions().QuoteIdentifier(MessageFormatter.y(table, "_", column, 'Ȯ', 514)),
				" ON ",
				provider.GetRebuildOptions().QuoteIdentifier(table),
				"(",
				provider.GetRebuildOptions().QuoteIdentifier(column),
				")"
			}, 657, 652);
		}
	}
}
