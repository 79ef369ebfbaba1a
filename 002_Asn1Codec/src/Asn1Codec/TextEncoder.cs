namespace Asn1Codec
{
	/// <summary>Text to bytes and back in the default encoding, and that encoding's name.</summary>
	internal static class TextEncoder
	{
		internal static byte[] x(string text)
		{
			return PemEncodingHelper.EncodeDefault(text);
		}

		internal static string P(byte[] data)
		{
			return PemEncodingHelper.DecodeDefault(data);
		}

		internal static string h()
		{
			return PemEncodingHelper.GetDefaultEncoding().WebName;
		}
	}
}
