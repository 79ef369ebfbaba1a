using System;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// The <see cref="!:http://msdn.microsoft.com/en-us/library/ms189512.aspx">DAYOFYEAR</see> function returns an integer that represents the day of the year of the specified date.
	/// <para>Usage</para>
	/// <code>
	/// » DAYOFYEAR ( date )
	/// </code>
	/// </summary>
	public partial class DAYOFYEAR: DbFunction
	{
		/// <summary>
		/// Takes exactly one date argument.
		/// </summary>
		public DAYOFYEAR() : 
				base(@"DAYOFYEAR", 12, 1, 1)
		{
		}
		
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);
            
			// An unparsable argument falls back to a default FlexDate rather than failing.
			object date = Converter.GetValueAsMIRORELDateTime(parameters[0], new Asn1Codec.FlexDate());

			// The value returned is GetYearValue of the parsed date.
			object result = ((Asn1Codec.FlexDate)date).GetYearValue();

			return result;
		}
	}
}
