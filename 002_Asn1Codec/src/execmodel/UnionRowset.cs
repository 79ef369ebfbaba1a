 /*
  * Produces UNION rows by reading the left query through the base rowset, then reading the right
  * query's result, which is kept in ResultSet. OnAcceptSource runs both queries.
  * OnAcceptSourceMetaData takes the left column metadata, checks that the right side has the same
  * column count, and widens column sizes. OnNextSourceRow returns left rows until the base runs
  * out, then converts right rows to the left column types. When ValueCache exists, the hash of
  * each left row is stored, and right rows whose hash is already present are skipped.
  * OnGoSourceTop rewinds the right side and clears the stored hashes.
  */
 using System;
 using System.Collections.Generic;
 using EvdeFen.Sql;


 namespace execmodel
 {

  public class UnionRowset : DecoratingRowset
  {
   /// <summary>
   /// A single shared object stored as the value for every recorded hash; only whether the key is
   /// present matters.
   /// </summary>
   private static object seenMarker = new object();

   private IResultSet leftResult;

   private SqlQueryStatement leftQuery;

   private SqlQueryStatement rightQuery;

   /// <summary>
   /// Metadata of the left query; its data types and sizes define the union's output columns.
   /// </summary>
   private ColumnInfo[] topColumns;

   private ColumnInfoBuffer bottomColumns;

   /// <summary>
   /// The union's two sides run as associated queries; UNION (not UNION ALL) keeps the hashes of
   /// the rows given so far to drop repeats.
   /// </summary>
   internal UnionRowset(IDataAccess dataAccess, IDataAccessExt dataAccessExt, SqlSelectUnionStatement union, JoinType joinType)
     : base(dataAccess, dataAccessExt, new SqlTable(union, null), joinType)
   {
     this.leftQuery = union.GetLeft();
     this.rightQuery = union.GetRight();
     this.ColumnInfoCache = new Asn1Codec.TypedHashtable<string, ColumnInfo>();
     if (string.Equals(union.GetUnionType(), "UNION", StringComparison.OrdinalIgnoreCase)) {
       // For any other union type ValueCache stays null, and every null check below then turns off
       // hash recording and skipping.
       this.ValueCache = new Asn1Codec.TypedHashtable<int, object>();
     }
   }

   internal struct ColumnInfoBuffer {
     internal ColumnInfo[] columns;
   }

   protected override void OnClose(IResultSet table)
   {
     base.OnClose(table);

     // The right query's result lives in ResultSet and is closed here, after the base close.
     if (this.ResultSet != null) {
       this.ResultSet.Close();
     }
   }

   protected override IResultSet OnAcceptSource(ICompilationResult compilation, SqlTable sqlSourceTable, ColumnInfo[] leftSourceMetaData, bool fullCaching)
   {
     // With full caching both queries get 16 as their second argument; otherwise they get 0.
     int num = fullCaching ? 16 : 0;

     this.leftResult = ExecuteAssociatedQuery(this.leftQuery, num, compilation);

     this.ResultSet = ExecuteAssociatedQuery(this.rightQuery, num, compilation);

     // The left result is handed back as the source the base reads. The right result waits in
     // ResultSet until the left side is exhausted.
     return this.leftResult;
  }
  protected override ColumnInfo[] OnAcceptSourceMetaData(IResultSet sourceQueryResult, IQueryContext queryContext)
  {
    this.topColumns = base.OnAcceptSourceMetaData(sourceQueryResult, queryContext);

    // The right side's metadata is read from ResultSet, so OnAcceptSource must have run before
    // this method.
    this.bottomColumns.columns = this.ResultSet.GetMetadata();

    ValidateColumns();

     Array result = this.topColumns;

     return (ColumnInfo[])result;
  }
  private void ValidateColumns()
  {
    // Different column counts throw; for example, 3 top items against 2 bottom items.
    if (this.topColumns.Length != this.bottomColumns.columns.Length) {
      object obj = "Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}";

      throw new Exception(Asn1Codec.Skein224.FormatMessage<object, string, object>(obj as string, this.topColumns.Length, this.bottomColumns.columns.Length, 'ɸ', 'ț'));
    }

    for (int i = 0; i < this.topColumns.Length; i++) {
      object obj = this.topColumns[i];

      object target = this.bottomColumns.columns[i];

      ColumnInfo ci = (ColumnInfo)obj;


      int num = ((ColumnInfo)obj).GetColumnSize();

      int num2 = ((ColumnInfo)target).GetColumnSize();

      // The bottom size is taken when the top size is non-negative and either smaller than the
      // bottom size or the bottom size is negative. A negative top size is kept. Examples: top 10
      // and bottom 20 give 20; top 10 and bottom -1 give -1; top -1 stays -1.
      if (num >= 0 && (num < num2 || num2 < 0)) {
        num = num2;

        // A copy in which only the column size differs from the top column.
        ci = new ColumnInfo(ci.GetOrdinal(), ci.GetId(), ci.GetCatalogName(), ci.GetSchemaName(), ci.GetTableName(), ci.GetTableAlias(), ci.GetColumnName(), ci.GetColumnAlias(), ci.GetDataType(), num, ci.GetPrecision(), ci.GetScale(), ci.GetDataTypeName(), ci.GetIsDbGenerated(), ci.GetIsOwnedByDB(), ci.GetIsHidden(), ci.GetIsNullable(), ci.GetIsReadonly(), ci.GetIsKey(), ci.GetIsAutoIncrement(), ci.GetDescription(), ci.GetReference(), ci.GetExtraInfo());
      }

      // The key is derived from the column name, so two columns with the same derived key leave
      // only the later entry in the cache.
      this.ColumnInfoCache.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(ci.GetColumnName(), 129, 182), ci);
    }
  }
       protected override void OnActivateSourcePlugs(SqlTable sqlTable, ICompilationResult compilation, ColumnInfo[] sourceMetaData)
       {
         Asn1Codec.TypedList<SqlTable> sC = new Asn1Codec.TypedList<SqlTable>();

         sC.Add(sqlTable);

         // Source access is activated for this union table alone, using the widened column
         // metadata in ColumnInfoCache.
         compilation.ActivateSourceAccess(false, false, sC, this.ColumnInfoCache, sourceMetaData, 0);
       }
       /// <summary>
       /// Makes one copy of the union source column for each column info. Each copy carries that
       /// column's ordinal and metadata.
       /// </summary>
       private Asn1Codec.TypedList<IPlugOperand> CreatePlugOperands(ColumnInfo[] columns, UnionStatement.UnionSourceColumn sourceColumn)
       {
         Asn1Codec.TypedList<IPlugOperand> sC = new Asn1Codec.TypedList<IPlugOperand>();

         foreach (ColumnInfo columnInfo in columns) {

           int ordinal = columnInfo.GetOrdinal();

           IOperand operand = sourceColumn.MakeCopy(sourceColumn.NestedLevel(), sourceColumn.AssociatedNode());

           // The same object is added to the list and then given its metadata, so the list holds
           // the updated operand.
           sC.Add(operand as IPlugOperand);

           ((IPlugOperand)operand).SetSourceMetaData(ordinal, columnInfo);
         }

         Asn1Codec.TypedList<IPlugOperand> result = sC;

         return result;
       }
       protected override void OnGoSourceTop(IResultSet table)
       {
         base.OnGoSourceTop(table);

         // Puts the right side before its first row, so a new pass reads it again from the start.
         this.ResultSet.Absolute(Rowset.RowPointerBeforeFirst);

         // Re-enables reading from the right side after an earlier pass turned it off.
         this.IsActive2 = true;

         if (this.ValueCache != null) {
           // Clears the recorded hashes so a new pass does not skip rows because of the previous
           // pass.
           Asn1Codec.ConnectionObserver.ResetTable<System.Collections.Hashtable>(this.ValueCache, 56, 100);
         }
       }
       protected override IRow OnNextSourceRow(IResultSet table, IRow newRowInstance)
       {
         IEnumerable<IValue> enumerable = base.OnNextSourceRow(table, newRowInstance);

         if ((IRow)enumerable != null) {
           if (this.ValueCache != null) {
             // Left rows are recorded by hash so that right rows matching them can be dropped.
             this.ValueCache.Put(GetRowHash((IRow)enumerable), (object)UnionRowset.seenMarker);
           }
         } else {
           // Reads right rows until one is built whose hash is not in ValueCache. Without a
           // ValueCache, the first right row read is returned.
           do {
             newRowInstance.Clear();

             // Once the right side is exhausted, IsActive2 stays false, so later calls return null
             // without calling Next until OnGoSourceTop runs again.
             if (!this.IsActive2 || !this.ResultSet.Next()) {
               this.IsActive2 = false;

               object result = null;

               return result as IRow;
             }
             int columnCount = this.ResultSet.GetColumnCount();

             for (int i = 0; i < columnCount; i++) {
               // Each right-side value is converted for its column and tagged with the left
               // column's data type.
               newRowInstance.Append(new Value(ConvertValue(i, this.ResultSet.GetValue(i)), this.topColumns[i].GetDataType()));
             }
           } while (this.ValueCache != null && MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(this.ValueCache, this.GetRowHash(newRowInstance), 456, 503));
         }

         return newRowInstance;
       }
       private object ConvertValue(int column, object value)
       {
         object result;

         // Values pass through unchanged when both sides share a data type. Otherwise the value is
         // formatted as a string and converted to the top column's type and scale.
         if (this.topColumns[column].GetDataType() == this.bottomColumns.columns[column].GetDataType()) {
           result = value;
         } else {
           result = QueryContext.DataConverter(true).ConvertValue(QueryContext.DataConverter(true).FormatAsString(value), this.topColumns[column].GetDataType(), this.topColumns[column].GetScale());
         }

         return result;
       }
       private int GetRowHash(IRow f)
       {
         int hash = Asn1Codec.RdnSequenceElement.GetHashCodeOf<object>(f, 339, 271);

         return hash;
       }
       protected override void OnAddNextPageWatcher(IResultSet table, INextPageWatcher watcher)
       {
         // The watcher is registered on both sides, so paging through the right query also
         // notifies it.
         table.AddNextPageWatcher(watcher);

         if (this.ResultSet != null) {
           this.ResultSet.AddNextPageWatcher(watcher);
         }
       }
  }

  }
