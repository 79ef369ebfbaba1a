namespace Asn1Codec
{
	internal partial class ConnectionScope
	{
		/// <summary>The key manager MessageChannel hands its keyring calls to.</summary>
		internal sealed class ConnectionSlot
		{
			internal KeyringCommandHandler R;
		}
	}
}
