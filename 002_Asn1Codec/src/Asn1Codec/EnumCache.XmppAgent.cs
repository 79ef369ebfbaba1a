using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The certificate store type names XmppAgent.SetBufferFormatByName takes.</summary>
		internal static Dictionary<string, int> Ti;

		/// <summary>The certificate store type names XmppAgent.SetServerBufferFormatByName takes.</summary>
		internal static Dictionary<string, int> TY;

		/// <summary>The certificate store type names XmppAgent.SetLocalBufferFormatByName takes.</summary>
		internal static Dictionary<string, int> TX;
	}
}
