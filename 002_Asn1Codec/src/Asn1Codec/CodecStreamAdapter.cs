namespace Asn1Codec
{
	/// <summary>
	/// A codec stream (OutputStream) read as a StreamAdapter: the reverse of AdapterOutputStream. The zip file engine hands
	/// its inflating entry streams (InflaterStream) to the archive component, which reads StreamAdapters.
	/// </summary>
	internal sealed class CodecStreamAdapter : StreamAdapter
	{
		private readonly OutputStream codec;

		internal CodecStreamAdapter(OutputStream codec) : base((System.IO.Stream)null)
		{
			this.codec = codec;
		}

		public override int ReadByte()
		{
			return codec.ReadByte();
		}

		public override int Read(byte[] n)
		{
			return codec.Read(n, 0, n.Length);
		}

		public override int ReadBlock(byte[] n, int o, int v)
		{
			return codec.Read(n, o, v);
		}

		public override int ReadLength()
		{
			return codec.Available();
		}

		public override void Close()
		{
			codec.Close();
		}

		public override void WriteRange(byte[] n, int o, int v) { codec.Write(n, o, v); }
	}
}
