/*
 * Holds the state shared by query requests and the setup that both request kinds run before
 * executing. Subclasses call LoadDefinition, which may supply a cached operation for the target.
 * They then call PrepareRequest, which publishes the request into the session, subscribes any
 * RowSet, sets an HTTP method header and applies the headers as options. The explicit
 * Asn1Codec.IItemSource members adapt Prepare and GetRows to that interface, and ToRows converts
 * its items back.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	abstract class QueryRequestBase : IRowBatch, Asn1Codec.IItemSource {
		protected internal ServiceManager context;

		protected internal DbProvider resolver;

		protected internal StatementBase sqlStatement;

		protected internal CacheDataConnection connection;

		protected internal DataAccessBase dataAccessLayer;

		protected internal object target;

		protected internal int behaviorFlags;

		protected internal SQLQuery query;

		protected internal ExtraInfoMap headers;

		protected internal QueryParameterCollection parameters;

		/// <summary>
		/// Set by LoadDefinition; null unless the target has an entry in
		/// MySqlDbOptions.typeAliasMap.
		/// </summary>
		internal MelmeTro.MIRORELOperation cachedDefinition;

		protected internal int pageNumber;

		protected internal ExecuteMode options;

		public abstract void Prepare();

		public abstract ExpressionList<Binding> GetRows();

		// The item source that Asn1Codec.RetryingOperation retries: Execute prepares, ReadItems
		// reads the rows (each an Asn1Codec.AttributeItem, a MIRORELItem).
		void Asn1Codec.IItemSource.Execute() {
			Prepare();
		}

		Asn1Codec.TypedList<MelmeTro.MIRORELItem> Asn1Codec.IItemSource.ReadItems() {
			ExpressionList<Binding> rows = GetRows();
			if (rows == null) {
				return null;
			}
			Asn1Codec.TypedList<MelmeTro.MIRORELItem> items = new Asn1Codec.TypedList<MelmeTro.MIRORELItem>();
			// Each row is cast to MIRORELItem; a row of another type throws InvalidCastException.
			for (int i = 0; i < rows.GetCount(); i++) {
				items.Add((MelmeTro.MIRORELItem)rows.GetAt(i));
			}
			return items;
		}

		/// <summary>
		/// The rows a RetryingOperation read (ReadItems) as this runtime's items; null stays null.
		/// </summary>
		internal static ExpressionList<Binding> ToRows(Asn1Codec.TypedList<MelmeTro.MIRORELItem> items) {
			if (items == null) {
				return null;
			}
			ExpressionList<Binding> rows = new ExpressionList<Binding>();
			for (int i = 0; i < items.GetCount(); i++) {
				rows.Add((Binding)items.Get(i));
			}
			return rows;
		}

		/// <summary>
		/// Stores every argument as given, without checks; headers may be null, and the subclasses'
		/// Prepare replaces a null with a new map.
		/// </summary>
		public QueryRequestBase(ServiceManager context, CacheDataConnection connection, StatementBase statement, DbProvider provider, SQLQuery query, QueryParameterCollection parameters, int behavior, object target, int pageNumber, ExecuteMode options, ExtraInfoMap headers, DataAccessBase dataAccess) {
         this.context = context;
         this.connection = connection;
         this.sqlStatement = statement;
         this.resolver = provider;
         this.query = query;
         this.parameters = parameters;
         this.behaviorFlags = behavior;
         this.target = target;
			this.pageNumber = pageNumber;
			this.options = options;
			this.headers = headers;this.dataAccessLayer = dataAccess;
		}
		public CacheDataConnection GetConnection() {
			CacheDataConnection result = this.connection;
			return result;
		}

		protected internal void LoadDefinition() {
			// Cleared first so that a definition from an earlier call never survives a lookup
			// miss.
			this.cachedDefinition = null;
			bool found = MySqlDbOptions.typeAliasMap != null && MySqlDbOptions.typeAliasMap.ContainsKey(this.target);
			if (found) {
				// The target is the lookup key and must be a string here; each call creates a new
				// instance from the mapped entry.
				this.cachedDefinition = (MelmeTro.MIRORELOperation)LockHelper.CreateInstance(MySqlDbOptions.typeAliasMap.Get((string)this.target));
			}
		}

		protected internal void PrepareRequest(SQLQuery query, QueryParameterCollection parameters, SqlParser parser, int behavior, ExtraInfoMap headers, int method, RowSet rowSet) {
			// An absent query publishes an empty query id.
			this.SetSessionVariables(this.connection, parser, parameters, behavior, query == null ? "" : query.GetQueryId());
			bool hasRowSet = rowSet != null;
			if (hasRowSet) {
				this.context.Subscribe((EventSender)rowSet);
			}
			// Both subclasses pass their page number as the method code: 0 GET, 1 POST, 2 MERGE, 3
			// DELETE, 4 GETDELETED; any other value leaves the header unset.
			switch (method) {
			case 0:
				headers.a("@x-http-method", "GET");
				break;
			case 1:
				headers.a("@x-http-method", "POST");
				break;
			case 2:
				headers.a("@x-http-method", "MERGE");
				break;
			case 3:
				headers.a("@x-http-method", "DELETE");
				break;
			case 4:
				headers.a("@x-http-method", "GETDELETED");
				break;
			}
			// Runs after the method header is added, so the applied options include it.
			this.context.ApplyOptions(headers);
		}

      /// <summary>
      /// Publishes the parts of the request as session variables, and registers the connection
      /// properties and the statement parts as string sources.
      /// </summary>
      void SetSessionVariables(CacheDataConnection connection, SqlParser parser, QueryParameterCollection parameters, int behavior, string queryId) {
         ((ScriptOperation)this.context.GetSession()).GetContext().response.axr = true;
         ((ScriptOperation)this.context.GetSession()).GetContext().response.axs = true;
         this.context.GetSession().SetVariable("query", (object)parser);
         this.context.GetSession().SetVariable("parameters", (object)parameters);
         this.context.GetSession().SetVariable("behavior", (object)behavior);
         this.context.GetSession().SetVariable("connection", (object)connection);
         this.context.GetSession().SetVariable("queryid", (object)queryId);
         this.context.GetSession().SetVariable("dataaccess", (object)this.dataAccessLayer);
         this.context.GetSession().SetVariable("logger", (object)connection.GetLogger());
         this.context.RegisterItems(new IStringSource[] {
            (IStringSource)(new ConnectionPropertyProxy(connection)),
            (IStringSource)(new StatementPartResolver(parser, parameters, behavior))
         });
         bool hasStatement = this.sqlStatement != null;
         if (hasStatement) {
            this.context.GetSession().SetVariable("statement", (object)this.sqlStatement);
         }
      }
   }
}
