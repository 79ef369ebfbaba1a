namespace kwo170n
{
	/// <summary>
	/// A byte buffer (its callers hand it on where an GrowableByteBuffer is taken).
	/// </summary>
	internal class FpS : GrowableByteBuffer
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
