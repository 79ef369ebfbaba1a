/*
 * Returns the last day of the quarter holding the first argument, with the current date as
 * fallback, after moving it by the second argument in whole quarters.
 */
namespace SqlFunctions
{
	internal class LastDayOfQuarterFunction : ValidatedFunctionBase
	{
	  public LastDayOfQuarterFunction() : base("LDQUARTER", 6, 1, 2)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);

		DateValue date = converter.D(parms[0], DateValue.CreateNow());
		if (parms.Length >= 2)
		{
		  int shift = converter.t(parms[1], 0);
		  date.AddMonths(shift * 3);
		}
		// This moves to the quarter's third month: month 1 adds 2, month 5 adds 2 - (4 % 3) = 1,
		// and month 9 adds 0.
		date.AddMonths(2 - (date.Month() - 1) % 3);
		return new DateValue(date.Year(), date.Month(), date.DaysInMonth());
	  }
	}

}
