/*
 * Runs a query's target at once and collects its output in a RowSet that the context feeds.
 * Prepare loads any cached definition and publishes the request through PrepareRequest, which
 * subscribes the RowSet. It then executes the definition, a script file found under the schema
 * location, or script text from the provider. GetRows only reads what Prepare collected.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	sealed class DirectQueryRequest : QueryRequestBase {
		private RowSet rowSet;

		public DirectQueryRequest(ServiceManager context, CacheDataConnection connection, StatementBase statement, DbProvider provider, SQLQuery query, QueryParameterCollection parameters, int behavior, object target, int pageNumber, ExecuteMode options, ExtraInfoMap headers, DataAccessBase dataAccess) : base(context, connection, statement, provider, query, parameters, behavior, target, pageNumber, options, headers, dataAccess) {
		}

		public override void Prepare() {
			this.LoadDefinition();
			SqlParser parser = (base.query == null) ? null : base.query.GetQuery();
			bool noHeaders = this.headers == null;
			if (noHeaders) {
				this.headers = new ExtraInfoMap();
			}
			// A new RowSet is made on each Prepare, so rows from an earlier run are not mixed in.
			this.rowSet = new RowSet();
			this.PrepareRequest(base.query, base.parameters, parser, base.behaviorFlags, this.headers, base.pageNumber, this.rowSet);
			bool hasDefinition = base.cachedDefinition != null;
			if (hasDefinition) {
				base.context.Execute(base.cachedDefinition);
			} else {
				string location = base.connection.ResolveFilePath(base.connection.GetSchemaLocation(), false);
				// Without a cached definition the target must be a string, or the cast fails.
				string fileName = Utilities.GetFileName(base.context.GetSession(), (string)base.target);
				string baseName = Utilities.GetFileBaseName(base.context.GetSession(), (string)base.target);
				string scriptPath = Utilities.CombinePath(location, fileName);
				bool exists = Utilities.FileExists(scriptPath);
				if (exists) {
					this.RunScriptFile(scriptPath);
				} else {
					// When no file is on disk, the provider is asked for the script text by file
					// name.
					string script = base.resolver.P(fileName);
					bool missing = Utilities.IsNullOrEmpty(script);
					if (missing) {
						// Builds the reported name: schema "dbo" with base name "Orders" gives
						// "Invalid object name 'dbo.Orders'.", and nothing is run.
						string msg = baseName;
						string schema = base.connection.GetSchemaSetting();
						bool hasSchema = schema != null && schema.Length > 0;
						if (hasSchema) {
							msg = schema + "." + msg;
						}
						base.connection.SetAttribute(MessageCatalog.Format("Invalid object name '{0}'.", new object[] {
							msg
						}), 2);
					} else {
						this.RunGenerated(script, fileName, location);
					}
				}
			}
		}

		public override ExpressionList<Binding> GetRows() {
			// Null rows, or no Prepare yet, give an empty list rather than null.
			ExpressionList<Binding> rows = this.rowSet == null ? null : this.rowSet.GetRows();
			bool empty = rows == null;
			ExpressionList<Binding> result;
			if (empty) {
				result = new ExpressionList<Binding>();
			} else {
				result = rows;
			}
			return result;
		}

		void RunScriptFile(string path) {
			ElementFactory session = base.context.GetSession();
			((Asn1Codec.OperationContext)session).Call(path);
		}

		void RunGenerated(string script, string fileName, string location) {
			ElementFactory session = base.context.GetSession();
			Asn1Codec.RequestContext requestContext = ((Asn1Codec.OperationContext)session).GetSource();
			// The script text is parsed in memory against location and fileName, then run on the
			// session's request context.
			Asn1Codec.ScriptDocument parser = new Asn1Codec.ScriptDocument(null);
			requestContext.GetResponse().H = true;
			requestContext.GetResponse().O = base.connection.GetLocation();
			parser.Parse(location, fileName, script, null, null);
			parser.ExecMIROREL(requestContext);
		}
	}
}
