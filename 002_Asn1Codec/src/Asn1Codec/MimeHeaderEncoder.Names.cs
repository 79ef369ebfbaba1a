namespace Asn1Codec
{
	/// <summary>The short names the mail classes call the encoder's members by.</summary>
	internal sealed partial class MimeHeaderEncoder
	{
		internal string x(string prefix, string text, int maxBufferSize) { return EncodeWithCharset(prefix, text, maxBufferSize); }

		internal string Y(string text, int maxBufferSize) { return EncodeText(text, maxBufferSize); }

		internal byte[] h(string text) { return TextToBytes(text); }

		internal string S() { return GetCharset(); }

		internal string Y() { return GetCharset(); }

		internal void T() { Reset(); }

		internal string P() { return GetValue(); }

		internal void P(string value) { SetValue(value); }

		internal string Q(string value) { return DecodeHeader(value); }

		internal void d(string contentType) { ParseCharsetHeader(contentType); }

		internal string x(byte[] data) { return BytesToText(data); }

		internal void c(string charset) { SetValue(charset); }

		internal void w(string charset) { SetCharset(charset); }
	}
}
