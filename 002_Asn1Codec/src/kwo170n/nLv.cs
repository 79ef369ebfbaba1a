/*
 * Rewrites numeric string literals in a statement from a source culture into the culture returned
 * by w.ma().C(). In comparisons, a left literal is first retyped by its value, and then a literal
 * facing a column is passed to ConvertLiteral. In mode nvg.cV.a, column nodes carrying a value
 * through nq() are converted too. ConvertLiteral uses the column's metadata type to parse with the
 * source culture and format with the target, and keeps the original nodes when nothing changes.
 */
using System;
using System.Globalization;

namespace kwo170n
{
	internal class nLv : nvg 
	{
		private const String DefaultDateTimeFormat = "yyyy-MM-dd HH:mm:ss";

		public nLv(nvL b)
		{
			w = b;
		}

		protected override ERj Visit(ERj a)
		{
			if (dbf == nvg.cV.a && a is EFg)
			{
				EFg column = (EFg)a;
				if (column.nq() != null)
				{
					return ConvertLiteral(column, null) as ERj;
				}
			}
			return base.Visit(a);
		}

		protected override ERQ Visit(ERQ a)
		{
			if (a is ERX)
			{
				ERX comparison = (ERX)a;
				Object left = comparison.Q();
				Object right = comparison.J();
				// The left literal is rebuilt by the runtime type of its value: null gives
				// SqlLiteral.L(), values nLj.vO accepts give kind s, booleans give kind F, and
				// anything else gives kind k.
				if (Edd.m((SqlExpressionNode)left))
				{
					EgM literal = (EgM)(left as SqlExpressionNode);
					if (literal != null)
					{
						SqlLiteral value = (SqlLiteral)literal.nn();
						Object data = value.v();
						if (data == null)
						{
							left = new EgM(SqlLiteral.L());
						}
						else if (nLj.vO(data))
						{
							left = new EgM(SqlLiteralKind.s, value.T(null));
						}
						else if (data is bool)
						{
							left = new EgM(SqlLiteralKind.F, value.T(null));
						}
						else
						{
							left = new EgM(SqlLiteralKind.k, value.T(null));
						}
					}
				}

				if (left is EFg && right is EgM)
				{
					right = ConvertLiteral((EFg)left, (EgM)right);
				}
				else if (left is EgM && right is EFg)
				{
					left = ConvertLiteral((EFg)right, (EgM)left);
				}

				// A new comparison is built only when either side was replaced; unchanged
				// comparisons are returned as the same node.
				if (!(left == (Object)comparison.Q() && right == (Object)comparison.J()))
				{
					return new ERX((SqlExpressionNode)left, comparison.a(), comparison.B(), right as SqlExpressionNode);
				}
			}
			return a;
		}

		/// <summary>
		/// With a null literal, the column's own nq() value is converted and the column, rebuilt if
		/// needed, is returned; otherwise the converted literal is returned.
		/// </summary>
		private SqlExpressionNode ConvertLiteral(EFg column, EgM literal)
		{
			bool returnLiteral = true;
			Object result;
			if (literal == null)
			{
				if (column.nq() is EgM)
				{
					literal = (EgM)(column.nq());
				}
				returnLiteral = false;
			}

			if (!(literal == null || literal.f()))
			{
				Object value = (literal == null) ? null : literal.nn();
				if (!((SqlLiteral)value == null || ((SqlLiteral)value).J() == SqlLiteralKind.y))
				{
					Object text = (value as SqlLiteral).v();
					IFormatProvider culture = w.ma().C();
					Object sourceCulture = nMw.f('ś', 326);
					// Conversion needs string text, kind s and differing cultures; anything else
					// falls through and returns the input unchanged.
					if (text is String && IsNumericType((value as SqlLiteral).J()) && !CulturesMatch(culture as CultureInfo, sourceCulture as CultureInfo))
					{
						Object table = dbg.Ws(column.no() == null ? null : column.no().N());
						Object columns = w.C(dbg).e(Http2ConnectionState.T<string>(((StatementTable)table).f(), 769, '\u0326'));
						Object formatted = ReformatNumber((npw)columns, ((ERj)column).f(), (String)text, sourceCulture as CultureInfo, (CultureInfo)culture);
						// ReformatNumber hands back the same string instance when nothing applied,
						// so a reference comparison tells whether a new literal is needed.
						if ((Object)(formatted as String) != text)
						{
							literal = new EgM((String)null, new SqlLiteral((value as SqlLiteral).J(), (String)formatted, culture as CultureInfo));
							if (returnLiteral)
							{
								result = literal;
								return result as SqlExpressionNode;
							}
							if (column.nb())
							{
								result = new EFg(column.no(), ((ERj)column).f(), column.P(), (SqlExpressionNode)literal);
								return result as SqlExpressionNode;
							}
							result = new EFg(column.no(), ((ERj)column).f(), (SqlExpressionNode)literal);
							return result as SqlExpressionNode;
						}
					}
				}
			}

			if (returnLiteral)
			{
				result = literal;
			}
			else
			{
				result = column;
			}
			return result as SqlExpressionNode;
		}

