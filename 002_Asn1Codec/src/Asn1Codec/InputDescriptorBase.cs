/*
 * Builds the markup fragments that describe database operations' inputs and outputs, and reads
 * those inputs back from a context as typed values. The constants and Build* helpers produce info,
 * input and output tags, and the BuildConnectionInputs overloads each forward to the next with one
 * more flag fixed to true. At run time the Get* accessors read named inputs, fall back to a
 * default when a value is missing or empty, and turn wildcard attributes such as rec:* into
 * lowercase-keyed maps and indexed ones such as paramname# into ordered arrays. Every
 * type-name-to-code conversion goes through the abstract GetParamTypeCode.
 */
using System;
using System.Data;
using System.Data.OleDb;
using MelmeTro;
using System.Windows.Forms;
using System.Data.Common;
using Microsoft.Win32;

namespace Asn1Codec
{
	/// <summary>
	/// Base for the per-database descriptors of this data API: holds the mirorel:info and input/output
	/// markup fragments and reads typed inputs from an MIRORELContext. Subclasses supply only
	/// GetParamTypeCode, which maps a type name to a provider type code for a given dbType.
	/// </summary>
	public abstract class InputDescriptorBase
	{
		/// <summary>
		/// Called by GetReturnValueType, BuildTypeMap and GetParamTypeCodes, so any change to the
		/// codes a subclass returns affects all typed parameter maps and arrays built here.
		/// </summary>
		protected internal abstract int GetParamTypeCode(int dbType, string typeName);
		/// <summary>
		/// The *Info constants open a mirorel:info element without closing it, so a caller appends
		/// the operation's input and output tags and then InfoClosingTag.
		/// </summary>
		public const string ExecuteQueryInfo = "<mirorel:info desc='Executes a query against the database.'>";
		public const string ExecuteProcedureInfo = "<mirorel:info desc='Executes a stored procedure in the database.'>";
		public const string DeleteRecordInfo = "<mirorel:info desc='Deletes the specified record from a table or view.'>";
		public const string InsertRecordInfo = "<mirorel:info desc='Inserts a record into a table or view.'>";
		public const string InsertFromFeedInfo = "<mirorel:info desc='Inserts data from another MelmeTro feed into a table or view.'>";
		public const string ListColumnsInfo = "<mirorel:info desc='Lists the columns of a table or view.'>";
		public const string ListProceduresInfo = "<mirorel:info desc='Lists the stored procedures in the database.'>";
		public const string ListTablesInfo = "<mirorel:info desc='Lists the tables in the database.'>";
		public const string ListViewsInfo = "<mirorel:info desc='Lists the views in the database.'>";
		public const string ListQueriesInfo = "<mirorel:info desc='Lists all stored queries in the database.'>";
		public const string SelectRecordInfo = "<mirorel:info desc='Selects a record from a table or view.'>";
		public const string UpdateRecordInfo = "<mirorel:info desc='Updates the specified record in a table or view.'>";
		public const string ExecuteStoredQueryInfo = "<mirorel:info desc='Executes a stored query in the database.'>";
		public const string InfoClosingTag = "</mirorel:info>";
		/// <summary>
		/// The input constants are fixed markup fragments. Only the Access, Sqlce and VistaDb
		/// database inputs mark the path as required; the Sqlite one leaves it optional.
		/// </summary>
		public const string AccessDatabaseInput = "<input name=database source='access_db_file' desc='The path to the Access database file.' required='TRUE'/>";
		public const string SqliteDatabaseInput = "<input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.'/>";
		public const string SqlceDatabaseInput = "<input name=database source='sqlce_datafile' desc='The path to the Sqlce database file.' required='TRUE'/>";
		public const string VistaDbDatabaseInput = "<input name=database source='vistadb_datafile' desc='The path to the vistadb database file.' required='TRUE'/>";
		public const string QueryInputs = "<input name=query desc='The SQL query string.' required=true/><input name=enforceparameterizedquery desc='Enforce the parameterized verification for the SQL statement.' source='enforce_paramaterized_query_global' />";
		public const string FeedInput = "<input name=feed desc='The URL to the source feed.' required=true/> ";
		public const string ProcedureNameInput = "<input name=sp desc='The name of the stored procedure.' required=true/>";
		public const string DynamicProcedureInput = "<input name=dynamic desc='The type of stored procedure. True if this is a dynamic stored procedure.' default='false'/>";
		public const string InParamInput = "<input name=inparam:* desc='Stored procedure input parameters with a value other than null.' />";
		public const string ParamNameTemplateInput = "<input name='paramname#' desc='Stored procedure parameter names in the SQL statement.' required='false' />";
		public const string ParamValueTemplateInput = "<input name='paramvalue#' desc='Stored procedure parameter values in the SQL statement.' required='false' />";
		public const string QueryNameInput = "<input name=queryname desc='The name of the stored query.' required=true/>";
		public const string StoredQueryInParamInput = "<input name=inparam:* desc='Stored query input parameters with a value other than null.' />";
		public const string NullQueryParamsInput = "<input name=nullparams desc='Enter stored query parameters with a null value, separated by commas.' />";
		public const string OutParamsInput = "<input name=outparams desc='Enter stored procedure output parameters, separated by commas.' />";
		public const string NullProcedureParamsInput = "<input name=nullparams desc='Enter stored procedure parameters with a null value, separated by commas.' />";
		public const string PushReturnInput = "<input name=pushreturn desc='Stored procedures can have output parameters and return values which are pushed at the end. You can choose not to see this output.' values='TRUE,FALSE' default='TRUE'/>";
		public const string TransactionTimeoutInput = "<input name=transactiontimeout desc='Timeout, in seconds, of this transaction. Zero (0) means no timeout. ' default='60'/>";
		public const string TransactionIdInput = "<input name=transactionid desc='The Id of the transaction.'/>";
		public const string TransactionActionInput = "<input name=transactionaction desc='The action of the transaction.' value='commit, rollback'/>";
		public const string CommandTimeoutInput = "<input name='commandtimeout' desc='CommandTimeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' />";
		public const string ParamInput = "<input name='param:*' desc='Parameters in the SQL statement. For instance, place-holders like @city used with SQL Server, or :city used with Database.' required='false' />";
		public const string ParamTypeInput = "<input name='paramtype:*' desc='The data type of a specified data column.' required='false' />";
		public const string ParamSizeInput = "<input name='paramsize:*' desc='The data type of a specified data column.' required='false' />";
		/// <summary>
		/// Its defaults of 0 and -1 match the fallbacks used by GetFromRow and GetMaxRows, so the
		/// documented defaults and the runtime defaults agree.
		/// </summary>
		public const string RowRangeInput = "<input name='fromrow' desc='Number of rows to skip from start.' required='false' default='0' /><input name='maxrows' desc='Maximum number of rows to return from the database. Set to -1 to get all results.' required='false' default='-1' />";
		public const string ReturnRowsInput = "<input name='returnrows' desc='Indicates whether this SQL statement returns rows. For instance, SELECT queries or a stored proecedure can return rows, but an update will not. This attribute defaults to AUTO.' values='AUTO,YES,NO' default='AUTO' />";
		public const string BlobOutPathInput = "<input name='bloboutpath' desc='The directory to output blob data files.' required='false' />";
		public const string NewRecordInput = "<input name=new:* desc='The record attributes that will be used for the update.' required=true/>";
		public const string ColumnsInput = "<input name=cols desc='The columns that will constitute the result. These can be comma separated. Default (*) includes all columns.' default='*' required=true/>";
		public const string SortInput = "<input name=sort desc='The columns used to sort the result preceded with +/- for ascending or descending. These can be comma separated.'/>";
		public const string OperatorInput = "<input name=op:* desc='The operator used to filter rows as per criteria specified using rec:*.' values='=, <>, >, <, >=, <=, LIKE' default='='/>";
		public const string TableInput = "<input name=table desc='Table (or view) to delete the record from.' required=true/>";
		public const string MapInput = "<input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/>";
		public const string RecordSearchInput = "<input name=rec:* desc='The record attributes that will be used for searching.' default=''/>";
		public const string RecordInsertInput = "<input name=rec:* desc='Attributes of the record that will be inserted. Values are the names of the source feed atttibutes.' required=true/>";
		public const string ParamNameInput = "<input name='paramname#' desc='Parameter names in the SQL statement.' required='false' />";
		public const string ParamValueInput = "<input name='paramvalue#' desc='Parameter values in the SQL statement.' required='false' />";
		public const string BlobDirectoryInput = "<input name='bloboutpath' desc='The directory to output BLOB data files.' />";
		public const string QueryOutputText = "Output varies based upon the query.";
		public const string ProcedureOutputText = "Output varies based upon the stored procedure.";
		public const string StoredQueryOutputText = "Output varies based upon the stored query.";
		public const string ColumnsOutputText = "Output varies based upon the cols parameter and table definition.";
		public const string BlobPathText = "The path of blob data file.";
		public const string IsResultItemName = "isresultitem";
		public const string ParameterNameName = "parametername";
		public const string ReturnValueText = "Output was the result of a return value from the procedure or function.";
		public const string OutputCursorText = "The name of the output cursor parameter.";
		public const string RowsDeletedName = "rowsdeleted";
		public const string RowsDeletedText = "The number of rows deleted.";
		public const string RowsInsertedName = "rowsinserted";
		public const string RowsInsertedText = "The number of rows inserted.";
		public const string TableName = "table";
		public const string DeleteTableText = "The table affected by the delete.";
		public const string InsertTableText = "The table affected by the insert.";
		public const string ColumnNameName = "columnname";
		public const string DataTypeName = "datatype";
		public const string NullableName = "nullable";
		public const string ColumnNameText = "The name of the column.";
		public const string DataTypeText = "The data type of the column.";
		public const string NullableText = "Indicates if the column can contain a null value.";
		public const string NameName = "name";
		public const string StatusName = "status";
		public const string TemporaryName = "temporary";
		public const string SchemaName = "schema";
		public const string CatalogName = "catalog";
		public const string TypeName = "type";
		public const string UpdateableName = "updateable";
		public const string DefinitionName = "definition";
		public const string ViewNameText = "The name of the view.";
		public const string ViewStatusText = "The current status of the view.";
		public const string ViewTemporaryText = "Indicates if this is a temporary view.";
		public const string ViewSchemaText = "The schema to which the view belongs.";
		public const string ViewCatalogText = "The catalog to which the view belongs.";
		public const string ViewUpdateableText = "Indicates if the view is updateable or not.";
		public const string ViewDefinitionText = "The definition of the view.";
		public const string TableNameText = "The name of the table.";
		public const string TableSchemaText = "The schema to which the table belongs.";
		public const string TableCatalogText = "The catalog to which the table belongs.";
		public const string TableTypeText = "The type of the table.";
		public const string TableStatusText = "The current status of the table.";
		public const string ViewTypeText = "The type of the view.";
		public const string ProcedureNameText = "The name of the stored procedure.";
		public const string ProcedureSchemaText = "The schema to which the stored procedure belongs.";
		public const string ProcedureCatalogText = "The catalog to which the stored procedure belongs.";
		public const string ProcedureTypeText = "The type of stored procedure.";
		public const string ProcedureStatusText = "The current status of stored procedure.";
		public const string AffectedRowsName = "affectedrows";
		public const string RowsUpdatedText = "The number of rows updated.";
		public const string UpdateTableText = "The table affected by the update.";
		public const string JetOledbProvider = "Microsoft.Jet.OLEDB.4.0";
		public const string AceOledbProvider = "Microsoft.ACE.OLEDB.12.0";
		public const string BlobPrefix = "blob/";
		/// <summary>
		/// Used as the input name for the procedure in GetProcedureName, matching the name=sp
		/// attribute in ProcedureNameInput.
		/// </summary>
		public const string ProcedurePrefix = "sp";
		public const string ProcedurePrefixUpper = "SP";
		public const string Colon = ":";
		/// <summary>
		/// GetInParams stores this value for every parameter listed in nullparams, so code that
		/// reads the map can tell an explicit null from a supplied value.
		/// </summary>
		public const string NullMarker = "__rssbusnull__";
		/// <summary>
		/// The default follows the flag and the values list puts it first. For example, true gives
		/// values 'TRUE,FALSE' with default 'TRUE', and false gives 'FALSE,TRUE' with default
		/// 'FALSE'.
		/// </summary>
		protected internal string BuildHasReturnValueInput(bool returnValue)
		{
			return "<input name='hasreturnvalue' desc='Whether this stored procedure returns a value.' values='" + (returnValue ? "TRUE,FALSE" : "FALSE,TRUE") + "' required='FALSE' default='" + (returnValue ? "TRUE" : "FALSE")+ "' />";
		}

