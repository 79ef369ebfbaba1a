/*
 * Replaces literal values in criteria and select columns with named parameter expressions appended
 * to the statement's parameter list. It recurses into expression lists and into the value
 * expressions of select columns.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
      internal class ParameterizingModifier2 : SqlModifier {
    
    // This modifier converts literal values in criteria and columns to numbered <c>@N</c> parameters.
    
    protected override EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression c) {
        EvdeFen.Sql.SqlValueExpression value;
        string name;
        EvdeFen.Sql.SqlValueExpression parameter;
        SqlExpression[] items;
        int index;
        EvdeFen.Sql.SqlExpression item;
        
        if ( (this._clause == EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.CRITERIA) ||
             (this._clause == EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.COLUMNS) ) {

            if (c is EvdeFen.Sql.SqlValueExpression) {
                value = (EvdeFen.Sql.SqlValueExpression) c;
                // Values that are already parameters fall through to the base visitor; this path
                // relies on _statement being set whenever these clauses are visited.
                if (!value.IsParameter()) {
                    // Names follow the list size, so with two parameters already present the new
                    // one is '@3'; it carries the literal's evaluated value.
                    name = "@" + (this._statement.GetParameterList().Size() + 1);
                    parameter = new EvdeFen.Sql.SqlValueExpression(name, value.Evaluate());
                    this._statement.GetParameterList().Add(parameter);

                    return parameter;
                }
            }
            // Catches IN (?, ?)
            else if (c is SqlExpressionList) {
                // Each list element is visited and written back into the array from GetExprList,
                // and the same list object is returned.
                items = ((SqlExpressionList) c).GetExprList();
                for (index = 0; index < items.Length; index ++) {
                    item = items[index];
                    items[index] = this.Visit(item);
                }
                return c;
            }
        }
        
        // Execute the default <c>Visit</c>.
        return base.Visit(c);
    }
    
    protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn c) {
        EvdeFen.Sql.SqlGeneralColumn column;
        EvdeFen.Sql.SqlExpression visited;
        
        if (this._clause == EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.COLUMNS && c is SqlGeneralColumn) {
            column = (EvdeFen.Sql.SqlGeneralColumn) c;
            if (column.GetValueExpr() != null) {
                visited = this.Visit(column.GetValueExpr());
                // A reference comparison detects whether the value was replaced; only then is a
                // new column built from the column name and the new expression, without table or
                // alias.
                if ((object) visited != (object) column.GetValueExpr()) {
                    return new EvdeFen.Sql.SqlGeneralColumn(column.GetColumnName(), visited);
                }
            }
        }
        
        // Execute the default <c>Visit</c>.
        return base.Visit(c);
    }
}
}
