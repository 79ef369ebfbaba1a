/*
 * Returns the last day of the week holding the first argument, with the current date as fallback,
 * moved by the second argument in weeks; the time of day is dropped.
 */
namespace SqlFunctions
{
	internal class LastDayOfWeekFunction : ValidatedFunctionBase
	{
	  public LastDayOfWeekFunction() : base("LDWEEK", 6, 1, 2)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);

		DateValue date = converter.D(parms[0], DateValue.CreateNow());
		// The date advances by 6 minus DayOfWeekNumber(), so a day numbered 0 moves 6 days and one
		// numbered 6 stays.
		date.AddDays(7 - (date.DayOfWeekNumber() + 1));
		if (parms.Length >= 2)
		{
		  date.AddDays(7 * converter.t(parms[1], 0));
		}
		return new DateValue(date.Year(), date.Month(), date.Day());
	  }
	}

}