		/// <summary>
		/// A null first culture matches only a null second one.
		/// </summary>
		private Boolean CulturesMatch(CultureInfo b, CultureInfo c)
		{
			Boolean flag2;
			if ((b) == null)
			{
				flag2 = (c) == null;
			}
			else {
				flag2 = EwT.t<object, object>(b, c, 865, 860);
			}
			return flag2;
		}

		private String ReformatNumber(npw columns, String columnName, String text, CultureInfo source, CultureInfo target)
		{
			// Skips reformatting for null text, when aR.h does not report a positive value for the
			// text, or when no column metadata is available.
			Boolean applies = (text) != null
				&& aR.h<string>(text, ('÷'), ('\u0092')) > 0
				&& columns != null
				&& columns.y() > 0;
			if (!applies)
			{
				return text;
			}
			String result = text;
			int type = 16;
			if (columns.v(columnName))
			{
				try
				{
					type = columns.jG(columnName);
				}
				catch (System.Exception)
				{
					return result;
				}
			}
			// A column missing from the metadata keeps type 16 and is left alone; only types 8 and
			// 7 are parsed, and a failed parse keeps the text.
			if (type == 8)
			{
				try
				{
					Object provider = nZS.c<CultureInfo>(source, 335, 270);
					Double number = ndd.x<IFormatProvider, string>(text, provider as IFormatProvider, 136, 151);
					result = a(number, target);
				}
				catch (System.Exception)
				{
				}
			}
			else if (type == 7)
			{
				try
				{
					Object provider = nZS.c<CultureInfo>(source, 778, 843);
					Decimal number = ER.x<string, IFormatProvider>(result, (IFormatProvider)provider, 936, 954);
					result = L(number, target);
				}
				catch (System.Exception)
				{
				}
			}
			return result;
		}

		private static Boolean IsNumericType(SqlLiteralKind b)
		{
			return b == SqlLiteralKind.s;
		}

		/// <summary>
		/// Uses the general format, so 1.5 with a culture whose decimal separator is a comma gives
		/// 1,5.
		/// </summary>
		public static String a(double n1, CultureInfo c)
		{
			String text = (n1.ToString(null, c as IFormatProvider));
			return text;
		}
		public static String L(decimal m1, CultureInfo c)
		{
			String text = (m1.ToString(null, c as IFormatProvider));
			return text;
		}
		public static String C(System.DateTime d, CultureInfo c)
		{
			// The first entry of option Fb's string array is the format; a missing or empty array
			// falls back to DefaultDateTimeFormat.
			Object formats = ProcessOptions.A.J(OptionKey.Fb);
			String format = (formats is String[] && ((formats as String[]).Length > 0)) ?
					(formats as String[])[0] : DefaultDateTimeFormat;
			String text = d.ToString(format, (IFormatProvider)c);
			return text;
		}

		internal sealed class x
		{
			internal uint[] dci;
			internal x()
			{
			}
		}
	}
}
