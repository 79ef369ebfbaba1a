namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; RsaEvents is the adapter with empty bodies.
	/// </summary>
	internal interface IRsaEvents
	{
		void qx(int code, string text);
		void qe(long amount, int value);
	}
}