		/// <summary>
		/// The values and default are inserted without escaping, so a quote inside either string
		/// would end the attribute early.
		/// </summary>
		protected internal string BuildNewTypeInput(string values, string defaultValue)
		{
			return "<input name=newtype:* desc='The data type of a specified attribute of the record.' values='" + values + "' default='" + defaultValue + "' />";
		}

		protected internal string BuildRecTypeInput(string values, string defaultValue)
		{
			return "<input name=rectype:* desc='The data type of a specified attribute of the record.' values='" + values + "' default='" + defaultValue + "' />";
		}

		/// <summary>
		/// Produces the indexed paramtype# form that GetParamTypeCodes reads.
		/// BuildParamTypeWildcardInput produces the paramtype:* form that GetParamTypeMap reads.
		/// </summary>
		protected internal string BuildParamTypeInput(string values, string defaultValue)
		{
			return "<input name=paramtype# desc='The data type of a specified input or output parameter.' values='" + values + "' default='" + defaultValue + "' />";
		}

		protected internal string BuildParamTypeWildcardInput(string values, string defaultValue)
		{
			return "<input name=paramtype:* desc='The data type of a specified input or output parameter.' values='" + values + "' default='" + defaultValue + "' />";
		}

		protected internal string BuildReturnValueTypeInput(string values, string defaultValue)
		{
			return "<input name=returnvaluetype desc='The data type of a return value of parameter.' values='" + values + "' default='" + defaultValue + "' />";
		}

