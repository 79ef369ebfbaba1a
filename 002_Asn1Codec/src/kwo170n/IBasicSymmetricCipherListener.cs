namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; BasicSymmetricCipherListener is the adapter with empty bodies.
	/// </summary>
	internal interface IBasicSymmetricCipherListener
	{
		void nj(int code, string description);
		void nb(long bytesProcessed, int percentDone);
	}
}
