namespace Asn1Codec
{
	/// <summary>
	/// Same contract as BufferedCodec, but little-endian, through BufferHelper's d and GB, so the
	/// two codecs do not read each other's output.
	/// </summary>
	internal sealed class StreamingCodec : StreamCodec
	{
		public override void WriteBlock(long value, byte[] buffer, int offset, int count)
		{
			BufferHelper.d(value, buffer, offset, count);
		}

		public override long ReadValue(byte[] buffer, int offset, int count)
		{
			return BufferHelper.GB(buffer, offset, count);
		}
	}
}
