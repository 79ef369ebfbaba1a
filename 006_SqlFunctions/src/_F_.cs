/*
 * Holds the metadata lists, the stored-procedure commands and the change-script builders that this
 * SQL layer works with. ProcedureInfoList, ParameterInfoList and TableInfoList wrap SearchableList
 * with typed accessors, lookup of a field by name, and ordering by catalog, schema and name.
 * CallableCommand and ExecCommand prepare procedure calls and rename ordinal parameters to the
 * procedure's own parameter names before binding. SyncBlockReader takes parser events and builds
 * SyncBlocks of ChangeRecords, and each record renders parameterised SQL. BulkChangeBuilder groups
 * consecutive records of one kind and table into one statement that reads from a "#Temp" table.
 * EmptyDataReader is a result set with no rows that reports only rows affected and messages.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Builds result sets that sit on an Asn1Codec.FeedElement table, and marks each one open
	/// before handing it out.
	/// </summary>
	class ReaderFactory {
		/// <summary>
		/// Returns a reader over a new, empty table.
		/// </summary>
		public static Binding CreateReader() {
			Asn1Codec.FeedElement memoryDataTable = new Asn1Codec.FeedElement();
			Binding memoryResultSet = new Asn1Codec.AttributeItem(memoryDataTable);
			memoryResultSet.SetOpen(true);
			Binding oresult = memoryResultSet;
			return oresult;
		}
		/// <summary>
		/// Any Binding that is not an Asn1Codec.AttributeItem fails the cast below with an
		/// InvalidCastException before a copy is made.
		/// </summary>
		public static Binding WrapReader(Binding original) {
			Asn1Codec.FeedElement dt = new Asn1Codec.FeedElement();
			// The original must be an Asn1Codec.AttributeItem; its record is copied into a new table, so the
			// wrapper does not share the source's table.
			Asn1Codec.FeedElement msrc = ((Asn1Codec.AttributeItem)original).GetNode();
			dt.CopyFrom(msrc, true);
			Binding mrs = new Asn1Codec.AttributeItem(dt);
			mrs.SetOpen(true);
			Binding oresult = mrs;
			return oresult;
		}
	}

	/// <summary>
	/// The private constructor is the only constructor, so no code outside the class can create an
	/// instance.
	/// </summary>
	internal class StaticUtility {
		private StaticUtility() { }
	}

	/*
	** A collection of SP's or functions.
	*/
	class ProcedureInfoList : SearchableList<SpInfo> {
		public ProcedureInfoList(SpInfo[] cols) : base(cols) { }

		/// <summary>
		/// Goes through base.GetAt because GetAt in this class is redeclared to return a string.
		/// </summary>
		public SpInfo ProcedureAt(int i) {
			return base.GetAt(i);
		}
		/// <summary>
		/// Hides the inherited GetAt with a version that returns the catalog name instead of the
		/// SpInfo. Code here that needs the element calls base.GetAt.
		/// </summary>
		public string GetAt(int i) {
			return base.GetAt(i).GetCatalogName();
		}
		public string SchemaNameAt(int i) {
			return base.GetAt(i).GetSchemaName();
		}
		public string ProcedureNameAt(int i) {
			return base.GetAt(i).GetProcedureName();
		}

		/// <summary>
		/// Returns the extra-info value stored under s for the procedure at index x.
		/// </summary>
		public override string GetColumnName3(int x, string s) {
			return base.GetAt(x).GetExtraInfo(s);
		}

		public override string GetColumnName2(string x, string s) {
			return this.Get(x).GetExtraInfo(s);
		}

		/// <summary>
		/// Ignores s and lists every extra-info name of the procedure at index x.
		/// </summary>
		public override string[] GetColumnNamesAt(int x, string s) {
			return base.GetAt(x).ListExtraInfoNames();
		}

		public override string[] GetColumnNamesFor(String x) {
			return this.Get(x).ListExtraInfoNames();
		}

		/// <summary>
		/// Matches the field name case-insensitively. A name that is not recognised, null included,
		/// falls back to the procedure name, so a lookup on a field such as "Type" still returns a
		/// value.
		/// </summary>
		protected internal override string GetValue(SpInfo info, string fieldName) {
			if (Utilities.EqualsIgnoreCase("CatalogName", fieldName)) {
				return info.GetCatalogName();
			} else if (Utilities.EqualsIgnoreCase("SchemaName", fieldName)) {
				return info.GetSchemaName();
			} else if (Utilities.EqualsIgnoreCase("ProcedureName", fieldName)) {
				return info.GetProcedureName();
			}
			
			return info.GetProcedureName();
		}

		/// <summary>
		/// Orders by catalog, then schema, then procedure name, and returns at the first level that
		/// differs. If either argument is null the result is 0, so a null element ranks equal to
		/// any other.
		/// </summary>
		public override int Compare(SpInfo src, SpInfo dst) {
			if (src != null && dst != null) {
				int compVal = this.CompareNames(src.GetCatalogName(), dst.GetCatalogName());

				if (compVal != 0) {
					return compVal;
				}

				compVal = this.CompareNames(src.GetSchemaName(), dst.GetSchemaName());
				
				if (compVal != 0) {
					return compVal;
				}

				return this.CompareNames(src.GetProcedureName(), dst.GetProcedureName());
			}
			
			return 0;
		}

		/// <summary>
		/// Keys each procedure by its bare name, without catalog or schema, so two procedures that
		/// share a name in different schemas share a key.
		/// </summary>
		protected internal override String GetKey(SpInfo elt) {
			return elt.GetProcedureName();
		}

		/// <summary>
		/// Reports a bad index as a NamedException tagged "SqlException" with the index in the
		/// message.
		/// </summary>
		protected internal override void ThrowIndexOutOfRange(int i) {
			throw new NamedException("SqlException", ErrorFactory.Format("Invalid procedure index [{0}].", new object[] { i }));
		}

		protected internal override void ThrowKeyNotFound(String sp) {
			throw new NamedException("SqlException", ErrorFactory.Format("Invalid procedure name '{0}'", new object[] { sp }));
		}
	}

	/*
	** A collection of parameters for a SP or function.
	*/
	class ParameterInfoList : SearchableList<SpParameterInfo> {
		/// <summary>
		/// Creates an empty list, which the Count checks in the Throw methods below allow for.
		/// </summary>
		public ParameterInfoList()
			: base(new SpParameterInfo[0]) {
		}
		public ParameterInfoList(SpParameterInfo[] cols)
			: base(cols) {
		}

		/// <summary>
		/// Each accessor below resolves the element at index i through GetAt and reads one property
		/// of it.
		/// </summary>
		public SpParameterInfo ParameterAt(int i) {
			return (SpParameterInfo)this.GetAt(i);
		}

		public string IdAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetId();
		}
		public string CatalogNameAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetCatalogName();
		}
		public string SchemaNameAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetSchemaName();
		}

		public string ProcedureNameAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetProcedureName();
		}

		public string ParameterNameAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetParameterName();
		}

		/// <summary>
		/// Returns the numeric data type code exactly as SpParameterInfo stores it.
		/// </summary>
		public int DataTypeAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetDataType();
		}
		public string DataTypeNameAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetDataTypeName();
		}
		public int ColumnSizeAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetColumnSize();
		}

		/// <summary>
		/// Returns the parameter direction code exactly as SpParameterInfo stores it.
		/// </summary>
		public int ParamTypeAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetParamType();
		}

		public int OrdinalAt(int i) {
			return ((SpParameterInfo)this.GetAt(i)).GetOrdinal();
		}

		public override string GetColumnName3(int x, string s) {
			return this.GetAt(x).GetExtraInfo(s);
		}

		public override string GetColumnName2(string x, string s) {
			return this.Get(x).GetExtraInfo(s);
		}

		public override string[] GetColumnNamesAt(int x, string s) {
			return this.GetAt(x).ListExtraInfoNames();
		}

		public override string[] GetColumnNamesFor(String x) {
			return this.Get(x).ListExtraInfoNames();
		}

		/// <summary>
		/// Orders by parameter name alone through string.CompareTo. Catalog, schema and procedure
		/// are not used, and a null argument yields 0.
		/// </summary>
		public override int Compare(SpParameterInfo src, SpParameterInfo dst) {
			if (src != null && dst != null) {
				return src.GetParameterName().CompareTo(dst.GetParameterName());
			}

			return 0;
		}

		/// <summary>
		/// Same mapping as in ProcedureInfoList, with "ColumnName" added for the parameter name.
		/// Unknown fields fall back to the procedure name, not the parameter name.
		/// </summary>
		protected internal override string GetValue(SpParameterInfo info, string fieldName) {
			if (Utilities.EqualsIgnoreCase("CatalogName", fieldName)) {
				return info.GetCatalogName();
			} else if (Utilities.EqualsIgnoreCase("SchemaName", fieldName)) {
				return info.GetSchemaName();
			} else if (Utilities.EqualsIgnoreCase("ProcedureName", fieldName)) {
				return info.GetProcedureName();
			} else if (Utilities.EqualsIgnoreCase("ColumnName", fieldName)) {
				return info.GetParameterName();
			}

			return info.GetProcedureName();
		}

		/// <summary>
		/// Returns a new array of the parameters in list order.
		/// </summary>
		public SpParameterInfo[] ToArray() {
			return this.items.ToArray();
		}

		/// <summary>
		/// Parameters are keyed by their own name, so a keyed lookup takes the name with no
		/// procedure prefix.
		/// </summary>
		protected internal override String GetKey(SpParameterInfo info) {
			return info.GetParameterName();
		}

		/// <summary>
		/// The procedure name is read from the first parameter only when the list is not empty. On
		/// an empty list, ProcedureNameAt(0) would itself be out of range and recurse into this
		/// method.
		/// </summary>
		protected internal override void ThrowIndexOutOfRange(int x) {
			if (this.Count() > 0) {
				throw new NamedException("SqlException", ErrorFactory.Format("Invalid parameter index [{0}] for procedure '{1}'.", new object[] { x, this.ProcedureNameAt(0) }));
			}

			throw new NamedException("SqlException", ErrorFactory.Format("Invalid parameter index [{0}].", new object[] { x }));
		}

		/// <summary>
		/// Uses the same guard as ThrowIndexOutOfRange, adding the procedure name when at least one
		/// parameter is there to supply it.
		/// </summary>
		protected internal override void ThrowKeyNotFound(String sp) {
			if (this.Count() > 0) {
				throw new NamedException("SqlException", ErrorFactory.Format("Invalid parameter name '{0}' for procedure '{1}'", new object[] { sp, this.ProcedureNameAt(0) }));
			}

			throw new NamedException("SqlException", ErrorFactory.Format("Invalid parameter name '{0}'.", new object[] { sp }));
		}
	}

	/// <summary>
	/// Prepares and runs a stored-procedure call. PrepareQuery renames ordinal parameters using the
	/// metadata from ResolveParameters, and then binds them.
	/// </summary>
	class CallableCommand : StatementBase {
		/// <summary>
		/// Filled on the first ResolveParameters call and reused afterwards. Nothing in this class
		/// clears it.
		/// </summary>
		protected internal ParameterInfoList ParameterCache = null;

		/// <summary>
		/// Resolves the target table from the parsed query and fetches its parameter list from the
		/// context once. Failures inside the lookup are rethrown as NamedException
		/// "StoredProcedureStatement" carrying the formatted message. ResolveTable sits outside the
		/// try, so its exceptions pass through unwrapped.
		/// </summary>
		public ParameterInfoList ResolveParameters() {
			if (this.ParameterCache == null) {
				SqlTable table = this.ResolveTable();

				try {
					String catalogName = table.GetCatalog();
					String schema = table.GetSchema();
					String name = table.GetName();

					this.ParameterCache = Context.GetProcedureParameterSet(catalogName, schema, name);
				}
				catch (Exception ex) {
					throw new NamedException("StoredProcedureStatement", ErrorFormatter.GetMessage(ex));
				}
			}

			return this.ParameterCache;
		}

		/// <summary>
		/// Wraps the parsed query and command type in an SQLQuery and hands it, with the current
		/// parameters and behaviour flags, to the context's data access provider.
		/// </summary>
		protected internal override IResultSet CreateResultSet() {
			IDataAccess provider = Context.GetDataAccess();
			SQLQuery sqlQuery = new SQLQuery(this.ParsedQuery, this.GetCommandType());
			
			int behavior = this.GetBehavior();

			IResultSet result = provider.ExecuteQuery(sqlQuery, this.Parameters, behavior);
			
			return result;
		}

		/// <summary>
		/// Refuses to prepare when the "readonly" property is true and the context does not parse
		/// SQL. The property defaults to false when it is absent.
		/// </summary>
		protected internal override void OnPrepare() {
			if (Context.GetBooleanProperty("readonly", false) && !Context.ShouldParseSql()) {
				throw ErrorFactory.Create("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
			}
		}

		/// <summary>
		/// Holds the procedure's parameter metadata. It is fetched only when an ordinal name is
		/// met, and at most once per call.
		/// </summary>
		protected internal override void PrepareQuery() {
			ParameterInfoList spParams = null;

			if (this.Parameters != null) {
				foreach (QueryParameter param in this.Parameters) {
					String paramName = param.GetName();

					if (paramName != null && paramName.Length > 0) {
						// Drops a leading "@", so "@2" and "2" are handled the same.
						if (paramName.StartsWith("@")) {
							paramName = StringUtil.Substring(paramName, 1);
						}

						// if this is an ordinal parameter replace the name with the SPs name
						// according to the specified ordinal.
						int paramOrdinal = -1;

						// Only names that start with 1 to 9 count as ordinals. "@0" or "@name"
						// keep their names. "@2" parses to 2 and is renamed to the procedure's
						// second parameter, at index 1.
						if (paramName.Length > 0 && paramName[0] >= '1' && paramName[0] <= '9') {
							try {
								paramOrdinal = int.Parse(paramName);

								if (spParams == null) {
									spParams = this.ResolveParameters();
								}

								// An ordinal past the end of the procedure's list keeps its
								// original name.
								if (paramOrdinal - 1 < spParams.Count()) {
									param.SetName(spParams.ParameterNameAt(paramOrdinal - 1));
								}
							}
							catch (Exception) {
							}
						}
					}
				}
			}

			// Binds after renaming, so renamed parameters bind under the procedure's names.
			// Preferred date formats come from configuration, with an empty array when none are
			// set.
			SchemaHelper.BindParameters(ParsedQuery, Parameters, MySqlDbOptions.Config.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new String[0]));
		}

		protected internal virtual SqlTable ResolveTable() {
			if (this.ParsedQuery.GetCallable() != null) {
				return this.ParsedQuery.GetStatement().GetTable();
			} else {
				return new SqlTable(this.ParsedQuery.GetOriginal());
			}
		}
	}
	
	/// <summary>
	/// Handles EXEC statements. Parameters are rebuilt from the EXEC column list before the base
	/// class renames and binds them.
	/// </summary>
	sealed class ExecCommand : CallableCommand {
		protected internal override SqlTable ResolveTable() {
			return this.ParsedQuery.GetExec().GetTable();
		}

		/// <summary>
		/// ApplyDateFormats runs before the new parameters are built.
		/// </summary>
		protected internal override void PrepareQuery() {
			this.ApplyDateFormats();
			
			QueryParameterCollection parameters = new QueryParameterCollection();
			QueryParameter mp;
			// Builds one parameter per EXEC column, in column order.
			foreach (SqlColumn column in this.ParsedQuery.GetExec().GetColumns()) {
				String pname = column.GetColumnName();

				if (pname.StartsWith("@")) {
					pname = StringUtil.Substring(pname, 1);
				}

				Object parameterValue;
				// A column that references a query parameter takes that parameter's original
				// value, and a missing parameter stops preparation with a CommandException. Any
				// other column takes its evaluated expression, or null when it has none.
				if (column.IsValueParameter()) {
					String parameterName = ((SqlGeneralColumn)column).GetValueParameterName();
					QueryParameter columnParameter = SchemaHelper.FindParameterByName(this.Parameters, parameterName);

					if (columnParameter == null) {
						throw ErrorFactory.Create("CommandException", "Unable to bind the parameter: {0}.", new object[] { pname });
					}

					parameterValue = columnParameter.GetOriginalValue();
				} else {
					SqlValue valueExpr = ((column.GetValueExpr() != null) ? column.GetValueExpr().Evaluate() : null);
					parameterValue = (valueExpr != null) ? valueExpr.GetOriginalValue() : null;
				}

				mp = new QueryParameter(pname, parameterValue);
				mp.SetPreferredDateFormats(MySqlDbOptions.Config.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new String[0]));
				parameters.Add(mp);
			}

			// Replaces the caller's parameters. base.PrepareQuery then applies ordinal renaming to
			// this new set, so a column written "@1" becomes "1" and is renamed to the procedure's
			// first parameter.
			this.Parameters = parameters;

			base.PrepareQuery();
		}
	}

	class EmptyState {
	}

	/*
	** A collection of tables.
	*/
	class TableInfoList : SearchableList<TableInfo> {
		public TableInfoList(TableInfo[] infos) : base(infos) { }
		public TableInfoList() : base(new TableInfo[0]) { }

		/// <summary>
		/// Each accessor resolves an element through GetAt and casts it to TableInfo.
		/// </summary>
		public TableInfo TableAt(int i) {
			return (TableInfo)this.GetAt(i);
		}

		/// <summary>
		/// Looks the table up by key, which GetKey defines as the bare table name.
		/// </summary>
		public TableInfo TableNamed(string i) {
			return (TableInfo)this.Get(i);
		}

		public string CatalogNameAt(int i) {
			return ((TableInfo)this.GetAt(i)).GetCatalogName();;
		}
		public string SchemaNameAt(int i) {
			return ((TableInfo)this.GetAt(i)).GetSchemaName();
		}
		public string TableNameAt(int i) {
			return ((TableInfo)this.GetAt(i)).GetTableName();
		}

		/// <summary>
		/// Despite its name, returns a new array of all tables in list order rather than a bool.
		/// </summary>
		public TableInfo[] IsEmpty() {
			return this.items.ToArray();
		}

		/*
		** Returns the 'index' corresponding to the specified table name or 
		** -1 if the table wasn't found.
		*/
		public int IndexOfTable(string cName, string scName, string tName) {
			// Builds a probe TableInfo from the three names and scans the list in order, comparing
			// with Compare. The scan is linear, and the first match wins.
			int tcnt = this.Count();
			TableInfo stbl = new TableInfo(cName, scName, tName, null, null, null, false, null);
			
			for (int i = 0; i < tcnt; i++) {
				try {
					TableInfo tbl = this.TableAt(i);

					if (this.Compare(stbl, tbl) == 0) {
						return i;
					}
				}
				catch (Exception) {
				}
			}
			
			return -1;
		}

		public override string GetColumnName3(int x, string s) {
			return this.GetAt(x).GetExtraInfo(s);
		}

		public override string GetColumnName2(String x, string s) {
			return this.Get(x).GetExtraInfo(s);
		}

		public override string[] GetColumnNamesAt(int x, string s) {
			return this.GetAt(x).ListExtraInfoNames();
		}

		public override string[] GetColumnNamesFor(String x) {
			return this.Get(x).ListExtraInfoNames();
		}

		/// <summary>
		/// Orders by catalog, then schema, then table name, in the same way as
		/// ProcedureInfoList.Compare, and returns 0 when either argument is null.
		/// </summary>
		public override int Compare(TableInfo src, TableInfo dst) {
			if (src != null && dst != null) {
				// compare catalog names
				int compVal = this.CompareNames(src.GetCatalogName(), dst.GetCatalogName());

				if (compVal != 0) {
					return compVal;
				}

				// compare schema names
				compVal = this.CompareNames(src.GetSchemaName(), dst.GetSchemaName());
				
				if (compVal != 0) {
					return compVal;
				}

				// compare table names
				return this.CompareNames(src.GetTableName(), dst.GetTableName());
			}
			
			return 0;
		}

		/// <summary>
		/// Tables are keyed by table name only, so TableNamed cannot tell apart tables with the
		/// same name in different schemas.
		/// </summary>
		protected internal override String GetKey(TableInfo elt) {
			return elt.GetTableName();
		}

		/// <summary>
		/// Unknown field names fall back to the table name.
		/// </summary>
		protected internal override string GetValue(TableInfo info, string fieldName) {
			if (Utilities.EqualsIgnoreCase("CatalogName", fieldName)) {
				return info.GetCatalogName();
			} else if (Utilities.EqualsIgnoreCase("SchemaName", fieldName)) {
				return info.GetSchemaName();
			} else if (Utilities.EqualsIgnoreCase("TableName", fieldName)) {
				return info.GetTableName();
			}
			
			return info.GetTableName();
		}

		protected internal override void ThrowIndexOutOfRange(int i) {
			throw new NamedException("SqlException", ErrorFactory.Format("Invalid table index [{0}].", new object[] { i }));
		}

		protected internal override void ThrowKeyNotFound(String tt) {
			throw new NamedException("SqlException", ErrorFactory.Format("Invalid table name '{0}'", new object[] { tt }));
		}
	}

	/// <summary>
	/// Builds SyncBlocks from parser events by tracking where it is in the document through state.
	/// 0 is outside any sync block, 4 is inside sync, 1 is inside before, 2 is inside after, and 3
	/// is inside a table element, where its children are columns. The first structural error is
	/// stored and reported by GetBlocks.
	/// </summary>
	class SyncBlockReader : Asn1Codec.IItemSink {
		private int state = 0;
		private Asn1Codec.XmlParser reader;
		/// <summary>
		/// Once set, both element handlers return at once, so later events are ignored and only the
		/// first error is kept.
		/// </summary>
		private Exception error = null;
		/// <summary>
		/// Points at the BeforeColumns or AfterColumns list of the current record, chosen when its
		/// table element opens.
		/// </summary>
		private ExpressionList<NameValuePair> currentColumns = null;
		private string filePath = null;
		/// <summary>
		/// Name and text of the column element being read. They are reset when a column opens and
		/// stored when it ends.
		/// </summary>
		private string columnName = "";
		private string columnValue = "";
		private ExpressionList<SyncBlock> blocks = new ExpressionList<SyncBlock>();
		private SyncBlock currentBlock = null;

		/// <summary>
		/// Only sets up the parser and remembers the path. GetBlocks does the reading.
		/// </summary>
		public SyncBlockReader(string filePath) {
			reader = new Asn1Codec.XmlParser(this, new Object());
			reader.ResetDocument();
			reader.SetContentCapture(false);

			state = 0;
			this.filePath = filePath;
		}

		/// <summary>
		/// Hands the file path to the parser, then throws any error the handlers recorded.
		/// Otherwise it returns the blocks in document order.
		/// </summary>
		public SyncBlock[] GetBlocks() {
			reader.AppendName(this.filePath);

			if (error != null) {
				throw error;
			}

			return (SyncBlock[])blocks.ToTypedArray(typeof(SyncBlock));
		}

		/// <summary>
		/// Text counts only inside a table element, state 3, where it becomes the current column's
		/// value after XML unescaping. Each text event replaces the value instead of adding to it.
		/// </summary>
		public void OnText(string val) {
			if (state == 3) {
				columnValue = Utilities.UnescapeXml(val);
			}
		}

		public void OnDocumentStart(string val) {
		}

		/// <summary>
		/// Handles the end of an element, which reaches this method through ReadInfoElement. The
		/// local name is taken from the second argument.
		/// </summary>
		public void OnElementBegin(string val, string prefix, string ns, bool b) {
			if (error != null) {
				return;
			}

			string localName = GetLocalName(prefix);
			
			// The end of the column opened last stores its name and collected text as one column
			// of the current record.
			if (state == 3 && StringUtil.AreEqual(localName, columnName)) {
				// save the column name/value
				if (currentColumns != null) {
					currentColumns.Add(new NameValuePair(columnName, columnValue));
				}
			} else if (StringUtil.AreEqual(localName, "after")) {
				// Closing after ends the current record, so the next before or after starts a new
				// ChangeRecord.
				if (this.currentBlock != null) {
					this.currentBlock.Current = null;
				}

				state = 2;
			} else if (StringUtil.AreEqual(localName, "before")) {
				state = 1;
			} else if (StringUtil.AreEqual(localName, "sync")) {
				// Closing sync clears the current block and column list and returns to state 0.
				this.currentBlock = null;
				currentColumns = null;
				state = 0;
			}
		}

		public void OnDocumentEnd(string val) {
		}

		public void OnAttribute(int v1, string v2) {
		}

		public void OnElementEnd(string val, string[] atts) {
		}

		public void OnEvdeFen(string val) {
		}

		public void OnComment(string val) {
		}

		public void OnDeclaration(string val) {
		}

		public void OnAttributeValue(string val, string val2) {
		}

		/// <summary>
		/// Handles the start of an element. The first branch that matches wins: after, before or
		/// sync, then a table element inside before or after, then a column inside a table.
		/// </summary>
		public void OnElementClose(String val, String prefix, String ns, bool b) {
			if (error != null) {
				return;
			}

			string localName = GetLocalName(prefix);
			
			if (StringUtil.AreEqual(localName, "after")) {
				// An after with no before first gets a new record of its own. One that follows a
				// before shares the record that before opened.
				if (this.currentBlock.Current == null) {
					this.currentBlock.Current = this.currentBlock.AddChange();
				}

				state = 2;

				// Looks for an attribute matched case-insensitively as "isupsert", read through
				// GetAttributeValue, whose unescaped GetAttributeName part parses as true. Parse
				// errors on one attribute are skipped, and the search stops at the first match.
				if (!this.currentBlock.Current.IsUpsert) {
					// Handle upsert
					for (int i = 0; i < reader.GetAttributeCount(); i++) {
						try {
							if (Utilities.EqualsIgnoreCase(reader.GetAttributeValue(i), "isupsert") && Utilities.ParseBool(Utilities.UnescapeXml(reader.GetAttributeName(i)), false)) {
								this.currentBlock.Current.IsUpsert = true;
								break;
							}
						}
						catch (Exception) {
						}
					}
				}
			} else if (StringUtil.AreEqual(localName, "before")) {
				// Every before opens a new record, even when an earlier record was never closed by
				// an after.
				this.currentBlock.Current = this.currentBlock.AddChange();
				state = 1;
			} else if (StringUtil.AreEqual(localName, "sync")) {
				// Every sync start adds a new, empty block to the result, and state 4 then rejects
				// any element other than before, after or sync.
				this.currentBlock = new SyncBlock();
				
				blocks.Add(this.currentBlock);
				state = 4;
			} else if (state == 2 || state == 1) {
				// A table element reached with no current record, for example after an after has
				// already closed, is recorded as an error.
				if (this.currentBlock.Current == null) {
					error = new System.Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" + reader.lineNumber + "," + reader.GetPosition() + ").");
				} else {
					ChangeRecord tmngr = this.currentBlock.Current;
					string tbcName = tmngr.TableName;
					
					// The first table element names the record. A later one, for example in the
					// after half, must repeat the same name, or an error is recorded.
					if (tbcName.Length == 0) {
						tmngr.TableName = localName;
					} else if (!StringUtil.AreEqual(tbcName, localName)) {
						error = new System.Exception("The table name does not match. Expected: [" + tbcName + "]. Error Position: (" + reader.lineNumber + "," + reader.GetPosition() + ").");
					}

					currentColumns = (state == 2) ? tmngr.AfterColumns : tmngr.BeforeColumns;

					// Attributes on the table element become columns straight away, with the name
					// from GetAttributeValue and the unescaped value from GetAttributeName.
					for (int i = 0; i < reader.GetAttributeCount(); i++) {
						currentColumns.Add(new NameValuePair(reader.GetAttributeValue(i), Utilities.UnescapeXml(reader.GetAttributeName(i))));
					}

					state = 3;
				}
			} else if (state == 3) {
				columnName = localName;
				columnValue = "";
			} else if (state != 0) {
				// Outside the known structure, any element met in state 4 that is not before,
				// after or sync is an error. Elements in state 0, such as a root element, are
				// ignored.
				error = new Exception("Unexpected element encountered: [" + prefix + "]");
			}
		}
		
		public void OnEndElement(String mo, String val) {
		}

		// The parser's events (Asn1Codec.XmlParser raises them through IItemSink): an element's
		// start comes as OnStartAttribute, its end as ReadInfoElement.
		void Asn1Codec.IItemSink.OnStartElement(string name) { OnDocumentStart(name); }
		void Asn1Codec.IItemSink.OnEndElement(string name) { OnDocumentEnd(name); }
		void Asn1Codec.IItemSink.ReadInfoElement(string name, string prefix, string namespaceUri, bool isEmpty) { OnElementBegin(name, prefix, namespaceUri, isEmpty); }
		void Asn1Codec.IItemSink.OnText(string text) { OnText(text); }
		void Asn1Codec.IItemSink.OnIndexedValue(int index, string value) { OnAttribute(index, value); }
		void Asn1Codec.IItemSink.OnArrayValue(string name, string[] values) { OnElementEnd(name, values); }
		void Asn1Codec.IItemSink.OnComment(string text) { OnComment(text); }
		void Asn1Codec.IItemSink.OnProcessingInstruction(string text) { OnEvdeFen(text); }
		void Asn1Codec.IItemSink.OnDocType(string text) { OnDeclaration(text); }
		void Asn1Codec.IItemSink.OnNamespaceDeclaration(string prefix, string namespaceUri) { OnAttributeValue(prefix, namespaceUri); }
		void Asn1Codec.IItemSink.OnStartAttribute(string name, string prefix, string namespaceUri, bool isEmpty) { OnElementClose(name, prefix, namespaceUri, isEmpty); }
		void Asn1Codec.IItemSink.OnEndAttribute(string name, string value) { OnEndElement(name, value); }

		/// <summary>
		/// Returns the text after the first ':', so "x:Orders" becomes "Orders". A name with no
		/// colon is returned unchanged.
		/// </summary>
		private static string GetLocalName(string localName) {
			string out_LC = localName;
			int split_at;

			if ((split_at = out_LC.IndexOf(':')) > -1) {
				out_LC = (StringUtil.Substring(localName, split_at + 1));
			}

			return out_LC;
		}
	}

	/// <summary>
	/// Holds the ordered ChangeRecords of one sync element. Current is the record the reader is
	/// filling.
	/// </summary>
	class SyncBlock {
		public ChangeRecord Current = null;
		
		private ExpressionList<ChangeRecord> changes = new ExpressionList<ChangeRecord>();

		public int ChangeCount() {
			return this.changes.GetCount();
		}

		public ChangeRecord ChangeAt(int i) {
			return this.changes.GetAt(i);
		}

		/// <summary>
		/// Appends a new, empty record and returns it, so list order follows document order.
		/// </summary>
		public ChangeRecord AddChange() {
			ChangeRecord lrslt = new ChangeRecord();
			this.changes.Add(lrslt);
			return lrslt;
		}
	}
	
	class NameValuePair {
		public string Name;
		public string Value;

		public NameValuePair(String f, String v) {
			this.Name = f;
			this.Value = v;
		}
	}

	/// <summary>
	/// One row change. Before columns identify the row and after columns carry the new values.
	/// Parameters collects the values bound by the SQL built from this record.
	/// </summary>
	class ChangeRecord {
		public string TableName = "";
		public ExpressionList<NameValuePair> BeforeColumns = new ExpressionList<NameValuePair>();
		public ExpressionList<NameValuePair> AfterColumns = new ExpressionList<NameValuePair>();
		public ExpressionList<NameValuePair> Parameters = new ExpressionList<NameValuePair>();
		public bool IsUpsert = false;

		/// <summary>
		/// With isInsert, the record becomes an insert into "Table#Temp" using the after columns,
		/// or the before columns when there are no after columns. Otherwise, before only gives
		/// DELETE, before and after without upsert give UPDATE, and after alone or an upsert gives
		/// INSERT or UPSERT.
		/// </summary>
		public string BuildSql(bool isInsert) {
			if (this.AfterColumns.GetCount() == 0 && this.BeforeColumns.GetCount() == 0) {
				throw new System.Exception("Unable to execute the command. Either 'after' or 'before' element must be presented.");
			}

			if (this.AfterColumns.GetCount() == 0) {
				if (isInsert) {
					return this.BuildTempInsert(false);
				}

				return this.BuildDelete();
			}

			if (isInsert) {
				return this.BuildTempInsert(true);
			}

			if (!this.IsUpsert && this.BeforeColumns.GetCount() != 0) {
				return this.BuildUpdate();
			}

			return this.BuildInsert();
		}
		
		private string BuildUpdate() {
			string where = this.BuildWhere();

			// generate the set clause
			TextBuilder setClause = new TextBuilder();

			using (ItemEnumerator<NameValuePair> afterItems = this.AfterColumns.GetCursor()) {
				while (afterItems.MoveNext()) {
					NameValuePair itm = afterItems.Current;
					String val = itm.Value;
					bool beforeFound = false;

					using (ItemEnumerator<NameValuePair> beforeItems = this.BeforeColumns.GetCursor()) {
						while (beforeItems.MoveNext()) {
							NameValuePair itm2 = beforeItems.Current;

							// Column names match case-sensitively, and the search stops at the
							// first before column with the same name. A column counts as unchanged
							// only when that column's value is equal too.
							if (itm2.Name.Equals(itm.Name)) {
								String val2 = itm2.Value;

								if (val2.Equals(val)) {
									beforeFound = true;
								}
								
								break;
							}
						}
					}

					if (beforeFound) {
						continue;
					}

					if (setClause.GetLength() > 0) {
						setClause.Append(",");
					}

					int vi = this.Parameters.GetCount();
					
					setClause.Append("[").Append(ChangeRecord.EscapeName(ChangeRecord.Quote(itm.Name))).Append("]").Append("=").Append("@_").Append(vi);
					this.Parameters.Add(new NameValuePair("_" + vi, ChangeRecord.Quote(itm.Value)));
				}
			}

			// With every value unchanged, the first after column is set to its own value, so the
			// statement stays valid SQL.
			if (setClause.GetLength() == 0) {
				NameValuePair first = this.AfterColumns.GetAt(0);
				int vi = this.Parameters.GetCount();

				setClause.Append("[").Append(ChangeRecord.EscapeName(ChangeRecord.Quote(first.Name))).Append("]").Append("=").Append("@_").Append(vi);
				this.Parameters.Add(new NameValuePair("_" + vi, ChangeRecord.Quote(first.Value)));
			}

			TextBuilder update = new TextBuilder();

			update.Append("UPDATE ").Append("[").Append(ChangeRecord.EscapeName(this.TableName)).Append("]").Append(" SET ").Append(setClause).Append(" WHERE ").Append(where);
			return update.ToString();
		}

		/// <summary>
		/// Lists every after column with one placeholder each, in column order. The verb is UPSERT
		/// when IsUpsert is set.
		/// </summary>
		private string BuildInsert() {
			// generate the column list
			TextBuilder csv = new TextBuilder();
			TextBuilder pcsv = new TextBuilder();

			using (ItemEnumerator<NameValuePair> afterItems = this.AfterColumns.GetCursor()) {
				while (afterItems.MoveNext()) {
					NameValuePair itm = afterItems.Current;

					if (csv.GetLength() > 0) {
						csv.Append(",");
						pcsv.Append(",");
					}

					int vi = this.Parameters.GetCount();
					
					csv.Append("[").Append(ChangeRecord.EscapeName(ChangeRecord.Quote(itm.Name))).Append("]");
					pcsv.Append("@_").Append(vi);
					this.Parameters.Add(new NameValuePair("_" + vi, ChangeRecord.Quote(itm.Value)));
				}
			}

			TextBuilder inssql = new TextBuilder();

			inssql.Append((this.IsUpsert) ? "UPSERT" : "INSERT").Append(" INTO [").Append(ChangeRecord.EscapeName(this.TableName)).Append("] ").Append("(").Append(csv.ToString()).
				Append(") ").Append("VALUES(").Append(pcsv.ToString()).Append(")");
			
			return inssql.ToString();
		}

		/// <summary>
		/// When s is longer than two characters and starts and ends with a double quote, the slice
		/// from index 1 to s.Length - 1 is returned. A bare pair of quotes, two characters long, is
		/// returned unchanged.
		/// </summary>
		protected internal static string Quote(string s) {
			if (s.Length > 2 && s.StartsWith("\"") && s.EndsWith("\"")) {
				return StringUtil.Slice(s, 1, s.Length - 1);
			}

			return s;
		}

		/// <summary>
		/// Doubles each ']' so the name can sit inside brackets, so "a]b" becomes "a]]b". Null is
		/// returned as null.
		/// </summary>
		private static string EscapeName(string name) {
			return (name == null) ? name : name.Replace("]", "]]");
		}

		/// <summary>
		/// useCmd picks the after columns, and false picks the before columns. The target is the
		/// record's table name with "#Temp" added, inside the brackets.
		/// </summary>
		private string BuildTempInsert(bool useCmd) {
			// generate the column list
			TextBuilder csv = new TextBuilder();
			TextBuilder csv2 = new TextBuilder();
			TextBuilder pcsv = new TextBuilder();
			ExpressionList<NameValuePair> cols = (useCmd) ? this.AfterColumns : this.BeforeColumns;

			using (ItemEnumerator<NameValuePair> colItems = cols.GetCursor()) {
				while (colItems.MoveNext()) {
					NameValuePair itm = colItems.Current;

					if (csv.GetLength() > 0) {
						csv.Append(",");
						pcsv.Append(",");
					}

					csv.Append("[").Append(ChangeRecord.EscapeName(ChangeRecord.Quote(itm.Name))).Append("]");
						
					int vi = this.Parameters.GetCount();
					pcsv.Append("@_").Append(vi);
					this.Parameters.Add(new NameValuePair("_" + vi, ChangeRecord.Quote(itm.Value)));
				}
			}

			TextBuilder inssql = new TextBuilder();

			inssql.Append("INSERT INTO [").Append(ChangeRecord.EscapeName(this.TableName)).Append("#Temp").Append("] ").Append("(").Append(csv.ToString()).
				Append(") ").Append("VALUES(").Append(pcsv.ToString()).Append(")");
			
			return inssql.ToString();
		}

		private string BuildDelete() {
			string where = this.BuildWhere();

			TextBuilder update = new TextBuilder();

			update.Append("DELETE FROM [").Append(ChangeRecord.EscapeName(this.TableName)).Append("] ").Append("WHERE ").Append(where);
			return update.ToString();
		}

		/// <summary>
		/// Joins one equality per before column with AND, each column with its own placeholder.
		/// With no before columns the clause is empty.
		/// </summary>
		private string BuildWhere() {
			TextBuilder whereCol = new TextBuilder();

			using (ItemEnumerator<NameValuePair> beforeItems = this.BeforeColumns.GetCursor()) {
				while (beforeItems.MoveNext()) {
					NameValuePair itm = beforeItems.Current;

					if (whereCol.GetLength() > 0) {
						whereCol.Append(" AND ");
					}

					int vi = this.Parameters.GetCount();
					whereCol.Append("[").Append(ChangeRecord.EscapeName(ChangeRecord.Quote(itm.Name))).Append("]").Append("=").Append("@_").Append(vi);
					this.Parameters.Add(new NameValuePair("_" + vi, ChangeRecord.Quote(itm.Value)));
				}
			}

			return whereCol.ToString();
		}
	}

	/// <summary>
	/// Gathers consecutive ChangeRecords of one change type and table. Each record gets its own
	/// insert into "Table#Temp", with statements and parameter sets kept at matching positions, and
	/// BuildSql gives the single statement that then reads from that temp table.
	/// </summary>
	class BulkChangeBuilder {
        private static int InsertType = 0x1;
		private static int UpdateType = 0x2;
        private static int UpsertType = 0x3;
        private static int DeleteType = 0x4;

		/// <summary>
		/// 0 means no record has been added yet. The other values are the four type constants
		/// above.
		/// </summary>
		private int changeType = 0x0;

		public ExpressionList<string> Statements = new ExpressionList<string>();
		public ExpressionList<ExpressionList<NameValuePair>> ParameterSets = new ExpressionList<ExpressionList<NameValuePair>>();
		public ExpressionList<string> BeforeColumns = new ExpressionList<string>();
        public ExpressionList<string> AfterColumns = new ExpressionList<string>();

		public string TableName = "";

		/// <summary>
		/// Uses the union of after column names gathered from all records, or the before names when
		/// no record had after columns. Names are lower-cased and in first-seen order.
		/// </summary>
		public string BuildSql() {
			ExpressionList<string> cols = (this.AfterColumns.GetCount() == 0) ? this.BeforeColumns : this.AfterColumns;
			TextBuilder collist = new TextBuilder();

			using (ItemEnumerator<string> colItems = cols.GetCursor()) {
				while (colItems.MoveNext()) {
					string col = colItems.Current;

					if (collist.GetLength() > 0) {
						collist.Append(",");
					}
					
					collist.Append("[").Append(BulkChangeBuilder.EscapeName(ChangeRecord.Quote(col))).Append("]");
				}
			}

			// A delete group deletes when any row exists in the temp table, selecting the gathered
			// columns.
			if (this.changeType == DeleteType) {
				TextBuilder ds = new TextBuilder();

				ds.Append("DELETE FROM [").Append(BulkChangeBuilder.EscapeName(TableName)).Append("] WHERE EXISTS (SELECT ");
				ds.Append(collist.ToString()).Append(" FROM [").Append(BulkChangeBuilder.EscapeName(TableName)).Append("#Temp])");

				return ds.ToString();
			} else if (this.changeType == InsertType || this.changeType == UpsertType) {
				TextBuilder ins = new TextBuilder();

				ins.Append((this.changeType == UpsertType) ? "UPSERT" : "INSERT").Append(" INTO [").Append(BulkChangeBuilder.EscapeName(TableName)).Append("] (").Append(collist.ToString()).
					Append(" ) SELECT ");
				ins.Append(collist.ToString()).Append(" FROM [").Append(BulkChangeBuilder.EscapeName(TableName)).Append("#Temp]");

				return ins.ToString();
			} 

			// Update groups fall through to here, and the statement has the same column-list and
			// SELECT shape as the insert.
			TextBuilder upd = new TextBuilder();

			upd.Append("UPDATE ");
			upd.Append("[").Append(BulkChangeBuilder.EscapeName(TableName)).Append("] (").Append(collist.ToString()).Append(" ) SELECT ");

			upd.Append(collist.ToString()).Append(" FROM [").Append(BulkChangeBuilder.EscapeName(TableName)).Append("#Temp]");
			return upd.ToString();
		}

		private static string EscapeName(string name) {
			return (name == null) ? name : name.Replace("]", "]]");
		}
		
		/// <summary>
		/// Starts a new group whenever the next record differs in type or table. Insert T, insert
		/// T, delete T, insert T gives three groups.
		/// </summary>
		public static ExpressionList<BulkChangeBuilder> GroupChanges(SyncBlock comp) {
			ExpressionList<BulkChangeBuilder> ret = new ExpressionList<BulkChangeBuilder>();
			BulkChangeBuilder tmp = null;
			
			for (int i = 0; i < comp.ChangeCount(); i++) {
				ChangeRecord cmd = comp.ChangeAt(i);

				// The first record skips CanGroup. If it is empty, it is rejected by
				// ChangeRecord.BuildSql inside AddRecord instead.
				if (tmp == null || !tmp.CanGroup(cmd)) {
					tmp = new BulkChangeBuilder();
					ret.Add(tmp);
				}
				
				tmp.AddRecord(cmd);
			}

			return ret;
		}

		/// <summary>
		/// An empty builder accepts any record. A used one accepts only the same change type and a
		/// table name that matches case-insensitively.
		/// </summary>
		private bool CanGroup(ChangeRecord cmd) {
			if (cmd.AfterColumns.GetCount() == 0 && cmd.BeforeColumns.GetCount() == 0) {
				throw new System.Exception("Unable to execute the command. Either 'after' or 'before' element must be presented.");
			}

			int ct = this.GetChangeType(cmd);

			if (this.changeType != 0 && this.changeType != ct) {
				return false;
			}

			if (this.changeType == ct && !Utilities.EqualsIgnoreCase(this.TableName, cmd.TableName)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Overwrites the type and table with the record's own, which CanGroup has already checked
		/// to match.
		/// </summary>
		private void AddRecord(ChangeRecord cmd) {
			this.changeType = this.GetChangeType(cmd);
			TableName = cmd.TableName;

			// collect the columns
			for (int i = 0; i < cmd.BeforeColumns.GetCount(); i++) {				
				// Column names are lower-cased before the duplicate check, so "Id" and "id" from
				// different records count as one column.
				string col = Utilities.ToLowerInvariant(cmd.BeforeColumns.GetAt(i).Name);

				if (!this.BeforeColumns.Contains(col)) {
					this.BeforeColumns.Add(col);
				}
			}

			for (int i = 0; i < cmd.AfterColumns.GetCount(); i++) {				
				string col = Utilities.ToLowerInvariant(cmd.AfterColumns.GetAt(i).Name);

				if (!AfterColumns.Contains(col)) {
					AfterColumns.Add(col);
				}
			}

			// generate the sql
			Statements.Add(cmd.BuildSql(true));
			ParameterSets.Add(cmd.Parameters);
		}

		/// <summary>
		/// No after columns means delete, and upsert overrides insert or update. Otherwise, having
		/// before columns decides between update and insert.
		/// </summary>
		private int GetChangeType(ChangeRecord cmd) {
		    if (cmd.AfterColumns.GetCount() == 0) {
		        return DeleteType;
		    }

            if (cmd.IsUpsert) {
                return UpsertType;
            }

		    return (cmd.BeforeColumns.GetCount() == 0) ? InsertType : UpdateType;
		}
	}

	/// <summary>
	/// A result set with no rows. Every move returns false and the row count is 0, and it carries
	/// only rows affected and any messages.
	/// </summary>
	class EmptyDataReader : ResultSetBase {
		/* 
		** This field is set to "-1" if this result set has become invalid. This 
		** occurs when 'Close' is called.
		** 
		** It also holds the number of rows affected by a data manipulation (insert, 
		** update, delete, etc..) command as to differentiate between a result set with 
		** no rows and a valid data manipulation type result set having rows affected.
		*/
		int rowsAffected;
	
		/*
		** Holds the list of messages returned with the result set.
		*/
		ExpressionList<Binding> messages;

		public EmptyDataReader(int rowsAffected) 
			: this(null, rowsAffected) {
		}

		/// <summary>
		/// messages may be null, as with the single-argument constructor, and GetResults then
		/// returns null.
		/// </summary>
		public EmptyDataReader(ExpressionList<Binding> messages, int rowsAffected) {
			this.messages = messages;
			this.rowsAffected = rowsAffected;
		}

		/// <summary>
		/// Copies both the messages and the rows-affected count of another instance.
		/// </summary>
		internal EmptyDataReader(EmptyDataReader l) 
			: this(l.messages, l.rowsAffected) {
		}

		public override void AddNextPageWatcher(INextPageWatcher watcher) {
		}

		public override bool Previous() {
			bool ret = false;

			return ret;
		}

		public override bool Next() {
			bool ret = false;

			return ret;
		}

		public override bool Absolute(int value) {
			bool ret = false;

			return ret;
		}

		/// <summary>
		/// Marks the reader closed by setting rows affected to -1 before the base class closes, so
		/// GetRowsAffected reports -1 afterwards.
		/// </summary>
		public override void Close() {
			rowsAffected = -1;
			base.Close();
		}

		public override int GetRowCount() {
			int ret = 0;

			return ret;
		}

		public override int GetRowsAffected() {
			int ret = rowsAffected;

			return ret;
		}

		/// <summary>
		/// The copy is built from rowsAffected alone, then CopyStateTo copies base-class state into
		/// it.
		/// </summary>
		public override ResultSetBase Duplicate() {
			EmptyDataReader ret = new EmptyDataReader(rowsAffected);
			
			CopyStateTo(ret);

			return ret;
		}

		/// <summary>
		/// Returns the stored messages list as it is, not a copy.
		/// </summary>
		internal ExpressionList<Binding> GetResults() {
			ExpressionList<Binding> ret = messages;

			return ret;
		}
	}	
}
