/*
 * Runs a two-step digest challenge-response exchange. Each server challenge is passed to a(): the
 * first sets charset, qop, algorithm, realm, nonce and opaque and may derive a cnonce, and the
 * second stores rspauth. state.f counts the steps. cj hashes the gathered fields with the user's
 * credentials into the response text. All encoding and hashing goes through one shared static
 * codec that is set to a new mode for each call.
 */
using System;

namespace kwo170n
{
	internal sealed class Rwv : SaslMechanism
	{
		private EgM.k state;

		private string qop;

		private string cnonce;

		private string charset;

		private int nonceCount;

		private string entityHash;

		private string responseAuth;

		private const string Wildcard = "*";

		public const int h = 1;

		public const int O = 2;

		private static byte[] Separator;

		private static Rpi codec;

		static Rwv()
		{
			Rwv.Separator = new byte[] { 58 };
			Rwv.codec = null;
			Rwv.codec = new Rpi(null, new object());
			Rwv.codec.vc(false);
		}

		public Rwv()
		{
			state = new EgM.k();
			state.f = 1;
			state.l = "AUTHENTICATE";
			s = "";
			base.U = "";
			state.K = "";
			n = "";
			state.E = "MD5";
			qop = "";
			cnonce = "";
			charset = "utf-8";
			nonceCount = 1;
			entityHash = "00000000000000000000000000000000";
			responseAuth = "";
		}

		private static string DecodeText(int mode, string text, string encoding)
		{
			object bytes = TextByteUtil.BK(text, encoding);
			object result = Rwv.DecodeToText(mode, (byte[])bytes, encoding);
			return result as string;
		}

		private static string DecodeToText(int mode, byte[] data, string encoding)
		{
			data = Rwv.Decode(mode, data);
			return TextByteUtil.BO(data, encoding) as string;
		}

		private static byte[] Decode(int mode, byte[] data)
		{
			object sync = Rwv.codec;
			byte[] result;
			// Each Encode and Decode sets the shared codec's mode with vp before use, so the lock
			// keeps one caller's mode from being applied to another caller's data.
			lock (sync)
			{
				Rwv.codec.vp(mode);
				Rwv.codec.X(data);
				Rwv.codec.g();
				result = (Rwv.codec.u() as byte[]);
			}
			return result;
		}

		private static string EncodeText(int mode, string text, string encoding)
		{
			object bytes = TextByteUtil.BK(text, encoding);
			object result = Rwv.EncodeToText(mode, (byte[])bytes, encoding);
			return result as string;
		}

		private static string EncodeToText(int mode, byte[] data, string encoding)
		{
			data = Rwv.Encode(mode, data);
			return TextByteUtil.BO(data, encoding) as string;
		}

		private static byte[] Encode(int mode, byte[] data)
		{
			object sync = Rwv.codec;
			byte[] result;
			lock (sync)
			{
				Rwv.codec.vp(mode);
				Rwv.codec.u(data);
				Rwv.codec.J();
				result = (Rwv.codec.P() as byte[]);
			}
			return result;
		}

		private static byte[] ToHex(byte[] data)
		{
			object obj = Rwv.Encode(8, data);
			return (byte[])obj;
		}

		private static byte[] Apply(int mode, byte[] data)
		{
			object obj = Rwv.Encode(mode, data);
			return (byte[])obj;
		}

		private static byte[] ApplyJoined(int mode, byte[] prefix, byte[] data)
		{
			ByteArrayBuilder builder = new ByteArrayBuilder(prefix);
			builder.m(Rwv.Separator);
			builder.m(data);
			object result = Rwv.Apply(mode, builder.D());
			return result as byte[];
		}

		public string f()
		{
			return this.state.E;
		}

		public string Q()
		{
			return this.entityHash;
		}

		public string v()
		{
			return this.cnonce;
		}

		public string N()
		{
			return this.s;
		}

		public string m()
		{
			return this.state.l;
		}

		public string r()
		{
			return this.responseAuth;
		}

		public void X(string b)
		{
			Rwv rwv = this;
			rwv.state.E = b;
		}

		public void T(string b)
		{
			this.entityHash = b;
		}

		public void L(string b)
		{
			this.cnonce = b;
			this.nonceCount = 1;
		}

		public void P(string b)
		{
			this.s = b;
		}

		public void D(string b)
		{
			Rwv rwv = this;
			rwv.state.l = b;
		}

		public void f(string b)
		{
			this.responseAuth = b;
		}

