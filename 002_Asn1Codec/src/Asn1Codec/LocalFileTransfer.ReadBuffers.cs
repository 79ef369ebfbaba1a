namespace Asn1Codec
{
	internal sealed partial class LocalFileTransfer
	{
		internal sealed class ReadBuffers
		{
			internal byte[] buffer;
			internal ICodecOutputListener source;
			internal ContextState logger;
			internal OutputStream connection;
			internal InflaterStream session;
			internal ByteBuffer6 parameters;

			internal ReadBuffers()
			{
			}
		}
	}
}
