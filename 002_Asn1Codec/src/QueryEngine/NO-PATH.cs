/*
 * Rewrites parsed query trees before they run, using visitors built on DefaultVisitor.
 * NullReferenceVisitor folds calls whose arguments are all literals, and EXISTS subqueries in
 * WHERE, into constant expressions; it runs those subqueries through NativeQuery on the execution
 * context. StringPreprocessingVisitor renames fn-prefixed escape functions. When the DateLiterals
 * setting is on, it also turns comparisons against relative date names such as TODAY into range
 * comparisons. For that it asks ExpressionPreEvaluator, whose lazily built static table maps each
 * name to a FunctionPreEvaluator subclass; a fresh instance of the match returns start and end
 * literals formatted by the context's date formatter.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
	/// <summary>
	/// Constant-folding visitor. It keeps the execution context for function lookup, evaluation and
	/// native queries, and it reads the current clause and m_idf from DefaultVisitor state, so
	/// folding happens only while the base class reports a SELECT or WHERE clause.
	/// </summary>
	internal class NullReferenceVisitor : DefaultVisitor
	{
		public NullReferenceVisitor(ExecutionContext ctx)
		{
			this.m_ctx = ctx;
		}

		protected override Expression Visit(Expression expr)
		{
			// Only function calls in SELECT or WHERE are candidates; calls elsewhere, and any call
			// that cannot be folded, fall through to base.Visit at the end.
			bool flag = expr is FunctionExpression && (this.m_clause == DefaultVisitor.VisitClause.Select || this.m_clause == DefaultVisitor.VisitClause.Where);
			if (flag)
			{
				FunctionExpression function = (FunctionExpression)expr;
				// The resolver gets m_idf's enumerable only when it is a string; any other
				// enumerable, or a null m_idf, passes null.
				IEnumerable enumerable = null;
				bool flag2 = this.m_idf != null;
				if (flag2)
				{
					enumerable = this.m_idf.toEnumerable();
				}
				bool isAggregate = this.m_ctx.GetFunctionResolver().IsAggregateFunction(enumerable as string, function.getName());
				// Aggregates are never folded, even with literal arguments such as COUNT(1).
				bool flag3 = isconstant(function.getParams()) && !isAggregate;
				if (flag3)
				{
					EvaluatedValue value = null;
					// Evaluation errors are swallowed: value stays null and the call is left for
					// normal processing instead of failing the query here.
					try
					{
						value = EvaluatedValue.Evaluate(this.m_ctx, this.m_idf, function, null, null, null);
					}
					catch (Exception)
					{
					}
					object reader = null;
					bool flag4 = true;
					bool flag5 = value != null;
					if (flag5)
					{
						try
						{
							// The value is computed against an empty result set with no rows or
							// columns, so any evaluation that reads a column through GetValue
							// throws and clears flag4, leaving the call unfolded.
							reader = value.eval(new NullReferenceVisitor.PreEvalResultSet());
						}
						catch (Exception)
						{
							flag4 = false;
						}
						if (flag4)
						{
							// The folded literal keeps the evaluated SQL type. For type codes 5, 6
							// and 17 its format comes from the DateTimeFormat connection setting;
							// otherwise the fixed pattern is used, which is also that setting's
							// fallback.
							int sqlType = value.GetDataType().GetSqlType();
							bool flag7 = sqlType == 5 || sqlType == 6 || sqlType == 17;
							ScalarValue scalarValue;
							if (flag7)
							{
								scalarValue = new ScalarValue(sqlType, reader, ConnectionSettings.Current.GetString(SettingKey.DateTimeFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
							}
							else
							{
								scalarValue = new ScalarValue(sqlType, reader, "yyyy-MM-dd'T'HH:mm:ss.fffzzz");
							}
							return new ConstExpression(scalarValue);
						}
					}
				}
			}
			else
			{
				// EXISTS in WHERE is decided eagerly: the subquery is written back to SQL text and
				// executed, and the whole predicate is replaced by a boolean literal.
				bool flag8 = expr is ExistsExpression && this.m_clause == DefaultVisitor.VisitClause.Where;
				if (flag8)
				{
					ExistsExpression exists = (ExistsExpression)expr;
					Statement expression = exists.getExpression();
					// Only a SelectStatement body is executed; any other statement leaves the
					// EXISTS for base.Visit.
					bool flag9 = expression is SelectStatement;
					if (flag9)
					{
						SqlWriter writer = SqlWriter.GetInstance();
						writer.Push((SelectStatement)expression);
						string text = writer.str();
						QueryResult nativeQuery = new NativeQuery().execute(this.m_ctx, 1, text);
						IResultSet cursor = ((IResultSource)nativeQuery).iterator(null);
						// One successful Next is enough for true, and an empty result gives false;
						// no column of the row is read.
						bool flag10 = cursor.Next();
						if (flag10)
						{
							return new ConstExpression(LiteralType.Boolean, "true");
						}
						return new ConstExpression(LiteralType.Boolean, "false");
					}
				}
			}
			return (Expression)base.Visit(expr);
		}

		/// <summary>
		/// In WHERE, a column whose expression is a function call is rebuilt with that call passed
		/// through the folding Visit above, keeping table, name and alias. Such a column then skips
		/// base.Visit, so nothing else in it is visited.
		/// </summary>
		protected override NamedExpression Visit(NamedExpression expr)
		{
			bool flag = this.m_clause == DefaultVisitor.VisitClause.Where && expr is ColumnExpression;
			if (flag)
			{
				ColumnExpression column = (ColumnExpression)expr;
				ExpressionBase inner = column.getExpression();
				bool flag2 = inner is FunctionExpression;
				if (flag2)
				{
					return new ColumnExpression(column.getTable(), column.getName(), column.getAlias(), this.Visit((Expression)inner));
				}
			}
			return base.Visit(expr) as NamedExpression;
		}

		/// <summary>
		/// Treats a parameter list as constant when every entry is null, a literal, or a nested
		/// call whose own parameters are constant by the same rule. An empty list is constant, so a
		/// call with no arguments counts. Example: f(1, g('a', null)) is constant, while f(1,
		/// g(col)) reaches col and returns false.
		/// </summary>
		private static bool isconstant(ExpressionList<Expression> parameters)
		{
			bool flag = true;
			foreach (Expression param in parameters)
			{
				bool flag2 = param is FunctionExpression;
				if (flag2)
				{
					// A nested call replaces flag with its own result, and the scan stops at the
					// first non-constant one.
					flag = isconstant(((FunctionExpression)param).getParams());
					if (!flag)
					{
						break;
					}
					continue;
				}
				bool flag3 = param == null || param.isLiteralExpression();
				if (!flag3)
				{
					flag = false;
					break;
				}
			}
			return flag;
		}

		private readonly ExecutionContext m_ctx;

		/// <summary>
		/// Empty result set used only for pre-evaluation. Navigation always reports no row,
		/// metadata and counts are empty, and reading a value throws NotSupported, so an evaluation
		/// that depends on row data fails and the caller keeps the original call.
		/// </summary>
		private sealed class PreEvalResultSet : IResultSet
		{
			public bool Previous()
			{
				return false;
			}

			public bool Next()
			{
				return false;
			}

			public bool Absolute(int i)
			{
				return false;
			}

			public void Close()
			{
			}

			public ISqlMetaData[] GetMetadata()
			{
				return new ISqlMetaData[0];
			}

			public object GetValue(int iCol)
			{
				throw TraceUtils.NotSupportedException("PreEvalResultSet", "Feature is not supported.", new object[0]);
			}

			public object GetValue(int iCol, int iRow)
			{
				throw TraceUtils.NotSupportedException("PreEvalResultSet", "Feature is not supported.", new object[0]);
			}

			public int GetColumnCount()
			{
				return 0;
			}

			public int GetRowsAffected()
			{
				return 0;
			}

			public void AddNextPageWatcher(IBCLWatcher w)
			{
			}
		}
	}

	/// <summary>
	/// String constants naming schema-metadata columns, procedure and parameter fields,
	/// update-result markers (the @-prefixed ones plus affected rows and last insert id), error
	/// columns and properties.
	/// </summary>
	internal class OKeyword
	{
		public const string COL_ID = "Id";

		public const string COL_NAME = "ColumnName";

		public const string COL_INDEX = "IndexName";

		public const string COL_INDEX_TYPE = "IndexType";

		public const string COL_ORDINAL = "ColumnOrdinal";

		public const string COL_ORDINAL_POS = "Ordinal";

		public const string COL_CATALOG = "CatalogName";

		public const string COL_SCHEMA = "SchemaName";

		public const string COL_TABLE = "TableName";

		public const string COL_BASE_SERVER = "BaseServerName";

		public const string COL_BASE_SCHEMA = "BaseSchemaName";

		public const string COL_BASE_CATALOG = "BaseCatalogName";

		public const string COL_BASE_TABLE = "BaseTableName";

		public const string COL_BASE_NAME = "BaseColumnName";

		public const string PROCEDURE_NAME = "ProcedureName";

		public const string PROC_TYPE = "ProcedureType";

		public const string COL_PARAM = "ParameterName";

		public const string COL_DIRECTION = "Direction";

		public const string COL_DB_GEN = "IsDBGenerated";

		public const string COL_SIZE = "ColumnSize";

		public const string COL_IS_LONG = "IsLong";

		public const string COL_IS_KEY = "IsKey";

		public const string COL_ROWVER = "IsRowVersion";

		public const string COL_TYPE = "TableType";

		public const string COL_NULLABLE = "IsNullable";

		public const string COL_IS_EXPR = "IsExpression";

		public const string COL_IS_HIDDEN = "IsHidden";

		public const string COL_IS_READONLY = "IsReadOnly";

		public const string COL_IS_UPDATABLE = "IsUpdateable";

		public const string COL_DESCRIPTION = "Description";

		public const string COL_IS_AUTOINCREMENT = "IsAutoIncrement";

		public const string COL_IS_UNIQUE = "IsUnique";

		public const string COL_NON_VERSIONED_PROVIDER_TYPE = "NonVersionedProviderType";

		public const string COL_ALLOW_DBNULL = "AllowDBNull";

		public const string COL_PROVIDER_TYPE = "ProviderType";

		public const string COL_NUMERIC_SCALE = "NumericScale";

		public const string COL_NUMERIC_PRECISION = "NumericPrecision";

		public const string COL_REFERENCE = "References";

		public const string COL_IS_NORMALIZED = "Normalized";

		public const string COL_PUBLIC_TYPE = "SystemDataType";

		public const string COL_IS_OWNED_BY_DB = "IsOwnedByDB";

		public const string UPD_NON_QUERY = "@isnonquery";

		public const string UPD_ERR = "@iserror";

		public const string UPD_SCHEMA = "@isschema";

		public const string UPD_ROWS = "AffectedRows";

		public const string UPD_INSERT_LAST_ID = "LastInsertId";

		public const string COL_ERROR_CODE = "ErrorCode";

		public const string COL_ERROR = "ErrorMessage";

		public const string COL_PROPERTIES = "Properties";

		public const string COL_INTERNAL_COLUMN_NAME = "internalcolumnname";

		public const string COL_INTERNAL_TABLE_NAME = "InternalTableName";

		public const string COL_DATA_SOURCE_DATA_TYPE = "DataSourceDataType";

		public const string COL_IS_PSEUDO_COLUMN = "IsPseudoColumn";

		public const string COL_IS_UNSIGNED = "IsUnsigned";

		public const string SP_EXCLUDE_EMBEDDED_SCHEMAS = "ExcludeEmbeddedSchemas";

		public const string COL_VALUE = "Value";

		public const string PROP_SUPPORT_GET_DELETED = "SupportGetDeleted";
	}

	/// <summary>
	/// Preprocessing visitor for escape functions and date-literal comparisons. m_ctx is handed to
	/// the date pre-evaluators that format the bounds; it is set only through SetContext and is not
	/// copied by CreateInstance.
	/// </summary>
	internal class StringPreprocessingVisitor : DefaultVisitor
	{
		protected internal ExecutionContext m_ctx;

		public void SetContext(ExecutionContext ctx)
		{
			this.m_ctx = ctx;
		}

		protected override NamedExpression Visit(NamedExpression expr)
		{
			// Escape conversion stays on unless the ConvertEscapeFunctions setting is false, and
			// it only touches function calls marked as escaped.
			bool flag = ConnectionSettings.Current.GetBool(SettingKey.ConvertEscapeFunctions, true);
			if (flag)
			{
				bool flag2 = expr is FunctionExpression && ((FunctionExpression)expr).isEscaped();
				if (flag2)
				{
					string name = expr.getName();
					string text = "";
					ExpressionList<Expression> parameters = ((FunctionExpression)expr).getParams();
					// The prefix test is case-sensitive and needs the trailing space, so only
					// names like "fn UCASE" qualify. Any other fn name just loses the prefix, e.g.
					// "fn CONCAT" becomes CONCAT. Escaped names without the prefix leave text
					// empty and the expression unchanged.
					bool flag3 = name.StartsWith("fn ");
					if (flag3)
					{
						text = name.Substring("fn ".Length);
						if (StringUtils.EqualsIgnoreCase("UCASE", text))
						{
							text = "UPPER";
						}
						else if (StringUtils.EqualsIgnoreCase("LCASE", text))
						{
							text = "LOWER";
						}
						else if (StringUtils.EqualsIgnoreCase("TIMESTAMPADD", text))
						{
							text = "DATEADD";
							// The interval argument is converted in place before the rebuilt call
							// below is created from the same parameters list.
							this.convertInterval(parameters);
						}
						else if (StringUtils.EqualsIgnoreCase("TIMESTAMPDIFF", text))
						{
							text = "DATEDIFF";
							this.convertInterval(parameters);
						}
					}
					bool flag4 = StringUtils.IsNullOrEmpty(text);
					if (!flag4)
					{
						// The replacement keeps the alias, parameter list and DISTINCT flag;
						// base.Visit then walks the new call.
						expr = new FunctionExpression(text, expr.getAlias(), parameters, ((FunctionExpression)expr).isDistinct());
					}
				}
			}
			return (NamedExpression)base.Visit(expr);
		}

		protected override Condition Visit(Condition cond)
		{
			// Comparisons are rewritten first, so base.Visit walks the replacement, including both
			// halves of the AND produced for equality.
			bool flag = cond is ComparisonCondition;
			if (flag)
			{
				cond = this.RewriteDateLiteral((ComparisonCondition)cond);
			}
			return (Condition)base.Visit(cond);
		}

		/// <summary>
		/// Rewrites comparisons against relative date names into bounds, treating each name as the
		/// half-open range [start, end) given by its pre-evaluator. It is off unless the
		/// DateLiterals setting is true. Only &lt;, &gt; and = are handled; other operators, and
		/// comparisons without a recognised name, return cond unchanged. Invalid literal arguments
		/// throw from GetPreEvaluator.
		/// </summary>
		protected internal virtual Condition RewriteDateLiteral(ComparisonCondition cond)
		{
			bool flag = ConnectionSettings.Current.GetBool(SettingKey.DateLiterals, false);
			if (!flag)
			{
				return cond;
			}
			ComparisonOperator op = cond.getOperator();
			Expression left = cond.getLeft();
			Expression right = cond.getRight() as Expression;
			Expression leftBound = null;
			Expression rightBound = null;
			bool leftIsLiteral = false;
			bool rightIsLiteral = false;
			Condition result = null;
			FunctionPreEvaluator literal;
			// For less-than, a literal on the left contributes its end and one on the right its
			// start. Example: TODAY < x becomes end <= x, so x must be at or after the next
			// midnight; x < TODAY becomes x < start, before today's midnight.
			if (op == ComparisonOperator.LessThan)
			{
				if (left is FunctionExpression)
				{
					literal = ExpressionPreEvaluator.GetPreEvaluator((FunctionExpression)left, this.m_ctx);
					if (literal != null)
					{
						leftBound = literal.GetEnd();
						leftIsLiteral = true;
					}
				}
				if (right is FunctionExpression)
				{
					literal = ExpressionPreEvaluator.GetPreEvaluator((FunctionExpression)right, this.m_ctx);
					if (literal != null)
					{
						rightBound = literal.GetStart();
						rightIsLiteral = true;
					}
				}
				if (leftIsLiteral && !rightIsLiteral)
				{
					result = new ComparisonCondition(leftBound, ComparisonOperator.LessThanOrEqual, cond.getQuantifier(), right, cond.getEscape());
				}
				else if (!leftIsLiteral && rightIsLiteral)
				{
					result = new ComparisonCondition(left, op, cond.getQuantifier(), rightBound, cond.getEscape());
				}
				else if (leftIsLiteral && rightIsLiteral)
				{
					result = new ComparisonCondition(leftBound, ComparisonOperator.LessThanOrEqual, cond.getQuantifier(), rightBound, cond.getEscape());
				}
			}
			else if (op == ComparisonOperator.GreaterThan)
			{
				// For greater-than the roles swap: a left literal gives its start and a right one
				// its end, so TODAY > x becomes start > x and x > TODAY becomes x >= end.
				if (left is FunctionExpression)
				{
					literal = ExpressionPreEvaluator.GetPreEvaluator((FunctionExpression)left, this.m_ctx);
					if (literal != null)
					{
						leftBound = literal.GetStart();
						leftIsLiteral = true;
					}
				}
				if (right is FunctionExpression)
				{
					literal = ExpressionPreEvaluator.GetPreEvaluator((FunctionExpression)right, this.m_ctx);
					if (literal != null)
					{
						rightBound = literal.GetEnd();
						rightIsLiteral = true;
					}
				}
				if (leftIsLiteral && !rightIsLiteral)
				{
					result = new ComparisonCondition(leftBound, op, cond.getQuantifier(), right, cond.getEscape());
				}
				else if (!leftIsLiteral && rightIsLiteral)
				{
					result = new ComparisonCondition(left, ComparisonOperator.GreaterThanOrEqual, cond.getQuantifier(), rightBound, cond.getEscape());
				}
				else if (leftIsLiteral && rightIsLiteral)
				{
					result = new ComparisonCondition(leftBound, ComparisonOperator.GreaterThanOrEqual, cond.getQuantifier(), rightBound, cond.getEscape());
				}
			}
			else if (op == ComparisonOperator.Equal)
			{
				// For equality both bounds come from whichever side is the literal, and the other
				// side must fall inside the range. Example: x = TODAY becomes x >= start AND x <
				// end, so any time of that day matches. Two date names compared for equality are
				// rejected with an exception.
				if (left is FunctionExpression)
				{
					literal = ExpressionPreEvaluator.GetPreEvaluator((FunctionExpression)left, this.m_ctx);
					if (literal != null)
					{
						leftBound = literal.GetStart();
						rightBound = literal.GetEnd();
						leftIsLiteral = true;
					}
				}
				if (right is FunctionExpression)
				{
					literal = ExpressionPreEvaluator.GetPreEvaluator((FunctionExpression)right, this.m_ctx);
					if (literal != null)
					{
						leftBound = literal.GetStart();
						rightBound = literal.GetEnd();
						rightIsLiteral = true;
					}
				}
				if (leftIsLiteral && !rightIsLiteral)
				{
					ComparisonCondition lower = new ComparisonCondition(right, ComparisonOperator.GreaterThanOrEqual, cond.getQuantifier(), leftBound, cond.getEscape());
					ComparisonCondition upper = new ComparisonCondition(right, ComparisonOperator.LessThan, cond.getQuantifier(), rightBound, cond.getEscape());
					result = new CompoundCondition(lower, LogicalOperator.And, upper);
				}
				else if (!leftIsLiteral && rightIsLiteral)
				{
					ComparisonCondition lower = new ComparisonCondition(left, ComparisonOperator.GreaterThanOrEqual, cond.getQuantifier(), leftBound, cond.getEscape());
					ComparisonCondition upper = new ComparisonCondition(left, ComparisonOperator.LessThan, cond.getQuantifier(), rightBound, cond.getEscape());
					result = new CompoundCondition(lower, LogicalOperator.And, upper);
				}
				else if (leftIsLiteral && rightIsLiteral)
				{
					throw new Exception(Messages.Format("Equals is not supported in date literals.", new object[0]));
				}
			}
			if (result != null)
			{
				return result;
			}
			return cond;
		}

		/// <summary>
		/// Returns a fresh visitor of the same runtime type through its parameterless constructor,
		/// so subclasses keep their overrides. A null argument gives null. m_ctx is not carried
		/// over, so SetContext must be called on the copy when a context is needed.
		/// </summary>
		public static StringPreprocessingVisitor CreateInstance(StringPreprocessingVisitor visitor)
		{
			if (visitor == null)
			{
				return null;
			}
			return (StringPreprocessingVisitor)Activator.CreateInstance(visitor.GetType());
		}

		/// <summary>
		/// Maps the interval name in the first argument, which is parsed as a column, to a keyword
		/// constant; matching ignores case. Example: TIMESTAMPADD(SQL_TSI_DAY, 1, d) ends up as
		/// DATEADD(day, 1, d). A null or empty list, a first argument that is not a column, or an
		/// unknown interval name leaves the list untouched.
		/// </summary>
		private void convertInterval(ExpressionList<Expression> parameters)
		{
			bool flag = parameters == null || parameters.getCount() <= 0 || !(parameters.get(0) is ColumnExpression);
			if (flag)
			{
				return;
			}
			string interval = ((ColumnExpression)parameters.get(0)).getName();
			string text = "";
			if (StringUtils.EqualsIgnoreCase(interval, "SQL_TSI_FRAC_SECOND"))
			{
				text = "microsecond";
			}
			else if (StringUtils.EqualsIgnoreCase(interval, "SQL_TSI_SECOND"))
			{
				text = "second";
			}
			else if (StringUtils.EqualsIgnoreCase(interval, "SQL_TSI_MINUTE"))
			{
				text = "minute";
			}
			else if (StringUtils.EqualsIgnoreCase(interval, "SQL_TSI_HOUR"))
			{
				text = "hour";
			}
			else if (StringUtils.EqualsIgnoreCase(interval, "SQL_TSI_DAY"))
			{
				text = "day";
			}
			else if (StringUtils.EqualsIgnoreCase(interval, "SQL_TSI_WEEK"))
			{
				text = "week";
			}
			else if (StringUtils.EqualsIgnoreCase(interval, "SQL_TSI_MONTH"))
			{
				text = "month";
			}
			else if (StringUtils.EqualsIgnoreCase(interval, "SQL_TSI_QUARTER"))
			{
				text = "quarter";
			}
			else if (StringUtils.EqualsIgnoreCase(interval, "SQL_TSI_YEAR"))
			{
				text = "year";
			}
			bool flag2 = StringUtils.IsNullOrEmpty(text);
			if (!flag2)
			{
				parameters.set(0, new ConstExpression(LiteralType.Keyword, text));
			}
		}
	}

	/// <summary>
	/// Registry of relative date names; the table is static and shared by all callers.
	/// </summary>
	internal sealed class ExpressionPreEvaluator
	{
		/// <summary>
		/// Builds the table once, on first use; later calls return at once, so only the first
		/// context reaches the table entries. Those entries serve just as name and type templates,
		/// because GetPreEvaluator creates a new evaluator for each match. The list order decides
		/// which entry wins if two report the same name.
		/// </summary>
		internal static void Initialize(ExecutionContext context)
		{
			bool flag = ExpressionPreEvaluator.m_functionTable == null;
			if (flag)
			{
				ExpressionPreEvaluator.m_functionTable = new List<FunctionPreEvaluator>();
				ExpressionPreEvaluator.m_functionTable.Add(new YesterdayPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new TodayPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new TomorrowPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new LastWeekPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new ThisWeekPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new NextWeekPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new LastMonthPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new ThisMonthPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new NextMonthPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new LastQuarterPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new ThisQuarterPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new NextQuarterPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new LastYearPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new ThisYearPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new NextYearPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new Last7DaysPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new Last30DaysPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new Last60DaysPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new Last90DaysPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new Next7DaysPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new Next30DaysPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new Next60DaysPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new Next90DaysPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new SinceTodayPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new UntilTodayPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new SinceMidnightPreEvaluator(context));
				ExpressionPreEvaluator.m_functionTable.Add(new UntilMidnightPreEvaluator(context));
			}
		}

		/// <summary>
		/// Returns null for a null call or name, and for a name found in no table entry; otherwise
		/// returns a new evaluator bound to the given context.
		/// </summary>
		internal static FunctionPreEvaluator GetPreEvaluator(FunctionExpression func, ExecutionContext context)
		{
			bool flag = func == null || func.getName() == null;
			if (!flag)
			{
				ExpressionPreEvaluator.Initialize(context);
				for (int i = 0; i < ExpressionPreEvaluator.m_functionTable.Count; i++)
				{
					FunctionPreEvaluator evaluator = ExpressionPreEvaluator.m_functionTable[i];
					// The first evaluator whose name matches, ignoring case, is returned as a new
					// instance on the caller's context, so SetCount changes this lookup's alone.
					bool flag2 = StringUtils.EqualsIgnoreCase(func.getName(), evaluator.GetName());
					if (flag2)
					{
						evaluator = (FunctionPreEvaluator)Activator.CreateInstance(evaluator.GetType(), new object[] { context });
						ExpressionList<Expression> parameters = func.getParams();
						// An optional argument must be exactly one value of SQL type code 11 that
						// reads as positive; otherwise an exception naming the literal is thrown.
						// A value read from it is then stored through SetCount. Calls without
						// arguments keep a count of 0.
						bool flag3 = parameters.getCount() > 0;
						if (flag3)
						{
							ScalarValue value = (ScalarValue)parameters.get(0).getValue();
							bool flag4 = parameters.getCount() != 1 || value.getSqlType() != 11 || !(value.getInt32(0) > 0);
							if (flag4)
							{
								throw new Exception(string.Format(Messages.Format("Invalid parameter in literal '{0}'", new object[0]), func.getName()));
							}
							evaluator.SetCount(value.getInt32(1));
						}
						return evaluator;
					}
				}
			}
			return null;
		}

		private static List<FunctionPreEvaluator> m_functionTable;
	}

	/// <summary>
	/// Base for relative date names. GetName is the name GetPreEvaluator matches, ignoring case.
	/// GetStart is the inclusive lower bound and GetEnd the exclusive upper bound, as
	/// RewriteDateLiteral uses them, and both are date literals.
	/// </summary>
	internal abstract class FunctionPreEvaluator
	{
		/// <summary>
		/// Held as IExecutionContext, but the shown subclasses cast it to ExecutionContext to reach
		/// the date formatter, so a context of another type fails there.
		/// </summary>
		protected internal IExecutionContext m_context;

		/// <summary>
		/// Set from the literal's optional argument through SetCount; stays 0 when the call has
		/// none.
		/// </summary>
		protected internal int m_count;

		public abstract string GetName();

		public abstract ConstExpression GetStart();

		public abstract ConstExpression GetEnd();

		protected internal FunctionPreEvaluator(IExecutionContext context)
		{
			this.m_context = context;
		}

		protected internal void SetCount(int count)
		{
			this.m_count = count;
		}
	}

	/// <summary>
	/// TODAY runs from midnight of the day held by a new CalendarDate up to the following midnight.
	/// </summary>
	internal sealed class TodayPreEvaluator : FunctionPreEvaluator
	{
		public TodayPreEvaluator(ExecutionContext context) : base(context)
		{
		}

		public override string GetName()
		{
			return "TODAY";
		}

		public override ConstExpression GetStart()
		{
			// Rebuilding with zero hour, minute and second drops the time of day, so the bound
			// sits at midnight.
			CalendarDate date = new CalendarDate();
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}

		public override ConstExpression GetEnd()
		{
			// Adding a day before truncating gives the next midnight, which is this range's
			// exclusive end and TOMORROW's start.
			CalendarDate date = new CalendarDate();
			date.AddDays(1);
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}
	}

	/// <summary>
	/// YESTERDAY runs from one day back at midnight up to this day's midnight, which is also
	/// TODAY's start.
	/// </summary>
	internal sealed class YesterdayPreEvaluator : FunctionPreEvaluator
	{
		public YesterdayPreEvaluator(ExecutionContext context) : base(context)
		{
		}

		public override string GetName()
		{
			return "YESTERDAY";
		}

		public override ConstExpression GetStart()
		{
			CalendarDate date = new CalendarDate();
			date.AddDays(-1);
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}

		public override ConstExpression GetEnd()
		{
			CalendarDate date = new CalendarDate();
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}
	}

	/// <summary>
	/// TOMORROW runs from one day ahead to two days ahead, both truncated to midnight.
	/// </summary>
	internal sealed class TomorrowPreEvaluator : FunctionPreEvaluator
	{
		public TomorrowPreEvaluator(ExecutionContext context) : base(context)
		{
		}

		public override string GetName()
		{
			return "TOMORROW";
		}

		public override ConstExpression GetStart()
		{
			CalendarDate date = new CalendarDate();
			date.AddDays(1);
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}

		public override ConstExpression GetEnd()
		{
			CalendarDate date = new CalendarDate();
			date.AddDays(2);
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}
	}

	/// <summary>
	/// LAST_WEEK ends where THIS_WEEK starts. Example: when GetDayOfWeek returns 3, the start is 10
	/// days back and the end 3 days back, a seven-day span.
	/// </summary>
	internal sealed class LastWeekPreEvaluator : FunctionPreEvaluator
	{
		public LastWeekPreEvaluator(ExecutionContext context) : base(context)
		{
		}

		public override string GetName()
		{
			return "LAST_WEEK";
		}

		public override ConstExpression GetStart()
		{
			CalendarDate date = new CalendarDate();
			date.AddDays(-1 * (date.GetDayOfWeek() + 7));
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}

		public override ConstExpression GetEnd()
		{
			CalendarDate date = new CalendarDate();
			date.AddDays(-1 * date.GetDayOfWeek());
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}
	}

	/// <summary>
	/// THIS_WEEK begins GetDayOfWeek days back and ends 7 minus that many days ahead. With 3, that
	/// is 3 days back to 4 days ahead: seven days, ending where the following week begins.
	/// </summary>
	internal sealed class ThisWeekPreEvaluator : FunctionPreEvaluator
	{
		public ThisWeekPreEvaluator(ExecutionContext context) : base(context)
		{
		}

		public override string GetName()
		{
			return "THIS_WEEK";
		}

		public override ConstExpression GetStart()
		{
			CalendarDate date = new CalendarDate();
			date.AddDays(-1 * date.GetDayOfWeek());
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}

		public override ConstExpression GetEnd()
		{
			CalendarDate date = new CalendarDate();
			date.AddDays(7 - date.GetDayOfWeek());
			date = new CalendarDate(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}
	}

	/// <summary>
	/// THIS_MONTH runs from day 1 of the current month to day 1 of the month after.
	/// </summary>
	internal sealed class ThisMonthPreEvaluator : FunctionPreEvaluator
	{
		public ThisMonthPreEvaluator(ExecutionContext context) : base(context)
		{
		}

		public override string GetName()
		{
			return "THIS_MONTH";
		}

		public override ConstExpression GetStart()
		{
			CalendarDate date = new CalendarDate();
			date = new CalendarDate(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}

		public override ConstExpression GetEnd()
		{
			CalendarDate date = new CalendarDate();
			// The month is advanced before the day is forced to 1, so the exclusive end is the
			// first day of the following month whatever the current day is.
			date.AddMonths(1);
			date = new CalendarDate(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
			return new ConstExpression(LiteralType.Date, ((ExecutionContext)this.m_context).GetDateFormatter().Format(date));
		}
	}
}
