namespace Asn1Codec
{
	/// <summary>
	/// The SSH session's text forms of bytes (SshSession's DecodeBytesToString/EncodeStringToBytes pair, which
	/// the custom logon uses to hand each packet to its prompt as hex text and read the answer back; and the
	/// encodings named by the codec's encoding names, UUENCODE ... SHA256HASH, the keyed one (HMAC) taking the
	/// password as its key): all on 002's text codec TextCodec2, as 003 TextCodec3's BytesToText/TextToBytes.
	/// </summary>
	internal static class SshTextEncodings
	{
		private static readonly string[] FormatNames = { "UUENCODE", "BASE_64", "QP", "URL", "JIS", "YENCODE", "MD5HASH", "SHA1HASH", "HEX", "HTML", "HMAC", "UTF8", "UTF7", "BASE_32", "BASE_64URL", "SHA256HASH" };

		/// <summary>The data encoded in the named format.</summary>
		internal static byte[] m(byte[] data, string format)
		{
			return P(data, format, null);
		}

		/// <summary>The data encoded in the named format, as text.</summary>
		internal static string X(byte[] data, string format)
		{
			return PemEncodingHelper.DecodeAsciiText(m(data, format));
		}

		/// <summary>The data encoded in the named format with the password as the codec's key (the HMAC key).</summary>
		internal static byte[] P(byte[] data, string format, string password)
		{
			int mode = System.Array.IndexOf(FormatNames, format == null ? "" : format.ToUpperInvariant());
			if (mode < 0)
			{
				throw new OpmlException(SessionBase.ConfigErrorCode, "Unknown encoding format: " + format);
			}
			TextCodec2 codec = new TextCodec2(null, new object());
			codec.SetHandleProgress(false);
			codec.SetInputTextBytes(password);
			codec.SetInputBytes(data);
			codec.SetProgressState(mode);
			// The codec's Decode runs the encoding (input to output), as in PemEncodingHelper.RunTransformFull.
			codec.Decode();
			return codec.GetOutputBytes();
		}

		/// <summary>The bytes as hex text.</summary>
		internal static string O(byte[] data)
		{
			return PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.RunTransformAll(8, data));
		}

		/// <summary>The bytes of hex text.</summary>
		internal static byte[] j(string text)
		{
			return PemEncodingHelper.RunTransform(8, PemEncodingHelper.EncodeAsciiOrLatin(text));
		}
	}
}
