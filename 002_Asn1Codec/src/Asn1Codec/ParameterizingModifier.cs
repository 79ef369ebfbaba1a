/*
 * Rewrites parsed SQL so that literal values in criteria and column clauses become numbered
 * parameters on the statement's parameter list. Expression lists are rewritten element by element
 * in place. A general column is rebuilt only when its value expression was replaced. Anything else
 * goes to the base SqlModifier.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
	public class ParameterizingModifier : SqlModifier
	{
		protected override SqlExpression Visit(SqlExpression c)
		{
			object result;
			if ((base._clause == CLAUSE_TYPE.CRITERIA || base._clause == CLAUSE_TYPE.COLUMNS) && c is SqlValueExpression)
			{
				SqlValueExpression sqlValueExpression = (SqlValueExpression)c;
				if (!sqlValueExpression.IsParameter())
				{
					// Names follow the list size, so with two parameters already listed the new
					// one is "@3"; the literal's evaluated value moves onto it.
					object obj = "@" + (base._statement.GetParameterList().Size() + 1);
					object obj2 = new SqlValueExpression(obj as string, sqlValueExpression.Evaluate());
					base._statement.GetParameterList().Add(obj2 as SqlValueExpression);
					result = (obj2 as SqlValueExpression);
					return (SqlExpression)result;
				}
			}
			else if ((base._clause == CLAUSE_TYPE.CRITERIA || base._clause == CLAUSE_TYPE.COLUMNS) && c is SqlExpressionList)
			{
				object exprList = ((SqlExpressionList)c).GetExprList();
				for (int i = 0; i < (exprList as SqlExpression[]).Length; i++)
				{
					object obj3 = (exprList as SqlExpression[])[i];
					(exprList as SqlExpression[])[i] = this.Visit(obj3 as SqlExpression);
				}
				result = c;
				return (SqlExpression)result;
			}
			result = base.Visit(c);
			return (SqlExpression)result;
		}

		protected override SqlColumn Visit(SqlColumn c)
		{
			object result;
			if (base._clause == CLAUSE_TYPE.COLUMNS && c is SqlGeneralColumn)
			{
				object obj = (SqlGeneralColumn)c;
				if (((SqlGeneralColumn)obj).GetValueExpr() != null)
				{
					object obj2 = this.Visit(((SqlGeneralColumn)obj).GetValueExpr());
					// A reference comparison detects whether Visit replaced the expression.
					if ((object)(SqlExpression)obj2 != (object)((SqlGeneralColumn)obj).GetValueExpr())
					{
						object obj3 = new SqlGeneralColumn(((SqlGeneralColumn)obj).GetColumnName(), obj2 as SqlExpression);
						result = (obj3 as SqlColumn);
						return (SqlColumn)result;
					}
				}
			}
			result = base.Visit(c);
			return (SqlColumn)result;
		}
	}
}
