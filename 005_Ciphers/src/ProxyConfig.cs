using FormatTemplate = Asn1Codec.FormatParser;
namespace Ciphers
{
	/// <summary>
	/// Holder of the attribute template pairs mirorel:import (lib, prefix) and mirorel:unset
	/// (item, attribute) keep.
	/// </summary>
	internal static class ProxyConfig
	{
		internal sealed class ProxyPair
		{
			internal FormatTemplate First;
			internal FormatTemplate Second;
		}
	}
}
