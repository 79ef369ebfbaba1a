namespace Asn1Codec
{
	/// <summary>
	/// Reads the decompressed data of a gzip stream from a StreamAdapter through the gzip reader
	/// GzipReader (the caller reads the header with Reader.ReadHeader first); closing it leaves the
	/// source open unless the reader is set to close it.
	/// </summary>
	internal sealed class GZipInputStream : StreamAdapter
	{
		internal readonly GzipReader Reader;

		internal GZipInputStream(StreamAdapter input)
		{
			Reader = new GzipReader(input);
		}

		public override int ReadByte()
		{
			return Reader.ReadByte();
		}

		public override int ReadBlock(byte[] n, int o, int v)
		{
			return Reader.Read(n, o, v);
		}

		public override void Close()
		{
			Reader.Close();
		}
	}
}
