namespace Asn1Codec
{
	internal static class le
	{
		/// <summary>RawPcapSniffer's parse state: K the packet bytes, g the packet handler, W the parse step, m the record-header reader in the capture's byte order.</summary>
		internal sealed class CaptureState
		{
			internal byte[] K;
			internal IPacketHandler g;
			internal int W;
			internal ByteBuffer m;
		}
	}
}
