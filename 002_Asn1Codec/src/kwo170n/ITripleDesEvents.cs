namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; TripleDesEvents is the adapter with empty bodies.
	/// </summary>
	internal interface ITripleDesEvents
	{
		void qk(int status, string e);
		void qt(long position, int totalbyteToSend);
	}
}