		protected internal string BuildNamespaceInput(string prefix, string name, string version)
		{
			return "<ns prefix=" + prefix + " name=http://www.provider.example/ns?" + name + "/" + version + "v1/>";
		}

		/// <summary>
		/// The output name is prefix and name joined by a colon. For example, prefix "x" and name
		/// "rowsdeleted" give name='x:rowsdeleted'.
		/// </summary>
		protected internal string BuildOutputInput(string prefix, string name, string desc)
		{
			return "<output name='" + prefix + ":" + name + "' desc='" + desc + "' />";
		}

		/// <summary>
		/// Passes "*" as the name, so the output becomes prefix:*, covering every column of a
		/// result.
		/// </summary>
		protected internal string BuildWildcardOutputInput(string prefix, string desc)
		{
			return this.BuildOutputInput(prefix, "*", desc);
		}

		/// <summary>
		/// Each overload in this chain fixes one more flag to true. This one gives a required conn
		/// input plus the user, password and driver inputs.
		/// </summary>
		protected internal string BuildConnectionInputs(string name, string driver) {
            return BuildConnectionInputsWithOptions(name, driver, true);
        }

		protected internal string BuildConnectionInputsWithOptions(string name, string driver, bool requireConn)
		{
            return BuildConnectionInputsWithFlags(name, driver, requireConn, true);
        }

