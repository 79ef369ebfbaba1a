namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; ListenerAdapter is the adapter with empty bodies.
	/// </summary>
	internal interface ICast5Events
	{
		void ns(int code, string message);
		void nh(long count, int value);
	}
}
