using System;

namespace Asn1Codec
{
	internal sealed class BearerAuthenticator : AuthenticatorBase
	{
		public override string BuildAuthorization(string user, string pass, string token)
		{
			// Adds the "Bearer " prefix only when it is missing, so a token that already has it is
			// not prefixed twice.
			if (!token.StartsWith("Bearer ", StringComparison.Ordinal))
			{
				token = "Bearer " + token;
			}
			string text = string.Concat(new object[] { "user=", user, '\u0001', "auth=", token, '\u0001', '\u0001' });
			if (this.mode != -1)
			{
				text = TextCodec3.DecodeAsciiOrLatin1(TextCodec3.ConvertBytesWithFlag(TextCodec3.EncodeAsciiOrLatin1Bytes(text), false));
			}
			return text;
		}
	}
}