		public void a(string challenge)
		{
			string text = challenge;
			// Empty or null challenges are ignored and do not advance state.f.
			if (!(text == "") && text != null)
			{
				if (base.T != -1)
				{
					challenge = Rwv.DecodeText(base.T, challenge, this.charset);
				}
				ObjectVector parts = (ObjectVector)(object)RLw.f(challenge, ',');
				if (this.state.f == 1)
				{
					string serverCharset = RLw.C(parts, "charset");
					if (!string.IsNullOrEmpty(serverCharset))
					{
						this.charset = serverCharset;
					}
					this.qop = RLw.C(parts, "qop");
					this.state.E = RLw.C(parts, "algorithm");
					// An empty algorithm value becomes MD5.
					if (this.state.E == "")
					{
						this.state.E = "MD5";
					}
					base.U = RLw.C(parts, "realm");
					this.state.K = RLw.C(parts, "nonce");
					this.n = RLw.C(parts, "opaque");
					// Of the offered qop values, only the first that StringEqualsProxy.Q matches
					// with "auth" or "auth-int" is kept; if none matches, qop ends empty and no
					// cnonce is made here.
					if (this.qop.Length > 0)
					{
						string[] array = TextByteUtil.SR(this.qop, ",", true) as string[];
						this.qop = "";
						for (int i = 0; i < array.Length; i++)
						{
							if (StringEqualsProxy.Q<string, string>(array[i], "auth", 375, 333) || StringEqualsProxy.Q<string, string>(array[i], "auth-int", 56, 2))
							{
								this.qop = array[i];
								break;
							}
						}
					}
					// A cnonce set with a leading "*" is kept as given. Otherwise one is derived
					// from the challenge fields plus RMO.v(), hashed with mode 6 and turned into
					// text with mode 1, and L resets the nonce count.
					if (this.qop.Length > 0 && !this.cnonce.StartsWith(Wildcard))
					{
						ByteArrayBuilder builder = new ByteArrayBuilder();
						builder.T(this.charset);
						builder.g(this.qop);
						builder.g(this.state.E);
						builder.g(base.U);
						builder.g(this.state.K);
						builder.g(this.n);
						builder.X(RMO.v());
						this.L(Rwv.EncodeToText(1, Rwv.Apply(6, builder.D()), this.charset));
					}
				}
				else if (this.state.f == 2)
				{
					this.responseAuth = RLw.C(parts, "rspauth");
				}
				this.state.f = this.state.f + 1;
			}
		}

		public override string cj(string user, string password, string authorizationId)
		{
			// A "*"-prefixed cnonce is passed through TextByteUtil.BI before it is used in the
			// hash and the response text.
			string clientNonce = this.cnonce;
			if (clientNonce.StartsWith(Wildcard))
			{
				clientNonce = TextByteUtil.BI(clientNonce, 1);
			}
			// nc takes the count before the increment, so the first response after L carries count
			// 1 and each later cj carries the next count.
			object nc = Rwv.Encode(8, TextByteUtil.BF(this.nonceCount++, 4));
			int hashMode = -1;
			// Mode 6 is used for hashing only when the algorithm text from ResultColumn.F starts
			// with MD5; otherwise -1 is passed to Apply unchanged.
			string algorithm = ResultColumn.F<string>(this.state.E, 518, '\u023B') as string;
			if (algorithm.StartsWith("MD5"))
			{
				hashMode = 6;
			}
			ByteArrayBuilder builder = new ByteArrayBuilder();
			builder.T(this.charset);
			builder.g(user);
			builder.m(Rwv.Separator);
			builder.g(base.U);
			builder.m(Rwv.Separator);
			builder.g(password);
			// For md5-sess, the user, realm and password bytes joined by Separator are replaced by
			// their hash, and then nonce, cnonce and any non-empty authorization id are appended.
			// Otherwise a1 stays those joined bytes, unhashed.
			if (TextByteUtil.Be(this.state.E, "md5-sess"))
			{
				builder.J(Rwv.Apply(hashMode, builder.D()));
				builder.m(Rwv.Separator);
				builder.g(this.state.K);
				builder.m(Rwv.Separator);
				builder.g(clientNonce);
				if (authorizationId != null && authorizationId.Length > 0)
				{
					builder.m(Rwv.Separator);
					builder.g(authorizationId);
				}
			}
			object a1 = builder.D();
			// a2 holds the method in state.l and the digest-uri, plus the entity hash when qop is
			// auth-int or auth-conf.
			builder.w(this.state.l);
			builder.m(Rwv.Separator);
			builder.g(this.s);
			if (TextByteUtil.Be(this.qop, "auth-int") || TextByteUtil.Be(this.qop, "auth-conf"))
			{
				builder.m(Rwv.Separator);
				builder.g(this.entityHash);
			}
			byte[] a2 = builder.D();
			// The response hashes ToHex(H(a1)), nonce, nc, cnonce, qop and ToHex(H(a2)) joined by
			// Separator, and the result also goes through ToHex.
			builder.J(Rwv.ToHex(Rwv.Apply(hashMode, a1 as byte[])));
			builder.m(Rwv.Separator);
			builder.g(this.state.K);
			builder.m(Rwv.Separator);
			builder.m(nc as byte[]);
			builder.m(Rwv.Separator);
			builder.g(clientNonce);
			builder.m(Rwv.Separator);
			builder.g(this.qop);
			builder.m(Rwv.Separator);
			builder.m(Rwv.ToHex(Rwv.Apply(hashMode, a2)));
			object response = Rwv.ToHex(Rwv.Apply(hashMode, builder.D()));
			builder.w("username=\"" + user + "\"");
			builder.g(",realm=\"" + base.U + "\"");
			builder.g(",nonce=\"" + this.state.K + "\"");
			builder.g(",cnonce=\"" + clientNonce + "\"");
			builder.g(",nc=").m(nc as byte[]);
			if (this.qop.Length > 0)
			{
				builder.g(",qop=" + this.qop);
			}
			if (this.s.Length > 0)
			{
				builder.g(",digest-uri=\"" + this.s + "\"");
			}
			builder.g(",response=").m(response as byte[]);
			builder.g(",charset=" + this.charset);
			// When T holds a mode, the finished response text is encoded with it, the counterpart
			// of the decoding applied to challenges in a().
			if (base.T != -1)
			{
				builder.J(Rwv.Encode(base.T, builder.D()));
			}
			return builder.f();
		}
	}
}
