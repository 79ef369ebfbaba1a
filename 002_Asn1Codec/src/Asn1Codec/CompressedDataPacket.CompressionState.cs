namespace Asn1Codec
{
	internal sealed partial class CompressedDataPacket
	{
		/// <summary>
		/// The code lengths a dynamic deflate block's header is read into: Level the distance code
		/// count, Input the literal/length and distance lengths in one array, Output the 19
		/// code-length code lengths.
		/// </summary>
		internal sealed class CompressionState
		{
			internal int Level;
			internal byte[] Input;
			internal byte[] Output;
		}
	}
}
