namespace Asn1Codec
{
	/// <summary>
	/// Same contract as BufferedCodec, but it goes through BufferHelper's d and GB instead, so the
	/// two codecs may not read each other's output.
	/// </summary>
	internal sealed class StreamingCodec : StreamCodec
	{
		public override void WriteBlock(long value, byte[] buffer, int offset, int count)
		{
			BufferHelper.d(value, buffer, offset, count);
		}

		public override long ReadValue(byte[] buffer, int offset, int count)
		{
			long result = BufferHelper.GB(buffer, offset, count);
			return result;
		}
	}
}
