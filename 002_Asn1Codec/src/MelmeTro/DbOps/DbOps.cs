/*
 * Implements database operations that each describe their inputs as an XML info string and run
 * against a MIRORELContext. Each Exec builds a fresh DbConnection2 from the provider, connection,
 * user and password inputs, configures it, and then runs the work. BeginTransaction and
 * EndTransaction bracket work through a shared transaction id. Call runs a stored procedure with
 * typed input and output parameters. Insert runs an insert and, when the provider allows it, looks
 * up the table's identity column and pushes the generated key. ListColumns pushes one output item
 * per column of a table.
 */
using System;
using System.Data;
using System.Collections;
using MelmeTro;
using MelmeTro.help.odata;
using MelmeTro.includes;
using Asn1Codec;

namespace MelmeTro.DbOps {
	public partial class BeginTransaction: DatabaseTypeMapper, MIRORELOperation {
		/// <summary>
		/// Returns the operation's descriptor: the common connection inputs plus a timeout whose
		/// declared default is 60 and the transaction id that EndTransaction must later receive.
		/// </summary>
		public string Info() {
return @"<mirorel:info desc='Start the transaction.'>" +
 
BuildConnectionInputsFull("db", "", true, true, true) +	
@"<input name=transactiontimeout desc='Timeout, in seconds, of this transaction. Zero (0) means no timeout. ' default='60'/>" +
@"<input name=transactionid desc='The Id of the transaction.'/></mirorel:info>"; 
		}


		/// <summary>
		/// Opens a transaction under the given id on a connection configured from the context
		/// inputs; the id is what EndTransaction uses to find it again.
		/// </summary>
		public void Exec(MIRORELContext context) {
			DbConnection2 cso = new DbConnection2(8);
			cso.SetConnectionInfo(GetProvider(context), GetConnectionInput(context), GetUser(context), GetPassword(context));
			// When the timeout input is empty, SetRetryLimit is never called and the connection
			// keeps its own setting. A non-numeric value is passed through ToInt with 60 as the
			// fallback argument.
			if (!StringUtil.IsNullOrEmpty(context.GetInput("transactiontimeout"))) {
				cso.SetRetryLimit(StringUtil.ToInt(context.GetInput("transactiontimeout"),60));
			}
			cso.BeginTransactionOn(context, GetTransactionId(context));
		}
	}

	/// <summary>
	/// Runs a stored procedure, either directly or as a dynamic procedure, binding named inputs,
	/// declared outputs and optional per-parameter type and size overrides.
	/// </summary>
	public class Call : DatabaseTypeMapper, MIRORELOperation {
		/// <summary>
		/// Descriptor for stored-procedure calls; the inparam:*, paramtype:* and paramsize:*
		/// wildcards let callers supply one entry per parameter name.
		/// </summary>
		public string Info() {
return @"<mirorel:info desc='Executes a stored procedure in the database.'>" +
BuildConnectionInputsFull("db", "", true, true, true) +
@"<input name=sp desc='The name of the stored procedure.' required=true/>" +
@"<input name=dynamic desc='The type of stored procedure. True if this is a dynamic stored procedure.' default='false'/>" +
@"<input name='commandtimeout' desc='CommandTimeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' />" +
@"<input name=inparam:* desc='Stored procedure input parameters with a value other than null.' />" +
@"<input name=outparams desc='Enter stored procedure output parameters, separated by commas.' />" +
@"<input name='paramtype:*' desc='The data type of a specified data column.' required='false' />" +
@"<input name='paramsize:*' desc='The data type of a specified data column.' required='false' />" +
@"<input name=nullparams desc='Enter stored procedure parameters with a null value, separated by commas.' />" +
@"<input name=pushreturn desc='Stored procedures can have output parameters and return values which are pushed at the end. You can choose not to see this output.' values='TRUE,FALSE' default='TRUE'/>" +
			BuildHasReturnValueInput(false) +
			RowRangeInput +
			BuildNamespaceInput("db", "DbOps", "") +
			BuildNamespaceInput(ProcedurePrefix, ProcedurePrefixUpper, "") +
			BuildWildcardOutputInput("db", ProcedureOutputText) +
			BuildOutputInput(ProcedurePrefix, IsResultItemName, ReturnValueText) +
			InfoClosingTag;
		}

