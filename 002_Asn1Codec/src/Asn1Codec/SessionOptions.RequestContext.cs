namespace Asn1Codec
{
	internal sealed partial class SessionOptions
	{
		/// <summary>The state of KeyringManager: its keys, the key-ring text and the listener it reports to.</summary>
		internal sealed class RequestContext
		{
			internal EntryList Encoder;
			internal ByteBuffer3 Cookies;
			internal SenderBase Handler;
		}
	}
}
