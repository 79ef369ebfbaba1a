/*
 * Returns the last day of the month of the first argument, with the current date as fallback,
 * after moving it by the second argument in months. So mid-January with a shift of 1 gives the
 * last day of February.
 */
namespace SqlFunctions
{
	internal class LastDayOfMonthFunction : ValidatedFunctionBase
	{
	  public LastDayOfMonthFunction() : base("LDMONTH", 6, 1, 2)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);

		DateValue date = converter.D(parms[0], DateValue.CreateNow());
		if (parms.Length >= 2)
		{
		  int shift = converter.t(parms[1], 0);
		  date.AddMonths(shift);
		}
		return new DateValue(date.Year(), date.Month(), date.DaysInMonth());
	  }
	}

}
