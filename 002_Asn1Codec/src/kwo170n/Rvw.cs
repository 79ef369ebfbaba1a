namespace kwo170n
{
	/// <summary>
	/// Delegates to one byte-order helper pair; reading must use the pair matching the one used for
	/// writing.
	/// </summary>
	internal sealed class Rvw : Rvj
	{
		public override void lt(long value, byte[] buffer, int offset, int length)
		{
			TextByteUtil.J(value, buffer, offset, length);
		}

		public override long ct(byte[] buffer, int offset, int length)
		{
			long result = TextByteUtil.Sv(buffer, offset, length);
			return result;
		}

		internal sealed class d
		{
			internal d()
			{
			}

			internal GrowableByteBuffer o;

			internal int W;

			internal bool r;

			internal bool h;

			internal StreamWrapperBase D;

			internal StreamWrapperBase e;
		}
	}
}
