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
  /// The pieces of SchemaHelper that work on the cache connection and the column list.
  /// </summary>
  internal partial class SchemaHelper {
    public static long CountAffectedRows(IResultSet resultSet) {
      long num;
      if (resultSet is ResultSetBase) {
        num = ((ResultSetBase)resultSet).GetPageIndex();
      } else {
        num = resultSet.GetRowsAffected();
      }
      return num;
    }
    public static void LogPageSuccess(CacheDataConnection connection, string nextPage, long count, long startTime) {
      TextBuilder builder = new TextBuilder();
      builder.Append(MessageCatalog.Format("Page successful: {0} results ({1} ms).", new object[] { count, SystemHelper.NowUnixMillis() - startTime }));
      if (nextPage != null) {
        builder.Append(" ").Append(MessageCatalog.Format("NextPage: [{0}].", new object[] { nextPage }));
      }
      connection.SetAttribute(builder.ToString(), 2);
    }
    public static void LogQueryExecution(CacheDataConnection connection, SqlParser parser, int behavior, long count, long startTime) {
      TextBuilder builder = new TextBuilder();
      builder.Append(MessageCatalog.Format("Executed query: [{0}].", new object[] { parser.GetOriginal() }));
      if (CacheFlags.HasBitTwo(behavior)) {
        builder.Append(" ").Append(MessageCatalog.Format("Mode: [Schema Only].", new object[0]));
      }
      if (parser.GetSelect() != null && count >= 0L) {
        builder.Append(" ").Append(MessageCatalog.Format("Success: {0} results ({1} ms).", new object[] { count, SystemHelper.NowUnixMillis() - startTime }));
      } else {
        builder.Append(" ").Append(MessageCatalog.Format("Success: ({0} ms).", new object[] { SystemHelper.NowUnixMillis() - startTime }));
      }
      connection.SetAttribute(builder.ToString(), 1);
    }
    public static ColumnInfoCollection WrapColumns(IDataConnection connection, string catalog, string schema, string table) {
      ColumnInfoCollection result = new ColumnInfoCollection(SchemaHelper.GetColumnsOrThrow(connection, catalog, schema, table));
      return result;
    }
    public static TableInfo GetTableInfo(ElementFactory context, string table, bool includeViews) {
      TableInfo result = SchemaHelper.FindTableInfo((IDataConnection)context.GetProperty("connection"), null, null, table, includeViews, false);
      return result;
    }
    public static TableInfo FindTableInfo(IDataConnection connection, string catalog, string schema, string table, bool includeViews, bool refresh) {
      TableInfoList tables = new TableInfoList();
      TableInfoList views = new TableInfoList();
      if (connection is CacheDataConnection) {
        CacheDataConnection cacheConnection = (CacheDataConnection)connection;
        return cacheConnection.GetTableInfo(catalog, schema, table, includeViews, refresh);
      }
      try {
        tables = new TableInfoList(connection.GetTables(catalog, schema, table));
        views = (includeViews ? new TableInfoList(connection.GetViews(catalog, schema, table)) : new TableInfoList());
      } catch (Exception ex) {
        throw new NamedException("ListTables", Utilities.GetMessage(ex));
      }
      if (!tables.Contains(table) && (!includeViews || !views.Contains(table))) {
        throw ErrorFactory.CreateException("ListTables", "A table could not be found that matches {0}.", new object[] { table });
      }
      if (tables.Contains(table) && views.Contains(table)) {
        throw ErrorFactory.CreateException("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { table });
      }
      if (tables.Contains(table)) {
        return tables.TableNamed(table);
      }
      return views.TableNamed(table);
    }
  }
}