		/// <summary>
		/// Binds every parameter on one DbConnection2 before execution, because parameters, paging
		/// and return handling must all be set before the single execute call at the end.
		/// </summary>
		public void Exec(MIRORELContext context) {
			if (context == null) {
				throw new LocalizedException("The MIRORELContext cannot be null."); 
			}
			DbConnection2 cso = new DbConnection2(8);
			cso.SetConnectionInfo(GetProvider(context), GetConnectionInput(context), GetUser(context), GetPassword(context));
			cso.SetResultCode(GetCommandTimeout(context));

			// The type map is built with 8 and the size map with -1, and both are keyed by
			// parameter name so inputs and outputs share the same overrides.
			Hashtable inParams = GetInParams(context);
			object paramTypes = GetParamTypeMap(8, context);
			object paramSizes = GetParamSizeMap(-1, context);

			// Load the input parameters.
			if (inParams != null) {
				object enumerator = ((ObjectHashtable)inParams).GetKeyList();
				while (((ArrayListEnumerator)enumerator).HasNext()) {
					string key = (string)((ArrayListEnumerator)enumerator).Next();
					string value = (string)((ObjectHashtable)inParams).Get(key);
					// An input equal to NullMarker is sent as a real null, so callers can pass
					// database NULL through string inputs.
					if (unauth_rst.StringsEqual<string, string>(NullMarker, value, 649, 756)) {
						value = null;
					}
					// Without an override the type comes from cso.GetDefaultSize() and the size
					// from cso.GetDefaultIndex(). A paramsize entry is parsed with
					// StringUtil.ParseInt.
					int type = cso.GetDefaultSize();
					if (paramTypes is ObjectHashtable && uiInputBox_rst.HasKey<Hashtable, object>((ObjectHashtable)paramTypes, key, 489, 470)) {
						type = (int)((Hashtable)paramTypes)[key];
					}
					int columnSize = cso.GetDefaultIndex();
					if (paramSizes != null && uiInputBox_rst.HasKey<Hashtable, object>((ObjectHashtable)paramSizes, key, 440, 391)) {
						columnSize = StringUtil.ParseInt((string)((ObjectHashtable)paramSizes).Get(key));
					}
					// Each value is converted to the chosen type before binding, so the string
					// input reaches the provider in typed form.
					cso.AddParameter(key, cso.ConvertValue(context, value, type), type, columnSize);
				}
			}

			// Parse and load any output parameters.
			string[] outParams = GetOutParams(context);
			// Output entries are looked up in the type and size maps by the part returned from
			// GetPathPart, but AddOutputParameter still receives the full entry string.
			for (int i = 0; i < outParams.Length; i++) {
				string param = outParams[i];
				int type = cso.GetDefaultCount();
				string name = infoModal_rst.GetPathPart<string>(param, 907, 956);
				if (paramTypes != null && uiInputBox_rst.HasKey<Hashtable, object>((ObjectHashtable)paramTypes, name, 853, 874)) {
					type = (int)((Hashtable)paramTypes)[name];
				}
				int columnSize = cso.GetDefaultIndex();
				if (paramSizes is ObjectHashtable && uiInputBox_rst.HasKey<Hashtable, object>((ObjectHashtable)paramSizes, name, 962, 1021)) {
					columnSize = StringUtil.ParseInt((string)((ObjectHashtable)paramSizes).Get(name));
				}
				cso.AddOutputParameter(param, type, columnSize);
			}

			// These settings come from the pushreturn, row-range and return-value inputs and must
			// be in place before the call below runs.
			cso.SetTrackingChanges(GetPushReturn(context));
			cso.SetRowLimit(GetFromRow(context));
			cso.SetRowOffset(GetMaxRows(context));
			cso.SetConnectionOpen(GetHasReturnValue(context));
			// Dynamic procedures go through ExecuteQueryCore with mode 5. Otherwise the procedure
			// name is passed to RunQuery.
			if (GetDynamic(context)) {
				cso.ExecuteQueryCore(context, GetProcedureName(context), 5);
			} else {
				cso.RunQuery(context, GetProcedureName(context));
			}
		}
	}


