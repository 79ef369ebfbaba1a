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
  /// <summary>
  /// The pieces of SchemaHelper that write a table's script from its columns.
  /// </summary>
  internal partial class SchemaHelper {
    public static string BuildScript(TableInfo table, ColumnInfo[] columns, Binding settings, string getOperation, string postOperation, string mergeOperation, string deleteOperation, string getDeletedOperation, bool sanitizeNames) {
      string text = Utilities.SanitizeIdentifier(table.GetTableName());
      TextBuilder attributes = new TextBuilder();
      SchemaHelper.AppendTableOtherAttributes(table, attributes);
      TextBuilder script = new TextBuilder(columns.Length * 200);
      TextBuilder pseudoColumns = new TextBuilder();
      script.Append("");
      script.Append("  <mirorel:info title=\"" + text + "\" description=\"" + table.GetRemark() + "\"" + attributes.ToString() + ">\r\n");
      ColumnInfo[] array = columns;
      for (int j = 0; j < array.Length; j++) {
        ColumnInfo columnInfo = array[j];
        bool flag = false;
        try {
          flag = Utilities.ParseBool(columnInfo.GetExtraInfo("IsPseudoColumn"), false);
        } catch (Exception) {
        }
        if (!flag) {
          script.Append("    " + SchemaHelper.BuildColumnElement(columnInfo, table.GetTableType(), attributes, sanitizeNames, flag) + "\r\n");
        } else {
          pseudoColumns.Append("    " + SchemaHelper.BuildColumnElement(columnInfo, table.GetTableType(), attributes, sanitizeNames, flag) + "\r\n");
        }
      }
      script.Append(pseudoColumns);
      script.Append("\r\n    <input name=\"Rows@Next\"            desc=\"Identifier for the next page of results. Do not set this value manually.\" />\r\n");
      script.Append("  </mirorel:info>\r\n\r\n");
      if (settings != null) {
        string[] array2 = settings.GetNames();
        for (int j = 0; j < array2.Length; j++) {
          string text2 = array2[j];
          string text3 = "NULL";
          try {
            text3 = settings.GetString(text2);
          } catch (NamedException) {
          }
          script.Append("  <mirorel:set attr=\"").Append(text2).Append("\" value=\"")
            .Append(text3)
            .Append("\" />\r\n");
        }
      }
      script.Append(SchemaHelper.BuildMethodScript("GET", getOperation));
      if (!Utilities.EqualsIgnoreCase(table.GetTableType(), "VIEW")) {
        script.Append(SchemaHelper.BuildMethodScript("POST", postOperation));
        script.Append(SchemaHelper.BuildMethodScript("MERGE", mergeOperation));
        script.Append(SchemaHelper.BuildMethodScript("DELETE", deleteOperation));
        script.Append(SchemaHelper.BuildMethodScript("GETDELETED", getDeletedOperation));
      }
      script.Append("</mirorel:script>");
      return script.ToString();
    }
    private static string BuildColumnElement(ColumnInfo column, string tableType, TextBuilder attributes, bool sanitizeName, bool isPseudoColumn) {
      string text = Asn1Codec.SqlMetadataHelper.TypeNameFromCode(column.GetDataType());
      string text2 = (column.GetIsKey() ? " key=\"true\"" : "");
      string text3 = "";
      string text4 = SchemaHelper.BuildSizeAttributes(column);
      string text5 = SchemaHelper.BuildReadonlyAttribute(column, tableType);
      SchemaHelper.AppendColumnOtherAttributes(column, attributes);
      string format = "<" + ((!isPseudoColumn) ? "attr" : "input") + " name=\"{0}\" xs:type=\"{1}\"{2}{3}{4}{5} description=\"{6}\"{7}/>";
      return string.Format(format, new object[] {
        sanitizeName ? Utilities.SanitizeIdentifier(column.GetColumnName()) : column.GetColumnName(),
        text,
        text2,
        text3,
        text4,
        text5,
        Utilities.EscapeXml(column.GetDescription()),
        attributes.ToString()
      });
    }
    private static string BuildSizeAttributes(ColumnInfo column) {
      string text = "";
      if (column.GetDataType() != 12 && column.GetDataType() != 5 && column.GetDataType() != 6 && column.GetDataType() != 3 && column.GetDataType() != 11 && column.GetDataType() != 10 && column.GetDataType() != 2) {
        if (column.GetDataType() != 7 && column.GetDataType() != 8 && column.GetDataType() != 15) {
          text = " columnsize=\"" + column.GetColumnSize() + "\"";
        } else {
          text = string.Concat(new object[] {
            " columnsize=\"",
            column.GetPrecision(),
            "\"  scale=\"",
            column.GetScale(),
            "\""
          });
        }
      }
      return text;
    }
    private static string BuildReadonlyAttribute(ColumnInfo column, string tableType) {
      string text = "";
      if (!Utilities.EqualsIgnoreCase(tableType, "VIEW")) {
        if (column.GetIsReadonly()) {
          text = " readonly=\"true\"";
        } else {
          text = " readonly=\"false\"";
        }
      }
      return text;
    }
    private static void AppendColumnOtherAttributes(ColumnInfo column, TextBuilder builder) {
      builder.SetLength(0);
      Asn1Codec.ArrayListEnumerator enumerator = column.GetExtraInfo().GetKeyList();
      while (enumerator.HasNext()) {
        string text = (string)enumerator.Next();
        if (text.ToLower().StartsWith("other:")) {
          string text2 = (string)column.GetExtraInfo().Get(text);
          builder.Append(" " + text.ToLower() + "=\"" + Utilities.EscapeXml(text2) + "\"");
        }
      }
    }
    private static void AppendTableOtherAttributes(TableInfo table, TextBuilder builder) {
      builder.SetLength(0);
      Asn1Codec.ArrayListEnumerator enumerator = table.GetExtraInfo().GetKeyList();
      while (enumerator.HasNext()) {
        string text = (string)enumerator.Next();
        if (text.ToLower().StartsWith("other:")) {
          string text2 = (string)table.GetExtraInfo().Get(text);
          builder.Append(" " + text.ToLower() + "=\"" + Utilities.EscapeXml(text2) + "\"");
        }
      }
    }
    private static string BuildMethodScript(string method, string operation) {
      string result = "";
      if (!Utilities.IsNullOrEmpty(method) && !Utilities.IsNullOrEmpty(operation)) {
        result = string.Format("\r\n  <mirorel:script method=\"{0}\">\r\n    <mirorel:call op=\"{1}\">\r\n      <mirorel:push/>\r\n    </mirorel:call>\r\n  </mirorel:script>\r\n", method, operation);
      }
      return result;
    }
  }
}
