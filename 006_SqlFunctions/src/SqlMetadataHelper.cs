/*
 * Builds the metadata objects for columns and stored-procedure parameters from loose string
 * descriptions, and handles the pseudo-column connection option and table-name lookups around
 * them. The column and parameter builders share one pipeline: a type name is turned into a numeric
 * code by GetTypeCode, then SchemaHelper2 turns the code and size strings into length, precision
 * and scale, and the results go into the ColumnInfo or SpParameterInfo constructor. Pseudo columns
 * are parsed from a single option string into PseudoColumn entries, which FilterByName and
 * ContainsPseudoColumn then query. The remaining helpers decide where a table's column definitions
 * come from, strip table-name suffixes, recognise system table names and copy metadata arrays
 * element by element.
 */
using System;
using EvdeFen.Sql;


namespace SqlFunctions
{
  /// <summary>
  /// Provides helper methods for building column and parameter metadata, type mapping and pseudo column handling.
  /// </summary>
  internal class SqlMetadataHelper
  {
    /// <summary>
    /// Separator between table entries in the pseudo-column option, turned into a string by
    /// ParsePseudoColumns; because the array is public and mutable, changing it changes how every
    /// later option string is split.
    /// </summary>
    internal static char[] Separators = new char[] { ';' };

    /// <summary>
    /// Creates a ColumnInfo object for given string arguments.
    /// </summary>
    public static EvdeFen.Sql.ColumnInfo CreateColumn(string catalog, string schema, string table, string column, int ordinal, string dataType, bool isKey, bool isReadOnly, string description)
    {
      // Fixes the column size at "2000" and passes null for nullable and unique, so BuildColumn
      // derives both from isKey, for example a key column comes out non-nullable and its
      // uniqueness follows isReadOnly.
      var retObj = BuildColumn(catalog, schema, table, column, "2000", ordinal, dataType, isKey, isReadOnly, null, description, "", "", false, null, false, false, null, null);
      return retObj;
    }

    /// <summary>
    /// Creates a ColumnInfo object for given input arguments.
    /// </summary>
    public static EvdeFen.Sql.ColumnInfo CreateColumnFull(string catalog, string schema, string table, string column, string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string nullable, string description, string label, string decimalDigits, bool isAutoIncrement, string unique, bool isHidden)
    {
      // Same as CreateColumn but forwards every caller value; isPseudo is always false here and no
      // reference or extra info is attached.
      var retObj = BuildColumn(catalog, schema, table, column, columnSize, ordinal, dataType, isKey, isReadOnly, nullable, description, label, decimalDigits, isAutoIncrement, unique, isHidden, false, null, null);
      return retObj;
    }

    /// <summary>
    /// Creates a ColumnInfo object for given string arguments.
    /// </summary>
    public static EvdeFen.Sql.ColumnInfo BuildColumn(string catalog, string schema, string table, string column, string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string nullable, string description, string label, string decimalDigits, bool isAutoIncrement, string unique, bool isHidden, bool isPseudo, string reference, Asn1Codec.ObjectHashtable extraInfo)
    {
      var attributes = new Asn1Codec.FeedElement();
      Binding item = new Asn1Codec.AttributeItem(attributes);

      item.SetOpen(true);
      // The type code drives both the length calculation below and the SQL type name passed to the
      // constructor, so the raw dataType string only matters again for the binary format and the
      // key-size check.
      int typeCode = GetTypeCode(dataType);
      int binaryFormat = ParseBinaryFormat(dataType);

      // Returns three values in the order length, precision, scale; the code reads them only by
      // position.
      int[] lengths = SchemaHelper2.GetColumnLengths(typeCode, columnSize, decimalDigits);
      int length = lengths[0];
      int precision = lengths[1];
      int scale = lengths[2];

      // String key columns have their length capped so the key fits a size limit. With a
      // configured limit of 100 and a length of 2000 the length becomes 100 and precision is left
      // alone; with no positive limit the cap is 255 and precision is also lowered to 255 when it
      // is larger.
      if (isKey && Utilities.EqualsIgnoreCase("string", dataType))
      {
        int maxKeySize = MySqlDbOptions.Config.GetConfigAsInteger(DbOptions.MaxPrimaryKeyColumnSize);
        if (maxKeySize > 0)
        {
          length = System.Math.Min(maxKeySize, length);
        }
        else
        {
          length = System.Math.Min(255, length);
          if (precision > length)
            precision = length;
        }
      }

      // An explicit nullable string wins; otherwise keys are non-nullable and every other column
      // is nullable.
      bool isNullable = (nullable != null) ? ValueParser.B(nullable) : !isKey;
      bool isUnique;
      // An explicit unique string wins, with false as the fallback for unparsable text; otherwise
      // only a key that is also read-only is marked unique.
      if (unique != null)
        isUnique = Utilities.ParseBool(unique, false);
      else
        isUnique = isKey ? isReadOnly : false;

      // The column's qualified name is "[table][column]", so table "Orders" and column "Id" give
      // "[Orders][Id]"; table and column are each passed twice to the constructor.
      EvdeFen.Sql.ColumnInfo retObj = new EvdeFen.Sql.ColumnInfo
      (
        ordinal,
        Utilities.FormatWith("[{0}][{1}]", new string[] { table, column }),
        catalog,
        schema,
        table,
        table,
        column,
        column,
        typeCode,
        binaryFormat,
        length,
        precision,
        scale,
        SchemaHelper2.ToSqlTypeName(typeCode, dataType),
        isAutoIncrement,
        isUnique,
        isHidden,
        isNullable,
        isReadOnly,
        isKey,
        isPseudo,
        description,
        reference,
        extraInfo
      );
      return retObj;
    }