	public partial class EndTransaction: DatabaseTypeMapper, MIRORELOperation {

		/// <summary>
		/// Descriptor for ending a transaction; transactionaction accepts commit or rollback.
		/// </summary>
		public string Info() {

			return "<mirorel:info desc='Commit or rollback the transaction.'>" +
BuildConnectionInputsFull("db", "", true, true, true) +
"<input name=transactionid desc='The Id of the transaction.'/>" +
"<input name=transactionaction desc='The action of the transaction.' value='commit, rollback'/>" +
"</mirorel:info>";
		}

		/// <summary>
		/// Ends the transaction that BeginTransaction opened under the same id. An empty action
		/// commits.
		/// </summary>
		public void Exec(MIRORELContext context) {
			DbConnection2 cso = new DbConnection2(8);
			cso.SetConnectionInfo(GetProvider(context), GetConnectionInput(context), GetUser(context), GetPassword(context));
			cso.SetTransactionId(GetTransactionId(context));
			bool docommit = true;	// Default to commit.

			// The action is compared ordinal and case-insensitively, so "ROLLBACK" rolls back. Any
			// value other than commit or rollback throws instead of falling back to commit.
			if (!StringUtil.IsNullOrEmpty(GetTransactionAction(context))) {
				string type = GetTransactionAction(context);
				if (ByteConverter.EqualsOrdinalIgnoreCase(type, "commit")) {
					docommit = true;
				} else if (ByteConverter.EqualsOrdinalIgnoreCase(type, "rollback")) {
					docommit = false;
				} else {
					throw new LocalizedException("the value from the transaction action is invalid.");
				}
			}
			cso.CommitOrRollback(context, docommit);
		}
	}

	/// <summary>
	/// Runs an insert query and, when an identity column can be found, returns the new row's key as
	/// an output item named after that column.
	/// </summary>
	public class Insert: DatabaseTypeMapper, MIRORELOperation {

		/// <summary>
		/// Descriptor for inserts: the query, optional positional paramname#/paramvalue# pairs and
		/// a command timeout whose declared default is 60.
		/// </summary>
		public string Info() {

			return InsertRecordInfo +
BuildConnectionInputsFull("db", "", true, true, true) +
"<input name=query desc='The SQL query string.' required=true/>" +
"<input name=enforceparameterizedquery desc='Enforce the parameterized verification for the SQL statement.' source='enforce_paramaterized_query_global' />" +
"<input name='commandtimeout' desc='CommandTimeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' />" +
"<input name='paramname#' desc='Parameter names in the SQL statement.' required='false' />" +
"<input name='paramvalue#' desc='Parameter values in the SQL statement.' required='false' />" +
			BuildNamespaceInput("db","DbOps", "") +
			BuildWildcardOutputInput("db", QueryOutputText) +
			InfoClosingTag;
		}

		/// <summary>
		/// Exactly one path executes the insert. Without a key column it runs here through
		/// ExecuteCount; with one, GetNextValueOfNewRecord runs it together with the key lookup.
		/// </summary>
		public void Exec(MIRORELContext context) {

			DbConnection2 cso = new DbConnection2(8);
			cso.SetConnectionInfo(GetProvider(context), GetConnectionInput(context), GetUser(context), GetPassword(context));
			cso.SetResultCode(GetCommandTimeout(context));

			string next_value = null;
			string ColumnName = GetPrimaryColumnName(context, cso); // Get the primary column name

			if (StringUtil.IsNullOrEmpty(ColumnName)) {
				AddQueryParameters(cso, context);
				cso.ExecuteCount(context, GetQuery(context));
			} else {
				next_value = GetNextValueOfNewRecord(context, cso, ColumnName);
			}

			// An item is pushed only when both a column name and a value were found, so inserts
			// without an identity column produce no output item.
			if (!StringUtil.IsNullOrEmpty(ColumnName) && !StringUtil.IsNullOrEmpty(next_value))	{
				
				context.SetOutput(ColumnName, next_value);
				context.PushItem();
			}
		}

