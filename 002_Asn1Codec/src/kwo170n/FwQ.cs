namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; FwB is the adapter with empty bodies.
	/// </summary>
	internal interface FwQ
	{
		void qU(int status, string e);
		void qW(long position, int totalbyteToSend);
	}
}