		protected internal string BuildConnectionInputsWithFlags(string name, string driver, bool requireConn, bool user)
		{
            return BuildConnectionInputsFull(name, driver, requireConn, user, true);
        }

		/// <summary>
		/// Output order is driver, then conn, then user and password. The name argument builds the
		/// source keys, so name "x" gives sources x_conn, x_user and x_password. requireConn only
		/// adds or drops required='true' on conn, while user=false and includeDriver=false drop
		/// those inputs entirely.
		/// </summary>
		protected internal string BuildConnectionInputsFull(string name, string driver, bool requireConn, bool user, bool includeDriver) {
            string ret = includeDriver ? "<input name='driver' source='sql_driver' desc='The JDBC driver class name in the Java version or the ADO.NET provider name in the .NET version. ' default='" + driver + "' required='true'/>" : "";

            if (requireConn) {
                ret += "<input name='conn' source='" + name + "_conn' desc='The connection string or database URL.' required='true'/>";
            } else {

                ret += "<input name='conn' source='" + name + "_conn' desc='The connection string or database URL.' />";
            }

            if (user) {
                ret += "<input name='user' source='" + name +"_user' desc='The database username passed to initialize the JDBC connection object. This can also be set in the JDBC URL.' required='false' default=''/>";
                ret += "<input name='password' source='" + name + "_password' desc='The database password passed to initialize the JDBC connection object. This can also be set in the JDBC URL.' required='false' default=''/>";
            }

            return ret;
        }

		/// <summary>
		/// A missing or empty input returns defaultValue. Any other text goes to Convert.ToInt64,
		/// which throws FormatException for non-numeric text such as "ten" and OverflowException
		/// for values beyond the long range.
		/// </summary>
		protected internal long GetLongInput(MelmeTro.MIRORELContext context, string name, long defaultValue) {
            object value = context.GetInput(name);
            if ( value != null && ((string) value) != "") {
                return Convert.ToInt64((string)value);
            } else {
                return defaultValue;
            }
		}

