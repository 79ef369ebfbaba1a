using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// The <see cref="!:http://msdn.microsoft.com/en-us/library/ms174420.aspx">DAY</see> function returns an integer that represents the day (day of the month) of the specified date.
	/// <para>Usage</para>
	/// <code>
	/// » DAYOFMONTH ( date )
	/// </code>
	/// </summary>
	public class DAYOFMONTH: DbFunction
	{
		/// <summary>
		/// An alias with the same name rules as DAY, taking one argument.
		/// </summary>
		public DAYOFMONTH() : 
				base(@"DAYOFMONTH", 12, 1, 1)
		{
			// All evaluation is delegated to a DAY instance, so changes to DAY also change
			// DAYOFMONTH.
			Owner = new DAY();
		}
		
		public override object Evaluate(object[] parameters)
		{
			// Argument checking happens inside DAY.Evaluate, not here.
			object result = Owner.Evaluate(parameters);

			return result;
		}
	}
}
