namespace kwo170n
{
	/// <summary>
	/// A byte buffer (its callers hand it on where an Fpd is taken).
	/// </summary>
	internal class FpS : Fpd
	{
		/// <summary>
		/// The native handle EMT keeps.
		/// </summary>
		internal sealed class W
		{
			internal System.IntPtr t;
		}
	}
}