    /// <summary>
    /// Creates stored procedure name.
    /// </summary>
    public static string QualifyName(string defaultFirst, string first, string defaultSecond, string second)
    {
      // An empty or null part falls back to its default, so defaults "dbo" and "run" with first
      // null and second "load" give "[dbo][load]".
      var retObj = Utilities.FormatWith("[{0}][{1}]", new string[] { Utilities.IsNullOrEmpty(first) ? defaultFirst : first, Utilities.IsNullOrEmpty(second) ? defaultSecond : second });
      return retObj;
    }

    /// <summary>
    /// Creates a SpParameterInfo object for given string arguments.
    /// </summary>
    public static SpParameterInfo CreateSpParameter(string catalog, string schema, string procedure, string name, string direction, string dataType, string columnSize, string decimalDigits, string description, int ordinal, ExtraInfoMap extraInfo)
    {
      // Direction maps to a mode code: IN or INPUT gives 1, OUT or OUTPUT gives 4, INOUT gives 2,
      // and a null or unrecognised direction keeps 0.
      var mode = 0;
      if (direction != null)
      {
        if (StringUtil.n(direction, "IN") || StringUtil.n(direction, "INPUT"))
        {
          mode = 1;
        }
        else if (StringUtil.n(direction, "OUT") || StringUtil.n(direction, "OUTPUT"))
        {
          mode = 4;
        }
        else if (StringUtil.n(direction, "INOUT"))
        {
          mode = 2;
        }
        else
        {
          mode = 0;
        }
      }

      // A missing type is treated as "string" so GetTypeCode and the type-name lookup below always
      // get a value.
      if (Utilities.IsNullOrEmpty(dataType))
      {
        dataType = "string";
      }

      var typeCode = GetTypeCode(dataType);
      int[] lengths = SchemaHelper2.GetColumnLengths(typeCode, columnSize, decimalDigits);
      int length = lengths[0];
      int precision = lengths[1];
      int scale = lengths[2];

      // The parameter name is built by plain concatenation with an "@" prefix, so catalog "C",
      // schema "S", procedure "P" and name "id" give "[C][S][P][@id]".
      EvdeFen.Sql.SpParameterInfo retObj = new EvdeFen.Sql.SpParameterInfo
      (
        ordinal,
        "[" + catalog + "][" + schema + "][" + procedure + "][@" + name + "]",
        catalog,
        schema,
        procedure,
        name,
        mode,
        typeCode,
        length,
        precision,
        scale,
        true,
        SchemaHelper2.ToSqlTypeName(typeCode, dataType),
        description,
        extraInfo
      );
      return retObj;
    }

