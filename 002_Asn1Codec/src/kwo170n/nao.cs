/*
 * Builds pairs of date literals for named relative periods and resolves function keys to types.
 * Each sealed nYX subclass returns a fixed name from Wj, and two EgM values of kind P from Wb and
 * Ws. Each of these takes a new EHa, shifts it by an amount worked out from yP(), yU() or the
 * inherited N, and rebuilds it with the six-argument constructor. The rebuilt value goes through
 * y.mD().X to form the literal. naC keeps one static table, filled on its first lookup, that maps
 * fixed keys to types, and falls back to Type.GetType for any other name.
 */
using System;
using System.Collections;
using System.Linq;
using MelmeTro;

namespace kwo170n
{
	/// <summary>
	/// Wb and Ws differ only in the offset passed to a: 1 and 2, so Ws always lands one step past
	/// Wb.
	/// </summary>
	sealed class naR : nYX
	{
		public naR(nvL b) : base(b)
		{
		}

		public override string Wj() => "NEXT_MONTH";

		/// <summary>
		/// Shifts by one through a, then rebuilds keeping ys() and yP() while fixing the third
		/// argument at 1 and the last three at 0, so anything finer than those two values is
		/// dropped.
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.a(1);
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			// The same conversion through y.mD().X ends every Wb and Ws in this file, so changes
			// to its output affect all periods alike.
			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs.a(2);
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}

		internal sealed class G
		{
			internal int E;
			internal int b;
			internal string Y;
			internal string p;
			internal StreamWrapperBase U;
			internal FSv g;