		/// Gets the name of the primary column
		string GetPrimaryColumnName(MIRORELContext context, DbConnection2 cso)
		{
			// The branches here are chosen by the value of cso.GetUser(). An empty value, a
			// missing query template or an unreadable result all mean no key column. A missing
			// TableName input throws instead.
			string provider = cso.GetUser();
			if (StringUtil.IsNullOrEmpty(provider)) {
				return null;
			}
			if (StringUtil.IsNullOrEmpty(context.GetInput("TableName"))) {
				throw new MIRORELException("INSERT", "Table name is required");
			}
			string query = IdColumnReturn(provider, context.GetInput("TableName"));
			if (StringUtil.IsNullOrEmpty(query)) {
				return null;
			}
			DataNode output_ = OpenReader(context, cso, query);
			if (output_ == null) {
				return null;
			}
			try {
				// For Npgsql the first column whose default begins with "nextval" is treated as
				// the key, which picks a sequence-backed column.
				if (unauth_rst.StringsEqual<string, string>("Npgsql", cso.GetUser(), 948, 969)) {
					while (output_.Read()) {
						if (output_.GetValue(0) != null && output_.GetValue(1) != null) {
							string name = ValueHelper2.ConvertToString<object>(output_.GetValue(0), 'ɨ', 587);
							string columnDefault = ValueHelper2.ConvertToString<object>(output_.GetValue(1), 'ȧ', 516);
							if (CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(columnDefault, "nextval", 445, 405)) {
								return name;
							}
						}
					}
				} else if (unauth_rst.StringsEqual<string, string>("System.Data.SQLite", cso.GetUser(), 1006, 915)) {
					while (output_.Read()) {
						if (output_.GetValue(1) != null && output_.GetValue(2) != null && output_.GetValue(5) != null) {
							string name = ValueHelper2.ConvertToString<object>(output_.GetValue(1), 'ʲ', 657);
							string columnType = ValueHelper2.ConvertToString<object>(output_.GetValue(2), 'ƫ', 392);
							string primaryKey = ValueHelper2.ConvertToString<object>(output_.GetValue(5), 'ϫ', 968);
							if (unauth_rst.StringsEqual<string, string>(primaryKey, "1", 273, 364) && StringUtil.EqualsIgnoreCase(columnType, "integer")) {
								return name;
							}
						}
					}
				} else {
					// For the other providers the first value of the first row is the key. For the
					// Oracle query, rows are ordered by position, so this is the first primary-key
					// column.
					if (output_.Read() && output_.GetValue(0) != null) {
						return ValueHelper2.ConvertToString<object>(output_.GetValue(0), 'ϑ', 1010);
					}
				}
			} catch (InvalidOperationException) {
			} finally {
				output_.Close();
				cso.Close();
			}
			return null;
		}

		/// The next value of the insert with the SQL builder.
		string GetNextValueOfNewRecord(MIRORELContext context, DbConnection2 cso, string src)
		{
			// Oracle uses a RETURNING INTO block. Every other provider formats an id query from
			// NextIdReturn with the quoted table name.
			string provider = cso.GetUser();
			if (StringUtil.IsNullOrEmpty(provider)) {
				return null;
			}
			if (unauth_rst.StringsEqual<string, string>("Oracle.DataAccess.Client", provider, 492, 401)) {
				return GetReturningId(context, cso, src);
			}
			string incrementQ = StringUtil.Format(NextIdReturn(context, src), new string[] { QuoteTableName(GetProvider(context), context.GetInput("TableName")) });
			AddQueryParameters(cso, context);
			DataNode output_;
			// For Npgsql the id query is the insert itself with RETURNING appended, so one reader
			// call both inserts and returns the key. The others run the insert through
			// ExecuteCount first and then read the identity in a second query.
			if (unauth_rst.StringsEqual<string, string>("Npgsql", provider, 959, 962)) {
				output_ = OpenReader(context, cso, incrementQ);
			} else {
				cso.ExecuteCount(context, GetQuery(context));
				output_ = OpenReader(context, cso, incrementQ);
			}
			if (output_ == null) {
				return null;
			}
			try {
				if (output_.Read() && output_.GetValue(0) != null) {
					// Only the first value of the first row is used; a null value or no row yields
					// null.
					return ValueHelper2.ConvertToString<object>(output_.GetValue(0), '\u0017', 52);
				}
			} catch (InvalidOperationException) {
			} finally {
				output_.Close();
				cso.Close();
			}
			return null;
		}

