using System;

namespace Asn1Codec
{
	internal sealed partial class DsaKeyPacket
	{
		internal sealed class ReceiveState
		{
			internal Uri address;

			internal ReceiveState()
			{
			}
		}
	}
}