			internal G()
			{
			}
		}
	}

	/// <summary>
	/// Uses lK instead of a and rebuilds with both the second and third arguments fixed at 1, so
	/// only ys() survives from the shifted value.
	/// </summary>
	sealed class naF : nYX
	{
		public naF(nvL b) : base(b)
		{
		}

		public override string Wj() => "LAST_YEAR";

		/// <summary>
		/// lK(-1) moves one step back before truncation; Ws skips the shift, so the two results sit
		/// exactly one lK step apart.
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.lK(-1);
			czs = new EHa(czs.ys(), 1, 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs = new EHa(czs.ys(), 1, 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	}

	sealed class naS : nYX
	{
		public naS(nvL b) : base(b)
		{
		}

		public override string Wj() => "LAST_QUARTER";

		/// <summary>
		/// The offset depends on yP(): for yP() of 5, (5 - 1) % 3 is 1, plus 3 gives 4, so a(-4) is
		/// called; for yP() of 1 it is a(-3).
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.a(-1 * ((czs.yP() - 1) % 3 + 3));
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}

		/// <summary>
		/// Same remainder as Wb without the extra 3. For yP() of 5 this calls a(-1), and for yP()
		/// of 1, 4 or similar it calls a(0). The gap to Wb is therefore always 3 when yP() is at
		/// least 1.
		/// </summary>
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs.a(-1 * ((czs.yP() - 1) % 3));
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	}

	sealed class naL : nYX
	{
		public naL(nvL b) : base (b)
		{
		}

		public override string Wj() => "NEXT_QUARTER";

		/// <summary>
		/// For yP() of 5 the offset is 3 - 1 = 2, and for yP() of 3 it is 3 - 2 = 1. For yP() of 1
		/// or more it always falls between 1 and 3, so the result never stays at the current group.
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.a(3 - ((czs.yP() - 1) % 3));
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}

		/// <summary>
		/// Uses 6 instead of 3 in the same formula, keeping Ws exactly 3 a-steps after Wb. For yP()
		/// of 5 this calls a(5).
		/// </summary>
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs.a(6 - ((czs.yP() - 1) % 3));
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	}

	sealed class naH : nYX
	{
		public naH(nvL b) : base(b)
		{
		}

		public override string Wj() => "LAST_90_DAYS";

		/// <summary>
		/// u(-90) steps back before the rebuild, which keeps ys(), yP() and yn() and zeroes the
		/// last three arguments. Ws does the same rebuild without the shift.
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.u(-90);
			czs = new EHa(czs.ys(), czs.yP(), czs.yn(), 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs = new EHa(czs.ys(), czs.yP(), czs.yn(), 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	}

	sealed class naT : nYX
	{
		public naT(nvL b) : base(b)
		{
		}

		public override string Wj() => "NEXT_N_DAYS";

		/// <summary>
		/// No shift here: only the rebuild with the last three arguments zeroed. The span length
		/// comes entirely from N in Ws.
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs = new EHa(czs.ys(), czs.yP(), czs.yn(), 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	
		/// <summary>
		/// u(N) moves forward by N. With N of 0 this does the same steps as Wb, and a negative N
		/// moves backward.
		/// </summary>
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs.u(N);
			czs = new EHa(czs.ys(), czs.yP(), czs.yn(), 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	}

	sealed class naY : nYX
	{
		public naY(nvL b) : base(b)
		{
		}

		public override string Wj() => "LAST_N_WEEKS";

		/// <summary>
		/// Steps back by yU() plus 7 per unit of N. With yU() of 3 and N of 2 this calls u(-17),
		/// while Ws calls u(-3), a gap of 7N.
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.u(-1 * (czs.yU() + 7 * N));
			czs = new EHa(czs.ys(), czs.yP(), czs.yn(), 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs.u(-1 * (czs.yU()));
			czs = new EHa(czs.ys(), czs.yP(), czs.yn(), 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	}

	sealed class naQ : nYX
	{
		public naQ(nvL b) : base(b)
		{
		}

		public override string Wj() => "LAST_N_MONTHS";

		/// <summary>
		/// a(-N) moves back N steps before truncation. Ws applies no shift and truncates the same
		/// way, so the span covers N a-steps.
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.a(-1 * N);
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	}

	sealed class naB : nYX
	{
		public naB(nvL b) : base(b)
		{
		}

		public override string Wj() => "NEXT_N_QUARTERS";

		/// <summary>
		/// Same offset as naL.Wb: 3 minus the remainder of yP() - 1, so for yP() of 5 it calls
		/// a(2).
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.a(3 - ((czs.yP() - 1) % 3));
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}

		/// <summary>
		/// Adds 3 per unit of N to Wb's offset. With N of 2 and yP() of 5 this calls a(2 + 6) =
		/// a(8), a gap of 3N from Wb.
		/// </summary>
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs.a(3 - ((czs.yP() - 1) % 3) + 3 * N);
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
    }

	sealed class naO : nYX
	{
		public naO(nvL b) : base(b)
		{
		}

		public override string Wj() => "LAST_N_QUARTERS";

		/// <summary>
		/// With N of 2 and yP() of 5, the offset is -(1 + 6), so a(-7) is called. Ws calls a(-1), a
		/// gap of 3N.
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.a(-1 * ((czs.yP() - 1) % 3 + 3 * N));
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs.a(-1 * ((czs.yP() - 1) % 3));
			czs = new EHa(czs.ys(), czs.yP(), 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	}

	sealed class naX : nYX
	{
		public naX(nvL b) : base(b)
		{
		}

		public override string Wj() => "NEXT_N_YEARS";

		/// <summary>
		/// lK(1) then truncation to ys() with the second and third arguments set to 1, so the span
		/// starts one lK step ahead.
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.lK(1);
			czs = new EHa(czs.ys(), 1, 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}

		/// <summary>
		/// lK(1 + N) keeps the end N steps after Wb; with N of 2 this calls lK(3).
		/// </summary>
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs.lK(1 + N);
			czs = new EHa(czs.ys(), 1, 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
    }

	sealed class naM : nYX
	{
		public naM(nvL b) : base(b)
		{
		}

		public override string Wj() => "LAST_N_YEARS";

		/// <summary>
		/// lK(-N) moves back N steps; Ws truncates the unshifted value, so the span covers N lK
		/// steps and ends at the current ys().
		/// </summary>
		public override EgM Wb()
		{
			EHa czs = new EHa();
			czs.lK(-1 * N);
			czs = new EHa(czs.ys(), 1, 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
	
		public override EgM Ws()
		{
			EHa czs = new EHa();
			czs = new EHa(czs.ys(), 1, 1, 0, 0, 0);

			SqlExpressionNode period = new EgM(SqlLiteralKind.P, y.mD().X(czs));
			EgM result = period as EgM;
			return result;
		}
    }

	/// <summary>
	/// Resolves a key to a Type through a lazily filled static Hashtable, and falls back to runtime
	/// type lookup for anything not listed.
	/// </summary>
	internal class naC
	{
		/// <summary>
		/// Stays null until the first call to L fills it. It is never cleared after that, so the
		/// entries must be complete before the first lookup.
		/// </summary>
		private static Hashtable formatterTypes = null;
        /// <summary>
        /// Matching uses Hashtable's default comparer, so keys must match exactly, including case.
        /// A null inm throws from Contains before any fallback is tried.
        /// </summary>
        public static Type L(string inm)
        {
            // Filling happens only on the first call. Adding a duplicate key to this list would
            // make Hashtable.Add throw an ArgumentException, and the field would still hold the
            // half-filled table.
            if (formatterTypes == null)
            {
                formatterTypes = new Hashtable();
                formatterTypes.Add("MELMETRO.FORMATTERS.ABS2", typeof(nZR));
				formatterTypes.Add("MELMETRO.FORMATTERS.ACOS", typeof(nZF));
				formatterTypes.Add("MELMETRO.FORMATTERS.ASCII", typeof(nZg));
				formatterTypes.Add("MELMETRO.FORMATTERS.ASIN", typeof(nZd));
				formatterTypes.Add("MELMETRO.FORMATTERS.ATAN", typeof(nZS));
				formatterTypes.Add("MELMETRO.FORMATTERS.ATN2", typeof(nZv));
				formatterTypes.Add("MELMETRO.FORMATTERS.CEILING2", typeof(nZL));
				formatterTypes.Add("MELMETRO.FORMATTERS.CHAR2", typeof(nZH));
				formatterTypes.Add("MELMETRO.FORMATTERS.CHARINDEX", typeof(nZp));
				formatterTypes.Add("MELMETRO.FORMATTERS.CONCAT", typeof(nZT));
				formatterTypes.Add("MELMETRO.FORMATTERS.CONTAINS2", typeof(nZj));
				formatterTypes.Add("MELMETRO.FORMATTERS.COS", typeof(nZw));
				formatterTypes.Add("MELMETRO.FORMATTERS.COT", typeof(nZY));
				formatterTypes.Add("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(nZa));
				formatterTypes.Add("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampTemplateFunction));
				formatterTypes.Add("MELMETRO.FORMATTERS.DATEADD2", typeof(nZB));
				formatterTypes.Add("MELMETRO.FORMATTERS.DATEDIFF2", typeof(nZO));
				formatterTypes.Add("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(nZX));
				formatterTypes.Add("MELMETRO.FORMATTERS.DATENAME", typeof(nZM));
				formatterTypes.Add("MELMETRO.FORMATTERS.DATEPART", typeof(nZC));
				formatterTypes.Add("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(nZi));
				formatterTypes.Add("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(nZu));
				formatterTypes.Add("MELMETRO.FORMATTERS.DAY2", typeof(nZZ));
				formatterTypes.Add("MELMETRO.FORMATTERS.DEGREES", typeof(Ekk));
				formatterTypes.Add("MELMETRO.FORMATTERS.EOMONTH", typeof(EkE));
				formatterTypes.Add("MELMETRO.FORMATTERS.ENDSWITH2", typeof(Ekn));
				formatterTypes.Add("MELMETRO.FORMATTERS.EXP", typeof(EkR));
				formatterTypes.Add("MELMETRO.FORMATTERS.EXPR2", typeof(EkF));
				formatterTypes.Add("MELMETRO.FORMATTERS.FLOOR2", typeof(Ekg));
				formatterTypes.Add("MELMETRO.FORMATTERS.FORMAT", typeof(Ekd));
				formatterTypes.Add("MELMETRO.FORMATTERS.GETDATE", typeof(EkL));
				formatterTypes.Add("MELMETRO.FORMATTERS.GETUTCDATE", typeof(Ekp));
				formatterTypes.Add("MELMETRO.FORMATTERS.INDEXOF", typeof(EkT));
				formatterTypes.Add("MELMETRO.FORMATTERS.ISDATE", typeof(Ekj));
				formatterTypes.Add("MELMETRO.FORMATTERS.ISNULL", typeof(Ekw));
				formatterTypes.Add("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(EkQ));
				formatterTypes.Add("MELMETRO.FORMATTERS.LEFT", typeof(EkM));
				formatterTypes.Add("MELMETRO.FORMATTERS.LEN", typeof(EkC));
				formatterTypes.Add("MELMETRO.FORMATTERS.LOG", typeof(Eki));
				formatterTypes.Add("MELMETRO.FORMATTERS.LOG10", typeof(Log10Formatter));
				formatterTypes.Add("MELMETRO.FORMATTERS.LOWER", typeof(EkZ));
				formatterTypes.Add("MELMETRO.FORMATTERS.LTRIM", typeof(Enk));
				formatterTypes.Add("MELMETRO.FORMATTERS.MONTH2", typeof(EnE));
				formatterTypes.Add("MELMETRO.FORMATTERS.NCHAR", typeof(EnR));
				formatterTypes.Add("MELMETRO.FORMATTERS.PATINDEX", typeof(EnF));
				formatterTypes.Add("MELMETRO.FORMATTERS.PI", typeof(Eng));
				formatterTypes.Add("MELMETRO.FORMATTERS.POWER", typeof(End));
				formatterTypes.Add("MELMETRO.FORMATTERS.QUOTENAME", typeof(EnS));
				formatterTypes.Add("MELMETRO.FORMATTERS.RADIANS", typeof(Env));
				formatterTypes.Add("MELMETRO.FORMATTERS.RAND2", typeof(EnL));
				formatterTypes.Add("MELMETRO.FORMATTERS.REPLACE2", typeof(EnH));
				formatterTypes.Add("MELMETRO.FORMATTERS.REPLICATE", typeof(Enp));
				formatterTypes.Add("MELMETRO.FORMATTERS.REVERSE", typeof(EnT));
				formatterTypes.Add("MELMETRO.FORMATTERS.RIGHT", typeof(Enj));
				formatterTypes.Add("MELMETRO.FORMATTERS.ROUND2", typeof(Enw));
				formatterTypes.Add("MELMETRO.FORMATTERS.RTRIM", typeof(EnY));
				formatterTypes.Add("MELMETRO.FORMATTERS.SIGN", typeof(Ena));
				formatterTypes.Add("MELMETRO.FORMATTERS.SIN", typeof(EnQ));
				formatterTypes.Add("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(CreateEncryptorProxy));
				formatterTypes.Add("MELMETRO.FORMATTERS.SOUNDEX", typeof(EnO));
				formatterTypes.Add("MELMETRO.FORMATTERS.SPACE", typeof(EnX));
				formatterTypes.Add("MELMETRO.FORMATTERS.SQRT2", typeof(EnM));
				formatterTypes.Add("MELMETRO.FORMATTERS.SQUARE", typeof(EnC));
				formatterTypes.Add("MELMETRO.FORMATTERS.STARTSWITH2", typeof(Eni));
				formatterTypes.Add("MELMETRO.FORMATTERS.STR", typeof(Enu));
				formatterTypes.Add("MELMETRO.FORMATTERS.STUFF", typeof(StreamPositionProxy));
				formatterTypes.Add("MELMETRO.FORMATTERS.SUBSTRING2", typeof(EEk));
				formatterTypes.Add("MELMETRO.FORMATTERS.SYSDATETIME", typeof(EEn));
				formatterTypes.Add("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(EkH));
				formatterTypes.Add("MELMETRO.FORMATTERS.TAN", typeof(TanFormatter));
				formatterTypes.Add("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(EER));
				formatterTypes.Add("MELMETRO.FORMATTERS.TRIM2", typeof(EEg));
				formatterTypes.Add("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringFormatter));
				formatterTypes.Add("MELMETRO.FORMATTERS.UNICODE", typeof(EEd));
				formatterTypes.Add("MELMETRO.FORMATTERS.UPPER", typeof(UpperFormatter));
				formatterTypes.Add("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtractFormatter));
				formatterTypes.Add("MELMETRO.FORMATTERS.YEAR2", typeof(EEL));

            }
            // A table hit wins over Type.GetType, so a listed key can never resolve to some other
            // loaded type of the same name.
            if (formatterTypes.Contains(inm))
            {
                return (Type)formatterTypes[inm];
            }
            else
            {
                // Type.GetType returns null when no type matches, so callers get null rather than
                // an exception for an unknown name.
                return Type.GetType(inm);
            }
        }
    }

} 
