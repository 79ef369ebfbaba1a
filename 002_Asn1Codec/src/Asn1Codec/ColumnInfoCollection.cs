/*
 * Holds column metadata records in a lookup collection keyed by column name, and exposes each
 * record's properties either by position through GetAt or by name through GetByKey. The searches
 * compare table alias, column alias and column name without regard to case, and FindColumn turns a
 * failed search into null instead of an error. FilterColumns builds a new collection that leaves
 * out hidden columns and inactive pseudo columns. It looks up each table's pseudo columns once per
 * call and reuses the result. The two Throw overrides build MIRORELException messages with code
 * SqlException, naming the table of column 0 when the collection has any columns.
 */
namespace Asn1Codec {
	using EvdeFen.Sql;
	using MelmeTro;
	public partial class ColumnInfoCollection : LookupCollection<EvdeFen.Sql.ColumnInfo> {
		public ColumnInfoCollection(EvdeFen.Sql.ColumnInfo[] columns) : base(columns) {
		}
		public ColumnInfoCollection(EvdeFen.Sql.ColumnInfo column) : base(column) {
		}
		/// <summary>
		/// Starting from a zero-length array makes Count() zero, so the Throw overrides fall
		/// through to their single-argument message templates.
		/// </summary>
		public ColumnInfoCollection() : base(new EvdeFen.Sql.ColumnInfo[0]) {
		}
		/// <summary>
		/// Every accessor pair from here on reads one property of a single record, found either by
		/// position (GetAt) or by the column name key (GetByKey), and reads it afresh on each call.
		/// </summary>
		public EvdeFen.Sql.ColumnInfo ColumnAt(int index) {
			return GetAt(index);
		}
		public EvdeFen.Sql.ColumnInfo ColumnByName(string name) {
			return GetByKey(name);
		}
		public string Remove(int index) {
			System.ICloneable value = GetAt(index).GetId();
			return (string) (object) value;
		}
		public string ColumnIdByName(string name) {
			System.Collections.Generic.IEnumerable<char> value = GetByKey(name).GetId();
			return (object) value as string;
		}
		public int OrdinalAt(int index) {
			return GetAt(index).GetOrdinal();
		}
		public int OrdinalByName(string name) {
			return GetByKey(name).GetOrdinal();
		}
		public string CatalogNameAt(int index) {
			System.IComparable value = GetAt(index).GetCatalogName();
			return (object) value as string;
		}
		public string CatalogNameByName(string name) {
			System.IComparable<string> value = GetByKey(name).GetCatalogName();
			return (string) (object) value;
		}
		public string SchemaNameAt(int index) {
			System.IComparable<string> value = GetAt(index).GetSchemaName();
			return (string) (object) value;
		}
		public string SchemaNameByName(string name) {
			return GetByKey(name).GetSchemaName();
		}
		public string TableNameAt(int index) {
			return GetAt(index).GetTableName();
		}
		public string TableNameByName(string name) {
			return GetByKey(name).GetTableName();
		}
		public string ColumnNameAt(int index) {
			System.Collections.Generic.IEnumerable<char> value = GetAt(index).GetColumnName();
			return (string) (object) value;
		}
		public string ColumnNameByName(string name) {
			return GetByKey(name).GetColumnName();
		}
		public string ColumnAliasAt(int index) {
			System.IConvertible value = GetAt(index).GetColumnAlias();
			return (string) (object) value;
		}
		public string ColumnAliasByName(string name) {
			return GetByKey(name).GetColumnAlias();
		}
		public int DataTypeAt(int index) {
			return GetAt(index).GetDataType();
		}
		public int DataTypeByName(string name) {
			return GetByKey(name).GetDataType();
		}
		public string DataTypeNameAt(int index) {
			System.Collections.Generic.IEnumerable<char> value = GetAt(index).GetDataTypeName();
			return (object) value as string;
		}
		public string DataTypeNameByName(string name) {
			System.IComparable<string> value = GetByKey(name).GetDataTypeName();
			return (object) value as string;
		}
		public int ColumnSizeAt(int index) {
			return GetAt(index).GetColumnSize();
		}
		public int ColumnSizeByName(string name) {
			return GetByKey(name).GetColumnSize();
		}
		public int PrecisionAt(int index) {
			return GetAt(index).GetPrecision();
		}
		public int PrecisionByName(string name) {
			return GetByKey(name).GetPrecision();
		}
		public int ScaleAt(int index) {
			return GetAt(index).GetScale();
		}
		public int ScaleByName(string name) {
			return GetByKey(name).GetScale();
		}
		public string DescriptionAt(int index) {
			return GetAt(index).GetDescription();
		}
		public string DescriptionByName(string name) {
			System.IEquatable<string> value = GetByKey(name).GetDescription();
			return (object) value as string;
		}
		public bool IsDbGeneratedAt(int index) {
			return GetAt(index).GetIsDbGenerated();
		}
		public bool IsDbGeneratedByName(string name) {
			return GetByKey(name).GetIsDbGenerated();
		}
		public bool IsOwnedByDbAt(int index) {
			return GetAt(index).GetIsOwnedByDB();
		}
		public bool IsOwnedByDbByName(string name) {
			return GetByKey(name).GetIsOwnedByDB();
		}
		public bool IsHiddenAt(int index) {
			return GetAt(index).GetIsHidden();
		}
		public bool IsHiddenByName(string name) {
			return GetByKey(name).GetIsHidden();
		}
		public bool IsNullableAt(int index) {
			return GetAt(index).GetIsNullable();
		}
		public bool IsNullableByName(string name) {
			return GetByKey(name).GetIsNullable();
		}
		public bool IsReadonlyAt(int index) {
			return GetAt(index).GetIsReadonly();
		}
		public bool IsReadonlyByName(string name) {
			return GetByKey(name).GetIsReadonly();
		}
		public bool IsKeyAt(int index) {
			return GetAt(index).GetIsKey();
		}
		public bool IsKeyByName(string name) {
			return GetByKey(name).GetIsKey();
		}
		public bool IsAutoIncrementAt(int index) {
			return GetAt(index).GetIsAutoIncrement();
		}
		public bool IsAutoIncrementByName(string name) {
			return GetByKey(name).GetIsAutoIncrement();
		}
		public string ReferenceAt(int index) {
			return GetAt(index).GetReference();
		}
		public string ReferenceByName(string name) {
			System.Collections.IEnumerable value = GetByKey(name).GetReference();
			return (string) (object) value;
		}
		/// <summary>
		/// True exactly when FindColumn returns a record, so the alias-or-name rules and the
		/// swallowed lookup errors of SearchIndex apply here too, and any failure reads as false.
		/// </summary>
		public bool HasColumn(string name, string alias) {
			return ! (FindColumn(name, alias) == null);
		}
		/// <summary>
		/// Each branch tests field against a literal property name with StringUtil.ru; a field that
		/// passes none of the tests falls back to the table name instead of failing.
		/// </summary>
		protected internal override string GetFieldValue(EvdeFen.Sql.ColumnInfo column, string field) {
			System.IComparable<string> value;
			if (StringUtil.ru("CatalogName", field)) {
				value = column.GetCatalogName();
			} else if (StringUtil.ru("SchemaName", field)) {
				value = column.GetSchemaName();
			} else if (StringUtil.ru("TableName", field)) {
				value = column.GetTableName();
			} else if (StringUtil.ru("ColumnName", field)) {
				value = column.GetColumnName();
			} else {
				value = column.GetTableName();
			}
			return (string) (object) value;
		}
		/// <summary>
		/// Returns null rather than throwing when nothing matches or the lookup raises an
		/// MIRORELException.
		/// </summary>
		public EvdeFen.Sql.ColumnInfo FindColumn(string name, string alias) {
			// A search that finds nothing gives -1, which yields null here without calling GetAt
			// at all.
			int index = FindIndex(name, alias);
			object error, column;
			try {
				column = index > (- 1) ? GetAt(index) : null;
			} catch (MelmeTro.MIRORELException ex) {
				error = ex;
				column = null;
			}
			return (EvdeFen.Sql.ColumnInfo) column;
		}
		/// <summary>
		/// Passing a null table alias means no column is excluded by table before the alias or name
		/// test.
		/// </summary>
		public int FindIndex(string name, string alias) {
			return SearchIndex(null, name, alias);
		}
		public int SearchIndex(string tableAlias, string name, string alias) {
			try {
				// The alias decides the match only when StringUtil.aR(alias) is false and it
				// differs from name ignoring case: name "ID" with alias "UserId" matches on column
				// alias, but alias "id" equals "ID" ignoring case and so falls back to matching
				// "ID" against column names.
				bool matchAlias = !StringUtil.aR(alias) && !ByteConverter.EqualsOrdinalIgnoreCase(alias, name);
				int index;
				for (index = 0; index < Count(); index++) {
					object column = GetAt(index);
					// When a table alias is given, columns whose own table alias differs from it
					// ignoring case are skipped before any name test.
					if(! (StringUtil.aR(tableAlias))) {
						if(! (ByteConverter.EqualsOrdinalIgnoreCase(tableAlias, ((EvdeFen.Sql.ColumnInfo) column).GetTableAlias()))) {
							continue;
						}
					}
					if(matchAlias) {
						if(ByteConverter.EqualsOrdinalIgnoreCase(alias, ((EvdeFen.Sql.ColumnInfo) column).GetColumnAlias())) {
							return index;
						}
					} else {
						// A null name matches nothing in name mode, so such a search always ends
						// with -1.
						if(! (name == null) && ByteConverter.EqualsOrdinalIgnoreCase(name, (column as EvdeFen.Sql.ColumnInfo).GetColumnName())) {
							return index;
						}
					}
				}
			} catch (System.Exception) {
			}
			// Any exception during the scan is swallowed and reported as -1, the same as no match;
			// when several columns match, the lowest index wins.
			return (- 1);
		}
		public EvdeFen.Sql.ColumnInfo[] GetItemList() {
			System.Array items = Items.ToArray();
			return (EvdeFen.Sql.ColumnInfo[]) (object) items;
		}
		public ColumnInfoCollection FilterColumns(string tableName, bool includeHidden, string pseudoColumns) {
			object result, cache, pseudo, current;
			System.IConvertible table;
			System.Runtime.InteropServices._Exception error;
			LookupCollection<EvdeFen.Sql.ColumnInfo> filtered;
			// An empty string stands in for a null tableName so that a pseudo column with no table
			// name of its own still has a table to be checked against.
			if((tableName == null)) {
				tableName = "";
			}
			result = new TypedList<EvdeFen.Sql.ColumnInfo>();
			try {
				// The cache exists only for this call and maps a normalized table name to that
				// table's pseudo column list, so FilterPseudoColumns runs at most once per
				// normalized table name however many columns share it.
				cache = new TypedHashtable<string, TypedList<ChunkWriter>>();
				object enumerator = Items.GetTypedEnumerator();
				try {
					while(((TypedEnumerator<EvdeFen.Sql.ColumnInfo>) enumerator).MoveNext()) {
						current = (enumerator as TypedEnumerator<EvdeFen.Sql.ColumnInfo>).Current;
						// Only columns whose IsPseudoColumn extra info passes StringUtil.rg go
						// through the pseudo column check; all other columns go straight to the
						// hidden test.
						if(StringUtil.rg(((EvdeFen.Sql.ColumnInfo) current).GetExtraInfo("IsPseudoColumn"), false)) {
							// A pseudo column without its own table name is checked against the
							// caller's tableName.
							table = (((EvdeFen.Sql.ColumnInfo) current).GetTableName() == null ? tableName : (current as EvdeFen.Sql.ColumnInfo).GetTableName());
							if(MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(cache as TypedHashtable<string, TypedList<ChunkWriter>>, MelmeTro.unauth_rst.NormalizeName<string>((object) table as string, 447, 489), 327, 376)) {
								pseudo = (cache as TypedHashtable<string, TypedList<ChunkWriter>>).Get2(MelmeTro.unauth_rst.NormalizeName<string>((object) table as string, 592, 518));
							} else {
								pseudo = SqlMetadataHelper.FilterPseudoColumns(pseudoColumns, (string) (object) table);
								(cache as TypedHashtable<string, TypedList<ChunkWriter>>).Put(MelmeTro.unauth_rst.NormalizeName<string>((object) table as string, 708, 658), (TypedList<ChunkWriter>) pseudo);
							}
							// A pseudo column that HasActivePseudoColumn does not report for its
							// table is dropped whatever includeHidden says.
							if(! SqlMetadataHelper.HasActivePseudoColumn((TypedList<ChunkWriter>) pseudo, (current as EvdeFen.Sql.ColumnInfo).GetColumnName())) {
								continue;
							}
						}
						// Hidden columns are kept only when includeHidden is true, and kept
						// columns stay in the order of Items.
						if(includeHidden || ! (current as EvdeFen.Sql.ColumnInfo).GetIsHidden()) {
							((TypedList<EvdeFen.Sql.ColumnInfo>) result).Add(current as EvdeFen.Sql.ColumnInfo);
						}
					}
				} finally {
					// The enumerator is disposed even when filtering throws, before the outer
					// catch wraps the error.
					if((enumerator as TypedEnumerator<EvdeFen.Sql.ColumnInfo> != null)) {
						((System.IDisposable) (enumerator as TypedEnumerator<EvdeFen.Sql.ColumnInfo>)).Dispose();
					}
				}
			} catch (System.Exception ex) {
				error = ex;
				// Any failure while filtering, whether from the pseudo column lookup or the
				// enumeration, comes out as an MIRORELException with code ConnectionException.
				throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText((object) error as System.Exception));
			}
			// The result is always a new collection; when every column is filtered out it is empty
			// rather than null.
			filtered = new ColumnInfoCollection((result as TypedList<EvdeFen.Sql.ColumnInfo>) .ToArrayOf(typeof (EvdeFen.Sql.ColumnInfo)));
			return (object) filtered as ColumnInfoCollection;
		}
		/// <summary>
		/// Both GetKeyName overloads return an extra info value of one record, located by position
		/// or by column name, and name here is the extra info key, not a column name.
		/// </summary>
		public override string GetKeyName(int index, string name) {
			return GetAt(index).GetExtraInfo(name);
		}
		public override string GetKeyName(string key, string name) {
			System.IComparable value = GetByKey(key).GetExtraInfo(name);
			return (string) (object) value;
		}
		/// <summary>
		/// Both this and GetValuesFor return the extra info names of one record, by position or by
		/// column name.
		/// </summary>
		public override string[] GetKeys(int index, string name) {
			return GetAt(index).ListExtraInfoNames();
		}
		public override string[] GetValuesFor(string key) {
			return GetByKey(key).ListExtraInfoNames();
		}
		/// <summary>
		/// Orders records by column name through SetElement.CompareValues, and when either side is
		/// null the pair counts as equal (0) instead of placing nulls first or last.
		/// </summary>
		public override int Compare(EvdeFen.Sql.ColumnInfo first, EvdeFen.Sql.ColumnInfo second) {
			int result;
			if(! ((first == null) || (second == null))) {
				result = SetElement.CompareValues<string, string>(first.GetColumnName(), second.GetColumnName(), 'ɢ', 512);
			} else {
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Column name, not alias, is the key, so GetByKey and every ByName accessor look records
		/// up by column name.
		/// </summary>
		protected internal override string GetKey(EvdeFen.Sql.ColumnInfo column) {
			System.Collections.Generic.IEnumerable<char> name = column.GetColumnName();
			return (string) (object) name;
		}
		/// <summary>
		/// With at least one column the message template takes a second argument, the table name of
		/// column 0; an empty collection gets only the index, and both paths throw MIRORELException
		/// with code SqlException.
		/// </summary>
		protected internal override void ThrowIndexOutOfRange(int index) {
			object args;
			if(Count() > 0) {
				string code = "SqlException";
				string format = "Invalid column index [{0}] for table '{1}'.";
				args = new object[2];
				(args as object[])[0] = index;
				(args as object[])[1] = TableNameAt(0);
				throw new MelmeTro.MIRORELException(code, ErrorFactory2.a(format, (object[]) args));
			}
			string errorCode = "SqlException";
			string message = "Invalid column index [{0}]";
			args = new object[1];
			((object[]) args)[0] = index;
			throw new MelmeTro.MIRORELException(errorCode, ErrorFactory2.a(message, (object[]) args));
		}
		/// <summary>
		/// Follows the same pattern as ThrowIndexOutOfRange: with columns present the template also
		/// carries the table name of column 0, otherwise only the missing name.
		/// </summary>
		protected internal override void ThrowKeyNotFound(string name) {
			System.Array args;
			if(Count() > 0) {
				string code = "SqlException";
				string format = "Invalid column name '{0}' for table '{1}'.";
				args = new object[2];
				((object[])(object) args)[0] = name;
				((object[])(object) args)[1] = TableNameAt(0);
				throw new MelmeTro.MIRORELException(code, ErrorFactory2.a(format, (object[]) (object) args));
			}
			string errorCode = "SqlException";
			string message = "Invalid column name '{0}'.";
			args = new object[1];
			((object[])(object) args)[0] = name;
			throw new MelmeTro.MIRORELException(errorCode, ErrorFactory2.a(message, (object[]) (object) args));
		}
	}
}
