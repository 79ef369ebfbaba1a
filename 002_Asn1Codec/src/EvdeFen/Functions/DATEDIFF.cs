/*
 * Computes the distance between two date values in a named unit, as the DATEDIFF function. The
 * first argument names the unit, the second is the start and the third the end. If either date is
 * null, the result is null and the unit is never examined. Otherwise both dates are converted, and
 * the unit text goes through GetPathPart and the static datepart table. The switch then either
 * calls DiffInterval on the end date with the start date and a small selector, or throws. Only
 * DAY, HOUR, MINUTE, SECOND and MILLISECOND produce a value.
 */
using System;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function returns the difference between the start DateTime and the end DateTime.
	/// </summary>
	public class DATEDIFF : DbFunction
	{
		/// <summary>
		/// This function returns the difference between the start DateTime and the end DateTime.
		/// </summary>
		public DATEDIFF() : base("DATEDIFF", 12, 3, 3)
		{
		}

		/// <summary>
		/// The numbering is the same as in the other date functions. The switch relies on these
		/// values, while DiffInterval receives its own selector from 0 to 4 rather than these
		/// codes.
		/// </summary>
		private const int YEAR = 0;
		private const int QUARTER = 1;
		private const int MONTH = 2;
		private const int DAYOFYEAR = 3;
		private const int DAY = 4;
		private const int WEEK = 5;
		private const int WEEKDAY = 6;
		private const int HOUR = 7;
		private const int MINUTE = 8;
		private const int SECOND = 9;
		private const int MILLISECOND = 10;
		private const int MICROSECOND = 11;
		private const int NANOSECOND = 12;

		/// <summary>
		/// Filled once by the static constructor and only read by Evaluate. The alias list matches
		/// the one in DATEADD and has no tzoffset entry.
		/// </summary>
		private static Asn1Codec.ObjectHashtable datepart = new Asn1Codec.ObjectHashtable();
		static DATEDIFF()
		{
			datepart.Put("year", YEAR);
			datepart.Put("yy", YEAR);
			datepart.Put("yyyy", YEAR);
			datepart.Put("quarter", QUARTER);
			datepart.Put("qq", QUARTER);
			datepart.Put("q", QUARTER);
			datepart.Put("month", MONTH);
			datepart.Put("mm", MONTH);
			datepart.Put("m", MONTH);
			datepart.Put("dayofyear", DAYOFYEAR);
			datepart.Put("dy", DAYOFYEAR);
			datepart.Put("y", DAYOFYEAR);
			datepart.Put("day", DAY);
			datepart.Put("dd", DAY);
			datepart.Put("d", DAY);
			datepart.Put("week", WEEK);
			datepart.Put("wk", WEEK);
			datepart.Put("ww", WEEK);
			datepart.Put("weekday", WEEKDAY);
			datepart.Put("dw", WEEKDAY);
			datepart.Put("hour", HOUR);
			datepart.Put("hh", HOUR);
			datepart.Put("minute", MINUTE);
			datepart.Put("mi", MINUTE);
			datepart.Put("n", MINUTE);
			datepart.Put("second", SECOND);
			datepart.Put("ss", SECOND);
			datepart.Put("s", SECOND);
			datepart.Put("millisecond", MILLISECOND);
			datepart.Put("ms", MILLISECOND);
			datepart.Put("microsecond", MICROSECOND);
			datepart.Put("mcs", MICROSECOND);
			datepart.Put("nanosecond", NANOSECOND);
			datepart.Put("ns", NANOSECOND);
		}

		/// <summary>
		/// evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);
			object rv;

			// A null start or end short-circuits to a null result, so even an invalid unit name is
			// not reported for such input.
			if (parameters[1] == null || parameters[2] == null)
			{
				rv = null;
			}
			else
			{
				// Both dates use FlexDate(0L) as the converter fallback, unlike DATEADD, which
				// passes a parameterless FlexDate.
				object start = Converter.GetValueAsMIRORELDateTime(parameters[1], new Asn1Codec.FlexDate(0L));
				object end = Converter.GetValueAsMIRORELDateTime(parameters[2], new Asn1Codec.FlexDate(0L));

				// The unit is converted to text and passed through GetPathPart, and the result is
				// used as the table key.
				object s = MelmeTro.includes.infoModal_rst.GetPathPart<string>(Converter.GetValueAsString(parameters[0], ""), 835, 884);

				// check for type
				int ks = -1;
				// Unless HasKey reports the key, ks stays -1 and lands in the default case.
				if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(
					datepart, s as string, 465, 494))
				{
					ks = (int)datepart.Get((s as string));
				}

				switch (ks)
				{
					// Year, quarter, month, dayofyear, week and weekday are recognised aliases but
					// always throw. Callers see a not-yet-supported message rather than the
					// invalid-part one.
					case YEAR:
						throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Year is not yet supported."));
					case QUARTER:
						throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Quarter is not yet supported."));
					case MONTH:
						throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Month is not yet supported."));
					case DAYOFYEAR:
						throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Dayofyear is not yet supported."));
					case DAY:
						// DiffInterval is called on the end date with the start date as its
						// argument. The selector goes 0, 1, 2, 3, 4 for DAY, HOUR, MINUTE, SECOND
						// and MILLISECOND in that order.
						rv = (end as Asn1Codec.FlexDate).DiffInterval(start as Asn1Codec.FlexDate, 0);
						break;
					case WEEK:
						throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Week is not yet supported."));
					case WEEKDAY:
						throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Weekday is not yet supported."));
					case HOUR:
						rv = (end as Asn1Codec.FlexDate).DiffInterval((Asn1Codec.FlexDate)start,1);
						break;
					case MINUTE:
						rv = (end as Asn1Codec.FlexDate).DiffInterval(start as Asn1Codec.FlexDate, 2);
						break;
					case SECOND:
						rv = (end as Asn1Codec.FlexDate).DiffInterval((Asn1Codec.FlexDate)start,3);
						break;
					case MILLISECOND:
						rv = (end as Asn1Codec.FlexDate).DiffInterval((Asn1Codec.FlexDate)start,4);
						break;
					// Micro- and nanosecond units throw like the other unsupported parts.
					case MICROSECOND:
						throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Microsecond is not yet supported."));
					case NANOSECOND:
						throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Nanosecond is not yet supported."));
					default:
						// An unknown unit is echoed in the message as the text produced by
						// GetPathPart.
						throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Invalid date part string [{0}],", new object[] { s }));
				}
			}

			// rv is null only on the null-date path; every other path either assigned a
			// DiffInterval result or threw.
			return rv;
		}
	}
}
