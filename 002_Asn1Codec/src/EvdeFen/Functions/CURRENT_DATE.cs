namespace EvdeFen.Functions
{
	/// <summary>
	/// This function returns the system date in yyyy-MM-dd
	/// </summary>
	public class CURRENT_DATE : DbFunction
	{
		/// <summary>
		/// This function returns the system date in yyyy-MM-dd
		/// </summary>
		public CURRENT_DATE() : base("CURRENT_DATE", 5, 0, 0)
		{
		}

		/// <summary>
		/// Evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters); 
			object t = Asn1Codec.FlexDate.Empty();
			return new Asn1Codec.FlexDate((t as Asn1Codec.FlexDate).GetDayOfYearValue(),
				((Asn1Codec.FlexDate)t).GetHourValue(), (t as Asn1Codec.FlexDate).GetMinuteValue());
		}
	}
}
