/*
 * Implements an abstract ADO.NET connection that wraps a swappable inner IAdoConnection and
 * answers GetSchema-style requests by querying system tables or building rows in memory. The inner
 * connection starts as a null placeholder; Open and Close either drive it directly or, when a
 * callback property is set, swap in a connection from a shared factory and swap the placeholder
 * back on close. A schema request goes through GetAdoSchema, which checks the open state,
 * validates the collection name and restriction count against a static collection list, then sends
 * the request to one Get* method. Most Get* methods map positional restrictions onto named filters
 * and call CommonQuery, which runs a parameterised LIKE query and projects the rows through an
 * aliased SELECT; the rest feed cached or built ValueLists through GenerateDataTable. The
 * data-source information is cached per instance, while data types and collection definitions are
 * cached in static fields shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;

namespace EvdeFen.Ria {

	public abstract class AdoConnection : DbConnection, IRuntime, IConnection {

		public const int MAX_EXPLICIT_TABLE_NAME_LENGTH = 5;

		/// <summary>
		/// Per-instance cache filled on the first GetDataSourceInformation call and reused
		/// afterwards; it holds a single row.
		/// </summary>
		private ValueList _dataSourceInfo = null;
		/// <summary>
		/// Static cache of the DataTypes rows, built once from AdoSchemaRestrictions.SupportedTypes
		/// and shared by all instances.
		/// </summary>
		static private ValueList _dataTypesInfo = null;
		/// <summary>
		/// Static list of AdoSchemaCollection definitions, built lazily by GetSchemaCollections;
		/// validation, MetaDataCollections and Restrictions all read from it.
		/// </summary>
		static private ValueList _dataHolderCollection = null;
		/// <summary>
		/// Collections that GetAdoSchema serves without checking that the inner connection is open;
		/// RequiresOpenConnection compares against these names ignoring case.
		/// </summary>
		static private string[] _connectionlessCollections = new string[] {
			AdoCollectionName.DataSourceInformation,
			AdoCollectionName.ConnectionProperties,
			AdoCollectionName.Restrictions,
			AdoCollectionName.MetaDataCollections
		};

		internal AdoConnection.ConnectionMessageDelegate HandleAdoSourceMessage;
		internal Delegate AdoMessageDelegate;
		internal Delegate AdoLoggingDelegate;

		private NCEConnectionFactory _nceQueries;
		
		/// <summary>
		/// Current inner connection; it is either _placeholderConnection or a connection handed out
		/// by AdoDbCallback.Factory while open in callback mode.
		/// </summary>
		internal IAdoConnection _adoConnection;
		/// <summary>
		/// Connection held while no factory connection is in use; Close copies the active
		/// connection string back into it so it can be reused by the next Open.
		/// </summary>
		private IAdoConnection _placeholderConnection;
		private AdoSession.PropertyBag _properties;

		internal abstract string GetProductName();
		internal abstract string GetProductVersion();

		/// <summary>
		/// Starts with the placeholder as the active connection and an empty Hashtable for the
		/// properties set through PerformActionOnConnection.
		/// </summary>
		public AdoConnection() : base(){
			_placeholderConnection = 
				new AdoNullConnection(AdoContext.Current);
			
			IDictionary hshDsn = new Hashtable();
			_properties.Values = hshDsn as Hashtable;

			_adoConnection = _placeholderConnection;
		}

		/// <summary>
		/// Returns the last parsed connection section as a flat table; an empty Hashtable comes
		/// back when the parsed connection is not a ParsedConnection or has no sections.
		/// </summary>
		internal Hashtable GetAdoSourceProperties() {
			Hashtable info = new Hashtable();

			object parsed = _adoConnection.GetParsedConnection();
			SectionList<ConnectionSection> sections = 
				(parsed is ParsedConnection) ? ((ParsedConnection)parsed).GetSections() : null;

			if (sections == null || sections.Count == 0) {
				return info;
			}

			// Only the last section is read; earlier sections contribute nothing.
			ConnectionSection section = sections[sections.Count - 1];
			ArrayList prefixes = ((IConnectionSection)section).GetDefinition().GetPrefixes();
			// Snapshot of every full name, used to keep a short alias from being added when a
			// plain name of the same text already exists.
			List<string> names = new List<string>(section.GetNames());

			foreach (string name in section.GetNames()) {
				// A name such as "db:Host" splits into prefix "db" and short name "Host"; the
				// short alias is kept only if "db" is one of the section definition's prefixes.
				int colon = name.IndexOf(":");
				string shortName = null;

				if (colon > -1) {
					string prefix = name.Substring(0, colon);
					shortName = name.Substring(colon + 1);

					if (!prefixes.Contains(prefix)) {
						shortName = null;
					}
				}

				// Single values use the name as the key; several values get a 1-based "#n" suffix,
				// so "db:Host" with two values gives "Host#1", "db:Host#1", "Host#2" and
				// "db:Host#2".
				for (int i = 0; i < section.GetValueCount(name); i++) {
					if (section.GetValueCount(name) == 1) {
						if (shortName != null && !names.Contains(shortName)) {
							// Hashtable.Add throws ArgumentException if the key is already
							// present, so two prefixed names that reduce to the same short name
							// make this method throw.
							info.Add(shortName, section.GetValue(name, i));
						}

						info.Add(name, section.GetValue(name, i));
					} else {
						if (shortName != null && !names.Contains(shortName)) {
							info.Add(string.Concat(shortName, "#", i + 1), section.GetValue(name, i));
						}

						info.Add(string.Concat(name, "#", i + 1), section.GetValue(name, i));
					}
				}
			}

			return info;
		}

		/// <summary>
		/// Entry point for schema requests: checks the open state, validates the collection and
		/// restriction count, dispatches on the collection name and converts the result to a
		/// DataTable.
		/// </summary>
		internal DataTable GetAdoSchema(
			string collectionName, 
			string[] restrictionValues) {
			
			// Connectionless collections skip this check, so they can be requested before Open.
			if (RequiresOpenConnection(collectionName) && !_adoConnection.IsOpen()) {
				throw AdoErrorData.Create(201, null, new object[0]);
			}

			//First confirm that the collection is valid.
			ValidateSchemaRequest(collectionName, restrictionValues);

			object tableInfo = null;
			DataTable table;

			// Validation has already run on the original array, so an empty array passes; it is
			// then replaced by a single null entry so every getter can read restrictionValues[0]
			// without an index error.
			if (restrictionValues == null || restrictionValues.Length == 0) {
				restrictionValues = new string[1];
			}

			try {
				if (ValueUtil.AreEqual(collectionName, AdoCollectionName.Columns)) {
					tableInfo = this.GetColumns(restrictionValues);
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.ConnectionProperties)) {
					tableInfo = this.GetConnectionProperties();
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.DataSourceInformation)) {
					tableInfo = this.GetDataSourceInformation();
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.DataTypes)) {
					tableInfo = this.GetDataTypes();
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.Foreign_Keys)) {
					tableInfo = this.GetForeignKeys(restrictionValues);
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.IndexColumns)) {
					tableInfo = this.GetIndexColumns(restrictionValues);
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.Indexes)) {
					tableInfo = this.GetIndexes(restrictionValues);
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.MetaDataCollections)) {
					tableInfo = this.GetMetaDataCollections();
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.ProcedureParameters)) {
					tableInfo = this.GetProcedureParameters(restrictionValues);
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.Procedures)) {
					tableInfo = this.GetProcedures(restrictionValues);
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.ReservedWords)) {
					tableInfo = this.GetReservedWords();
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.Tables)) {
					tableInfo = this.GetTables(restrictionValues);
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.ViewColumns)) {
					tableInfo = this.GetViewColumns(restrictionValues);
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.Views)) {
					tableInfo = this.GetViews(restrictionValues);
				} else if (ValueUtil.AreEqual(collectionName, AdoCollectionName.Restrictions)) {
					tableInfo = this.GetRestrictions();
				}

				// A getter that returns null or a non-IAdoResult yields an empty DataTable rather
				// than an error.
				if (tableInfo as IAdoResult == null) {
					table = new DataTable();
				} else {
					table = AdoSchemaRestrictions.ToDataTable((IAdoResult)tableInfo, collectionName);
				}
			} catch (Exception e) {
				// Every exception from the dispatch and conversion is passed through mapException,
				// while errors from the open check and validation above are thrown as created.
				throw AdoErrorData.mapException(e);
			}

			return table;
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Close runs before base.Dispose so a factory connection is released and the
				// placeholder restored when the object is disposed.
				Close();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// In callback mode nothing is opened here; the active connection is replaced by one
		/// obtained from the factory for the current connection string, and the placeholder's
		/// string is cleared.
		/// </summary>
		override public void Open() {
			// The flag is read from whichever connection is active, and a missing or unparsable
			// value counts as false.
			bool isANDBCallback = ValueUtil.ToBoolean(_adoConnection.GetConnectionProperty(
				AdoDbCallback.PropertyName), false);

			if (isANDBCallback) {
				AdoDbCallback.Register(AdoContext.Current);
				_adoConnection =
					(IAdoConnection)AdoDbCallback.Factory.GetPermissableConnection(_adoConnection.GetConnectionString(false, false));
				_placeholderConnection.SetConnectionString(null);
			} else {
				_adoConnection.Open();
			}
		}

		/// <summary>
		/// Reverses Open: in callback mode the factory connection is released and the placeholder
		/// takes its place again, otherwise the inner connection is closed directly.
		/// </summary>
		override public void Close() {
			bool isANDBCallback = ValueUtil.ToBoolean(_adoConnection.GetConnectionProperty(
				AdoDbCallback.PropertyName), false);

			if (isANDBCallback) {
				// When the placeholder is already active there is nothing to release, so a second
				// Close does nothing in callback mode.
				if (_adoConnection != _placeholderConnection) {
					// The connection string is read before release so the placeholder can be given
					// it back and a later Open can request the same connection.
					string connectionString = _adoConnection.GetConnectionString(false, false);
					if (AdoDbCallback.Factory != null) {
						AdoDbCallback.Factory.ReleasePermissableConnection(_adoConnection);
					}
					_placeholderConnection.SetConnectionString(connectionString);
					_adoConnection = _placeholderConnection;
				}
			} else {
				_adoConnection.Close();
			}
		}

		/// <summary>
		/// Throws error 200 while the inner connection reports itself open; callers use it as a
		/// guard before changing the connection string.
		/// </summary>
		internal void VerifyConnectionIsClosed() {
			if (_adoConnection.IsOpen()) {
				throw AdoErrorData.Create(200,
					AdoMessages.Format("The connection string cannot be modified after the connection has been opened.", new object[0]), null);
			}
		}

		internal void TestConnection() {
			if (!_adoConnection.IsOpen()) {
				throw AdoErrorData.Create(201, 
					AdoErrorData.Format("A connection must be opened before it can be tested.", new object[0]), new object[0]);
			}

			_adoConnection.Test();
		}

		/// <summary>
		/// Handles a get or set of a named connection option and returns the value as a string;
		/// every set and every get of an unknown name returns "".
		/// </summary>
		internal string PerformActionOnConnection(AdoSourceOp anOp) {
			// "Timeout" and "FlatProcedureResults" are served by the inner connection; any other
			// name is stored in the local property table.
			if (anOp.IsQuery("Timeout")) {
				if (anOp.IsGet()) {
					return ValueUtil.FromInt(_adoConnection.GetSessionTimeout());
				} else {
					_adoConnection.SetConnectionProperty("Timeout", anOp.GetValue());
				}
			} else if (anOp.IsQuery("FlatProcedureResults")) {
				if (anOp.IsGet()) {
					// The flag is returned as the literal text "True" or "False".
					return _adoConnection.GetFlatProcedures() ? "True" : "False";
				} else {
					_adoConnection.SetFlatProcedures(anOp.GetBoolean());
				}
			} else {
				// Names are normalised before lookup, so a get and a set that normalise to the
				// same name share one entry.
				string property = ValueUtil.NormalizeName(anOp.GetProperty());
				
				if (_properties.Values.ContainsKey(property)) {
					if (anOp.IsGet()) {
						return (string)_properties.Values[property];
					} else {
						_properties.Values[property] = anOp.GetString();
					}
				} else {
					if (anOp.IsGet()) {
						return "";
					} else {
						_properties.Values.Add(property, anOp.GetString());
					}
				}
			}

			return "";
		}

		internal NCEConnection GetNCEConnection(int mode, string sql) {
			return (NCEConnection)GetNCEConnectionFactory().getNCE(
				_adoConnection, mode, sql);
		}

		/// <summary>
		/// The factory is fetched once from the connection active at the first call and then kept,
		/// even after Open or Close swap _adoConnection.
		/// </summary>
		internal NCEConnectionFactory GetNCEConnectionFactory() {
			if (_nceQueries == null) {
				_nceQueries = _adoConnection.GetNCEConnectionFactory();
			}

			return _nceQueries;
		}

		internal IAdoConnection GetDatabaseConnection() {
			return _adoConnection;
		}

		/// <summary>
		/// Accepts one value (table) or three or four values (catalog, schema, table, optional
		/// column); for example {"main", null, "Orders"} filters only catalog and table because
		/// CommonQuery skips null entries.
		/// </summary>
		private IAdoResult GetColumns(string[] restrictionValues) {
			_adoConnection.Log("ADOConnectionImpl.GetColumns(" + GetStringValues(restrictionValues) + ")", 5);
			
			string catalog = null;
			string schema = null;
			string table = null;
			string column = null;

			if (restrictionValues.Length < 3) {
				table = restrictionValues[0];
			} else if (restrictionValues.Length == 3 ||  restrictionValues.Length == 4) {
				catalog = restrictionValues[0];
				schema = restrictionValues[1];
				table = restrictionValues[2];
			}
			
			if (restrictionValues.Length == 4) {
				column = restrictionValues[3];
			}

			// Filter names are looked up against the View names of the GetColumns metadata, so
			// "ColumnName" is translated to its base column while unmatched names are used as
			// written.
			string[] names = (string[])new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", 
				"ColumnName"}.Clone();

			string[] values = (string[])new string[] {catalog, schema, table, column}.Clone();

			IAdoResult results = CommonQuery("sys_tablecolumns", names, values, AdoSchemaRestrictions.GetColumns);	
			return results;
		}

		private IAdoResult GetTables(string[] restrictionValues) {
			_adoConnection.Log("ADOConnectionImpl.GetTables(" + GetStringValues(restrictionValues) + ")", 5);

			return QueryTables(restrictionValues, AdoSchemaRestrictions.GetTables);
		}

		/// <summary>
		/// With fewer than three values the first is the table name; with three or more the first
		/// three are catalog, schema and table.
		/// </summary>
		private IAdoResult GetViews(string[] restrictionValues) {
			_adoConnection.Log("ADOConnectionImpl.GetViews(" + GetStringValues(restrictionValues) + ")", 5);

			string catalog = null;
			string schema = null;
			string table = null;

			if (restrictionValues.Length < 3) {
				table = restrictionValues[0];
			} else {
				catalog = restrictionValues[0];
				schema = restrictionValues[1];
				table = restrictionValues[2];
			}

			string[] names = (string[])new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" }.Clone();
			string[] values = (string[])new string[] { catalog, schema, table }.Clone();

			IAdoResult result = CommonQuery("sys_views", names, values, AdoSchemaRestrictions.GetViews);

			return result;
		}

		/// <summary>
		/// Takes one value as the procedure name or three as catalog, schema and name; any other
		/// count leaves all filters null and returns every procedure.
		/// </summary>
		private IAdoResult GetProcedures(string[] restrictionValues) {
			_adoConnection.Log("ADOConnectionImpl.GetProcedures(" + GetStringValues(restrictionValues) + ")", 5);

			string procedure_name = null;
			string schema_name = null;
			string catalog_name = null;

			if (restrictionValues.Length < 3) { 
				procedure_name = restrictionValues[0];
			} else if (restrictionValues.Length == 3) {
				catalog_name = restrictionValues[0];
				schema_name = restrictionValues[1];
				procedure_name = restrictionValues[2];
			}

			string[] names = (string[])new string[] { "CatalogName", "SchemaName", "ProcedureName" }.Clone();
			string[] values = (string[])new string[] { catalog_name, schema_name, procedure_name }.Clone();

			IAdoResult result = CommonQuery("sys_procedures", names, values, AdoSchemaRestrictions.GetProcedures);

			return result;
		}

		/// <summary>
		/// Collapses duplicate rows for the same procedure and parameter into one, marking a
		/// parameter listed once as IN and once as OUT as INOUT.
		/// </summary>
		private IAdoResult GetProcedureParameters(string[] restrictionValues) {
			_adoConnection.Log("ADOConnectionImpl.GetProcedureParameters(" + GetStringValues(restrictionValues) + ")", 5);

			string procedureName = null;
			string schemaName = null;
			string catalogName = null;

			// Only one or three values are used here; two values leave every filter null.
			if (restrictionValues.Length == 1) {
				procedureName = restrictionValues[0];
			} else if (restrictionValues.Length == 3) {
				catalogName = restrictionValues[0];
				schemaName = restrictionValues[1];
				procedureName = restrictionValues[2];
			}

			string[] names = (string[])new string[] { "CatalogName", "SchemaName", "ProcedureName" }.Clone();
			string[] values = (string[])new string[] { catalogName, schemaName, procedureName }.Clone();
			
			IAdoResult result = CommonQuery("sys_procedureparameters",
				names, values, AdoSchemaRestrictions.GetProcedureParameters);

			if (result == null) {
				return result;
			}

			// Without column metadata the rows cannot be copied by position, so the raw result is
			// returned unmerged.
			AdoColumnMetadata[] mdata = result.GetMetadata() as AdoColumnMetadata[];

			if (mdata == null) {
				return result;
			}

			AdoCoreResult tableData = new AdoCoreResult(result.GetMetadata());

			if (result != null) {
				CoreAdapter indexTable = new CoreAdapter(result.GetMetadata());
				
				int paramColumn = indexTable.FindColumn("PARAMETER_NAME");
				int specNameColumn = indexTable.FindColumn("SPECIFIC_NAME");
				int paramModeColumn = indexTable.FindColumn("PARAMETER_MODE");

				Hashtable indexedInOut = new Hashtable();

				while (result.Next()) {
					string paramName = ((string)result.GetValue(paramColumn, 16)).Trim();

					string specificName = ((string)result.GetValue(specNameColumn, 16)).Trim();

					// The key joins SPECIFIC_NAME and PARAMETER_NAME with a comma, so rows for
					// "p1" and parameter "x" all share the key "p1,x".
					string setKey = specificName + "," + paramName;

					if (indexedInOut.ContainsKey(setKey)) {
						string inout = (string)result.GetValue(paramModeColumn, 16);
						// The stored ValueList is the same object already passed to
						// tableData.AddRow, so changing its mode here changes the returned row.
						ValueList row = (ValueList)indexedInOut[setKey];
						string prevInOut = (string)row.GetAt(paramModeColumn);

						// Example: a first row "IN" and a later row "OUT" for "p1,x" give one
						// "INOUT" row; a repeat with the same mode is dropped without changing the
						// first.
						if ((ValueUtil.AreEqual(inout, "IN") &&
						ValueUtil.AreEqual(prevInOut, "OUT")) ||
						(ValueUtil.AreEqual(inout, "OUT") &&
						ValueUtil.AreEqual(prevInOut, "IN"))) {
							row.SetAt(paramModeColumn, "INOUT");
						}
					} else {
						// The first row seen for a key is copied column by column in metadata
						// order, and only these first occurrences are added to the output.
						ValueList row = new ValueList();

						for (int i = 0; i < mdata.Length; i++) {
							row.Add(result.GetValue(i));
						}

						indexedInOut.Add(setKey, row);
						tableData.AddRow(row);
					}
				}
			}

			return tableData;
		}

		/// <summary>
		/// Runs a filtered SELECT * against a system table, then wraps the rows with a second,
		/// aliased SELECT whose resolver maps the metadata's base columns to the View names callers
		/// see.
		/// </summary>
		private IAdoResult CommonQuery(String tableName, String[] names, String[] values, AdoQueryParam[] metadata) {
			AdoParameterList paramsVals = new AdoParameterList();
			string query = "SELECT * FROM " + tableName + " ";
			string selectSql = string.Concat(new string[] { "SELECT ", BuildColumnList(metadata), " FROM ", tableName, " " });

			// Both arrays must be given for any filter to apply; passing null for either returns
			// the whole table.
			if (names != null && values != null) {
				if (values.Length != names.Length) {
					throw AdoErrorData.Create(500,
						AdoErrorData.Format("Invalid parameters.", new object[0]), new object[0]);
				}

				// True until the first filter is written, so the first condition is joined with
				// WHERE and the rest with AND.
				bool hasCrud = true;
				int[] mappingToNames = MapValueToName(metadata, names);

				// Null or empty values add no condition, but parameter names keep the array index:
				// with values {null, null, "Ord%"} the query ends "WHERE <base> LIKE @p2" and only
				// p2 is bound.
				for (int i = 0; i < names.Length; i++) {
					if (string.IsNullOrEmpty(values[i])) {
						continue;
					}

					string condition = names[i];

					// A name that matches a metadata View is replaced by that entry's
					// BaseColumnName; otherwise the name itself is used as the column.
					if (mappingToNames[i] != -1) {
						condition = metadata[mappingToNames[i]].BaseColumnName;
					}

					if (hasCrud) {
						query = string.Concat(new object[] { query, " WHERE ", condition, " LIKE @p", i });
						hasCrud = false;
					} else {
						query = string.Concat(new object[] { query, " AND ", condition, " LIKE @p", i });
					}

					// Values are bound as parameters and never concatenated into the SQL text; a
					// LIKE pattern such as "Ord%" keeps its wildcard meaning.
					paramsVals.Add(new AdoParameter(string.Concat("p", i), values[i]));
				}
			}
			
			NCEConnection statement = new NCEStatement(false);
			statement.Prepare(_adoConnection, SqlStatement.Parse(query), 1);
			statement.SetParameters(paramsVals);

			IAdoResult rows = statement.Execute(statement.GetQuery());

			// This SELECT only describes the column projection for AdoQueryResult; its FROM clause
			// repeats the table name without filters.
			SqlStatement select = SqlStatement.Parse(selectSql);
			select.GetSelect().SetResolver(new SchemaResolver(_adoConnection, metadata));

			return new AdoQueryResult(rows, select.GetSelect(), _adoConnection);
		}

		/// <summary>
		/// Returns the first column of the first row as text, or "" when there is no row or the
		/// value is null.
		/// </summary>
		private string QueryValue(string sql) {
			NCEConnection command = GetNCEConnection(1, sql);
			IAdoResult cues = command.Execute(command.GetQuery());

			if (cues.Next()) {
				object value = cues.GetValue(0);

				if (value == null) {
					return "";
				}

				return value.ToString();
			} else {
				return "";
			}
		}

		/// <summary>
		/// Throws error 500 when the collection name is unknown or more restriction values are
		/// given than the collection defines.
		/// </summary>
		private void ValidateSchemaRequest(String collectionName, String[] restrictionValues) {
			// Called for its side effect of building the static collection list before it is
			// enumerated.
			GetSchemaCollections();

			bool isCollection = false;
			int moreRestric = -1;

			IEnumerator enumerator = _dataHolderCollection.GetEnumerator();

			// The loop does not stop at a match, so if two definitions shared a name the last
			// one's restriction count would apply.
			while (enumerator.MoveNext()) {
				AdoSchemaCollection col = ((AdoSchemaCollection) enumerator.Current);

				if (ValueUtil.AreEqual(col.Name, collectionName)) {
					isCollection = true;
					moreRestric = col.Restrictions.Length;
				}
			}

			if (!isCollection) {
				throw AdoErrorData.Create(500, 
					string.Format("The requested collection ({0}) is not defined.", collectionName), new object[0]);
			}

			// A null array passes; for example five values for Tables, which defines four
			// restrictions, are rejected.
			if (restrictionValues != null && restrictionValues.Length > moreRestric) {
				throw AdoErrorData.Create(500,
					string.Format("More restrictions were provided than the requested schema ('{0}') supports.", 
						(object)collectionName), new object[0]);
			}
		}

		/*
		 * Picks tables, views or both, depending on the table type restriction.
		 **/
		private IAdoResult QueryTables(string[] restrictionValues, AdoQueryParam[] metadata) {
			// One or two values give only a table name, three or more give catalog, schema and
			// table; a fourth value selects the table type.
			String catalog = null;
			String schema = null;
			String table = null;
			int qType = 0;

			if (restrictionValues != null && restrictionValues.Length > 0) {
				// A four-slot copy is enough because validation allows at most four Tables
				// restrictions.
				String[] tmp = new String[4];

				restrictionValues.CopyTo(tmp, 0);

				if (restrictionValues.Length >= 3) {
					catalog = restrictionValues[0];
					schema = restrictionValues[1];
					table = restrictionValues[2];
				} else {
					table = tmp[0];
				}
			}

			// Type matching ignores case: null queries tables and views together, "TABLE" or "BASE
			// TABLE" gives 1, "VIEW" gives 2.
			if (restrictionValues.Length > 3) {
				if (restrictionValues[3] == null) {
					qType = 0;
				} else if (string.Compare("TABLE", restrictionValues[3], true) == 0 ||
					string.Compare("BASE TABLE", restrictionValues[3], true) == 0) {
					qType = 1;
				} else if (string.Compare("VIEW", restrictionValues[3], true) == 0) {
					qType = 2;
				} else {
					// Any other type text returns the whole of sys_tables, ignoring the catalog,
					// schema and table filters.
					return CommonQuery("sys_tables", null, null, metadata);
				}
			}

			string[] names = (string[])new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" }.Clone();
			string[] values = (string[])new string[] { catalog, schema, table }.Clone();

			IAdoResult result = null;

			switch (qType) {
				case 1:
					result = CommonQuery("sys_tables", names, values, metadata);
					break;
				case 2:
					result = CommonQuery("sys_views", names, values, metadata);
					break;
				default: {
					// The combined tables-and-views query is wrapped through CoreInterface.Union
					// rather than returned directly.
					CoreInterface both = new CoreInterface();
					both.Union(CommonQuery("sys_tablesviews", names, values, metadata));

					result = both;
					break;
				}
			}

			return result;
		}

		private IAdoResult GetViewColumns(string[] restrictionValues) {
			_adoConnection.Log("ADOConnectionImpl.GetViewColumns(" + GetStringValues(restrictionValues) + ")", 5);
						
			string catalog = null;
			string schema = null;
			string table = null;
			string column = null;

			// Fewer than four values use only the first as the table name; exactly four set
			// catalog, schema, table and column.
			if (restrictionValues.Length < 4) {
				table = restrictionValues[0];
			} else if (restrictionValues.Length == 4) {
				catalog = restrictionValues[0];
				schema = restrictionValues[1];
				table = restrictionValues[2];
				column = restrictionValues[3];
			}

			string[] names = (string[])new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" }.Clone();
			string[] values = (string[])new string[] { catalog, schema, table, column }.Clone();

			IAdoResult result = CommonQuery("sys_viewcolumns", names, values, AdoSchemaRestrictions.GetViewColumns);

			return result;
		}

		private IAdoResult GetDataSourceInformation() {
			_adoConnection.Log("ADOConnectionImpl.GetDataSourceInformation()", 5);

			// Built once per connection and cached in an instance field, so the quote chars, join
			// capabilities, product name and version, and group-by behaviour come from this
			// connection. The values are added in the order of the
			// GetDataSourceInformation column definitions, so inserting or moving one shifts every
			// column after it.
			if (_dataSourceInfo == null) {
				ValueList info = new ValueList();

				info.Add("false");
				info.Add("true");
				info.Add(GetQuoteOpenChar());
				info.Add(GetQuoteCloseChar());
				info.Add("@");
				info.Add("true");
				info.Add("false");
				info.Add("false");
				info.Add("false");
				info.Add("false");
				info.Add("false");
				info.Add("false");
				info.Add("false");
				info.Add(GetJoinCapabilities());
				info.Add("^[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)");

				string s = null;

				if (_adoConnection != null) {
					// A connection can override the parameter-name pattern; an unset or empty
					// value falls back to "{0}".
					s = _adoConnection.GetConnectionProperty("DSIParameterNamePattern");
				}
				
				info.Add(string.IsNullOrEmpty(s) ? "{0}" : s);
				info.Add("180");
				info.Add(GetProductName());
				info.Add(GetProductVersion());
				info.Add("1");
				info.Add(GetGroupByBehavior());
				// The dialect comes from the current AdoSettings and defaults to "Sqlite" when
				// unset.
				info.Add(AdoSettings.Current.GetValue(AdoSettingKeys.Dialect, "Sqlite"));

				ValueList dataSourceInfo = new ValueList();
				dataSourceInfo.Add(info);
				_dataSourceInfo = dataSourceInfo;
			}

			IAdoResult result = GenerateDataTable(AdoSchemaRestrictions.GetDataSourceInformation, _dataSourceInfo);

			return result;
		}

		/// <summary>
		/// Produces one row per defined schema collection, in the order GetSchemaCollections adds
		/// them.
		/// </summary>
		private IAdoResult GetMetaDataCollections() {
			_adoConnection.Log("ADOConnectionImpl.GetMetadataCollection()", 5);
			
			IAdoResult result = GenerateDataTable(AdoSchemaRestrictions.GetMetaDataCollections, BuildValueDefs());

			return result;
		}

		/// <summary>
		/// Produces one row per restriction of every collection, so collections with no
		/// restrictions add no rows.
		/// </summary>
		private IAdoResult GetRestrictions() {
			_adoConnection.Log("ADOConnectionImpl.GetRestrictions()", 5);
			
			IAdoResult result = GenerateDataTable(AdoSchemaRestrictions.GetRestrictions, BuildDictionary());

			return result;
		}

		/// <summary>
		/// The first value, or the third when three or more are given, is matched against
		/// TABLE_NAME rather than an index name.
		/// </summary>
		private IAdoResult GetIndexes(string[] restrictionValues) {
			_adoConnection.Log("ADOConnectionImpl.GetIndexes(" + GetStringValues(restrictionValues) + ")", 5);
			
			string catalog = null;
			string schema = null;
			string index = null;

			if (restrictionValues != null && restrictionValues.Length > 0) {
				string[] tmp = new string[restrictionValues.Length];

				restrictionValues.CopyTo(tmp, 0);

				if (restrictionValues.Length >= 3) {
					catalog = restrictionValues[0];
					schema = restrictionValues[1];
					index = restrictionValues[2];
				} else {
					index = tmp[0];
				}
			}

			string[] names = (string[])new string[] { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" }.Clone();
			string[] values = (string[])new string[] { catalog, schema, index }.Clone();

			IAdoResult result = CommonQuery("sys_indexes", names, values, AdoSchemaRestrictions.GetSchemaIndexes);

			return result;
		}

		/// <summary>
		/// Reads the same sys_indexes table and filters as GetIndexes, but projects it through the
		/// index-column metadata.
		/// </summary>
		private IAdoResult GetIndexColumns(string[] restrictionValues) {
			_adoConnection.Log("ADOConnectionImpl.GetIndexColumns(" + GetStringValues(restrictionValues) + ")", 5);
			
			string catalog = null;
			string schema = null;
			string index = null;

			if (restrictionValues != null && restrictionValues.Length > 0) {
				string[] tmp = new string[restrictionValues.Length];

				restrictionValues.CopyTo(tmp, 0);

				if (restrictionValues.Length >= 3) {
					catalog = restrictionValues[0];
					schema = restrictionValues[1];
					index = restrictionValues[2];
				} else {
					index = tmp[0];
				}
			}

			string[] names = (string[])new string[] { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" }.Clone();
			string[] values = (string[])new string[] { catalog, schema, index }.Clone();

			IAdoResult result = CommonQuery("sys_indexes", names, values, AdoSchemaRestrictions.GetSchemaIndexColumns);

			return result;
		}

		/// <summary>
		/// Filtering IsForeignKey LIKE "TRUE" is always applied, so only foreign-key rows of
		/// sys_keycolumns come back even with no restrictions.
		/// </summary>
		private IAdoResult GetForeignKeys(string[] restrictionValues) {
			_adoConnection.Log("ADOConnectionImpl.GetForeignKeys(" + GetStringValues(restrictionValues) + ")", 5);
			
			string catalog = null;
			string schema = null;
			string table = null;

			if (restrictionValues.Length < 3) {
				table = restrictionValues[0];
			} else if (restrictionValues.Length == 3) {
				catalog = restrictionValues[0];
				schema = restrictionValues[1];
				table = restrictionValues[2];
			}

			string[] names = (string[])new string[] { "IsForeignKey", "TABLE_CAT", "TABLE_SCHEM", "TABLE_NAME" }.Clone();
			string[] values = (string[])new string[] {"TRUE", catalog, schema, table}.Clone();

			IAdoResult result = CommonQuery("sys_keycolumns",  names, values, AdoSchemaRestrictions.GetForeignKeys);

			return result;
		}

		private IAdoResult GetDataTypes() {
			_adoConnection.Log("ADOConnectionImpl.GetDataTypes()", 5);
			
			// Built once per process; every later connection reuses the same rows.
			if (_dataTypesInfo == null) {
				ValueList dataTypes = new ValueList();

				foreach (Type type in AdoSchemaRestrictions.SupportedTypes()) {
					dataTypes.Add(DataTypeData(type));
				}

				_dataTypesInfo = dataTypes;
			}

			IAdoResult result = GenerateDataTable(AdoSchemaRestrictions.GetDataTypes, _dataTypesInfo);

			return result;
		}

		private IAdoResult GetReservedWords() {
			_adoConnection.Log("ADOConnectionImpl.GetReservedWords()", 5);
			
			// Always an empty result: the list passed in has no rows.
			IAdoResult result = GenerateDataTable(AdoSchemaRestrictions.GetReservedWords, new ValueList());
			return result;
		}

		private IAdoResult GetConnectionProperties() {
			_adoConnection.Log("ADOConnectionImpl.GetConnectionProperties()", 5);
			
			IAdoResult result = CommonQuery("sys_connection_props", null, null, AdoSchemaRestrictions.GetConnectionProperties);

			return result;
		}

		/// <summary>
		/// Combines GROUP BY flags from the sys_sqlinfo text; for example
		/// "NO_RELATION,EQUALS_SELECT" yields Unrelated | ExactMatch, and an empty answer leaves
		/// Unknown.
		/// </summary>
		private int GetGroupByBehavior() {
			AdoGroupBy behavior = AdoGroupBy.Unknown;
			string cues = QueryValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'GROUP_BY'");

			if (cues.Contains("NO_RELATION")) {
				behavior |= AdoGroupBy.Unrelated;
			}

			if (cues.Contains("EQUALS_SELECT")) {
				behavior |= AdoGroupBy.ExactMatch;
			}

			return (int)behavior;
		}

		/// <summary>
		/// Matches by substring, so "LEFT,INNER" yields LeftOuter | Inner and a text containing
		/// "FULL OUTER" sets FullOuter.
		/// </summary>
		private int GetJoinCapabilities() {
			AdoJoinOperators joins = AdoJoinOperators.None;
			string cues = QueryValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'OJ_CAPABILITIES'");

			if (cues.Contains("LEFT")) {
				joins |= AdoJoinOperators.LeftOuter;
			}

			if (cues.Contains("RIGHT")) {
				joins |= AdoJoinOperators.RightOuter;
			}

			if (cues.Contains("FULL")) {
				joins |= AdoJoinOperators.FullOuter;
			}

			if (cues.Contains("INNER")) {
				joins |= AdoJoinOperators.Inner;
			}

			return (int)joins;
		}

		private string GetQuoteOpenChar() {
			return QueryValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
		}

		private string GetQuoteCloseChar() {
			return QueryValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'");
		}

		/// <summary>
		/// Turns in-memory rows into a result: builds "SELECT v1, v2, ... FROM TABLE_EMPTY" over
		/// the View names for the resolver and loads each ValueList as a row.
		/// </summary>
		private AdoQueryResult GenerateDataTable(
			AdoQueryParam[] dataTypes,
			ValueList infoArray) {

			try {
				AdoColumnMetadata[] metadata = new AdoColumnMetadata[dataTypes.Length];

				StringBuilder dataType = new StringBuilder();
				dataType.Append("SELECT ");

				for (int i = 0; i < dataTypes.Length; i++) {
					if (i > 0) 
					{					
						dataType.Append(", ");
					}
					
					dataType.Append(dataTypes[i].View);

					// Each column gets its View name as both name and label, its declared Type,
					// and the type name from AdoSchemaRestrictions; the column layout is fixed by
					// dataTypes.
					metadata[i] = new AdoColumnMetadata(-1, "", "", "", "", "", 
						dataTypes[i].View, dataTypes[i].View, dataTypes[i].Type, 2000, 0, 0, 
						AdoSchemaRestrictions.GetTypeName(dataTypes[i].Type, ""), 
						false, false, false, true, true, false, false, null, null, null);
				}
				dataType.Append(" FROM TABLE_EMPTY");

				SqlStatement statement = SqlStatement.Parse(dataType.ToString());
				statement.GetRoot().SetResolver(new SchemaResolver(_adoConnection, dataTypes));

				AdoCoreResult result = new AdoCoreResult(metadata);

				// Rows are added as given, so each ValueList must hold its values in the same
				// order as dataTypes.
				foreach (ValueList row in infoArray) {
					result.AddRow(row);
				}
				
				return new AdoQueryResult(result, statement.GetSelect(), _adoConnection);
			} catch (Exception e) {
				throw AdoErrorData.mapException(e);
			}
		}

		private ValueList ParamsToDataList(string[] col) {
			ValueList list = new ValueList();

			for (int i = 0; i < col.Length; i++) {
				list.Add(col[i]);
			}

			return list;
		}

		/// <summary>
		/// For params with base "t_name" and view "TABLE_NAME" the output is "t_name as
		/// TABLE_NAME", joined by commas without spaces.
		/// </summary>
		private string BuildColumnList(AdoQueryParam[] parameters) {
			StringBuilder columns = new StringBuilder();

			foreach (AdoQueryParam param in parameters) {
				if (columns.Length != 0) {
					columns.Append(",");
				}

				columns.Append(param.BaseColumnName + " as " + param.View);
			}

			return columns.ToString();
		}

		/// <summary>
		/// Returns, for each name, the index of the metadata entry whose View equals it, or -1;
		/// with several matches the last index wins.
		/// </summary>
		private int[] MapValueToName(AdoQueryParam[] metadata, string[] names) {
			int[] mapping = new int[names.Length];

			for (int i = 0; i < names.Length; i++) {
				mapping[i] = -1;

				for (int j = 0; j < metadata.Length; j++) {
					if (ValueUtil.AreEqual(names[i], metadata[j].View)) {
						mapping[i] = j;
					}
				}
			}

			return mapping;
		}

		/// <summary>
		/// Formats restrictions for logging, e.g. {null, "Orders"} becomes "null,'Orders'".
		/// </summary>
		private string GetStringValues(string[] values) {
			StringBuilder bldr = new StringBuilder();

			foreach (string val in values) {
				if (bldr.Length > 0) {
					bldr.Append(",");
				}

				bldr.Append(((val == null) ? "null" : "'" + val + "'"));
			}

			return bldr.ToString();
		}
		
		/// <summary>
		/// Builds one DataTypes row of 22 positional values; booleans come from string.Concat and
		/// so read "True" or "False".
		/// </summary>
		private ValueList DataTypeData(Type type) {
			ValueList vals = new ValueList();
			
			vals.Add(type.Name);
			vals.Add((int)CoreTypes.GetTypeCode(type));
			vals.Add(null);
			vals.Add(null);
			vals.Add(null);
			vals.Add(type.ToString());
			vals.Add(null);
			vals.Add("TRUE");
			vals.Add(null);
			vals.Add(null);
			// Every type except string gets "True" in this position; string and arrays get "True"
			// two positions later.
			vals.Add(string.Concat("", type != typeof(string)));
			vals.Add(null);
			vals.Add(string.Concat("", (type.IsArray || type == typeof(string))));
			vals.Add(null);
			vals.Add("TRUE");
			vals.Add(string.Concat("", type != typeof(object)));
			vals.Add(null);
			// Only byte, ushort, uint and ulong are flagged here; the two following entries give
			// string a "'" prefix and suffix and every other type null.
			vals.Add(string.Concat("", ((type == typeof(byte) || type == typeof(ushort) ||
				type == typeof(uint) || type == typeof(ulong)))));
			vals.Add((type == typeof(string)) ? "'" : null);
			vals.Add((type == typeof(string)) ? "'" : null);
			vals.Add(null);
			vals.Add(null);
			
			return vals;
		}

		/// <summary>
		/// Builds the fixed list of 15 collection definitions on first use and keeps it in a static
		/// field; the order here is the row order of MetaDataCollections and Restrictions.
		/// </summary>
		private ValueList GetSchemaCollections() {
			if (_dataHolderCollection == null) {
				ValueList collections = new ValueList();

				collections.Add(new AdoSchemaCollection(AdoCollectionName.DataSourceInformation, new AdoRestriction[0]));
				// Only the Tables definition is given a third constructor argument.
				collections.Add(new AdoSchemaCollection(AdoCollectionName.Tables, new AdoRestriction[] {
					new AdoRestriction("Catalog", 0),
					new AdoRestriction("Schema", 1),
					new AdoRestriction("Table", 2),
					new AdoRestriction("TableType", 3)
				}, 3));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.DataTypes, new AdoRestriction[0]));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.ReservedWords, new AdoRestriction[0]));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.ConnectionProperties, new AdoRestriction[0]));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.Columns, new AdoRestriction[] {
					new AdoRestriction("Catalog", 0),
					new AdoRestriction("Schema", 1),
					new AdoRestriction("Table", 2),
					new AdoRestriction("Column", 3)
				}));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.Views, new AdoRestriction[] {
					new AdoRestriction("Catalog", 0),
					new AdoRestriction("Schema", 1),
					new AdoRestriction("Table", 2),
					new AdoRestriction("TableType", 3)
				}));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.ViewColumns, new AdoRestriction[] {
					new AdoRestriction("Catalog", 0),
					new AdoRestriction("Schema", 1),
					new AdoRestriction("Table", 2),
					new AdoRestriction("Column", 3)
				}));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.Procedures, new AdoRestriction[] {
					new AdoRestriction("Catalog", 0),
					new AdoRestriction("Schema", 1),
					new AdoRestriction("Name", 2)
				}));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.ProcedureParameters, new AdoRestriction[] {
					new AdoRestriction("Catalog", 0),
					new AdoRestriction("Schema", 1),
					new AdoRestriction("Name", 2)
				}));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.Indexes, new AdoRestriction[] {
					new AdoRestriction("Catalog", 0),
					new AdoRestriction("Schema", 1),
					new AdoRestriction("Table", 2),
					new AdoRestriction("Name", 3)
				}));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.IndexColumns, new AdoRestriction[] {
					new AdoRestriction("Catalog", 0),
					new AdoRestriction("Schema", 1),
					new AdoRestriction("Table", 2),
					new AdoRestriction("TableUniqueKey", 3),
					new AdoRestriction("Name", 4)
				}));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.Foreign_Keys, new AdoRestriction[] {
					new AdoRestriction("Catalog", 0),
					new AdoRestriction("Schema", 1),
					new AdoRestriction("Table", 2)
				}));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.MetaDataCollections, new AdoRestriction[0]));
				collections.Add(new AdoSchemaCollection(AdoCollectionName.Restrictions, new AdoRestriction[0]));

				_dataHolderCollection = collections;
			}

			return _dataHolderCollection;
		}

		/// <summary>
		/// Each row holds the collection name and its RestrictionCount written twice as text.
		/// </summary>
		private ValueList BuildValueDefs() {
			GetSchemaCollections();

			ValueList valDef = new ValueList();

			IEnumerator enu = _dataHolderCollection.GetEnumerator();

			while (enu.MoveNext()) {
				AdoSchemaCollection schemaDef = (AdoSchemaCollection) enu.Current;
				
				valDef.Add(ParamsToDataList(new string[] {schemaDef.Name, 
					string.Concat(schemaDef.RestrictionCount, ""), 
					string.Concat(schemaDef.RestrictionCount, "")
				}));
			}

			return valDef;
		}

		/// <summary>
		/// Each row holds the collection name, restriction name, default value and number; Columns,
		/// for example, gives four rows with the "Table" row numbered 2.
		/// </summary>
		private ValueList BuildDictionary() {
			GetSchemaCollections();

			ValueList l = new ValueList();

			IEnumerator loopCollectionDefinitions = _dataHolderCollection.GetEnumerator();

			while (loopCollectionDefinitions.MoveNext()) {
				AdoSchemaCollection anDef = (AdoSchemaCollection) loopCollectionDefinitions.Current;
				AdoRestriction[] rDefs = anDef.Restrictions;

				for (int i = 0; i < rDefs.Length; i++) {
					l.Add(ParamsToDataList(new string[] { anDef.Name, rDefs[i].Name, 
						rDefs[i].DefaultValue, string.Concat(rDefs[i].Number, "")}));
				}
			}

			return l;
		}

		/// <summary>
		/// Returns false only for a name that equals one of the connectionless collections ignoring
		/// case; null or unknown names return true.
		/// </summary>
		private static bool RequiresOpenConnection(string collectionName) {
			foreach (string name in _connectionlessCollections) {
				if (string.Equals(name, collectionName, StringComparison.InvariantCultureIgnoreCase)) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Passes runtime messages to the HandleAdoSourceMessage subscriber as an AdoInfo with the
		/// given level; with no subscriber the message is dropped.
		/// </summary>
		void IRuntime.OnSourceMessage(string message, int level) {
			if (HandleAdoSourceMessage != null) {
				HandleAdoSourceMessage(this, new AdoInfo(level, message));
			}
		}

		void IConnection.OnDebug(AdoMessage message) {
			if (AdoMessageDelegate != null) {
				// DynamicInvoke passes (this, message), so the stored delegate must accept exactly
				// those two arguments or the call throws.
				AdoMessageDelegate.DynamicInvoke(new object[] { this, message });
			}
		}

		void IConnection.OnLog(AdoMessage message) {
			if (AdoLoggingDelegate != null) {
				AdoLoggingDelegate.DynamicInvoke(new object[] { this, message });
			}
		}

		public delegate void ConnectionMessageDelegate(object sender, AdoInfo info);
	}
}
