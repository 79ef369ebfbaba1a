using EvdeFen.Sql;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

// Date-literal registry/resolver: maintains an ordered list of handlers
// (one per known literal, e.g. TODAY, YESTERDAY) and resolves a formula
// column against that list, returning the matching handler or null.
namespace SqlFunctions
{
	internal sealed class DateLiteralResolver
	{
		// Registered date-literal handlers (static, process-wide).
		protected internal static ExpressionList<DateLiteral> Strategies;

		// Lazily populate the registry with the built-in literals.
		protected internal static void RegisterStrategies(CacheDataConnection c)
		{
			bool flag = DateLiteralResolver.Strategies == null;
			if (flag)
			{
				// Order matters only if two keywords collide, because lookup returns the first
				// match.
				DateLiteralResolver.Strategies = new ExpressionList<DateLiteral>();
				DateLiteralResolver.Strategies.Add(new YesterdayLiteral(c));
				DateLiteralResolver.Strategies.Add(new TodayLiteral(c));
				DateLiteralResolver.Strategies.Add(new TomorrowLiteral(c));
				DateLiteralResolver.Strategies.Add(new LastWeekLiteral(c));
				DateLiteralResolver.Strategies.Add(new ThisWeekLiteral(c));
				DateLiteralResolver.Strategies.Add(new NextWeekLiteral(c));
				DateLiteralResolver.Strategies.Add(new LastMonthLiteral(c));
				DateLiteralResolver.Strategies.Add(new ThisMonthLiteral(c));
				DateLiteralResolver.Strategies.Add(new NextMonthLiteral(c));
				DateLiteralResolver.Strategies.Add(new LastQuarterLiteral(c));
				DateLiteralResolver.Strategies.Add(new ThisQuarterLiteral(c));
				DateLiteralResolver.Strategies.Add(new NextQuarterLiteral(c));
				DateLiteralResolver.Strategies.Add(new LastYearLiteral(c));
				DateLiteralResolver.Strategies.Add(new ThisYearLiteral(c));
				DateLiteralResolver.Strategies.Add(new NextYearLiteral(c));
				DateLiteralResolver.Strategies.Add(new Last90DaysLiteral(c));
				DateLiteralResolver.Strategies.Add(new Next90DaysLiteral(c));
				DateLiteralResolver.Strategies.Add(new LastNDaysLiteral(c));
				DateLiteralResolver.Strategies.Add(new NextNDaysLiteral(c));
				DateLiteralResolver.Strategies.Add(new LastNWeeksLiteral(c));
				DateLiteralResolver.Strategies.Add(new NextNWeeksLiteral(c));
				DateLiteralResolver.Strategies.Add(new LastNMonthsLiteral(c));
				DateLiteralResolver.Strategies.Add(new NextNMonthsLiteral(c));
				DateLiteralResolver.Strategies.Add(new LastQuartersRange(c));
				DateLiteralResolver.Strategies.Add(new NextQuartersRange(c));
				DateLiteralResolver.Strategies.Add(new LastYearsRange(c));
				DateLiteralResolver.Strategies.Add(new NextYearsRange(c));
			}
		}

		// Resolve a formula column name against the registry; optionally
		// bind a numeric parameter (the "n" in last_n_days etc.).
		protected internal static DateLiteral FindStrategy(SqlFormulaColumn c, CacheDataConnection e)
		{
			// A null column or column name yields null, which the rewriter treats as "not a date
			// literal".
			bool flag = c == null || c.GetColumnName() == null;
			DateLiteral result;
			if (flag)
			{
				result = null;
			}
			else
			{
				DateLiteralResolver.RegisterStrategies(e);
				int i = 0;
				while (i < DateLiteralResolver.Strategies.GetCount())
				{
					DateLiteral literal = DateLiteralResolver.Strategies.GetAt(i);
					// Keywords are matched ignoring case, so "today" and "TODAY" resolve to the
					// same handler.
					bool flag2 = Utilities.EqualsIgnoreCase(c.GetColumnName(), literal.Keyword());
					if (flag2)
					{
						literal = (DateLiteral)Activator.CreateInstance(literal.GetType(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { e }, null);
						// Evaluate optional literal parameters
						SqlCollection<SqlExpression> parameters = c.GetParameters();
						bool flag3 = parameters.Size() > 0;
						if (flag3)
						{
							SqlValue sqlValue = parameters.Get(0).Evaluate();
							// Only one positive INTEGER parameter is accepted. Zero, negatives,
							// other types or extra parameters throw.
							bool flag4 = parameters.Size() == 1 && sqlValue.GetDataType() == EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER && sqlValue.GetValueAsInt(0) > 0;
							if (flag4)
							{
								literal.SetAmount(sqlValue.GetValueAsInt(1));
							}
							else
							{
								throw new Exception(string.Format(Localizer.R("Invalid parameter in literal '{0}'", new object[0]), c.GetColumnName()));
							}
						}
						// A new instance bound to the caller's connection is returned, so SetAmount
						// does not change the state seen by the next caller of this handler.
						return literal;
					}
					i++;
				}
				result = null;
			}
			return result;
		}
	}
}
