/*
 * Runs a two-step challenge/response exchange. The first non-empty ProcessChallenge reads charset,
 * qop, algorithm, realm, nonce and opaque from a comma-separated challenge and may create a
 * cnonce. The second call stores rspauth, and each call advances stage. BuildAuthorization then
 * hashes user, realm, password, method and URI with those values into a response field and returns
 * the full field list. All coding goes through one static StreamCodec shared under a lock, and a
 * mode other than -1 re-codes the incoming challenge and the outgoing result.
 */
using System;

namespace Asn1Codec
{
	internal sealed class DigestAuthenticator2 : AuthenticatorBase
	{
		private const string Wildcard = "*";

		public const int InitialChallengeStage = 1;

		public const int ResponseAuthStage = 2;

		private static byte[] Separator = new byte[]
		{
			58
		};

		private static StreamCodec codec = new StreamCodec(null, new object());

		private int stage;

		private string digestUri;

		private string nonce;

		private string charset;

		private MemoryBufferStream.TextFields fields;

		static DigestAuthenticator2()
		{
			codec.SetEncodeHash(false);
		}

		public DigestAuthenticator2()
		{
			this.fields = new MemoryBufferStream.TextFields();
			this.stage = 1;
			this.Method = "AUTHENTICATE";
			this.digestUri = "";
			this.Realm = "";
			this.nonce = "";
			this.Opaque = "";
			this.fields.FirstText = "MD5";
			this.Qop = "";
			this.fields.SecondText = "";
			this.charset = "utf-8";
			this.NonceCount = 1;
			// ThirdText is the entity digest, which enters a2 only when Qop is auth-int or
			// auth-conf.
			this.fields.ThirdText = "00000000000000000000000000000000";
			this.fields.FourthText = "";
		}

		private static string DecodeString(int alg, string password, string nonce)
		{
			byte[] src = TextCodec3.EncodeWithCharset(password, nonce);
			return DigestAuthenticator2.DecodeToString(alg, src, nonce);
		}

		private static string DecodeToString(int alg, byte[] password, string nonce)
		{
			password = DigestAuthenticator2.DecodeBytes(alg, password);
			return TextCodec3.fh(password, nonce);
		}

		private static byte[] DecodeBytes(int alg, byte[] message)
		{
			byte[] result;
			// The lock keeps the configure, feed and read sequence on the shared codec from
			// interleaving with another thread's calls, which would mix their inputs.
			lock (DigestAuthenticator2.codec)
			{
				DigestAuthenticator2.codec.SetOperation(alg);
				DigestAuthenticator2.codec.SetResultBytes(message);
				DigestAuthenticator2.codec.IsFlagSet();
				result = DigestAuthenticator2.codec.GetLevel();
			}
			return result;
		}

		private static string EncodeString(int alg, string password, string nonce)
		{
			byte[] src = TextCodec3.EncodeWithCharset(password, nonce);
			return DigestAuthenticator2.EncodeToString(alg, src, nonce);
		}

		private static string EncodeToString(int alg, byte[] password, string nonce)
		{
			password = DigestAuthenticator2.EncodeBytes(alg, password);
			return TextCodec3.fh(password, nonce);
		}

		private static byte[] EncodeBytes(int alg, byte[] message)
		{
			byte[] result;
			// Takes the same lock as DecodeBytes, since both reconfigure the one shared codec.
			lock (DigestAuthenticator2.codec)
			{
				DigestAuthenticator2.codec.SetOperation(alg);
				DigestAuthenticator2.codec.SetInputBytes(message);
				DigestAuthenticator2.codec.Decode();
				result = (byte[])DigestAuthenticator2.codec.GetBuffer();
			}
			return result;
		}

		private static byte[] HexEncode(byte[] data)
		{
			return DigestAuthenticator2.EncodeBytes(8, data);
		}

		private static byte[] Encode(int alg, byte[] ha1)
		{
			return DigestAuthenticator2.EncodeBytes(alg, ha1);
		}

		private static byte[] EncodeJoined(int alg, byte[] password, byte[] nonce)
		{
			ByteBuffer3 joined = new ByteBuffer3(password);
			joined.K(DigestAuthenticator2.Separator);
			joined.K(nonce);
			return DigestAuthenticator2.Encode(alg, joined.r());
		}

