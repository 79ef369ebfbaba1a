/*
 * Converts certificate, key and signing-request data between text and ASN.1 objects. It covers
 * distinguished names, subject alternative names, ASN.1 times, RSA, DSA and EC key parameters, XML
 * key text, BER and PEM key encodings, and password-based encryption of private keys. The static
 * constructor fills the shared pattern matchers and the OidNames table that the name helpers read.
 * CreatePfx generates a key pair, has CreateCertificate build and sign a certificate for it, and
 * packs both into encrypted, MAC-protected PKCS#12 bytes. ParseCertificateRequest loads a CSR,
 * verifies its signature with BuildPublicKeyObject and MapSignatureHashName, and copies its fields
 * into a Certificate.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using nsoftware.core;

namespace Asn1Codec
{

	/// <summary>
	/// All members are static; callers use the class without an instance and share state only
	/// through its static fields.
	/// </summary>
	internal sealed class CertificateHelper
	{
		public const int TypeCode0 = 0;
		public const int TypeCode1 = 1;

		/// <summary>
		/// Usage codes take 2 through 14, continuing after TypeCode0 and TypeCode1, so no usage
		/// code equals a type code.
		/// </summary>
		public const int UsageCode2 = 2;
		public const int UsageCode3 = 3;
		public const int UsageCode4 = 4;
		public const int UsageCode5 = 5;
		public const int UsageCode6 = 6;
		public const int UsageCode7 = 7;
		public const int UsageCode8 = 8;
		public const int UsageCode9 = 9;
		public const int UsageCode10 = 10;
		public const int UsageCode11 = 11;
		public const int UsageCode12 = 12;
		public const int UsageCode13 = 13;
		public const int UsageCode14 = 14;

		/// <summary>
		/// Flag codes carry on at 15 through 18; FlagCodeNone is -1, a value no other constant in
		/// this class uses.
		/// </summary>
		public const int FlagCode15 = 15;
		public const int FlagCode16 = 16;
		public const int FlagCode17 = 17;
		public const int FlagCode18 = 18;
		public const int FlagCodeNone = -1;

		public const int LevelCode0 = 0;
		public const int LevelCode1 = 1;
		public const int LevelCode2 = 2;
		public const int LevelCode3 = 3;
		/// <summary>
		/// 255 is the largest value one unsigned byte can hold, far above the other level codes 0
		/// to 3.
		/// </summary>
		public const int LevelCodeMax = 255;
		public const int StateCode0 = 0;
		public const int StateCode1 = 1;

		public const int IndexCode0 = 0;
		public const int IndexCode1 = 1;
		public const int IndexCode2 = 2;
		public const int IndexCode3 = 3;
		public const int IndexCode4 = 4;
		public const int IndexCode5 = 5;
		public const int IndexCode6 = 6;
		public const int IndexCode7 = 7;
		public const int IndexCode8 = 8;
		public const int IndexCode9 = 9;
		public const int IndexCode10 = 10;

		// Regular expression patterns
		// ===========================

		public const string LineEndPattern = "(?:\\r\\n|\\r|\\n)";
		/// <summary>
		/// Unlike LineEndPattern, this is a character class, so it matches any run of the bracketed
		/// characters, including none at all; the same text appears inline in the PEM and key-file
		/// patterns below.
		/// </summary>
		public const string OptionalLineEndsPattern = "(?:[\\r\\n|\\r|\\n]*)";
		/// <summary>
		/// Same class with '+', so at least one line-break character is required; PemBlockPattern
		/// ends each Base64 line this way.
		/// </summary>
		public const string RequiredLineEndsPattern = "(?:[\\r\\n|\\r|\\n]+)";
		public const string WhitespacePattern = "[ \\t]";
		/// <summary>
		/// One run of Base64 alphabet characters followed by at most two '=' padding characters, so
		/// 'QUJD' and 'QQ==' each match as whole tokens.
		/// </summary>
		public const string Base64Pattern = "[a-zA-Z0-9+/]+={0,2}";

		public const int AlgorithmCode1 = 1;
		public const int AlgorithmCode2 = 2;
		public const int AlgorithmCode3 = 3;
		public const int AlgorithmCode4 = 4;
		public const int AlgorithmCode5 = 5;
		public const int AlgorithmCode6 = 6;
		public const int AlgorithmCode7 = 7;
		public const int AlgorithmCode8 = 8;
		public const int AlgorithmCode9 = 9;

		/// <summary>
		/// Candidate CA bundle file locations held in one string separated by ';'; a reader has to
		/// split it and try each path in turn.
		/// </summary>
		public const string CaBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

		/// <summary>
		/// Entry i is the bit for KeyUsageNames[i], from 128 (the high bit of the first byte) down
		/// to 1, so both arrays must keep the same order and eight entries each.
		/// </summary>
		public static int[] KeyUsageBits = new int[] {128, 64, 32, 16, 8, 4, 2, 1};

		// Names for Key Usage values.
		public static string[] KeyUsageNames = new string[] {
			"Digital Signatures", "Key Authentication", "Key Encryption", 
			"Data Encryption", "Key Agreement", "Certificate Signing", 
			"Key Signing", "Encryption Only" };

		/// <summary>
		/// Each pattern string below has a PatternMatcher of the same role built from it in the
		/// static constructor; reassigning a string after that has no effect on its matcher.
		/// </summary>
		public static string PemBlockPattern;
		public static string PemHeaderPattern;
		public static string SshPublicKeyPattern;
		public static string PuttyKeyPattern;
		public static PatternMatcher PemBlockRegex;
		public static PatternMatcher PemHeaderRegex;
		public static PatternMatcher SshKeyRegex;
		public static PatternMatcher PuttyKeyRegex;

		/// <summary>
		/// Keys are dotted OID strings and values short names such as CN or O; GetFriendlyName
		/// looks up by key while FindOidByName scans the values, so each short name must stay
		/// unique for the reverse lookup to give a stable answer.
		/// </summary>
		protected internal static Hashtable OidNames = new Hashtable();

		public static int SequenceCounter = 0;

		/// <summary>
		/// C# runs this once, before the first use of any static member, so the matchers and
		/// OidNames are ready before ExtractPemBody or the name helpers read them.
		/// </summary>
		static CertificateHelper()
		{
			// Groups the code relies on: 2 is the dash run, 3 the label (a KEY label or
			// CERTIFICATE), 8 the optional 'Name: value' header lines, 9 the Base64 body that
			// ExtractPemBody reads. Each piece ending in a backslash is followed by a group
			// number, forming a backreference, so the END line must repeat the BEGIN line's dash
			// run and label exactly.
			PemBlockPattern = TextValue2.JoinStrings(new object[] {
				"((-{4,5})[ \\t]?BEGIN ((((?:(.+) )?(PRIVATE|PUBLIC)) KEY)|CERTIFICATE)[ \\t]?\\",
				2,
				")(?:[\\r\\n|\\r|\\n]*)((?:.*:(?:[ \\t](?:[^\\\\\\r\\n]*(?:\\\\(?:\\r\\n|\\r|\\n)?)?)*)?(?:\\r\\n|\\r|\\n))*)(?:[\\r\\n|\\r|\\n]*)((?:[a-zA-Z0-9+/]+={0,2}(?:[\\r\\n|\\r|\\n]+))+)(\\",
				2,
				"[ \\t]?END \\",
				3,
				"[ \\t]?\\",
				2,
				")(?:[\\r\\n|\\r|\\n]*)" }, 374, 'ŧ');
			// Group 1 is a header name without colon or whitespace, group 2 its value up to the
			// line end; a value continues onto the next line when a line ends with a backslash, so
			// one match can span several lines.
			PemHeaderPattern = "([^: \\t\\r\\n]+)[ \\t]*:((?:[^\\\\\\r\\n]*(?:[ \\t]*\\\\(?:\\r\\n|\\r|\\n))*)+)(?:\\r\\n|\\r|\\n)";
			// Group 1 holds the key type (ssh-rsa, ssh-dsa, ssh-dss or ecdsa-sha2-nistp256, 384 or
			// 521), group 6 the Base64 key blob and group 7 the optional comment after a single
			// space.
			SshPublicKeyPattern = "((ssh-(rsa|dsa|dss))|(ecdsa-sha2-nistp(256|384|521))) ([a-zA-Z0-9+/]+={0,2})(?: (.*))?";
			// Fields must appear in this fixed order. Groups are 1 the format version, 2 the key
			// type, 3 the encryption name, 4 the comment, 5 and 7 the line counts, 6 and 8 the
			// public and private Base64 blocks, and 9 the MAC. The blocks allow whitespace, so
			// multi-line Base64 matches as one group. Only aes256-cbc or none is accepted as the
			// encryption name.
			PuttyKeyPattern = "PuTTY-User-Key-File-(1|2):[ \\t]*ssh-(rsa|dss)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Encryption:[ \\t]*(aes256-cbc|none)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Comment:[ \\t]*(.*)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Public-Lines:[ \\t]*(\\d+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})[ \\t]*(?:[\\r\\n|\\r|\\n]*)Private-Lines:[ \\t]*(\\d+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})[ \\t]*(?:[\\r\\n|\\r|\\n]*)Private-MAC:[ \\t]*([a-zA-Z0-9]+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)";

			// The matchers are compiled once here and shared by all callers; ExtractPemBody is the
			// user of PemBlockRegex in this class.
			PemBlockRegex = new PatternMatcher(PemBlockPattern, 6);
			PemHeaderRegex = new PatternMatcher(PemHeaderPattern, 6);
			SshKeyRegex = new PatternMatcher(SshPublicKeyPattern, 6);
			PuttyKeyRegex = new PatternMatcher(PuttyKeyPattern, 6);

			// OID: Friendly Name
			// ==================

			HashtableUtil.Y(OidNames, "1.2.840.113549.1.9.1", "E");
			HashtableUtil.Y(OidNames, "2.5.4.3", "CN");
			HashtableUtil.Y(OidNames, "2.5.4.6", "C");
			HashtableUtil.Y(OidNames, "2.5.4.7", "L");
			HashtableUtil.Y(OidNames, "2.5.4.8", "S");
			HashtableUtil.Y(OidNames, "2.5.4.9", "STREET");
			HashtableUtil.Y(OidNames, "2.5.4.10", "O");
			HashtableUtil.Y(OidNames, "2.5.4.11", "OU");
			HashtableUtil.Y(OidNames, "2.5.4.12", "T");
			HashtableUtil.Y(OidNames, "2.5.4.17", "PostalCode");
			HashtableUtil.Y(OidNames, "2.5.4.4", "SN");
			HashtableUtil.Y(OidNames, "2.5.4.42", "G");
			HashtableUtil.Y(OidNames, "2.5.4.43", "I");
		}

		// ======================================================================================
		//  Certificates
		// ======================================================================================

		// Parse ASN.1 UTC time string (YYMMDDHHMMSSZ) or ASN.1 generalized time string (YYYYMMDDHHMMSS.SSSZ).
		public static DateTime ParseAsn1Time(int g, string p)
		{
			// g equal to 24 takes the GeneralizedTime path with four-digit years; any other value
			// is treated as UTCTime with a two-digit year.
			if(g == 24)
			{
				// Formats run from hour precision to fractional seconds, each with and without a
				// trailing Z; the text must fit one of these layouts as a whole.
				string[] t = new string[] {
					"yyyyMMddHH",
					"yyyyMMddHHmm",
					"yyyyMMddHHmmss",
					"yyyyMMddHHmmss.fff",
					"yyyyMMddHHZ",
					"yyyyMMddHHmmZ",
					"yyyyMMddHHmmssZ",
					"yyyyMMddHHmmss.ffZ",
					"yyyyMMddHHmmss.fffZ"
				};
				return DateValue.ParseWithDaylight(p, t, true);
			}
			else
			{
				// Only the first two characters form the year. Below 50 the text gets '20' in
				// front, so '491231235959Z' becomes '20491231235959Z'; '500101000000Z' is passed
				// on unchanged and DateValue.Parse decides its century.
				int y = PemEncodingHelper.ParseIntOrThrow(PemEncodingHelper.SubstringRange(p, 0, 2));
				if(y < 50) p = AtomFeed.ConcatValues<string, string>("20", p, 653, 692);
				return DateValue.Parse(p);
			}
		}

		// OID to friendly name.
		// Returns the name corresponding to g, or null if there is none.
		public static string GetFriendlyName(string g)
		{
			// Lookup is by exact string key, so an OID written with extra spaces finds nothing and
			// gives null.
			return (string)HashtableUtil.d(OidNames, g);
		}

		// Parses a distinguished name string such as "CN=name,OU=unit,O=org,C=US"
		// into a sequence of relative distinguished names.
		public static RdnSequenceListWriter ParseDistinguishedName(string g)
		{
			// The result is built as the base type and cast back on each use. Every name=value
			// pair becomes its own relative distinguished name holding one attribute.
			NodeListBase p = new RdnSequenceListWriter();

			// t collects the attribute name and y the value of the pair currently being read; both
			// are replaced after each pair.
			TextBuilder2 t = new TextBuilder2();
			TextBuilder2 y = new TextBuilder2();

			// aa: reading a name (true) or a value (false). ab: inside double quotes within a
			// value. ac: the current pair is complete and must be emitted in this pass.
			bool aa = true;
			bool ab = false;
			bool ac = false;

			for(int ad = 0; ad < StringLengthHelper.J<string>(g, 780, 815); ad++)
			{
				char ae = TripleDesCore.GetCharAt<string>(g, ad, 759, 732);
				if(aa)
				{
					// In name mode every space is dropped, so ' O U' reads as 'OU'; the first '='
					// switches to value mode, so later '=' characters land in the value. Spaces in
					// a value are kept, so 'CN = a' gives the value ' a'.
					if(ae == '=')
						aa = false;
					else if(ae != ' ') t.Append(ae);
				}
				else
				{
					if(ab)
					{
						// Quote characters stay in the value and only toggle ab, so the comma in
						// O="A, B" does not end the pair, and the stored value keeps its quotes.
						if(ae == '"')
						{
							ab = false;
							y.Append(ae);
						}
						else y.Append(ae);
					}
					else
					{
						if(ae == '"') { ab = true; y.Append(ae); }
						else if(ae == ',') { aa = true; ac = true; } else y.Append(ae);
					}

					// The last character also closes a pair, so no trailing comma is needed. Input
					// that ends while still in name mode, such as 'CN' or 'CN=', emits nothing for
					// that last part.
					if(ad == StringLengthHelper.J<string>(g, 465, 498) - 1)
						ac = true;

					if(ac)
					{
						// The name is turned back into an OID, and GetStringTag picks the string
						// tag from that OID; the value is stored as UTF-8 bytes. 'CN=x,O=y' thus
						// yields two RDNs, CN first, each with one attribute.
						SequenceEncoder ag = new SequenceEncoder();
						string ah = FindOidByName(t.ToText());
						ag.Cloner.ObjectId = ah;
						ag.Element.ExpectedTag = GetStringTag(ah);
						ag.Element.Data = PemEncodingHelper.EncodeUtf8Bytes(y.ToText());
						RdnSequenceWriter aj = new RdnSequenceWriter();
						aj.Append(ag);
						((RdnSequenceListWriter)p).Append(aj);
						ac = false;
						// New builders, so the next pair starts with an empty name and value.
						t = new TextBuilder2();
						y = new TextBuilder2();
					}
				}
			}

			return (RdnSequenceListWriter)p;
		}

		// Formats a sequence of relative distinguished names as a string, using friendly names where known.
		public static string FormatDistinguishedName(RdnSequenceListWriter g)
		{
			// Walks every RDN and every attribute inside it, flattening RDNs that hold several
			// attributes into one list of pairs.
			object p = g.Items;
			string t = "";

			for(int y = 0; y < ((EntryList)p).GetCount(); y++)
			{
				RdnSequenceWriter aa = (RdnSequenceWriter)((EntryList)p).PeekItem(y);
				object ab = aa.Items;
				for(int ac = 0; ac < ((EntryList)ab).GetCount(); ac++)
				{
					SequenceEncoder ad = (SequenceEncoder)((EntryList)ab).PeekItem(ac);
					string ae = ad.Cloner.ObjectId;
					string ag;
					// Tag 30 values are decoded as UTF-16BE; any other tag uses the default text
					// decoding.
					if(ad.Element.ExpectedTag == 30)
						ag = PemEncodingHelper.fh(ad.Element.Data, "UTF-16BE");
					else
						ag = PemEncodingHelper.DecodeDefaultText(ad.Element.Data);
					// A value containing a comma gets surrounding quotes unless the two quote
					// checks find it already quoted. ParseDistinguishedName splits only on
					// unquoted commas, so it reads 'A, B' back as one value.
					if(CHTTPContextWrapper.IndexOfString<string, string>(ag, ",", 61, '\u0016') >= 0 && !TripleDesHelper.MatchStrings<string, string>(ag, "\"", 131, 176) && !Poly1305Mac.EndsWithText<string, string>(ag, "\"", 'ʔ', 'ʼ'))
						ag = MessageBuilder.M<string, string, string>("\"", ag, "\"", 38, 'G');
					if(GetFriendlyName(ae) != null) ae = GetFriendlyName(ae);
					// Every pair after the first gets ', ' in front. 'CN=x' and 'O=y' in separate
					// RDNs therefore give 'CN=x, O=y', the same text as one RDN holding both.
					t = t +
					(StringLengthHelper.J<string>(t, 583, 612) > 0 ? ", " : "") + ae + "=" + ag;
				}
			}

			return t;
		}

		private static string FindOidByName(string g)
		{
			IEnumerator p = (IEnumerator)HashtableUtil.X(OidNames);
			while(p.MoveNext())
			{
				string t = (string)p.Current;
				string y = (string)HashtableUtil.d(OidNames, t);

				if(XmlName.AreEqual<string, string>(g, y, 937, 990)) return t;
			}
			return g;
		}

		// Determine an encode type. 19 PrintableString, 22 IA5String.
		// Argument g is an attribute OID.
		// Return value is 19 or 22 according to g.
		private static int GetStringTag(string g)
		{
			int p;
			// These four OIDs get 22, and every other value gets 19, including an unmatched name
			// passed through by FindOidByName.
			if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.1", 795, 876) ||
			   XmlName.AreEqual<string, string>(g, "0.9.2342.19200300.100.1.25", 602, 557) ||
			   XmlName.AreEqual<string, string>(g, "0.9.2342.19200300.100.1.3", 401, 486) ||
			   XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.2", 878, 793))
			{
				p = 22;
			}
			else
			{
				p = 19;
			}
			return p;
		}

		// Format a timestamp for an ASN.1 Time object.
		// Time as UTCTime up to 2049, as GeneralizedTime from 2050 (RFC 3280).
		public static string FormatAsn1Time(DateTime g)
		{
			// Both forms are built up front with the invariant format provider, so digits never
			// depend on the current culture. The 'Z' is appended without any time-zone conversion
			// of g, so callers must pass a UTC value.
			string p = AtomFeed.ConcatValues<string, string>(g.ToString("yyMMddHHmmss", (IFormatProvider)ConnectionSettings.GetInvariantFormat(233, 'ê')), "Z", 974, 1015);
			string t = AtomFeed.ConcatValues<string, string>(g.ToString("yyyyMMddHHmmss", (IFormatProvider)ConnectionSettings.GetInvariantFormat(188, '¿')), "Z", 681, 656);

			string y;
			// The year picks the form: a date in 2049 gives the 'yyMMddHHmmssZ' form, e.g.
			// 491231235959Z, while 2050 onward gives the four-digit form such as 20500101000000Z.
			if(ArchiveCompressor.ExtractDateField(ref g, 'ħ', 'ň') < 2050) y = p; else y = t;
			return y;
		}

		// Gets the RSA key parameters of g.
		public static object GetRsaParameters(Certificate g)
		{
			// Passes false, so private parts are included whenever the certificate has them.
			return GetKeyParameters(g, false);
		}

		// Gets the RSA key parameters of g, optionally only the public part.
		public static object GetKeyParameters(Certificate g, bool p)
		{
			// With p true the private source is dropped at once, leaving only public values. The
			// explicit casts throw if the objects are not the RSA interfaces.
			IDecryptorSource t = p ? null : (IEncryptorSource)g.QJ();
			IDecryptorSource y = (IDecryptorFactory)g.Qv();

			// The public source is dropped when qE() returns empty text, and the private one when
			// ql() is false; with both gone, BuildRsaParameters returns null.
			if(StringLengthHelper.J<string>(g.qE(), 851, 880) <= 0) y = null;
			if(!g.ql()) t = null;

			return BuildRsaParameters(t as IEncryptorSource, y as IDecryptorFactory);
		}

		// Builds RSAParameters from a private key g and/or a public key p.
		// Returns null if both are null.
		public static object BuildRsaParameters(IEncryptorSource g, IDecryptorFactory p)
		{
			RSAParameters t;
			ITransformFactory y;
			// null only when both sources are missing; otherwise the result is a boxed
			// RSAParameters, so callers cast the object result.
			if(g == null && p == null) return null;

			t = default(RSAParameters);
			if(p != null)
			{
				// Modulus, Exponent
				t.Modulus = ToByteArray(p.J());
				t.Exponent = ToByteArray(p.y());
			}
			// The private key is read second, so its modulus replaces the public one. Exponent and
			// the CRT values come only from a private key that also implements ITransformFactory;
			// otherwise the public exponent, or null, remains.
			if(g != null)
			{
				t.Modulus = ToByteArray(g.J());
				t.D = ToByteArray(g.A());

				if(g is ITransformFactory)
				{
					y = (ITransformFactory)g;
					t.Exponent = ToByteArray(y.h());
					t.P = ToByteArray(y.n());
					t.Q = ToByteArray(y.M());
					t.DP = ToByteArray(y.B());
					t.DQ = ToByteArray(y.q());
					t.InverseQ = ToByteArray(y.w());
				}
			}

			return t;
		}

		// Gets the DSA key parameters of g.
		public static object GetDsaKeyParameters(Certificate g)
		{
			IFactory p = (IFactory)g.QJ();
			IResponseFactory t = (IResponseFactory)g.Qv();

			// Same gating as for RSA: empty qE() text drops the public key, and a false ql() drops
			// the private key.
			if(StringLengthHelper.J<string>(g.qE(), 795, 824) <= 0) t = null;
			if(!g.ql()) p = null;

			return BuildDsaParameters(p, t);
		}

		// Builds DSAParameters from a private key g and/or a public key p.
		public static object BuildDsaParameters(IFactory g, IResponseFactory p)
		{
			DSAParameters t;
			object y;

			if(g == null && p == null)
				return null;

			t = default(DSAParameters);
			y = null; // parameters

			if(p != null)
			{
				t.Y = ToByteArray(p.GetY());
				y = p.GetParams();
			}
			// The private key's domain parameters are read second, so they win over the public
			// key's. P, G and Q are filled only when those parameters implement IFetcher;
			// otherwise they stay null.
			if(g != null)
			{
				t.X = ToByteArray(g.GetX());
				y = g.GetParams();
			}

			if(y as IFetcher != null)
			{
				t.P = ToByteArray((y as IFetcher).GetP());
				t.G = ToByteArray((y as IFetcher).GetG());
				t.Q = ToByteArray((y as IFetcher).GetQ());
			}

			return t;
		}

		// Gets the EC key parameters of g.
		public static object GetEcKeyParameters(Certificate g)
		{
			IRequestSource p = (IRequestSource)g.QJ();
			IModelSource t = (IModelSource)g.Qv();

			if(StringLengthHelper.J<string>(g.qE(), 802, 769) <= 0) t = null;
			if(!g.ql()) p = null;

			return BuildEcParameters(p, t);
		}

		// Builds EC key parameters from a private key g and/or a public key p.
		public static object BuildEcParameters(IRequestSource g, IModelSource p)
		{
			EccParameters t;
			object y;
			int aa;

			if(g == null && p == null)
				return null;

			t = new EccParameters();
			y = null; // parameters
			aa = -1;

			// aa holds the curve index for the domain parameters and stays -1 until one is read.
			// The private key is handled first; the public key looks up the index only if the
			// private key did not set it.
			if(g != null)
			{
				y = g.GetDomainParameters();
				aa = MatchAt.m(y as EcDomainParameters);
				t.j = CryptoEngine.i(ToByteArray(g.GetS()), CryptoEngine.a(aa));
			}
			if(p != null)
			{
				y = p.GetDomainParameters();
				if(aa == -1) aa = MatchAt.m(y as EcDomainParameters);
				t.W = CryptoEngine.i(ToByteArray(p.GetW().GetX()), CryptoEngine.a(aa));
				t.i = CryptoEngine.i(ToByteArray(p.GetW().GetY()), CryptoEngine.a(aa));
			}

			// The unsupported-curve error is raised only when the domain parameters are
			// EcDomainParameters and no index was found. With other parameter types, S keeps its
			// default and no error is raised.
			if(y as EcDomainParameters != null)
			{
				if(aa == -1)
					throw new OpmlException(280, "Error decoding key: unsupported EC curve.");

				t.S = aa;
			}

			return t;
		}

		// Pads the DSA parameters to the lengths expected for the key size.
		public static void NormalizeDsaParameters(ref DSAParameters g)
		{
			// Takes P's length in bits plus 8 and rounds down to a multiple of 64. A 128-byte P
			// gives (1024+8)/64*64 = 1024, and a 129-byte P with a leading zero gives
			// (1032+8)/64*64 = 1024 as well. P must not be null here.
			int p = (g.P.Length * 8 + 8) / 64 * 64;

			g.Y = PadBytes(p / 8, g.Y);
			g.G = PadBytes(p / 8, g.G);
			g.P = PadBytes(p / 8, g.P);

			int t;
			// Q and X sizes follow P: under 2048 bits they become 20 bytes, under 3072 bits 28
			// bytes, otherwise 32 bytes.
			if(p < 2048) t = 160;
			else if(p < 3072) t = 224;
			else t = 256;

			g.Q = PadBytes(t / 8, g.Q);
			g.X = PadBytes(t / 8, g.X);
		}

		// Pads the RSA parameters to the lengths expected for the modulus size.
		public static void NormalizeRsaParameters(ref RSAParameters g)
		{
			int p;

			// Without a modulus there is no target length, so the parameters are left as they are.
			if(g.Modulus == null) return;

			// Rounds the modulus byte count to a multiple of 8, down when the remainder is below 4
			// and up otherwise, then multiplies by 8 for bits. 129 bytes give 128*8 = 1024, and
			// 127 bytes give (127-7+8)*8 = 1024.
			p = (g.Modulus.Length - g.Modulus.Length % 8 + (g.Modulus.Length % 8 < 4 ? 0 : 8)) * 8; // Bytes to bits.

			g.Modulus = PadBytes(p / 8, g.Modulus);
			g.D = PadBytes(p / 8, g.D);
			// P, Q and the CRT values get half the modulus length, e.g. 64 bytes for 1024 bits;
			// Exponent is not padded.
			g.P = PadBytes(p / 2 / 8, g.P);
			g.Q = PadBytes(p / 2 / 8, g.Q);
			g.DQ = PadBytes(p / 2 / 8, g.DQ);
			g.InverseQ = PadBytes(p / 2 / 8, g.InverseQ);
			g.DP = PadBytes(p / 2 / 8, g.DP);
		}

		// Left-pads p with zeros, or cuts leading bytes, to a length of g.
		public static byte[] PadBytes(int g, byte[] p)
		{
			int t;

			if(p == null)
				return null;

			// A positive t adds t zero bytes in front; a negative t drops -t leading bytes. g=4
			// with {1,2} gives {0,0,1,2}, and g=2 with {0,1,2} gives {1,2}.
			t = g - p.Length;

			// When the length already fits, the same array object comes back, not a copy, so
			// writes to the result also change the caller's array.
			if(t != 0)
			{
				byte[] y = new byte[p.Length + t];
				if(t > 0) ArrayCopier.F(p, 0, y, t, p.Length);
				else ArrayCopier.F(p, -t, y, 0, y.Length);

				return y;
			}
			else return p;
		}

		// ======================================================================================
		// Xml key format conversion
		// ======================================================================================

		// Encodes the specified key to the xml string.
		// This method is equivalent to .NET ToXmlString().
		public static string ExportPublicKeyXml(Certificate g, bool p)
		{
			object t;
			RSAParameters y;
			object aa;
			DSAParameters ab;
			// A null certificate gives empty text, as does a key type other than 1 or 2 from fh(),
			// or missing key material.
			if(g == null) return string.Empty;
			if(g.fh() == 1) // RSA private key or public key
			{
				// GetRsaParameters already includes private parts when present, so p alone decides
				// whether RsaToXml writes them.
				t = GetRsaParameters(g);
				if(t == null) return string.Empty;
				y = (RSAParameters)t;
				return RsaToXml(y, p);
			}
			else if(g.fh() == 2) // DSA private key or public key
			{
				aa = GetDsaKeyParameters(g);
				if(aa == null) return string.Empty;
				ab = (DSAParameters)aa;
				return DsaToXml(ab, p);
			}
			return string.Empty;
		}

		// Encodes the specified RSA key to the xml string.
		public static string RsaToXml(RSAParameters g, bool p)
		{
			TextBuilder2 t = new TextBuilder2();
			// Normalizing changes only this method's copy of the struct, so the caller's
			// RSAParameters fields keep their own arrays.
			NormalizeRsaParameters(ref g);

			t.Append("<RSAKeyValue>");
			AppendXmlElement(t, "Modulus", g.Modulus);
			AppendXmlElement(t, "Exponent", g.Exponent);

			// Private elements are written only when p is true. AppendXmlElement skips each null
			// or empty field, so a public-only key yields just Modulus and Exponent.
			if(p)
			{
				AppendXmlElement(t, "P", g.P);
				AppendXmlElement(t, "Q", g.Q);
				AppendXmlElement(t, "DP", g.DP);
				AppendXmlElement(t, "DQ", g.DQ);
				AppendXmlElement(t, "InverseQ", g.InverseQ);
				AppendXmlElement(t, "D", g.D);
			}

			t.Append("</RSAKeyValue>");

			return t.ToText();
		}

		// Encodes the specified DSA key to the xml string.
		public static string DsaToXml(DSAParameters g, bool p)
		{
			// Normalizes this copy first, which requires P to be set; Q and X are resized to 20,
			// 28 or 32 bytes depending on P's size.
			NormalizeDsaParameters(ref g);
			TextBuilder2 t = new TextBuilder2();

			t.Append("<DSAKeyValue>");
			AppendXmlElement(t, "P", g.P);
			AppendXmlElement(t, "Q", g.Q);
			AppendXmlElement(t, "G", g.G);
			AppendXmlElement(t, "Y", g.Y);
			AppendXmlElement(t, "J", g.J);

			if(p) AppendXmlElement(t, "X", g.X);

			t.Append("</DSAKeyValue>");

			return t.ToText();
		}

		// Add xml tag and base64 encoded parameter.
		private static void AppendXmlElement(TextBuilder2 g, string p, byte[] t)
		{
			// A null or empty array writes no element at all, rather than an empty tag.
			if(t != null && t.Length > 0)
			{
				g.Append("<" + p + ">");
				// The element content is the Base64 text of t, turned from bytes into a string
				// before it is appended.
				g.Append(PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.ConvertBytesWithFlag(t, false)));
				g.Append("</" + p + ">");
			}
		}

		// Extract the bytes array from a big number.
		private static byte[] ToByteArray(BigNumber2 g)
		{
			object p;

			// A null number gives null, so missing key parts stay null in the parameter structs
			// built from them.
			if(g == null)
				p = null;
			else
				p = g.q();

			return (p as byte[]);
		}

		// ======================================================================================
		// File reading
		// ======================================================================================

		// Load file as binary data.
		public static byte[] ReadFileBytes(string g)
		{
			StreamAdapter p = null; // stream
			try
			{
				// Only an IOException while opening becomes error 303; other exception types from
				// the constructor pass through unchanged.
				p = new FileStreamReader(g);
			}
			catch(IOException)
			{
				string y = MessageBuilder.M<string, string, string>("Could not open file (", g, ").", 532, 'ɵ');
				throw new OpmlException(303, y);
			}

			FileNode aa = new FileNode(g);
			// The buffer is sized once from the file length taken before reading, and the loop
			// below must fill it completely.
			byte[] ab = new byte[(int)aa.A]; // expected data
			int ac = 0;
			int ad = 0;
			// Reading stops when a call returns 0 or less, or when the buffer is full. An
			// IOException becomes error 305, and the stream is closed either way, with close
			// errors ignored.
			try
			{
				// Loop on read
				while((ac = p.ReadRange(ab, ad, ab.Length - ad)) > 0 &&
				      ad < ab.Length)
					ad += ac;
			}
			catch(IOException)
			{
				throw new OpmlException(305, MessageBuilder.M<string, string, string>("Could not read file contents (", g, ").", 737, 'ʀ'));
			}
			finally { try { p.Close(); } catch(IOException) { } } // close

			// A file that shrank after its length was taken ends the loop early and is reported
			// here as an unexpected end of file.
			if(ad < ab.Length)
			{
				string y = MessageBuilder.M<string, string, string>("Could not read file contents: reached unexpected EOF (", g, ").", 21, 't');
				throw new OpmlException(305, y);
			}

			return ab;
		}

		// ======================================================================================
		//  Der, Pem encode, decode functions
		// ======================================================================================

		// Computes the hash of p with the algorithm g and returns it as hex text.
		public static string ComputeHash(string g, byte[] p)
		{
			object t;
			// Null or empty input returns empty text without touching any hash algorithm.
			if(p == null || p.Length == 0) return string.Empty;
			// t starts at SessionBase.v and keeps that value when creating the algorithm or
			// hashing throws, because the catch is empty; the text is then formatted from that
			// fallback instead.
			t = SessionBase.v;
			try
			{
				// Calculate hash
				HashAlgorithm aa = (HashAlgorithm)ProxySettings2.CreateHashAlgorithm<string>(g, 'ƨ', 497);
				t = Asn1DigestReader.ComputeDigest<HashAlgorithm>(aa, p, 957, 986);
			}
			catch(Exception) {}

			return PemEncodingHelper.DecodeDefaultText(PemEncodingHelper.O(8, (byte[])t, 0, (t as byte[]).Length));
		}

		// Extracts the body of a PEM block, if g holds one.
		protected internal static byte[] ExtractPemBody(byte[] g)
		{
			// The bytes are read as single-byte text and searched for one complete BEGIN/END
			// block.
			MatchEnumerator p = PemBlockRegex.S(PemEncodingHelper.DecodeAsciiOrLatin1(g));
			byte[] aa;

			// When IsDone() reports a match, group 9, the Base64 body without the BEGIN, header
			// and END lines, goes through EnsureLeadingZero. Otherwise the input comes back
			// unchanged, so input without PEM markers passes straight through.
			if(p.IsDone())
				aa = EnsureLeadingZero(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(p.GetGroupValue(9)));
			else
				aa = g;

			return aa;
		}

		// Converts g unless it contains non-ASCII bytes.
		public static byte[] EnsureLeadingZero(byte[] g)
		{
			byte[] p;
			// Input with any non-ASCII byte is returned as is; only all-ASCII input, such as the
			// PEM body from ExtractPemBody, goes through PemEncodingHelper.V.
			if(PemEncodingHelper.HasNonAsciiByte(g))
			{
				p = g;
			}
			else
			{
				g = PemEncodingHelper.V(1, g);
				p = g;
			}
			return p;
		}

		// ======================================================================================
		//  Generic encryption functions
		// ======================================================================================

		// Decrypt g with the password p and the algorithm t, returns decrypted result.
		public static byte[] DecryptKey(byte[] g, string p, string t, byte[] y, bool aa)
		{
			// Forwards with no hash name, iteration count 0 and no explicit IV, so
			// DecryptKeyWithOptions chooses the IV by aa alone.
			return DecryptKeyWithOptions(g, p, t, y, aa, null, 0, null);
		}

		// Decrypt g with the password p and the algorithm t, returns decrypted result.
		// y: salt.
		// ab: hash name of the key derivation (optional).
		// ac: iteration count of the key derivation.
		// ad: IV (optional).
		public static byte[] DecryptKeyWithOptions(byte[] g, string p, string t, byte[] y, bool aa, string ab, int ac, byte[] ad)
		{
			object ae, ag, ah;
			string aj;
			int ak;
			// A null algorithm, or 'none' in any letter case, means the data is not encrypted, and
			// it is returned as given.
			if(t != null && !PemEncodingHelper.EqualsIgnoreCase(t, "none"))
			{
				ae = null;
				ag = null;
				ah = null;
				aj = "";
				ak = 0;
				// The three 3DES names select a 24-byte key, and 'AES-128-CBC', compared ignoring
				// case, selects a 16-byte key; any other name throws error 271.
				if(XmlName.AreEqual<string, string>(t, "DES-EDE3-CBC", 1023, 904) || XmlName.AreEqual<string, string>(t, "3des-cbc", 639, 520) || XmlName.AreEqual<string, string>(t, "DES-EDE3-CFB", 347, 300))
				{
					aj = "3des";
					ak = 24;
				}
				else if(PemEncodingHelper.EqualsIgnoreCase(t, "AES-128-CBC"))
				{
					aj = "aes";
					ak = 16;
				}
				else
				{
					throw new OpmlException(271, MessageBuilder.M<string, string, string>("Cannot open certificate store: unknown algorithm identifer \"", t, "\".", 65, ' '));
				}
				// Key length matches the cipher chosen above; ah is an 8-byte IV buffer created
				// only when aa is true.
				ag = new byte[ak]; // Key
				if(aa) ah = new byte[8]; // IV

				try
				{
					ae = CryptoHelper.CreateSymmetricAlgorithm(aj); // Create a cipher
				}
				catch(Exception am)
				{
					throw new OpmlException(271, OpmlException.GetErrorText(am));
				}
				// Names ending in CFB, as DES-EDE3-CFB does, switch to CFB mode; every other
				// accepted name uses CBC.
				CryptoHelper.SetCipherMode(ae as SymmetricAlgorithm, Poly1305Mac.EndsWithText<string, string>(t, "CFB", 'ĸ', 'Đ') ? CipherMode.CFB : CipherMode.CBC);
				// No padding is removed, so the output keeps any padding bytes from the plaintext.
				// In CBC mode, input that is not a whole number of blocks fails and is reported as
				// error 271.
				CryptoHelper.SetPaddingMode(ae as SymmetricAlgorithm, PaddingMode.None); // Padding

				// Decrypt with a cipher
				try
				{
					HmacComputer an = new HmacComputer();
					if(ab != null) an.SetHashName(ab);
					an.SetPassword(p);
					// Only the first 8 bytes of a longer salt feed the key derivation, e.g. a
					// 16-byte salt contributes just its first half.
					if(y != null && y.Length > 8)
						an.SetSalt(PemEncodingHelper.CopySegment(y, 0, 8));
					else
						an.SetSalt(y);
					an.ComputeOutput(ac, (byte[])ag, null, aa);
					// The IV is ah when aa is true and the salt y otherwise; a non-empty ad
					// overrides both.
					byte[] ao = aa ? (byte[])ah : y;
					if(ad != null && ad.Length > 0) ao = ad;

					object ap = ByteBufferStream.CreateDecryptorTransform<SymmetricAlgorithm>(ae as SymmetricAlgorithm, (byte[])ag, ao, 76, 1);
					// Any exception from derivation or decryption is rewrapped as error 271 with
					// the inner error text.
					g = (ap as ICryptoTransform).TransformFinalBlock(g, 0, g.Length);
				}
				catch(Exception bs)
				{
					string u487 = "Cannot open certificate store: could not decrypt data (" + OpmlException.GetErrorText(bs) + ").";
					throw new OpmlException(271, u487);
				}
			}

			return g;
		}

		// Encrypt the key with a CBC encryption algorithm.
		// g: The key to encrypt.
		// p: The password.
		// t: Salt.
		// Return value: Encrypted key.
		public static byte[] EncryptKey(byte[] g, string p, byte[] t)
		{
			// Passes an empty algorithm name, which EncryptKeyWithOptions treats as 3DES-CBC, with
			// no hash name, count 0 and no IV, so the salt t also becomes the IV.
			byte[] y = EncryptKeyWithOptions(g, p, "", t, null, 0, null);
			return y;
		}

		// Encrypt the key with a CBC encryption algorithm.
		// g: The key to encrypt.
		// p: The password.
		// t: Encryption algorithm (3DES by default).
		// y: Salt (optional). Also used as IV.
		// aa: Hash name of the key derivation (optional).
		// ab: Iteration count of the key derivation.
		// ac: IV (optional).
		// Return value: Encrypted key.
		public static byte[] EncryptKeyWithOptions(byte[] g, string p, string t, byte[] y, string aa, int ab, byte[] ac)
		{
			object ad = null;
			object ae = null;
			byte[] ag = null;
			string ah = "";
			int aj = 0;
			// 3DES
			if(PemEncodingHelper.IsNullOrShort(t) || XmlName.AreEqual<string, string>(t, "DES-EDE3-CBC", 546, 597) || XmlName.AreEqual<string, string>(t, "3des-cbc", 835, 820) || XmlName.AreEqual<string, string>(t, "DES-EDE3-CFB", 36, 83))
			{
				ah = "3des";
				aj = 24;
			}
			else if(PemEncodingHelper.EqualsIgnoreCase(t, "AES-128-CBC"))
			{
				ah = "aes";
				aj = 16;
			}
			else
			{
				string ak = MessageBuilder.M<string, string, string>("Cannot open certificate store: unknown algorithm identifer \"", t, "\".", 899, 'Ϣ');
				throw new OpmlException(271, ak);
			}
			ae = new byte[aj];

			// Prepare a cipher.
			try
			{
				ad = CryptoHelper.CreateSymmetricAlgorithm(ah);
			}
			catch(Exception at)
			{
				throw new OpmlException(271, OpmlException.GetErrorText(at));
			}
			// Names ending in CFB select CFB mode; everything else uses CBC.
			CryptoHelper.SetCipherMode(ad as SymmetricAlgorithm, Poly1305Mac.EndsWithText<string, string>(t, "CFB", 'İ', 'Ę') ? CipherMode.CFB : CipherMode.CBC);
			// PKCS7 padding always adds between 1 byte and one full block. With 3DES's 8-byte
			// blocks, 20 bytes of input become 24 and 24 bytes become 32.
			CryptoHelper.SetPaddingMode(ad as SymmetricAlgorithm, PaddingMode.PKCS7);

			// Encipher with a cipher.
			try
			{
				HmacComputer am = new HmacComputer();
				if(aa != null) am.SetHashName(aa);
				am.SetPassword(p);
				// As when decrypting, only the first 8 salt bytes enter the key derivation, but
				// the full salt is still used as the IV.
				if(y != null && y.Length > 8)
					am.SetSalt(PemEncodingHelper.CopySegment(y, 0, 8));
				else
					am.SetSalt(y);
				am.ComputeOutput(ab, (byte[])ae, null, false);
				// IV = SaltValue
				ag = y;
				// an is true when ac is null or empty; only a non-empty ac replaces the salt as
				// IV.
				bool an = ac == null || !(ac.Length > 0);
				if(!an) ag = ac;

				object ao = CryptoTransformFactory.a<SymmetricAlgorithm>((SymmetricAlgorithm)ad, (byte[])ae, ag, 450, 455);
				g = (ao as ICryptoTransform).TransformFinalBlock(g, 0, g.Length);
			}
			catch(Exception ay)
			{
				// Any failure in derivation or encryption becomes error 271 with the inner
				// message.
				string az = "Could not encrypt data (" + OpmlException.GetErrorText(ay) + ").";
				throw new OpmlException(271, az);
			}

			// On success return the result.
			return g;
		}

		// Encrypt a key in PEM format with DES-EDE3-CBC and a DEK-Info header.
		// g: The DER encoded key.
		// p: PEM label.
		// t: The password.
		public static byte[] EncryptPem(byte[] g, string p, string t)
		{
			// A fresh 8-byte random salt both derives the key and serves as the IV, which is why
			// it is written into the DEK-Info header for the reader.
			byte[] y = CryptoHelper.GenerateRandomBytes(8);
			byte[] aa = EncryptKey(g, t, y);
			// The header ends with a blank line separating Proc-Type and DEK-Info from the Base64
			// body.
			string ab = MessageBuilder.M<string, string, string>("Proc-Type: 4,ENCRYPTED\r\nDEK-Info: DES-EDE3-CBC,", PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.Q(8, y, true)), "\r\n\r\n", 158, 'ÿ');
			return PemEncodingHelper.J(aa, p, 5, 64, ab);
		}

		// Decrypt a PuTTY private key.
		// Returns decrypted key.
		public static byte[] DecryptPuttyKey(byte[] g, string p, string t)
		{
			object y;
			byte[] ab, ac;
			HashAlgorithm ad;
			object ae;

			// Null, or 'none' in any letter case, returns g unchanged; other names are lower-cased
			// before comparing, so 'AES256-CBC' is accepted too.
			if(t != null && !PemEncodingHelper.EqualsIgnoreCase(t, "none"))
			{
				t = LocalFileTransfer.ToLowerText<string>(t, 553, 'ȥ');
				y = null;

				if(XmlName.AreEqual<string, string>(t, "aes256-cbc", 463, 440))
				{
					try
					{
						y = CryptoHelper.CreateSymmetricAlgorithm("aes");
					}
					catch(Exception an)
					{
						throw new OpmlException(271, OpmlException.GetErrorText(an));
					}
					CryptoHelper.SetCipherMode(y as SymmetricAlgorithm, CipherMode.CBC);
					// No padding: the input must be whole 16-byte AES blocks, and the output has
					// the same length as the input.
					CryptoHelper.SetPaddingMode(y as SymmetricAlgorithm, PaddingMode.None);

					try
					{
						ab = PemEncodingHelper.EncodeDefault(p);
						// The 32-byte key is SHA-1 over the 4-byte counter 0 followed by the
						// password, filling bytes 0 to 19. It continues with SHA-1 over counter 1
						// followed by the password, whose first 12 bytes fill bytes 20 to 31.
						ac = new byte[32]; // Key (256 bit)
						ad = (HashAlgorithm)CryptoHelper.CreateHashAlgorithm("SHA1");
						TeaSymmetricAlgorithm.TransformHashBlock<HashAlgorithm>(ad, new byte[] { 0, 0, 0, 0 }, 0, 4, ac, 0, 'ȏ', 639);
						BufferedStream.TransformData<HashAlgorithm>(ad, ab, 0, ab.Length, 588, 637);
						HashtableUtil.t(CryptoHelper.GetHashValue(ad), 0, ac, 0, 20);
						// The hash is reset between the two rounds, so the second digest does not
						// include data from the first round.
						HashInitializer.InitializeHash<HashAlgorithm>(ad, 757, 649);
						TeaSymmetricAlgorithm.TransformHashBlock<HashAlgorithm>(ad, new byte[] { 0, 0, 0, 1 }, 0, 4, ac, 20, 'ɺ', 522);
						BufferedStream.TransformData<HashAlgorithm>(ad, ab, 0, ab.Length, 280, 297);
						HashtableUtil.t(CryptoHelper.GetHashValue(ad), 0, ac, 20, 12);
						// The IV is a new 16-byte array left at zero, so only the password-derived
						// key varies.
						ae = ByteBufferStream.CreateDecryptorTransform<SymmetricAlgorithm>(y as SymmetricAlgorithm, ac, new byte[16], 448, 397);
						g = (ae as ICryptoTransform).TransformFinalBlock(g, 0, g.Length);
					}
					catch(Exception aq)
					{
						string ah = MessageBuilder.M<string, string, string>("Cannot open certificate store: could not decrypt data (", OpmlException.GetErrorText(aq), ").", 536, 'ɹ');
						throw new OpmlException(271, ah);
					}
				}
				else
				{
					// Only aes256-cbc and none are handled; any other name throws error 271 with
					// the lower-cased name.
					string au = "Cannot open certificate store: unknown algorithm identifer \"" + t + "\".";
					throw new OpmlException(271, au);
				}
			}
			return g;
		}

		// ======================================================================================
		//  CSR
		// ======================================================================================

		private static EncryptedContentInfo BuildRsaPrivateKeyInfo(RSAParameters g)
		{
			// Each integer passes through AddSignByte, so a value with its top bit set stays
			// positive in DER. Every field must be non-null and non-empty, because AddSignByte
			// reads its first byte.
			PrivateKeyInfo p = new PrivateKeyInfo();
			p.Version.IntegerValue = 0;
			((Asn1Reader)p.Modulus).Data = AddSignByte(g.Modulus);
			((Asn1Reader)p.PublicExponent).Data = AddSignByte(g.Exponent);

			((Asn1Reader)p.PrivateExponent).Data = AddSignByte(g.D);
			((Asn1Reader)p.Prime1).Data = AddSignByte(g.P);
			((Asn1Reader)p.Prime2).Data = AddSignByte(g.Q);
			((Asn1Reader)p.Exponent1).Data = AddSignByte(g.DP);
			((Asn1Reader)p.Exponent2).Data = AddSignByte(g.DQ);
			((Asn1Reader)p.Coefficient).Data = AddSignByte(g.InverseQ);

			// OtherPrimes is marked absent, so the encoding holds only the two-prime fields.
			p.OtherPrimes.IsValid = false;
			// The key bytes are wrapped with version 0 and the rsaEncryption OID into the
			// structure that CreatePfx later encrypts.
			EncryptedContentInfo t = new EncryptedContentInfo();
			t.header.IntegerValue = 0;
			t.payload.X.ObjectId = "1.2.840.113549.1.1.1";
			t.trailer.Data = p.GetBytes();
			t.attributeList.IsValid = true;
			return t;
		}

		private static EncryptedContentInfo BuildDsaPrivateKeyInfo(DSAParameters g)
		{
			// P, Q and G go into the algorithm parameters (Head, Middle, Tail) and X alone into
			// the key bytes; Y is not stored.
			VersionedDataSequence p = new VersionedDataSequence();
			((Asn1Reader)p.Tail).Data = AddSignByte(g.G);
			((Asn1Reader)p.Head).Data = AddSignByte(g.P);
			((Asn1Reader)p.Middle).Data = AddSignByte(g.Q);

			VersionHelper t = new VersionHelper();
			((Asn1Reader)t).Data = AddSignByte(g.X);

			EncryptedContentInfo y = new EncryptedContentInfo();
			y.header.IntegerValue = 0;
			y.payload.X.ObjectId = "1.2.840.10040.4.1"; // DSA
			y.payload.F = p;
			y.trailer.Data = t.GetBytes();
			y.attributeList.IsValid = true;

			return y;
		}

		// Generate a PKCS#12 file with a new key and a certificate.
		// g: Subject.
		// p: Serial number.
		// t: Password.
		// y: Days until the certificate becomes valid.
		// aa: Days of validity.
		// ab: Issuer certificate.
		// ac: Profile used to choose the key type.
		// ad: Certificate extensions.
		// ae: Key length.
		// ag: Signature algorithm.
		public static byte[] CreatePfx(string g, int p, string t, int y, int aa, Certificate ab, TableInfo2 ac, EntryList ad, int ae, string ag)
		{
			// Defaults to RSA, with the signature OID mapped from ag. An issuer whose qb() text is
			// X957_DSA, or else a profile whose GetTag() is, switches both key and signature OIDs
			// to DSA with SHA-1, overriding ag.
			string ah = "1.2.840.113549.1.1.1";
			string aj = MapSignatureAlgorithmOid(ag);
			object ak = null;
			object al = null;
			Asn1Reader am = null;
			RSAParameters an;
			DSAParameters ao;
			if(ab != null && XmlName.AreEqual<string, string>(ab.qb(), "X957_DSA", 88, 47))
			{
				ah = "1.2.840.10040.4.1";
				aj = "1.2.840.10040.4.3";
			}
			else if(ac != null && XmlName.AreEqual<string, string>(ac.GetTag(), "X957_DSA", 372, 259))
			{
				ah = "1.2.840.10040.4.1";
				aj = "1.2.840.10040.4.3";
			}
			// ah is always one of the two OIDs set above, so exactly one branch runs. It generates
			// a key pair of size ae, and the exported parameters become both the encoded private
			// key am and the key al passed to CreateCertificate.
			if(XmlName.AreEqual<string, string>(ah, "1.2.840.113549.1.1.1", 379, 268)) // RSA
			{
				ak = CryptoHelper.CreateAsymmetricAlgorithm("RSA");
				CryptoHelper.SetAsymmetricKeySize(ak as AsymmetricAlgorithm, ae);
				an = (RSAParameters)CryptoHelper.ExportParameters(ak as AsymmetricAlgorithm, true);
				am = BuildRsaPrivateKeyInfo(an);
				al = an;
			}
			else if(XmlName.AreEqual<string, string>(ah, "1.2.840.10040.4.1", 394, 509)) // DSA
			{
				ak = CryptoHelper.CreateAsymmetricAlgorithm("DSA");
				CryptoHelper.SetAsymmetricKeySize(ak as AsymmetricAlgorithm, ae);
				ao = (DSAParameters)CryptoHelper.ExportParameters(ak as AsymmetricAlgorithm, true);
				am = BuildDsaPrivateKeyInfo(ao);
				al = ao;
			}

			// PBE parameters for the key bag: an 8-byte random salt and 2000 iterations. The same
			// object is reused later for the certificate part.
			TwoIntegerSequence ap = new TwoIntegerSequence();
			byte[] aq = CryptoHelper.GenerateRandomBytes(8);
			CryptoHelper.FillRandomBytes(aq);
			ap.AlgorithmRef.Data = aq; // Salt
			ap.Payload.IntegerValue = 2000;

			KeyBag @as = new KeyBag();
			@as.r.X.ObjectId = "1.2.840.113549.1.12.1.3"; // pbeWithSHAAnd3-KeyTripleDES-CBC
			@as.r.F = ap;
			// The encoded private key is transformed under the 3DES PBE OID with the salt and
			// count just stored, so a reader can derive the same key from these parameters.
			@as.T.Data = TransformPkcs12Data(((EncryptedContentInfo)am).GetBytes(), "1.2.840.113549.1.12.1.3", ap.AlgorithmRef.Data, ap.Payload.IntegerValue, t);

			// The same localKeyID attribute is attached to the key bag and to the new
			// certificate's bag, linking key and certificate. Its value is the fixed integer
			// 0x1000000 as bytes.
			Pkcs12Attribute at = new Pkcs12Attribute();
			at.algorithm.ObjectId = "1.2.840.113549.1.9.21"; // localKeyID
			Asn1BytesReader au = new Asn1BytesReader();
			au.Data = PemEncodingHelper.Int32ToBytes(0x1000000);
			at.encryptedData.Append(au);

			Pkcs12Attribute av = new Pkcs12Attribute();
			av.algorithm.ObjectId = "1.2.840.113549.1.9.20"; // friendlyName
			object aw = "";
			// The friendlyName is 18 values from ax appended as text one after another. It is
			// stored as a tag 0x1e string in UTF-16BE, the tag FormatDistinguishedName also
			// decodes as UTF-16BE.
			Random ax = new Random();
			for(int ay = 0; ay < 18; ay++)
				aw = NumberBlock.JoinPair<object, object>(aw as string, PgpDetachedSigner.GenerateRandomValue<Random>(ax, 0, 9, 'ǚ', 388), 10, 79);
			Asn1Reader az = new Asn1Reader();
			az.SetTag(0x1e);
			az.Data = PemEncodingHelper.EncodeWithCharset(aw as string, "UTF-16BE");
			av.encryptedData.Append(az);

			// The shrouded key bag holds the encrypted key and both attributes. It is the only bag
			// in the first SafeContents, which is stored as plain data rather than encrypted
			// again.
			SafeBag ba = new SafeBag(); // SafeBag
			ba.bagId.ObjectId = "1.2.840.113549.1.12.10.1.2"; // pkcs8ShroudedKeyBag
			ba.attributes.U = @as;
			ba.attributeSet.Append(at); // localKeyID
			ba.attributeSet.Append(av); // friendlyName

			SubjectAltNameSequence bq = new SubjectAltNameSequence(); // SEQUENCE
			bq.Append(ba);

			StreamedOctetString bs = new StreamedOctetString();
			// The key bag is serialized here, before the shared salt array is refilled below;
			// moving this step later would write the certificate salt into the key bag's
			// parameters.
			bs.Data = bq.GetBytes();

			// SafeContents
			ContentTypeDispatcher bu = new ContentTypeDispatcher(); // ContentInfo
			bu.ContentField.ObjectId = "1.2.840.113549.1.7.1"; // data
			bu.AttributesField.U = bs;

			// The certificate for the new key is built after the key bag; its DER goes into the
			// first certificate bag together with the localKeyID.
			SignedDataElement bw = CreateCertificate(al, g, p, y, aa, ab, ad, ag);

			NetworkAdapterHelper bx = new NetworkAdapterHelper();
			bx.Data = bw.GetBytes(); // Client certificate
			SubjectAltNameSequence cq = new SubjectAltNameSequence(); // SEQUENCE
			AddCertificateBag(cq, at, bx);
			// Each certificate in the array from the issuer's l() is added as a bag without
			// localKeyID, so only the new certificate is tied to the key.
			if(ab != null)
			{
				Certificate[] cu = (Certificate[])ab.l();
				for(int u465 = 0; u465 < cu.Length; u465++)
				{
					NetworkAdapterHelper ea = new NetworkAdapterHelper();
					ea.Data = cu[u465].qi();
					AddCertificateBag(cq, null, ea);
				}
			}

			// Encrypted certificates
			CryptoHelper.FillRandomBytes(aq);
			// The salt array aq is refilled in place, so the certificate part gets a different
			// salt than the key bag; the iteration count stays 2000.
			ap.AlgorithmRef.Data = aq; // Salt
			SignedDataEncoder2 ef = new SignedDataEncoder2();
			ef.NameField.IntegerValue = 0;
			ef.OidField.m.ObjectId = "1.2.840.113549.1.7.1"; // data
			// Certificates are transformed under the 40-bit RC2 PBE OID, which TransformPkcs12Data
			// refuses when SessionBase.aqa is set.
			ef.OidField.d.X.ObjectId = "1.2.840.113549.1.12.1.6"; // pbeWithSHA1And40BitRC2-CBC
			ef.OidField.d.F = ap;
			ef.OidField.r.Data = TransformPkcs12Data(cq.GetBytes(), "1.2.840.113549.1.12.1.6", ap.AlgorithmRef.Data, ap.Payload.IntegerValue, t);

			ContentTypeDispatcher ep = new ContentTypeDispatcher();
			ep.ContentField.ObjectId = "1.2.840.113549.1.7.6"; // encryptedData
			ep.AttributesField.U = ef;

			// The authenticated safe lists the plain key ContentInfo first and the encrypted
			// certificates second.
			ContentInfoSequence eq = new ContentInfoSequence(); // SEQUENCE
			eq.Append(bu);
			eq.Append(ep);

			KeyedCipherStage es = new KeyedCipherStage();
			// The MAC uses SHA-1 and a fresh 20-byte salt over exactly the eq bytes embedded
			// below, so eq must not change after this point.
			es.LeadingStage.A.X.ObjectId = "1.3.14.3.2.26"; // SHA1
			es.LeadingStage.A.F.SetIsValid(false);
			aq = new byte[20];
			CryptoHelper.FillRandomBytes(aq);
			es.TrailingStage.Data = aq; // Salt
			es.LeadingStage.d.Data = ComputeMac(eq.GetBytes(), aq, t);
			es.OptionalStage.SetIsValid(false);

			ChainedCipherTransform eu = new ChainedCipherTransform();
			// Version 3, content type data wrapping the same eq bytes, then the MAC data; GetBytes
			// on this object produces the final PKCS#12 output.
			eu.FirstStage.IntegerValue = 3;
			eu.SecondStage.r.ObjectId = "1.2.840.113549.1.7.1";
			eu.SecondStage.h.U = new Asn1BytesReader(eq.GetBytes());
			eu.ThirdStage = es; // MAC

			return eu.GetBytes();
		}

		// Creates a certificate for the key g.
		// p: Subject.
		// t: Serial number.
		// y: Days until the certificate becomes valid.
		// aa: Days of validity.
		// ab: Issuer certificate; if null, the certificate is self-signed.
		// ac: Certificate extensions.
		// ad: Signature algorithm.
		public static SignedDataElement CreateCertificate(object g, string p, int t, int y, int aa, Certificate ab, EntryList ac, string ad)
		{
			// The key type comes from the runtime type of g. DSAParameters and EccParameters
			// switch the OIDs; anything else is taken as RSAParameters and cast as such below.
			string ae = "1.2.840.113549.1.1.1"; // RSA
			string ag = MapSignatureAlgorithmOid(ad);
			object ak = null;
			if(g is DSAParameters)
			{
				ae = "1.2.840.10040.4.1"; // DSA
				// For DSA and EC the signature OID is fixed and ad is ignored; for EC it is
				// replaced again by the curve-based choice further down.
				ag = "1.2.840.10040.4.3";
			}
			else if(g is EccParameters)
			{
				ae = "1.2.840.10045.2.1"; // EC
				ag = "1.2.840.10045.4.3.2";
			}

			EmptyField ah = new EmptyField();
			// Version value 2 encodes X.509 version 3, the version that allows the extensions
			// added below.
			ah.IntegerValue = 2;
			SignedDataElement aj = new SignedDataElement();
			aj.Header.L.U = ah;
			((Asn1Reader)aj.Header.S).Data = new BigNumber2(1, PemEncodingHelper.Int32ToBytes(t)).q();
			// Self-signed when ab is null: issuer and subject are both parsed from p. Otherwise
			// the issuer name is the issuer certificate's qV() text.
			if(ab == null)
				aj.Header.I.Q = ParseDistinguishedName(p);
			else
				aj.Header.I.Q = ParseDistinguishedName(ab.qV());
			Asn1UtcTimeReader fc = aj.Header.E.i;
			// notBefore comes from one ReadTimestamp value passed with y to ExportablePacket.Q.
			// notAfter comes from a second reading passed through Q with y and then with aa,
			// matching the day counts described for CreatePfx.
			DateTime fa = EntityTypeWithNavigation.ReadTimestamp('ʂ', 718);
			fc.Timestamp = FormatAsn1Time(ExportablePacket.Q(ref fa, y, 'č', 'ĕ'));
			Asn1UtcTimeReader ff = aj.Header.E.x;
			fa = EntityTypeWithNavigation.ReadTimestamp('\u034F', 771);
			fa = ExportablePacket.Q(ref fa, y, '˕', 'ˍ');
			ff.Timestamp = FormatAsn1Time(ExportablePacket.Q(ref fa, aa, 'Ǭ', 'Ǵ'));
			aj.Header.H.Q = ParseDistinguishedName(p);

			// Add public key information.

			if(XmlName.AreEqual<string, string>(ae, "1.2.840.113549.1.1.1", 809, 862)) // RSA
			{
				// RSA public key bits are a two-integer sequence, LeftItem the modulus and
				// RightItem the exponent, with one zero byte in front for the BIT STRING's
				// unused-bit count.
				RSAParameters al = (RSAParameters)g;
				TwoIntegerSequence am = new TwoIntegerSequence();
				((Asn1Reader)am.RightItem).Data = al.Exponent;
				((Asn1Reader)am.LeftItem).Data = al.Modulus;
				ak = am.GetBytes();
				byte[] an = new byte[(ak as byte[]).Length + 1];
				ArrayCopier.F((byte[])ak, 0, an, 1, (ak as byte[]).Length);

				aj.Header.U.AlgorithmHeader.X.ObjectId = "1.2.840.113549.1.1.1";
				aj.Header.U.PublicKeyField.Data = an;
				aj.Header.U.KeyCodec = am;
				aj.Header.F.X.ObjectId = ag;
			}
			else if(XmlName.AreEqual<string, string>(ae, "1.2.840.10040.4.1", 495, 408)) // DSA
			{
				DSAParameters ao = (DSAParameters)g;
				// DSA keeps P, Q and G as algorithm parameters and only Y in the key bits, each
				// sign-padded.
				VersionedDataSequence ap = new VersionedDataSequence();
				((Asn1Reader)ap.Tail).Data = AddSignByte(ao.G);
				((Asn1Reader)ap.Head).Data = AddSignByte(ao.P);
				((Asn1Reader)ap.Middle).Data = AddSignByte(ao.Q);

				Asn1StatusWriter aq = new Asn1StatusWriter();
				((Asn1Reader)aq).Data = AddSignByte(ao.Y);

				ak = aq.GetBytes();
				byte[] @as = new byte[(ak as byte[]).Length + 1];
				ArrayCopier.F((byte[])ak, 0, @as, 1, (ak as byte[]).Length);

				aj.Header.U.AlgorithmHeader.X.ObjectId = "1.2.840.10040.4.1";
				aj.Header.U.PublicKeyField.Data = @as;
				aj.Header.U.KeyCodec = aq;
				aj.Header.U.AlgorithmHeader.F = ap;
				aj.Header.F.X.ObjectId = ag;
			}
			else if(XmlName.AreEqual<string, string>(ae, "1.2.840.10045.2.1", 861, 810)) // EC
			{
				EccParameters at = (EccParameters)g;
				// EC needs both public coordinates W and i; parameters holding only the private
				// value cannot produce a certificate.
				if(at.W == null || at.i == null)
					throw new OpmlException("No EC public key.");

				byte[] au = (byte[])MatchAt.d(at.W, at.i, at.S);
				Asn1IPAddressReader av = new Asn1IPAddressReader(au);
				byte[] aw = new byte[au.Length + 1];
				ArrayCopier.F(au, 0, aw, 1, au.Length);

				aj.Header.U.AlgorithmHeader.X.ObjectId = "1.2.840.10045.2.1";
				aj.Header.U.PublicKeyField.Data = aw;
				aj.Header.U.KeyCodec = av;

				Asn1ObjectIdReader ax = new Asn1ObjectIdReader();
				ax.ObjectId = CryptoEngine.t(at.S);

				// The curve index S picks the signature hash: 0, 1 and 2 map to SHA-256, SHA-384
				// and SHA-512, and other indexes throw.
				ag = GetEcSignatureOid(at.S);
				aj.Header.U.AlgorithmHeader.F = ax;
				aj.Header.F.X.ObjectId = ag;
			}

			// Add extensions.

			if(ac != null && ac.GetCount() > 0)
			{
				// Each entry in ac must be a BinaryAttachment: its label is the extension OID and
				// its data the value. The optional BOOLEAN is written as 0xff only when IsInline()
				// is true and is omitted otherwise.
				aj.Header.dct.IsValid = true;
				SubjectAltNameSequence ay = new SubjectAltNameSequence();

				for(int az = 0; az < ac.GetCount(); az++)
				{
					BinaryAttachment ba = (BinaryAttachment)ac.PeekItem(az);

					string bq = ba.GetLabel();
					PolicySequence bs = new PolicySequence();
					bs.NameField.ObjectId = bq;
					bs.PolicyField.Data = ba.GetData();
					if(ba.IsInline())
					{
						bs.ChainField.IsValid = true;
						bs.ChainField.Data = new byte[] { 0xff };
					}
					else bs.ChainField.IsValid = false;

					ay.Append(bs);
				}
				aj.Header.dct.Data = ay.GetBytes();
			}

			// With an issuer, the issuer's key type from fh() selects the signer, and g only
			// supplies the public key; a type 3 issuer throws.
			if(ab != null)
			{
				if(ab.fh() == 1)
				{
					aj.Body.X.ObjectId = ag;
					RSAParameters bu = (RSAParameters)GetRsaParameters(ab);
					// The hash name is derived from ag, the signature OID recorded in Body, so the
					// signature matches what the certificate declares.
					ak = CryptoHelper.SignWithAlgorithm(bu, aj.Header.GetBytes(), GetRsaHashName(ag));
				}
				else if(ab.fh() == 2)
				{
					aj.Body.X.ObjectId = ag;
					DSAParameters bw = (DSAParameters)GetDsaKeyParameters(ab);
					// The DSA signature comes back as r and s in one array; its 20-byte halves are
					// wrapped as a DER SEQUENCE of two INTEGERs.
					object bx = CryptoHelper.SignWithAlgorithm(bw, aj.Header.GetBytes(), "SHA1");

					TwoIntegerSequence cq = new TwoIntegerSequence();
					((Asn1Reader)cq.Left).Data = PemEncodingHelper.CopySegment((byte[])bx, 0, 20);
					((Asn1Reader)cq.Right).Data = PemEncodingHelper.CopySegment((byte[])bx, 20, 20);

					ak = cq.GetBytes();
				}
				else if(ab.fh() == 3) throw new OpmlException("Issue EC certificate is not supported.");
			}
			else
			{
				// Self-signed: g itself signs the header, so g must contain the private values for
				// its key type.
				if(XmlName.AreEqual<string, string>(ae, "1.2.840.113549.1.1.1", 740, 659)) // RSA
				{
					aj.Body.X.ObjectId = ag;
					RSAParameters cu = (RSAParameters)g;
					ak = CryptoHelper.SignWithAlgorithm(cu, aj.Header.GetBytes(), GetRsaHashName(ag));
				}
				else if(XmlName.AreEqual<string, string>(ae, "1.2.840.10040.4.1", 888, 783)) // DSA
				{
					aj.Body.X.ObjectId = ag;
					DSAParameters ea = (DSAParameters)g;
					object ef = CryptoHelper.SignWithAlgorithm(ea, aj.Header.GetBytes(), "SHA1");

					TwoIntegerSequence cq = new TwoIntegerSequence();
					((Asn1Reader)cq.Left).Data = PemEncodingHelper.CopySegment((byte[])ef, 0, 20);
					((Asn1Reader)cq.Right).Data = PemEncodingHelper.CopySegment((byte[])ef, 20, 20);

					ak = cq.GetBytes();
				}
				else if(XmlName.AreEqual<string, string>(ae, "1.2.840.10045.2.1", 112, 7)) // EC
				{
					aj.Body.X.ObjectId = ag;
					EccParameters ep = (EccParameters)g;
					// EC signatures are split into equal halves, e.g. 64 bytes give two 32-byte
					// integers.
					byte[] eq = (byte[])CryptoHelper.SignWithAlgorithm(ep, aj.Header.GetBytes(), GetEcHashName(ag));

					TwoIntegerSequence es = new TwoIntegerSequence();
					((Asn1Reader)es.First).Data = PemEncodingHelper.CopySegment(eq, 0, eq.Length / 2);
					((Asn1Reader)es.Second).Data = PemEncodingHelper.CopySegment(eq, eq.Length / 2, eq.Length / 2);

					ak = es.GetBytes();
				}
			}

			// One leading zero byte for the BIT STRING's unused-bit count. The signature covers
			// Header.GetBytes() as encoded before this point, so the header must not change
			// afterwards.
			byte[] eu = new byte[((byte[])ak).Length + 1];
			ArrayCopier.F((byte[])ak, 0, eu, 1, ((byte[])ak).Length);

			aj.Footer.Data = eu;

			return aj;
		}

		// Checks the validity of the signature of a certificate.
		// g: The encoded certificate.
		// p: The certificate containing the public key of the signer.
		// Returns: true if the signature is valid, false if not.
		public static bool VerifyRequestSignature(byte[] g, byte[] p)
		{
			// g is read into a CertificateChoice, and its inner certificate is checked against a
			// Certificate built from the signer bytes p.
			CertificateChoice t = new CertificateChoice();

			t.ReadRequired(g);
			bool y = VerifySignature(t.Certificate, new Certificate(p));
			return y;
		}

		// Signature verification.
		// g: The certificate to check.
		// p: The certificate containing the public key of the signer.
		// Returns: true, if the signature matches.
		public static bool VerifySignature(SignedDataElement g, Certificate p)
		{
			// The footer's first byte, the BIT STRING unused-bit count, is skipped; for RSA the
			// rest is the raw signature.
			if(p.fh() == 1)
			{
				// RSA signature
				RSAParameters t = (RSAParameters)GetRsaParameters(p);
				bool aa = CryptoHelper.VerifySignature(t, new ByteBuffer3(g.Footer.Data, 1, g.Footer.Data.Length - 1).r(), g.Header.GetBytes(), GetRsaHashName(g.Body.X.ObjectId));
				return aa;
			}
			else if(p.fh() == 2) // DSA
			{
				DSAParameters y = (DSAParameters)GetDsaKeyParameters(p);

				// Compose the signature.
				TwoIntegerSequence aa = new TwoIntegerSequence();
				// DSA footers hold a DER SEQUENCE of r and s. The two integer byte arrays are
				// joined back into one array, at their decoded lengths, before verification.
				aa.Decode(g.Footer.Data, 1); // Skip first byte.
				byte[] ab = new byte[((Asn1Reader)aa.Left).Data.Length + ((Asn1Reader)aa.Right).Data.Length];
				ArrayCopier.F(((Asn1Reader)aa.Left).Data, 0, ab, 0, ((Asn1Reader)aa.Left).Data.Length);
				ArrayCopier.F(((Asn1Reader)aa.Right).Data, 0, ab, ((Asn1Reader)aa.Left).Data.Length, ((Asn1Reader)aa.Right).Data.Length);

				// Verify the signature.
				bool ac = CryptoHelper.VerifySignature(y, ab, g.Header.GetBytes(), "SHA1");
				return ac;
			}
			else if(p.fh() == 3) // EC
			{
				// EC passes the footer bytes after the first one unchanged, without splitting them
				// into r and s.
				EccParameters y = (EccParameters)GetEcKeyParameters(p);

				// Compose the signature.
				ByteBuffer3 aa = new ByteBuffer3(g.Footer.Data, 1, g.Footer.Data.Length - 1);

				// Verify the signature.
				bool ac = CryptoHelper.VerifySignature(y, aa.r(), g.Header.GetBytes(), GetEcHashName(g.Body.X.ObjectId));
				return ac;
			}
			else
				return false; // unsupported key type
		}

		// ======================================================================================
		//  Function sets for various encryption functions
		// ======================================================================================

		private static string GetRsaHashName(string g)
		{
			// Only exact signature OIDs map to a hash name. An unknown one throws
			// CryptographicException, which VerifySignature and CreateCertificate let through.
			if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.2", 983, 928)) // RSA_MD2
			{
				return "MD2";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.4", 54, 65)) // RSA_MD5
			{
				return "MD5";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.5", 435, 452) || XmlName.AreEqual<string, string>(g, "1.3.14.3.2.29", 557, 602)) // RSA_SHA1RSA, OIWSEC_sha1RSASign
			{
				return "SHA1";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.11", 414, 489)) // SHA256RSA
			{
				return "SHA256";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.12", 549, 594)) // SHA384RSA
			{
				return "SHA384";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.13", 429, 474)) // SHA512RSA
			{
				return "SHA512";
			}
			else if(g.Equals("1.2.840.113549.1.1.14")) // SHA224RSA
			{
				return "SHA224";
			}
			throw new CryptographicException("Unsupported hash.");
		}

		private static string GetEcHashName(string g)
		{
			string p;
			// ECDSA counterpart of GetRsaHashName, also throwing CryptographicException for
			// anything unknown.
			if(XmlName.AreEqual<string, string>(g, "1.2.840.10045.4.1", 462, 441)) // ECDSA_SHA1
			{
				p = "SHA1";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10045.4.3.2", 274, 357)) // ECDSA_SHA256
			{
				p = "SHA256";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10045.4.3.3", 183, 192)) // ECDSA_SHA384
			{
				p = "SHA384";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10045.4.3.4", 70, 49)) // ECDSA_SHA512
			{
				p = "SHA512";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10045.4.3.1", 967, 944)) // ECDSA_SHA224
			{
				p = "SHA224";
			}
			else
				throw new CryptographicException("Unsupported hash.");
			return p;
		}

		// Signature algorithm for the curve g
		private static string GetEcSignatureOid(int g)
		{
			string p;
			// These indexes must match the curve index CreateCertificate reads from
			// EccParameters.S.
			if(g == 0) // secp256r1
			{
				p = "1.2.840.10045.4.3.2"; // ECDSA_SHA256
			}
			else if(g == 1) // secp384r1
			{
				p = "1.2.840.10045.4.3.3"; // ECDSA_SHA384
			}
			else if(g == 2) // secp521r1
			{
				p = "1.2.840.10045.4.3.4"; // ECDSA_SHA512
			}
			else
				throw new CryptographicException("Unsupported curve.");
			return p;
		}

		// Maps a user friendly signature algorithm name to its OID.
		public static string MapSignatureAlgorithmOid(string g)
		{
			object p;
			string t;

			// Null or empty text selects the SHA-1 with RSA OID.
			if(g == null || StringLengthHelper.J<string>(g, 322, 353) <= 0)
			{
				t = "1.2.840.113549.1.1.5"; // SHA-1
			}
			else
			{
				// Each test is a substring search on the converted name, tried in the order shown,
				// so the first family found wins. A name matching none, including a dotted OID, is
				// returned as given in g.
				p = GeneralSettings.A<string>(g, 'Ȝ', 578);
				if(((string)p).IndexOf("MD2") >= 0)
				{
					t = "1.2.840.113549.1.1.2";
				}
				else if(((string)p).IndexOf("MD5") >= 0)
				{
					t = "1.2.840.113549.1.1.4";
				}
				else if(((string)p).IndexOf("SHA1") >= 0 || ((string)p).IndexOf("SHA-1") >= 0)
				{
					t = "1.2.840.113549.1.1.5";
				}
				else if(((string)p).IndexOf("SHA256") >= 0 || ((string)p).IndexOf("SHA-256") >= 0)
				{
					t = "1.2.840.113549.1.1.11";
				}
				else if(((string)p).IndexOf("SHA384") >= 0 || ((string)p).IndexOf("SHA-384") >= 0)
				{
					t = "1.2.840.113549.1.1.12";
				}
				else if(((string)p).IndexOf("SHA512") >= 0 || ((string)p).IndexOf("SHA-512") >= 0)
				{
					t = "1.2.840.113549.1.1.13";
				}
				else if(((string)p).IndexOf("SHA224") >= 0 || ((string)p).IndexOf("SHA-224") >= 0)
				{
					t = "1.2.840.113549.1.1.14";
				}
				else
					t = g;
			}

			return t;
		}

		// Transforms a PKCS#12 bag content with the password based algorithm p.
		private static byte[] TransformPkcs12Data(byte[] g, string p, byte[] t, int y, string aa)
		{
			// ab is the key size in bits, 40 when the OID is not listed.
			int ab = 40;
			if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.1", 262, 369))
			{
				// pbeWithSHAAnd128BitRC4
				ab = 128;
			}
			else if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.2", 74, 61))
			{
				// pbeWithSHAAnd40BitRC4
				ab = 40;
			}
			else if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.3", 255, 136))
			{
				// pbeWithSHAAnd3-KeyTripleDES-CBC
				ab = 192;
			}
			else if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.4", 981, 930))
			{
				// pbeWithSHAAnd2-KeyTripleDES-CBC
				ab = 128;
			}
			else if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.5", 373, 258))
			{
				// pbeWithSHAAnd128BitRC2-CBC
				ab = 128;
			}
			else if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.6", 57, 78))
			{
				// pbeWithShaAnd40BitRc2Cbc
				ab = 40;
			}

			KeyDeriver ac = new KeyDeriver();
			ac.SetSalt(t);
			ac.SetHashName("SHA1");
			ac.SetPassword(aa); // password;

			try
			{
				// The key is ab/8 bytes, e.g. 24 for 3DES and 5 for 40-bit RC2, and an 8-byte IV
				// is derived from the same salt and count.
				byte[] ad = (byte[])ac.DeriveKeyFilledOnes(y, ab / 8); // Key
				byte[] ae = (byte[])ac.DeriveKeyFilledTwos(y, 8); // Initial vector

				// RC4 uses only the key; RC2 also gets the effective key size ab.
				if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.1", 625, 518) || XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.2", 922, 1005)) // RC4 disabled in fips mode
				{
					if(SessionBase.aqa) throw new OpmlException(271, "Cannot open certificate store: RC4 is not supported in FIPS compliance mode.");
					return (byte[])Rc4Unsupported.EncryptRc4(g, ad);
				}
				else if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.3", 773, 882) || XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.4", 537, 622))
				{
					return (byte[])TripleDesHelper.DecryptTripleDes(g, ad, ae);
				}
				else if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.5", 563, 580) || XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.12.1.6", 242, 133)) // RC2 disabled in fips mode
				{
					if(SessionBase.aqa) throw new OpmlException(271, "Cannot open certificate store: RC2 is not supported in FIPS compliance mode.");
					return (byte[])Rc2Helper.DecryptRc2(g, ad, ae, ab);
				}
				else
					return SessionBase.v; // Unknown algorithm
			}
			catch(Exception)
			{
				// The catch covers the whole body, so the FIPS refusals raised above also reach
				// callers as this password message.
				throw new OpmlException(271, "Cannot open certificate store: The specified password is not correct.");
			}
		}

		// Zero pad an integer to ensure high bit is zero (positive number in ASN.1)
		private static byte[] AddSignByte(byte[] g)
		{
			byte[] p;
			byte[] t;
			// A first byte of 128 or more would read as negative in DER, so one zero byte is put
			// in front: {0x80,0x01} becomes {0x00,0x80,0x01}. g must be non-null and non-empty.
			if(g[0] >= 128)
			{
				// add a zero byte at array head
				p = new byte[g.Length+1];
				ArrayCopier.F(g, 0, p, 1, g.Length);
				t = p;
			}
			else
				t = g;

			return t;
		}

		// Adds a certificate bag with the certificate t to g.
		private static void AddCertificateBag(SubjectAltNameSequence g, Pkcs12Attribute p, NetworkAdapterHelper t)
		{
			// p is the shared localKeyID attribute for the new certificate and null for the issuer
			// chain certificates.
			CertificateBagChoice y = new CertificateBagChoice();
			y.BagId.ObjectId = "1.2.840.113549.1.9.22.1"; // x509Certificate
			y.BagValue.U = t;

			SafeBag aa = new SafeBag();
			aa.bagId.ObjectId = "1.2.840.113549.1.12.10.1.3"; // certBag
			aa.attributes.U = y;

			if(p != null) aa.attributeSet.Append(p);

			g.Append(aa); // SEQUENCE
		}

		// Computes the HMAC-SHA1 of g with a key derived from the password t and the salt p.
		private static byte[] ComputeMac(byte[] g, byte[] p, string t)
		{
			KeyDeriver y = new KeyDeriver();
			y.SetSalt(p);
			y.SetHashName("SHA1");
			y.SetPassword(t);

			byte[] aa;
			HashAlgorithm ab;
			byte[] ad;
			try
			{
				// A 20-byte HMAC-SHA1 key is derived with iteration count 1, independent of the
				// 2000 used for the bags. Any failure is reported as a wrong password with error
				// 222.
				aa = (byte[])y.DeriveKeyFilledThrees(1, 20); // Key
				ab = (HashAlgorithm)CryptoHelper.CreateKeyedHashAlgorithm("HMACSHA1");
				CryptoHelper.SetHashKey(ab as KeyedHashAlgorithm, aa);
				ad = (byte[])Asn1DigestReader.ComputeDigest<HashAlgorithm>(ab as KeyedHashAlgorithm, g, 13, 106);
			}
			catch(Exception)
			{
				throw new OpmlException(222, "The specified password is not correct.");
			}
			return ad; // HMAC
		}

		// Reads the next token of a distinguished name from g.
		private static string ReadToken(ByteBuffer2 g)
		{
			ByteBuffer2 p = new ByteBuffer2();

			// Three token kinds: a lone '=' or ',', a quoted run ending at the first unescaped
			// quote, and a bare run ending before the next unescaped ',' or '='. null comes back
			// when S() is 0 or a quote is never closed.
			g.Y();
			string y;
			if(g.S() == 0) y = null;
			else if(g.jL(0) == '=' || g.jL(0) == ',')
			{
				p.jX(g);
				p.N(0, 1);
				g.jO(1);
				y = p.Q();
			}
			else if(g.jL(0) == '"')
			{
				// A backslash skips the following character, so an escaped quote inside quotes
				// does not end the token.
				for(int t = 1; t < g.S(); t++)
				{
					if(g.jL(t) == '\\')
					{
						t++;
					}
					else if(g.jL(t) == '"')
					{
						p.jX(g);
						p.N(0, t + 1);
						g.jO(t + 1);

						return p.Q();
					}
				}
				y = null;
			}
			else
			{
				// A bare run with no separator after it takes all remaining input as the last
				// token.
				for(int t = 0; t < g.S(); t++)
				{
					if(g.jL(t) == '\\')
					{
						t++;
					}
					else if(g.jL(t) == ',' || g.jL(t) == '=')
					{
						p.jX(g);
						p.N(0, t);
						g.jO(t);
						return p.Q();
					}
				}

				p.jX(g);
				g.K();
				y = p.Q();
			}

			return y;
		}

		// Normalizes a distinguished name: renames "S" to "ST" and sorts the
		// name=value pairs by name, then by value.
		// Returns g unchanged if it cannot be parsed.
		public static string FormatSubjectName(string g)
		{
			string p = "";
			EntryList t;
			EntryList y;
			ByteBuffer2 aa;
			string ab;
			string ac;
			string ad;
			int ae;
			try
			{
				t = new EntryList(); // Names
				y = new EntryList(); // Values

				aa = new ByteBuffer2();

				// Tokens must come as name, '=', value, then ',' or the end; the first token out
				// of that order returns g unchanged.
				aa.i(g);
				while(aa.S() > 0)
				{
					ab = ReadToken(aa);
					if(EncryptingStream.AreDifferent<string, string>(ReadToken(aa), "=", 1003, 930))
					{
						return g;
					}

					ac = ReadToken(aa);
					DavLockEntry.AddAndGetIndex<EntryList, object>(t, ab, 'ʪ', 698);
					DavLockEntry.AddAndGetIndex<EntryList, object>(y, ac, '͞', 846);

					ad = ReadToken(aa);
					if(ad == null && aa.S() == 0)
					{
						break;
					}
					if(EncryptingStream.AreDifferent<string, string>(ad, ",", 974, 903))
					{
						return g;
					}
				}

				for(ae = 0; ae < t.GetCount(); ae++)
				{
					if(TripleDesHelper.MatchStrings<string, string>((string)t.PeekItem(ae), "S", 910, 956))
					{
						t.InsertAtIndex("ST", ae);
					}
				}

				// A bubble pass for each position moves the smallest remaining pair to ae,
				// swapping names and values together so they stay paired; 'O=b,CN=a' becomes
				// 'CN=a,O=b'.
				for(ae = 0; ae < t.GetCount(); ae++)
				{
					for(int af = (t.GetCount() - 1); af > ae; af--)
					{
						string ag = t.PeekItem(af - 1) as string;
						string ah = t.PeekItem(af) as string;

						string ai = y.PeekItem(af - 1) as string;
						string aj = y.PeekItem(af) as string;

						if(ServerEventBase.x<string, string>(ag, ah, '͠', 807) > 0 ||
						   (ServerEventBase.x<string, string>(ag, ah, 'ʃ', 708) == 0 && ServerEventBase.x<string, string>(ai, aj, '˩', 686) > 0))
						{
							t.InsertAtIndex(ah, af - 1);
							y.InsertAtIndex(aj, af - 1);
							t.InsertAtIndex(ag, af);
							y.InsertAtIndex(ai, af);
						}
					}
				}

				// Pairs are joined with a bare ',' and no spaces, unlike the ', ' of
				// FormatDistinguishedName.
				for(ae = 0; ae < t.GetCount(); ae++)
				{
					if(StringLengthHelper.J<string>(p, 307, 272) > 0)
						p = AtomFeed.ConcatValues<string, string>(p, ",", 449, 504);

					p = p + t.PeekItem(ae) + "=" + y.PeekItem(ae);
				}
			}
			catch(Exception)
			{
				// Any exception while parsing or sorting also falls back to the input text g.
				p = g;
			}

			return p;
		}

		// Checks whether the distinguished name g occurs in p, also with its components in reverse order.
		public static bool IsSubjectMatch(string g, string p)
		{
			// Fast path: g occurs in p exactly as written.
			if(CHTTPContextWrapper.IndexOfString<string, string>(p, g, 142, '¥') >= 0) return true;

			// Otherwise g is rebuilt with its components in reverse order. Characters go in at
			// position y of the current component, and each unquoted comma puts ', ' at the front
			// and starts a new component there, so 'CN=a, O=b' becomes 'O=b, CN=a'.
			TextBuilder2 t = new TextBuilder2();
			int y = 0; // Insert position of the current component
			bool aa = false; // If true, inside double quotation
			for(int ab = 0; ab < StringLengthHelper.J<string>(g, 340, 375); ab++)
			{
				char ac = TripleDesCore.GetCharAt<string>(g, ab, 295, 268);

				// Spaces at the start of a component are dropped and the separator is always ', ',
				// so 'CN=a,O=b' reversed also matches 'O=b, CN=a' in p.
				if(y == 0 && ac == ' ')
				{
					continue; // Skip leading spaces of a component.
				}
				else if(aa == false && ac == ',')
				{
					y = 0;
					t.InsertString(0, ", "); // Insert separator at the front.
				}
				else
				{
					if(ac == '"') aa = !aa;
					t.InsertChars(y++, new char[] {ac});
				}
			}

			// Plain IndexOf on p, which in .NET compares using the current culture.
			return p.IndexOf(t.ToText()) >= 0;
		}

		public static string MapSignatureAlgorithmName(string g)
		{
			string p;
			// A few signature OIDs get their own names here; everything else goes to MapOidToName,
			// which returns the OID text itself when nothing matches.
			if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.29", 293, 338)) // SHA1withRSA
			{
				p = "sha1RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.5", 471, 416)) // RSA/SHA1
			{
				p = "RSA_SHA1RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10040.4.3", 88, 47)) // SHA1withDSA
			{
				p = "DATA_STRUCTURE";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.4", 216, 175)) // MD5withRSA
			{
				p = "RSA_MD5";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10045.4.1", 581, 562)) // SHA1withECDSA
			{
				p = "ECDSA_SHA1";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10045.4.3.1", 171, 220)) // SHA224withECDSA
			{
				p = "ECDSA_SHA224";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10045.4.3.2", 194, 181)) // SHA256withECDSA
			{
				p = "ECDSA_SHA256";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10045.4.3.3", 808, 863)) // SHA384withECDSA
			{
				p = "ECDSA_SHA384";
			}
			else if(g.Equals("1.2.840.10045.4.3.4")) // SHA512withECDSA
			{
				p = "ECDSA_SHA512";
			}
			else
			{
				p = MapOidToName(g);
			}
			return p;
		}

		public static string MapOidToName(string g)
		{
			string p;
			// Exact comparisons are tried top to bottom and the first match wins, so the order of
			// branches matters when entries are added.
			if(XmlName.AreEqual<string, string>(g, "1.2.840.113549", 15, 120))
			{
				p = "RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1", 6, 113))
			{
				p = "PKCS";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.2", 374, 257))
			{
				p = "RSA_HASH";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.3", 544, 599))
			{
				p = "RSA_ENCRYPT";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1", 112, 7))
			{
				p = "PKCS_1";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.2", 109, 26))
			{
				p = "PKCS_2";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.3", 229, 146))
			{
				p = "PKCS_3";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.4", 518, 625))
			{
				p = "PKCS_4";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.5", 562, 581))
			{
				p = "PKCS_5";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.6", 747, 668))
			{
				p = "PKCS_6";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.7", 744, 671))
			{
				p = "PKCS_7";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.8", 959, 968))
			{
				p = "PKCS_8";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9", 572, 587))
			{
				p = "PKCS_9";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.10", 108, 27))
			{
				p = "PKCS_10";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.12", 738, 661))
			{
				p = "PKCS_12";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.2", 974, 953))
			{
				p = "RSA_MD2";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.3", 86, 33))
			{
				p = "RSA_MD4";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.4", 574, 585))
			{
				p = "RSA_MD5";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.1", 114, 5))
			{
				p = "RSA_RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.2", 64, 55))
			{
				p = "RSA_MD2RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.3", 874, 797))
			{
				p = "RSA_MD4RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.4", 256, 375))
			{
				p = "RSA_MD5RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.5", 762, 653))
			{
				p = "RSA_SHA1RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.6", 894, 777))
			{
				p = "RSA_SETOAEP_RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.11", 707, 692))
			{
				p = "RSA_SHA256RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.12", 357, 274))
			{
				p = "RSA_SHA384RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.13", 553, 606))
			{
				p = "RSA_SHA512RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.14", 503, 384))
			{
				p = "RSA_SHA224RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.3.1", 867, 788))
			{
				p = "RSA_DH";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.7.1", 921, 1006))
			{
				p = "RSA_data";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.7.2", 269, 378))
			{
				p = "RSA_signedData";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.7.3", 400, 487))
			{
				p = "RSA_envelopedData";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.7.4", 131, 244))
			{
				p = "RSA_signEnvData";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.7.5", 740, 659))
			{
				p = "RSA_digestedData";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.7.5", 131, 244))
			{
				p = "RSA_hashedData";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.7.6", 237, 154))
			{
				p = "RSA_encryptedData";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.1", 48, 71))
			{
				p = "RSA_emailAddr";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.2", 451, 436))
			{
				p = "RSA_unstructName";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.3", 961, 950))
			{
				p = "RSA_contentType";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.4", 698, 717))
			{
				p = "RSA_messageDigest";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.5", 478, 425))
			{
				p = "RSA_signingTime";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.6", 167, 208))
			{
				p = "RSA_counterSign";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.7", 768, 887))
			{
				p = "RSA_challengePwd";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.8", 780, 891))
			{
				p = "RSA_unstructAddr";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.9", 421, 466))
			{
				p = "RSA_extCertAttrs";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.15", 359, 272))
			{
				p = "RSA_SMIMECapabilities";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.9.15.1", 792, 879))
			{
				p = "RSA_preferSignedData";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.3.2", 185, 206))
			{
				p = "RSA_RC2CBC";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.3.4", 756, 643))
			{
				p = "RSA_RC4";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.3.7", 137, 254))
			{
				p = "RSA_DES_EDE3_CBC";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.3.9", 130, 245))
			{
				p = "RSA_RC5_CBCPad";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10046", 6, 113))
			{
				p = "ANSI_x942";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10046.2.1", 56, 79))
			{
				p = "ANSI_x942_DH";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10040", 129, 246))
			{
				p = "X957";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10040.4.1", 958, 969))
			{
				p = "X957_DSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.10040.4.3", 783, 888))
			{
				p = "DATA_STRUCTURE";
			}
			else if(XmlName.AreEqual<string, string>(g, "2.16.840.1.101.3.4.3.2", 267, 380))
			{
				p = "dsa-with-sha256";
			}
			else if(XmlName.AreEqual<string, string>(g, "2.5", 503, 384))
			{
				p = "DS";
			}
			else if(XmlName.AreEqual<string, string>(g, "2.5.8", 860, 811))
			{
				p = "DSALG";
			}
			else if(XmlName.AreEqual<string, string>(g, "2.5.8.1", 779, 892))
			{
				p = "DSALG_CRPT";
			}
			else if(XmlName.AreEqual<string, string>(g, "2.5.8.2", 580, 563))
			{
				p = "DSALG_HASH";
			}
			else if(XmlName.AreEqual<string, string>(g, "2.5.8.3", 750, 665))
			{
				p = "DSALG_SIGN";
			}
			else if(XmlName.AreEqual<string, string>(g, "2.5.8.1.1", 675, 724))
			{
				p = "DSALG_RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14", 664, 751))
			{
				p = "OIW";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2", 477, 426))
			{
				p = "OIWSEC";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.2", 344, 303))
			{
				p = "OIWSEC_md4RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.3", 827, 844))
			{
				p = "OIWSEC_md5RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.4", 856, 815))
			{
				p = "OIWSEC_md4RSA2";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.6", 1001, 926))
			{
				p = "OIWSEC_desECB";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.7", 501, 386))
			{
				p = "OIWSEC_desCBC";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.8", 926, 1001))
			{
				p = "OIWSEC_desOFB";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.9", 658, 741))
			{
				p = "OIWSEC_desCFB";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.10", 636, 523))
			{
				p = "OIWSEC_desMAC";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.11", 440, 463))
			{
				p = "OIWSEC_rsaSign";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.12", 610, 533))
			{
				p = "OIWSEC_dsa";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.13", 706, 693))
			{
				p = "OIWSEC_shaDSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.14", 511, 392))
			{
				p = "OIWSEC_mdc2RSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.15", 1005, 922))
			{
				p = "OIWSEC_shaRSA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.16", 473, 430))
			{
				p = "OIWSEC_dhCommMod";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.17", 348, 299))
			{
				p = "OIWSEC_desEDE";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.18", 589, 570))
			{
				p = "OIWSEC_sha";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.19", 367, 280))
			{
				p = "OIWSEC_mdc2";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.20", 770, 885))
			{
				p = "OIWSEC_dsaComm";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.21", 729, 686))
			{
				p = "OIWSEC_dsaCommSHA";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.22", 791, 864))
			{
				p = "OIWSEC_rsaXchg";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.23", 262, 369))
			{
				p = "OIWSEC_keyHashSeal";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.24", 343, 288))
			{
				p = "OIWSEC_md2RSASign";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.25", 2, 117))
			{
				p = "OIWSEC_md5RSASign";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.26", 806, 849))
			{
				p = "OIWSEC_sha1";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.27", 372, 259))
			{
				p = "OIWSEC_dsaSHA1";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.28", 993, 918))
			{
				p = "OIWSEC_dsaCommSHA1";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.3.2.29", 569, 590))
			{
				p = "OIWSEC_sha1RSASign";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.7.2", 615, 528))
			{
				p = "OIWDIR";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.7.2.1", 182, 193))
			{
				p = "OIWDIR_CRPT";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.3.14.7.2.2", 117, 2))
			{
				p = "OIWDIR_HASH";
			}
			else if(g.Equals("1.3.14.7.2.3"))
			{
				p = "OIWDIR_SIGN";
			}
			else if(g.Equals("1.3.14.7.2.2.1"))
			{
				p = "OIWDIR_md2";
			}
			else if(g.Equals("1.3.14.7.2.3.1"))
			{
				p = "OIWDIR_md2RSA";
			}
			else if(g.Equals("2.16.840.1.101.2.1"))
			{
				p = "INFOSEC";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.1"))
			{
				p = "INFOSEC_sdnsSignature";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.2"))
			{
				p = "INFOSEC_mosaicSignature";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.3"))
			{
				p = "INFOSEC_sdnsConfidentiality";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.4"))
			{
				p = "INFOSEC_mosaicConfidentiality";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.5"))
			{
				p = "INFOSEC_sdnsIntegrity";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.6"))
			{
				p = "INFOSEC_mosaicIntegrity";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.7"))
			{
				p = "INFOSEC_sdnsTokenProtection";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.8"))
			{
				p = "INFOSEC_mosaicTokenProtection";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.9"))
			{
				p = "INFOSEC_sdnsKeyManagement";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.10"))
			{
				p = "INFOSEC_mosaicKeyManagement";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.11"))
			{
				p = "INFOSEC_sdnsKMandSig";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.12"))
			{
				p = "INFOSEC_mosaicKMandSig";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.13"))
			{
				p = "INFOSEC_SuiteASignature";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.14"))
			{
				p = "INFOSEC_SuiteAConfidentiality";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.15"))
			{
				p = "INFOSEC_SuiteAIntegrity";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.16"))
			{
				p = "INFOSEC_SuiteATokenProtection";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.17"))
			{
				p = "INFOSEC_SuiteAKeyManagement";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.18"))
			{
				p = "INFOSEC_SuiteAKMandSig";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.19"))
			{
				p = "INFOSEC_mosaicUpdatedSig";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.20"))
			{
				p = "INFOSEC_mosaicKMandUpdSig";
			}
			else if(g.Equals("2.16.840.1.101.2.1.1.21"))
			{
				p = "INFOSEC_mosaicUpdatedInteg";
			}
			else
			{
				// Unknown OIDs come back unchanged, so a non-null g always yields non-null text.
				p = g; // OID in string
			}
			return p;
		}

		// Writes RSAParameters as PEM text.
		public static string ExportRsaPublicPem(RSAParameters g)
		{
			// Passes true for PEM output. The label follows EncodeRsaKey's private test, so
			// parameters holding D, or both primes, come out as RSA PRIVATE KEY text.
			return PemEncodingHelper.DecodeDefaultText(EncodeRsaKey(g, true));
		}

		public static byte[] EncodeRsaKey(RSAParameters g, bool p)
		{
			BerCodec t = new BerCodec();
			t.BeginSequence();

			// Determine whether the key is private.
			bool y = (g.D != null && g.D.Length > 0) || ((g.P != null && g.P.Length > 0) && (g.Q != null && g.Q.Length > 0));
			// Private when D is present, or when P and Q both are; this choice adds the leading
			// version 0 and picks the PEM label.
			if(y)
				t.WriteInteger(0);
			// Each field is written only when non-empty and never as a placeholder. The written
			// order is Modulus, Exponent, D, P, Q, DP, DQ, InverseQ, minus any missing ones.
			if(g.Modulus != null && g.Modulus.Length > 0)
				t.WriteIntegerBytesValue(g.Modulus);
			if(g.Exponent != null && g.Exponent.Length > 0)
				t.WriteIntegerBytesValue(g.Exponent);
			if(g.D != null && g.D.Length > 0)
				t.WriteIntegerBytesValue(g.D);
			if(g.P != null && g.P.Length > 0)
				t.WriteIntegerBytesValue(g.P);
			if(g.Q != null && g.Q.Length > 0)
				t.WriteIntegerBytesValue(g.Q);
			if(g.DP != null && g.DP.Length > 0)
				t.WriteIntegerBytesValue(g.DP);
			if(g.DQ != null && g.DQ.Length > 0)
				t.WriteIntegerBytesValue(g.DQ);
			if(g.InverseQ != null && g.InverseQ.Length > 0)
				t.WriteIntegerBytesValue(g.InverseQ);

			// Encode with PEM if requested.
			byte[] aa;
			if(p)
				aa = PemEncodingHelper.z(t.GetEncodedBytes(), "RSA " + (y ? "PRIVATE" : "PUBLIC") + " KEY");
			else
				aa = t.GetEncodedBytes();

			return aa;
		}

		// Writes DSAParameters as PEM text.
		public static string ExportDsaPublicPem(DSAParameters g)
		{
			return PemEncodingHelper.DecodeDefaultText(EncodeDsaKey(g, true));
		}

		public static byte[] EncodeDsaKey(DSAParameters g, bool p)
		{
			BerCodec t = new BerCodec();
			t.BeginSequence();

			// Determine whether the key is private.
			bool y = ((g.X != null && g.X.Length > 0));
			// Private only when X is non-empty; fields follow as version, P, Q, G, Y, X, leaving
			// out empty ones.
			if(y)
				t.WriteInteger(0);

			if(g.P != null && g.P.Length > 0)
				t.WriteIntegerBytesValue(g.P);
			if(g.Q != null && g.Q.Length > 0)
				t.WriteIntegerBytesValue(g.Q);
			if(g.G != null && g.G.Length > 0)
				t.WriteIntegerBytesValue(g.G);
			if(g.Y != null && g.Y.Length > 0)
				t.WriteIntegerBytesValue(g.Y);
			if(g.X != null && g.X.Length > 0)
				t.WriteIntegerBytesValue(g.X);

			// Encode with PEM if requested.
			byte[] aa;
			if(p)
				aa = PemEncodingHelper.z(t.GetEncodedBytes(), "DSA " + (y ? "PRIVATE" : "PUBLIC") + " KEY");
			else
				aa = t.GetEncodedBytes();

			return aa;
		}

		// Writes an RSA key as a PKCS#8 private key or a public key info in PEM format.
		public static string ExportRsaPkcs8Pem(RSAParameters g)
		{
			BerCodec p = new BerCodec();
			p.BeginSequence();
			// Determine whether the key is private.
			bool t = ((g.D != null && g.D.Length > 0)) || ((g.P != null && g.P.Length > 0) && (g.Q != null && g.Q.Length > 0));
			// Only a private key gets the leading version 0; then come the rsaEncryption
			// AlgorithmIdentifier with NULL parameters and the key bytes from EncodeRsaKey.
			if(t)
				p.WriteInteger(0);

			byte[] y = EncodeRsaKey(g, false);

			BerCodec aa = new BerCodec();
			aa.BeginSequence();
			aa.WriteObjectIdentifier("1.2.840.113549.1.1.1");
			aa.WriteNullValue();
			p.WriteDecoderContent(aa);
			// Set the key.
			if(t)
				p.WriteBytesWithTag(y, 4);
			else
				p.WriteUnsignedBytes(y, 3);

			return PemEncodingHelper.DecodeDefaultText(PemEncodingHelper.z(p.GetEncodedBytes(), t ? "PRIVATE KEY" : "PUBLIC KEY"));
		}

		// Writes a DSA key as a PKCS#8 private key or a public key info in PEM format.
		public static string ExportDsaPkcs8Pem(DSAParameters g)
		{
			BerCodec p = new BerCodec();
			p.BeginSequence();

			// Determine whether the key is private.
			bool t = ((g.X != null && g.X.Length > 0));
			if(t)
				p.WriteInteger(0);

			BerCodec y = new BerCodec();
			y.BeginSequence();
			y.WriteObjectIdentifier("1.2.840.10040.4.1");
			// P, Q and G form the DSA parameters inside the AlgorithmIdentifier and are written
			// whether or not the key is private.
			BerCodec aa = new BerCodec();
			aa.BeginSequence();
			aa.WriteIntegerBytesValue(g.P);
			aa.WriteIntegerBytesValue(g.Q);
			aa.WriteIntegerBytesValue(g.G);
			y.WriteDecoderContent(aa);
			p.WriteDecoderContent(y);
			// Set the key.
			if(t)
			{
				// Only the single INTEGER X, or Y for a public key, is wrapped, not a full key
				// structure.
				BerCodec ab = new BerCodec();
				ab.WriteIntegerBytesValue(g.X);
				p.WriteBytesWithTag(ab.GetEncodedBytes(), 4);
			}
			else
			{
				BerCodec ab = new BerCodec();
				ab.WriteIntegerBytesValue(g.Y);
				p.WriteUnsignedBytes(ab.GetEncodedBytes(), 3);
			}

			return PemEncodingHelper.DecodeDefaultText(PemEncodingHelper.z(p.GetEncodedBytes(), t ? "PRIVATE KEY" : "PUBLIC KEY"));
		}

		// Parses a comma separated list of subject alternative names such as "dns:host,email:address".
		public static SubjectAltNameSequence ParseSubjectAltNames(string g)
		{
			SubjectAltNameSequence p = new SubjectAltNameSequence();
			// Separate by commas.
			string[] t = (string[])PemEncodingHelper.SplitString(g, ",");

			for(int y = 0; y < t.Length; y++)
			{
				string aa = t[y];
				string ab;
				string ac;
				int ad;
				SubjectAltName ae;
				// Separates the key value.
				int af = EntryAttributes.T<string>(aa, ':', 103, '~');
				// af must be above 0 and below the length of aa. The part before it, lower-cased,
				// is the type and the part after it the value, so 'dns:host' gives type dns and
				// value host.
				if(af <= 0 || af >= StringLengthHelper.J<string>(aa, 303, 268))
				{
					throw new OpmlException("Bad format in SubjectAltNames");
				}
				ab = LocalFileTransfer.ToLowerText<string>(PemEncodingHelper.SubstringRange(aa, 0, af), 76, '@');
				ac = PemEncodingHelper.SubstringFrom(aa, af + 1);
				ad = 0;
				ae = new SubjectAltName();
				ae.NameText = ac;

				// Convert the key string to an integer.
				if(TripleDesHelper.MatchStrings<string, string>(ab, "email", 543, 556))
				{
					ad = 1;
				}
				else if(TripleDesHelper.MatchStrings<string, string>(ab, "uri", 1011, 960))
				{
					ad = 6;
				}
				else if(TripleDesHelper.MatchStrings<string, string>(ab, "dns", 227, 208))
				{
					ad = 2;
				}
				else if(TripleDesHelper.MatchStrings<string, string>(ab, "rid", 205, 254))
				{
					ad = 8;
				}
				else if(TripleDesHelper.MatchStrings<string, string>(ab, "ip", 216, 235))
				{
					ad = 7;
				}
				else if(TripleDesHelper.MatchStrings<string, string>(ab, "dirname", 476, 495))
				{
					ad = 4;
					throw new OpmlException(AtomFeed.ConcatValues<string, string>(ab, " not supported.", 435, 394));
				}
				else if(TripleDesHelper.MatchStrings<string, string>(ab, "othername", 691, 640))
				{
					throw new OpmlException(AtomFeed.ConcatValues<string, string>(ab, " not supported.", 550, 543));
				}
				else
					throw new OpmlException(ab + " not supported.");
				((Asn1Reader)ae).SetTag(ad | 128);
				p.Append(ae);
			}
			return p;
		}

		// Converts encoded subject alternative names to a comma separated list such as "email:...,dns:...".
		public static string FormatSubjectAltNames(byte[] g)
		{
			// A leading tag 4 means the sequence is wrapped in an OCTET STRING, so it is unwrapped
			// first; both the wrapped and the bare form are accepted.
			if(g[0] == 4)
			{
				Asn1BytesReader p = new Asn1BytesReader();
				p.ReadRequired(g);
				g = p.Data;
			}
			SubjectAltNameSequence t = new SubjectAltNameSequence();
			t.ReadRequired(g);

			string y = "";
			for(int aa = 0; aa < t.Count(); aa++)
			{
				SubjectAltName ab = (SubjectAltName)t.GetAt(aa);
				// Entries with null NameText add nothing. The comma goes in before the prefix, so
				// a type 0 entry adds its text with no prefix. Any type outside 0, 1, 2, 4, 6, 7
				// and 8 throws.
				if(ab.NameText != null)
				{
					if(StringLengthHelper.J<string>(y, 251, 216) > 0) y = AtomFeed.ConcatValues<string, string>(y, ",", 310, 271);

					switch(ab.NameType)
					{
					case 0:
						break;
					case 1:
						y = AtomFeed.ConcatValues<string, string>(y, "email:", 292, 285);
						break;
					case 2:
						y = AtomFeed.ConcatValues<string, string>(y, "dns:", 36, 29);
						break;
					case 4:
						y = AtomFeed.ConcatValues<string, string>(y, "dirname:", 569, 512);
						break;
					case 6:
						y = AtomFeed.ConcatValues<string, string>(y, "uri:", 132, 189);
						break;
					case 7:
						y = AtomFeed.ConcatValues<string, string>(y, "ip:", 237, 212);
						break;
					case 8:
						y = AtomFeed.ConcatValues<string, string>(y, "rid:", 981, 1004);
						break;
					default:
						throw new OpmlException("SubjectAltName type is not supported.");
					}
					y = y + ab.NameText;
				}
			}

			return y;
		}

		// Determines the bit length of a key number, rounded up to a multiple of 8.
		public static int GetKeySizeInBits(byte[] g)
		{
			int p = (new BigNumber2(g)).O();
			// Rounds up to a whole byte's worth of bits: p = 1021 gives (1021+7)/8*8 = 1024, while
			// 1024 stays 1024.
			int t = (p + 7) / 8 * 8;
			return t;
		}

		// Determines the bit length of the public key g.
		// Returns 0 for unsupported key types.
		public static int GetPublicKeyBits(SubjectPublicKeyElement g)
		{
			object p = g.KeyCodec;

			int t;
			// RSA keys are sized by the modulus (LeftItem) and DSA keys by the single integer in
			// the key bits. EC keys, stored with Asn1IPAddressReader, give 0.
			if(p is TwoIntegerSequence)
			{
				t = GetKeySizeInBits(((Asn1Reader)((TwoIntegerSequence)p).LeftItem).Data);
			}
			else if(p is Asn1StatusWriter)
			{
				t = GetKeySizeInBits(((Asn1Reader)(Asn1StatusWriter)p).Data);
			}
			else
			{
				t = 0;
			}

			return t;
		}

		// Returns the key algorithm name of a public key: RSA_RSA, X957_DSA or IdEcPublicKey.
		public static string GetPublicKeyAlgorithmName(SubjectPublicKeyElement g)
		{
			string p = g.AlgorithmHeader.X.ObjectId;

			string t;
			// Unknown OIDs give empty text rather than an error.
			if(XmlName.AreEqual<string, string>(p, "1.2.840.113549.1.1.1", 969, 958)) // RSA
			{
				t = "RSA_RSA";
			}
			else if(XmlName.AreEqual<string, string>(p, "1.2.840.10040.4.1", 897, 1014)) // DSA
			{
				t = "X957_DSA";
			}
			else if(XmlName.AreEqual<string, string>(p, "1.2.840.10045.2.1", 214, 161)) // EC
			{
				t = "IdEcPublicKey";
			}
			else
			{
				t = "";
			}

			return t;
		}

		// Gets a public key object from the key info g.
		// Does not check the validity period.
		public static KeyData2 ValidatePublicKey(SubjectPublicKeyElement g)
		{
			IKeyProvider p = null;
			object t = g.KeyCodec;
			object y;

			// RSA
			if(t is TwoIntegerSequence)
			{
				try
				{
					y = CharConverter.K("RSA");
					// LeftItem is the modulus and RightItem the exponent, both read with sign 1.
					BigNumber2 aa = new BigNumber2(1, ((Asn1Reader)((TwoIntegerSequence)t).LeftItem).Data);
					BigNumber2 ab = new BigNumber2(1, ((Asn1Reader)((TwoIntegerSequence)t).RightItem).Data);
					p = ((CharConverter)y).M(new RsaPublicParams(aa, ab));
				}
				catch(Exception)
				{
					// Any failure building the key collapses into error 280 with a generic
					// message, and the inner exception is not passed on.
					throw new OpmlException(280, "Could not validate key data.");
				}
			}
			// DSA
			else if(t is Asn1StatusWriter)
			{
				try
				{
					VersionedDataSequence ad = new VersionedDataSequence();
					// The DSA domain parameters come from the algorithm header: Head is P, Middle
					// is Q and Tail is G, as written by CreateCertificate.
					ad.ReadRequired(g.AlgorithmHeader.F.GetBytes());
					BigNumber2 ae = new BigNumber2(1, ((Asn1Reader)(Asn1StatusWriter)t).Data);
					BigNumber2 ag = new BigNumber2(1, ((Asn1Reader)ad.Head).Data);
					BigNumber2 ah = new BigNumber2(1, ((Asn1Reader)ad.Middle).Data);
					BigNumber2 aj = new BigNumber2(1, ((Asn1Reader)ad.Tail).Data);
					object ak = new DsaPublicKeySpec(ae, ag, ah, aj);
					y = CharConverter.K("DSA");
					p = (y as CharConverter).M(ak as KeySpecBase);
				}
				catch(Exception)
				{
					throw new OpmlException(280, "Could not validate key data.");
				}
			}
			// EC
			else if(t is Asn1IPAddressReader)
			{
				try
				{
					// The algorithm header must carry the curve OID; a header of another type
					// fails the cast and is reported as error 280.
					string am = ((Asn1ObjectIdReader)g.AlgorithmHeader.F).ObjectId;
					object an = MatchAt.N(am);
					object ao = MatchAt.r(((Asn1Reader)t).Data, am);
					object ap = new EcPublicKeySpec((EcPoint)ao, (EcDomainParameters)an);
					y = CharConverter.K("EC");
					p = (y as CharConverter).M(ap as KeySpecBase);
				}
				catch(Exception)
				{
					throw new OpmlException(280, "Could not validate key data.");
				}
			}
			else
				throw new OpmlException(280, "Unrecognized public key format.");

			return (KeyData2)p;
		}

		// Convert a public key to PEM format.
		public static string ExportPublicKeyPem(SubjectPublicKeyElement g)
		{
			// The whole key info is wrapped under the RSA or DSA label. EC and unknown algorithms
			// get no PEM wrapping, and their DER bytes are turned straight into text.
			byte[] p = g.GetBytes();
			string t = g.AlgorithmHeader.X.ObjectId;

			if(XmlName.AreEqual<string, string>(t, "1.2.840.113549.1.1.1", 0, 119)) // RSA
			{
				p = PemEncodingHelper.z(p, "RSA PUBLIC KEY");
			}
			else if(XmlName.AreEqual<string, string>(t, "1.2.840.10040.4.1", 825, 846)) // DSA
			{
				p = PemEncodingHelper.z(p, "DSA PUBLIC KEY");
			}

			return PemEncodingHelper.DecodeDefaultText(p);
		}

		// Reads the extension requests from the attributes of a CSR.
		// g: Attributes.
		// Returns: The extensions.
		public static SubjectAltNameSequence ParseAttributes(SetOfWriter g)
		{
			SubjectAltNameSequence p = new SubjectAltNameSequence();

			for(int t = 0; t < g.Count(); t++)
			{
				SignedDataEncoder2 y = (SignedDataEncoder2)g.GetAt(t);

				string aa = y.algorithm.ObjectId;
				// Only the extensionRequest attribute is read; every other CSR attribute is
				// skipped.
				if(!XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.9.14", 49, 70))
				{
					continue;
				}

				// Only the first value in the attribute's set is used.
				object ab = y.encryptedData.GetAt(0);

				BerCodec ac = new BerCodec(((Asn1Reader)ab).Data);
				int ad = 0;

				BerCodec ae = null;

				// Extensions are read by index until OpenSubAt throws, which is how the end of the
				// list is detected. Each gives its OID and the raw element at index 1, with the
				// critical flag left unset.
				while(true)
				{
					try
					{
						ae = ac.OpenSubAt(ad);
					}
					catch(Exception)
					{
						break;
					}

					string ah = ae.ReadOidStringAt(0);
					BerCodec aj = ae.OpenSubAt(1);

					PolicySequence ak = new PolicySequence();
					ak.NameField.ObjectId = ah;
					ak.PolicyField.Data = aj.Buffer;
					ak.ChainField.IsValid = false;

					p.Append(ak);
					ad++;
				}
			}
			return p;
		}

		// Converts extensions to a list of BinaryAttachment objects.
		// g: Extensions.
		// Returns: The list.
		public static EntryList ConvertAttributes(SubjectAltNameSequence g)
		{
			EntryList p = new EntryList();

			for(int t = 0; t < g.Count(); t++)
			{
				PolicySequence y = (PolicySequence)g.GetAt(t);

				// The flag is true only when the BOOLEAN is present and its first byte is
				// non-zero, the reverse of CreateCertificate writing 0xff for IsInline().
				DavLockEntry.AddAndGetIndex<EntryList, object>(p, new BinaryAttachment(y.NameField.ObjectId, y.PolicyField.Data, y.ChainField.ReadIsValid() && y.ChainField.Data[0] != 0), 'ɤ', 628);
			}
			return p;
		}

		// Reads the whole file g. Returns an empty array if the file does not exist.
		public static byte[] ReadFileAsDer(string g)
		{
			FileNode p = new FileNode(g); // file
			if(!p.b()) return SessionBase.v;

			ByteBuffer3 t = new ByteBuffer3();
			// Reads in 64 KB chunks into a growing buffer, so the length need not be known in
			// advance, unlike ReadFileBytes.
			byte[] y = new byte[65536]; // 64 kB

			int aa = 0;
			FileStreamReader ab = null; // stream
			try
			{
				ab = new FileStreamReader(p);
				while((aa = ab.Read(y)) > 0)
					t.j(y, 0, aa);

				// On success Close runs here and again in finally; the finally's empty catch
				// absorbs any error from that second call.
				ab.Close();
			}
			catch(Exception)
			{
				// Any read failure, not only an IOException, becomes error 305.
				throw new OpmlException(305, MessageBuilder.M<string, string, string>("Could not read file (", p.d(), ").", 532, 'ɵ'));
			}
			finally
			{
				if(ab != null)
				{
					try
					{
						ab.Close(); // close
					}
					catch(Exception)
					{
					}
				}
			}

			return t.r();
		}

		// Loads a CSR from the file path g, or from g as PEM or DER text, and verifies its signature.
		// p: If not empty, p[0] receives a text description of the CSR.
		public static Certificate ParseCertificateRequest(string g, string[] p)
		{
			Certificate t = null;
			string aa;
			string ab;
			string ac;
			string ad;
			byte[] ae;
			int ag, ah;
			string aj;
			VersionedDataSequence ak;
			// If g names an existing file, its contents replace g as single-byte text; otherwise g
			// is taken as the CSR text itself.
			if(new FileNode(g).b())
			{
				try
				{
					g = PemEncodingHelper.DecodeAsciiOrLatin1(ReadFileAsDer(g));
				}
				catch(Exception at)
				{
					throw new OpmlException(303, MessageBuilder.M<string, string, string>("Failed to open CSR file.(error: ", OpmlException.GetErrorText(at), ")", 357, 'Ą'));
				}
			}
			// PEM
			aa = "-----BEGIN NEW CERTIFICATE REQUEST-----";
			ab = "-----END NEW CERTIFICATE REQUEST-----";
			ac = "-----BEGIN CERTIFICATE REQUEST-----";
			ad = "-----END CERTIFICATE REQUEST-----";
			ae = null;
			// The NEW CERTIFICATE REQUEST markers are tried before the plain ones. Between the
			// markers, the text is trimmed and every CR and LF removed before Base64 decoding.
			if(TripleDesHelper.MatchStrings<string, string>(g, aa, 26, 43))
			{
				ag = CHTTPContextWrapper.IndexOfString<string, string>(g, aa, 454, 'ǭ') + StringLengthHelper.J<string>(aa, 323, 352);
				ah = CHTTPContextWrapper.IndexOfString<string, string>(g, ab, 882, '͙');
				// An END position before the end of the BEGIN marker is rejected with error 0.
				if(ah < ag)
				{
					throw new OpmlException(0, MessageBuilder.M<string, string, string>("Cannot find \"", ab, "\" in the CSR string.", 190, 'ß'));
				}
				aj = PemEncodingHelper.SubstringRange(g, ag, ah);
				aj = MessageBuilder.M<string, string, string>(MessageBuilder.M<string, string, string>(CHTTPContextWrapper.TrimString<string>(aj, 'Ɨ', 446), "\r", "", 702, '˜'), "\n", "", 396, 'Ǯ');
				ae = PemEncodingHelper.DecodeBase64Text(aj);
			}
			// PEM(newer "CERTIFICATE REQUEST")
			else if(TripleDesHelper.MatchStrings<string, string>(g, ac, 769, 816))
			{
				ag = CHTTPContextWrapper.IndexOfString<string, string>(g, ac, 653, 'ʦ') + StringLengthHelper.J<string>(ac, 159, 188);
				ah = CHTTPContextWrapper.IndexOfString<string, string>(g, ad, 515, 'Ȩ');
				if(ah < ag)
				{
					throw new OpmlException(0, MessageBuilder.M<string, string, string>("Cannot find \"", ad, "\" in the CSR string.", 493, 'ƌ'));
				}
				aj = PemEncodingHelper.SubstringRange(g, ag, ah);
				aj = MessageBuilder.M<string, string, string>(MessageBuilder.M<string, string, string>(CHTTPContextWrapper.TrimString<string>(aj, 'ħ', 270), "\r", "", 892, '̞'), "\n", "", 727, 'ʵ');
				ae = PemEncodingHelper.DecodeBase64Text(aj);
			}
			else
			{
				// Without markers the text is taken as raw DER and turned back into bytes with the
				// same single-byte mapping used when the file was read.
				ae = PemEncodingHelper.EncodeAsciiOrLatin1Bytes(g);
			}

			ak = new VersionedDataSequence();
			try
			{
				// The whole request is parsed first, so malformed input fails with a parse error
				// before any signature work.
				ak.ReadRequired(ae);
			}
			catch(Exception au)
			{
				throw new OpmlException(0, MessageBuilder.M<string, string, string>("Failed to parse CSR ASN.1 data.(error: ", OpmlException.GetErrorText(au), ")", 482, 'ƃ'));
			}

			try
			{
				BerCodec al = new BerCodec(ae);
				byte[] am = al.ReadContentAt(0);
				al = new BerCodec(am);
				al.SeekToIndex(1);
				// an is the prefix of the first element's content up to the position reached after
				// SeekToIndex(1); that prefix is the data checked against the signature.
				byte[] an = PemEncodingHelper.CopySegment(am, 0, al.GetPosition());
				// Only RSA and DSA requests can pass. BuildPublicKeyObject throws for other key
				// types, and MapSignatureHashName knows only DSA and RSA signature OIDs.
				if(!CryptoHelper.VerifySignature(BuildPublicKeyObject(ak.PrimaryBlock.O), CryptoHelper.StripLeadingZero(ak.TrailerBlock.Data), an, MapSignatureHashName(ak.SecondaryBlock.X.ObjectId)))
					throw new Exception("Verify Failed.");
			}
			catch(Exception av)
			{
				throw new OpmlException(0, MessageBuilder.M<string, string, string>("Failed to verify CSR signature.(error: ", OpmlException.GetErrorText(av), ")", 555, 'Ɋ'));
			}

			// Convert to new object.
			t = new Certificate(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(ExportPublicKeyPem(ak.PrimaryBlock.O)));
			t.r().a(true);
			t.r().X("" + ak.PrimaryBlock.J.IntegerValue);
			t.r().b(MapSignatureAlgorithmName(ak.SecondaryBlock.X.ObjectId));
			t.r().l(FormatDistinguishedName(ak.PrimaryBlock.i.Q));
			t.r().P(ConvertAttributes(ParseAttributes(ak.PrimaryBlock.r)));

			if(p != null && p.Length > 0)
			{
				string[] ai = new string[6];
				// {0} to {5} are placeholders, replaced in the last step after the Certificate
				// fields are filled.
				ai[0] = "Certificate Request:\n    Data:\n        Version: {0} (0x{1})\n        Subject: {2}\n        Subject Public Key Info:\n            Public Key Algorithm: {3}\n                Public-Key: ({4} bit)\n";
				ai[1] = FormatPublicKeyText(ak.PrimaryBlock.O, "                ", 16, "\n");
				ai[2] = "        Attributes:\n";
				ai[3] = FormatHexBytes(ak.PrimaryBlock.r.Data, "            ", ":", false, 16, "\n");
				ai[4] = "    Signature Algorithm: {5}\n";
				ai[5] = FormatHexBytes(ak.TrailerBlock.Data, "         ", ":", false, 16, "\n");
				
				string u702 = string.Concat(ai);
				// The description shows the version twice, as t.Jr() text and as hex of the raw
				// version integer, and puts each OID in parentheses after its name.
				p[0] = u702.Replace("{0}", t.Jr()).Replace("{1}", PemEncodingHelper.FormatIntHex(ak.PrimaryBlock.J.IntegerValue)).Replace("{2}", t.qV()).Replace("{3}", t.qb() + " (" + ak.PrimaryBlock.O.AlgorithmHeader.X.ObjectId + ")").Replace("{4}", string.Concat(t.qX(), "")).Replace("{5}", t.Ji() + " (" + ak.SecondaryBlock.X.ObjectId + ")");
			}

			return t;
		}

		// Formats g as hex bytes in the style of the openssl command line tools.
		// p: Line prefix.
		// t: Separator after each byte.
		// y: Upper case letters.
		// aa: Bytes per line.
		// ab: Line break.
		public static string FormatHexBytes(byte[] g, string p, string t, bool y, int aa, string ab)
		{
			StringBuilder ac = new StringBuilder();
			int ad = 0;

			// Shows whether the letters are in uppercase.
			char[] ae = y ? new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' } : new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };

			// Line break after every aa bytes.
			while(ad < g.Length)
			{
				// Each line starts with p, and each byte becomes two hex digits followed by t. ab
				// follows every aa bytes except after the last, and one final ab is always added.
				// {0x0a,0xff} with ':' and aa=16 gives p + '0a:ff:' + ab. An empty array gives
				// just ab, and aa must not be 0.
				if(ad % aa == 0)
				{
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(ac, p, '˃', 723);
				}

				// High 4 bits.
				CharAppender.D<StringBuilder>(ac, ae[(g[ad] & 240) >> 4], 'ț', 635);
				// Low 4 bits.
				CharAppender.D<StringBuilder>(ac, ae[g[ad] & 15], 'f', 6);

				ChaCha20Poly1305Cipher.M<string, StringBuilder>(ac, t, 'ϸ', 1000);

				ad++;
				if((ad % aa == 0) && ad < g.Length)
				{
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(ac, ab, 'Π', 944);
				}
			}

			ac.Append(ab);
			return ac.ToString();
		}

		// Formats a public key in the style of the openssl command line tools.
		// g: The public key.
		// p: Line prefix.
		// t: Bytes per line.
		// y: Line break.
		public static string FormatPublicKeyText(SubjectPublicKeyElement g, string p, int t, string y)
		{
			StringBuilder aa = new StringBuilder();

			object ab = g.KeyCodec;
			BigNumber2 ac;
			VersionedDataSequence ae;
			if(ab is TwoIntegerSequence)
			{
				try
				{
					// RSA prints the modulus as a hex block, then the exponent on one line with
					// its hex form in parentheses.
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, AtomFeed.ConcatValues<string, string>(p, "Modulus:\n", 826, 771), 'Ⱥ', 554);
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, FormatHexBytes(((Asn1Reader)((TwoIntegerSequence)ab).LeftItem).Data, AtomFeed.ConcatValues<string, string>(p, "    ", 223, 230), ":", false, t, y), 'X', 72);

					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, AtomFeed.ConcatValues<string, string>(p, "Exponent: ", 117, 76), '˲', 738);
					ac = new BigNumber2(1, ((Asn1Reader)((TwoIntegerSequence)ab).RightItem).Data);
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, NumberBlock.JoinPair<object, object>((object)ac.a(), " (0x", 910, 971), 'ɛ', 587);
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, PemEncodingHelper.FormatIntHex(ac.a()), '˪', 762);
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, ")\n", '΅', 917);
				}
				catch(Exception)
				{
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, AtomFeed.ConcatValues<string, string>(p, "Error!!!", 509, 452), 'τ', 980);
				}
			}
			else if(ab is Asn1StatusWriter)
			{
				try
				{
					ae = new VersionedDataSequence();
					// DSA reads P, Q and G from the algorithm header and prints the public integer
					// first, then each parameter as its own hex block.
					ae.ReadRequired(g.AlgorithmHeader.F.GetBytes());

					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, AtomFeed.ConcatValues<string, string>(p, "pub:\n", 261, 316), 'ʭ', 701);
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, FormatHexBytes(((Asn1Reader)(Asn1StatusWriter)ab).Data, AtomFeed.ConcatValues<string, string>(p, "    ", 4, 61), ":", false, t, y), '\u0378', 872);

					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, AtomFeed.ConcatValues<string, string>(p, "P:\n", 614, 607), 'ʐ', 640);
					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, FormatHexBytes(((Asn1Reader)ae.Head).Data, AtomFeed.ConcatValues<string, string>(p, "    ", 745, 720), ":", false, t, y), 'Ȱ', 544);

					ChaCha20Poly1305Cipher.M<string, StringBuilder>(aa, AtomFeed.ConcatValues<string, string>(p, "Q:\n", 12, 53), 'Ǩ', 504);
					aa.Append(FormatHexBytes(((Asn1Reader)ae.Middle).Data, AtomFeed.ConcatValues<string, string>(p, "    ", 482, 475), ":", false, t, y));

					aa.Append(p + "G:\n");
					aa.Append(FormatHexBytes(((Asn1Reader)ae.Tail).Data, p + "    ", ":", false, t, y));
				}
				catch(Exception)
				{
					aa.Append(p + "Error!!!");
				}
			}
			else
			{
				// Other codecs, such as EC, dump the raw key bytes at a fixed 16 per line with
				// '\n', ignoring t and y.
				aa.Append(p + "Data:\n");
				aa.Append(FormatHexBytes(((Asn1Reader)ab).Data, p + "    ", ":", false, 16, "\n"));
			}

			return aa.ToString();
		}

		// Turns the public key g into RSAParameters or DSAParameters.
		public static object BuildPublicKeyObject(SubjectPublicKeyElement g)
		{
			object p = g.KeyCodec;
			VersionedDataSequence ad;
			object ac;
			// RSA and DSA only; the result is a boxed RSAParameters or DSAParameters holding the
			// INTEGER bytes exactly as decoded, without padding.
			if(p is TwoIntegerSequence)
			{
				try
				{
					ac = new RSAParameters() { Modulus = ((Asn1Reader)((TwoIntegerSequence)p).LeftItem).Data, Exponent = ((Asn1Reader)((TwoIntegerSequence)p).RightItem).Data };
				}
				catch(Exception)
				{
					throw new OpmlException(0, "Failed to parse RSA public key.");
				}
			}
			else if(p is Asn1StatusWriter)
			{
				try
				{
					ad = new VersionedDataSequence();
					ad.ReadRequired(g.AlgorithmHeader.F.GetBytes());
					ac = new DSAParameters() { Y = ((Asn1Reader)(Asn1StatusWriter)p).Data, P = ((Asn1Reader)ad.Head).Data, Q = ((Asn1Reader)ad.Middle).Data, G = ((Asn1Reader)ad.Tail).Data };
				}
				catch(Exception)
				{
					throw new OpmlException(0, "Failed to parse DSA public key.");
				}
			}
			else
			{
				throw new OpmlException(0, "Failed to parse public key.");
			}

			return ac;
		}

		// Determine the hash algorithm of the CSR signature algorithm g.
		public static string MapSignatureHashName(string g)
		{
			// Unlike GetRsaHashName, this also accepts DSA OIDs, and an unknown OID throws
			// OpmlException error 0 instead of CryptographicException.
			if(XmlName.AreEqual<string, string>(g, "1.2.840.10040.4.3", 601, 558)) // DSA with SHA1
			{
				return "SHA1";
			}
			else if(XmlName.AreEqual<string, string>(g, "2.16.840.1.101.3.4.3.2", 346, 301)) // DSA with SHA256
			{
				return "SHA256";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.5", 296, 351)) // RSA with SHA1
			{
				return "SHA1";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.11", 343, 288)) // RSA with SHA256
			{
				return "SHA256";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.12", 518, 625)) // RSA with SHA384
			{
				return "SHA384";
			}
			else if(XmlName.AreEqual<string, string>(g, "1.2.840.113549.1.1.13", 528, 615)) // RSA with SHA512
			{
				return "SHA512";
			}
			else
				throw new OpmlException(0, "Unknown signature Hash algorithm: " + g + ".");
		}

		// Encrypts the private key p with the password g as PKCS#8 EncryptedPrivateKeyInfo (PBES2).
		public static byte[] EncryptPkcs8PrivateKey(string g, byte[] p)
		{
			// Built from the inside out: each level is a fresh BerCodec filled with its parts,
			// then BeginSequence is called, then it is embedded in the next level with
			// WriteDecoderContent. The order is PBKDF2 parameters, PBKDF2 identifier, 3DES scheme
			// with IV, PBES2 identifier, and the outer structure with the ciphertext.
			int t = 2048; // Iteration

			string y = "1.2.840.113549.1.5.13"; // PBES2
			string aa = "1.2.840.113549.1.5.12"; // PBKDF2
			string ab = "1.2.840.113549.3.7"; // DES-EDE3-CBC

			byte[] ac = CryptoHelper.GenerateRandomBytes(8); // Salt of the key derivation.
			byte[] ad = CryptoHelper.GenerateRandomBytes(8); // IV

			BerCodec ae = new BerCodec();
			ae.WriteOctetString(ac);
			ae.WriteInteger(t);
			ae.BeginSequence();

			BerCodec ag = new BerCodec();
			ag.WriteObjectIdentifier(aa);
			ag.WriteDecoderContent(ae);
			ag.BeginSequence();

			// Key derivation function.
			ae = new BerCodec();
			ae.WriteDecoderContent(ag);

			// Encryption scheme.
			ag = new BerCodec();
			ag.WriteObjectIdentifier(ab);
			ag.WriteOctetString(ad); // IV
			ag.BeginSequence();

			ae.WriteDecoderContent(ag); // encryptionScheme
			ae.BeginSequence();

			// Algorithm identifier.
			ag = new BerCodec();
			ag.WriteObjectIdentifier(y);
			ag.WriteDecoderContent(ae);
			ag.BeginSequence();

			ae = new BerCodec();
			ae.WriteDecoderContent(ag);

			// The salt ac and IV ad written into the parameters are the ones used here, with 2048
			// rounds of hmacsha1 derivation, so the stored parameters reproduce the key. The
			// 8-byte salt enters the derivation whole.
			byte[] ah = EncryptKeyWithOptions(p, g, "DES-EDE3-CBC", ac, "hmacsha1", t, ad);
			ae.WriteOctetString(ah);
			ae.BeginSequence();

			return ae.GetEncodedBytes();
		}

		// Converts a PEM private key to the traditional RSA or DSA format, optionally encrypted.
		// g: PEM private key.
		// p: Password; if empty, the key is not encrypted.
		public static string ConvertToPkcs8Pem(string g, string p)
		{
			byte[] t = null;
			// A MatchStrings hit on 'RSA' takes the RSA path; any other text is handled as a DSA
			// private key.
			if(TripleDesHelper.MatchStrings<string, string>(g, "RSA", 865, 848))
			{
				t = PemEncodingHelper.UnwrapPemBlock(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(g), "RSA PRIVATE KEY");
				// Key
				RsaKeyBase y = new EncryptedRsaKey(t, "");
				RSAParameters aa = new RSAParameters();
				// Each missing component maps to null, and EncodeRsaKey later skips null fields.
				aa.Exponent = y.PublicExponent == null ? null : y.PublicExponent.q();
				aa.Modulus = y.Modulus == null ? null : y.Modulus.q();
				aa.D = y.PrivateExponent == null ? null : y.PrivateExponent.q();
				aa.DP = y.Exponent1 == null ? null : y.Exponent1.q();
				aa.DQ = y.Exponent2 == null ? null : y.Exponent2.q();
				aa.P = y.Prime1 == null ? null : y.Prime1.q();
				aa.Q = y.Prime2 == null ? null : y.Prime2.q();
				aa.InverseQ = y.Coefficient == null ? null : y.Coefficient.q();

				// Convert private RSA key.
				if(PemEncodingHelper.IsNullOrShort(p))
				{
					return ExportRsaPublicPem(aa);
				}
				else
				{
					byte[] ab = EncryptPem(PemEncodingHelper.UnwrapPemBlock(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(ExportRsaPublicPem(aa)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", p);
					return PemEncodingHelper.DecodeAsciiOrLatin1(ab);
				}
			}
			else
			{
				t = PemEncodingHelper.UnwrapPemBlock(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(g), "DSA PRIVATE KEY");
				// Key
				DsaKeyAsn1 ac = new DsaKeyAsn1(t, "");
				DSAParameters ad = new DSAParameters();
				ad.P = ac.Prime == null ? null : ac.Prime.q();
				ad.Q = ac.SubPrime == null ? null : ac.SubPrime.q();
				ad.G = ac.Generator == null ? null : ac.Generator.q();
				ad.X = ac.PrivateValue == null ? null : ac.PrivateValue.q();
				ad.Y = ac.PublicValue == null ? null : ac.PublicValue.q();

				// Convert private DSA key.
				if(PemEncodingHelper.IsNullOrShort(p))
				{
					return ExportDsaPublicPem(ad);
				}
				else
				{
					byte[] ae = EncryptPem(PemEncodingHelper.UnwrapPemBlock(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(ExportDsaPublicPem(ad)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", p);
					return PemEncodingHelper.DecodeAsciiOrLatin1(ae);
				}
			}
		}

		// Converts a PEM RSA or DSA private key to PKCS#8 PEM, encrypted if a password p is given.
		// g: PEM private key.
		// p: Password.
		public static string ExportPrivateKeyPem(string g, string p)
		{
			byte[] t = null;
			byte[] y;
			string aa;
			// RSA or DSA is chosen the same way as in ConvertToPkcs8Pem.
			if(TripleDesHelper.MatchStrings<string, string>(g, "RSA", 888, 841))
			{
				t = PemEncodingHelper.UnwrapPemBlock(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(g), "RSA PRIVATE KEY");
			}
			else
			{
				t = PemEncodingHelper.UnwrapPemBlock(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(g), "DSA PRIVATE KEY");
			}

			// Without a password the unwrapped DER t is labelled PRIVATE KEY as it is. With one,
			// EncryptPkcs8PrivateKey wraps it, and the result is labelled ENCRYPTED PRIVATE KEY.
			if(PemEncodingHelper.IsNullOrShort(p))
			{
				aa = PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.z(t, "PRIVATE KEY"));
			}
			else
			{
				y = EncryptPkcs8PrivateKey(p, t);
				aa = PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.z(y, "ENCRYPTED PRIVATE KEY"));
			}

			return aa;
		}
	}
}