		/// <summary>
		/// Adds paramname#/paramvalue# pairs by position. Mismatched counts throw before anything
		/// is bound. A pair with a type code is converted and typed; pairs beyond the type array
		/// are bound as plain strings.
		/// </summary>
		void AddQueryParameters(DbConnection2 cso, MIRORELContext context) {
			string[] inParams = GetParamNames(context);
			string[] inParamVals = GetParamValues(context);
			if (inParams.Length != inParamVals.Length)
			{
				throw new LocalizedException("The number of param names and values do not match.");
			}
			int[] inParamType = GetParamTypeCodes(context, 8);

			for (int i = 0; i < inParamVals.Length; i++)
			{
				string name = null;
				if (i < inParams.Length) {
					name = inParams[i];
				}
				string value = inParamVals[i];
				if (i < inParamType.Length) {
					int type = inParamType[i];
					object converted = cso.ConvertValue(context, value, type);
					cso.AddParameter(name, converted, type);
				} else {
					cso.AddParameter(name, value);
				}
			}
		}

		/// <summary>
		/// Returns null for an empty query or for a result that is not a DataNode. Change tracking
		/// is turned off before QueryAll.
		/// </summary>
		static DataNode OpenReader(MIRORELContext context, DbConnection2 cso, string query) {
			object result_;
			if (!StringUtil.IsNullOrEmpty(query)) {
				cso.SetTrackingChanges(false);
				result_ = cso.QueryAll(context, query);
			} else {
				result_ = null;
			}
			return result_ as DataNode;
		}

		/// Returns the sql string.
		string NextIdReturn(MIRORELContext context, string columnName)
		{
			string provider = GetProvider(context);

			if (unauth_rst.StringsEqual<string, string>("System.Data.CData.MySQL", provider, 435, 462)) {
				return "SELECT LAST_INSERT_ID() AS `LAST_ID` FROM {0}";
			}
			if (unauth_rst.StringsEqual<string, string>("Npgsql", provider, 242, 143)) {
				return GetQuery(context) + " RETURNING \"" + columnName + "\"";
			}
			if (unauth_rst.StringsEqual<string, string>("System.Data.SqlClient", provider, 888, 773)) {
				return "SELECT TOP 1 SCOPE_IDENTITY() AS Counter from {0}";
			}
			if (unauth_rst.StringsEqual<string, string>("System.Data.SQLite", provider, 398, 499)) {
				return "SELECT last_insert_rowid()";
			}
			if (unauth_rst.StringsEqual<string, string>("IBM.Data.DB2", provider, 924, 993)) {
				return "SELECT IDENTITY_VAL_LOCAL() FROM SYSIBM.SYSDUMMY1";
			}
			return null;
		}

		/// Returns the table name as a delimited identifier for the provider.
		private static string QuoteTableName(string provider, string tableName)
		{
			// Wraps the name in the provider's identifier quotes and doubles any embedded closing
			// quote, so a]b becomes [a]]b] for SqlClient and a`b becomes `a``b` for MySQL. Other
			// providers get the name unchanged.
			if (tableName == null) {
				return null;
			}
			if (unauth_rst.StringsEqual<string, string>("System.Data.CData.MySQL", provider, 435, 462)) {
				return "`" + tableName.Replace("`", "``") + "`";
			}
			if (unauth_rst.StringsEqual<string, string>("System.Data.SqlClient", provider, 888, 773)) {
				return "[" + tableName.Replace("]", "]]") + "]";
			}
			if (unauth_rst.StringsEqual<string, string>("IBM.Data.DB2", provider, 924, 993)) {
				return "\"" + tableName.Replace("\"", "\"\"") + "\"";
			}
			return tableName;
		}