    /// <summary>
    /// Determines whether given type is base64 or binary or stream.
    /// </summary>
    public static int ParseBinaryFormat(string dataType)
    {
      // Null and any name that does not begin with "binary" (ignoring case) and run past six
      // characters return 0; plain "binary" of exactly six characters also returns 0.
      if (dataType == null)
      {
        return 0;
      }
      int length = dataType.Length;
      if (length > 6 && Utilities.EqualsIgnoreCase("binary", StringUtil.h(dataType, 0, 6)))
      {
        // The suffix taken from index 7 is upper-cased and matched against RAW (2), STREAM (3) and
        // BASE64 (1); any other suffix, or no suffix at all, falls through to 1, the same code as
        // BASE64.
        if (length > 7)
        {
          string format = StringUtil.u(dataType, 7).ToUpper();
          if (format.Equals("RAW"))
          {
            return 2;
          }
          else if (format.Equals("STREAM"))
          {
            return 3;
          }
          else if (format.Equals("BASE64"))
          {
            return 1;
          }
        }
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Returns the System data type constant value for given data type
    /// </summary>
    public static int GetTypeCode(string e)
    {
      // Null returns 13, which differs from the 16 returned for unknown names at the end of the
      // method.
      if (e == null)
      {
        return 13;
      }
      else
      {
        // An "xs:" prefix is removed as is, while a "System." prefix is removed and the rest
        // lower-cased, so "System.Int32" becomes "int32" and maps to 11 like "int".
        if (e.StartsWith("xs:"))
        {
          e = StringUtil.u(e, 3);
        }
        else if (e.StartsWith("System."))
        {
          e = StringUtil.u(e, 7).ToLower();
        }

        if (StringUtil.n(e, "string"))
        {
          return 16;
        }
        else if (StringUtil.n(e, "int") || StringUtil.n(e, "integer") || StringUtil.n(e, "int32"))
        {
          return 11;
        }
        else if (StringUtil.n(e, "long") || StringUtil.n(e, "int64") || StringUtil.n(e, "bigint"))
        {
          return 12;
        }
        else if (StringUtil.n(e, "short") || StringUtil.n(e, "int16"))
        {
          return 10;
        }
        else if (StringUtil.n(e, "bool") || StringUtil.n(e, "boolean"))
        {
          return 3;
        }
        else if (StringUtil.n(e, "float") || StringUtil.n(e, "real"))
        {
          return 15;
        }
        else if (StringUtil.n(e, "double"))
        {
          return 8;
        }
        else if (StringUtil.n(e, "decimal"))
        {
          return 7;
        }
        else if (StringUtil.n(e, "datetime") || StringUtil.n(e, "timestamp"))
        {
          return 6;
        }
        else if (StringUtil.n(e, "date"))
        {
          return 5;
        }
        else if (StringUtil.n(e, "time") || StringUtil.n(e, "timespan"))
        {
          return 17;
        }
        else if (StringUtil.n(e, "binary"))
        {
          return 1;
        }
        else if (StringUtil.n(e, "uuid"))
        {
          return 9;
        }
        else if (StringUtil.n(e, "DATA_TYPE_NOT_SPECIFIED"))
        {
          return -99;
        }
        else
        {
          // Names matching nothing above still get code 1, the code for "binary", when
          // ParseBinaryFormat finds a binary prefix longer than six characters; anything else ends
          // up as 16, the code for "string".
          var T = ParseBinaryFormat(e);
          if (T > 0)
          {
            return 1;
          }
        }
        return 16;
      }
    }

    /// <summary>
    /// Returns the actual string data type for given value
    /// </summary>
    public static string TypeCodeToName(int T)
    {
      // Maps the codes that GetTypeCode produces back to a name; codes without a case here, such
      // as 9, 13 and -99, fall to "string", so GetTypeCode("uuid") followed by this method yields
      // "string", not "uuid".
      switch (T)
      {
        case 16:
          {
            return "string";
          }
        case 11:
          {
            return "int";
          }
        case 12:
          {
            return "long";
          }
        case 10:
          {
            return "short";
          }
        case 3:
          {
            return "bool";
          }
        case 15:
          {
            return "float";
          }
        case 8:
          {
            return "double";
          }
        case 7:
          {
            return "decimal";
          }
        case 6:
          {
            return "datetime";
          }
        case 5:
          {
            return "date";
          }
        case 17:
          {
            return "time";
          }
        case 1:
          {
            return "binary";
          }
        default:
          {
            return "string";
          }
      }
    }

    /// <summary>
    /// Returns the correct decimal option value
    /// </summary>
    public static int GetPrecisionKind(string dataType)
    {
      // Only "decimal" and "double" (ignoring case) get 6; every other type name, including null,
      // gets 0.
      if (Utilities.EqualsIgnoreCase("decimal", dataType) || Utilities.EqualsIgnoreCase("double", dataType))
      {
        return 6;
      }
      return 0;
    }


    /// <summary>
    /// Returns the original table name incase of cache or deleted table
    /// </summary>
    public static string StripTableSuffix(string TableName)
    {
      // Each suffix check passes the name's length minus the length of that suffix, so for a cache
      // table the six characters of "#Cache" are what get cut from the end.
      if (EvdeFen.Sql.SqlUtilities.IsCacheTable(TableName))
      {
        return StringUtil.h(TableName, 0, TableName.Length - "#Cache".Length);
      }
      else if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(TableName))
      {
        return StringUtil.h(TableName, 0, TableName.Length - "#Deleted".Length);
      }
      else if (EvdeFen.Sql.SqlUtilities.IsTempTable(TableName))
      {
        return StringUtil.h(TableName, 0, TableName.Length - "#Temp".Length);
      }

      // Without a cache, deleted or temp suffix, a configured delimiter cuts the name at its first
      // occurrence, so with delimiter "." the name "a.b.c" gives "a"; an empty delimiter leaves
      // the name unchanged.
      var delimiter = MySqlDbOptions.Config.GetConfigAsString(DbOptions.TableNameDelimiter, "");
      if (!delimiter.Equals(""))
      {
        var index = TableName.IndexOf(delimiter);
        if (index > -1)
        {
          return TableName.Substring(0, index);
        }
      }
      return TableName;
    }

    /// <summary>
    /// Returns the columns from Pseudo columns with the given table name.
    /// </summary>
    public static ExpressionList<PseudoColumn> FilterByName(string value, string tableName)
    {
      // The option string is parsed again on every call, and a column is kept when its table
      // matches tableName ignoring case or when it was declared for every table with "*".
      ExpressionList<PseudoColumn> all = ParsePseudoColumns(value);
      var result = new ExpressionList<PseudoColumn>();
      using (ItemEnumerator<PseudoColumn> cursor = all.GetCursor())
      {
        while (cursor.MoveNext())
        {
          PseudoColumn column = cursor.Current;
          if (Utilities.EqualsIgnoreCase(tableName, column.TableName) || column.TableName.Equals("*"))
          {
            result.Add(column);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the pseudo columns from the connection option in a list.
    /// </summary>
    public static ExpressionList<PseudoColumn> ParsePseudoColumns(string value)
    {
      var columns = new ExpressionList<PseudoColumn>();

      // A null or empty option yields an empty list, so callers can always enumerate the result.
      if (Utilities.IsNullOrEmpty(value))
      {
        return columns;
      }

      var entries = Utilities.SplitString(value, true, new string(Separators));
      foreach (var entry in entries)
      {
        // Each entry must split into exactly a table part and a column-list part; anything else
        // throws with the whole option value in the message.
        var pair = StringUtil.t(entry, "=");
        if (pair.Length != 2)
        {
          throw ErrorFactory.W("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new object[] { value });
        }

        // A "*" table entry stops parsing at once: it adds a single Ignore column for every table
        // and returns, keeping entries already added and skipping all later ones. For
        // "Orders=Id;*=x;Items=Sku" the result is the Orders Id column plus the "*" entry, and
        // Items is never read.
        if (pair[0].Equals("*"))
        {
          var col = new PseudoColumn();
          col.ColumnName = "*";
          col.Kind = PseudoColumnKind.Ignore;
          col.TableName = "*";
          columns.Add(col);
          return columns;
        }

        var names = Utilities.SplitChar(pair[1], ',');
        foreach (string name in names)
        {
          PseudoColumnKind kind;
          // A name of "*" is checked before the hyphen test, so "*" is Ignore; any name holding a
          // hyphen is ReadOnly and is stored with every hyphen removed, so "-Created" becomes
          // ReadOnly "Created", and other names are Visible.
          if (name.Equals("*"))
          {
            kind = PseudoColumnKind.Ignore;
          }
          else if (name.Contains("-"))
          {
            kind = PseudoColumnKind.ReadOnly;
          }
          else
          {
            kind = PseudoColumnKind.Visible;
          }

          var col = new PseudoColumn();
          col.ColumnName = name.IndexOf('-') > -1 ? name.Replace("-", "") : name;
          col.Kind = kind;
          col.TableName = pair[0];
          columns.Add(col);
        }
      }
      return columns;
    }

    /// <summary>
    /// Gets the source of the column definitions for the given table.
    /// </summary>
    public static ResolvedTableKind GetColumnSource(string location, DbProvider provider, string tableName)
    {
      // A deleted table's columns always come from data, before any file is checked.
      if (tableName != null && tableName.Length > 0 && EvdeFen.Sql.SqlUtilities.IsDeletedTable(tableName))
      {
        return ResolvedTableKind.Data;
      }

      var columnsFile = "sys_tablecolumns.rsd";
      var columnsPath = Utilities.CombinePath(location, columnsFile);

      if (tableName != null && tableName.Length > 0)
      {
        var tableFile = tableName + ".rsd";
        var tablePath = "";
        // If combining the path throws, tablePath stays empty and only the provider's check on the
        // file name can choose Script.
        try
        {
          tablePath = Utilities.CombinePath(location, tableFile);
        }
        catch (Exception)
        {
        }
        // A per-table script found on disk or through the provider takes priority over the shared
        // column file and sys_data.
        if ((tablePath.Length > 0 && Utilities.FileExists(tablePath)) || provider.a(tableFile))
        {
          return ResolvedTableKind.Script;
        }
      }

      // With a location, the shared column file is looked for on disk and through the provider;
      // without one, only the provider is asked. Either way the order is TableColumns, then Data
      // through sys_data, with Script as the fallback.
      if (!Utilities.IsNullOrEmpty(location))
      {
        if (Utilities.FileExists(columnsPath) || provider.a(columnsFile))
        {
          return ResolvedTableKind.TableColumns;
        }
        else if (HasSysDataFile(location, provider))
        {
          return ResolvedTableKind.Data;
        }
        return ResolvedTableKind.Script;
      }
      else
      {
        if (provider.a(columnsFile))
        {
          return ResolvedTableKind.TableColumns;
        }
        else if (HasSysDataFile(location, provider))
        {
          return ResolvedTableKind.Data;
        }
        return ResolvedTableKind.Script;
      }
    }

    /// <summary>
    /// Determines whether a sys_data definition is available.
    /// </summary>
    public static bool HasSysDataFile(string location, DbProvider provider)
    {
      string fileName = "sys_data.rsd";
      var path = Utilities.CombinePath(location, fileName);
      // The disk check only runs when a location is given; the provider check runs in both cases.
      if ((!Utilities.IsNullOrEmpty(location) && Utilities.FileExists(path)) || provider.a(fileName))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Determines whether the given column is a readonly pseudocolumn
    /// </summary>
    public static bool ContainsPseudoColumn(ExpressionList<PseudoColumn> columns, string columnName)
    {
      // The first column whose name matches ignoring case decides the answer: ReadOnly or Ignore
      // gives true and Visible gives false, and later duplicates with the same name are never
      // looked at. With no match the result is false.
      using (ItemEnumerator<PseudoColumn> cursor = columns.GetCursor())
      {
        while (cursor.MoveNext())
        {
          PseudoColumn column = cursor.Current;
          if (Utilities.EqualsIgnoreCase(column.ColumnName, columnName))
          {
            if ((column.Kind == PseudoColumnKind.ReadOnly) || (column.Kind == PseudoColumnKind.Ignore))
              return true;

            return false;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Determines whether the given table name is any standard system table name.
    /// </summary>
    public static bool IsSystemTable(string v)
    {
      // The match ignores case, so "SYS_TABLES" counts; names outside this fixed list, including
      // other "sys_" names, return false.
      return Utilities.EqualsIgnoreCase("sys_catalogs", v) ||
             Utilities.EqualsIgnoreCase("sys_schemas", v) ||
             Utilities.EqualsIgnoreCase("sys_tables", v) ||
             Utilities.EqualsIgnoreCase("sys_views", v) ||
             Utilities.EqualsIgnoreCase("sys_tablesviews", v) ||
             Utilities.EqualsIgnoreCase("sys_tablecolumns", v) ||
             Utilities.EqualsIgnoreCase("sys_viewcolumns", v) ||
             Utilities.EqualsIgnoreCase("sys_procedures", v) ||
             Utilities.EqualsIgnoreCase("sys_procedureparameters", v) ||
             Utilities.EqualsIgnoreCase("sys_keycolumns", v) ||
             Utilities.EqualsIgnoreCase("sys_connection_props", v) ||
             Utilities.EqualsIgnoreCase("sys_connection_properties", v) ||
             Utilities.EqualsIgnoreCase("sys_sqlinfo", v) ||
             Utilities.EqualsIgnoreCase("sys_querystats", v) ||
             Utilities.EqualsIgnoreCase("sys_options", v) ||
             Utilities.EqualsIgnoreCase("sys_identity", v) ||
             Utilities.EqualsIgnoreCase("sys_indexes", v) ||
             Utilities.EqualsIgnoreCase("sys_call", v) ||
             Utilities.EqualsIgnoreCase("sys_sps", v) ||
             Utilities.EqualsIgnoreCase("sys_spparams", v) ||
             Utilities.EqualsIgnoreCase("sys_data", v) ||
             Utilities.EqualsIgnoreCase("sys_transaction", v) ||
             Utilities.EqualsIgnoreCase("sys_connect", v) ||
             Utilities.EqualsIgnoreCase("sys_disconnect", v);
    }

    /// <summary>
    /// Returns a new SpParameterInfo[] object for given SpParameterInfo[]
    /// </summary>
    internal static EvdeFen.Sql.SpParameterInfo[] CloneSpParameters(EvdeFen.Sql.SpParameterInfo[] source)
    {
      // The new array has the same length and holds whatever each element's Clone returns, so
      // replacing entries in it leaves the source array untouched; the three Clone methods that
      // follow work the same way.
      EvdeFen.Sql.SpParameterInfo[] retArray = new EvdeFen.Sql.SpParameterInfo[source.Length];
      for (var j = 0; j < source.Length; j++)
      {
        retArray[j] = source[j].Clone();
      }

      return retArray;
    }

    /// <summary>
    /// Returns a new ColumnInfo[] object for given ColumnInfo[]
    /// </summary>
    internal static EvdeFen.Sql.ColumnInfo[] CloneColumns(EvdeFen.Sql.ColumnInfo[] source)
    {
      EvdeFen.Sql.ColumnInfo[] retArray = new EvdeFen.Sql.ColumnInfo[source.Length];
      for (var j = 0; j < source.Length; j++)
      {
        retArray[j] = source[j].Clone();
      }

      return retArray;
    }

    /// <summary>
    /// Returns a new IndexInfo[] object for given IndexInfo[]
    /// </summary>
    internal static EvdeFen.Sql.IndexInfo[] CloneIndexes(EvdeFen.Sql.IndexInfo[] source)
    {
      EvdeFen.Sql.IndexInfo[] retArray = new EvdeFen.Sql.IndexInfo[source.Length];
      for (var j = 0; j < source.Length; j++)
      {
        retArray[j] = source[j].Clone();
      }

      return retArray;
    }

    /// <summary>
    /// Returns a new SchemaInfo[] object for given SchemaInfo[]
    /// </summary>
    internal static EvdeFen.Sql.SchemaInfo[] CloneSchemas(EvdeFen.Sql.SchemaInfo[] source)
    {
      EvdeFen.Sql.SchemaInfo[] retArray = new EvdeFen.Sql.SchemaInfo[source.Length];
      for (var j = 0; j < source.Length; j++)
      {
        retArray[j] = source[j].Clone();
      }

      return retArray;
    }

  }

  /// <summary>
  /// Implements a simple pseudo column class
  /// </summary>
  internal class PseudoColumn
  {
    /// <summary>
    /// Name as written in the option with hyphens removed, or "*" for the catch-all entry.
    /// </summary>
    public string ColumnName;
    /// <summary>
    /// Table part of the option entry, or "*" when the entry applies to every table, which
    /// FilterByName matches against any table.
    /// </summary>
    public string TableName;
    /// <summary>
    /// Visible, ReadOnly or Ignore, as derived by ParsePseudoColumns from the column name.
    /// </summary>
    public PseudoColumnKind Kind;

    public PseudoColumn()
    {
    }
  }
}
