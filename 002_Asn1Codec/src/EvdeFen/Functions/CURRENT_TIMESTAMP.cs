namespace EvdeFen.Functions
{
	/// <summary>
	/// This function returns the system date and time
	/// </summary>
	public class CURRENT_TIMESTAMP : DbFunction
	{
		/// <summary>
		/// This function returns the system date and time
		/// </summary>
		public CURRENT_TIMESTAMP() : base("CURRENT_TIMESTAMP", 6, 0, 0)
		{
		}

		/// <summary>
		/// Evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			object result = Asn1Codec.FlexDate.Empty();

			return result;
		}
	}
}
