namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; CryptographyEvents is the adapter with empty bodies.
	/// </summary>
	internal interface ICryptographyEvents
	{
		void oV(int progress, string msg);
		void oz(long progress, int pct);
	}
}