		/// Returns the sql string for the primary column name.
		static string IdColumnReturn(string provider, string tableName)
		{
			string query = null;
			// Single quotes are doubled before the name goes into the '{0}' literal, so O'Brien
			// becomes O''Brien. For MySQL, backslashes are doubled as well.
			string name = tableName == null ? null : tableName.Replace("'", "''");
			if (unauth_rst.StringsEqual<string, string>("System.Data.CData.MySQL", provider, 124, 1)) {
				query = "SELECT `COLUMN_NAME` AS `Identity_Column` FROM `INFORMATION_SCHEMA`.`KEY_COLUMN_USAGE` WHERE CONSTRAINT_NAME='PRIMARY' and TABLE_NAME='{0}'";
				if (name != null) {
					name = name.Replace("\\", "\\\\");
				}
			} else if (unauth_rst.StringsEqual<string, string>("Oracle.DataAccess.Client", provider, 871, 794)) {
				query = "SELECT cols.column_name, cols.position\nFROM all_constraints cons, all_cons_columns cols\nWHERE cols.table_name = '{0}'\nAND cons.constraint_type = 'P'\nAND cons.constraint_name = cols.constraint_name\nAND cons.owner = cols.owner\nORDER BY cols.table_name, cols.position";
			} else if (unauth_rst.StringsEqual<string, string>("Npgsql", provider, 500, 393)) {
				query = "SELECT column_name, column_default FROM information_schema.columns WHERE table_name = '{0}'";
			} else if (unauth_rst.StringsEqual<string, string>("System.Data.SqlClient", provider, 46, 83)) {
				query = "SELECT column_name AS Identity_Column FROM information_schema.columns WHERE columnproperty(object_id(table_schema + '.' + table_name), column_name,'IsIdentity') = 1 AND table_name = '{0}'";
			} else if (unauth_rst.StringsEqual<string, string>("System.Data.SQLite", provider, 330, 311)) {
				query = "pragma table_info('{0}')";
			} else if (unauth_rst.StringsEqual<string, string>("IBM.Data.DB2", provider, 747, 662)) {
				query = "SELECT COLNAME, IDENTITY FROM SYSCAT.COLUMNS WHERE TABNAME = '{0}' AND IDENTITY = 'Y' ORDER BY COLNO";
			}
			// An unlisted provider leaves query null; GetPrimaryColumnName treats a null or empty
			// result as no key column.
			return StringUtil.Format(query, new string[] { name });
		}

