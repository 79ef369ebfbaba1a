namespace Asn1Codec
{
	/// <summary>The streams a compressed data packet reads and writes its body through.</summary>
	internal sealed partial class CompressedDataPacket
	{
		internal StreamAdapter Decompressor;

		internal StreamAdapter Compressor;
	}
}
