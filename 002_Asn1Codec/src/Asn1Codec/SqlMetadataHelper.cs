/*
 * Static helpers for SQL metadata. They build table, column, stored-procedure and parameter info
 * objects, add and remove the cache, deleted and temp markers on table names, choose how a table's
 * schema is resolved from .rsd files or the provider, and check query columns against a table. The
 * class keeps no state of its own: the only outside input is configuration read through
 * AppConfig.ConfigReader, and each method works only on its arguments. All three column factory
 * overloads pass through BuildColumnInfo, so the key-column size limits and flag defaults set
 * there apply to every column built here.
 */
using System.Linq;
using System;
using System.Collections.Generic;
namespace Asn1Codec {
    public partial class SqlMetadataHelper {
        public const string TrialVersionLabel = "N/A-Trial Version";
        /// <summary>
        /// ToCacheTableName, ToDeletedTableName and StripTableMarkers use these three markers as
        /// name endings: StripTableMarkers removes exactly the marker's length from the end of the
        /// name, so changing a marker's text also changes how much is cut off.
        /// </summary>
        public const string CacheTablePrefix = "#Cache";
        public const string DeletedTableMarker = "#Deleted";
        public const string TempTableMarker = "#Temp";
        /// <summary>
        /// The text form is the length passed by CreateColumnInfo and CreateColumnInfoWithExtra. It
        /// should stay equal to DefaultStringLength so that both forms describe the same default.
        /// </summary>
        public const string DefaultStringLengthText = "2000";
        public const int DefaultStringLength = 2000;
        public const int DecimalDefaultPrecision = 18;
        public const int DecimalMaxPrecision = 38;
        public const int BinaryPrefixLength = 6;
        /// <summary>
        /// BuildColumnInfo caps string key columns at this size when the MaxPrimaryKeyColumnSize
        /// option is zero or negative.
        /// </summary>
        public const int DefaultKeyColumnSize = 255;
        public const int DefaultMaxColumnSize = 255;
        /// <summary>
        /// CreateSpParameterInfo compares these direction texts ordinally and ignoring case, and it
        /// also accepts INPUT and OUTPUT as long forms.
        /// </summary>
        public const string ParamDirectionIn = "IN";
        public const string ParamDirectionOut = "OUT";
        public const string ParamDirectionInOut = "INOUT";
        public const string SystemTablePrefix = "sys_";
        /// <summary>
        /// IsSystemTable checks names against a fixed list of these constants, not against
        /// SystemTablePrefix, so a name that starts with "sys_" but is not on that list is not
        /// treated as a system table.
        /// </summary>
        public const string TableColumnsTableName = "sys_tablecolumns";
        public const string IndexesTableName = "sys_indexes";
        public const string ConnectProcName = "sys_connect";
        public const string DisconnectProcName = "sys_disconnect";
        public const string TablesTableName = "sys_tables";
        public const string TablesViewsTableName = "sys_tablesviews";
        public const string CallTableName = "sys_call";
        public const string StoredProcsTableName = "sys_sps";
        public const string ProcParamsTableName = "sys_spparams";
        public const string ViewsTableName = "sys_views";
        public const string DataTableName = "sys_data";
        public const string TransactionTableName = "sys_transaction";
        public const string CatalogsTableName = "sys_catalogs";
        public const string SchemasTableName = "sys_schemas";
        public const string ViewColumnsTableName = "sys_viewcolumns";
        public const string ProceduresTableName = "sys_procedures";
        public const string ProcedureParametersTableName = "sys_procedureparameters";
        public const string KeyColumnsTableName = "sys_keycolumns";
        public const string ConnectionPropsTableName = "sys_connection_props";
        public const string ConnectionPropertiesTableName = "sys_connection_properties";
        public const string SqlInfoTableName = "sys_sqlinfo";
        public const string QueryStatsTableName = "sys_querystats";
        public const string IdentityTableName = "sys_identity";
        public const string OptionsTableName = "sys_options";
        public const string RsdExtension = "rsd";
        public const string MirorelExtension = "mirorel";
        public const string SourceCatalogNameColumn = "CatalogName";
        public const string TableCatalogNameColumn = "CatalogName";
        public const string TableSchemaNameColumn = "SchemaName";
        public const string ViewCatalogNameColumn = "CatalogName";
        public const string ViewSchemaNameColumn = "SchemaName";
        public const string TableNameColumn = "TableName";
        public const string TableTypeColumn = "TableType";
        public const string TableDescriptionColumn = "Description";
        public const string IsUpdateableColumn = "IsUpdateable";
        public const string TableIdColumn = "ID";
        public const string IndexCatalogNameColumn = "CatalogName";
        public const string IndexSchemaNameColumn = "SchemaName";
        public const string IndexTableNameColumn = "TableName";
        public const string IndexColumnNameColumn = "ColumnName";
        public const string IndexDataTypeColumn = "DataType";
        public const string IndexDataTypeNameColumn = "DataTypeName";
        public const string IndexLengthColumn = "Length";
        public const string NumericScaleColumn = "NumericScale";
        public const string IsNullableColumn = "IsNullable";
        public const string ColumnDescriptionColumn = "Description";
        public const string OrdinalColumn = "Ordinal";
        public const string IsAutoIncrementColumn = "IsAutoIncrement";
        public const string IsGeneratedColumn = "IsGeneratedColumn";
        public const string IsReadOnlyColumn = "IsReadOnly";
        public const string IsKeyColumn = "IsKey";
        public const string NumericPrecisionColumn = "NumericPrecision";
        public const string IsHiddenColumn = "IsHidden";
        public const string IsOwnedByDbColumn = "IS_OWNED_BY_DB";
        public const string ReferencesColumn = "REFERENCES";
        public const string InternalColumnNameColumn = "INTERNAL_COLUMN_NAME";
        public const string KeyCatalogNameColumn = "CatalogName";
        public const string KeySchemaNameColumn = "SchemaName";
        public const string KeyTableNameColumn = "TableName";
        public const string KeyColumnNameColumn = "ColumnName";
        public const string KeyIsKeyColumn = "IsKey";
        public const string IsForeignKeyColumn = "IsForeignKey";
        public const string PrimaryKeyNameColumn = "PrimaryKeyName";
        public const string ForeignKeyNameColumn = "ForeignKeyName";
        public const string ReferencedCatalogNameColumn = "ReferencedCatalogName";
        public const string ReferencedSchemaNameColumn = "ReferencedSchemaName";
        public const string ReferencedTableNameColumn = "ReferencedTableName";
        public const string ReferencedColumnNameColumn = "ReferencedColumnName";
        public const string KeyIdColumn = "ID";
        public const string ProcCatalogNameColumn = "CatalogName";
        public const string ProcSchemaNameColumn = "SchemaName";
        public const string ProcNameColumn = "ProcedureName";
        public const string ProcDescriptionColumn = "Description";
        public const string ParamIdColumn = "PARAM_ID";
        public const string ParamCatalogNameColumn = "CatalogName";
        public const string ParamSchemaNameColumn = "SchemaName";
        public const string ParamProcedureNameColumn = "ProcedureName";
        public const string ParamColumnNameColumn = "ColumnName";
        public const string ParamDirectionColumn = "Direction";
        public const string ParamDataTypeColumn = "DataType";
        public const string ParamDataTypeNameColumn = "DataTypeName";
        public const string ParamNumericPrecisionColumn = "NumericPrecision";
        public const string ParamLengthColumn = "Length";
        public const string ParamNumericScaleColumn = "NumbericScale";
        public const string ParamIsNullableColumn = "IsNullable";
        public const string ParamDescriptionColumn = "Description";
        public const string ParamOrdinalColumn = "Ordinal";
        public const string PropNameColumn = "Name";
        public const string PropShortDescriptionColumn = "ShortDescription";
        public const string PropTypeColumn = "Type";
        public const string PropValuesColumn = "Values";
        public const string PropDefaultColumn = "Default";
        public const string PropCategoryColumn = "Category";
        public const string PropRequiredColumn = "Required";
        public const string PropValueColumn = "Value";
        public const string PropIsSessionColumn = "IsSessionProperty";
        public const string PropPropertyNameColumn = "PropertyName";
        public const string ConnPropNameColumn = "NAME";
        public const string ConnPropValueColumn = "VALUE";
        public const string ConnNameColumn = "Name";
        public const string ConnValueColumn = "Value";
        public const string ConnIdColumn = "Id";
        public const string ConnectionIdColumn = "ConnectionId";
        public const string StatementSqlColumn = "Sql";
        public const string StatementIsRunningColumn = "IsRunning";
        public const string StatementStartTimeColumn = "StartTime";
        public const string StatementAffectedRowsColumn = "AffectedRows";
        public const string StatementIdColumn = "Id";
        public const string BatchColumn = "Batch";
        public const string OperationColumn = "Operation";
        public const string MessageColumn = "Message";
        public const string StatsCatalogNameColumn = "CatalogName";
        public const string StatsSchemaNameColumn = "SchemaName";
        public const string StatsTableNameColumn = "TableName";
        public const string IndexNameColumn = "IndexName";
        public const string StatsColumnNameColumn = "ColumnName";
        public const string IsUniqueColumn = "IsUnique";
        public const string IsPrimaryColumn = "IsPrimary";
        public const string IndexTypeColumn = "Type";
        public const string SortOrderColumn = "SortOrder";
        public const string OrdinalPositionColumn = "OrdinalPosition";
        public const string PrimaryKeySuffix = "_PRIMARYKEY";
        /// <summary>
        /// Maps the object kind to the type text stored in TableInfo: Table gives "TABLE", View
        /// gives "VIEW", and every other kind falls through to "STORED_PROCEDURE".
        /// </summary>
        public static EvdeFen.Sql.TableInfo CreateTableInfo(string c, string d, string e, CacheObjectKind f, string p, string s, bool z) {
            var ac = f == CacheObjectKind.Table ? "TABLE" : f == CacheObjectKind.View ? "VIEW" : "STORED_PROCEDURE";
            return new EvdeFen.Sql.TableInfo(c, d, e, ac, p, s, z, null);
        }
        /// <summary>
        /// Short form: the integer p becomes BuildColumnInfo's first ColumnInfo argument s, the
        /// length text is fixed at DefaultStringLengthText, and every optional flag and text is set
        /// to false, null or empty.
        /// </summary>
        public static EvdeFen.Sql.ColumnInfo CreateColumnInfo(string c, string d, string e, string f, int p, string s, bool z, bool ac) {
            return BuildColumnInfo(c, d, e, f, DefaultStringLengthText, p, s, z, ac, null, "", "", "", false, null, false, false, null, null);
        }
        /// <summary>
        /// Same as CreateColumnInfo except that ad is passed through as BuildColumnInfo's aj text
        /// argument.
        /// </summary>
        public static EvdeFen.Sql.ColumnInfo CreateColumnInfoWithExtra(string c, string d, string e, string f, int p, string s, bool z, bool ac, string ad) {
            return BuildColumnInfo(c, d, e, f, DefaultStringLengthText, p, s, z, ac, null, ad, "", "", false, null, false, false, null, null);
        }
        /// <summary>
        /// Passes every argument straight through and fixes the last three (aw false, ax null, az
        /// null), so callers of this form can't set them.
        /// </summary>
        public static EvdeFen.Sql.ColumnInfo CreateColumnInfoFull(string c, string d, string e, string f, string p, int s, string z, bool ac, bool ad, string af, string aj, string an, string ap, bool @as, string at, bool av) {
            return BuildColumnInfo(c, d, e, f, p, s, z, ac, ad, af, aj, an, ap, @as, at, av, false, null, null);
        }
        /// <summary>
        /// Builds a ColumnInfo whose name is "[e][f]". The type text z is turned into a type code
        /// and a binary format, and together with p and ap it gives three values from
        /// SchemaInfo2.GetColumnSizes; these three go into the ColumnInfo in array order.
        /// </summary>
        public static EvdeFen.Sql.ColumnInfo BuildColumnInfo(string c, string d, string e, string f, string p, int s, string z, bool ac, bool ad, string af, string aj, string an, string ap, bool @as, string at, bool av, bool aw, string ax, ObjectHashtable az) {
            object bc = new FeedElement();
            MelmeTro.MIRORELItem bd = new AttributeItem((FeedElement)bc);
            ((AttributeItem)(object)bd).SetWritable(true);
            int bf = ResolveTypeCode(z);
            int bp = ParseBinaryFormat(z);
            // The cast below assumes GetColumnSizes returns an int[] with at least three entries;
            // any other array type fails the cast.
            System.Array bs = SchemaInfo2.GetColumnSizes(bf, p, ap);
            int bw = ((int[])(object)bs)[0];
            int bz = ((int[])(object)bs)[1];
            int ca = ((int[])(object)bs)[2];
            // String key columns get their first size value capped. With the option set to 100 and
            // bw 2000, bw becomes 100 and bz is left alone. With the option at 0, bw 2000 and bz
            // 2000, both become 255, because bz is only clamped in the fallback branch.
            if (ac && StringUtil.EqualsIgnoreCase("string", z)) {
                int cb = AppConfig.ConfigReader.GetConfigAsInteger(EvdeFen.Sql.DbOptions.MaxPrimaryKeyColumnSize);
                if (cb > 0) {
                    bw = System.Math.Min(cb, bw);
                } else {
                    bw = System.Math.Min(DefaultKeyColumnSize, bw);
                    if (bz > bw) {
                        bz = bw;
                    }
                }
            }
            // The explicit text af wins when given. Otherwise the flag defaults to the opposite of
            // the key flag ac, so key columns get false and other columns get true.
            var cc = af != null ? execmodel.SelectStatement.ParseBoolFlag<string>(af, 'ȸ', 524) : !ac;
            // When at is given it is parsed as a boolean with false as the fallback. Otherwise the
            // flag is true only when the column is both a key (ac) and ad is set.
            var cd = at != null ? StringUtil.ToBoolean(at, false) : ac && ad;
            return new EvdeFen.Sql.ColumnInfo(s, StringUtil.Format("[{0}][{1}]", new string[] { e, f }), c, d, e, e, f, f, bf, bp, bw, bz, ca, SchemaInfo2.GetSqlTypeName(bf, z), @as, cd, av, cc, ad, ac, aw, aj, ax, az);
        }
        /// <summary>
        /// Catalog d is used if it is non-empty, else c; name f is used if it is non-empty, else e.
        /// Example: ("cat", "", "Orders", "o") gives "[cat][o]", and ("cat", "", "Orders", null)
        /// gives "[cat][Orders]".
        /// </summary>
        public static string BuildQualifiedName(string c, string d, string e, string f) {
            System.IEquatable<string> p = StringUtil.IsNullOrEmpty(d) ? c : d;
            var s = StringUtil.IsNullOrEmpty(f) ? e : f;
            System.IComparable z = StringUtil.Format("[{0}][{1}]", new string[] { (string)(object)p, s });
            return (string)(object)z;
        }
        public static EvdeFen.Sql.SpInfo CreateSpInfo(string c, string d, string e, string f, string p) {
            object s = RowFactory.CreateItem();
            (s as MelmeTro.MIRORELItem).SetAttr("CatalogName", c);
            (s as MelmeTro.MIRORELItem).SetAttr("SchemaName", d);
            ((MelmeTro.MIRORELItem)s).SetAttr("ProcedureName", e);
            ((MelmeTro.MIRORELItem)s).SetAttr("Description", p);
            // The SpInfo is built only from the arguments; p is passed as the description and the
            // last field is null.
            return new EvdeFen.Sql.SpInfo(c, d, e, f, p, null);
        }
        public static EvdeFen.Sql.SpParameterInfo CreateSpParameterInfo(string c, string d, string e, string f, string p, string s, string z, string ac, string ad, int af, ObjectHashtable aj) {
            var an = 0;
            int ap;
            object @as;
            int at, av, aw;
            object ax;
            // The direction code starts at 0 and stays 0 for a null or unrecognised direction. IN
            // or INPUT gives 1, OUT or OUTPUT gives 4, and INOUT gives 2.
            if (p != null) {
                if (ByteConverter.EqualsOrdinalIgnoreCase(p, SqlMetadataHelper.ParamDirectionIn) || ByteConverter.EqualsOrdinalIgnoreCase(p, "INPUT")) {
                    an = 1;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(p, SqlMetadataHelper.ParamDirectionOut) || ByteConverter.EqualsOrdinalIgnoreCase(p, "OUTPUT")) {
                    an = 4;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(p, SqlMetadataHelper.ParamDirectionInOut)) {
                    an = 2;
                } else {
                    an = 0;
                }
            }
            // A null or empty type name is treated as "string" before type resolution, so a
            // parameter with no declared type gets string sizes and a string SQL type name.
            if (StringUtil.IsNullOrEmpty(s)) {
                s = "string";
            }
            ap = ResolveTypeCode(s);
            @as = SchemaInfo2.GetColumnSizes(ap, z, ac);
            at = ((int[])@as)[0];
            av = ((int[])@as)[1];
            aw = ((int[])@as)[2];
            ax = new EvdeFen.Sql.SpParameterInfo(af, MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { 
            "[", 
            c, 
            "][", 
            d, 
            "][", 
            e, 
            "][@", 
            f, 
            "]" }, 592, 589), c, d, e, f, an, ap, at, av, aw, true, SchemaInfo2.GetSqlTypeName(ap, s), ad, aj);
            return (EvdeFen.Sql.SpParameterInfo)ax;
        }
        /// <summary>
        /// Leaves a name that already counts as a cache table unchanged, so calling this twice does
        /// not add the marker twice. Otherwise it returns ConcatPair of the name and "#Cache".
        /// </summary>
        public static string ToCacheTableName(string c) {
            object d;
            if (EvdeFen.Sql.SqlUtilities.IsCacheTable(c)) {
                d = c;
            } else {
                d = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(c, "#Cache", 654, 'ʷ');
            }
            return d as string;
        }
        /// <summary>
        /// Works like ToCacheTableName, using DeletedTableMarker, and leaves a name that already
        /// counts as a deleted table unchanged.
        /// </summary>
        public static string ToDeletedTableName(string c) {
            System.IEquatable<string> d;
            if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(c)) {
                d = c;
            } else {
                d = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(c, SqlMetadataHelper.DeletedTableMarker, 352, 'ř');
            }
            return (string)(object)d;
        }
        /// <summary>
        /// Removes at most one marker, checking cache first, then deleted, then temp, and trims
        /// that marker's length from the end. A name that matches none of them is instead cut
        /// before the configured TableNameDelimiter, when that option is non-empty and found.
        /// </summary>
        public static string StripTableMarkers(string c) {
            System.IConvertible d;
            int e;
            string f;
            if (EvdeFen.Sql.SqlUtilities.IsCacheTable(c)) {
                f = ByteConverter.Substring(c, 0, ValueHelper.MeasureStringLength<string>(c, 153, 140) - SqlMetadataHelper.CacheTablePrefix.Length);
            } else if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(c)) {
                f = ByteConverter.Substring(c, 0, ValueHelper.MeasureStringLength<string>(c, 310, 291) - SqlMetadataHelper.DeletedTableMarker.Length);
            } else if (EvdeFen.Sql.SqlUtilities.IsTempTable(c)) {
                f = ByteConverter.Substring(c, 0, ValueHelper.MeasureStringLength<string>(c, 926, 907) - SqlMetadataHelper.TempTableMarker.Length);
            } else {
                // The option defaults to empty; an empty delimiter leaves the name unchanged.
                d = AppConfig.ConfigReader.GetConfigAsString(EvdeFen.Sql.DbOptions.TableNameDelimiter, "");
                f = c;
                if (!MelmeTro.unauth_rst.StringsEqual<string, string>((string)(object)d, "", 324, 313)) {
                    // Example with delimiter "@": "Orders@v2" is found at index 6 and becomes
                    // "Orders". When IndexOf returns -1 the full name is kept.
                    e = StringIndexer.IndexOf<string, string>(c, (string)(object)d, 673, 721);
                    if (e > -1) {
                        f = ByteConverter.Substring(c, 0, e);
                    }
                }
            }
            return f;
        }
        /// <summary>
        /// Every query column must exist in the table's schema, and the counts must be equal. When
        /// the statement has no named table, the count stays 0, so only an empty column array
        /// matches. Lookup failures are rethrown as MIRORELException.
        /// </summary>
        public static bool ColumnsMatchTable(EvdeFen.Sql.ColumnInfo[] c, ApiServerConnectionBase d, EvdeFen.Sql.SqlQueryStatement e) {
            int f = ((System.Array)c).Length;
            int p = 0;
            // Only a named SqlTable is looked up; any other table object or an empty name leaves p
            // at 0.
            object s = e.GetTable();
            if (s is EvdeFen.Sql.SqlTable && (StringUtil.IsNullOrEmpty((s as EvdeFen.Sql.SqlTable).GetName()) == false)) {
                try {
                    var z = d.FindColumns((s as EvdeFen.Sql.SqlTable).GetCatalog(), ((EvdeFen.Sql.SqlTable)s).GetSchema(), ((EvdeFen.Sql.SqlTable)s).GetName());
                    int ac = 0;
                    // Each query column is checked by name on its own, so duplicates are not
                    // noticed: ["A", "A"] against a table with columns A and B passes, because
                    // both names exist and 2 equals 2.
                    while (ac < f) {
                        if (z.ContainsColumn(c[ac].GetColumnName()) == false) {
                            return false;
                        }
                        ++ac;
                    }
                    // The table's column count is read only after every query column has been
                    // found, and an early false skips the count comparison.
                    p = z.GetCount();
                } catch (Exception ad) {
                    throw new MelmeTro.MIRORELException("CBaserResultSetMetadata", MimeCodecException.GetExceptionText(ad));
                }
            }
            return f == p;
        }
        /// <summary>
        /// Returns true only when a wildcard column is the single column in the list. A wildcard
        /// mixed with other columns raises an error with code 400 instead of returning, and a list
        /// without a wildcard returns false.
        /// </summary>
        public static bool IsWildcardQuery(EvdeFen.Sql.SqlQueryStatement c) {
            var d = c.GetColumns();
            foreach (EvdeFen.Sql.SqlColumn e in d) {
                if (e is EvdeFen.Sql.SqlWildcardColumn) {
                    if (c.GetColumns().Size() > 1) {
                        throw SqlErrors.CreateExceptionWithDetail(400, ErrorFactory2.FormatMessage("'*' must be the only column in the query when used.", new object[] { }));
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Case-insensitive linear search by column name that stops at the first match. An empty
        /// list gives false.
        /// </summary>
        private static bool ContainsColumn(string c, TypedList<EvdeFen.Sql.SqlColumn> d) {
            using(var e = d.GetTypedEnumerator()) { while(e.MoveNext()) { var f = e.Current;
            if (StringUtil.EqualsIgnoreCase(f.GetColumnName(), c)) {
                return true;
            }
            }}
            return false;
        }
        /// <summary>
        /// Decides where a table's schema comes from. A table name that counts as a deleted table
        /// is resolved as Data right away. Next, a per-table "&lt;name&gt;.rsd" script in directory
        /// c, or accepted by the provider's a call, gives Script. After that, sys_tablecolumns.rsd
        /// gives TableColumns, sys_data.rsd gives Data, and Script is the fallback.
        /// </summary>
        public static ResolvedTableKind ResolveTableKind(string c, SqlFunctions.DbProvider d, string e) {
            if (e != null && e.Length > 0 && EvdeFen.Sql.SqlUtilities.IsDeletedTable(e)) {
                return ResolvedTableKind.Data;
            }
            System.Collections.Generic.IEnumerable<char> f = "sys_tablecolumns.rsd";
            System.ICloneable p = StringUtil.CombinePath(c, (string)(object)f);
            if (e != null && e.Length > 0) {
                // Example: table "Orders" with directory "schemas" checks "schemas" combined with
                // "Orders.rsd". If CombinePath throws, z stays empty, the length test skips the
                // file check, and only the provider call decides.
                System.IEquatable<string> s = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(e, ".rsd", 246, 'Ï');
                System.IConvertible z = "";
                try {
                    z = StringUtil.CombinePath(c, (string)(object)s);
                } catch (System.Exception) {
                }
                if ((ValueHelper.MeasureStringLength<string>((string)(object)z, 372, 353) > 0 && StringUtil.FileExists((string)(object)z)) || d.a((string)(object)s)) {
                    return ResolvedTableKind.Script;
                }
            }
            // With a directory, sys_tablecolumns.rsd is looked for on disk first and then through
            // the provider. Without a directory only the provider is asked, and the path p built
            // from the empty directory is never used.
            if (!StringUtil.IsNullOrEmpty(c)) {
                if (StringUtil.FileExists((string)(object)p) || d.a((string)(object)f)) {
                    return ResolvedTableKind.TableColumns;
                } else {
                    if (HasDataFile(c, d)) {
                        return ResolvedTableKind.Data;
                    } else {
                        return ResolvedTableKind.Script;
                    }
                }
            } else {
                if (d.a((string)(object)f)) {
                    return ResolvedTableKind.TableColumns;
                } else {
                    if (HasDataFile(c, d)) {
                        return ResolvedTableKind.Data;
                    } else {
                        return ResolvedTableKind.Script;
                    }
                }
            }
        }
        /// <summary>
        /// sys_data.rsd in directory c counts only when c is non-empty. In every other case the
        /// result comes from the provider's a call on the bare file name.
        /// </summary>
        public static bool HasDataFile(string c, SqlFunctions.DbProvider d) {
            System.IConvertible e = "sys_data.rsd";
            string f = StringUtil.CombinePath(c, (string)(object)e);
            if (StringUtil.IsNullOrEmpty(c) == false && StringUtil.FileExists((string)(object)f)) {
                return true;
            }
            return d.a((string)(object)e);
        }
        /// <summary>
        /// Case-insensitive match against the fixed list of 24 name constants, including the
        /// connect and disconnect procedure names. A null name matches none of them, given that
        /// EqualsIgnoreCase is not true for null.
        /// </summary>
        public static bool IsSystemTable(string c) {
            return StringUtil.EqualsIgnoreCase(SqlMetadataHelper.CatalogsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.SchemasTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.TablesTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.ViewsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.TablesViewsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.TableColumnsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.ViewColumnsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.ProceduresTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.ProcedureParametersTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.KeyColumnsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.ConnectionPropsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.ConnectionPropertiesTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.SqlInfoTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.QueryStatsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.OptionsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.IdentityTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.IndexesTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.CallTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.StoredProcsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.ProcParamsTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.DataTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.TransactionTableName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.ConnectProcName, c) || StringUtil.EqualsIgnoreCase(SqlMetadataHelper.DisconnectProcName, c);
        }
        /// <summary>
        /// Returns a new array of the same length, each slot holding what the element's Clone
        /// returns. A null array or a null element throws, and an empty array gives an empty array.
        /// </summary>
        internal static EvdeFen.Sql.SpParameterInfo[] CloneParameters(EvdeFen.Sql.SpParameterInfo[] c) {
            var d = new EvdeFen.Sql.SpParameterInfo[((System.Array)c).Length];
            for (int e = 0, f = d.Length; e < f; ++e) {
                ((System.Array)d).SetValue(c[e].Clone(), e);
            }
            object p;
            p = d;
            return p as EvdeFen.Sql.SpParameterInfo[];
        }
        /// <summary>
        /// Same copying rule as CloneParameters, for column metadata.
        /// </summary>
        internal static EvdeFen.Sql.ColumnInfo[] CloneColumns(EvdeFen.Sql.ColumnInfo[] c) {
            var d = new EvdeFen.Sql.ColumnInfo[((System.Array)c).Length];
            for (int e = 0, f = d.Length; e < f; ++e) {
                ((System.Array)d).SetValue(c[e].Clone(), e);
            }
            object p;
            p = d;
            return p as EvdeFen.Sql.ColumnInfo[];
        }
        /// <summary>
        /// Same copying rule as CloneParameters, for index metadata.
        /// </summary>
        internal static EvdeFen.Sql.IndexInfo[] CloneIndexes(EvdeFen.Sql.IndexInfo[] c) {
            var d = new EvdeFen.Sql.IndexInfo[((System.Array)c).Length];
            for (int e = 0, f = d.Length; e < f; ++e) {
                ((System.Array)d).SetValue(c[e].Clone(), e);
            }
            object p;
            p = d;
            return p as EvdeFen.Sql.IndexInfo[];
        }
        /// <summary>
        /// Same copying rule as CloneParameters, for schema metadata.
        /// </summary>
        internal static EvdeFen.Sql.SchemaInfo[] CloneSchemas(EvdeFen.Sql.SchemaInfo[] c) {
            var d = new EvdeFen.Sql.SchemaInfo[((System.Array)c).Length];
            for (int e = 0, f = d.Length; e < f; ++e) {
                ((System.Array)d).SetValue(c[e].Clone(), e);
            }
            object p;
            p = d;
            return p as EvdeFen.Sql.SchemaInfo[];
        }
        /// <summary>
        /// Accepts the reference c if it is null or empty, if it is a column of d after qualifier
        /// stripping, or if it matches an entry of e. An entry matches when it is "*", when it ends
        /// in "*" and passes the prefix test below, or when it equals c ignoring case. If nothing
        /// matches it throws a QueryException naming the column and the table f.
        /// </summary>
        public static void ValidateColumnReference(string c, ColumnInfoCollection d, ColumnInfoCollection e, string f) {
            if (c == null || c.Length == 0) {
                return;
            }
            // Matching uses the stripped name, so "o.Total" is compared as "Total", and that
            // stripped name also appears in the error message.
            c = StripColumnQualifier(c);
            if (d.ContainsColumn(c)) {
                return;
            }
            int p;
            for (p = 0; p < e.GetCount(); p++) {
                var s = e.ColumnNameAt(p);
                // Null names in the query column list are skipped instead of being compared.
                if (s == null) {
                    continue;
                }
                if (MelmeTro.unauth_rst.StringsEqual<string, string>("*", s, 175, 210)) {
                    return;
                }
                // For an entry ending in "*", the GetPathPart of the entry, sliced to one
                // character less than the full entry's length, must be a prefix of GetPathPart of
                // the stripped reference.
                if (AuthenticatedAesStream.CheckSuffix<string, string>(s, "*", 384, 447)) {
                    var z = Annotation.SliceText<string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(s, 202, 253), 0, ValueHelper.MeasureStringLength<string>(s, 322, 343) - 1, 510, 'Ƥ');
                    if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(c, 223, 232), (string)(object)z, 600, 624)) {
                        return;
                    }
                }
                if (StringUtil.EqualsIgnoreCase(c, s)) {
                    return;
                }
            }
            string ac = "QueryException";
            string ad = "Unrecognized column [{0}] in query for table [{1}].";
            object[] af = new object[] { 
            c, 
            f };
            throw ErrorFactory2.CreateException(ac, ad, af);
        }
        /// <summary>
        /// A '#' takes precedence: the text before the last '#' is kept and dots are not looked at.
        /// Only without '#' is the text after the last '.' kept. Examples: "a.b#c" gives "a.b",
        /// "Orders.Total" gives "Total", and "Total" stays unchanged.
        /// </summary>
        private static string StripColumnQualifier(string c) {
            int d = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(c, '#', 154, 166);
            System.IComparable e;
            if (d > -1) {
                e = ByteConverter.Substring(c, 0, d);
            } else {
                d = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(c, '.', 699, 647);
                if (d > -1) {
                    e = ByteConverter.SubstringFrom(c, d + 1);
                } else {
                    e = c;
                }
            }
            return (string)(object)e;
        }
    }
}
