namespace Asn1Codec {
  using System;
  using System.Data;
  using EvdeFen.Sql;
internal sealed class ResultSetHelper
{
   /// <summary>
   /// Always returns false, so no column is ever skipped by the statement builders.
   /// </summary>
   public static bool IsColumnExcluded (IResultSet c, int d)
   {
      return false;
   }

   /// <summary>
   /// FlexDate values are converted to DateTime; every other value is returned unchanged.
   /// </summary>
   public static System.Object GetConvertedValue (IResultSet c, int d)
   {
      System.Object e = c.GetValue(d);
      
      if (e is FlexDate)
      {
         e = ((FlexDate) e).ToDateTime();
      }
      
      return e;
   }

   public static System.String GetColumnAlias2 (IResultSet c, int d)
   {
      return c.GetMetadata()[d].GetColumnAlias();
   }

   public static System.Int32 GetColumnCount (IResultSet c)
   {
      return c.GetColumnCount();
   }


   public static System.Boolean IsKeyColumn (CacheDataAccess c, IResultSet d, System.Int32 e)
   {
      return d.GetMetadata()[e].GetIsKey();
   }

   /// <summary>
   /// The metadata type code is cast directly to DbType, so it must use the same numeric values as
   /// that enum.
   /// </summary>
   public static System.Data.DbType GetDbType (IResultSet c, System.Int32 d)
   {
      return (System.Data.DbType)c.GetMetadata()[d].GetDataType();
   }

   public static System.Int32 GetColumnSize2 (IResultSet c, System.Int32 d)
   {
      return c.GetMetadata()[d].GetColumnSize();
   }

   /// <summary>
   /// Quoting follows the connection's dialect, so identifiers fit whichever database the
   /// connection targets.
   /// </summary>
   public static System.String QuoteIdentifier (QueryConnection c, System.String d)
   {
      return c.GetDialect().GetQuotedName(d);
   }
}

  /// <summary>
  ///  Resolves unimplemented functions
  /// </summary>
  internal sealed class ServerFunctionResolver : IFunctionResolver
  {
    /// <summary>
    /// No function is ever resolved here; this resolver returns null for every name.
    /// </summary>
    public IFunction ResolveFunction(string name)
    {
      return null;
    }

    public IFunction GetRegisteredFunction(string name)
    {
      return null;
    }

    /// <summary>
    /// Registrations are ignored, so GetRegisteredFunction still returns null afterwards.
    /// </summary>
    public void Register(IFunction function)
    {
    }

    /// <summary>
    /// IsServerSideFunction determines if the function can be performed on the server
    /// </summary>
    /// <param name="functionName"></param>
    /// <returns>true if the function is implemented on the server, false otherwise</returns>
    public bool IsServerSideFunction(string tableName, string functionName)
    {
      // A name that matches any entry in JsonFunctionNames must be evaluated locally. Every other
      // name, including unknown ones, is treated as server-side.
      for (int i = 0; i < CacheDataAccess.JsonFunctionNames.Length; i++)
      {
        if (StringUtil.ru(functionName, CacheDataAccess.JsonFunctionNames[i]))
        {
          return false;
        }
      }
      return true;
    }
  }
 /// <summary>
 ///  Resolves alias columns and formula columns and any parameters
 /// </summary>
 internal sealed class FormulaColumnScanner : FormulaLookup
 {
    private ConnectionFlags2.Slot                                   c;
    private TypedHashtable<string, IFormula>                      s = new TypedHashtable<string, IFormula>();

    public FormulaColumnScanner(ApiServerConnectionBase fxProvider)
    {
        this.c.State = fxProvider;
    }

    /// <summary>
    /// Takes the formula columns and stores them so they can be evaluated later
    /// </summary>
    /// <param name="statement"></param>
    public void CollectFormulas(SqlStatement statement)
    {
        // Formulas from the previous statement are dropped first, so HasFormulas reflects only
        // this statement.
        s.Clear();
        SqlCollection<SqlColumn> columns = statement.GetColumns();
        // Only SELECT statements with a column list are scanned; for anything else the table stays
        // empty.
        if (statement is SqlSelectStatement && columns != null)
        {
            //store matching formula columns as functions
            for (int i = 0; i < columns.Size(); i++)
            {
                SqlColumn column = columns.Get(i);
                if (column is SqlFormulaColumn)
                {
                    SqlFormulaColumn formulaColumn = (SqlFormulaColumn)column;
                    for (int j = 0; j < CacheDataAccess.JsonFunctionNames.Length; j++)
                    {
                        if (StringUtil.ru(formulaColumn.GetColumnName(), CacheDataAccess.JsonFunctionNames[j]))
                        {
                            // Keyed by the normalized column alias. A column that matches several
                            // names simply overwrites the same entry.
                            s.Put(MelmeTro.unauth_rst.NormalizeName<string>(column.GetAlias(), 722, 644), SqlFormula.Create(this.c.State, statement, formulaColumn, statement.GetTableName(), null, null));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves a formula column
    /// </summary>
    /// <param name="name"></param>
    /// <returns>the formula</returns>
    public IFormula FindFormula(System.String name)
    {
        // The lookup name is normalized before the search, so callers can pass the name as written
        // in the query.
        name = MelmeTro.unauth_rst.NormalizeName<string>(name, 158, 200);
        if (s.ContainsKey(name))
        {
            return s.Get2(name);
        }
        return null;
    }

    /// <summary>
    /// Resolves a sql parameter
    /// </summary>
    /// <param name="name"></param>
    /// <returns>the value</returns>
    public SqlValue FindValue(System.String name)
    {
        // Parameters are never resolved here; this always returns null.
        return null;
    }
    /// <summary>
    /// checks to see if there are any formula columns to process
    /// </summary>
    /// <returns>the true/false indicator</returns>
    public bool HasFormulas()
    {
        return s.GetCount() > 0;
    }
 }
}