		public string GetAlgorithm()
		{
			return this.fields.FirstText;
		}

		public string GetEntityDigest()
		{
			return this.fields.ThirdText;
		}

		public string GetCnonce()
		{
			return this.fields.SecondText;
		}

		public string GetDigestUri()
		{
			return this.digestUri;
		}

		public string GetMethod()
		{
			return this.Method;
		}

		public string GetResponseAuth()
		{
			return this.fields.FourthText;
		}

		public void SetAlgorithm(string value)
		{
			this.fields.FirstText = value;
		}

		public void SetEntityDigest(string value)
		{
			this.fields.ThirdText = value;
		}

		public void SetCnonce(string value)
		{
			this.fields.SecondText = value;
			// A new cnonce restarts the count, so the next BuildAuthorization sends nc for 1.
			this.NonceCount = 1;
		}

		public void SetDigestUri(string value)
		{
			this.digestUri = value;
		}

		public void SetMethod(string value)
		{
			this.Method = value;
		}

		public void SetResponseAuth(string value)
		{
			this.fields.FourthText = value;
		}

		public void ProcessChallenge(string challenge)
		{
			if (string.IsNullOrEmpty(challenge))
			{
				return;
			}
			if (this.mode != -1)
			{
				// With mode set, the raw challenge first passes through DecodeString using the
				// current charset.
				challenge = DigestAuthenticator2.DecodeString(this.mode, challenge, this.charset);
			}
			NamespaceList parts = Cookie2.ParseCookies(challenge, ',') as NamespaceList;
			// Stage 1 reads the challenge fields and stage 2 only looks for rspauth. Stage 3 and
			// later parse the challenge but store nothing.
			if (this.stage == InitialChallengeStage)
			{
				this.charset = Cookie2.FindValue(parts, "charset");
				if (string.IsNullOrEmpty(this.charset))
				{
					this.charset = "utf-8";
				}
				this.Qop = Cookie2.FindValue(parts, "qop");
				this.fields.FirstText = Cookie2.FindValue(parts, "algorithm");
				if (string.IsNullOrEmpty(this.fields.FirstText))
				{
					this.fields.FirstText = "MD5";
				}
				this.Realm = Cookie2.FindValue(parts, "realm");
				this.nonce = Cookie2.FindValue(parts, "nonce");
				this.Opaque = Cookie2.FindValue(parts, "opaque");
				if (!string.IsNullOrEmpty(this.Qop))
				{
					// Qop becomes the first element of qops that equals "auth" or "auth-int"
					// (case-sensitive), so ["auth-conf","auth"] gives auth. If none match, Qop
					// stays empty.
					string[] qops = TextCodec3.V(this.Qop, ",", true);
					this.Qop = "";
					for (int i = 0; i < qops.Length; i++)
					{
						if (string.Equals(qops[i], "auth") || string.Equals(qops[i], "auth-int"))
						{
							this.Qop = qops[i];
							break;
						}
					}
				}
				// A cnonce is generated only when a qop was chosen and the current cnonce lacks
				// the "*" prefix, so a cnonce set with that prefix is kept.
				if (!string.IsNullOrEmpty(this.Qop) && !this.fields.SecondText.StartsWith(Wildcard, StringComparison.Ordinal))
				{
					ByteBuffer3 seed = new ByteBuffer3();
					seed.f(this.charset);
					seed.O(this.Qop);
					seed.O(this.fields.FirstText);
					seed.O(this.Realm);
					seed.O(this.nonce);
					seed.O(this.Opaque);
					// The seed mixes the challenge values with ArrayCopier.P(), then passes
					// through Encode(6) and EncodeToString(1) before SetCnonce.
					seed.P(ArrayCopier.P());
					this.SetCnonce(DigestAuthenticator2.EncodeToString(1, DigestAuthenticator2.Encode(6, seed.r()), this.charset));
				}
			}
			else if (this.stage == ResponseAuthStage)
			{
				this.fields.FourthText = Cookie2.FindValue(parts, "rspauth");
			}
			this.stage++;
		}

