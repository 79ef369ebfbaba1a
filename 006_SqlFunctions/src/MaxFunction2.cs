/*
 * Client-side MAX aggregate whose evaluation returns the first argument, or null when there is
 * none.
 */
namespace SqlFunctions
{
	using EvdeFen.Sql;

	internal sealed class MaxFunction2 : AggregateFunction2
	{
		public MaxFunction2() : base("MAX", -99)
		{
		}

		public override object Evaluate(object[] args)
		{
			var retVal = args == null || !(args.Length > 0) ? null : args[0];
			return retVal;
		}

		public override bool IsEvaluatedOnServer()
		{
			var retVal = false;
			return retVal;
		}
	}
}
