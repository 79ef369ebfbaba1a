/*
 * Supplies schema-building helpers around one shared set of integer data-type codes. The static
 * constructor runs first and fills every field: shared formula objects, column-name strings, and
 * ColumnDefinition arrays that lay out the columns of each schema collection, some of them
 * carrying a formula. ToDataTable copies a result set into a DataTable, typing each column through
 * ToClrType and converting date and time values through ToDateTime and ToTimeSpan.
 * BuildColumnSchemaTable turns ColumnInfo metadata into one schema row per column. The length,
 * precision, scale and name lookups translate a type code into sizes and a SQL type name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EvdeFen.Sql;
using Microsoft.Win32;
using SqlFunctions;

namespace SqlFunctions
{
	/// <summary>
	/// Every member is static and the class has no instance fields, so all shared data lives in
	/// fields the static constructor sets.
	/// </summary>
	internal class SchemaHelper2
	{
		/// <summary>
		/// Column-name strings set in the static constructor; RestrictionColumns and
		/// DataTypeSchemaColumns read them while being built, so their assignments must stay ahead
		/// of those arrays.
		/// </summary>
		internal static readonly string TypeNameColumn;
		internal static readonly string ProviderDbTypeColumn;
		internal static readonly string ColumnSizeColumn;
		internal static readonly string CreateFormatColumn;
		internal static readonly string CreateParametersColumn;
		internal static readonly string DataTypeColumn;
		internal static readonly string IsAutoIncrementableColumn;
		internal static readonly string IsBestMatchColumn;
		internal static readonly string IsCaseSensitiveColumn;
		internal static readonly string IsConcurrencyTypeColumn;
		internal static readonly string IsFixedLengthColumn;
		internal static readonly string IsFixedPrecisionScaleColumn;
		internal static readonly string IsLiteralSupportedColumn;
		internal static readonly string IsLongColumn;
		internal static readonly string IsNullableColumn;
		internal static readonly string IsSearchableColumn;
		internal static readonly string IsSearchableWithLikeColumn;
		internal static readonly string IsUnsignedColumn;
		internal static readonly string LiteralPrefixColumn;
		internal static readonly string LiteralSuffixColumn;
		internal static readonly string MaximumScaleColumn;
		internal static readonly string MinimumScaleColumn;
		internal static readonly string CollectionNameColumn;
		internal static readonly string RestrictionNameColumn;
		internal static readonly string RestrictionDefaultColumn;
		internal static readonly string RestrictionNumberColumn;
		/// <summary>
		/// Cache for GetSupportedTypes; the static constructor sets it to null and the first call
		/// fills it.
		/// </summary>
		private static Type[] supportedTypes;
		/// <summary>
		/// Column layouts for the schema collections, each built once in the static constructor.
		/// Entries give a column name, often a SQL text such as a source column, a quoted literal
		/// or a CASE expression, then integers whose last one matches the codes ToClrType maps (16
		/// string, 11 int, 10 short, 3 bool, 1001 Type).
		/// </summary>
		internal static ColumnDefinition[] TableSchemaColumns;
		internal static ColumnDefinition[] ViewSchemaColumns;
		/// <summary>
		/// BuildColumnSchemaTable creates its columns from this array and then writes values by
		/// name, so every name it writes must appear here or the DataRow indexer throws.
		/// </summary>
		internal static ColumnDefinition[] ColumnSchemaColumns;
		internal static ColumnDefinition[] InformationSchemaColumns;
		internal static ColumnDefinition[] ProcedureSchemaColumns;
		internal static ColumnDefinition[] ProcedureParameterColumns;
		internal static ColumnDefinition[] IndexSchemaColumns;
		internal static ColumnDefinition[] IndexColumnSchemaColumns;
		internal static ColumnDefinition[] ForeignKeySchemaColumns;
		internal static ColumnDefinition[] MetaDataCollectionColumns;
		internal static ColumnDefinition[] RestrictionColumns;
		internal static ColumnDefinition[] DataSourceInfoColumns;
		internal static ColumnDefinition[] ReservedWordColumns;
		internal static ColumnDefinition[] DataTypeSchemaColumns;
		/// <summary>
		/// InformationSchemaColumns plus a trailing VIEW_NAME column, assembled at the very end of
		/// the static constructor.
		/// </summary>
		internal static ColumnDefinition[] ColumnSchemaWithViewName;
		internal static ColumnDefinition[] ColumnMetaColumns;

		/// <summary>
		/// Builds the array on the first call and stores it; later calls return that same instance,
		/// so a caller that writes into it changes what every other caller sees.
		/// </summary>
		internal static Type[] GetSupportedTypes()
		{
			Type[] array;
			if (SchemaHelper2.supportedTypes != null)
			{
				array = SchemaHelper2.supportedTypes;
			}
			else
			{
				// Seventeen entries in a fixed order: the integer types from byte to ulong paired
				// by width, then float, double, decimal, DateTime, Guid, string, object, bool and
				// TimeSpan.
				array = new Type[17];
				array[0] = typeof(byte);
				array[1] = typeof(sbyte);
				array[2] = typeof(short);
				array[3] = typeof(ushort);
				array[4] = typeof(int);
				array[5] = typeof(uint);
				array[6] = typeof(long);
				array[7] = typeof(ulong);
				array[8] = typeof(float);
				array[9] = typeof(double);
				array[10] = typeof(decimal);
				array[11] = typeof(DateTime);
				array[12] = typeof(Guid);
				array[13] = typeof(string);
				array[14] = typeof(object);
				array[15] = typeof(bool);
				array[16] = typeof(TimeSpan);
				SchemaHelper2.supportedTypes = array;
			}
			return array;
		}

		/// <summary>
		/// Reads one value of column p from e, returning null when e is not an IResultSet or has no
		/// column of that name. ParameterModeFormula and TableTypeFormula pass their Evaluate
		/// argument as e.
		/// </summary>
		internal static object GetColumnValue(object e, string p, int r)
		{
			object obj;
			if (e is EvdeFen.Sql.IResultSet)
			{
				// A new ColumnInfoCollection is wrapped around the metadata on every call, so
				// repeated lookups repeat the name search; -1 or below means no match.
				int num = new ColumnInfoCollection(((EvdeFen.Sql.IResultSet)e).GetMetadata()).FindColumnIndex(p, null);
				if (num > -1)
				{
					// r is handed to GetValue as its second argument unchanged; both formulas
					// shown pass 16 here.
					obj = ((EvdeFen.Sql.IResultSet)e).GetValue(num, r);
				}
				else
				{
					obj = null;
				}
			}
			else
			{
				obj = null;
			}
			return obj;
		}

		/// <summary>
		/// Builds a DataTable named p with one column per metadata entry, named by the column alias
		/// and typed by ToClrType of its data type. Rows are then copied while Next returns true,
		/// so e is left past its last row.
		/// </summary>
		internal static DataTable ToDataTable(IResultSet e, string p)
		{
			DataTable dataTable = new DataTable();
			dataTable.TableName = p;
			ColumnInfo[] metadata = e.GetMetadata();
			// Keeps each column's type code by position so the row loop can pick a conversion
			// without reading the metadata again.
			int[] array = new int[metadata.Length];
			for (int i = 0; i < metadata.Length; i++)
			{
				string text = metadata[i].GetColumnAlias();
				int dataType = metadata[i].GetDataType();
				array[i] = dataType;
				// ToClrType throws for codes it does not map, so one column of such a type aborts
				// the whole copy; two columns with the same alias make Columns.Add throw a
				// DuplicateNameException.
				dataTable.Columns.Add(text, SchemaHelper2.ToClrType(dataType));
			}
			int count = dataTable.Columns.Count;
			// An empty result set yields a table that has all its columns and no rows.
			while (e.Next())
			{
				// A fresh array for each row, because Rows.Add takes the values in column order.
				object[] array2 = new object[count];
				for (int j = 0; j < count; j++)
				{
					object value = e.GetValue(j);
					if (value == null)
					{
						array2[j] = null;
					}
					else
					{
						// Codes 5 and 6, both DateTime in ToClrType, go through ToDateTime and
						// code 17 goes through ToTimeSpan, so the stored value fits the column
						// type; all other values are stored as returned.
						switch (array[j])
						{
						case 5:
						case 6:
							array2[j] = SchemaHelper2.ToDateTime(value);
							break;
						case 17:
							array2[j] = SchemaHelper2.ToTimeSpan(value);
							break;
						default:
							array2[j] = value;
							break;
						}
					}
				}
				dataTable.Rows.Add(array2);
			}
			return dataTable;
		}

		/// <summary>
		/// Builds a schema table with one row per ColumnInfo, laid out by ColumnSchemaColumns and
		/// keyed on Id. A null e returns a table that has only its name and no columns, while an
		/// empty array returns the full column layout with no rows.
		/// </summary>
		internal static DataTable BuildColumnSchemaTable(ColumnInfo[] e, string p)
		{
			DataTable dataTable = new DataTable();
			dataTable.TableName = p;
			DataTable result;
			if (e == null)
			{
				result = dataTable;
			}
			else
			{
				for (int i = 0; i < SchemaHelper2.ColumnSchemaColumns.Length; i++)
				{
					ColumnDefinition definition = SchemaHelper2.ColumnSchemaColumns[i];
					string name = definition.Name;
					// The two type-holding columns are forced to typeof(Type) by name, whatever
					// code their definitions carry.
					bool isTypeColumn = name.Equals("SystemDataType", StringComparison.InvariantCultureIgnoreCase) || name.Equals("DataType", StringComparison.InvariantCultureIgnoreCase);
					if (isTypeColumn)
					{
						dataTable.Columns.Add(name, typeof(Type));
					}
					else
					{
						// The definition's Precision value is used as the type code here, so it
						// must be a code ToClrType accepts or this throws.
						dataTable.Columns.Add(definition.Name, SchemaHelper2.ToClrType(definition.Precision));
					}
				}
				// With Id as primary key, Rows.Add throws a ConstraintException when two
				// ColumnInfo entries report the same Id.
				dataTable.PrimaryKey = new DataColumn[]
				{
					dataTable.Columns["Id"]
				};
				for (int i = 0; i < e.Length; i++)
				{
					DataRow dataRow = dataTable.NewRow();
					ColumnInfo column = e[i];
					// Several outputs share a source: the ordinal fills ColumnOrdinal, Ordinal and
					// ORDINAL_POSITION; the alias fills ColumnName and COLUMN_NAME; IsKey fills
					// IsKey and IsUnique; IsNullable fills IsNullable and AllowDBNull.
					dataRow["Id"] = column.GetId();
					dataRow["ColumnName"] = column.GetColumnAlias();
					dataRow["ColumnOrdinal"] = column.GetOrdinal();
					dataRow["Ordinal"] = column.GetOrdinal();
					dataRow["TableName"] = column.GetTableAlias();
					// Fixed values: the server name is empty, and IsLong, IsRowVersion and
					// IsExpression get the text FALSE.
					dataRow["BaseServerName"] = "";
					dataRow["BaseSchemaName"] = column.GetSchemaName();
					dataRow["BaseCatalogName"] = column.GetCatalogName();
					dataRow["BaseTableName"] = column.GetTableName();
					dataRow["BaseColumnName"] = column.GetColumnName();
					dataRow["IsDBGenerated"] = column.GetIsDbGenerated();
					dataRow["ColumnSize"] = column.GetColumnSize();
					dataRow["IsLong"] = "FALSE";
					dataRow["IsKey"] = column.GetIsKey();
					dataRow["IsRowVersion"] = "FALSE";
					dataRow["SystemDataType"] = SchemaHelper2.ToClrType(column.GetDataType());
					dataRow["DataType"] = SchemaHelper2.ToClrType(column.GetDataType());
					dataRow["IsNullable"] = column.GetIsNullable();
					dataRow["IsExpression"] = "FALSE";
					dataRow["IsHidden"] = column.GetIsHidden();
					dataRow["IsReadOnly"] = column.GetIsReadonly();
					dataRow["Description"] = column.GetDescription();
					dataRow["IsAutoIncrement"] = column.GetIsAutoIncrement();
					dataRow["IsUnique"] = column.GetIsKey();
					dataRow["NonVersionedProviderType"] = column.GetDataType();
					dataRow["AllowDBNull"] = column.GetIsNullable();
					// The provider type is parsed from the column's ProviderType extra info, with
					// the column's data type code given as ParseInt's second argument.
					int num = Utilities.ParseInt(column.GetExtraInfo("ProviderType"), column.GetDataType());
					dataRow["ProviderType"] = num;
					dataRow["NumericScale"] = column.GetScale();
					dataRow["NumericPrecision"] = column.GetPrecision();
					dataRow["CompactDataType"] = column.GetDataType();
					dataRow["CompactDataType"] = column.GetDataType();
					// Ordinals here are zero-based while ORDINAL_POSITION is one-based, so ordinal
					// 0 is written as 1.
					dataRow["ORDINAL_POSITION"] = column.GetOrdinal() + 1;
					dataRow["TABLE_NAME"] = column.GetTableAlias();
					dataRow["COLUMN_NAME"] = column.GetColumnAlias();
					dataTable.Rows.Add(dataRow);
				}
				result = dataTable;
			}
			return result;
		}

		/// <summary>
		/// Maps a data-type code to the CLR type used for DataTable columns; codes 5 and 6 share
		/// DateTime, -99 maps to object and 1001 to Type.
		/// </summary>
		public static Type ToClrType(int e)
		{
			Type result;
			switch (e)
			{
			case -99:
				result = typeof(object);
				break;
			case 1:
				result = typeof(byte[]);
				break;
			case 2:
				result = typeof(byte);
				break;
			case 3:
				result = typeof(bool);
				break;
			case 5:
				result = typeof(DateTime);
				break;
			case 6:
				result = typeof(DateTime);
				break;
			case 7:
				result = typeof(decimal);
				break;
			case 8:
				result = typeof(double);
				break;
			case 9:
				result = typeof(Guid);
				break;
			case 10:
				result = typeof(short);
				break;
			case 11:
				result = typeof(int);
				break;
			case 12:
				result = typeof(long);
				break;
			case 15:
				result = typeof(float);
				break;
			case 16:
				result = typeof(string);
				break;
			case 17:
				result = typeof(TimeSpan);
				break;
			case 1001:
				result = typeof(Type);
				break;
			default:
				// Any code not listed, such as 4, 13 or 14, throws a SystemException instead of
				// falling back to a default type.
				throw new SystemException(ErrorFactory.f("Invalid data type"));
			}
			return result;
		}

		/// <summary>
		/// Returns { length, precision, scale } for type code e, where p and r are optional length
		/// and scale texts and a null or empty text means the per-type default. Code 7 with no
		/// texts gives length 38, precision 38 and scale 6; code 11 with length text "11" gives
		/// length 11, precision 10 and default scale 0.
		/// </summary>
		public static int[] GetColumnLengths(int e, string p, string r)
		{
			int num;
			int num2;
			int num3;
			if (p == null || p.Length <= 0)
			{
				num = SchemaHelper2.GetDefaultLength(e);
				num2 = SchemaHelper2.GetPrecision(e, num);
			}
			else
			{
				// An explicit length is kept as the length, and the precision is derived from it
				// through AdjustLength rather than taken from GetPrecision.
				num = SchemaHelper.ParseInt(p);
				num2 = SchemaHelper2.AdjustLength(e, num);
			}
			if (r == null || r.Length <= 0)
			{
				num3 = SchemaHelper2.GetDefaultScale(e);
			}
			else
			{
				num3 = SchemaHelper.ParseInt(r);
			}
			// Scale never exceeds precision: code 3 with scale text "5" has precision 1, so the
			// scale becomes 1.
			num3 = Math.Min(num2, num3);
			return new int[]
			{
				num,
				num2,
				num3
			};
		}

		/// <summary>
		/// Default length per type code, used when no length text is given; codes not listed here,
		/// including 1, 2, 9 and 15, get 2000.
		/// </summary>
		public static int GetDefaultLength(int e)
		{
			int result;
			switch (e)
			{
			case 3:
				result = 1;
				break;
			case 5:
				result = 10;
				break;
			case 6:
				result = 16;
				break;
			case 7:
				result = 38;
				break;
			case 8:
				result = 22;
				break;
			case 10:
				result = 6;
				break;
			case 11:
				result = 11;
				break;
			case 12:
				result = 20;
				break;
			case 16:
				result = 2000;
				break;
			case 17:
				result = 16;
				break;
			default:
				result = 2000;
				break;
			}
			return result;
		}

		/// <summary>
		/// Default precision per type code; for 10, 11 and 12 it is one less than
		/// GetDefaultLength's value (5 against 6, 10 against 11, 19 against 20), the same gap
		/// AdjustLength applies to an explicit length.
		/// </summary>
		public static int GetPrecision(int e, int p)
		{
			int result;
			switch (e)
			{
			case 3:
				result = 1;
				break;
			case 5:
				result = 10;
				break;
			case 6:
				result = 8;
				break;
			case 7:
				// Echoes the length passed in; from GetColumnLengths that is always 38, since
				// GetPrecision is only reached when no length text was given.
				result = p;
				break;
			case 8:
				result = 15;
				break;
			case 10:
				result = 5;
				break;
			case 11:
				result = 10;
				break;
			case 12:
				result = 19;
				break;
			case 15:
				result = 7;
				break;
			case 16:
				result = 255;
				break;
			case 17:
				result = 16;
				break;
			default:
				result = 255;
				break;
			}
			return result;
		}

		/// <summary>
		/// Turns an explicit length into a precision: codes 10, 11 and 12 lose one position, so
		/// length 20 for code 12 gives precision 19, and other codes keep the length.
		/// </summary>
		public static int AdjustLength(int e, int p)
		{
			int result;
			switch (e)
			{
			case 10:
			case 11:
			case 12:
				result = p - 1;
				break;
			default:
				result = p;
				break;
			}
			return result;
		}

		/// <summary>
		/// Default scale when no scale text is given: 6 for code 7, 7 for code 17, and 0 for every
		/// other code, listed or not.
		/// </summary>
		public static int GetDefaultScale(int e)
		{
			int result;
			switch (e)
			{
			case 3:
			case 5:
			case 6:
			case 8:
			case 10:
			case 11:
			case 12:
				result = 0;
				break;
			case 7:
				result = 6;
				break;
			case 17:
				result = 7;
				break;
			default:
				result = 0;
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns the SQL type name for a code, or p unchanged for codes without one, such as -99
		/// and 1001.
		/// </summary>
		public static string ToSqlTypeName(int e, string p)
		{
			string result;
			switch (e)
			{
			case 1:
				result = "binary";
				break;
			case 2:
				result = "tinyint";
				break;
			case 3:
				result = "bool";
				break;
			case 5:
				result = "date";
				break;
			case 6:
				result = "datetime";
				break;
			case 7:
				result = "decimal";
				break;
			case 8:
				result = "real";
				break;
			case 9:
				result = "uuid";
				break;
			case 10:
				result = "smallint";
				break;
			case 11:
				result = "int";
				break;
			case 12:
				result = "bigint";
				break;
			case 15:
				result = "float";
				break;
			case 16:
				result = "varchar";
				break;
			case 17:
				result = "time";
				break;
			default:
				result = p;
				break;
			}
			return result;
		}

		/// <summary>
		/// Converts a DateValue or DateTime to DateTime; a DateValue whose result has Unspecified
		/// kind is marked Local without shifting its clock value, while a DateTime argument keeps
		/// its kind.
		/// </summary>
		public static DateTime ToDateTime(object e)
		{
			DateTime dateTime;
			if (e is DateValue)
			{
				DateTime dateTime2 = ((DateValue)e).ToDateTime();
				if (dateTime2.Kind == DateTimeKind.Unspecified)
				{
					dateTime2 = DateTime.SpecifyKind(dateTime2, DateTimeKind.Local);
				}
				dateTime = dateTime2;
			}
			else if (e is DateTime)
			{
				dateTime = (DateTime)e;
			}
			else
			{
				// Any other input, null included, yields new DateTime(0L), which equals
				// DateTime.MinValue.
				dateTime = new DateTime(0L);
			}
			return dateTime;
		}

		/// <summary>
		/// Converts a DateValue or TimeSpan to TimeSpan, returning TimeSpan.Zero for any other
		/// input, null included.
		/// </summary>
		public static TimeSpan ToTimeSpan(object e)
		{
			TimeSpan timeSpan;
			if (e is DateValue)
			{
				DateValue dateValue = (DateValue)e;
				// The span is the DateValue's ticks minus a fixed tick count, so a date at exactly
				// that count gives zero and an earlier date gives a negative span.
				timeSpan = new TimeSpan(dateValue.ToDateTime().Ticks - 621355968000000000L);
			}
			else if (e is TimeSpan)
			{
				timeSpan = (TimeSpan)e;
			}
			else
			{
				timeSpan = TimeSpan.Zero;
			}
			return timeSpan;
		}

		/// <summary>
		/// Builds a Guid from a 16-byte array or from text; arrays of any other length and any
		/// other input return default(Guid).
		/// </summary>
		public static Guid ToGuid(object e)
		{
			Guid result;
			if (e is byte[] && ((byte[])e).Length == 16)
			{
				// The first eight bytes are read as big-endian fields: bytes 0 to 3 form data1,
				// bytes 4 and 5 data2, bytes 6 and 7 data3, and bytes 8 to 15 are copied as they
				// are.
				int data1 = ((byte[])e)[0] << 24 | ((byte[])e)[1] << 16 | ((byte[])e)[2] << 8 | ((byte[])e)[3];
				int data2 = ((byte[])e)[4] << 8 | ((byte[])e)[5];
				int data3 = ((byte[])e)[6] << 8 | ((byte[])e)[7];
				byte[] array = new byte[8];
				Array.Copy((byte[])e, 8, array, 0, 8);
				// Bytes 00 11 22 33 44 55 66 77 88 99 AA BB CC DD EE FF give data1 0x00112233,
				// data2 0x4455 and data3 0x6677, so the Guid's text reads
				// 00112233-4455-6677-8899-aabbccddeeff, in the same order as the array.
				result = new Guid(data1, (short)data2, (short)data3, array);
			}
			else if (e is string)
			{
				// Text goes through the Guid(string) constructor, which throws a FormatException
				// for text it cannot parse.
				result = new Guid((string)e);
			}
			else
			{
				result = default(Guid);
			}
			return result;
		}

		/// <summary>
		/// Formula instances created once in the static constructor; the same field is passed to
		/// every ColumnDefinition that uses it, for example charSetFormula to both the information
		/// schema and procedure parameter layouts.
		/// </summary>
		private static IFormula parameterModeFormula;

		private static IFormula tableTypeFormula;

		private static IFormula precisionFormula;

		private static IFormula scaleFormula;

		private static IFormula defaultPrecisionFormula;

		private static IFormula sqlPrecisionFormula;

		private static IFormula sqlScaleFormula;

		private static IFormula defaultSqlPrecisionFormula;

		private static IFormula lengthFormula;

		private static IFormula charSetFormula;

		internal static OrdinalComparer DefaultFormula;

		internal static string SchemaTableName;

		/// <summary>
		/// Order matters here: formula fields and column-name strings are assigned before the
		/// arrays that read them, and InformationSchemaColumns before the copy made at the end;
		/// moving an array above its inputs would build it from nulls.
		/// </summary>
		static SchemaHelper2()
		{
			SchemaHelper2.parameterModeFormula = new Asn1Codec.ParameterDirectionFormula();
			SchemaHelper2.tableTypeFormula = new Asn1Codec.TableTypeFormula();
			SchemaHelper2.precisionFormula = new PrecisionFormula();
			SchemaHelper2.scaleFormula = new ScaleFormula();
			SchemaHelper2.defaultPrecisionFormula = new DefaultPrecisionFormula();
			SchemaHelper2.sqlPrecisionFormula = new SqlPrecisionFormula();
			SchemaHelper2.sqlScaleFormula = new SqlScaleFormula();
			SchemaHelper2.defaultSqlPrecisionFormula = new DefaultSqlPrecisionFormula();
			SchemaHelper2.lengthFormula = new LengthFormula();
			SchemaHelper2.charSetFormula = new CharSetFormula();
			SchemaHelper2.DefaultFormula = new OrdinalComparer();
			SchemaHelper2.SchemaTableName = "SchemaTable";
			SchemaHelper2.TypeNameColumn = "TypeName";
			SchemaHelper2.ProviderDbTypeColumn = "ProviderDbType";
			SchemaHelper2.ColumnSizeColumn = "ColumnSize";
			SchemaHelper2.CreateFormatColumn = "CreateFormat";
			SchemaHelper2.CreateParametersColumn = "CreateParameters";
			SchemaHelper2.DataTypeColumn = "DataType";
			SchemaHelper2.IsAutoIncrementableColumn = "IsAutoIncrementable";
			SchemaHelper2.IsBestMatchColumn = "IsBestMatch";
			SchemaHelper2.IsCaseSensitiveColumn = "IsCaseSensitive";
			SchemaHelper2.IsConcurrencyTypeColumn = "IsConcurrencyType";
			SchemaHelper2.IsFixedLengthColumn = "IsFixedLength";
			SchemaHelper2.IsFixedPrecisionScaleColumn = "IsFixedPrecisionScale";
			SchemaHelper2.IsLiteralSupportedColumn = "IsLiteralSupported";
			SchemaHelper2.IsLongColumn = "IsLong";
			SchemaHelper2.IsNullableColumn = "IsNullable";
			SchemaHelper2.IsSearchableColumn = "IsSearchable";
			SchemaHelper2.IsSearchableWithLikeColumn = "IsSearchableWithLike";
			SchemaHelper2.IsUnsignedColumn = "IsUnsigned";
			SchemaHelper2.LiteralPrefixColumn = "LiteralPrefix";
			SchemaHelper2.LiteralSuffixColumn = "LiteralSuffix";
			SchemaHelper2.MaximumScaleColumn = "MaximumScale";
			SchemaHelper2.MinimumScaleColumn = "MinimumScale";
			SchemaHelper2.CollectionNameColumn = "CollectionName";
			SchemaHelper2.RestrictionNameColumn = "RestrictionName";
			SchemaHelper2.RestrictionDefaultColumn = "RestrictionDefault";
			SchemaHelper2.RestrictionNumberColumn = "RestrictionNumber";
			SchemaHelper2.supportedTypes = null;
			// TABLE_TYPE is the only entry in this layout that carries a formula,
			// tableTypeFormula.
			SchemaHelper2.TableSchemaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("TABLE_CATALOG", "CatalogName", 255, 16),
				new ColumnDefinition("TABLE_SCHEMA", "SchemaName", 255, 16),
				new ColumnDefinition("TABLE_NAME", "TableName", 255, 16),
				new ColumnDefinition("TABLE_TYPE", "TableType", 255, 16, SchemaHelper2.tableTypeFormula)
			};
			SchemaHelper2.ViewSchemaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("TABLE_CATALOG", "CatalogName", 255, 16),
				new ColumnDefinition("TABLE_SCHEMA", "SchemaName", 255, 16),
				new ColumnDefinition("TABLE_NAME", "TableName", 255, 16),
				new ColumnDefinition("CHECK_OPTION", "'NONE'", 255, 16),
				new ColumnDefinition("IS_UPDATEABLE", "CASE WHEN IsUpdateable = true THEN 'YES' ELSE 'NO' END", 10, 16)
			};
			// Definitions with no SQL text; BuildColumnSchemaTable fills these columns itself from
			// ColumnInfo.
			SchemaHelper2.ColumnSchemaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("Id", 255, 16),
				new ColumnDefinition("ColumnName", 255, 16),
				new ColumnDefinition("ColumnOrdinal", 255, 11),
				new ColumnDefinition("Ordinal", 255, 11),
				new ColumnDefinition("TableName", 255, 16),
				new ColumnDefinition("BaseServerName", 255, 16),
				new ColumnDefinition("BaseSchemaName", 255, 16),
				new ColumnDefinition("BaseCatalogName", 255, 16),
				new ColumnDefinition("BaseTableName", 255, 16),
				new ColumnDefinition("BaseColumnName", 255, 16),
				new ColumnDefinition("IsDBGenerated", 255, 3),
				new ColumnDefinition("ColumnSize", 255, 11),
				new ColumnDefinition("IsLong", 255, 3),
				new ColumnDefinition("IsKey", 255, 3),
				new ColumnDefinition("IsRowVersion", 255, 3),
				new ColumnDefinition("SystemDataType", 255, 1001),
				new ColumnDefinition("DataType", 255, 1001),
				new ColumnDefinition("IsNullable", 255, 3),
				new ColumnDefinition("IsExpression", 255, 3),
				new ColumnDefinition("IsHidden", 255, 3),
				new ColumnDefinition("IsReadOnly", 255, 3),
				new ColumnDefinition("Description", 255, 16),
				new ColumnDefinition("IsAutoIncrement", 255, 3),
				new ColumnDefinition("IsUnique", 255, 3),
				new ColumnDefinition("NonVersionedProviderType", 255, 11),
				new ColumnDefinition("AllowDBNull", 255, 3),
				new ColumnDefinition("ProviderType", 255, 11),
				new ColumnDefinition("NumericScale", 255, 11),
				new ColumnDefinition("NumericPrecision", 255, 11),
				new ColumnDefinition("CompactDataType", 255, 16),
				new ColumnDefinition("ORDINAL_POSITION", 255, 11),
				new ColumnDefinition("TABLE_NAME", 255, 16),
				new ColumnDefinition("COLUMN_NAME", 255, 16)
			};
			// Information-schema names come first, followed by ADO.NET schema-table names, and
			// several read the same source (TableName, IsKey, DataType and Length appear more than
			// once). CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE,
			// DATETIME_PRECISION and CHARACTER_SET_NAME carry formulas.
			SchemaHelper2.InformationSchemaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("TABLE_CATALOG", "CatalogName", 255, 16),
				new ColumnDefinition("TABLE_SCHEMA", "SchemaName", 255, 16),
				new ColumnDefinition("TABLE_NAME", "TableName", 255, 16),
				new ColumnDefinition("COLUMN_NAME", "ColumnName", 255, 16),
				new ColumnDefinition("ORDINAL_POSITION", "CAST(EXPR(Ordinal + 1) AS INT)", 255, 11),
				new ColumnDefinition("COLUMN_DEFAULT", "''", 255, 16),
				new ColumnDefinition("IS_NULLABLE", "CASE WHEN IsNullable = 1 THEN 'YES' ELSE 'NO' END", 255, 16),
				new ColumnDefinition("DATA_TYPE", "DataTypeName", 255, 16),
				new ColumnDefinition("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11, SchemaHelper2.lengthFormula),
				new ColumnDefinition("NUMERIC_PRECISION", "NumericPrecision", 255, 11, SchemaHelper2.precisionFormula),
				new ColumnDefinition("NUMERIC_SCALE", "NumericScale", 255, 11, SchemaHelper2.scaleFormula),
				new ColumnDefinition("DATETIME_PRECISION", "0", 255, 11, SchemaHelper2.defaultPrecisionFormula),
				new ColumnDefinition("CHARACTER_SET_NAME", "''", 255, 16, SchemaHelper2.charSetFormula),
				new ColumnDefinition("COLUMN_COMMENT", "Description", 255, 16),
				new ColumnDefinition("IS_KEY", "IsKey", 255, 3),
				new ColumnDefinition("IS_READONLY", "IsReadOnly", 255, 3),
				new ColumnDefinition("PROVIDER_TYPE", "DataType", 255, 1001),
				new ColumnDefinition("TableName", "TableName", 255, 16),
				new ColumnDefinition("ColumnName", "ColumnName", 255, 16),
				new ColumnDefinition("ColumnOrdinal", "Ordinal", 255, 11),
				new ColumnDefinition("BaseServerName", "BaseServerName", 255, 16),
				new ColumnDefinition("BaseSchemaName", "BaseSchemaName", 255, 16),
				new ColumnDefinition("BaseCatalogName", "BaseCatalogName", 255, 16),
				new ColumnDefinition("BaseTableName", "BaseTableName", 255, 16),
				new ColumnDefinition("BaseColumnName", "BaseColumnName", 255, 16),
				new ColumnDefinition("IsAutoIncrement", "CAST(IsAutoIncrement AS BOOL)", 255, 3),
				new ColumnDefinition("ColumnSize", "Length", 255, 11),
				new ColumnDefinition("IsUnique", "IsKey", 255, 3),
				new ColumnDefinition("IsLong", "FALSE", 255, 3),
				new ColumnDefinition("IsKey", "IsKey", 255, 3),
				new ColumnDefinition("IsRowVersion", "FALSE", 255, 3),
				new ColumnDefinition("DataType", "DataType", 255, 1001),
				new ColumnDefinition("NonVersionedProviderType", "DataType", 255, 1001),
				new ColumnDefinition("AllowDBNull", "CAST(IsNullable AS BOOL)", 255, 3),
				new ColumnDefinition("ProviderType", "DataType", 255, 1001),
				new ColumnDefinition("IsExpression", "FALSE", 255, 3),
				new ColumnDefinition("IsHidden", "IsHidden", 255, 3),
				new ColumnDefinition("IsReadOnly", "IsReadOnly", 255, 3),
				new ColumnDefinition("Description", "Description", 255, 16),
				new ColumnDefinition("CompactDataType", "DataType", 255, 11),
				new ColumnDefinition("NumericScale", "NumericScale", 255, 11),
				new ColumnDefinition("NumericPrecision", "NumericPrecision", 255, 11)
			};
			SchemaHelper2.ProcedureSchemaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("SPECIFIC_CATALOG", "CatalogName", 255, 16),
				new ColumnDefinition("SPECIFIC_SCHEMA", "SchemaName", 255, 16),
				new ColumnDefinition("SPECIFIC_NAME", "ProcedureName", 255, 16),
				new ColumnDefinition("ROUTINE_CATALOG", "CatalogName", 255, 16),
				new ColumnDefinition("ROUTINE_SCHEMA", "SchemaName", 255, 16),
				new ColumnDefinition("ROUTINE_NAME", "ProcedureName", 255, 16),
				new ColumnDefinition("ROUTINE_TYPE", "'PROCEDURE'", 255, 16)
			};
			// PARAMETER_MODE carries parameterModeFormula over the Direction source, and the
			// numeric and datetime precision columns use the Sql-prefixed formulas rather than the
			// ones InformationSchemaColumns uses.
			SchemaHelper2.ProcedureParameterColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("SPECIFIC_CATALOG", "CatalogName", 255, 16),
				new ColumnDefinition("SPECIFIC_SCHEMA", "SchemaName", 255, 16),
				new ColumnDefinition("SPECIFIC_NAME", "ProcedureName", 255, 16),
				new ColumnDefinition("ORDINAL_POSITION", "Ordinal", 255, 16),
				new ColumnDefinition("PARAMETER_MODE", "Direction", 255, 16, SchemaHelper2.parameterModeFormula),
				new ColumnDefinition("PARAMETER_NAME", "ColumnName", 255, 16),
				new ColumnDefinition("DATA_TYPE", "DataTypeName", 255, 16),
				new ColumnDefinition("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11),
				new ColumnDefinition("CHARACTER_SET_NAME", "''", 255, 16, SchemaHelper2.charSetFormula),
				new ColumnDefinition("NUMERIC_PRECISION", "NumericPrecision", 255, 11, SchemaHelper2.sqlPrecisionFormula),
				new ColumnDefinition("NUMERIC_SCALE", "NumbericScale", 255, 11, SchemaHelper2.sqlScaleFormula),
				new ColumnDefinition("DATETIME_PRECISION", "''", 255, 11, SchemaHelper2.defaultSqlPrecisionFormula),
				new ColumnDefinition("PROCEDURE_DESCRIPTION", "Description", 255, 16),
				new ColumnDefinition("PROVIDER_TYPE", "DataType", 255, 1001)
			};
			SchemaHelper2.IndexSchemaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("INDEX_CATALOG", "CatalogName", 255, 16),
				new ColumnDefinition("INDEX_SCHEMA", "SchemaName", 255, 16),
				new ColumnDefinition("INDEX_NAME", "IndexName", 255, 16),
				new ColumnDefinition("TABLE_NAME", "TableName", 255, 16),
				new ColumnDefinition("UNIQUE", "IsUnique", 255, 3),
				new ColumnDefinition("PRIMARY", "IsPrimary", 255, 3),
				new ColumnDefinition("TYPE", "Type", 255, 10),
				new ColumnDefinition("COMMENT", "", 255, 16)
			};
			SchemaHelper2.IndexColumnSchemaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("INDEX_CATALOG", "CatalogName", 255, 16),
				new ColumnDefinition("INDEX_SCHEMA", "SchemaName", 255, 16),
				new ColumnDefinition("INDEX_NAME", "IndexName", 255, 16),
				new ColumnDefinition("TABLE_NAME", "TableName", 255, 16),
				new ColumnDefinition("COLUMN_NAME", "ColumnName", 255, 16),
				new ColumnDefinition("ORDINAL_POSITION", "OrdinalPosition", 255, 10),
				new ColumnDefinition("SORT_ORDER", "SortOrder", 255, 16)
			};
			SchemaHelper2.ForeignKeySchemaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("CONSTRAINT_CATALOG", "''", 255, 16),
				new ColumnDefinition("CONSTRAINT_SCHEMA", "''", 255, 16),
				new ColumnDefinition("CONSTRAINT_NAME", "ForeignKeyName", 255, 16),
				new ColumnDefinition("TABLE_CATALOG", "CatalogName", 255, 16),
				new ColumnDefinition("TABLE_SCHEMA", "SchemaName", 255, 16),
				new ColumnDefinition("TABLE_NAME", "TableName", 255, 16),
				new ColumnDefinition("CONSTRAINT_TYPE", "'FOREIGN KEY'", 255, 16),
				new ColumnDefinition("IS_DEFERRABLE", "'NO'", 255, 16),
				new ColumnDefinition("INITIALLY_DEFERRED", "'NO'", 255, 16)
			};
			SchemaHelper2.MetaDataCollectionColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("CollectionName", 255, 16),
				new ColumnDefinition("NumberOfRestrictions", 255, 11),
				new ColumnDefinition("NumberOfIdentifierParts", 255, 11)
			};
			// Built from the name strings assigned earlier in this constructor, so they must
			// already be set.
			SchemaHelper2.RestrictionColumns = new ColumnDefinition[]
			{
				new ColumnDefinition(SchemaHelper2.CollectionNameColumn, 255, 16),
				new ColumnDefinition(SchemaHelper2.RestrictionNameColumn, 255, 16),
				new ColumnDefinition(SchemaHelper2.RestrictionDefaultColumn, 255, 16),
				new ColumnDefinition(SchemaHelper2.RestrictionNumberColumn, 255, 11)
			};
			SchemaHelper2.DataSourceInfoColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("Name", "Name", 255, 16),
				new ColumnDefinition("ShortDescription", "ShortDescription", 255, 16),
				new ColumnDefinition("Type", "Type", 255, 16),
				new ColumnDefinition("Values", "Values", 255, 16),
				new ColumnDefinition("Default", "Default", 255, 16),
				new ColumnDefinition("Category", "Category", 255, 16),
				new ColumnDefinition("Required", "Required", 255, 16),
				new ColumnDefinition("Value", "Value", 255, 16)
			};
			SchemaHelper2.ReservedWordColumns = new ColumnDefinition[]
			{
				new ColumnDefinition("ReservedWord", 255, 16)
			};
			// Also built from the name strings assigned at the top of this constructor.
			SchemaHelper2.DataTypeSchemaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition(SchemaHelper2.TypeNameColumn, 255, 16),
				new ColumnDefinition(SchemaHelper2.ProviderDbTypeColumn, 255, 11),
				new ColumnDefinition(SchemaHelper2.ColumnSizeColumn, 255, 11),
				new ColumnDefinition(SchemaHelper2.CreateFormatColumn, 255, 16),
				new ColumnDefinition(SchemaHelper2.CreateParametersColumn, 255, 16),
				new ColumnDefinition(SchemaHelper2.DataTypeColumn, 255, 16),
				new ColumnDefinition(SchemaHelper2.IsAutoIncrementableColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsBestMatchColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsCaseSensitiveColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsConcurrencyTypeColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsFixedLengthColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsFixedPrecisionScaleColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsLiteralSupportedColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsLongColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsNullableColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsSearchableColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsSearchableWithLikeColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.IsUnsignedColumn, 255, 3),
				new ColumnDefinition(SchemaHelper2.LiteralPrefixColumn, 255, 16),
				new ColumnDefinition(SchemaHelper2.LiteralSuffixColumn, 255, 16),
				new ColumnDefinition(SchemaHelper2.MaximumScaleColumn, 255, 11),
				new ColumnDefinition(SchemaHelper2.MinimumScaleColumn, 255, 11)
			};
			// Names come from ProviderCapabilityNames; the trailing codes type each as bool (3),
			// string (16) or int (11) by ToClrType's mapping.
			SchemaHelper2.ColumnMetaColumns = new ColumnDefinition[]
			{
				new ColumnDefinition(ProviderCapabilityNames.SupportsAnsi92Sql, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.SupportsQuotedIdentifierParts, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.IdentifierOpenQuote, 255, 16),
				new ColumnDefinition(ProviderCapabilityNames.IdentifierCloseQuote, 255, 16),
				new ColumnDefinition(ProviderCapabilityNames.ParameterPrefix, 255, 16),
				new ColumnDefinition(ProviderCapabilityNames.ParameterPrefixInName, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.SupportsVerifySQL, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.ColumnAliasSupported, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.TableAliasSupported, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.TableSupported, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.UserSupported, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.SchemaSupported, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.CatalogSupported, 255, 3),
				new ColumnDefinition(ProviderCapabilityNames.SupportedJoinOperators, 255, 11),
				new ColumnDefinition(ProviderCapabilityNames.ParameterNamePattern, 255, 16),
				new ColumnDefinition(ProviderCapabilityNames.ParameterMarkerFormat, 255, 16),
				new ColumnDefinition(ProviderCapabilityNames.ParameterNameMaxLength, 255, 11),
				new ColumnDefinition(ProviderCapabilityNames.DataSourceProductName, 255, 16),
				new ColumnDefinition(ProviderCapabilityNames.DataSourceProductVersion, 255, 16),
				new ColumnDefinition(ProviderCapabilityNames.NumberOfIdentifierParts, 255, 11),
				new ColumnDefinition(ProviderCapabilityNames.GroupByBehavior, 255, 11),
				new ColumnDefinition(ProviderCapabilityNames.Dialect, 255, 16)
			};
			// Copies InformationSchemaColumns into a list so VIEW_NAME can be appended without
			// changing the original array.
			List<ColumnDefinition> list = new List<ColumnDefinition>(SchemaHelper2.InformationSchemaColumns);
			list.Add(new ColumnDefinition("VIEW_NAME", "TableName", 255, 16));
			SchemaHelper2.ColumnSchemaWithViewName = list.ToArray();
		}
	}
}
