using System;

namespace kwo170n
{
	internal sealed class SaslXOAuth2Mechanism : SaslMechanism
	{
		public override string cj(string user, string password, string token)
		{
			// A "Bearer " prefix is added only when it is missing, so a token passed with the
			// prefix is not doubled.
			if (!token.StartsWith("Bearer "))
			{
				token = "Bearer " + token;
			}
			object message = "user=" + user + '\u0001' + "auth=" + token + '\u0001' + '\u0001';
			if (base.T != -1)
			{
				message = Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.BufferHelper.EncodeBase64(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(message as string), false));
			}
			return message as string;
		}

		internal static int x<T0, T1>(T1 first, T0 second, int selector, char seed) where T0 : class where T1 : class
		{
			return string.CompareOrdinal((string)(object)first, (string)(object)second);
		}
	}
}
