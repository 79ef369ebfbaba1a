using System;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// The <see cref="!:http://msdn.microsoft.com/en-us/library/ms174420.aspx">DAY</see> function returns an integer that represents the day (day of the month) of the specified date.
	/// <para>Usage</para>
	/// <code>
	/// » DAY ( date )
	/// </code>
	/// </summary>
	public class DAY: DbFunction
	{
		/// <summary>
		/// Takes exactly one argument, the date.
		/// </summary>
		public DAY() : 
				base(@"DAY", 12, 1, 1)
		{
		}
		
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			// A value that cannot be read as a date falls back to a default FlexDate, not null.
			object date = Converter.GetValueAsMIRORELDateTime(parameters[0], new Asn1Codec.FlexDate());

			// The value returned is whatever GetMinuteValue yields for the parsed date.
			object result = ((Asn1Codec.FlexDate)date).GetMinuteValue();

			return result;
		}
	}
}
