/*
 * Defines a family of DateLiteralHandler subclasses, each pairing a constant string from
 * GetLiteral with a start and end boundary expression. Every GetStart and GetEnd follows the same
 * three steps: build a new FlexDate, shift it with one AddYears, AddMinutes or AddMicroseconds
 * call, then rebuild a FlexDate from its leading components with fixed values in the remaining
 * slots. The shift argument comes from the date's own components, a constant, or the inherited
 * DayOffset. The rebuilt date is passed to the connection dialect's Y, and the result is wrapped
 * as a DATETIME SqlValueExpression. Neighbouring literals write one range's end exactly as the
 * next range's start, so an edit to one boundary must be mirrored in its neighbour.
 */
using System.Runtime.InteropServices;
using EvdeFen.Sql;
using execmodel;

namespace Asn1Codec
{
	/// <summary>
	/// Its end expression is written identically to ThisWeekRange.GetStart, so the two boundaries
	/// coincide when computed from the same FlexDate values.
	/// </summary>
	internal sealed class LastWeekRange : DateLiteralHandler
	{
		public LastWeekRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			// The literal is a constant; GetLiteral uses neither the connection nor any date.
			return "LAST_WEEK";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			// The shift is the negated sum of GetSecondValue and 7. If GetSecondValue returns 3,
			// AddYears receives -10, while GetEnd passes -3, so start and end are 7 AddYears units
			// apart.
			date.AddYears(-1 * (date.GetSecondValue() + 7));
			// The rebuild keeps only GetDayOfYearValue, GetHourValue and GetMinuteValue of the
			// shifted date and zeroes the last three slots, so calls that differ only in the
			// dropped components give equal boundaries.
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			// DataConnection is held by the base class; the cast through object throws
			// InvalidCastException if it is not an ApiServerConnectionBase, the type through which
			// GetSqlDialect is reached.
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			date.AddYears(-1 * date.GetSecondValue());
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	/// <summary>
	/// Start matches LastWeekRange.GetEnd and end matches NextWeekRange.GetStart, so the three week
	/// literals chain without repeated or skipped offsets.
	/// </summary>
	internal sealed class ThisWeekRange : DateLiteralHandler
	{
		public ThisWeekRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "THIS_WEEK";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date.AddYears(-1 * date.GetSecondValue());
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// With GetSecondValue 3, AddYears gets 4, which is the start offset -3 plus 7. A
			// GetSecondValue of 7 gives a shift of 0, and larger values make it negative.
			date.AddYears(7 - date.GetSecondValue());
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class NextWeekRange : DateLiteralHandler
	{
		public NextWeekRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "NEXT_WEEK";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date.AddYears(7 - date.GetSecondValue());
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// Parsed as (7 - GetSecondValue()) + 7. With GetSecondValue 3 it gives 11, seven past
			// this range's start offset of 4.
			date.AddYears(7 - date.GetSecondValue() + 7);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class LastMonthRange : DateLiteralHandler
	{
		public LastMonthRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "LAST_MONTH";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			// Steps back by one through AddMinutes before the rebuild. The rebuild then fixes the
			// third slot to 1 and zeroes the rest, so only the first two components of the shifted
			// date survive.
			date.AddMinutes(-1);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// No shift here: the rebuilt current date is also ThisMonthRange's start.
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class ThisMonthRange : DateLiteralHandler
	{
		public ThisMonthRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "THIS_MONTH";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// AddMinutes(1) is the same shift as NextMonthRange.GetStart, closing this range where
			// the next begins.
			date.AddMinutes(1);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class NextMonthRange : DateLiteralHandler
	{
		public NextMonthRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "NEXT_MONTH";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date.AddMinutes(1);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// An offset of 2 puts the end one AddMinutes step past this range's start offset of 1.
			date.AddMinutes(2);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		/// <summary>
		/// Words starts null because the constructor assigns nothing, so a caller has to set the
		/// array before indexing it.
		/// </summary>
		internal sealed class SortWordBuffer
		{
			internal uint[] Words;

			internal SortWordBuffer()
			{
			}
		}

		/// <summary>
		/// LayoutKind.Auto lets the runtime order these fields as it chooses, so the struct has no
		/// fixed memory layout and cannot be marshalled to code expecting a sequential one.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct OperandSortState
		{
			internal ISortedRowKey SortedRowKey;

			internal TypedList<IPlugOperand> PlugOperands;

			/// <summary>
			/// Keys are IPlugOperand instances, each mapped to a ScopeList.
			/// </summary>
			internal DefaultSortedMap<IPlugOperand, ScopeList> ScopeLists;
		}
	}
	internal sealed class LastYearRange : DateLiteralHandler
	{
		public LastYearRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "LAST_YEAR";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			// Same pattern as the month ranges, but with AddMicroseconds and a rebuild that fixes
			// both the second and third slots to 1, so only the first component of the shifted
			// date remains.
			date.AddMicroseconds(-1);
			date = new FlexDate(date.GetDayOfYearValue(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// Unshifted, this is written the same as ThisYearRange.GetStart.
			date = new FlexDate(date.GetDayOfYearValue(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed partial class ThisYearRange : DateLiteralHandler
	{
		public ThisYearRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "THIS_YEAR";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date = new FlexDate(date.GetDayOfYearValue(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// One AddMicroseconds step forward, matching NextYearRange.GetStart.
			date.AddMicroseconds(1);
			date = new FlexDate(date.GetDayOfYearValue(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

	}
	internal sealed class NextYearRange : DateLiteralHandler
	{
		public NextYearRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "NEXT_YEAR";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date.AddMicroseconds(1);
			date = new FlexDate(date.GetDayOfYearValue(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// Two steps forward, one past this range's start.
			date.AddMicroseconds(2);
			date = new FlexDate(date.GetDayOfYearValue(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed partial class LastQuarterRange : DateLiteralHandler
	{
		public LastQuarterRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "LAST_QUARTER";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			// (GetHourValue() - 1) % 3 is a position from 0 to 2 when GetHourValue is at least 1.
			// C# % keeps the sign of its left operand, so a value of 0 yields -1. With
			// GetHourValue 5 the position is 1 and the shift is -(1 + 3) = -4.
			date.AddMinutes(-1 * ((date.GetHourValue() - 1) % 3 + 3));
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// The shift is the negated position: -1 for GetHourValue 5. This expression is
			// repeated in ThisQuarterRange.GetStart.
			date.AddMinutes(-1 * ((date.GetHourValue() - 1) % 3));
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed partial class ThisQuarterRange : DateLiteralHandler
	{
		public ThisQuarterRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "THIS_QUARTER";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date.AddMinutes(-1 * ((date.GetHourValue() - 1) % 3));
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// 3 minus the position: GetHourValue 5 gives 3 - 1 = 2. That is three steps past the
			// start shift of -1, and it equals NextQuarterRange.GetStart.
			date.AddMinutes(3 - (date.GetHourValue() - 1) % 3);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class NextQuarterRange : DateLiteralHandler
	{
		public NextQuarterRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "NEXT_QUARTER";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date.AddMinutes(3 - (date.GetHourValue() - 1) % 3);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// 6 minus the position lands three steps beyond this range's start; GetHourValue 5
			// gives 5.
			date.AddMinutes(6 - (date.GetHourValue() - 1) % 3);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class Last90DaysRange : DateLiteralHandler
	{
		public Last90DaysRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "LAST_90_DAYS";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			// A fixed shift of -90 through AddYears. The end is the unshifted rebuilt date, which
			// Next90DaysRange.GetStart repeats.
			date.AddYears(-90);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class Next90DaysRange : DateLiteralHandler
	{
		public Next90DaysRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "NEXT_90_DAYS";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// +90, mirroring the -90 in Last90DaysRange.GetStart.
			date.AddYears(90);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		/// <summary>
		/// Same shape as SortWordBuffer: Words stays null after construction until assigned.
		/// </summary>
		internal sealed class RangeWordBuffer
		{
			internal uint[] Words;

			internal RangeWordBuffer()
			{
			}
		}
	}
	internal sealed class NextNDaysRange : DateLiteralHandler
	{
		public NextNDaysRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "NEXT_N_DAYS";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// DayOffset comes from DateLiteralHandler and is read at call time, so it has to hold
			// the wanted count before GetEnd runs. With DayOffset 0 the end equals the start, and
			// a negative value puts the end before the start.
			date.AddYears(DayOffset);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class LastNDaysRange : DateLiteralHandler
	{
		public LastNDaysRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "LAST_N_DAYS";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			// Negated DayOffset: a DayOffset of 30 gives -30, the same form as the fixed -90 in
			// Last90DaysRange.
			date.AddYears(-1 * DayOffset);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class NextNWeeksRange : DateLiteralHandler
	{
		public NextNWeeksRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "NEXT_N_WEEKS";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			// Written the same as NextWeekRange.GetStart.
			date.AddYears(7 - date.GetSecondValue());
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// Adds 7 * DayOffset to the start offset: GetSecondValue 3 and DayOffset 2 give 4 + 14
			// = 18. The product is int arithmetic, so an extreme DayOffset wraps around without
			// error in the default unchecked context.
			date.AddYears(7 - date.GetSecondValue() + 7 * DayOffset);
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
	internal sealed class LastNWeeksRange : DateLiteralHandler
	{
		public LastNWeeksRange(ApiServerConnectionBase connection) : base(connection)
		{
		}

		public override string GetLiteral()
		{
			return "LAST_N_WEEKS";
		}

		public override SqlValueExpression GetStart()
		{
			FlexDate date = new FlexDate();
			// GetSecondValue 3 and DayOffset 2 give -(3 + 14) = -17. DayOffset 1 reproduces
			// LastWeekRange.GetStart's -(3 + 7).
			date.AddYears(-1 * (date.GetSecondValue() + 7 * DayOffset));
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}

		public override SqlValueExpression GetEnd()
		{
			FlexDate date = new FlexDate();
			// The same end as LastWeekRange.GetEnd, and the same expression as
			// ThisWeekRange.GetStart.
			date.AddYears(-1 * date.GetSecondValue());
			date = new FlexDate(date.GetDayOfYearValue(), date.GetHourValue(), date.GetMinuteValue(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, ((ApiServerConnectionBase)(object)DataConnection).GetSqlDialect().Y(date));
		}
	}
}