		/// <summary>
		/// Only a non-empty string is parsed; anything else returns defaultValue. int.Parse throws
		/// for text outside the int range, so "3000000000" fails here even though GetLongInput
		/// would accept it.
		/// </summary>
		protected internal int GetIntInput(MelmeTro.MIRORELContext context, string name, int defaultValue)
		{
			object value = context.GetInput(name);
			if ( value is string && ((string) value) != "")
			{
				return int.Parse((string)value);
			}
			else
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Only the text TRUE, in any letter case, gives true. Any other non-empty value such as
		/// "yes" or "1" gives false, and the default applies only when the input is missing or
		/// empty.
		/// </summary>
		protected internal bool GetBoolInput(MelmeTro.MIRORELContext context, string name, bool defaultValue)
		{
			object value = context.GetInput(name);
			if ( value is string && ((string) value) != "")
			{
				return "TRUE".Equals((string)value, StringComparison.OrdinalIgnoreCase);
			}
			else
			{
				return defaultValue;
			}
        }

		/// <summary>
		/// Returns null when the database input is missing or empty. Otherwise it joins the
		/// provider and path, so provider P and database data.mdb give "Provider=P;Data
		/// Source=data.mdb;".
		/// </summary>
		protected internal string GetConnectionString(MelmeTro.MIRORELContext context)
		{
			object database = context.GetInput("database");
			if (database == null)
				return null;
			if ( "".Equals((string)database) )
				return null;
			string provider = this.GetProvider(context);
			// With no provider or driver given, the Jet provider is assigned first. It is replaced
			// by ACE only if a registry key named after the ACE provider exists under
			// HKEY_CLASSES_ROOT.
			if ("".Equals(provider))
			{
				try
				{
					provider = InputDescriptorBase.JetOledbProvider;
					using (RegistryKey rkOdbcInst = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(InputDescriptorBase.AceOledbProvider))
					{
						if (rkOdbcInst != null)
						{
							provider = InputDescriptorBase.AceOledbProvider;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return string.Format("Provider={0};Data Source={1};",provider,((string)database));
        }

		protected internal string GetDatabasePath(MelmeTro.MIRORELContext context)
		{
			return StringUtil.aI(context.GetInput("database"));
		}

		/// <summary>
		/// A value in the provider input takes precedence. The driver input is read only when the
		/// StringUtil.aR check on provider succeeds.
		/// </summary>
		protected internal string GetProvider(MelmeTro.MIRORELContext context)
		{
			if (!StringUtil.aR(context.GetInput("provider")))
			{
				return StringUtil.aI(context.GetInput("provider"));
			}
			else
			{
				return StringUtil.aI(context.GetInput("driver"));
			}
		}

		protected internal string GetConnectionInput(MelmeTro.MIRORELContext context)
		{
			return StringUtil.aI(context.GetInput("conn"));
		}

		protected internal string GetUser(MelmeTro.MIRORELContext context)
		{
			return context.GetInput("user");
		}

		protected internal string GetPassword(MelmeTro.MIRORELContext context)
		{
			return context.GetInput("password");
		}

		protected internal string GetQuery(MelmeTro.MIRORELContext context)
		{
			return StringUtil.aI(context.GetInput("query"));
		}

		protected internal string GetTransactionId(MelmeTro.MIRORELContext context)
		{
			return context.GetInput("transactionid");
		}

		protected internal string GetTransactionAction(MelmeTro.MIRORELContext context)
		{
			return context.GetInput("transactionaction");
		}

		protected internal string GetFeed(MelmeTro.MIRORELContext context)
		{
			return context.GetInput("feed");
		}

		protected internal string GetBlobOutPath(MelmeTro.MIRORELContext context)
		{
			return context.GetInput("bloboutpath");
		}

		/// <summary>
		/// Converts the returnvaluetype input through the subclass's GetParamTypeCode, so the code
		/// is specific to dbType.
		/// </summary>
		protected internal int GetReturnValueType(int dbType, MelmeTro.MIRORELContext context)
		{
			return this.GetParamTypeCode(dbType, context.GetInput("returnvaluetype"));
		}

		protected internal string GetQueryName(MelmeTro.MIRORELContext context)
		{
			return StringUtil.aI(context.GetInput("queryname"));
		}

		/// <summary>
		/// Reads the procedure name from the input named "sp" via the ProcedurePrefix constant, not
		/// from a literal.
		/// </summary>
		protected internal string GetProcedureName(MelmeTro.MIRORELContext context)
		{
			object procedureName = StringUtil.aI(context.GetInput(InputDescriptorBase.ProcedurePrefix));
			return (string)procedureName;
		}

		/// <summary>
		/// Entries keep any leading + or - sort marker. GetCommaSeparatedInput only trims spaces
		/// and does not parse direction.
		/// </summary>
		protected internal string[] GetSortColumns(MelmeTro.MIRORELContext context)
		{
			return this.GetCommaSeparatedInput(context, "sort");
		}

		protected internal string[] GetColumns(MelmeTro.MIRORELContext context)
		{
			return this.GetCommaSeparatedInput(context, "cols");
		}

		/// <summary>
		/// -1 is the default here and, per RowRangeInput, means return all rows. GetFromRow's
		/// default of 0 skips nothing.
		/// </summary>
		protected internal long GetMaxRows(MelmeTro.MIRORELContext context)
		{
			return GetLongInput(context, "maxrows", -1);
		}

		protected internal long GetFromRow(MelmeTro.MIRORELContext context)
		{
			return GetLongInput(context, "fromrow", 0);
		}

		/// <summary>
		/// The input is read as getNullAsEmpty, in mixed case, unlike the lowercase names used
		/// elsewhere. Whether the lookup ignores case depends on the context.
		/// </summary>
		protected internal bool GetNullAsEmpty(MelmeTro.MIRORELContext context)
		{
			return GetBoolInput(context, "getNullAsEmpty", false);
		}

		protected internal bool GetPushReturn(MelmeTro.MIRORELContext context)
		{
			return GetBoolInput(context, "pushreturn", true);
		}

		protected internal bool GetHasReturnValue(MelmeTro.MIRORELContext context)
		{
			return GetBoolInput(context, "hasreturnvalue", true);
		}

		protected internal string GetTableName(MelmeTro.MIRORELContext context)
		{
			return StringUtil.aI(context.GetInput(InputDescriptorBase.TableName));
		}

		protected internal string GetSchemaName(MelmeTro.MIRORELContext context)
		{
			return context.GetInput(InputDescriptorBase.SchemaName);
		}

		/// <summary>
		/// When allownonselect is true the method returns null without looking at identifier.
		/// Otherwise a double-quoted identifier loses its quotes and keeps its case, and an
		/// unquoted one is uppercased.
		/// </summary>
		protected internal string NormalizeIdentifier(string identifier,bool allownonselect)
		{
			if (allownonselect)
			{
				return null;
			}
			// The length check leaves a two-character "" unchanged, since removing both quotes
			// would leave an empty name. "\"Name\"" becomes Name, and "name" becomes NAME.
			if (identifier.StartsWith("\"")&&identifier.EndsWith("\""))
			{
				if (identifier.Length>2)
				{
					identifier = identifier.Substring(1,identifier.Length-2);
				}
			}
			else
			{
				identifier = identifier.ToUpper();
			}
			return identifier;
		}

		/// <summary>
		/// Matching ignores case: yes gives 0, no gives 1 and auto gives 2. A missing input or any
		/// other text gives -1, so a caller sees -1, not 2, when returnrows was never set, even
		/// though the markup default is AUTO.
		/// </summary>
		protected internal int GetReturnRows(MelmeTro.MIRORELContext context)
		{
			object returnRows = context.GetInput("returnrows");
			if ( returnRows != null ) {
				if ( "yes".Equals( ((string)returnRows).ToLower() ) )
				{
					return 0;
				}
				else if ( "no".Equals( ((string)returnRows).ToLower() ) )
				{
					return 1;
				}
				else if ( "auto".Equals( ((string)returnRows).ToLower() ) )
				{
					return 2;
				}
			}

			return -1;
		}

		/// <summary>
		/// The type maps turn each paramtype:*, rectype:* or newtype:* attribute into a lowercase
		/// attribute name mapped to the provider code from GetParamTypeCode.
		/// </summary>
		protected internal ObjectHashtable GetParamTypeMap(int dbType, MelmeTro.MIRORELContext context)
		{
			return BuildTypeMap(dbType, "paramtype", context);
		}

		/// <summary>
		/// Sizes stay as strings. Entries with no value are filled per dbType by StringUtil.RG in
		/// BuildValueMap.
		/// </summary>
		protected internal ObjectHashtable GetParamSizeMap(int dbType, MelmeTro.MIRORELContext context)
		{
			return BuildValueMap(dbType, "paramsize", context);
		}

		protected internal ObjectHashtable GetRecTypeMap(int dbType, MelmeTro.MIRORELContext context)
		{
			return BuildTypeMap(dbType, "rectype", context);
		}

		protected internal ObjectHashtable GetNewTypeMap(int dbType, MelmeTro.MIRORELContext context)
		{
			return BuildTypeMap(dbType, "newtype", context);
		}

		/// <summary>
		/// Always returns a map, which is empty when no prefix:* attributes exist, so callers need
		/// no null check, unlike with BuildNamedMap.
		/// </summary>
		private ObjectHashtable BuildTypeMap(int dbType, string prefix, MelmeTro.MIRORELContext context)
		{
			ObjectHashtable attributes = this.BuildNamedMap(context, prefix, false);
			ObjectHashtable typeMap = new ObjectHashtable();
			if ( attributes!=null )
			{
				ArrayListEnumerator keys = attributes.GetKeyList();
				while (keys.HasNext())
				{
					string key = (string)keys.Next();
					string typeName = (string)attributes.Get(key);
					int typeCode = this.GetParamTypeCode(dbType,typeName);
					// The key is already lowercase from BuildNamedMap. Lowering it again keeps
					// lookups by lowercase column name working even if that changes.
					typeMap.Put(key.ToLower(), typeCode);
				}
			}
			return typeMap;
		}

		/// <summary>
		/// Keys for which StringUtil.aR is true are skipped. Values for which it is true are
		/// replaced by StringUtil.RG(dbType), so every kept key has a value.
		/// </summary>
		private ObjectHashtable BuildValueMap(int dbType, string prefix, MelmeTro.MIRORELContext context)
		{
			ObjectHashtable attributes = this.BuildNamedMap(context, prefix, false);
			ObjectHashtable valueMap = new ObjectHashtable();
			if ( attributes!=null )
			{
				ArrayListEnumerator keys = attributes.GetKeyList();
				while (keys.HasNext())
				{
					string key = (string)keys.Next();
					if ( !StringUtil.aR(key) )
					{
						string value = (string)attributes.Get(key);
						if ( StringUtil.aR(value) )
						{
							value = StringUtil.RG(dbType);
						}
						valueMap.Put(key, value);
					}
				}
			}
			return valueMap;
		}

		/// <summary>
		/// The default of 60 seconds matches CommandTimeoutInput. A non-numeric value throws from
		/// GetIntInput instead of falling back to the default.
		/// </summary>
		protected internal int GetCommandTimeout(MelmeTro.MIRORELContext context)
		{
			return this.GetIntInput(context, "commandtimeout", 60);
		}

		/// <summary>
		/// Merges two sources into one map. The inparam:* attributes are keyed by lowercase name
		/// with their given values, and each name in nullparams is stored with NullMarker.
		/// </summary>
		protected internal ObjectHashtable GetInParams(MelmeTro.MIRORELContext context)
		{
			object inParams = this.BuildNamedMap(context, "inparam", false);
			if ( inParams == null )
			{
				inParams = new ObjectHashtable();
            }
			// Names from nullparams are only trimmed, not lowercased. So nullparams "City" adds
			// key "City", while inparam:City adds key "city", and the two do not collide.
			string[] nullParams = this.GetCommaSeparatedInput(context, "nullparams");
			if ( nullParams != null )
			{
				// GetCommaSeparatedInput never returns null, so this null check never skips the
				// loop. An empty input yields a zero-length array and adds nothing.
				for (int i = 0; i < nullParams.Length; i++)
				{
					(inParams as ObjectHashtable).Put(nullParams[i], InputDescriptorBase.NullMarker);
				}
			}
			return inParams as ObjectHashtable;
		}

		protected internal string[] GetOutParams(MelmeTro.MIRORELContext context)
		{
			return this.GetCommaSeparatedInput(context, "outparams");
		}

		protected internal bool GetDynamic(MelmeTro.MIRORELContext context)
		{
			return GetBoolInput(context, "dynamic", false);
		}

		/// <summary>
		/// The record, operator and column maps pass idn=true, so both names and values go through
		/// StringUtil.aI before the name is lowercased.
		/// </summary>
		protected internal ObjectHashtable GetNewRecordMap(MelmeTro.MIRORELContext context)
		{
			return this.BuildNamedMap(context, "new", true);
		}

		protected internal ObjectHashtable GetRecordMap(MelmeTro.MIRORELContext context)
		{
			return this.BuildNamedMap(context, "rec", true);
		}

		protected internal ObjectHashtable GetOperatorMap(MelmeTro.MIRORELContext context)
		{
			return this.BuildNamedMap(context, "op", true);
		}

		protected internal ObjectHashtable GetColumnMap(MelmeTro.MIRORELContext context)
		{
			return this.BuildNamedMap(context, "map", true);
		}

		/// <summary>
		/// Returns null, not an empty map, when the input item has no attribute matching prefix:*.
		/// Callers other than the Build*Map helpers and GetInParams must check for null.
		/// </summary>
		protected internal ObjectHashtable BuildNamedMap(MelmeTro.MIRORELContext context, string prefix, bool idn)
		{
			ObjectHashtable map = null;
			Array attrNames = context.GetInputItem().ListAttrs(prefix+":*");
			if ( attrNames!=null && attrNames.Length > 0 )
			{
				map = new ObjectHashtable();
				for (int i = 0; i < attrNames.Length; i++)
				{
					// Removes the prefix and its colon. For prefix "rec", the attribute "rec:City"
					// has its first 4 characters removed and gives "City", which is then
					// lowercased to "city".
					string attrName = attrNames.GetValue(i).ToString().Substring(prefix.Length + 1);
					object attrValue = context.GetInput(attrNames.GetValue(i).ToString());
					// With idn false, names are lowercased but the value is cast straight to
					// string without going through StringUtil.aI.
					if ( idn )
					{
						map.Put(StringUtil.aI(attrName).ToLower(), StringUtil.aI((string)attrValue));
					}
					else
					{
						map.Put(attrName.ToLower(), (string)attrValue);
					}
				}
			}
			return map;
		}

		protected internal string[] GetParamValues(MelmeTro.MIRORELContext context)
		{
			return this.GetIndexedAttributes(context, "paramvalue");
		}

		protected internal string[] GetParamNames(MelmeTro.MIRORELContext context)
		{
			return this.GetIndexedAttributes(context, "paramname");
		}

		/// <summary>
		/// Builds a code array parallel to GetIndexedAttributes(context, "paramtype"). Position i
		/// refers to the same parameter as position i of GetParamNames and GetParamValues.
		/// </summary>
		protected internal int[] GetParamTypeCodes(MelmeTro.MIRORELContext context, int dbType)
		{
			string[] typeNames = this.GetIndexedAttributes(context, "paramtype");
			int[] typeCodes = new int[((string[])typeNames).Length];
			for (int i = 0; i < typeNames.Length; i++)
			{
				typeCodes[i] = this.GetParamTypeCode(dbType, typeNames[i]);
			}
			return typeCodes;
		}

		/// <summary>
		/// Reads the attribute count for the prefix and then fetches each entry by index from 0 to
		/// count-1. The result is in index order and has length 0 when none exist.
		/// </summary>
		protected internal string[] GetIndexedAttributes(MelmeTro.MIRORELContext context, string prefix)
		{
			int count = context.GetInputItem().GetAttrCount(prefix);
			string[] values = new string[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = context.GetInputItem().GetAttr(prefix, i);
			}
			return values;
		}

		/// <summary>
		/// Missing and empty inputs both give a zero-length array. Otherwise the text is split on
		/// commas and each piece trimmed, so " a, b ,c" gives ["a","b","c"], while "a,,b" keeps an
		/// empty middle entry.
		/// </summary>
		protected internal string[] GetCommaSeparatedInput(MelmeTro.MIRORELContext context, string name)
		{
			object input = context.GetInput(name);
			if ( input == null )
			{
				return new string[]{};
			}
			if ( "".Equals((string)input) )
			{
				return new string[]{};
			}
			string[] parts = ((string)input).Split(',');
			string[] trimmed = new string[parts.Length];
			for(int i=0;i<parts.Length;i++)
			{
				trimmed[i] = parts[i].Trim();
			}
			return trimmed;
		}

		/// <summary>
		/// Defaults to false. Like the other boolean inputs, only TRUE in any letter case turns it
		/// on.
		/// </summary>
		protected internal bool GetNormalizeQuery(MelmeTro.MIRORELContext context)
		{
			return GetBoolInput(context, "normalizequery", false);
		}
	}
}
