namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; TwofishEvents is the adapter with empty bodies.
	/// </summary>
	internal interface ITwofishEvents
	{
		void qU(int status, string e);
		void qW(long position, int totalbyteToSend);
	}
}
