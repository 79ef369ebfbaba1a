namespace kwo170n
{
	/// <summary>
	/// Converts a number to and from a fixed number of bytes; subclasses fix the byte order.
	/// </summary>
	internal abstract class Rvj
	{
		protected Rvj()
		{
		}

		/// <summary>
		/// Writes the value into length bytes starting at offset.
		/// </summary>
		public abstract void lt(long value, byte[] buffer, int offset, int length);

		public abstract long ct(byte[] buffer, int offset, int length);

		internal sealed class R
		{
			internal R()
			{
			}

			internal IConnectionInfo w;

			internal bool F;
		}
	}
}
