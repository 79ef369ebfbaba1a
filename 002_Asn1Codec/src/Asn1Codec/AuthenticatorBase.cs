/*
 * Builds client responses for three challenge-response login schemes on a shared base that holds
 * the exchange stage, a response counter and an optional post-encoding handle. The plain and
 * bearer variants join the credentials into one delimited string. The digest variant first takes
 * challenges through ParseChallenge, which fills realm, nonce, qop, algorithm and charset and may
 * create a client nonce. ComputeResponse then hashes the credentials into a directive string. A
 * handle other than -1 adds one more encoding step, and all digest hashing and encoding share one
 * static codec under a lock.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Collections;

namespace Asn1Codec
{
	internal abstract class AuthenticatorBase
	{
		/// <summary>
		/// Stage of the digest exchange: ParseChallenge reads the first challenge at stage 1 and
		/// the server's rspauth at stage 2, and advances the stage after every non-empty input.
		/// </summary>
		internal int challengeStage;

		internal string method;

		internal string uri;

		internal string realm;

		internal string nonce;

		internal string algorithm;

		/// <summary>
		/// Next nonce count for the digest response; ComputeResponse uses the current value and
		/// then increments it, and SetClientNonce resets it to 1.
		/// </summary>
		internal int mode;

		public abstract string ComputeResponse(string username, string password, string nonce);

		public int GetHandle()
		{
			return this.handle;
		}

		public void SetHandle(int value)
		{
			this.handle = value;
		}

		/// <summary>
		/// -1 means no extra encoding step; any other value turns on the post-encoding in
		/// ComputeResponse and, for digest, the decoding in ParseChallenge.
		/// </summary>
		protected internal int handle = -1;

		protected AuthenticatorBase()
		{
		}
	}

	internal sealed class PlainAuthenticator : AuthenticatorBase
	{
		public override string ComputeResponse(string username, string password, string authChallenge)
		{
			// The parts go to the joiner in the order authChallenge, NUL, username, NUL, password.
			object obj = StringJoiner.a(new object[]
			{
				authChallenge,
				'\0',
				username,
				'\0',
				password
			}, '\u0218', 529);
			if (this.handle != -1)
			{
				obj = BufferHelper.B(this.handle, (string)obj);
			}
			return (string)obj;
		}
	}

	internal sealed partial class BearerAuthenticator : AuthenticatorBase
	{
		public override string ComputeResponse(string username, string password, string authChallenge)
		{
			// A challenge without the "Bearer " prefix gets it, so "abc" becomes "Bearer abc", and
			// a token that already has it is not doubled.
			if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(authChallenge, "Bearer ", 457, 481))
			{
				authChallenge = "Bearer " + authChallenge;
			}
			object obj = StringJoiner.a(new object[]
			{
				"user=",
				username,
				'\u0001',
				"auth=",
				authChallenge,
				'\u0001',
				'\u0001'
			}, '\u02D9', 720);
			// Only whether a handle is set matters here: the string is turned into ASCII bytes and
			// passed through BufferHelper.h and Uk.
			if (this.handle != -1)
			{
				obj = BufferHelper.Uk(BufferHelper.h(BufferHelper.ToAsciiBytes((string)obj), false));
			}
			return (string)obj;
		}
	}

	internal sealed class DigestAuthenticator : AuthenticatorBase
	{
		/// <summary>
		/// The separator byte and the codec are shared by every instance, which is why Encode and
		/// Decode lock on the codec.
		/// </summary>
		static DigestAuthenticator()
		{
			DigestAuthenticator.Colon = new byte[] { 58 };
			DigestAuthenticator.codec = new TextCodec2(null, new object());
			DigestAuthenticator.codec.SetEncodeHash(false);
		}

		/// <summary>
		/// Starts at stage 1 with MD5, utf-8 and a nonce count of 1, so a new instance is ready for
		/// the server's first challenge.
		/// </summary>
		public DigestAuthenticator()
		{
			base.challengeStage = 1;
			this.method = "AUTHENTICATE";
			this.uri = "";
			this.realm = "";
			this.nonce = "";
			this.opaque = "";
			this.algorithm = "MD5";
			this.qop = "";
			this.cnonce = "";
			this.charset = "utf-8";
			base.mode = 1;
			this.responsePair.Type = "00000000000000000000000000000000";
			this.responsePair.Value = "";
		}

		public string GetAlgorithm()
		{
			return this.algorithm;
		}

		public string GetSessionNonce()
		{
			return this.responsePair.Type;
		}

		public string GetClientNonce()
		{
			return this.cnonce;
		}

		public string GetUri()
		{
			return this.uri;
		}

		public string GetMethod()
		{
			return this.method;
		}

		public string GetResponseAuth()
		{
			return this.responsePair.Value;
		}

		public void SetAlgorithm(string value)
		{
			this.algorithm = value;
		}

		public void SetSessionNonce(string value)
		{
			this.responsePair.Type = value;
		}

		public void SetClientNonce(string value)
		{
			this.cnonce = value;
			base.mode = 1;
		}

		public void SetUri(string value)
		{
			this.uri = value;
		}

		public void SetMethod(string value)
		{
			this.method = value;
		}

		public void SetResponseAuth(string value)
		{
			this.responsePair.Value = value;
		}

		/// <summary>
		/// Empty input is ignored and does not advance the stage. Otherwise a set handle first
		/// decodes the text with the current charset, and the pairs from SplitPairs are read
		/// according to the current stage.
		/// </summary>
		public void ParseChallenge(string value)
		{
			if (ValueHelper.MeasureStringLength<string>(value, 18, 7) != 0)
			{
				if (this.handle != -1)
				{
					value = DigestAuthenticator.DecodeString(this.handle, value, this.charset);
				}
				ArrayList arrayList = ParameterItem.SplitPairs(value, ',');
				if (base.challengeStage == DigestAuthenticator.ChallengeStage)
				{
					// charset is read first so that the generated client nonce uses it; a missing
					// charset keeps the previous value.
					string charsetValue = ParameterItem.FindValue(arrayList as EntryList, "charset");
					if (!string.IsNullOrEmpty(charsetValue))
					{
						this.charset = charsetValue;
					}
					this.qop = ParameterItem.FindValue(arrayList as EntryList, "qop");
					this.algorithm = ParameterItem.FindValue(arrayList as EntryList, "algorithm");
					if (ValueHelper.MeasureStringLength<string>(this.algorithm, 815, 826) == 0)
					{
						this.algorithm = "MD5";
					}
					this.realm = ParameterItem.FindValue(arrayList as EntryList, "realm");
					this.nonce = ParameterItem.FindValue(arrayList as EntryList, "nonce");
					this.opaque = ParameterItem.FindValue(arrayList as EntryList, "opaque");
					// qop may list several options, and the first one equal to auth or auth-int
					// wins. For example, auth-conf,auth-int,auth gives auth-int, and a list with
					// neither leaves qop empty.
					if (ValueHelper.MeasureStringLength<string>(this.qop, 194, 215) > 0)
					{
						string[] array = BufferHelper.Y(this.qop, ",", true);
						this.qop = "";
						int num = 0;
						while (num < array.Length)
						{
							if (MelmeTro.unauth_rst.StringsEqual<string, string>(array[num], "auth", 961, 956) || MelmeTro.unauth_rst.StringsEqual<string, string>(array[num], "auth-int", 412, 481))
							{
								this.qop = array[num];
								break;
							}
							num++;
						}
					}
					// A client nonce is generated only when a qop was chosen and the current
					// cnonce does not start with the "*" marker, so a preset marked nonce is kept.
					if (ValueHelper.MeasureStringLength<string>(this.qop, 46, 59) > 0 && !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(this.cnonce, DigestAuthenticator.Wildcard, 818, 794))
					{
						// The seed mixes the challenge fields, the value from ArrayCopier2.x and
						// 16 random bytes. It is hashed with format 6 and encoded with format 1,
						// and SetClientNonce also resets the nonce count.
						ByteBuilder builder = new ByteBuilder();
						builder.SetEncoding(this.charset);
						builder.AppendText(this.qop);
						builder.AppendText(this.algorithm);
						builder.AppendText(this.realm);
						builder.AppendText(this.nonce);
						builder.AppendText(this.opaque);
						builder.AppendLong(ArrayCopier2.x());
						byte[] salt = new byte[16];
						using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
						{
							generator.GetBytes(salt);
						}
						builder.Append(salt);
						this.SetClientNonce(DigestAuthenticator.EncodeToString(1, DigestAuthenticator.Hash(6, builder.ToArray()), this.charset));
					}
				}
				else if (base.challengeStage == DigestAuthenticator.ResponseStage)
				{
					// At stage 2 only rspauth is kept, readable through GetResponseAuth; later
					// calls just advance the stage.
					this.responsePair.Value = ParameterItem.FindValue(arrayList as EntryList, "rspauth");
				}
				base.challengeStage++;
			}
		}

		public override string ComputeResponse(string username, string password, string authChallenge)
		{
			string text = this.cnonce;
			// A leading "*" marks a preset client nonce; Substring2(text, 1) strips it before the
			// nonce goes into the hash and the header.
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(text, DigestAuthenticator.Wildcard, 1003, 963))
			{
				text = BufferHelper.Substring2(text, 1);
			}
			// The post-increment gives nc 1 on the first response after SetClientNonce, 2 on the
			// next, and so on.
			int count = base.mode++;
			byte[] text2 = DigestAuthenticator.Encode(8, BufferHelper.hE(count, 4));
			int modeForVerify = -1;
			// Format 6 is passed to Hash only when the normalized algorithm name starts with MD5;
			// otherwise -1 is passed.
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(this.algorithm, 702, 744), "MD5", 895, 855))
			{
				modeForVerify = 6;
			}
			// One builder is reused for every part, so each intermediate is taken with ToArray
			// before Assign or AssignText replaces its contents.
			ByteBuilder crZ = new ByteBuilder();
			crZ.SetEncoding(this.charset);
			crZ.AppendText(username);
			crZ.Append(DigestAuthenticator.Colon);
			crZ.AppendText(this.realm);
			crZ.Append(DigestAuthenticator.Colon);
			crZ.AppendText(password);
			// Only the exact string md5-sess replaces username:realm:password with its hash
			// followed by :nonce:cnonce, plus :authChallenge when that is non-empty.
			if (BufferHelper.EqualsOrdinal(this.algorithm, "md5-sess"))
			{
				crZ.Assign(DigestAuthenticator.Hash(modeForVerify, crZ.ToArray()));
				crZ.Append(DigestAuthenticator.Colon);
				crZ.AppendText(this.nonce);
				crZ.Append(DigestAuthenticator.Colon);
				crZ.AppendText(text);
				if (authChallenge != null && ValueHelper.MeasureStringLength<string>(authChallenge, 983, 962) > 0)
				{
					crZ.Append(DigestAuthenticator.Colon);
					crZ.AppendText(authChallenge);
				}
			}
			byte[] a = crZ.ToArray();
			crZ.AssignText(this.method);
			crZ.Append(DigestAuthenticator.Colon);
			crZ.AppendText(this.uri);
			// The second part is method:uri, with the GetSessionNonce value appended only for
			// auth-int or auth-conf.
			if (BufferHelper.EqualsOrdinal(this.qop, "auth-int") || BufferHelper.EqualsOrdinal(this.qop, "auth-conf"))
			{
				crZ.Append(DigestAuthenticator.Colon);
				crZ.AppendText(this.responsePair.Type);
			}
			byte[] a2 = crZ.ToArray();
			// The response is Hash over ToHex(Hash(first
			// part)):nonce:nc:cnonce:qop:ToHex(Hash(second part)), and that hash is itself passed
			// through ToHex.
			crZ.Assign(DigestAuthenticator.ToHex(DigestAuthenticator.Hash(modeForVerify, a)));
			crZ.Append(DigestAuthenticator.Colon);
			crZ.AppendText(this.nonce);
			crZ.Append(DigestAuthenticator.Colon);
			crZ.Append(text2);
			crZ.Append(DigestAuthenticator.Colon);
			crZ.AppendText(text);
			crZ.Append(DigestAuthenticator.Colon);
			crZ.AppendText(this.qop);
			crZ.Append(DigestAuthenticator.Colon);
			crZ.Append(DigestAuthenticator.ToHex(DigestAuthenticator.Hash(modeForVerify, a2)));
			byte[] array = DigestAuthenticator.ToHex(DigestAuthenticator.Hash(modeForVerify, crZ.ToArray()));
			crZ.AssignText("username=\"" + username + "\"");
			crZ.AppendText(",realm=\"" + this.realm + "\"");
			crZ.AppendText(",nonce=\"" + this.nonce + "\"");
			crZ.AppendText(",cnonce=\"" + text + "\"");
			crZ.AppendText(",nc=").Append(text2);
			// qop and digest-uri are written only when non-empty; charset is always written.
			if (ValueHelper.MeasureStringLength<string>(this.qop, 265, 284) > 0)
			{
				crZ.AppendText(",qop=" + this.qop);
			}
			if (ValueHelper.MeasureStringLength<string>(this.uri, 919, 898) > 0)
			{
				crZ.AppendText(",digest-uri=\"" + this.uri + "\"");
			}
			crZ.AppendText(",response=").Append(array);
			crZ.AppendText(",charset=" + this.charset);
			// A set handle encodes the whole directive string as the last step.
			if (this.handle != -1)
			{
				crZ.Assign(DigestAuthenticator.Encode(this.handle, crZ.ToArray()));
			}
			return crZ.ToRawString();
		}

		private static string DecodeString(int format, string text, string charset)
		{
			byte[] data = BufferHelper.hs(text, charset);
			return DigestAuthenticator.DecodeToString(format, data, charset);
		}

		private static string DecodeToString(int format, byte[] data, string charset)
		{
			data = DigestAuthenticator.Decode(format, data);
			return BufferHelper.hT(data, charset);
		}

		/// <summary>
		/// Holds the codec lock so concurrent callers cannot mix format and data. Input goes in
		/// through SetOutputBytes and comes back from GetInputBytes, the reverse of Encode.
		/// </summary>
		private static byte[] Decode(int format, byte[] data)
		{
			byte[] result;
			lock (DigestAuthenticator.codec)
			{
				DigestAuthenticator.codec.SetProgressState(format);
				DigestAuthenticator.codec.SetOutputBytes(data);
				DigestAuthenticator.codec.Encode();
				result = DigestAuthenticator.codec.GetInputBytes();
			}
			return result;
		}

		private static string EncodeToString(int format, byte[] data, string charset)
		{
			data = DigestAuthenticator.Encode(format, data);
			return BufferHelper.hT(data, charset);
		}

		/// <summary>
		/// Encode, ToHex and Hash all end here and differ only in the format number given to the
		/// codec.
		/// </summary>
		private static byte[] Encode(int format, byte[] data)
		{
			byte[] result;
			lock (DigestAuthenticator.codec)
			{
				DigestAuthenticator.codec.SetProgressState(format);
				DigestAuthenticator.codec.SetInputBytes(data);
				DigestAuthenticator.codec.Decode();
				result = DigestAuthenticator.codec.GetOutputBytes();
			}
			return result;
		}

		private static byte[] ToHex(byte[] data)
		{
			return DigestAuthenticator.Encode(8, data);
		}

		private static byte[] Hash(int format, byte[] data)
		{
			return DigestAuthenticator.Encode(format, data);
		}

		/// <summary>
		/// Prefix for a client nonce that ParseChallenge must not replace and that ComputeResponse
		/// strips.
		/// </summary>
		private const string Wildcard = "*";

		public const int ChallengeStage = 1;

		public const int ResponseStage = 2;

		private static byte[] Colon;

		private static TextCodec2 codec;

		private string opaque;

		private string qop;

		private string cnonce;

		private string charset;

		/// <summary>
		/// Type holds the value read by GetSessionNonce and appended to the second part for
		/// auth-int or auth-conf; Value holds rspauth.
		/// </summary>
		private RdnSequence.NameValuePair responsePair;
	}
}
