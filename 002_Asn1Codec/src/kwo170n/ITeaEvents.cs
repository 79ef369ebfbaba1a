namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; TeaEvents is the adapter with empty bodies.
	/// </summary>
	internal interface ITeaEvents
	{
		void qR(int status, string e);
		void qY(long position, int totalbyteToSend);
	}
}
