namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; CryptographyServiceEvents is the adapter with empty bodies.
	/// </summary>
	internal interface ICryptographyServiceEvents
	{
		void qA(int progress, string msg);
		void ql(long progress, int pct);
	}
}
