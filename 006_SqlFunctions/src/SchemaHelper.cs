/*
 * Converts between the type descriptions the SQL layer uses and runs small helper tasks for
 * statement handling. Type names are resolved through a lower-case lookup table that the static
 * constructor fills, and CLR types, DbType values and integer type codes are mapped to one
 * another. Parsed statement placeholders are bound to supplied values, by position for callable or
 * exec statements and by name otherwise. The class also searches condition trees for a column's
 * compared value, builds compact names for formula columns, parses booleans, integers and
 * key/value strings, and fetches column metadata, which it turns into named exceptions when the
 * lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Transactions;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal partial class SchemaHelper {
    static SchemaHelper() {
      // Matches a string that has no double quote, single quote, equals sign, semicolon,
      // whitespace or control character; the empty string matches.
      SchemaHelper.SafeValuePattern = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);
      // Every key below is lower case, because ResolveTypeName lowercases its input before the
      // lookup. Several aliases, with and without the "xs:" prefix, map to the same CLR type.
      SchemaHelper.TypeMap = new Dictionary<string, Type>();
      SchemaHelper.TypeMap["string"] = typeof(String);
      SchemaHelper.TypeMap["int"] = typeof(int);
      SchemaHelper.TypeMap["int16"] = typeof(int);
      SchemaHelper.TypeMap["xs:int"] = typeof(int);
      SchemaHelper.TypeMap["integer"] = typeof(int);
      SchemaHelper.TypeMap["xs:integer"] = typeof(int);
      SchemaHelper.TypeMap["int32"] = typeof(int);
      SchemaHelper.TypeMap["long"] = typeof(long);
      SchemaHelper.TypeMap["xs:long"] = typeof(long);
      SchemaHelper.TypeMap["int64"] = typeof(long);
      SchemaHelper.TypeMap["bool"] = typeof(bool);
      SchemaHelper.TypeMap["xs:bool"] = typeof(bool);
      SchemaHelper.TypeMap["boolean"] = typeof(bool);
      SchemaHelper.TypeMap["xs:boolean"] = typeof(bool);
      SchemaHelper.TypeMap["datetime"] = typeof(DateTime);
      SchemaHelper.TypeMap["xs:datetime"] = typeof(DateTime);
      SchemaHelper.TypeMap["date"] = typeof(DateTime);
      SchemaHelper.TypeMap["xs:date"] = typeof(DateTime);
      SchemaHelper.TypeMap["decimal"] = typeof(decimal);
      SchemaHelper.TypeMap["xs:decimal"] = typeof(decimal);
      SchemaHelper.TypeMap["time"] = typeof(TimeSpan);
      SchemaHelper.TypeMap["xs:time"] = typeof(TimeSpan);
      SchemaHelper.TypeMap["double"] = typeof(double);
      SchemaHelper.TypeMap["xs:double"] = typeof(double);
      SchemaHelper.TypeMap["object"] = typeof(object);
      SchemaHelper.TypeMap["type"] = typeof(Type);
    }
    /// <summary>
    /// TimeSpan is tested first because its TypeCode is Object, which the switch would otherwise
    /// map to DbType.Object. A null type gives TypeCode.Empty, and unlisted codes such as Char
    /// reach the default branch, so both throw.
    /// </summary>
    public static DbType ToDbType(Type type) {
      if (type == typeof(TimeSpan)) {
        return DbType.Time;
      }
      switch (Type.GetTypeCode(type)) {
      case TypeCode.SByte:
        return DbType.SByte;
      case TypeCode.UInt16:
        return DbType.UInt16;
      case TypeCode.UInt32:
        return DbType.UInt32;
      case TypeCode.UInt64:
        return DbType.UInt64;
      case TypeCode.Object:
        return DbType.Object;
      case TypeCode.DBNull:
        return DbType.Object;
      case TypeCode.Boolean:
        return DbType.Boolean;
      case TypeCode.Byte:
        return DbType.Byte;
      case TypeCode.Int16:
        return DbType.Int16;
      case TypeCode.Int32:
        return DbType.Int32;
      case TypeCode.Int64:
        return DbType.Int64;
      case TypeCode.Single:
        return DbType.Single;
      case TypeCode.Double:
        return DbType.Double;
      case TypeCode.Decimal:
        return DbType.Decimal;
      case TypeCode.DateTime:
        return DbType.DateTime;
      case TypeCode.String:
        return DbType.String;
      case TypeCode.Empty:
      default:
        throw new SystemException(ErrorFactory.FormatMessage("Invalid data type", new object[0]));
      }
    }
    /// <summary>
    /// Resolves a name and falls back to string for unknown names, so it never returns null.
    /// </summary>
    public static Type ResolveType(string typeName) {
      Type type = SchemaHelper.ResolveTypeName(typeName, false);
      return type;
    }
    /// <summary>
    /// Resolution runs in this order: null or empty gives string; then the lower-cased table
    /// lookup, so "XS:Int" finds int; then Type.GetType with the original casing, so "System.Guid"
    /// finds Guid. Exceptions from Type.GetType are swallowed. A name that is still unknown gives
    /// string, or null when nullIfUnknown is set.
    /// </summary>
    public static Type ResolveTypeName(string typeName, bool nullIfUnknown) {
      if (string.IsNullOrEmpty(typeName)) {
        return typeof(string);
      }
      string text = typeName.ToLower();
      Type result = (SchemaHelper.TypeMap.ContainsKey(text) ? SchemaHelper.TypeMap[text] : null);
      if (result != null) {
        return result;
      }
      try {
        result = Type.GetType(typeName);
        if (result != null) {
          return result;
        }
      } catch {
      }
      return (!nullIfUnknown) ? typeof(string) : null;
    }
    /// <summary>
    /// Byte maps to "uint" and SByte to "int". Every DbType not listed, for example Date, Guid or
    /// Object, becomes "string".
    /// </summary>
    public static string ToTypeName(DbType dbType) {
      string typeName;
      switch (dbType) {
      case DbType.SByte:
        typeName = "int";
        break;
      case DbType.UInt16:
        typeName = "uint";
        break;
      case DbType.UInt32:
        typeName = "uint";
        break;
      case DbType.UInt64:
        typeName = "ulong";
        break;
      case DbType.Boolean:
        typeName = "boolean";
        break;
      case DbType.Byte:
        typeName = "uint";
        break;
      case DbType.Int16:
        typeName = "int";
        break;
      case DbType.Int32:
        typeName = "int";
        break;
      case DbType.Int64:
        typeName = "long";
        break;
      case DbType.Single:
        typeName = "float";
        break;
      case DbType.Double:
        typeName = "double";
        break;
      case DbType.Decimal:
        typeName = "decimal";
        break;
      case DbType.DateTime:
        typeName = "datetime";
        break;
      case DbType.Time:
        typeName = "time";
        break;
      default:
        typeName = "string";
        break;
      }
      return typeName;
    }
    /// <summary>
    /// A plain cast with no validation, so any int is accepted, including combined flag values.
    /// </summary>
    public static CommandBehavior ToCommandBehavior(int value) {
      CommandBehavior commandBehavior = (CommandBehavior)value;
      return commandBehavior;
    }
    public static int CommandBehaviorToInt(CommandBehavior behavior) {
      return (int)behavior;
    }
    /// <summary>
    /// Input is trimmed and lower-cased, so " YES " gives true. Null, empty and unrecognised text
    /// all give false, the same result as an explicit "no".
    /// </summary>
    public static bool ParseBoolean(string value) {
      if (value == null || value.Length <= 0) {
        return false;
      }
      value = value.Trim().ToLower();
      if (value.Equals("1") || value.Equals("y") || value.Equals("yes") || value.Equals("true")) {
        return true;
      }
      if (value.Equals("0") || value.Equals("n") || value.Equals("no") || value.Equals("false")) {
        return false;
      }
      return false;
    }
    /// <summary>
    /// Reads key/value pairs until the parser returns null. The first occurrence of a key wins and
    /// later duplicates are ignored. Pairs with a null key are skipped, and a null value is stored
    /// as an empty string.
    /// </summary>
    public static ExtraInfoMap ParseParameters(string text) {
      ExtraInfoMap map = new ExtraInfoMap();
      ConnectionStringParser parser = new ConnectionStringParser(text);
      while (true) {
        ConnectionStringToken token = parser.ReadNextPair();
        if (token == null) {
          break;
        }
        if (token.Key != null && !map.ContainsKey(token.Key)) {
          map.PutValue(token.Key, (token.Value == null) ? "" : token.Value);
        }
      }
      return map;
    }
    /// <summary>
    /// Walks the condition tree breadth-first, because TakeAt(0) treats the list as a queue, so a
    /// match nearer the root wins over a deeper one. It returns the right side of the first
    /// criteria whose left side is a general column equal to columnName. With likeOnly set, only
    /// LIKE comparisons count. It returns null when the condition is null or nothing matches.
    /// </summary>
    internal static SqlExpression FindMatchingExpression(SqlConditionNode condition, string columnName, bool likeOnly) {
      if (condition == null) {
        return null;
      }
      TypedList<SqlExpression> pending = new TypedList<SqlExpression>();
      pending.Add(condition);
      while (pending.GetCount() > 0) {
        SqlExpression sqlExpression = pending.TakeAt(0);
        if (sqlExpression is SqlCriteria) {
          SqlCriteria sqlCriteria = (SqlCriteria)sqlExpression;
          if (sqlCriteria.GetLeft() is SqlGeneralColumn && ((SqlColumn)sqlCriteria.GetLeft()).Equals(columnName) && (!likeOnly || (likeOnly && sqlCriteria.GetOperator() == ComparisonType.LIKE))) {
            return sqlCriteria.GetRight();
          }
        } else {
          // Any node that is not a criteria is treated as a condition, and both of its children
          // are queued.
          SqlCondition sqlCondition = (SqlCondition)sqlExpression;
          pending.Add(sqlCondition.GetLeft());
          pending.Add(sqlCondition.GetRight());
        }
      }
      return null;
    }
    /// <summary>
    /// Nothing is bound when there is no parser, no statement or no placeholder list. Each
    /// placeholder gets a new SqlValue built from the matched parameter's data type, original value
    /// and the given formats.
    /// </summary>
    public static void BindParameters(SqlParser parser, QueryParameterCollection parameters, string[] formats) {
      if (parser == null || parser.GetStatement() == null) {
        return;
      }
      SqlCollection<SqlValueExpression> parameterList = parser.GetStatement().GetParameterList();
      if (parameterList != null) {
        // Positional binding: the n-th placeholder takes the n-th supplied parameter. Extra
        // parameters are ignored, and too few parameters throws, naming the first unbound
        // placeholder.
        if (parser.GetCallable() != null || parser.GetExec() != null) {
          int num = 0;
          using (SqlCollectionEnum<SqlValueExpression> enumerator = parameterList.GetEnumerator()) {
            while (enumerator.MoveNext()) {
              SqlValueExpression current = enumerator.Current;
              QueryParameter queryParameter = SchemaHelper.GetParameterAt(parameters, num);
              if (queryParameter == null) {
                throw new NamedException("EvdeFenStatement", ErrorFactory.FormatMessage("Unable to bind the parameter: {0}.", new object[] { current.GetParameterName() }));
              }
              current.UpdateValue(new SqlValue(queryParameter.GetDataType(), queryParameter.GetOriginalValue(), formats));
              num++;
            }
            // Returning here keeps callable and exec statements out of the name-based loop below.
            return;
          }
        }
        // Name-based binding: each placeholder is looked up by name, and a missing match throws
        // with that placeholder's name.
        using (SqlCollectionEnum<SqlValueExpression> enumerator = parameterList.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            SqlValueExpression current = enumerator.Current;
            QueryParameter queryParameter = SchemaHelper.FindParameterByName(parameters, current.GetParameterName());
            if (queryParameter == null) {
              throw new NamedException("EvdeFenStatement", ErrorFactory.FormatMessage("Unable to bind the parameter: {0}.", new object[] { current.GetParameterName() }));
            }
            current.UpdateValue(new SqlValue(queryParameter.GetDataType(), queryParameter.GetOriginalValue(), formats));
          }
        }
      }
    }
    public static QueryParameter FindParameterByName(QueryParameterCollection parameters, string name) {
      for (int i = 0; i < parameters.Size(); i++) {
        QueryParameter queryParameter = parameters.Get(i);
        string text = (name.StartsWith("@") ? StringUtil.Substring(name, 1) : name);
        string text2 = queryParameter.GetName();
        text2 = ((text2 != null && text2.StartsWith("@")) ? StringUtil.Substring(text2, 1) : text2);
        if (Utilities.EqualsIgnoreCase(text, text2)) {
          return queryParameter;
        }
      }
      return null;
    }
    /// <summary>
    /// Returns null for a null collection or an index at or past the end.
    /// </summary>
    public static QueryParameter GetParameterAt(QueryParameterCollection parameters, int index) {
      if (parameters != null && index < parameters.Size()) {
        return parameters.Get(index);
      }
      return null;
    }
    /// <summary>
    /// Adds the UTF-16 code units and returns the total as decimal text, so "ab" gives 97 + 98 =
    /// "195" and an empty string gives "0". Any reordering of the same characters gives the same
    /// result.
    /// </summary>
    public static string SumCharCodes(string text) {
      long num = 0L;
      for (int i = 0; i < text.Length; i++) {
        char ch = text[i];
        num += (long)((int)ch);
      }
      return string.Concat(num);
    }
    /// <summary>
    /// A built name of up to 15 characters is kept as it is. A longer one is replaced by "rsbexpr"
    /// followed by its character-code sum, which keeps the result short.
    /// </summary>
    public static string BuildFormulaColumnName(SqlFormulaColumn column) {
      TextBuilder builder = new TextBuilder();
      SchemaHelper.AppendFormulaParts(column, builder);
      string text = builder.ToString();
      if (text.Length > 15) {
        text = "rsbexpr" + SchemaHelper.SumCharCodes(text);
      }
      return text;
    }
    /// <summary>
    /// Nested formulas are appended recursively, with "_" written before a name only when the
    /// builder already has text. Wildcard arguments are skipped, column arguments contribute their
    /// column name, and other arguments contribute their evaluated value as a string. For a formula
    /// named ROUND with a column argument price and a literal 2, the text is "ROUND_price_2", with
    /// the two argument parts sanitized.
    /// </summary>
    private static void AppendFormulaParts(SqlFormulaColumn column, TextBuilder builder) {
      if (builder.GetLength() > 0) {
        builder.Append("_");
      }
      builder.Append(column.GetColumnName());
      using (SqlCollectionEnum<SqlExpression> enumerator = column.GetParameters().GetEnumerator()) {
        while (enumerator.MoveNext()) {
          SqlExpression current = enumerator.Current;
          if (current is SqlFormulaColumn) {
            SchemaHelper.AppendFormulaParts((SqlFormulaColumn)current, builder);
          } else if (!(current is SqlWildcardColumn)) {
            string text = "";
            if (current is SqlColumn) {
              text = ((SqlColumn)current).GetColumnName();
            } else {
              try {
                // If evaluation throws, the text stays empty and a lone "_" plus the sanitized
                // empty string is still appended.
                text = current.Evaluate().GetValueAsString("");
              } catch (Exception) {
              }
            }
            builder.Append("_" + SchemaHelper.SanitizeName(text));
          }
        }
      }
    }
    private static string SanitizeName(string text) {
      string value = Utilities.SanitizeIdentifier(text);
      return value;
    }
    /// <summary>
    /// True only for boxed numeric primitives. Null, char, bool and numeric-looking strings give
    /// false.
    /// </summary>
    public static bool IsNumeric(object value) {
      return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
    }
    /// <summary>
    /// Uses int.Parse with the current culture. Any failure, including null, bad format or
    /// overflow, is rethrown as a NamedException that includes the text.
    /// </summary>
    public static int ParseInt(string text) {
      try {
        return int.Parse(text);
      } catch (Exception) {
        throw new NamedException("mirorel:parseint", "Not a valid integer [" + text + "].");
      }
    }
    /// <summary>
    /// Builds the path ApplicationData/EvdeFen/&lt;name&gt;, where name is the assembly's product
    /// attribute if present and otherwise the assembly's simple name. It only builds the path and
    /// does not create any directory.
    /// </summary>
    public static string GetCacheFilePath() {
      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      object[] customAttributes = executingAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
      string text = null;
      if (customAttributes.Length > 0) {
        AssemblyProductAttribute assemblyProductAttribute = customAttributes[0] as AssemblyProductAttribute;
        if (assemblyProductAttribute != null) {
          text = assemblyProductAttribute.Product;
        }
      }
      if (text == null) {
        text = executingAssembly.GetName().Name;
      }
      string text2 = "EvdeFen" + FileHandle.DirectorySeparator() + text;
      string value = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), text2);
      return value;
    }
    public static string GetAppDataFolder() {
      string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      return folderPath;
    }
    /// <summary>
    /// Sorts integer type codes into three groups: number, boolean and date/time. Codes 13, 16 and
    /// every unlisted code become STRING.
    /// </summary>
    public static SqlValueType ToSqlValueType(int typeCode) {
      switch (typeCode) {
      case 2:
      case 7:
      case 8:
      case 10:
      case 11:
      case 12:
      case 15:
        return SqlValueType.NUMBER;
      case 3:
        return SqlValueType.BOOLEAN;
      case 5:
      case 6:
      case 17:
        return SqlValueType.DATETIME;
      case 13:
        return SqlValueType.STRING;
      case 16:
        return SqlValueType.STRING;
      default:
        return SqlValueType.STRING;
      }
    }
    /// <summary>
    /// Codes 2 and 10 break out of the switch and reach the Int16 return after it. Codes 15 and 8
    /// share Double. Code 13 gives Object here, although ToSqlValueType treats it as STRING.
    /// Unlisted codes give String.
    /// </summary>
    public static DbType ToDbTypeFromCode(int typeCode) {
      switch (typeCode) {
      case 2:
      case 10:
        break;
      case 11:
        return DbType.Int32;
      case 12:
        return DbType.Int64;
      case 13:
        return DbType.Object;
      case 15:
      case 8:
        return DbType.Double;
      case 3:
        return DbType.Boolean;
      case 5:
        return DbType.Date;
      case 6:
        return DbType.DateTime;
      case 7:
        return DbType.Decimal;
      case 17:
        return DbType.Time;
      default:
        return DbType.String;
      }
      return DbType.Int16;
    }
    /// <summary>
    /// Passes null catalog and schema, so the connection decides how to match the table.
    /// </summary>
    public static ColumnInfo[] GetColumns(IDataConnection connection, string table) {
      return SchemaHelper.GetColumnsOrThrow(connection, null, null, table);
    }
    /// <summary>
    /// Any exception from the connection is rethrown as a "ListColumns" NamedException carrying its
    /// message. A null or empty result also throws, naming the table, so a successful call always
    /// returns at least one column.
    /// </summary>
    public static ColumnInfo[] GetColumnsOrThrow(IDataConnection connection, string catalog, string schema, string table) {
      ColumnInfo[] array = null;
      try {
        array = connection.GetColumns(catalog, schema, table);
      } catch (Exception ex) {
        throw new NamedException("ListColumns", Utilities.GetMessage(ex));
      }
      if (array == null || array.Length == 0) {
        throw ErrorFactory.CreateException("ListColumns", "A table could not be found that matches {0}.", new object[] { table });
      }
      return array;
    }
    private static Regex SafeValuePattern;

    /// <summary>
    /// Filled once in the static constructor and only read afterwards, by ResolveTypeName.
    /// </summary>
    private static Dictionary<string, Type> TypeMap;
  }
}
