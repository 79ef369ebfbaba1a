namespace Asn1Codec
{
	/// <summary>
	/// One block of recorded bytes and whether it was received or sent.
	/// </summary>
	internal sealed class TraceChunk
	{
		internal const int Receive = 1;
		internal const int Send = 2;
		internal int chunkKind;
		internal byte[] payload;
		internal TraceChunk(int kind, byte[] data)
		{
			this.chunkKind = kind;
			this.payload = data;
		}
	}
}
