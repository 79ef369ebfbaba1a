/*
 * Supports CAST by passing the value through unchanged and exposing helpers that read the target
 * type, precision and scale from the argument array. The type name in args[1] is lowercased,
 * mapped to a canonical name and turned into a code by SqlMetadataHelper; precision and scale come
 * from the optional third and fourth arguments.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// SQL-92 CAST function
  /// </summary>
  internal sealed class CastFunction2 : ValidatedFunctionBase {
    
    public CastFunction2()
      : base("CAST", -99, 2, 255) {
    }
    
    public override object Evaluate(object[] args) {
      if(args != null && args.Length > 0) {
        return args[0];
      }
      return null;
    }

    public override bool IsEvaluatedOnServer() {
      bool retVal = false; return retVal;
    }
    
    /// <summary>
    /// Find return data type
    /// </summary>
    public static int GetDataTypeCode(object[] args) {
      // args[1] must be a string; matching is by equality or prefix, so "integer" maps to int and
      // any name beginning with "short" maps to short.
      string dataType = ((string)args[1]).ToLower();
      string typeName;
      if(dataType.Equals("varchar") || dataType.Equals("string") ||
        dataType.Equals("nvarchar") || dataType.Equals("nchar")) {
        typeName = "string";
      }
      else if(dataType.StartsWith("short")) { typeName = "short"; }
      else if(dataType.StartsWith("int")) { typeName = "int"; }
      else if(dataType.Equals("long") || dataType.Equals("bigint")) {
        typeName = "long";
      }
      else if(dataType.Equals("float")) { typeName = "float"; }
      else if(dataType.Equals("double") || dataType.Equals("real")) {
        typeName = "double";
      }
      else if(dataType.Equals("decimal")) { typeName = "decimal"; }
      else if(dataType.Equals("bool") || dataType.Equals("boolean")) {
        typeName = "boolean";
      }
      else if(dataType.StartsWith("datetime") || dataType.Equals("timestamp")) {
        typeName = "datetime";
      }
      else if(dataType.StartsWith("date")) { typeName = "date"; }
      else if(dataType.Equals("time")) { typeName = "time"; }
      else { throw ErrorFactory.W("sql:function", "Unknown datatype: {0}.", new object[]{dataType}); }
      return (SqlMetadataHelper.GetTypeCode(typeName));
    }

    public static int GetPrecision(object[] args) {
      try {
        // A missing or unconvertible value gives -1; any exception is rethrown as a new Exception
        // whose message comes from ErrorFormatter.k.
        if(args.Length >= 3)
          return ValidatedFunctionBase.converter.ToInt32(args[2], -1);
        return -1;
      }
      catch(Exception cE) {
        throw new Exception(ErrorFormatter.k(cE));
      }
    }

    public static int GetScale(object[] args) {
      try {
        if(args.Length >= 4)
          return ValidatedFunctionBase.converter.ToInt32(args[3], -1);
        return -1;
      }
      catch(Exception cE) {
        throw new Exception(ErrorFormatter.k(cE));
      }
    }
  }
}