		/// <summary>
		/// For Oracle, wraps the insert in an anonymous block. For example, "INSERT INTO t(a)
		/// VALUES(:a)" with column ID becomes "BEGIN INSERT INTO t(a) VALUES(:a) RETURNING ID INTO
		/// :last_id; END;".
		/// </summary>
		public string GetReturningId(MIRORELContext context, DbConnection2 cso, string columnName) {
			string query = "BEGIN " + context.GetInput("query") + " RETURNING " + columnName + " INTO :last_id; END;";
			string[] inParams = GetParamNames(context);
			string[] inParamVals = GetParamValues(context);
			string[] inParamType = GetIndexedAttributes(context, "paramtype");
			if (inParams.Length != inParamVals.Length)
			{
				throw new MIRORELException("INSERT", "The number of param names and values do not match.");
			}

			for (int i = 0; i < inParams.Length; i++)
			{
				string value = inParamVals[i];
				// As in Call, a value equal to NullMarker is bound as null. Each parameter's type
				// comes from the paramtype entry at the same index.
				if (unauth_rst.StringsEqual<string, string>(NullMarker, value, 492, 401)) {
					value = null;
				}
				int type = GetParamTypeCode(8, inParamType[i]);
				cso.AddParameter(inParams[i], cso.ConvertValue(context, value, type), type);
			}

			// The last_id output parameter receives the RETURNING value. The result is read back
			// by the name last_id at position 0.
			cso.AddOutputParameter("last_id", 2);
			cso.SetTrackingChanges(true);
			cso.SetConnectionOpen(false);

			object result_ = null;
			try {
				result_ = cso.ExecuteQueryCore(context, query, 5);

				if (result_ is DataNode && ((DataNode)result_).GetNameCount() > 0) {
					if (!StringUtil.IsNullOrEmpty(((DataNode)result_).GetNameAt(0)) && unauth_rst.StringsEqual<string, string>(((DataNode)result_).GetNameAt(0), "last_id", 403, 494)) {
						return ValueHelper2.ConvertToString<object>(((DataNode)result_).GetValueAt(0), 'ƙ', 442);
					}
				}
			} catch (Exception e) {
				// Any failure is rethrown as a MIRORELException tagged INSERT. The finally block
				// closes the result node in either case.
				throw new MIRORELException("INSERT", StringUtil.ExceptionToString(e));
			} finally {
				if (result_ as DataNode != null) {
					(result_ as DataNode).Close();
				}
			}
			return null;
		}
	}


	public partial class ListColumns: DatabaseTypeMapper, MIRORELOperation {

		/// <summary>
		/// Descriptor for listing a table's columns: connection inputs, the table input, and
		/// column-name and data-type outputs.
		/// </summary>
		public string Info() {

			return ListColumnsInfo +
						BuildConnectionInputsFull("db", "", true, true, true) +
						TableInput +
						BuildNamespaceInput("db","DbOps", "") +
						BuildOutputInput("db", ColumnNameName, ColumnNameText) +
						BuildOutputInput("db", DataTypeName, DataTypeText) +
						InfoClosingTag;
		}

		/// <summary>
		/// Opens its own connection through ConnectionManager rather than DbConnection2 and reads
		/// column metadata with SchemaReader.
		/// </summary>
		public void Exec(MIRORELContext context) {
			System.Data.IDbConnection cn = null;
			try {
				ConnectionManager sb = new ConnectionManager();
				sb.SetQueryText(GetProvider(context));
				sb.SetDescription(context.GetInput("conn"));
				sb.SetTitle(context.GetInput("user"));
				sb.SetSchemaName(context.GetInput("password"));
				sb.OnOpened();
				cn = sb.GetInnerConnection();

				string src = context.GetInput(TableName);
				SchemaReader _schema = new SchemaReader();
				foreach (SchemaReader.ColumnInfo2 _setter in _schema.GetColumnsListFromDB(cn, src, context.GetInput("provider"))) {
					// The db attributes are cleared before each column so values from the previous
					// item do not carry over.
					context.GetOutputItem().ClearAttrs("db");
					context.SetOutput(ColumnNameName, _setter.Name);
					context.SetOutput(DataTypeName, _setter.DsType);
					context.SetOutput("columnsize", _setter.Length);
					context.SetOutput("iskey", _setter.PrimaryKey);
					context.SetOutput(NullableName, _setter.Nullable);
					context.SetOutput("readonly", _setter.ReadOnly);
					context.SetOutput("autoincrement", _setter.AutoIncrement);
					context.PushItem(_setter.Name, "Column " + _setter.Name + " is of type " + _setter.DsType + ".");
				}
			} catch (Exception e) {
				// Any error is wrapped in a MIRORELException tagged db:ListColumns. The finally
				// block closes the connection if it was opened and is not already closed.
				throw new MIRORELException("db:ListColumns", "Error listing columns [" + OperationDispatcher.GetExceptionMessage(e, 'ɋ', 612) + "].");
			} finally {

				if (cn !=null && cn.State != ConnectionState.Closed) {
					cn.Close();
				}
			}
		}
	}
}
