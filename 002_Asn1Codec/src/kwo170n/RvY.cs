namespace kwo170n
{
	/// <summary>
	/// Uses the other helper pair, so bytes written here must be read with this class.
	/// </summary>
	internal sealed class RvY : Rvj
	{
		public override void lt(long value, byte[] buffer, int offset, int length)
		{
			TextByteUtil.f(value, buffer, offset, length);
		}

		public override long ct(byte[] buffer, int offset, int length)
		{
			long result = TextByteUtil.Sq(buffer, offset, length);
			return result;
		}
	}
}
