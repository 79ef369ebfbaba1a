using System.IO.Compression;

namespace Asn1Codec
{
	/// <summary>
	/// Reads the decompressed data of a gzip stream from a StreamAdapter, on the framework's
	/// GZipStream; closing it leaves the source open for its owner.
	/// </summary>
	internal sealed class GZipInputStream : StreamAdapter
	{
		internal GZipInputStream(StreamAdapter input)
		{
			this.BaseStream = new GZipStream(new ForwardingReadStream(input), CompressionMode.Decompress, true);
		}
	}
}
