namespace Asn1Codec
{
	internal partial class AsnIntegerEncoder
	{
		internal sealed class ClientState
		{
			internal ClientState()
			{
			}

			internal MailboxSession Session;

			internal IEventSink Handler;
		}
	}
}
