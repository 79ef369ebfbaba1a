namespace Asn1Codec
{
	internal partial class TraceParser
	{
		#region Nested types
		internal sealed class ChunkBuffer
		{
			// Buffer
			internal byte[] data = null;
			// Length of the data
			internal int length = 0;

			internal ChunkBuffer()
			{
			}
		}
		#endregion
	}
}
