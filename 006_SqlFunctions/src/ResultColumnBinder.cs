/*
 * Binds a row of query results to the columns of a target table. The constructor reads the table's
 * column names, types and sizes once. Each BindResultSet or BindReader call then matches result
 * columns to table columns by name, converts and size-checks each value, stores it on the column
 * descriptor, and rebuilds the parameter list and its readable text. GetValues and GetAllValues
 * read the stored values back, in result-column order once a mapping exists.
 */
using System;
using System.Data;
using System.Net.Sockets;
using System.Management;
using System.Security.Cryptography;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class ResultColumnBinder {

   /// <summary>
   /// Holds one table column: its name, a type code equal to the integer value of its DbType, its
   /// schema size, the .NET type name and the most recently bound value.
   /// </summary>
   public sealed class ColumnDescriptor {
      public string GetNetTypeName() {
         return this.netTypeName;
      }      
      
      public void SetNetTypeName(string c) {
         this.netTypeName = c;
      }      
      
      public DbType GetDbType() {
         return this.dbType;
      }      
      
      public void SetDbType(DbType c) {
         this.dbType = c;
      }
      public string GetName() {
         return this.name;
      }
      private string name;
      private int typeCode;
      private int size;
      private object value;
      private string netTypeName;

      public int GetTypeCode() {
         return this.typeCode;
      }      

      public int GetSize() {
         return this.size;
      }

      public object GetValue() {
         return this.value;
      }      
      public void SetValue(object c) {
         this.value = c;
      }
      private DbType dbType;

      public ColumnDescriptor(string c, int i, int m, object p) : base(){
         this.name = c;
         this.typeCode = i;
         this.size = m;
         this.value = p;
      }
   }
   private ExpressionList<ColumnDescriptor> columns;
   /// <summary>
   /// Column names that already produced a truncation warning, each mapped to the length that
   /// triggered it, so every column is warned about only once per binder.
   /// </summary>
   private TypedHashtable<string, int> truncationWarnings = null;
   private CacheDataAccess dataAccess;
   private bool truncateStrings = false;
   private bool replaceInvalidDates = false;
   private ExpressionList<QueryParameter2> parameters;
   private SqlTable table;
   /// <summary>
   /// For each result-set position, the index of the matching table column. It is built on the
   /// first bind and reused by later ones.
   /// </summary>
   private int[] columnMap;

   private TextBuilder parameterText;

   public ResultColumnBinder(CacheDataAccess access, SqlTable sourceTable) {
      // Both flags are read once here. Invalid-date replacement is on when either the access
      // settings or the replication config option enables it.
      truncateStrings = access.GetSettings().AutoTruncateStrings;
      replaceInvalidDates = access.GetSettings().ReplaceInvalidDatesWithNull || MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.ReplicationReplaceInvalidDatesWithNull);
      dataAccess = access;
      table = sourceTable;
      truncationWarnings = new TypedHashtable<string, int>();
      this.LoadColumns();
   }

   /// <summary>
   /// Columns are rebuilt from scratch. With no table given, the access object's current table is
   /// used, and if there is still no table the column list stays empty.
   /// </summary>
   private void LoadColumns() {
      this.columns = new ExpressionList<ColumnDescriptor>();
      bool connected = false;
      parameters = new ExpressionList<QueryParameter2>();
      if (table == null) {
         table = dataAccess.GetCurrentTable();
      }
      if (dataAccess == null || table == null) {
         return;
      }
      IDataReader reader = null;
      try {
         connected = dataAccess.GetDriver().IsClosed();
         // A closed driver is opened for the query and closed again in finally; errors from the
         // close are ignored.
         if (connected) {
            dataAccess.GetDriver().Open();
         }
         // WHERE 0=1 matches no rows, so the reader, run with SchemaOnly, delivers only the column
         // layout.
         string query = "SELECT * FROM " + dataAccess.GetDriver().GetTableReference(table) + " WHERE 0=1";
         reader = dataAccess.ExecuteReaderWithFlags(query, CommandBehavior.SchemaOnly, null, 4);
         int fieldCount = reader.FieldCount;
         DataTable schema = reader.GetSchemaTable();
         // The schema table has one row per result column, in column order, and supplies the name,
         // .NET type and size for each descriptor.
         for (int i = 0; i < fieldCount; i++) {
            string columnName = schema.Rows[i]["ColumnName"] as string;
            Type dataType = (Type)schema.Rows[i]["DataType"];
            DbType columnDbType = SchemaHelper.ToDbType(dataType);
            string typeName = dataType.Name;
            int columnSize = (int)schema.Rows[i]["ColumnSize"];
            int typeCode = (int)columnDbType;
            ColumnDescriptor column = new ColumnDescriptor(columnName, typeCode, columnSize, null);
            column.SetNetTypeName(typeName);
            column.SetDbType(columnDbType);
            this.columns.Add(column);
         }
      } finally {
         if (reader != null) {
            reader.Close();
         }
         if (connected) {
            try {
               dataAccess.GetDriver().CloseAll();
            } catch (Exception) {
            }
         }
      }
   }

   public ExpressionList<QueryParameter2> GetParameters() {
      return parameters;
   }

   public ColumnDescriptor GetColumn(int index) {
      return this.columns.GetAt(index);
   }

   public int GetColumnCount() {
      return this.columns.GetCount();
   }

   public void BindResultSet(IResultSet resultSet) {
      Bind(resultSet, null);
   }

   public void BindReader(IDataReader reader) {
      Bind(null, reader);
   }

   private void Bind(IResultSet resultSet, IDataReader reader) {
      // The parameter text is reset on every call, even when nothing is bound, while the parameter
      // list is cleared only once a source is present.
      this.parameterText = new TextBuilder();
      if (resultSet == null && (reader == null || reader.IsClosed)) {
         return;
      }
      parameters.Clear();
      // Reader positions go through helpers that take 1-based ordinals and subtract one, hence the
      // i + 1 used below.
      int count = resultSet != null ? ResultSetHelper.GetColumnCount(resultSet) : GetFieldCount(reader);
      DbType dbType = DbType.String;
      // The map is built only once, so later binds are expected to deliver the same column layout.
      if (columnMap == null) {
         columnMap = new int[count];
         int position = 0;
         ItemEnumerator<ColumnDescriptor> cursor = this.columns.GetCursor();
         try {
            while (cursor.MoveNext()) {
               ColumnDescriptor column = cursor.Current;
               for (int i = 0; i < count; i++) {
                  string alias = resultSet == null ? GetReaderName(reader, i + 1) : resultSet.GetMetadata()[i].GetColumnAlias();
                  // Names match case-insensitively, so a table column "Id" matches a result alias
                  // "ID".
                  if (column.GetName().ToLower().Equals(alias.ToLower())) {
                     columnMap[i] = position;
                     break;
                  }
               }
               position++;
            }
         } finally {
            if (cursor != null) {
               ((IDisposable)cursor).Dispose();
            }
         }
      }
      ProviderBase provider = dataAccess.GetDriver().GetProvider();
      for (int i = 0; i < columnMap.Length; i++) {
         ColumnDescriptor column = this.columns.GetAt(columnMap[i]);
         dbType = column.GetDbType();
         // A map built from a wider first row can be longer than a later row. For example, a map
         // of 5 with a row of 3 stops after three parameters.
         if (i >= count) {
            break;
         }
         object value = "";
         if (resultSet != null) {
            try {
               value = resultSet.GetValue(i);
               // Date values are turned into DateTime before the provider converts them to the
               // column's DbType. Any failure is logged and the value becomes DBNull.
               if (value is DateValue) {
                  value = ((DateValue)value).ToDateTime();
               }
               value = provider.ConvertParameterValue(value, dbType);
            } catch (Exception) {
               dataAccess.Log(Utilities.FormatWith("The value [{0}] for column [{1}] is not suitable for type: [{2}].", new string[] { (string)resultSet.GetValue(i, 16), column.GetName(), resultSet.GetMetadata()[i].GetDataTypeName() }), 1);
               value = DBNull.Value;
            }
         }
         // Reader values are taken as they are, without the provider conversion that result-set
         // values get.
         object rawValue = resultSet != null ? value : GetReaderValue(reader, i + 1);
         object checkedValue = CheckSize(column, rawValue);
         column.SetValue(checkedValue);
         parameters.Add(new QueryParameter2(dbType, checkedValue));
         if (this.parameterText.W() > 0) {
            this.parameterText.TO(", ");
         }
         // Each parameter adds a bracketed entry with the column name, numeric type code and
         // checked value, and entries are separated by commas.
         this.parameterText.TO(MessageCatalog.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { column.GetName(), column.GetTypeCode(), checkedValue }));
      }
   }

   public string GetParameterText() {
      return this.parameterText.ToString();
   }

   /// <summary>
   /// Only string-typed, non-null values longer than the column size are examined, and only when
   /// the provider reports identity support. Example: with size 10, a 14-character value becomes
   /// its first 10 characters when truncation is on; otherwise it stays whole and the log says it
   /// may be truncated.
   /// </summary>
   private object CheckSize(ColumnDescriptor column, object value) {
      if (IsStringType(column.GetDbType()) && value != null && dataAccess.GetDriver().GetProvider().SupportsIdentity() && value.ToString().Length > column.GetSize()) {
         int length = value.ToString().Length;
         value = truncateStrings ? value.ToString().Substring(0, column.GetSize()) : value;
         // The warning is written only the first time a column name exceeds its size for this
         // binder.
         if (!truncationWarnings.ContainsKey(column.GetName())) {
            dataAccess.Log(string.Concat(new object[] {
               "Warning: The size of data for the column '",
               column.GetName(),
               "' with size '",
               length,
               "' is too large for this column and ",
               truncateStrings ? "is" : "may be",
               " truncated.'"
            }), 3);
            truncationWarnings.Replace(column.GetName(), length);
         }
      }
      return value;
   }

   private bool IsStringType(DbType type) {
      switch (type) {
         case DbType.AnsiString:
         case DbType.AnsiStringFixedLength:
         case DbType.String:
         case DbType.StringFixedLength:
            return true;
         default:
            return false;
      }
   }

   public object[] GetAllValues() {
      return GetValues(-1);
   }

   /// <summary>
   /// A count of -1 returns every value. Any other count sizes the array exactly, so a count of 2
   /// returns the first two, and a count larger than the available values leaves trailing nulls.
   /// </summary>
   public object[] GetValues(int count) {
      if (this.columns == null) {
         return null;
      }
      object[] values = new object[count == -1 ? this.columns.GetCount() : count];
      int index = 0;
      // With a map, values come in result-set column order and the array length follows the map.
      // Without one, table column order is used.
      if (columnMap != null) {
         values = new object[count == -1 ? columnMap.Length : count];
         foreach (int position in columnMap) {
            if (count != -1 && index >= count) {
               break;
            }
            values[index++] = this.columns.GetAt(position).GetValue();
         }
      } else {
         ItemEnumerator<ColumnDescriptor> cursor = this.columns.GetCursor();
         try {
            while (cursor.MoveNext()) {
               ColumnDescriptor column = cursor.Current;
               values[index++] = column.GetValue();
               if (!(count == -1 || index < count)) {
                  break;
               }
            }
         } finally {
            if (cursor != null) {
               ((IDisposable)cursor).Dispose();
            }
         }
      }
      return values;
   }

   /// <summary>
   /// These helpers take 1-based ordinals and convert them to the reader's 0-based indexes.
   /// </summary>
   public static object GetReaderValue(IDataReader reader, int ordinal) {
      return reader[ordinal - 1];
   }

   public static string GetReaderName(IDataReader reader, int ordinal) {
      return reader.GetName(ordinal - 1);
   }

   public static int GetFieldCount(IDataReader reader) {
      return reader.FieldCount;
   }
}

}
