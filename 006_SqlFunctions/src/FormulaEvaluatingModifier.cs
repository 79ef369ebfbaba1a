/*
 * Rewrites parsed SQL trees before execution by replacing parts that can be computed ahead of time
 * with literal values. In criteria and column clauses, a formula call qualifies when all its
 * arguments are evaluatable and the function resolver does not report it as server-side. Such a
 * call is built and evaluated against an empty row source, and its result becomes a value
 * expression. In the column clause, an EXISTS subquery is run at once and becomes a true or false
 * literal. Anything that cannot be built or evaluated, including a formula that reads a column, is
 * left in place for the base visitor. The column overload sends formula-valued select columns
 * through the expression overload.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    class FormulaEvaluatingModifier : EvdeFen.Sql.SqlModifier
    {
    
    /// <summary>
    /// Connection used to resolve server-side functions, build formulas and execute EXISTS
    /// subqueries.
    /// </summary>
    private readonly CacheDataConnection system;
    public FormulaEvaluatingModifier(CacheDataConnection connection) {
        system = connection;
    }
    
    
    protected override EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression c) {
        SqlFormulaColumn fc;
        string tableName;
        bool isServerSide;
        
        FormulaBuilder vfd;
        object obj;
        bool success;
        
        EvdeFen.Sql.IFunction function;
        int returnType;
        EvdeFen.Sql.SqlValue value;
        EvdeFen.Sql.SqlConditionExists exists;
        SqlQueryStatement query;
        SqlBuilder stringQuery;
        string stringQueryStr;
        StatementBase stringQueryProcessor;
        IResultSet resultSet;
        
        if (c is EvdeFen.Sql.SqlFormulaColumn &&
            (this._clause == EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.CRITERIA || this._clause == EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.COLUMNS)) {
        
            fc = (EvdeFen.Sql.SqlFormulaColumn) c;
            // A null statement leaves the table name null for the server-side check below.
            tableName = null;
            if ( this._statement != null ) tableName = this._statement.GetTableName();
            
            
            // A function the resolver reports as server-side for this table is never folded, even
            // with constant arguments.
            isServerSide = this.system.GetFunctionResolver().IsServerSideFunction( tableName, fc.GetColumnName() );
            
            // Check if formula column has all constant expressions as params (evaluatable expressions).
            if (AreParametersEvaluatable(fc.GetParameters()) && !isServerSide) {
            
                vfd = null;
                try  {
                    // Build failures are swallowed: a null builder skips folding, and the node
                    // goes to the base visitor unchanged.
                    vfd = FormulaBuilder.Create(this.system, this._statement, fc, null, null, null);
                } 
                catch (System.Exception) { }
                
                obj = null;
                success = true;
                
                if (vfd != null) {
                    try  {
                        // The empty result set has no rows or columns and throws on GetValue, so a
                        // formula that needs row data fails here. That sets success to false and
                        // leaves the node unfolded.
                        obj = vfd.Evaluate(new EmptyResultSet());
                    } 
                    catch (System.Exception) { success = false; }
                
                    if (success) {
                        // call and set the result instead into the statement
                        function = vfd.GetFunction();
                        returnType = function.GetReturnDataType();
                        // Return type codes 5, 6 and 17 are built with the string array from the
                        // SourceDatetimeStringFormat option; every other type gets an empty format
                        // array.
                        if (returnType == 5 || returnType == 6 || returnType == 17) {
                            value = new EvdeFen.Sql.SqlValue(returnType, obj, MySqlDbOptions.Config.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat));
                        } else {
                            value = new EvdeFen.Sql.SqlValue(returnType, obj, new string [0]);
                        }

                        return new EvdeFen.Sql.SqlValueExpression(value);
                    }
                }
            }
        }
        else if (c is EvdeFen.Sql.SqlConditionExists && this._clause == EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.COLUMNS) {
            // EXISTS is folded only in the column clause; in criteria it goes to the base visitor.
            exists = (EvdeFen.Sql.SqlConditionExists) c;
            query = exists.GetSubQuery();
            if (query != null) {
                stringQuery = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                stringQuery.SetStatement(query);
                // The subquery is turned back into SQL text and run as a new statement of type 1
                // on the same connection through StatementFactory.
                stringQueryStr = stringQuery.Build();
                
                stringQueryProcessor = new StatementFactory().CreateStatement(this.system, 1, stringQueryStr);
                resultSet = stringQueryProcessor.Execute(null);
                try {
                    // Only the first row is checked: any row makes the literal true and no rows
                    // make it false. The finally block closes the result set on both paths.
                    if (resultSet.Next()) {
                        return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.BOOLEAN, "true");
                    }
                }
                finally {
                    resultSet.Close();
                }
                
                return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.BOOLEAN, "false");
            }
        }
        
        return base.Visit(c);
    }

    /// <summary>
    /// Rebuilds a select column whose value is a formula, keeping its table, name and alias and
    /// substituting the result of the expression visit. That result is either a folded literal or
    /// the unchanged formula. Every other column goes to the base visitor.
    /// </summary>
    protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn c) {
        EvdeFen.Sql.SqlGeneralColumn generalColumn;
        EvdeFen.Sql.SqlExpression content;
        if (this._clause == EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.COLUMNS) {
            if (c is EvdeFen.Sql.SqlGeneralColumn)
            {
                generalColumn = (EvdeFen.Sql.SqlGeneralColumn) c;
                content = generalColumn.GetValueExpr();
                
                // Format only the columns that are formulas.
                if (content != null && content is EvdeFen.Sql.SqlFormulaColumn) {
                    return new EvdeFen.Sql.SqlGeneralColumn(generalColumn.GetTable(), generalColumn.GetColumnName(), generalColumn.GetAlias(), this.Visit(content));
                }
            }
        }        
        
        return base.Visit(c);
    }
    
    
    /// <summary>
    /// Returns true when every parameter, including those of nested formula calls at any depth,
    /// reports IsEvaluatable, and stops at the first failure. Null parameters are skipped, and an
    /// empty collection returns true. A nested formula column is judged only by its own parameters.
    /// Example: for f(1, g(2, col)), if col reports false, the recursion for g returns false and
    /// the outer loop breaks.
    /// </summary>
    private static bool AreParametersEvaluatable(EvdeFen.Sql.SqlCollection<SqlExpression> ps) {
        bool success = true;
        SqlExpression param;
        bool result; 
        
        EvdeFen.Sql.SqlCollectionEnum<SqlExpression> emm = ps.GetEnumerator();
        
        try  {
            // The outer loop runs once; the break statements inside exit only the inner loop.
            while (true) {
                while (emm.MoveNext()) {
                    param = emm.Current;
                    if (param is EvdeFen.Sql.SqlFormulaColumn)  {
                        success = AreParametersEvaluatable( ( (EvdeFen.Sql.SqlFormulaColumn) param ).GetParameters() );
                        if (success) {
                            continue;
                        }
                        break;
                    }
    
                    if ( param != null && param.IsEvaluatable() == false) {
                        success = false;
                        break;
                    }
                }
                
                break;
            }
        }
        finally  {
            if (emm != null)  {
                ((System.IDisposable) emm).Dispose();
            }
        }
        
        result = success;
        return result;
    }
    
    
    /// <summary>
    /// Row source with no rows and no columns, passed to Evaluate so that any formula reading a
    /// column value throws. Navigation returns false, and both GetValue overloads throw a 'Feature
    /// is not supported.' error.
    /// </summary>
    private sealed class EmptyResultSet : EvdeFen.Sql.IResultSet
    {
        public bool Previous() {
            bool b = false;
            return b;
        }

        public bool Next() {
            bool b = false;
            return b;
        }

        public bool Absolute(int i) {
            bool b = false;
            return b;
        }

        public void Close() {
        }

        public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
            EvdeFen.Sql.ColumnInfo[] cd=new EvdeFen.Sql.ColumnInfo[0];
            return cd;
        }

        public object GetValue(int i) {
            throw ErrorFactory.Create("PreEvalResultSet", "Feature is not supported.", new object[0]);
        }

        public object GetValue(int i, int i2) {
            throw ErrorFactory.Create("PreEvalResultSet", "Feature is not supported.", new object[0]);
        }

        public int GetColumnCount() {
            return 0;
        }

        public int GetRowsAffected() {
            return 0;
        }
        
        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher iw) {
        }
    }
}
}