		public override string BuildAuthorization(string user, string password, string authzid)
		{
			string cnonce = this.fields.SecondText;
			if (cnonce.StartsWith(Wildcard, StringComparison.Ordinal))
			{
				// The "*" marker is stripped via SubstringFrom before the cnonce is hashed or
				// sent.
				cnonce = TextCodec3.SubstringFrom(cnonce, 1);
			}
			// NonceCount is post-incremented, so successive calls send 1, 2, 3 until SetCnonce
			// resets it.
			byte[] nc = DigestAuthenticator2.EncodeBytes(8, TextCodec3.LongToBytesSized(this.NonceCount++, 4));
			int hashAlg = -1;
			// Case-insensitive prefix test: "md5-sess" becomes "MD5-SESS" and picks 6, while any
			// other algorithm leaves hashAlg at -1.
			if (this.fields.FirstText.ToUpperInvariant().StartsWith("MD5", StringComparison.Ordinal))
			{
				hashAlg = 6;
			}
			ByteBuffer3 buf = new ByteBuffer3();
			buf.f(this.charset);
			buf.O(user);
			buf.K(DigestAuthenticator2.Separator);
			buf.O(this.Realm);
			buf.K(DigestAuthenticator2.Separator);
			buf.O(password);
			// For md5-sess, a1 becomes the Encode result of user, Realm and password, followed by
			// nonce, cnonce and, if given, authzid. This ties a1 to this exchange.
			if (TextCodec3.EqualsIgnoreCase(this.fields.FirstText, "md5-sess"))
			{
				buf.Y(DigestAuthenticator2.Encode(hashAlg, buf.r()));
				buf.K(DigestAuthenticator2.Separator);
				buf.O(this.nonce);
				buf.K(DigestAuthenticator2.Separator);
				buf.O(cnonce);
				if (!string.IsNullOrEmpty(authzid))
				{
					buf.K(DigestAuthenticator2.Separator);
					buf.O(authzid);
				}
			}
			byte[] a1 = buf.r();
			buf.G(this.Method);
			buf.K(DigestAuthenticator2.Separator);
			buf.O(this.digestUri);
			if (TextCodec3.EqualsIgnoreCase(this.Qop, "auth-int") || TextCodec3.EqualsIgnoreCase(this.Qop, "auth-conf"))
			{
				buf.K(DigestAuthenticator2.Separator);
				buf.O(this.fields.ThirdText);
			}
			byte[] a2 = buf.r();
			// The response input is HexEncode(Encode(a1)), nonce, nc, cnonce, Qop and
			// HexEncode(Encode(a2)) with Separator between each. The response is the HexEncode of
			// its Encode.
			buf.Y(DigestAuthenticator2.HexEncode(DigestAuthenticator2.Encode(hashAlg, a1)));
			buf.K(DigestAuthenticator2.Separator);
			buf.O(this.nonce);
			buf.K(DigestAuthenticator2.Separator);
			buf.K(nc);
			buf.K(DigestAuthenticator2.Separator);
			buf.O(cnonce);
			buf.K(DigestAuthenticator2.Separator);
			buf.O(this.Qop);
			buf.K(DigestAuthenticator2.Separator);
			buf.K(DigestAuthenticator2.HexEncode(DigestAuthenticator2.Encode(hashAlg, a2)));
			byte[] response = DigestAuthenticator2.HexEncode(DigestAuthenticator2.Encode(hashAlg, buf.r()));
			// The result always lists username, realm, nonce, cnonce, nc and response. It adds qop
			// and digest-uri only when they are non-empty, and puts charset last.
			buf.G("username=\"" + user + "\"");
			buf.O(",realm=\"" + this.Realm + "\"");
			buf.O(",nonce=\"" + this.nonce + "\"");
			buf.O(",cnonce=\"" + cnonce + "\"");
			buf.O(",nc=").K(nc);
			if (!string.IsNullOrEmpty(this.Qop))
			{
				buf.O(",qop=" + this.Qop);
			}
			if (!string.IsNullOrEmpty(this.digestUri))
			{
				buf.O(",digest-uri=\"" + this.digestUri + "\"");
			}
			buf.O(",response=").K(response);
			buf.O(",charset=" + this.charset);
			// With mode set, the whole field list passes through EncodeBytes once more before u()
			// produces the return value.
			if (this.mode != -1)
			{
				buf.Y(DigestAuthenticator2.EncodeBytes(this.mode, buf.r()));
			}
			return buf.u();
		}
	}
}
