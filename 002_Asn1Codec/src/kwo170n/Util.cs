/*
 * Gathers static helpers for certificate and key handling: parsing distinguished-name text into
 * RDN sequences and back, moving key material between the library's key objects and .NET
 * RSAParameters, DSAParameters and EcKeyParameters, and rendering keys as XML, PKCS#1, PKCS#8 or
 * SubjectPublicKeyInfo text. It also builds and signs X.509 certificates, packs a newly generated
 * key and its certificate into a password-protected PKCS#12 structure, loads and verifies
 * certificate requests, and maps OIDs to display names. The PKCS#12 path runs getPrivateKeyInfo,
 * pbeEncrypt, createCertificate, addCertBag and computeMac in turn. The request path runs
 * readPemData, getPublicKeyParams, getSignatureHashAlg, convSubjPKInfo, getDNString and
 * getAttrSequence. Shared state is limited to static tables and compiled patterns that no method
 * here reassigns, and most failures surface as CodedException with a numeric code.
 */
#region Using directives

using kwo170n;
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
#endregion

namespace kwo170n
{
	
	//Description: Utility functions.

	internal sealed class Util
	{

		#region Constants

		// Key constants.
		public const int KEY_RSA = 0;
		public const int KEY_RC4 = 1;
		public const int KEY_RC5 = 2;
		public const int KEY_AES = 3;
		public const int KEY_DES = 4;
		public const int KEY_3DES = 5;
		public const int KEY_XOR = 6;
		public const int KEY_ARCFOUR = 7;
		public const int KEY_BLOWFISH = 8;
		public const int KEY_DSA = 9;
		public const int KEY_ECDSA = 10;
		public const int KEY_ECDSA_CNG = 11;
		public const int KEY_ECDSA_COMPACT = 12;
		public const int KEY_EDDSA = 13;
		public const int KEY_EDDSA_COMPACT = 14;
		public const int KEY_ML_DSA = 15;
		public const int KEY_SLH_DSA = 16;
		public const int KEY_ML_KEM = 17;
		public const int KEY_MASTERKEY = 18;

		/// <summary>
		/// KEYSPEC_BOTH equals KEYSPEC_EXCHANGE | KEYSPEC_SIGNATURE (1 | 2 = 3), so the low values
		/// combine as bit flags; KEYSPEC_ANY at 255 lies outside that 0–3 range.
		/// </summary>
		public const int KEYSPEC_NONE = 0;
		public const int KEYSPEC_EXCHANGE = 1;
		public const int KEYSPEC_SIGNATURE = 2;
		public const int KEYSPEC_BOTH = 3;
		public const int KEYSPEC_ANY = 255;

		public const int KEY_PUBLIC_PART = 0;
		public const int KEY_PRIVATE_PART = 1;

		// Key Role Constants.
		public const int KEYROLE_AUTHENTIC = 0;
		public const int KEYROLE_RENEWAL = 1;
		public const int KEYROLE_ISSUING = 2;
		public const int KEYROLE_SSL = 3;
		public const int KEYROLE_MS_EFS = 4;
		public const int KEYROLE_AT_EKEY = 5;
		public const int KEYROLE_AT_SKEY = 6;
		public const int KEYROLE_MS_SCMT = 7;
		public const int KEYROLE_MS_SCLO = 8;
		public const int KEYROLE_RESERVED1 = 9;
		public const int KEYROLE_RESERVED2 = 10;
		/// <summary>
		/// -1 keeps the unknown role outside the 0–10 range of the assigned roles, so it can't be
		/// confused with any of them.
		/// </summary>
		public const int KEYROLE_UNKNOWN = -1;

		// Key Usage Constants.
		public static int[] KEY_USAGE_FLAGS = {128, 64, 32, 16, 8, 4, 2, 1};
		/// <summary>
		/// KEY_USAGE runs parallel to KEY_USAGE_FLAGS: the label at index i names the mask at the
		/// same index. The masks go from 128 down to 1, one bit each of a single byte, most
		/// significant first, the layout of the first byte of an X.509 KeyUsage bit string.
		/// </summary>
		public static String[] KEY_USAGE = {"Digital Signatures", "Key Authentication", "Key Encryption", "Data Encryption", "Key Agreement", "Certificate Signing", "Key Signing", "Encryption Only"};

		// Regex building blocks.
		public const String RE_NEWLINE = @"(?:\r\n|\r|\n)";
		/// <summary>
		/// RE_NEWLINE matches exactly one line ending and tries CRLF first, so a CR LF pair counts
		/// as one break. The two character-class forms match runs of break characters: zero or more
		/// for RE_OPT_NEWLINES, at least one for RE_NEWLINES.
		/// </summary>
		public const String RE_OPT_NEWLINES = @"(?:[\r\n|\r|\n]*)";
		public const String RE_NEWLINES = @"(?:[\r\n|\r|\n]+)";
		public const String RE_BLANK = @"[ \t]";
		public const String RE_BASE64 = @"[a-zA-Z0-9+/]+={0,2}";

		// PEM encoded data format.
		public static String RE_ENCODED_DATA =
			@"((-{4,5})[ \t]?BEGIN ((((?:(.+) )?(PRIVATE|PUBLIC)) KEY)|CERTIFICATE)[ \t]?\2)" +
			@"(?:[\r\n|\r|\n]*)((?:.*:(?:[ \t](?:[^\\\r\n]*(?:\\(?:\r\n|\r|\n)?)?)*)?(?:\r\n|\r|\n))*)" +
			@"(?:[\r\n|\r|\n]*)((?:[a-zA-Z0-9+/]+={0,2}(?:[\r\n|\r|\n]+))+)(\2[ \t]?END \3[ \t]?\2)" +
			@"(?:[\r\n|\r|\n]*)";
		/// <summary>
		/// Capture groups of RE_ENCODED_DATA, counted by opening parentheses: 1 the BEGIN line; 2
		/// the run of four or five dashes, which \2 forces to repeat identically on the END line; 3
		/// the label; 4 a "... KEY" label; 5 its optional algorithm plus visibility; 6 the
		/// algorithm word; 7 PRIVATE or PUBLIC; 8 the "Name: value" header lines; 9 the base64
		/// body. Group 10, the END line, has no constant, and \3 makes it repeat the BEGIN label.
		/// Every base64 line, the last one included, must be followed by a line break.
		/// </summary>
		public const int GROUP_BEGIN_LINE = 1;
		public const int GROUP_DATA_FORMAT = 2;
		public const int GROUP_LABEL = 3;
		public const int GROUP_KEY_LABEL = 4;
		public const int GROUP_KEY_KIND = 5;
		public const int GROUP_KEY_ALGORITHM = 6;
		public const int GROUP_KEY_VISIBILITY = 7;
		public const int GROUP_HEADER_LINES = 8;
		public const int GROUP_ENCODED_DATA = 9;
		// Regex for PEM header lines.
		public static String RE_HEADER =
			@"([^: \t\r\n]+)[ \t]*:((?:[^\\\r\n]*(?:[ \t]*\\(?:\r\n|\r|\n))*)+)(?:\r\n|\r|\n)";
		
		// SSH Public Key Body Format.
		// SSH-RSA or SSH-DSS Key.
		// ECDSA Key.
		public static String RE_PKINLINE =
			@"((ssh-(rsa|dsa|dss))|(ecdsa-sha2-nistp(256|384|521))) ([a-zA-Z0-9+/]+={0,2})(?: (.*))?";
		// Regex for PuTTY Private Key format.
		// Version.
		// Type.
		// Encryption type.
		// Comment for key.
		// Length of public key data.
		// Public key data (encoded).
		// Length of private key data.
		// Private key data (encoded).
		// MAC.
		public static String RE_PUTTY_PRIMARY =
			@"PuTTY-User-Key-File-(1|2):[ \t]*ssh-(rsa|dss)[ \t]*(?:[\r\n|\r|\n]*)" +
			@"Encryption:[ \t]*(aes256-cbc|none)[ \t]*(?:[\r\n|\r|\n]*)" +
			@"Comment:[ \t]*(.*)[ \t]*(?:[\r\n|\r|\n]*)" +
			@"Public-Lines:[ \t]*(\d+)[ \t]*(?:[\r\n|\r|\n]*)([a-zA-Z0-9+/\s]+={0,2})[ \t]*(?:[\r\n|\r|\n]*)" +
			@"Private-Lines:[ \t]*(\d+)[ \t]*(?:[\r\n|\r|\n]*)([a-zA-Z0-9+/\s]+={0,2})[ \t]*(?:[\r\n|\r|\n]*)" +
			@"Private-MAC:[ \t]*([a-zA-Z0-9]+)[ \t]*(?:[\r\n|\r|\n]*)";

		/// <summary>
		/// Each pattern string is wrapped once in a static Rjd that all callers reuse. decodeASN1
		/// matches with REGEX_ENCODED_DATA and reads its groups through the GROUP_ constants above.
		/// </summary>
		public static Rjd REGEX_ENCODED_DATA = new Rjd(RE_ENCODED_DATA, 6);
		/// <summary>
		/// In RE_HEADER, group 1 is the header name (no colon, blank or line break) and group 2 is
		/// its value. The value may continue onto later lines when a line ends with a backslash
		/// before the break.
		/// </summary>
		public static Rjd REGEX_HEADER = new Rjd(RE_HEADER, 6);
		/// <summary>
		/// RE_PKINLINE groups: 1 the whole key type, 3 rsa, dsa or dss for the ssh- forms, 5 the
		/// curve size 256, 384 or 521 for the ecdsa form, 6 the base64 key blob, 7 the optional
		/// comment after a single space.
		/// </summary>
		public static Rjd REGEX_PKINLINE = new Rjd(RE_PKINLINE, 6);
		/// <summary>
		/// The encryption group of RE_PUTTY_PRIMARY accepts only aes256-cbc or none. Those are the
		/// two values getDecrypted handles: none passes data through and aes256-cbc is the one
		/// cipher it decrypts.
		/// </summary>
		public static Rjd REGEX_PUTTY_PRIMARY = new Rjd(RE_PUTTY_PRIMARY, 6);
		/// <summary>
		/// One string holding several candidate CA bundle paths separated by ';'; a consumer has to
		/// split on ';' and try each entry.
		/// </summary>
		public const string CA_CERT_FILE_PATH = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt"
		    + ";/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

		// The map for DN Property name and OID.
		protected internal static Hashtable MAP_OID_DN = new Hashtable {
			{"1.2.840.113549.1.9.1", "E"}, {"2.5.4.3", "CN"}, {"2.5.4.6", "C"}, {"2.5.4.7", "L"},
			{"2.5.4.8", "S"}, {"2.5.4.9", "STREET"}, {"2.5.4.10", "O"}, {"2.5.4.11", "OU"},
			{"2.5.4.12", "T"}, {"2.5.4.17", "PostalCode"}, {"2.5.4.4", "SN"}, {"2.5.4.42", "G"}, {"2.5.4.43", "I"}};

		protected internal static int idCount = 0;

		#endregion

		/// <summary>
		/// type is an ASN.1 tag. 24 (GeneralizedTime) is parsed by RdQ.cY against the listed
		/// layouts, which run from hour precision to milliseconds, each with or without a trailing
		/// Z. Any other type takes the two-digit-year path below.
		/// </summary>
		public static DateTime getDateTime(int type, String value)
		{
			DateTime date;

			if (type == 24)
			{
				String[] formats = {"yyyyMMddHH", "yyyyMMddHHmm", "yyyyMMddHHmmss", "yyyyMMddHHmmss.fff", "yyyyMMddHHZ",
						"yyyyMMddHHmmZ", "yyyyMMddHHmmssZ", "yyyyMMddHHmmss.ffZ", "yyyyMMddHHmmss.fffZ"};

				date = RdQ.cY(value, formats, true);
			}
			else
			{
				// year comes from TextByteUtil.Sk(value, 0, 2) through HK. Below 50 the text gets
				// a "20" prefix, so "250101120000Z" reaches RdQ.Q as "20250101120000Z"; a text
				// starting "99" is passed on unchanged.
				int year = TextByteUtil.HK(TextByteUtil.Sk(value, 0, 2));
				if (year < 50)
				{
					value = "20" + value;
				}
				date = RdQ.Q(value);
			}
			return date;
		}

		/// <summary>
		/// Reads MAP_OID_DN. A Hashtable indexer gives null for an absent key, so unknown OIDs
		/// return null, and getDNString then falls back to printing the dotted OID.
		/// </summary>
		public static String getDNProperty(String id)
		{
			return (String)MAP_OID_DN[id];
		}

		/// <summary>
		/// Turns "CN=host, O=\"x, y\"" style text into a DistinguishedNameSequence with one
		/// RelativeDistinguishedNameElement per attribute. isProperty collects the name up to '='
		/// and drops its spaces, including the blank after each ", ". isType is true while inside
		/// double quotes, so a comma there stays in the value. The quotes themselves are kept in
		/// the value text, which becomes "\"x, y\"" in the example. Empty input, or input with no
		/// '=', gives an empty sequence.
		/// </summary>
		public static DistinguishedNameSequence getParsedDN(String name)
		{
			DistinguishedNameSequence dn = new DistinguishedNameSequence();
			AttributeTypeAndValueElement prop = null;
			Riw sbProp = new Riw();
			Riw sbValue = new Riw();
			bool isProperty = true;
			bool isType = false;
			bool isValue = false;

			for (int i = 0; i < name.Length; i++)
			{
				char ch = name[i];
				
				if (isProperty)
				{
					if (ch == '=')
					{
						isProperty = false;
					}
					else
					{
						if (ch != ' ')
						{
							sbProp.Fz(ch);
						}					
					}
				}
				else
				{
					if (isType)
					{
						if (ch == '"')
						{
							isType = false;
							sbValue.Fz(ch);
						}
						else
						{
							sbValue.Fz(ch);
						}
					}
					else
					{
						if (ch == '"' ) 
						{
							isType = true;
							sbValue.Fz(ch);
						}
						else if (ch == ',') 
						{
							isProperty = true;
							isValue = true;
						}
						else
						{
							sbValue.Fz(ch);
						}
					}

					// The final character flushes the pending pair even without a trailing comma,
					// so the last attribute is kept. An unquoted comma does the same for every
					// earlier pair.
					if (i == name.Length - 1)
					{
						isValue = true;
					}

					if (isValue)
					{
						prop = new AttributeTypeAndValueElement();
						String oid = getDNOid(sbProp.B());
						prop.q.R = oid;
						prop.V.x = getValueType(oid);
						prop.V.t = TextByteUtil.HW(sbValue.B());

						RelativeDistinguishedNameElement rdn = new RelativeDistinguishedNameElement();
						rdn.a(prop);
						dn.a(rdn);

						isValue = false;
						// Fresh buffers start the next property name and value from empty; reusing
						// the old ones would run pairs together.
						sbProp = new Riw();
						sbValue = new Riw();
					}
				}
			}
			return dn;
		}

		/// <summary>
		/// Inverse of getParsedDN. It walks every RDN and every attribute in it and joins them as
		/// "prop=value" separated by ", ". A value tagged 30 (BMPString) is decoded as UTF-16BE,
		/// and any other tag goes through TextByteUtil.Hi. OIDs with a MAP_OID_DN entry print their
		/// short name; the rest print as dotted OIDs.
		/// </summary>
		public static String getDNString(DistinguishedNameSequence dn)
		{
			ArrayList rdns = dn.K;
			String strDN = "";

			for (int i = 0; i < rdns.Count; i++) 
			{
				RelativeDistinguishedNameElement rdn = (RelativeDistinguishedNameElement)rdns[i];
				ArrayList attrTypeAndValues = rdn.K;
				for (int j = 0; j < attrTypeAndValues.Count; j++) 
				{
					AttributeTypeAndValueElement attrValue = (AttributeTypeAndValueElement)attrTypeAndValues[j];
					String prop = attrValue.q.R;
					String name = "";

					if (attrValue.V.x == 30)
					{
						name = TextByteUtil.BO(attrValue.V.t, "UTF-16BE");
					}
					else 
					{
						name = TextByteUtil.Hi(attrValue.V.t);
					}

					// Whether the value gets wrapped in quotes is decided from its ',' and '"'
					// content. When wrapped, it is given to RvB.J between two '"' strings, so
					// getParsedDN reads it back with its commas inside one value.
					if (!(MelmeTro.OdataOps.DeleteTable.t(name, ",", 577, 523) < 0 || Fwa.K(name, "\"", '\u01AE', 493) || FRC.F(name, "\"", 796, 806)))
					{
						name = RvB.J("\"", name, "\"", '\u00A0', 150);
					}

					String nameType = getDNProperty(prop);
					if (nameType != null) 
					{
						prop = nameType;
					}

					strDN = strDN + ((strDN.Length > 0) ? ", " : "") + prop + "=" + name;
				}
			}
			return strDN;
		}

		/// <summary>
		/// Reverse lookup that scans MAP_OID_DN's 13 values for id and returns the matching key.
		/// The short names are all distinct, so Hashtable enumeration order can't change the
		/// result. An unmatched id, such as a dotted OID already, is returned as given.
		/// </summary>
		private static String getDNOid(String id)
		{
			IEnumerator oid = MAP_OID_DN.Keys.GetEnumerator();

			while (oid.MoveNext())
			{
				String key = (String)oid.Current;
				String value = (String)MAP_OID_DN[key];
				if (StringEqualsProxy.Q(id, value, 466, 488))
				{
					return key;
				}
			}
			return id;
		}

		/// <summary>
		/// Gives tag 22 (IA5String) for emailAddress, domainComponent, mail and unstructuredName,
		/// and tag 19 (PrintableString) for every other attribute. PrintableString has no '@' or
		/// '_', so address-like values need the IA5 tag.
		/// </summary>
		private static int getValueType(String id)
		{
			int tag;
			if (StringEqualsProxy.Q(id, "1.2.840.113549.1.9.1", 848, 874)
					|| StringEqualsProxy.Q(id, "0.9.2342.19200300.100.1.25", 972, 1014)
					|| StringEqualsProxy.Q(id, "0.9.2342.19200300.100.1.3", 497, 459)
					|| StringEqualsProxy.Q(id, "1.2.840.113549.1.9.2", 813, 791)) 
			{
				tag = 22;
			}
			else 
			{
				tag = 19;
			}
			return tag;
		}

		/// <summary>
		/// Builds both the yyMMddHHmmss and the yyyyMMddHHmmss form, each with a trailing Z, and
		/// picks the short one when Fdd.L on the date is below 2050. This follows the X.509 rule
		/// that validity dates through 2049 use the two-digit-year form. Example: a date in 2030
		/// yields "300101000000Z"-style text. createCertificate uses it for both validity bounds.
		/// </summary>
		public static String toEmailDate(DateTime date)
		{
			String str = date.ToString("yyMMddHHmmss", (IFormatProvider)Hk.w(333, 310)) + "Z";
			String str2 = date.ToString("yyyyMMddHHmmss", (IFormatProvider)Hk.w(380, 263)) + "Z";
			return ((Fdd.L(ref date, 684, 680) < 2050)? str : str2);
		}

		/// <summary>
		/// Shorthand for the two-argument overload with the private part included when available.
		/// </summary>
		public static Object getKey(RSS cert)
		{
			Object key = getKey(cert, false);
			return key;
		}

		/// <summary>
		/// cert.AH() is cast to RFg and cert.AR() to RFF, so calling this on a certificate holding
		/// another key type fails the cast; getXMLKey and the signing code pick the overload by
		/// cert.Dv() first. An empty cert.DB() drops the public part, and a false cert.Do() drops
		/// the private part, before both go to the merge overload.
		/// </summary>
		public static Object getKey(RSS cert, bool bPublicOnly)
		{
			RFg privateKey = bPublicOnly ? null : (RFg)cert.AH();
			RFF publicKey = (RFF)cert.AR();

			if (cert.DB().Length <= 0)
			{
				publicKey = null;
			}

			if (!cert.Do())
			{
				privateKey = null;
			}

			Object key = getKey(privateKey, publicKey);
			return key;
		}

		/// <summary>
		/// Merges both parts into one boxed RSAParameters, which callers unbox with a cast; it
		/// returns null only when both inputs are null. The private part runs second, so its
		/// modulus replaces the public one. Exponent and the CRT values (P, Q, DP, DQ, InverseQ)
		/// come from the private part only when it is an RFd. Otherwise Exponent can come only from
		/// the public part.
		/// </summary>
		public static Object getKey(RFg privateKey, RFF publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}

			RSAParameters key = new RSAParameters();
			if (publicKey != null) 
			{
				key.Modulus = getBytes(publicKey.je());
				key.Exponent = getBytes(publicKey.jc());
			}

			if (privateKey != null)
			{
				key.Modulus = getBytes(privateKey.je());
				key.D = getBytes(privateKey.jI());
				if (privateKey is RFd)
				{
					RFd priv = (RFd)privateKey;
					key.Exponent = getBytes(priv.jR());
					key.P = getBytes(priv.jY());
					key.Q = getBytes(priv.jk());
					key.DP = getBytes(priv.jt());
					key.DQ = getBytes(priv.jU());
					key.InverseQ = getBytes(priv.jW());
				}
			}
			return key;
		}

		/// <summary>
		/// Same dropping rules as the RSA form, with RFj and RFw casts. There is no public-only
		/// switch, so cert.AH() is always fetched and cast.
		/// </summary>
		public static Object getKeyDSA(RSS cert)
		{
			RFj privateKey = (RFj)cert.AH();
			RFw publicKey = (RFw)cert.AR();

			if (cert.DB().Length <= 0)
			{
				publicKey = null;
			}

			if (!cert.Do())
			{
				privateKey = null;
			}

			Object key = getKeyDSA(privateKey, publicKey);
			return key;
		}

		/// <summary>
		/// Y comes from the public part and X from the private part. The domain values P, G and Q
		/// come from whichever part's jq() was read last, so with both present the private part's
		/// parameters win. J, Seed and Counter are never set here.
		/// </summary>
		public static Object getKeyDSA(RFj privateKey, RFw publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}

			DSAParameters key = new DSAParameters();
			Object param = null;

			if (publicKey != null)
			{
				key.Y = getBytes(publicKey.jd());
				param = publicKey.jq();
			}

			if (privateKey != null)
			{
				key.X = getBytes(privateKey.jG());
				param = privateKey.jq();
			}

			if (param != null)
			{
				key.P = getBytes(((RFp)param).jp());
				key.G = getBytes(((RFp)param).jo());
				key.Q = getBytes(((RFp)param).jn());
			}
			return key;
		}

		public static Object getKeyEC(RSS cert)
		{
			RFX privateKey = (RFX)cert.AH();
			IEcPublicKey publicKey = (IEcPublicKey)cert.AR();

			if (cert.DB().Length <= 0)
			{
				publicKey = null;
			}

			if (!cert.Do())
			{
				privateKey = null;
			}

			Object key = getKeyEC(privateKey, publicKey);
			return key;
		}

		/// <summary>
		/// The curve index is taken from the private part's parameters first, and the public part
		/// only sets it while it is still -1. The private scalar and both public coordinates pass
		/// through EZO.O with EZO.a(curve). K is written only when some parameters were seen, and
		/// an unrecognized curve (-1) raises code 280.
		/// </summary>
		public static Object getKeyEC(RFX privateKey, IEcPublicKey publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}

			EcKeyParameters keyec = new EcKeyParameters();
			Object param = null;
			int curve = -1;

			if (privateKey != null)
			{
				param = privateKey.jj();
				curve = RSu.w((RFC)param);

				keyec.j = EZO.O(getBytes(privateKey.js()), EZO.a(curve));
			}

			if (publicKey != null) 
			{
				param = publicKey.jj();
				if (curve == -1)
				{
					curve = RSu.w((RFC)param);
				}

				keyec.t = EZO.O(getBytes(publicKey.jb().y()), EZO.a(curve));
				keyec.M = EZO.O(getBytes(publicKey.jb().P()), EZO.a(curve));
			}

			if (param != null)
			{
				if (curve == -1) 
				{
					throw new CodedException(280, "Error decoding key: unsupported EC curve.");
				}
				keyec.K = curve;
			}

			return keyec;
		}

		/// <summary>
		/// Normalizes field widths from P. len = (P.Length*8 + 8) / 64 * 64: a 128-byte P gives
		/// 1032/64*64 = 1024, and a 129-byte P carrying a sign byte gives 1040/64*64 = 1024 as
		/// well. Y, G and P are resized to len/8 bytes. Q and X get 20 bytes below 2048 bits, 28
		/// bytes from 2048 up to 3072, and 32 bytes above. P must be non-null; null Y or X stay
		/// null through getBytes.
		/// </summary>
		public static void getDERParameters( ref DSAParameters keyData)
		{
			int len = (keyData.P.Length * 8 + 8) / 64 * 64;
			keyData.Y = getBytes(len / 8, keyData.Y);
			keyData.G = getBytes(len / 8, keyData.G);
			keyData.P = getBytes(len / 8, keyData.P);
			int qlen = (len < 2048)? 160 : (len < 3072)? 224 : 256;
			keyData.Q = getBytes(qlen / 8, keyData.Q);
			keyData.X = getBytes(qlen / 8, keyData.X);
		}

		/// <summary>
		/// Rounds the modulus length to a multiple of 8 bytes, down when the remainder is under 4
		/// and up otherwise. 129 bytes gives 128, 127 gives 128, and 256 stays 256; the result
		/// times 8 is the bit length. Modulus and D get the full width, the five CRT values half of
		/// it, and Exponent is untouched. A null Modulus leaves the struct as it was.
		/// </summary>
		public static void getDERParameters( ref RSAParameters keyData)
		{
			if (keyData.Modulus == null)
			{
				return;
			}

			int modulusLength = (keyData.Modulus.Length - (keyData.Modulus.Length % 8)
				+ (((keyData.Modulus.Length % 8) < 4)? 0 : 8)) * 8;
			keyData.Modulus = getBytes(modulusLength / 8, keyData.Modulus);
			keyData.D = getBytes(modulusLength / 8, keyData.D);
			keyData.P = getBytes(modulusLength / 16, keyData.P);
			keyData.Q = getBytes(modulusLength / 16, keyData.Q);
			keyData.DQ = getBytes(modulusLength / 16, keyData.DQ);
			keyData.InverseQ = getBytes(modulusLength / 16, keyData.InverseQ);
			keyData.DP = getBytes(modulusLength / 16, keyData.DP);
		}

		/// <summary>
		/// Left-pads or left-trims data to length bytes and returns null for null input. When the
		/// length already matches, the same array comes back, so caller and result share it. With
		/// length 4 and 3 bytes, gap is 1 and RMO.y gets target offset 1 in a 4-byte array whose
		/// first byte the runtime zero-initializes. With 5 bytes, gap is -1 and the source offset
		/// passed is 1.
		/// </summary>
		public static byte[] getBytes(int length, byte[] data)
		{
			if (data == null) 
			{
				return null;
			}

			int gap = length - data.Length;
			if (gap == 0)
			{
				return data;
			}
			else
			{
				byte[] newData = new byte[data.Length + gap];
				if (gap > 0) 
				{
					RMO.y(data, 0, newData, gap, data.Length);
				}
				else 
				{
					RMO.y(data, -gap, newData, 0, newData.Length);
				}
				return newData;
			}
		}

		/// <summary>
		/// Dispatches on cert.Dv(): 1 goes to the RSA form and 2 to the DSA form. A null cert, any
		/// other type value, or a key lookup that yields null gives an empty string.
		/// </summary>
		public static String getXMLKey(RSS cert, bool bPrivateData)
		{
			if (cert == null)
			{
				return "";
			}

			if (cert.Dv() == 1)
			{
				Object akey = getKey(cert);
				if (akey == null)
				{
					return "";
				}
				RSAParameters key = (RSAParameters)akey;
				return getXMLKey(key, bPrivateData);
			}
			else if (cert.Dv() == 2)
			{
				Object akey = getKeyDSA(cert);
				if (akey == null)
				{
					return "";
				}
				DSAParameters key = (DSAParameters)akey;
				return getXMLKeyDSA(key, bPrivateData);
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// keyParam is a struct passed by value, so getDERParameters reshapes only this copy and
		/// the caller's parameters keep their widths. Elements follow the RSAKeyValue order
		/// Modulus, Exponent, then P, Q, DP, DQ, InverseQ and D when bPrivateData is set. Because
		/// appendElement skips null or empty values, a public-only key yields just Modulus and
		/// Exponent even when private data is requested.
		/// </summary>
		public static String getXMLKey(RSAParameters keyParam, bool bPrivateData)
		{
			Riw publicKeyXml = new Riw();
			getDERParameters(ref keyParam);

			publicKeyXml.Fz("<RSAKeyValue>");
			appendElement(publicKeyXml, "Modulus", keyParam.Modulus);
			appendElement(publicKeyXml, "Exponent", keyParam.Exponent);
			if (bPrivateData)
			{
				appendElement(publicKeyXml, "P", keyParam.P);
				appendElement(publicKeyXml, "Q", keyParam.Q);
				appendElement(publicKeyXml, "DP", keyParam.DP);
				appendElement(publicKeyXml, "DQ", keyParam.DQ);
				appendElement(publicKeyXml, "InverseQ", keyParam.InverseQ);
				appendElement(publicKeyXml, "D", keyParam.D);
			}
			publicKeyXml.Fz("</RSAKeyValue>");

			String str = publicKeyXml.B();
			return str;
		}

		/// <summary>
		/// Emits P, Q, G, Y and J, then X only when bPrivateData is set. getKeyDSA never fills J,
		/// so keys coming from it have no J element. getDERParameters runs first and needs a
		/// non-null P.
		/// </summary>
		public static String getXMLKeyDSA(DSAParameters keyParam, bool bPrivateData)
		{
			getDERParameters(ref keyParam);

			Riw publicKeyXml = new Riw();
			publicKeyXml.Fz("<DSAKeyValue>");

			appendElement(publicKeyXml, "P", keyParam.P);
			appendElement(publicKeyXml, "Q", keyParam.Q);
			appendElement(publicKeyXml, "G", keyParam.G);
			appendElement(publicKeyXml, "Y", keyParam.Y);
			appendElement(publicKeyXml, "J", keyParam.J);

			if (bPrivateData)
			{
				appendElement(publicKeyXml, "X", keyParam.X);
			}
			publicKeyXml.Fz("</DSAKeyValue>");

			String str = publicKeyXml.B();
			return str;
		}

		/// <summary>
		/// Writes nothing for null or empty values. The value passes through
		/// Asn1Codec.BufferHelper.EncodeBase64 and DecodeAsciiText, between opening and closing tag
		/// strings built by RvB.J.
		/// </summary>
		private static void appendElement(Riw sb, String name, byte[] value)
		{
			if (value != null && value.Length > 0)
			{
				sb.Fz(RvB.J("<", name, ">", '\u022C', 538));
				sb.Fz(Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.BufferHelper.EncodeBase64(value, false)));
				sb.Fz(RvB.J("</", name, ">", '\u0260', 598));
			}
		}

		/// <summary>
		/// Null-tolerant bridge from Asn1Codec.BigNumber. An absent key component becomes a null
		/// field, which getBytes(int, byte[]) and appendElement also pass over.
		/// </summary>
		private static byte[] getBytes(Asn1Codec.BigNumber ring)
		{
			byte[] data;
			data = (ring == null? null : ring.ys());

			return data;
		}

		/// <summary>
		/// The buffer is sized from RMM(filePath).Y, cast to int. A failure to open raises 303, a
		/// read failure raises 305, an error while closing is ignored, and a file that yields fewer
		/// bytes than that size raises 305 with the EOF message.
		/// </summary>
		public static byte[] readFile(String filePath)
		{
			RiX fis = null;
			try
			{
				fis = new RiX(filePath);
			}
			catch (IOException)
			{
				String errorMsg = RvB.J("Could not open file (", filePath, ").", '\u029E', 680);
				throw new CodedException(303, errorMsg);
			}

			RMM length = new RMM(filePath);
			byte[] data = new byte[(int)length.Y];

			int offset = 0;
			int numRead = 0;
			try
			{
				// Each positive count from fis.cY moves offset forward, and the next request asks
				// only for the space still left. The loop stops on a non-positive count; the
				// offset check after the loop tells a short file from a full read.
				while ((numRead = fis.cY(data, offset, data.Length - offset)) > 0
						&& offset < data.Length)
				{
					offset += numRead;
				}
			}
			catch (IOException)
			{
				throw new CodedException(305, RvB.J("Could not read file contents (", filePath, ").", '\u02FB', 717));
			}
			finally
			{
				try 
				{
					fis.bF();
				}
				catch (IOException)
				{
				}
			}

			if (offset < data.Length) 
			{
				String msgErr = RvB.J("Could not read file contents: reached unexpected EOF (",
						filePath, ").", '\u0335', 771);
				throw new CodedException(305, msgErr);
			}
			return data;
		}

		/// <summary>
		/// Returns "" for a null or empty key. Failures from EnR.Q or the hash call are swallowed,
		/// so digest then keeps the ComponentCore.gfr value it was given first and still goes
		/// through the formatting on the last line.
		/// </summary>
		public static String getFingerprint(String hashAlg, byte[] key)
		{
			byte[] digest;
			if (key == null || key.Length == 0) 
			{
				return "";
			}

			digest = (byte[])ComponentCore.gfr;
			try
			{
				HashAlgorithm md = (HashAlgorithm)EnR.Q(hashAlg, 386, 445);
				digest = (byte[])ComputeHashProxy.t<HashAlgorithm>(md, key, 176, 166);
			}
			catch (Exception)
			{
			}

			return TextByteUtil.Hi(TextByteUtil.B(8, digest, 0, digest.Length));
		}

		// Decodes RE_ENCODED_DATA encoded data to binary ASN.1 .
		protected internal static byte[] decodeASN1(byte[] base64)
		{
			// The bytes are read as text and matched against the PEM pattern. Input that doesn't
			// match, such as raw DER, is returned as given, so callers may pass either form. On a
			// match only group 9, the base64 body, is used; header lines such as Proc-Type are not
			// acted on here.
			RjS m = (RjS)REGEX_ENCODED_DATA.D(Asn1Codec.PemEncodingHelper.DecodeAsciiText(base64));
			if (!m.i())
			{
				return base64;
			}

			byte[] asn1Data = decodeASN1_NoNewLine(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(m.r(GROUP_ENCODED_DATA)));
			return asn1Data;
		}

		public static byte[] decodeASN1_NoNewLine(byte[] data)
		{
			// TextByteUtil.HV decides whether TextByteUtil.v(1, data) runs; when HV holds, data is
			// returned untouched.
			if (!TextByteUtil.HV(data))
			{
				data = TextByteUtil.v(1, data);
			}

			return data;
		}

		public static byte[] getEncryptedData(byte[] data, String csFormat, String csCipher, byte[] csSalt,
				bool bIsPrivateStore)
		{
			// Convenience form: no property string, an iteration count of 0 and no explicit IV, so
			// the IV falls back to hmacKey or csSalt as chosen below.
			return getEncryptedData(data, csFormat, csCipher, csSalt, bIsPrivateStore, null, 0, null);
		}

		public static byte[] getEncryptedData(byte[] data, String format, String csCipher, byte[] csSalt,
				bool bIsPrivateStore, String sProp, int iterationCount, byte[] iv)
		{
			// A null cipher or one matching "none" skips all key derivation and returns data
			// unchanged.
			if (csCipher != null && !TextByteUtil.Be(csCipher, "none")) 
			{
				SymmetricAlgorithm algo = null;
				byte[] key = null;
				byte[] hmacKey = null;
				String algorithm = "";
				int keysize = 0;
				// Three cipher spellings map to 3DES with a 24-byte key, "AES-128-CBC" maps to AES
				// with 16 bytes, and any other name raises 271 with the name in the message.
				if (StringEqualsProxy.Q(csCipher, "DES-EDE3-CBC", 348, 358)
						|| StringEqualsProxy.Q(csCipher, "3des-cbc", 1017, 963)
						|| StringEqualsProxy.Q(csCipher, "DES-EDE3-CFB", 249, 195))
				{
					algorithm = "3des";
					keysize = 24;
				}
				else if (TextByteUtil.Be(csCipher, "AES-128-CBC"))
				{
					algorithm = "aes";
					keysize = 16;
				}
				else 
				{
					String errorMsg = RvB.J("Cannot open certificate store: unknown algorithm identifer \"", csCipher, "\".", '\u02CD', 763);
					throw new CodedException(271, errorMsg);
				}

				// key is allocated at the cipher's key size and handed to keygen.P to fill.
				// hmacKey, an 8-byte array, exists only for private stores and is used as their IV
				// below.
				key = new byte[keysize];
				if (bIsPrivateStore)
				{
					hmacKey = new byte[8];
				}
				try
				{
					algo = (SymmetricAlgorithm)EZd.yU(algorithm);
				}
				catch (Exception e) 
				{
					throw new CodedException(271, CodedException.P(e));
				}
				// The FRC.F test on "CFB" picks CFB, otherwise CBC. Padding is None, so the input
				// length must be a whole number of cipher blocks or TransformFinalBlock throws,
				// which surfaces as code 271 "could not decrypt data".
				EZd.a(algo, FRC.F(csCipher, "CFB", 934, 924) ? CipherMode.CFB : CipherMode.CBC);
				EZd.L(algo, PaddingMode.None);
			
				try
				{
					RnX keygen = new RnX();
					if (sProp != null) 
					{
						keygen.r(sProp);
					}
					keygen.C(format);
					// Salts over 8 bytes go to keygen through TextByteUtil.S with offset 0 and
					// count 8, while the full csSalt can still serve as the IV below.
					if (csSalt != null && csSalt.Length > 8) 
					{
						keygen.a(TextByteUtil.S(csSalt, 0, 8));
					}
					else
					{
						keygen.a(csSalt);
					}
					keygen.P(iterationCount, key, null, bIsPrivateStore);
				
					// Private stores use hmacKey and other callers use csSalt as the IV; a
					// non-empty iv argument overrides both. For the traditional PEM form the salt
					// carried in DEK-Info therefore doubles as IV, the same pairing writeEncrypted
					// produces.
					byte[] ivec = bIsPrivateStore ? hmacKey : csSalt;
					if (iv != null && iv.Length > 0) 
					{
						ivec = iv;
					}
					ICryptoTransform encryptor = (ICryptoTransform)ColumnDescription.I(algo, key, ivec, 225, 202);
					
					data = encryptor.TransformFinalBlock(data, 0, data.Length);
				}
				catch (Exception e2)
				{
					String errorMsg = "Cannot open certificate store: could not decrypt data ("
						+ CodedException.P(e2) + ").";
					throw new CodedException(271, errorMsg);
				}
			}
			return data;
		}

		public static byte[] writeEncryptedData(byte[] data, String sPassword, byte[] csSalt)
		{
			// sPassword is passed in the csFormat position and the cipher is "", which the full
			// overload maps to 3DES, so keygen.C receives the password. The iteration count is 0
			// and no IV is given, so the salt is also the IV.
			byte[] ret = writeEncryptedData(data, sPassword, "", csSalt, null, 0, null);
			return ret;
		}

		public static byte[] writeEncryptedData(byte[] data, String csFormat, String csCipher, byte[] csSalt,
				String sProp, int iterationCount, byte[] iv)
		{
			SymmetricAlgorithm algo = null;
			byte[] key = null;
			String algorithm = "";
			int keysize = 0;

			// The TextByteUtil.ca test on csCipher comes first, so the "" passed by the short
			// overload selects 3DES along with the three explicit 3DES names; "AES-128-CBC" gives
			// a 16-byte key and anything else raises 271.
			if (TextByteUtil.ca(csCipher)
					|| StringEqualsProxy.Q(csCipher, "DES-EDE3-CBC", 649, 691)
					|| StringEqualsProxy.Q(csCipher, "3des-cbc", 1007, 981)
					|| StringEqualsProxy.Q(csCipher, "DES-EDE3-CFB", 1011, 969)) 
			{
				algorithm = "3des";
				keysize = 24;
			}
			else if (TextByteUtil.Be(csCipher, "AES-128-CBC")) 
			{
				algorithm = "aes";
				keysize = 16;
			}
			else
			{
				String errorMsg = RvB.J("Cannot open certificate store: unknown algorithm identifer \"", csCipher, "\".", 'd', 82);
				throw new CodedException(271, errorMsg);
			}

			key = new byte[keysize];

			try
			{
				algo = (SymmetricAlgorithm)EZd.yU(algorithm);
			}
			catch (Exception e) 
			{
				throw new CodedException(271, CodedException.P(e));
			}
			EZd.a(algo, FRC.F(csCipher, "CFB", 703, 645) ? CipherMode.CFB : CipherMode.CBC);
			// PKCS7 padding, unlike the None used in getEncryptedData, accepts any input length
			// and grows the output to the next block boundary: with 3DES's 8-byte blocks, 20 bytes
			// become 24 and 24 become 32.
			EZd.L(algo, PaddingMode.PKCS7);
			
			try
			{
				RnX keygen = new RnX();
				if (sProp != null)
				{
					keygen.r(sProp);
				}
				keygen.C(csFormat);
				if (csSalt != null && csSalt.Length > 8)
				{
					keygen.a(TextByteUtil.S(csSalt, 0, 8));
				}
				else
				{
					keygen.a(csSalt);
				}
				// The last argument is false because this path has no private-store variant; the
				// IV is csSalt unless a non-empty iv is given.
				keygen.P(iterationCount, key, null, false);
				
				byte[] ivec = csSalt;
				if (iv != null && iv.Length > 0)
				{
					ivec = iv;
				}
				ICryptoTransform encryptor = (ICryptoTransform)CreateEncryptorProxy.C(algo, key, ivec, '\u02E6', 647);
			
				data = encryptor.TransformFinalBlock(data, 0, data.Length);
			}
			catch (Exception e)
			{
				String errorMsg = "Could not encrypt data (" + CodedException.P(e) + ").";
				throw new CodedException(271, errorMsg);
			}
			
			return data;
		}

		public static byte[] writeEncrypted(byte[] data, String pemType, String sPassword)
		{
			// Produces the traditional encrypted PEM layout. An 8-byte random salt feeds
			// writeEncryptedData, which also uses it as the IV, and the same salt text goes into
			// the DEK-Info header after "DES-EDE3-CBC,". A reader can then recover key and IV from
			// the password and that one header value.
			byte[] salt = (byte[])EZd.yR(8);			
			byte[] encrypted = writeEncryptedData(data, sPassword, salt);
			String dekInfo = RvB.J("Proc-Type: 4,ENCRYPTED\r\nDEK-Info: DES-EDE3-CBC,", Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.y(8, salt, true)), "\r\n\r\n", '\u000B', 61);
			byte[] encoded = (byte[])TextByteUtil.C(encrypted, pemType, 5, 64, dekInfo);

			return encoded;
		}

		public static byte[] getDecrypted(byte[] data, String sPassword, String csCipher)
		{
			if (csCipher != null && !TextByteUtil.Be(csCipher, "none"))
			{
				// Only "aes256-cbc", compared after Http2ConnectionState.T has been applied to the
				// name, is decrypted. A null cipher or "none" returns data unchanged, and any
				// other name raises 271.
				csCipher = Http2ConnectionState.T(csCipher, 676, '\u0283');
				SymmetricAlgorithm algo = null;
				if (StringEqualsProxy.Q(csCipher, "aes256-cbc", 718, 756))
				{
					try 
					{
						algo = (SymmetricAlgorithm)EZd.yU("aes");
					}
					catch (Exception e)
					{
						throw new CodedException(271, CodedException.P(e));
					}
					EZd.a(algo, CipherMode.CBC);
					EZd.L(algo, PaddingMode.None);
					try
					{
						byte[] passBytes = TextByteUtil.HP(sPassword);
						// keyiv receives 32 bytes in two parts. After a 4-byte counter of value 0
						// and the password bytes are fed to the SHA1 instance, 20 bytes land at
						// offset 0. After RSn.x, a counter with counter[3] = 1 and the password
						// again give 12 more bytes at offset 20, making a 32-byte AES-256 key.
						byte[] keyiv = new byte[32];
						HashAlgorithm md = (HashAlgorithm)EZd.yW("SHA1");
						byte[] counter = new byte[4];
						ETd.W(md, counter, 0, 4, keyiv, 0, '\u03FA', 1023);
						RYO.l(md, passBytes, 0, passBytes.Length, '\u033B', 829);
						HashtableProxy.r(EZd.yP(md), 0, keyiv, 0, 20);
						RSn.x(md, 900, 1008);
						counter = new byte[4];
						counter[3] = 1;
						ETd.W(md, counter, 0, 4, keyiv, 20, '\u03E0', 997);
						RYO.l(md, passBytes, 0, passBytes.Length, '\u02C6', 704);
						HashtableProxy.r(EZd.yP(md), 0, keyiv, 20, 12);
					
						// The IV is a fresh 16-byte array, and padding is None, so data must be a
						// multiple of 16 bytes; any failure in derivation or decryption raises
						// 271.
						ICryptoTransform decryptor = (ICryptoTransform)ColumnDescription.I(algo, keyiv, new byte[16], 713, 738);
						
						data = decryptor.TransformFinalBlock(data, 0, data.Length);
					}
					catch (Exception e)
					{
						String errorMsg = RvB.J("Cannot open certificate store: could not decrypt data (",
								CodedException.P(e), ").", '\u01B1', 391);
						throw new CodedException(271, errorMsg);
					}
				}
				else 
				{
					String errorMsg = "Cannot open certificate store: unknown algorithm identifer \"" + csCipher + "\".";
					throw new CodedException(271, errorMsg);
				}
			}
			return data;
		}

		private static PrivateKeyInfoElement getPrivateKeyInfo(RSAParameters key)
		{
			// Fills an RSAPrivateKey with version 0 and the eight key values in order, then wraps
			// it as PKCS#8 PrivateKeyInfo under rsaEncryption. adjust reads data[0], so every
			// field must be non-null and non-empty.
			RMd rsaKey = new RMd();
			rsaKey.T.H = 0;
			rsaKey.l.t = adjust(key.Modulus);
			rsaKey.p.t = adjust(key.Exponent);
			rsaKey.Y.t = adjust(key.D);
			rsaKey.d.t = adjust(key.P);
			rsaKey.e.t = adjust(key.Q);
			rsaKey.o.t = adjust(key.DP);
			rsaKey.x.t = adjust(key.DQ);
			rsaKey.b.t = adjust(key.InverseQ);
			rsaKey.S.gdy = false;

			PrivateKeyInfoElement keyInfo = new PrivateKeyInfoElement();
			keyInfo.igv.H = 0;
			keyInfo.M.x.R = "1.2.840.113549.1.1.1";
			keyInfo.y.t = rsaKey.u();
			keyInfo.N.gdy = true;
			return keyInfo;
		}

		private static PrivateKeyInfoElement getPrivateKeyInfo(DSAParameters key)
		{
			// The DSA PrivateKeyInfo carries G, P and Q as algorithm parameters under id-dsa and
			// the private value X as its key payload; all four must be non-empty for adjust.
			RMp parameters = new RMp();
			parameters.U.t = adjust(key.G);
			parameters.F.t = adjust(key.P);
			parameters.w.t = adjust(key.Q);
			RML dsaKey = new RML();
			dsaKey.t = adjust(key.X);

			PrivateKeyInfoElement keyInfo = new PrivateKeyInfoElement();
			keyInfo.igv.H = 0;
			keyInfo.M.x.R = "1.2.840.10040.4.1";
			keyInfo.M.iha = parameters;
			keyInfo.y.t = dsaKey.u();
			keyInfo.N.gdy = true;
			return keyInfo;
		}

		public static byte[] getEncPrivateKey(String subject, int serialNumber, String sPassword, int startOffset, int validity, RSS cert, Raa certInfo, ObjectVector extensions, int keySize, String signerAlgorithm)
		{
			// rsaEncryption is the default. DSA is chosen when cert.Dz(), or certInfo.u() if cert
			// gives no match, equals "X957_DSA", the name getOIDName returns for id-dsa.
			String publicKeyEncryptionOID = "1.2.840.113549.1.1.1";
			if (cert != null && StringEqualsProxy.Q(cert.Dz(), "X957_DSA", 564, 526))
			{
				publicKeyEncryptionOID = "1.2.840.10040.4.1";
			}
			else if (certInfo != null && StringEqualsProxy.Q(certInfo.u(), "X957_DSA", 88, 98))
			{
				publicKeyEncryptionOID = "1.2.840.10040.4.1";
			}

			AsymmetricAlgorithm generator = null;
			Object key = null;
			PrivateKeyInfoElement privateKeyInfo = null;
			if (StringEqualsProxy.Q(publicKeyEncryptionOID, "1.2.840.113549.1.1.1", 359, 349))
			{
				// A new key pair of keySize is generated on every call. The OID above is always
				// one of the two tested here, so one branch always runs and privateKeyInfo is set.
				// The boxed parameters kept in key later feed createCertificate.
				generator = (AsymmetricAlgorithm)EZd.yo("RSA");
				EZd.yx(generator, keySize);
				RSAParameters rsaSpec = (RSAParameters)EZd.yk(generator, true);
				privateKeyInfo = getPrivateKeyInfo(rsaSpec);
				key = rsaSpec;
			}
			else if (StringEqualsProxy.Q(publicKeyEncryptionOID, "1.2.840.10040.4.1", 939, 913))
			{
				generator = (AsymmetricAlgorithm)EZd.yo("DSA");
				EZd.yx(generator, keySize);
				DSAParameters dsaSpec = (DSAParameters)EZd.yk(generator, true);
				privateKeyInfo = getPrivateKeyInfo(dsaSpec);
				key = dsaSpec;
			}

			// Bag protection uses an 8-byte salt and 2000 iterations. The key bag is encrypted
			// under pbeWithSHAAnd3-KeyTripleDES-CBC, for which pbeEncrypt derives a 192-bit key.
			PbeParametersElement pbeParams = new PbeParametersElement();
			byte[] salt = (byte[])EZd.yR(8);
			EZd.yL(salt);
			pbeParams.Q.t = salt;
			pbeParams.r.H = 2000;

			ShroudedKeyBagElement shroudedKey = new ShroudedKeyBagElement();
			shroudedKey.u.x.R = "1.2.840.113549.1.12.1.3";
			shroudedKey.u.iha = pbeParams;
			shroudedKey.J.t = pbeEncrypt(privateKeyInfo.u(), "1.2.840.113549.1.12.1.3", pbeParams.Q.t, pbeParams.r.H, sPassword);
			
			// localKeyId (1.2.840.113549.1.9.21) with the value from TextByteUtil.cg(16777216).
			// This same attribute object is attached to the key bag and to the new certificate's
			// bag, which ties the key to its certificate inside the PFX.
			Pkcs12AttributeElement localKeyId = new Pkcs12AttributeElement();
			localKeyId.n.R = "1.2.840.113549.1.9.21";
			OctetString keyIdValue = new OctetString();
			keyIdValue.t = TextByteUtil.cg(16777216);
			localKeyId.i.a(keyIdValue);
			
			Pkcs12AttributeElement friendlyName = new Pkcs12AttributeElement();
			friendlyName.n.R = "1.2.840.113549.1.9.20";
			// friendlyName (1.2.840.113549.1.9.20) is built from 18 values of FTS.N(rand, 0, 9)
			// and stored as a BMPString (tag 30) in UTF-16BE.
			String pw = "";
			Random rand = new Random();
			for (int i = 0; i < 18; i++)
			{
				pw = pw + FTS.N(rand, 0, 9, 257, 335);
			}
			BerElement nameValue = new BerElement();
			nameValue.T(30);
			nameValue.t = TextByteUtil.BK(pw, "UTF-16BE");
			friendlyName.i.a(nameValue);
			
			SafeBagElement bag = new SafeBagElement();
			// pkcs8ShroudedKeyBag type; the bag holds the encrypted PrivateKeyInfo plus both
			// attributes.
			bag.Q.R = "1.2.840.113549.1.12.10.1.2";
			bag.R.b = shroudedKey;
			bag.G.a(localKeyId);
			bag.G.a(friendlyName);

			SafeContentsElement keyContents = new SafeContentsElement();
			keyContents.a(bag);
			// The key safe goes in as plain id-data content; its protection is the shrouding
			// already applied to the bag itself.
			ROC keyData = new ROC();
			((BerElement)keyData).t = keyContents.u();

			ROi keyContentInfo = new ROi();
			((ObjectIdentifierElement)keyContentInfo.R).R = "1.2.840.113549.1.7.1";
			keyContentInfo.o.b = keyData;

			// When cert is given, the new certificate is issued and signed by cert's key;
			// otherwise it is self-signed with the generated key.
			RXR certificate = createCertificate(key, subject, serialNumber, startOffset, validity, cert, extensions, signerAlgorithm);

			CertificateValueElement certBag = new CertificateValueElement();
			certBag.t = certificate.u();

			SafeContentsElement certContents = new SafeContentsElement();
			// Only the new certificate's bag carries localKeyId. Each certificate returned by
			// cert.B() is added after it with no attributes.
			addCertBag(certContents, localKeyId, certBag);

			if (cert != null)
			{
				RSS[] chain = (RSS[])cert.B();
				for (int i = 0; i < chain.Length; i++)
				{
					CertificateValueElement chainItem = new CertificateValueElement();
					chainItem.t = chain[i].DA();
					addCertBag(certContents, null, chainItem);
				}
			}
			
			// salt goes through EZd.yL again and is put back into the same pbeParams object the
			// key bag references. keyData took keyContents.u() earlier, so the key bag content
			// already stored is what keyContentInfo carries.
			EZd.yL(salt);
			pbeParams.Q.t = salt;
			// The certificate safe becomes encryptedData under pbeWithSHAAnd40BitRC2-CBC
			// (1.2.840.113549.1.12.1.6, a 40-bit key in pbeEncrypt). When ComponentCore.K is set,
			// pbeEncrypt ends this path with a 271 CodedException.
			CmsEncryptedDataElement encData = new CmsEncryptedDataElement();
			encData.f.H = 0;
			((ObjectIdentifierElement)encData.A.R).R = "1.2.840.113549.1.7.1";
			encData.A.K.x.R = "1.2.840.113549.1.12.1.6";
			encData.A.K.iha = pbeParams;
			((BerElement)encData.A.ihb).t = pbeEncrypt(certContents.u(), "1.2.840.113549.1.12.1.6", pbeParams.Q.t, pbeParams.r.H, sPassword);
			
			ROi encInfo = new ROi();
			((ObjectIdentifierElement)encInfo.R).R = "1.2.840.113549.1.7.6";
			encInfo.o.b = encData;

			// Content order is the plain key safe first, then the encrypted certificate safe; the
			// MAC below covers authSafe as built here.
			AuthenticatedSafeElement authSafe = new AuthenticatedSafeElement();
			authSafe.a(keyContentInfo);
			authSafe.a(encInfo);
			
			MacDataElement macData = new MacDataElement();
			// The MAC uses SHA-1 (1.3.14.3.2.26) with its own fresh 20-byte salt, separate from
			// the bag salt; computeMac runs over authSafe.u() with the same password.
			macData.F.t.x.R = "1.3.14.3.2.26";
			macData.F.t.iha.L(false);

			salt = new byte[20];
			EZd.yL(salt);
			macData.l.t = salt;
			((BerElement)macData.F.w).t = computeMac(authSafe.u(), salt, sPassword);
			macData.A.L(false);
			
			PfxElement pfx = new PfxElement();
			// PFX version 3. authSafe is wrapped again as id-data, and pfx.u() is the returned
			// result.
			pfx.i.H = 3;
			((ObjectIdentifierElement)pfx.S.R).R = "1.2.840.113549.1.7.1";
			pfx.S.o.b = new OctetString(authSafe.u());
			pfx.n = macData;
			byte[] ret = pfx.u();

			return ret;
		}

		public static RXR createCertificate(object oKey, String subject, int serialNumber, int startOffset, int validity, RSS cert, ObjectVector extensions, String signerAlgorithm)
		{
			// The key type comes from the runtime type of the boxed oKey. RSA uses the OID from
			// GetSignatureOID(signerAlgorithm). DSA is fixed to dsa-with-SHA1 (1.2.840.10040.4.3).
			// EC starts at ecdsa-with-SHA256 but is replaced by the curve's OID further down.
			String keyAlgorithm = "1.2.840.113549.1.1.1";
			String signatureOID = GetSignatureOID(signerAlgorithm);
			if (oKey is DSAParameters)
			{
				keyAlgorithm = "1.2.840.10040.4.1";
				signatureOID = "1.2.840.10040.4.3";
			}
			else if (oKey is EcKeyParameters)
			{
				keyAlgorithm = "1.2.840.10045.2.1";
				signatureOID = "1.2.840.10045.4.3.2";
			}

			VersionNumberElement version = new VersionNumberElement();
			// Version numbers are zero-based, so 2 encodes an X.509 v3 certificate; the serial
			// comes from TextByteUtil.cg(serialNumber) through an Asn1Codec.BigNumber.
			version.H = 2;
			RXR certificate = new RXR();
			certificate.Q.t.b = version;
			certificate.Q.T.t = new Asn1Codec.BigNumber(1, TextByteUtil.cg(serialNumber)).ys();

			// With no cert the issuer DN is the subject itself (self-issued). Otherwise it is the
			// DN text from cert.DG(). The subject is always parsed from the subject argument.
			if (cert == null)
			{
				certificate.Q.R.v = getParsedDN(subject);
			}
			else
			{
				certificate.Q.R.v = getParsedDN(cert.DG());
			}

			// notBefore is the time from UpdateUser.W shifted by startOffset through njE.Y.
			// notAfter reads the time again, applies startOffset and then validity. Both pass
			// through toEmailDate, so years before 2050 get the two-digit form.
			TimeElement notBefore = certificate.Q.ihd.b;
			DateTime startTime = MelmeTro.AppOps.UpdateUser.W(195, 204);
			notBefore.e = toEmailDate(njE.Y(ref startTime, startOffset, '\u034B', 866));
			TimeElement notAfter = certificate.Q.ihd.a;
			startTime = MelmeTro.AppOps.UpdateUser.W(784, 799);
			startTime = njE.Y(ref startTime, startOffset, '\n', 35);
			notAfter.e = toEmailDate(njE.Y(ref startTime, validity, '\u02F0', 729));
			certificate.Q.v.v = getParsedDN(subject);
			byte[] encoded = null;

			if (StringEqualsProxy.Q(keyAlgorithm, "1.2.840.113549.1.1.1", 142, 180))
			{
				RSAParameters rsaKey = (RSAParameters)oKey;
				ROu publicKey = new ROu();
				publicKey.F.t = rsaKey.Exponent;
				publicKey.w.t = rsaKey.Modulus;
				encoded = publicKey.u();
				// A BIT STRING's content starts with a count of unused bits. bytes is one longer
				// than the key encoding and its first byte stays at the runtime's zero default,
				// which means "none unused".
				byte[] bytes = new byte[encoded.Length + 1];
				RMO.y(encoded, 0, bytes, 1, encoded.Length);
				certificate.Q.ihe.t.x.R = "1.2.840.113549.1.1.1";
				certificate.Q.ihe.T.t = bytes;
				certificate.Q.ihe.ihc = publicKey;
				certificate.Q.j.x.R = signatureOID;
			}
			else if (StringEqualsProxy.Q(keyAlgorithm, "1.2.840.10040.4.1", 369, 331))
			{
				// For DSA, P, Q and G travel in the algorithm identifier's parameters, and the
				// public value Y alone sits in the BIT STRING as an INTEGER.
				DSAParameters dsaKey = (DSAParameters)oKey;
				RMp parameters = new RMp();
				parameters.U.t = adjust(dsaKey.G);
				parameters.F.t = adjust(dsaKey.P);
				parameters.w.t = adjust(dsaKey.Q);
				IntegerBytesElement publicKey = new IntegerBytesElement();
				publicKey.t = adjust(dsaKey.Y);
				encoded = publicKey.u();
				byte[] bytes = new byte[encoded.Length + 1];
				RMO.y(encoded, 0, bytes, 1, encoded.Length);
				certificate.Q.ihe.t.x.R = "1.2.840.10040.4.1";
				certificate.Q.ihe.T.t = bytes;
				certificate.Q.ihe.ihc = publicKey;
				certificate.Q.ihe.t.iha = parameters;
				certificate.Q.j.x.R = signatureOID;
			}
			else if (StringEqualsProxy.Q(keyAlgorithm, "1.2.840.10045.2.1", 473, 483))
			{
				EcKeyParameters ecKeyEncodingParameters = (EcKeyParameters)oKey;
				// An EC key needs both public coordinates (t and M) or creation stops. The point
				// encoding comes from RSu.a with the curve index, the algorithm parameters hold
				// the curve OID from EZO.K, and getECSignatureOID re-derives the signature OID,
				// throwing for curve indexes other than 0, 1 and 2.
				if (ecKeyEncodingParameters.t == null || ecKeyEncodingParameters.M == null)
				{
					throw new CodedException("No EC public key.");
				}

				byte[] x9encoded = (byte[])RSu.a(ecKeyEncodingParameters.t, ecKeyEncodingParameters.M, ecKeyEncodingParameters.K);

				BitStringElement ecPublicKey = new BitStringElement(x9encoded);
				byte[] bytes = new byte[x9encoded.Length + 1];
				RMO.y(x9encoded, 0, bytes, 1, x9encoded.Length);
				certificate.Q.ihe.t.x.R = "1.2.840.10045.2.1";
				certificate.Q.ihe.T.t = bytes;
				certificate.Q.ihe.ihc = ecPublicKey;
				ObjectIdentifierElement curveOid = new ObjectIdentifierElement();
				curveOid.R = EZO.K(ecKeyEncodingParameters.K);
				signatureOID = getECSignatureOID(ecKeyEncodingParameters.K);
				certificate.Q.ihe.t.iha = curveOid;
				certificate.Q.j.x.R = signatureOID;
			}

			// Extensions are written only when the list is non-empty. A critical extension gets
			// the single byte 255, the DER encoding of BOOLEAN TRUE; a non-critical one has gdy
			// cleared.
			if (extensions != null && extensions.v() > 0)
			{
				certificate.Q.ihf.gdy = true;
				RXu extList = new RXu();
				for (int i = 0; i < extensions.v(); i++)
				{
					RSg ext = (RSg)extensions.r(i);
					RXi attr = new RXi();
					attr.Q.R = (String)ext.i();
					attr.f.t = ext.C();
					if (ext.N())
					{
						attr.i.gdy = true;
						attr.i.t = new byte[1] { 255 };
					}
					else
					{
						attr.i.gdy = false;
					}

					extList.a(attr);
				}

				certificate.Q.ihf.t = extList.u();
			}

			// With an issuer cert, the signing key comes from cert by cert.Dv(): 1 signs RSA using
			// the hash from getHashAlg(signatureOID), 2 signs DSA with SHA1, and 3 is refused.
			// Without cert, the subject's own oKey signs.
			if (cert != null)
			{
				if (cert.Dv() == 1)
				{
					certificate.T.x.R = signatureOID;
					RSAParameters signKey = (RSAParameters)getKey(cert);
					encoded = (byte[])EZd.P(signKey, certificate.Q.u(), getHashAlg(signatureOID));
				}
				else if (cert.Dv() == 2)
				{
					certificate.T.x.R = signatureOID;
					DSAParameters signKey = (DSAParameters)getKeyDSA(cert);
					byte[] sigBytes = (byte[])EZd.P(signKey, certificate.Q.u(), "SHA1");
					RMH sig = new RMH();
					// The DSA result from EZd.P is split into two 20-byte halves at offsets 0 and
					// 20, which become the two integers of the RMH signature sequence.
					sig.i.t = TextByteUtil.S(sigBytes, 0, 20);
					sig.w.t = TextByteUtil.S(sigBytes, 20, 20);
					encoded = sig.u();
				}
				else if (cert.Dv() == 3)
				{
					throw new CodedException("Issue EC certificate is not supported.");
				}
			}
			else if (StringEqualsProxy.Q(keyAlgorithm, "1.2.840.113549.1.1.1", 598, 620))
			{
				certificate.T.x.R = signatureOID;
				RSAParameters pKey = (RSAParameters)oKey;
				encoded = (byte[])EZd.P(pKey, certificate.Q.u(), getHashAlg(signatureOID));
			}
			else if (StringEqualsProxy.Q(keyAlgorithm, "1.2.840.10040.4.1", 209, 235))
			{
				certificate.T.x.R = signatureOID;
				DSAParameters pKey = (DSAParameters)oKey;
				byte[] sigBytes = (byte[])EZd.P(pKey, certificate.Q.u(), "SHA1");
				RMH sig = new RMH();
				sig.i.t = TextByteUtil.S(sigBytes, 0, 20);
				sig.w.t = TextByteUtil.S(sigBytes, 20, 20);
				encoded = sig.u();
			}
			else if (StringEqualsProxy.Q(keyAlgorithm, "1.2.840.10045.2.1", 596, 622))
			{
				certificate.T.x.R = signatureOID;
				EcKeyParameters ecPKey = (EcKeyParameters)oKey;
				byte[] sigBytes = (byte[])EZd.P(ecPKey, certificate.Q.u(), getECHashAlg(signatureOID));

				// The EC result is split evenly into two integers: a 64-byte value gives 32 + 32,
				// a 96-byte value 48 + 48.
				RMj sig = new RMj();
				sig.n.t = TextByteUtil.S(sigBytes, 0, sigBytes.Length / 2);
				sig.L.t = TextByteUtil.S(sigBytes, sigBytes.Length / 2, sigBytes.Length / 2);
				encoded = sig.u();
			}

			// The signature value also gets a leading zero unused-bits byte; verifyCertificate
			// reads past that first byte.
			byte[] signature = new byte[encoded.Length + 1];
			RMO.y(encoded, 0, signature, 1, encoded.Length);
			certificate.f.t = signature;
			return certificate;
		}

		public static bool verifyCertificate(byte[] data, byte[] csCert)
		{
			// Parses data as an RXL and checks its j part against a CA object built from csCert.
			RXL parsed = new RXL();
			parsed.u(data);
			bool ret = verifyCertificate(parsed.j, new RSS(csCert));
			return ret;
		}

		/// <summary>
		/// Each branch reads the signature value from offset 1, past the unused-bits byte. For DSA,
		/// the two RMH integers are concatenated into one buffer before checking. The signed bytes
		/// are req.Q.u(), and the hash follows the request's signature OID, except DSA which always
		/// uses SHA1. A CA type outside 1–3 returns false.
		/// </summary>
		public static bool verifyCertificate(RXR req, RSS caCert)
		{
			bool result = false;
			if (caCert.Dv() == 1)
			{
				RSAParameters key = (RSAParameters)getKey(caCert);

				result = EZd.L(key, TextByteUtil.S(req.f.t, 1, req.f.t.Length - 1), req.Q.u(), getHashAlg(req.T.x.R));
			}
			else if (caCert.Dv() == 2)
			{
				DSAParameters key = (DSAParameters)getKeyDSA(caCert);
				RMH parsedSig = new RMH();
				parsedSig.Ye(req.f.t, 1);
				byte[] sig = new byte[parsedSig.i.t.Length + parsedSig.w.t.Length];
				RMO.y(parsedSig.i.t, 0, sig, 0, parsedSig.i.t.Length);
				RMO.y(parsedSig.w.t, 0, sig, parsedSig.i.t.Length, parsedSig.w.t.Length);

				result = EZd.L(key, sig, req.Q.u(), "SHA1");
			}
			else if (caCert.Dv() == 3)
			{
				EcKeyParameters ecKey = (EcKeyParameters)getKeyEC(caCert);
				ByteArrayBuilder s = new ByteArrayBuilder(req.f.t, 1, req.f.t.Length - 1);

				result = EZd.L(ecKey, s.D(), req.Q.u(), getECHashAlg(req.T.x.R));
			}
			return result;
		}

		/// <summary>
		/// Maps RSA signature OIDs to .NET hash names; the OIW sha1WithRSASignature OID
		/// 1.3.14.3.2.29 also gives SHA1. Unknown OIDs throw CryptographicException rather than
		/// CodedException, and it reaches both createCertificate and verifyCertificate.
		/// </summary>
		private static String getHashAlg(String OID)
		{
			String alg;
			if (StringEqualsProxy.Q(OID, "1.2.840.113549.1.1.2", 610, 600))
			{
				alg = "MD2";
			}
			else if (StringEqualsProxy.Q(OID, "1.2.840.113549.1.1.4", 685, 663))
			{
				alg = "MD5";
			}
			else if (StringEqualsProxy.Q(OID, "1.2.840.113549.1.1.5", 601, 611) || StringEqualsProxy.Q(OID, "1.3.14.3.2.29", 276, 302))
			{
				alg = "SHA1";
			}
			else if (StringEqualsProxy.Q(OID, "1.2.840.113549.1.1.11", 690, 648))
			{
				alg = "SHA256";
			}
			else if (StringEqualsProxy.Q(OID, "1.2.840.113549.1.1.12", 34, 24))
			{
				alg = "SHA384";
			}
			else if (StringEqualsProxy.Q(OID, "1.2.840.113549.1.1.13", 255, 197))
			{
				alg = "SHA512";
			}
			else if (OID.Equals("1.2.840.113549.1.1.14"))
			{
				alg = "SHA224";
			}
			else 
			{
				throw new CryptographicException("Unsupported hash.");
			}
			return alg;
		}

		/// <summary>
		/// Same mapping for the ecdsa-with-SHA1 and SHA-2 family OIDs; anything else throws
		/// CryptographicException.
		/// </summary>
		private static String getECHashAlg(String OID)
		{
			String alg;
			if (StringEqualsProxy.Q(OID, "1.2.840.10045.4.1", 637, 583))
			{
				alg = "SHA1";
			}
			else if (StringEqualsProxy.Q(OID, "1.2.840.10045.4.3.2", 291, 281))
			{
				alg = "SHA256";
			}
			else if (StringEqualsProxy.Q(OID, "1.2.840.10045.4.3.3", 843, 881))
			{
				alg = "SHA384";
			}
			else if (StringEqualsProxy.Q(OID, "1.2.840.10045.4.3.4", 598, 620))
			{
				alg = "SHA512";
			}
			else if (StringEqualsProxy.Q(OID, "1.2.840.10045.4.3.1", 877, 855))
			{
				alg = "SHA224";
			}
			else 
			{
				throw new CryptographicException("Unsupported hash.");
			}
			return alg;
		}

		/// <summary>
		/// Curve indexes 0, 1 and 2 select ecdsa-with-SHA256, SHA384 and SHA512, matching
		/// getECHashAlg's entries. Other indexes throw, so createCertificate only handles these
		/// three curves.
		/// </summary>
		private static String getECSignatureOID(int curve)
		{
			String OID;

			if (curve == 0)
			{
				OID = "1.2.840.10045.4.3.2";
			}
			else if (curve == 1)
			{
				OID = "1.2.840.10045.4.3.3";
			}
			else if (curve == 2)
			{
				OID = "1.2.840.10045.4.3.4";
			}
			else 
			{
				throw new CryptographicException("Unsupported curve.");
			}
			return OID;
		}

		/// <summary>
		/// A null or empty name gives sha1WithRSAEncryption. Otherwise the name normalized by
		/// ResultColumn.F is checked in order for MD2, MD5, SHA1, SHA256, SHA384, SHA512 and SHA224
		/// (the last through IndexOf), and the first hit wins. An unmatched name is returned
		/// unchanged, so a dotted OID can be passed straight through.
		/// </summary>
		public static String GetSignatureOID(String sig)
		{
			String oid;
			if (sig == null || sig.Length <= 0)
			{
				oid = "1.2.840.113549.1.1.5";
			}
			else
			{
				String algs = ResultColumn.F(sig, 803, '\u031E');
				if (MelmeTro.OdataOps.DeleteTable.t(algs, "MD2", 701, 759) >= 0)
				{
					oid = "1.2.840.113549.1.1.2";
				}
				else if (MelmeTro.OdataOps.DeleteTable.t(algs, "MD5", 388, 462) >= 0)
				{
					oid = "1.2.840.113549.1.1.4";
				}
				else if (MelmeTro.OdataOps.DeleteTable.t(algs, "SHA1", 926, 980) >= 0
						|| MelmeTro.OdataOps.DeleteTable.t(algs, "SHA-1", 399, 453) >= 0)
				{
					oid = "1.2.840.113549.1.1.5";
				}
				else if (MelmeTro.OdataOps.DeleteTable.t(algs, "SHA256", 235, 161) >= 0
						|| MelmeTro.OdataOps.DeleteTable.t(algs, "SHA-256", 473, 403) >= 0)
				{
					oid = "1.2.840.113549.1.1.11";
				}
				else if (MelmeTro.OdataOps.DeleteTable.t(algs, "SHA384", 955, 1009) >= 0 
						|| MelmeTro.OdataOps.DeleteTable.t(algs, "SHA-384", 816, 890) >= 0)
				{
					oid = "1.2.840.113549.1.1.12";
				}
				else if (MelmeTro.OdataOps.DeleteTable.t(algs, "SHA512", 108, 38) >= 0 
						|| MelmeTro.OdataOps.DeleteTable.t(algs, "SHA-512", 873, 803) >= 0)
				{
					oid = "1.2.840.113549.1.1.13";
				}
				else if (algs.IndexOf("SHA224") >= 0 || algs.IndexOf("SHA-224") >= 0)
				{
					oid = "1.2.840.113549.1.1.14";
				}
				else
				{
					oid = sig;
				}
			}
			return oid;
		}

		private static byte[] pbeEncrypt(byte[] content, String algorithm, byte[] salt, int iterationCount, String password)
		{
			// Key sizes follow the PKCS#12 PBE OIDs: .1 and .4 give 128 bits, .2 and .6 give 40,
			// .3 gives 192, and .5 gives 128. An unlisted OID keeps the default 40 but then falls
			// to the last branch below.
			int keysize = 40;
			if (StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.1", 144, 170))
			{
				keysize = 128;
			}
			else if (StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.2", 306, 264))
			{
				keysize = 40;
			}
			else if (StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.3", 610, 600))
			{
				keysize = 192;
			}
			else if (StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.4", 941, 919))
			{
				keysize = 128;
			}
			else if (StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.5", 942, 916))
			{
				keysize = 128;
			}
			else if (StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.6", 274, 296))
			{
				keysize = 40;
			}
			RnB gen = new RnB();
			gen.u(salt);
			gen.g("SHA1");
			gen.H(password);
			byte[] b;
			try 
			{
				// RnB is set up with the salt, SHA1 and the password; keysize/8 bytes of key (24
				// for 3DES, 5 for 40-bit RC2) and 8 bytes of IV are derived with the same
				// iteration count.
				byte[] key = (byte[])gen.L(iterationCount, keysize / 8);
				byte[] kiv = (byte[])gen.E(iterationCount, 8);
				// OIDs .1/.2 go to RBg.y with the key only, .3/.4 to RBd.K with key and IV, and
				// .5/.6 to RBF.P, which also gets keysize. While ComponentCore.K is set, the first
				// and last pairs are refused. Any exception in this block becomes the 271
				// "password is not correct" error, so those refusals surface with that message.
				if (StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.1", 245, 207) || StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.2", 425, 403))
				{
					if (ComponentCore.K)
					{
						throw new CodedException(271,
								"Cannot open certificate store: RC4 is not supported in FIPS compliance mode.");
					}
					b = RBg.y(content, key);
				}
				else if (StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.3", 618, 592) || StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.4", 411, 417))
				{
					b = RBd.K(content, key, kiv);
				}
				else if (StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.5", 386, 440) || StringEqualsProxy.Q(algorithm, "1.2.840.113549.1.12.1.6", 24, 34))
				{
					if (ComponentCore.K)
					{
						throw new CodedException(271,
								"Cannot open certificate store: RC2 is not supported in FIPS compliance mode.");
					}
					b = RBF.P(content, key, kiv, keysize);
				}
				else 
				{
					// An unrecognized algorithm OID yields the ComponentCore.gfr value instead of
					// ciphertext.
					b = (byte[])ComponentCore.gfr;
				}
			}
			catch (Exception)
			{
				throw new CodedException(271,
						"Cannot open certificate store: The specified password is not correct.");
			}

			return b;
		}

		/// <summary>
		/// A DER INTEGER whose first byte has the high bit set reads as negative. When data[0]
		/// &gt;= 128, a one-byte-longer array is built whose first byte stays at the runtime's zero
		/// default. {0x80, 0x01} becomes {0x00, 0x80, 0x01}, while {0x7F} is returned as the same
		/// array. data must be non-null and non-empty.
		/// </summary>
		private static byte[] adjust(byte[] data)
		{
			if (data[0] >= 128)
			{
				byte[] newData = new byte[data.Length + 1];
				RMO.y(data, 0, newData, 1, data.Length);
				return newData;
			}
			return data;
		}

		private static void addCertBag(SafeContentsElement contentType, Pkcs12AttributeElement attributes, CertificateValueElement certInfo)
		{
			CertBagElement secretBag = new CertBagElement();
			// The cert bag is typed x509Certificate (1.2.840.113549.1.9.22.1) and wrapped in a
			// certBag SafeBag (1.2.840.113549.1.12.10.1.3); attributes are added only when given.
			secretBag.y.R = "1.2.840.113549.1.9.22.1";
			secretBag.W.b = certInfo;

			SafeBagElement bag = new SafeBagElement();
			bag.Q.R = "1.2.840.113549.1.12.10.1.3";
			bag.R.b = secretBag;

			if (attributes != null)
			{
				bag.G.a(attributes);
			}
			contentType.a(bag);
		}

		private static byte[] computeMac(byte[] data, byte[] salt, String password)
		{
			RnB gen = new RnB();
			gen.u(salt);
			gen.g("SHA1");
			gen.H(password);
			byte[] hash;
			try
			{
				// The MAC key is 20 bytes from gen.O with the iteration argument fixed at 1,
				// independent of the 2000 used for the bags. It keys HMACSHA1 over data, and any
				// failure raises 222.
				byte[] key = (byte[])gen.O(1, 20);
				KeyedHashAlgorithm hMac = (KeyedHashAlgorithm)EZd.yj("HMACSHA1");
				EZd.yF(hMac, key);
				hash = (byte[])ComputeHashProxy.t<HashAlgorithm>(hMac, data, 137, 159);
			}
			catch (Exception)
			{
				throw new CodedException(222, "The specified password is not correct.");
			}
			return hash;
		}

		/// <summary>
		/// Returns the next token from st after st.C() or null when st is empty. Three forms follow
		/// from the character tests: a lone '=' or ','; a quoted run ending at the first '"' not
		/// preceded by a backslash; and a bare run ending before an unescaped ',' or '='. A quote
		/// that never closes yields null. The lengths passed are 1, i + 1 and i respectively, and a
		/// bare run reaching the end takes the rest of the buffer.
		/// </summary>
		private static String nextToken(GrowableByteBuffer st)
		{
			GrowableByteBuffer sb = new GrowableByteBuffer();
			st.C();
			if (st.O() == 0)
			{
				return null;
			}
			else if (st.Sp(0) == '=' || st.Sp(0) == ',')
			{
				sb.SN(st);
				sb.H(0, 1);
				st.Sk(1);
				return sb.i();
			}
			else if (st.Sp(0) == '"')
			{
				for (int i = 1; i < st.O(); i++)
				{
					if (st.Sp(i) == '\\')
					{
						i++;
					}
					else if (st.Sp(i) == '"') 
					{
						sb.SN(st);
						sb.H(0, i + 1);
						st.Sk(i + 1);
						return sb.i();
					}
				}
				return null;
			}
			else
			{
				for (int i = 0; i < st.O(); i++)
				{
					if (st.Sp(i) == '\\') 
					{
						i++;
					}
					else if (st.Sp(i) == ',' || st.Sp(i) == '=') 
					{
						sb.SN(st);
						sb.H(0, i);
						st.Sk(i);
						return sb.i();
					}
				}
				sb.SN(st);
				st.D();

				return sb.i();
			}
		}

		/// <summary>
		/// Canonicalizes "name=value" lists so DN texts can be compared regardless of attribute
		/// order. Any exception, or a sequence that doesn't parse as name, '=', value and
		/// separator, returns DN untouched.
		/// </summary>
		public static String sortDN(String DN)
		{
			String Ret = "";
			try 
			{
				ObjectVector sbNames = new ObjectVector();
				ObjectVector vValues = new ObjectVector();
				GrowableByteBuffer st = new GrowableByteBuffer();
				st.m(DN);
				while (st.O() > 0)
				{
					String oid = nextToken(st);
					// The token after a name is tested with StringEqualityProxy.N against "=";
					// when it holds, DN comes back as given.
					if (StringEqualityProxy.N(nextToken(st), "=", 66, 115))
					{
						return DN;
					}
					String value = nextToken(st);
					ListAddProxy.R<Object, ArrayList>(sbNames, oid, 994, 897);
					ListAddProxy.R<Object, ArrayList>(vValues, value, 86, 53);
					String o = nextToken(st);
					// The loop ends when no separator token came back and st is empty; a separator
					// that StringEqualityProxy.N flags against "," returns DN unchanged.
					if (!(o is String || st.O() != 0))
					{
						break;
					}
					if (StringEqualityProxy.N(o, ",", 89, 104))
					{
						return DN;
					}
				}

				for (int i = 0; i < sbNames.v(); i++)
				{
					// Names matching "S" under FRC.F are renamed "ST" before sorting, so both
					// spellings sort and print as one name.
					if (FRC.F((String)sbNames.r(i), "S", 276, 301))
					{
						sbNames.f("ST", i);
					}
				}

				// Bubble sort that moves each name together with its value. For three pairs, the
				// pass for i = 0 compares positions 1-2 and then 0-1, and the pass for i = 1
				// compares 1-2 again. A swap happens when HY.f ranks the earlier name higher, or
				// the names tie and the earlier value ranks higher. Output is joined with a bare
				// ",".
				for (int i = 0; i < sbNames.v(); i++)
				{
					for (int j = sbNames.v() - 1; j > i; j--)
					{
						String n1 = (String)sbNames.r(j - 1);
						String n2 = (String)sbNames.r(j);
						String v1 = (String)vValues.r(j - 1);
						String v2 = (String)vValues.r(j);
						if (HY.f(n1, n2, 17, '+') > 0 || 
							(HY.f(n1, n2, 812, '\u0316') == 0 && 
							HY.f(v1, v2, 591, '\u0275') > 0))
						{
							sbNames.f(n2, j - 1);
							vValues.f(v2, j - 1);
							sbNames.f(n1, j);
							vValues.f(v1, j);
						}
					}
				}

				for (int i = 0; i < sbNames.v(); i++)
				{
					if (Ret.Length > 0)
					{
						Ret = Ret + ",";
					}
					Ret = Ret + sbNames.r(i) + "=" + vValues.r(i);
				}
			}
			catch (Exception)
			{
				Ret = DN;
			}
			return Ret;
		}

		public static bool containsDN(String dn, String text)
		{
			// A direct occurrence of dn in text is checked first; only when that fails is dn
			// rebuilt below.
			if (MelmeTro.OdataOps.DeleteTable.t(text, dn, 334, 260) >= 0)
			{
				return true;
			}

			Riw sb = new Riw();
			int pos = 0;
			bool inQuote = false;
			// pos resets to 0 at each comma outside quotes, so spaces at the start of every RDN
			// are skipped. inQuote flips on each '"', so commas inside quoted values are kept as
			// characters. Separators are written as ", ", and the rebuilt text is searched for in
			// text with IndexOf.
			for (int i = 0; i < dn.Length; i++)
			{
				char ch = dn[i];
				if (pos == 0 && ch == ' ')
				{
					continue;
				}

				if (!inQuote && ch == ',')
				{
					pos = 0;
					sb.u(0, ", ");
				}
				else
				{
					if (ch == '"')
					{
						inQuote = !inQuote;
					}
					sb.K(pos, new char[] { ch });
					pos++;
				}
			}
			return text.IndexOf(sb.B()) >= 0;
		}

		/// <summary>
		/// Covers signature OIDs first and otherwise defers to getOIDName. 1.3.14.3.2.29 therefore
		/// returns "sha1RSA" here and never reaches getOIDName's "OIWSEC_sha1RSASign" entry.
		/// </summary>
		public static String getAlgorithmName(String msg)
		{
			if (StringEqualsProxy.Q(msg, "1.3.14.3.2.29", 412, 422))
			{
				return "sha1RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.5", 20, 46))
			{
				return "RSA_SHA1RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10040.4.3", 437, 399))
			{
				return "DATA_STRUCTURE";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.4", 829, 775))
			{
				return "RSA_MD5";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10045.4.1", 611, 601))
			{
				return "ECDSA_SHA1";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10045.4.3.1", 744, 722))
			{
				return "ECDSA_SHA224";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10045.4.3.2", 646, 700))
			{
				return "ECDSA_SHA256";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10045.4.3.3", 821, 783))
			{
				return "ECDSA_SHA384";
			}
			else if (msg.Equals("1.2.840.10045.4.3.4"))
			{
				return "ECDSA_SHA512";
			}
			return getOIDName(msg);
		}

		public static String getOIDName(String msg)
		{
			// Lookup from OID text to a display name, where the first matching branch wins and an
			// unknown OID is returned as given. "RSA_RSA" and "X957_DSA" are the names
			// getSubjectKeyType returns and getEncPrivateKey compares against, so they must stay
			// in step.
			if (StringEqualsProxy.Q(msg, "1.2.840.113549", 131, 185))
			{
				return "RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1", 383, 325))
			{
				return "PKCS";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.2", 448, 506))
			{
				return "RSA_HASH";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.3", 337, 363))
			{
				return "RSA_ENCRYPT";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1", 719, 757))
			{
				return "PKCS_1";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.2", 16, 42))
			{
				return "PKCS_2";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.3", 598, 620))
			{
				return "PKCS_3";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.4", 173, 151))
			{
				return "PKCS_4";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.5", 258, 312))
			{
				return "PKCS_5";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.6", 321, 379))
			{
				return "PKCS_6";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.7", 412, 422))
			{
				return "PKCS_7";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.8", 734, 740))
			{
				return "PKCS_8";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9", 324, 382))
			{
				return "PKCS_9";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.10", 865, 859))
			{
				return "PKCS_10";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.12", 579, 633))
			{
				return "PKCS_12";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.2", 107, 81))
			{
				return "RSA_MD2";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.3", 299, 273))
			{
				return "RSA_MD4";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.4", 707, 761))
			{
				return "RSA_MD5";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.1", 846, 884))
			{
				return "RSA_RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.2", 271, 309))
			{
				return "RSA_MD2RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.3", 173, 151))
			{
				return "RSA_MD4RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.4", 155, 161))
			{
				return "RSA_MD5RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.5", 240, 202))
			{
				return "RSA_SHA1RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.6", 349, 359))
			{
				return "RSA_SETOAEP_RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.11", 971, 1009))
			{
				return "RSA_SHA256RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.12", 237, 215))
			{
				return "RSA_SHA384RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.13", 886, 844))
			{
				return "RSA_SHA512RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.1.14", 225, 219))
			{
				return "RSA_SHA224RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.3.1", 1012, 974))
			{
				return "RSA_DH";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.7.1", 813, 791))
			{
				return "RSA_data";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.7.2", 824, 770))
			{
				return "RSA_signedData";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.7.3", 666, 672))
			{
				return "RSA_envelopedData";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.7.4", 401, 427))
			{
				return "RSA_signEnvData";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.7.5", 339, 361))
			{
				return "RSA_digestedData";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.7.5", 1008, 970))
			{
				return "RSA_hashedData";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.7.6", 513, 571))
			{
				return "RSA_encryptedData";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.1", 629, 591))
			{
				return "RSA_emailAddr";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.2", 790, 812))
			{
				return "RSA_unstructName";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.3", 606, 612))
			{
				return "RSA_contentType";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.4", 27, 33))
			{
				return "RSA_messageDigest";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.5", 191, 133))
			{
				return "RSA_signingTime";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.6", 456, 498))
			{
				return "RSA_counterSign";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.7", 754, 712))
			{
				return "RSA_challengePwd";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.8", 769, 827)) {
				return "RSA_unstructAddr";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.9", 872, 850)) {
				return "RSA_extCertAttrs";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.15", 260, 318)) {
				return "RSA_SMIMECapabilities";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.1.9.15.1", 380, 326)) {
				return "RSA_preferSignedData";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.3.2", 570, 512))
			{
				return "RSA_RC2CBC";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.3.4", 464, 490))
			{
				return "RSA_RC4";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.3.7", 329, 371))
			{
				return "RSA_DES_EDE3_CBC";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.113549.3.9", 529, 555))
			{
				return "RSA_RC5_CBCPad";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10046", 928, 922))
			{
				return "ANSI_x942";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10046.2.1", 921, 931))
			{
				return "ANSI_x942_DH";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10040", 375, 333))
			{
				return "X957";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10040.4.1", 648, 690))
			{
				return "X957_DSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.2.840.10040.4.3", 999, 989))
			{
				return "DATA_STRUCTURE";
			}
			else if (StringEqualsProxy.Q(msg, "2.16.840.1.101.3.4.3.2", 143, 181))
			{
				return "dsa-with-sha256";
			}
			else if (StringEqualsProxy.Q(msg, "2.5", 98, 88))
			{
				return "DS";
			}
			else if (StringEqualsProxy.Q(msg, "2.5.8", 390, 444))
			{
				return "DSALG";
			}
			else if (StringEqualsProxy.Q(msg, "2.5.8.1", 481, 475))
			{
				return "DSALG_CRPT";
			}
			else if (StringEqualsProxy.Q(msg, "2.5.8.2", 154, 160))
			{
				return "DSALG_HASH";
			}
			else if (StringEqualsProxy.Q(msg, "2.5.8.3", 373, 335))
			{
				return "DSALG_SIGN";
			}
			else if (StringEqualsProxy.Q(msg, "2.5.8.1.1", 184, 130))
			{
				return "DSALG_RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14", 468, 494))
			{
				return "OIW";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2", 520, 562))
			{
				return "OIWSEC";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.2", 769, 827))
			{
				return "OIWSEC_md4RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.3", 332, 374))
			{
				return "OIWSEC_md5RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.4", 1009, 971))
			{
				return "OIWSEC_md4RSA2";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.6", 881, 843))
			{
				return "OIWSEC_desECB";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.7", 65, 123))
			{
				return "OIWSEC_desCBC";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.8", 502, 460))
			{
				return "OIWSEC_desOFB";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.9", 533, 559))
			{
				return "OIWSEC_desCFB";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.10", 100, 94))
			{
				return "OIWSEC_desMAC";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.11", 819, 777))
			{
				return "OIWSEC_rsaSign";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.12", 79, 117))
			{
				return "OIWSEC_dsa";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.13", 741, 735))
			{
				return "OIWSEC_shaDSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.14", 425, 403))
			{
				return "OIWSEC_mdc2RSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.15", 494, 468))
			{
				return "OIWSEC_shaRSA";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.16", 501, 463))
			{
				return "OIWSEC_dhCommMod";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.17", 711, 765))
			{
				return "OIWSEC_desEDE";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.18", 881, 843))
			{
				return "OIWSEC_sha";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.19", 315, 257))
			{
				return "OIWSEC_mdc2";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.20", 784, 810))
			{
				return "OIWSEC_dsaComm";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.21", 683, 657))
			{
				return "OIWSEC_dsaCommSHA";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.22", 284, 294))
			{
				return "OIWSEC_rsaXchg";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.23", 920, 930))
			{
				return "OIWSEC_keyHashSeal";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.24", 769, 827))
			{
				return "OIWSEC_md2RSASign";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.25", 26, 32))
			{
				return "OIWSEC_md5RSASign";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.26", 715, 753))
			{
				return "OIWSEC_sha1";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.27", 9, 51))
			{
				return "OIWSEC_dsaSHA1";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.28", 369, 331))
			{
				return "OIWSEC_dsaCommSHA1";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.3.2.29", 530, 552))
			{
				return "OIWSEC_sha1RSASign";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.7.2", 399, 437))
			{
				return "OIWDIR";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.7.2.1", 125, 71))
			{
				return "OIWDIR_CRPT";
			}
			else if (StringEqualsProxy.Q(msg, "1.3.14.7.2.2", 896, 954))
			{
				return "OIWDIR_HASH";
			}
			else if (msg.Equals("1.3.14.7.2.3"))
			{
				return "OIWDIR_SIGN";
			}
			else if (msg.Equals("1.3.14.7.2.2.1"))
			{
				return "OIWDIR_md2";
			}
			else if (msg.Equals("1.3.14.7.2.3.1"))
			{
				return "OIWDIR_md2RSA";
			}
			else if (msg.Equals("2.16.840.1.101.2.1"))
			{
				return "INFOSEC";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.1"))
			{
				return "INFOSEC_sdnsSignature";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.2"))
			{
				return "INFOSEC_mosaicSignature";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.3"))
			{
				return "INFOSEC_sdnsConfidentiality";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.4"))
			{
				return "INFOSEC_mosaicConfidentiality";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.5"))
			{
				return "INFOSEC_sdnsIntegrity";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.6"))
			{
				return "INFOSEC_mosaicIntegrity";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.7"))
			{
				return "INFOSEC_sdnsTokenProtection";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.8"))
			{
				return "INFOSEC_mosaicTokenProtection";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.9"))
			{
				return "INFOSEC_sdnsKeyManagement";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.10"))
			{
				return "INFOSEC_mosaicKeyManagement";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.11"))
			{
				return "INFOSEC_sdnsKMandSig";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.12"))
			{
				return "INFOSEC_mosaicKMandSig";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.13"))
			{
				return "INFOSEC_SuiteASignature";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.14"))
			{
				return "INFOSEC_SuiteAConfidentiality";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.15"))
			{
				return "INFOSEC_SuiteAIntegrity";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.16"))
			{
				return "INFOSEC_SuiteATokenProtection";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.17"))
			{
				return "INFOSEC_SuiteAKeyManagement";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.18"))
			{
				return "INFOSEC_SuiteAKMandSig";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.19"))
			{
				return "INFOSEC_mosaicUpdatedSig";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.20"))
			{
				return "INFOSEC_mosaicKMandUpdSig";
			}
			else if (msg.Equals("2.16.840.1.101.2.1.1.21"))
			{
				return "INFOSEC_mosaicUpdatedInteg";
			}
			else
			{
				return msg;
			}
		}

		public static String convKeyBlobToPKCS1(RSAParameters k)
		{
			// PEM text of the PKCS#1 form produced by toPEM(k, true).
			return TextByteUtil.Hi(toPEM(k, true));
		}

		/// <summary>
		/// Fields follow PKCS#1 RSAPrivateKey order: a version 0 only for private keys, then
		/// Modulus, Exponent, D, P, Q, DP, DQ and InverseQ, each skipped when null or empty. A
		/// public-only key thus yields just modulus and exponent. The key counts as private when D
		/// is present or both P and Q are. With bPem the label is "RSA PRIVATE KEY" or "RSA PUBLIC
		/// KEY".
		/// </summary>
		public static byte[] toPEM(RSAParameters k, bool bPem)
		{
			BerEncodingBuffer pub = new BerEncodingBuffer();
			pub.ta();

			bool isPrivate = (k.D != null && k.D.Length > 0) || (k.P != null && k.P.Length > 0 && k.Q != null && k.Q.Length > 0);
			if (isPrivate)
			{
				pub.HV(0);
			}
			
			if (k.Modulus != null && k.Modulus.Length > 0)
			{
				pub.Hq(k.Modulus);
			}
			
			if (k.Exponent != null && k.Exponent.Length > 0)
			{
				pub.Hq(k.Exponent);
			}
			
			if (k.D != null && k.D.Length > 0)
			{
				pub.Hq(k.D);
			}
			
			if (k.P != null && k.P.Length > 0)
			{
				pub.Hq(k.P);
			}
			
			if (k.Q != null && k.Q.Length > 0)
			{
				pub.Hq(k.Q);
			}
			
			if (k.DP != null && k.DP.Length > 0)
			{
				pub.Hq(k.DP);
			}
			if (k.DQ != null && k.DQ.Length > 0)
			{
				pub.Hq(k.DQ);
			}
			if (k.InverseQ != null && k.InverseQ.Length > 0)
			{
				pub.Hq(k.InverseQ);
			}
			
			byte[] b;
			if (bPem)
			{
				b = TextByteUtil.r(pub.JW(), RvB.J("RSA ", isPrivate ? "PRIVATE" : "PUBLIC", " KEY", '\u037C', 842));
			}
			else
			{
				b = pub.JW();
			}
			return b;
		}

		public static String convKeyBlobToPKCS1(DSAParameters k)
		{
			return TextByteUtil.Hi(toPEM(k, true));
		}

		/// <summary>
		/// Same scheme for DSA in the order version 0 (private only), P, Q, G, Y, X. The key counts
		/// as private when X is non-empty, and a public-only key gives P, Q, G and Y.
		/// </summary>
		public static byte[] toPEM(DSAParameters k, bool bPem)
		{
			BerEncodingBuffer pub = new BerEncodingBuffer();
			pub.ta();

			bool isPrivate = k.X != null && k.X.Length > 0;
			if (isPrivate)
			{
				pub.HV(0);
			}

			if (k.P != null && k.P.Length > 0)
			{
				pub.Hq(k.P);
			}
			
			if (k.Q != null && k.Q.Length > 0)
			{
				pub.Hq(k.Q);
			}
			
			if (k.G != null && k.G.Length > 0)
			{
				pub.Hq(k.G);
			}
			
			if (k.Y != null && k.Y.Length > 0)
			{
				pub.Hq(k.Y);
			}
			
			if (k.X != null && k.X.Length > 0)
			{
				pub.Hq(k.X);
			}
			
			byte[] b;
			if (bPem)
			{
				b = TextByteUtil.r(pub.JW(), RvB.J("DSA ", isPrivate ? "PRIVATE" : "PUBLIC", " KEY", '\u0139', 271));
			}
			else
			{
				b = pub.JW();
			}
			return b;
		}

		/// <summary>
		/// Wraps the PKCS#1 blob from toPEM(k, false) in the generic layout: version 0 for private
		/// keys, an rsaEncryption algorithm identifier, then the blob under tag 4 (OCTET STRING)
		/// for a private key or 3 (BIT STRING) for a public one. The result is PEM text labelled
		/// "PRIVATE KEY" or "PUBLIC KEY".
		/// </summary>
		public static String convKeyBlobToPem(RSAParameters k)
		{
			BerEncodingBuffer pub = new BerEncodingBuffer();
			pub.ta();

			bool isPrivate = (k.D != null && k.D.Length > 0) || (k.P != null && k.P.Length > 0 && k.Q != null && k.Q.Length > 0);
			byte[] blob = toPEM(k, false);
			if (isPrivate)
			{
				pub.HV(0);
			}
			
			BerEncodingBuffer algId = new BerEncodingBuffer();
			algId.ta();
			algId.Hn("1.2.840.113549.1.1.1");
			algId.tS();
			pub.HD(algId);
			
			if (isPrivate)
			{
				pub.N(blob, 4);
			}
			else
			{
				pub.m(blob, 3);
			}
			
			String rc = TextByteUtil.Hi(TextByteUtil.r(pub.JW(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
			return rc;
		}

		/// <summary>
		/// Same generic layout for DSA. The algorithm identifier carries id-dsa with P, Q and G as
		/// parameters, and the payload is the single integer X (private, under tag 4) or Y (public,
		/// under tag 3).
		/// </summary>
		public static String convKeyBlobToJavaKey(DSAParameters k)
		{
			BerEncodingBuffer pub = new BerEncodingBuffer();
			pub.ta();

			bool isPrivate = k.X != null && k.X.Length > 0;
			if (isPrivate)
			{
				pub.HV(0);
			}
			
			BerEncodingBuffer algId = new BerEncodingBuffer();
			algId.ta();
			algId.Hn("1.2.840.10040.4.1");
			BerEncodingBuffer parameters = new BerEncodingBuffer();
			parameters.ta();
			parameters.Hq(k.P);
			parameters.Hq(k.Q);
			parameters.Hq(k.G);
			algId.HD(parameters);
			pub.HD(algId);
			
			if (isPrivate)
			{
				BerEncodingBuffer rawData = new BerEncodingBuffer();
				rawData.Hq(k.X);
				pub.N(rawData.JW(), 4);
			}
			else
			{
				BerEncodingBuffer rawData = new BerEncodingBuffer();
				rawData.Hq(k.Y);
				pub.m(rawData.JW(), 3);
			}
			String Ret = TextByteUtil.Hi(TextByteUtil.r(pub.JW(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
			return Ret;
		}

		public static RXZ convSANString(String names)
		{
			RXZ gn = new RXZ();
			
			// Parses "prefix:value" entries separated by ','. A value therefore can't contain a
			// comma, and a sepIndex of 0 or below is rejected.
			String[] arrNames = (String[])TextByteUtil.Bv(names, ",");
			for (int i = 0; i < arrNames.Length; i++) 
			{
				String name = arrNames[i];
				int sepIndex = StringIndexOfProxy.V(name, ':', '\u011D', 336);
				if (sepIndex <= 0 || sepIndex >= name.Length)
				{
					throw new CodedException("Bad format in SubjectAltNames");
				}

				String prefix = Http2ConnectionState.T(TextByteUtil.Sk(name, 0, sepIndex), 65, 'f');
				String val = TextByteUtil.BI(name, sepIndex + 1);
				int type = 0;
				RMk entry = new RMk();
				entry.f = val;
				
				// Type numbers are the GeneralName CHOICE tags: rfc822Name 1, dNSName 2,
				// uniformResourceIdentifier 6, iPAddress 7, registeredID 8. dirname, othername and
				// any other prefix raise "not supported". The prefix is first normalized by
				// Http2ConnectionState.T.
				if (Fwa.K(prefix, "email", '\u03F4', 951))
				{
					type = 1;
				}
				else if (Fwa.K(prefix, "uri", '\u01C8', 395))
				{
					type = 6;
				}
				else if (Fwa.K(prefix, "dns", '\u028A', 713))
				{
					type = 2;
				}
				else if (Fwa.K(prefix, "rid", '\u01CD', 398))
				{
					type = 8;
				}
				else if (Fwa.K(prefix, "ip", '\u0311', 850))
				{
					type = 7;
				}
				else if (Fwa.K(prefix, "dirname", '\u03B8', 1019))
				{
					throw new CodedException(prefix + " not supported.");
				}
				else if (Fwa.K(prefix, "othername", '&', 101))
				{
					throw new CodedException(prefix + " not supported.");
				}
				else
				{
					throw new CodedException(prefix + " not supported.");
				}

				((BerElement)entry).T(type | 0x80);
				gn.a(entry);
			}
			return gn;
		}

		public static String getSubjectAltName(byte[] data)
		{
			// A first byte of 4 is the OCTET STRING tag, so a value still wrapped in its extension
			// octet string is unwrapped first and both forms are accepted.
			if (data[0] == 4)
			{
				OctetString tmp = new OctetString();
				tmp.u(data);
				data = tmp.t;
			}
			RXZ names = new RXZ();
			names.u(data);
			String sb = "";
			for (int i = 0; i < names.f(); i++)
			{
				RMk name = (RMk)names.L(i);
				if (name.f != null)
				{
					if (sb.Length > 0)
					{
						sb = sb + ",";
					}

					// The prefixes mirror convSANString, plus "dirname:" for tag 4, and type 0
					// gets no prefix. Other tags throw, and entries with a null f are skipped, so
					// output like "dns:a,email:b" can be fed back to convSANString.
					switch (name.Y)
					{
						case 0:
							break;
						case 1:
							sb = sb + "email:";
							break;
						case 2:
							sb = sb + "dns:";
							break;
						case 4:
							sb = sb + "dirname:";
							break;
						case 6:
							sb = sb + "uri:";
							break;
						case 7:
							sb = sb + "ip:";
							break;
						case 8:
							sb = sb + "rid:";
							break;
						default:
							throw new CodedException("SubjectAltName type is not supported.");
					}
					sb = sb + name.f;
				}
			}

			return sb;
		}

		public static int getSubjectLength(byte[] data)
		{
			// The bit length from Asn1Codec.BigNumber.yk is rounded up to a multiple of 8: 1023
			// gives 1024, 1017 gives 1024, and 2048 stays 2048.
			int len = new Asn1Codec.BigNumber(data).yk();
			int bits = (len + 7) / 8 * 8;
			return bits;
		}

		public static int getSubjectLength(RXn subjectPKInfo)
		{
			// Measures the RSA modulus or the DSA public value Y. Any other key form, such as an
			// EC point, gives 0.
			object pubKey = subjectPKInfo.ihc;
			if (pubKey is ROu)
			{
				return getSubjectLength(((ROu)pubKey).w.t);
			}
			else if (pubKey is IntegerBytesElement)
			{
				return getSubjectLength(((IntegerBytesElement)pubKey).t);
			}
			return 0;
		}

		public static String getSubjectKeyType(RXn subjectPKInfo)
		{
			// Returns the same names getOIDName gives for rsaEncryption and id-dsa, plus
			// "IdEcPublicKey" for id-ecPublicKey; other algorithms give "".
			String TypeName = subjectPKInfo.t.x.R;
			if (StringEqualsProxy.Q(TypeName, "1.2.840.113549.1.1.1", 525, 567))
			{
				return "RSA_RSA";
			}
			else if (StringEqualsProxy.Q(TypeName, "1.2.840.10040.4.1", 184, 130))
			{
				return "X957_DSA";
			}
			else if (StringEqualsProxy.Q(TypeName, "1.2.840.10045.2.1", 624, 586))
			{
				return "IdEcPublicKey";
			}
			return "";
		}

		public static RRZ getSubjectPublicKey(RXn subjectPKInfo)
		{
			// Builds a key object through the RFE factory chosen by the form of the stored key.
			// DSA takes P, Q and G from the algorithm parameters, and EC takes the curve from the
			// parameter OID and decodes the point with it. Any failure raises 280 with a fixed
			// message, and an unknown form raises 280 as well.
			RRu pbKey = null;
			object pubKey = subjectPKInfo.ihc;
			
			if (pubKey is ROu)
			{
				try
				{
					RFE kf = (RFE)RFE.y("RSA");
					Asn1Codec.BigNumber modulus = new Asn1Codec.BigNumber(1, ((ROu)pubKey).w.t);
					Asn1Codec.BigNumber publicExponent = new Asn1Codec.BigNumber(1, ((ROu)pubKey).F.t);
					pbKey = kf.Gh(new RsaPublicKeyValues(modulus, publicExponent));
				}
				catch (Exception)
				{
					String errorMsg = "Could not validate key data.";
					throw new CodedException(280, errorMsg);
				}
			}
			else if (pubKey is IntegerBytesElement)
			{
				try
				{
					RMp parameters = new RMp();
					parameters.u(subjectPKInfo.t.iha.u());

					Asn1Codec.BigNumber y = new Asn1Codec.BigNumber(1, ((IntegerBytesElement)pubKey).t);
					Asn1Codec.BigNumber p = new Asn1Codec.BigNumber(1, parameters.F.t);
					Asn1Codec.BigNumber q = new Asn1Codec.BigNumber(1, parameters.w.t);
					Asn1Codec.BigNumber g = new Asn1Codec.BigNumber(1, parameters.U.t);
					object keySpec = new DsaPublicKeyValues(y, p, q, g);

					RFE kf = (RFE)RFE.y("DSA");
					pbKey = kf.Gh((Asn1Codec.IKeySpec)keySpec);
				}
				catch (Exception)
				{
					String errorMsg = "Could not validate key data.";
					throw new CodedException(280, errorMsg);
				}
			}
			else if (pubKey is BitStringElement)
			{
				try
				{
					String curveOid = ((ObjectIdentifierElement)(object)subjectPKInfo.t.iha).R;
					RFC curveSpec = (RFC)RSu.g(curveOid);
					RFM point = (RFM)RSu.f(((BerElement)pubKey).t, curveOid);
					object keySpec = new RFi(point, curveSpec);

					RFE kf = (RFE)RFE.y("EC");
					pbKey = kf.Gh((Asn1Codec.IKeySpec)keySpec);
				}
				catch (Exception)
				{
					String errorMsg = "Could not validate key data.";
					throw new CodedException(280, errorMsg);
				}
			}
			else
			{
				throw new CodedException(280, "Unrecognized public key format.");
			}
			return (RRZ)(object)pbKey;
		}

		public static String convSubjPKInfo(RXn subjectPKInfo)
		{
			// The whole SubjectPublicKeyInfo encoding gets an "RSA PUBLIC KEY" or "DSA PUBLIC KEY"
			// label. Other algorithms are left unlabelled before TextByteUtil.Hi. LoadCsrObject
			// builds its result object from this text.
			byte[] data = subjectPKInfo.u();
			String strType = subjectPKInfo.t.x.R;
			if (StringEqualsProxy.Q(strType, "1.2.840.113549.1.1.1", 0, 58))
			{
				data = TextByteUtil.r(data, "RSA PUBLIC KEY");
			}
			else if (StringEqualsProxy.Q(strType, "1.2.840.10040.4.1", 305, 267))
			{
				data = TextByteUtil.r(data, "DSA PUBLIC KEY");
			}
			String Ret = TextByteUtil.Hi(data);
			return Ret;
		}

		public static RXu getAttrSequence(AttributeSetElement attrSet)
		{
			// Only extensionRequest attributes (1.2.840.113549.1.9.14) are read, taking the first
			// value of each. Items are read by index until s.O(idx) throws, and that exception is
			// the loop's end condition.
			RXu seq = new RXu();
			
			for (int i = 0; i < attrSet.f(); ++i)
			{
				AttributeElement attribute = (AttributeElement)attrSet.L(i);

				String oid = attribute.n.R;
				if (!StringEqualsProxy.Q(oid, "1.2.840.113549.1.9.14", 293, 287))
				{
					continue;
				}

				BerElement set = (BerElement)attribute.i.L(0);
				BerEncodingBuffer s = new BerEncodingBuffer(set.t);
				int idx = 0;

				while (true)
				{
					BerEncodingBuffer value;
					try 
					{
						value = (BerEncodingBuffer)s.O(idx);
					}
					catch (Exception)
					{
						break;
					}

					// Each item is read as OID at index 0 and value at index 1. Every RXi built
					// here has its critical flag cleared.
					String oidId = value.L(0);
					BerEncodingBuffer valueItem = (BerEncodingBuffer)value.O(1);

					RXi attrItem = new RXi();
					attrItem.Q.R = oidId;
					attrItem.f.t = valueItem.o;
					attrItem.i.gdy = false;

					seq.a(attrItem);
					idx++;
				}
			}
			return seq;
		}

		public static ObjectVector getAttributeList(RXu attrList)
		{
			ObjectVector attrs = new ObjectVector();
			for (int i = 0; i < attrList.f(); ++i)
			{
				RXi attribute = (RXi)attrList.L(i);
				// Critical is true only when the flag is present (attribute.i.K()) and its first
				// byte is non-zero.
				ListAddProxy.R<Object, ArrayList>(attrs, new RSg(attribute.Q.R, attribute.f.t, attribute.i.K() && attribute.i.t[0] != 0), 779, 872);
			}
			return attrs;
		}

		public static byte[] readPemData(String filename)
		{
			RMM file = new RMM(filename);
			// A file for which file.i() is false yields ComponentCore.gfr instead of an exception.
			// Otherwise the content is collected in 65536-byte chunks, and a read failure raises
			// 305.
			if (!file.i())
			{
				return (byte[])ComponentCore.gfr;
			}

			RiX fis = null;
			ByteArrayBuilder baos = new ByteArrayBuilder();
			byte[] buffer = new byte[65536];
			int numRead = 0;
			try
			{
				fis = new RiX(file);
				while ((numRead = fis.jR(buffer)) > 0)
				{
					baos.B(buffer, 0, numRead);
				}
				fis.bF();
			}
			catch (Exception)
			{
				throw new CodedException(305, RvB.J("Could not read file (", file.r(), ").", '\u02E6', 720));
			}
			finally
			{
				if (fis != null)
				{
					try
					{
						fis.bF();
					}
					catch (Exception)
					{
					}
				}
			}
			byte[] Ret = baos.D();
			return Ret;
		}

		public static RSS LoadCsrObject(String csCsrInfo, String[] friendlyFields)
		{
			// csCsrInfo is either request text or a path. When RMM finds it as an existing file,
			// the file's content replaces it and a read failure raises 303.
			if (new RMM(csCsrInfo).i())
			{
				try
				{
					csCsrInfo = Asn1Codec.PemEncodingHelper.DecodeAsciiText(readPemData(csCsrInfo));
				}
				catch (Exception e)
				{
					String err = RvB.J("Failed to open CSR file.(error: ", CodedException.P(e), ")", '\u03D2', 996);
					throw new CodedException(303, err);
				}
			}

			// Both the "NEW CERTIFICATE REQUEST" and the plain "CERTIFICATE REQUEST" marker pairs
			// are accepted, and the first pair found is used.
			String beginCsr = "-----BEGIN NEW CERTIFICATE REQUEST-----";
			String endCsr = "-----END NEW CERTIFICATE REQUEST-----";
			String beginCsr2 = "-----BEGIN CERTIFICATE REQUEST-----";
			String endCsr2 = "-----END CERTIFICATE REQUEST-----";

			byte[] data1 = null;
			if (FRH.f(csCsrInfo, beginCsr, 134, '\u00D9'))
			{
				int iBegin1 = MelmeTro.OdataOps.DeleteTable.t(csCsrInfo, beginCsr, 941, 999) + beginCsr.Length;
				int iEnd1 = MelmeTro.OdataOps.DeleteTable.t(csCsrInfo, endCsr, 335, 261);
				// An END index below iBegin1, the start of the body, raises code 0 naming the
				// marker not found.
				if (iEnd1 < iBegin1)
				{
					throw new CodedException(0, "Cannot find \"" + endCsr + "\" in the CSR string.");
				}

				String pile = TextByteUtil.Sk(csCsrInfo, iBegin1, iEnd1);
				// The text between the markers passes through SE.V and two jO.G calls given "\r"
				// and "\n" with empty replacements before TextByteUtil.P.
				pile = jO.G(jO.G(SE.V(pile, 187, 139), "\r", "", 234, '\u00F5'), "\n", "", 401, '\u018E');

				data1 = (byte[])TextByteUtil.P(pile);
			}
			else if (FRH.f(csCsrInfo, beginCsr2, 783, '\u0350'))
			{
				int iBegin1 = MelmeTro.OdataOps.DeleteTable.t(csCsrInfo, beginCsr2, 428, 486) + beginCsr2.Length;
				int iEnd1 = MelmeTro.OdataOps.DeleteTable.t(csCsrInfo, endCsr2, 456, 386);
				if (iEnd1 < iBegin1)
				{
					throw new CodedException(0, "Cannot find \"" + endCsr2 + "\" in the CSR string.");
				}

				String pile = TextByteUtil.Sk(csCsrInfo, iBegin1, iEnd1);
				pile = jO.G(jO.G(SE.V(pile, 273, 289), "\r", "", 67, '\\'), "\n", "", 643, '\u029C');

				data1 = (byte[])TextByteUtil.P(pile);
			}
			else
			{
				// With no markers, the whole string is turned into bytes by EncodeAsciiOrLatin and
				// parsed directly.
				data1 = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(csCsrInfo);
			}

			RMw ci = new RMw();
			try
			{
				ci.u(data1);
			}
			catch (Exception e)
			{
				throw new CodedException(0, RvB.J("Failed to parse CSR ASN.1 data.(error: ", CodedException.P(e), ")", '\u02C5', 755));
			}
			try
			{
				// bodyBytes comes from body.u(0) and is trimmed to body.tL() bytes. This is
				// checked against the signature with the request's own public key and the hash
				// from its signature OID, so only a request signed by its own key passes. A failed
				// check, including a key form getPublicKeyParams rejects, raises code 0.
				BerEncodingBuffer body = new BerEncodingBuffer(data1);
				byte[] bodyBytes = (byte[])body.u(0);
				body = new BerEncodingBuffer(bodyBytes);
				body.HK(1);
				byte[] bodyData = TextByteUtil.S(bodyBytes, 0, body.tL());
				bool result = EZd.L(getPublicKeyParams(ci.F.E), EZd.yG(ci.R.t), bodyData,
						getSignatureHashAlg(ci.n.x.R));
				if (!result) 
				{
					throw new Exception("Verify Failed.");
				}
			}
			catch (Exception e)
			{
				throw new CodedException(0, RvB.J("Failed to verify CSR signature.(error: ", CodedException.P(e), ")", '\u031E', 808));
			}
			RSS subject = new RSS(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(convSubjPKInfo(ci.F.E)));

			// The result object is built from the PEM public key and then given the version, the
			// algorithm display name, the subject DN as text and the requested extension list.
			subject.K().aG(true);

			subject.K().aj("" + ci.F.F.H);
			subject.K().T(getAlgorithmName(ci.n.x.R));

			subject.K().u(getDNString(ci.F.G.v));

			subject.K().O(getAttributeList(getAttrSequence(ci.F.a)));

			// Only friendlyFields[0] is written, with a readable dump whose {0}–{5} placeholders
			// are filled from the result object and the parsed request. A null or empty array
			// skips this work.
			if (friendlyFields != null && friendlyFields.Length > 0)
			{
				String csrString = "Certificate Request:\n" +
					"    Data:\n" +
					"        Version: {0} (0x{1})\n" +
					"        Subject: {2}\n" +
					"        Subject Public Key Info:\n" +
					"            Public Key Algorithm: {3}\n" +
					"                Public-Key: ({4} bit)\n" +
					formatPublicKey(ci.F.E, "                ", 16, "\n") +
					"        Attributes:\n" +
					toHexString(ci.F.a.t, "            ", ":", false, 16, "\n") +
					"    Signature Algorithm: {5}\n" +
					toHexString(ci.R.t, "         ", ":", false, 16, "\n");
				friendlyFields[0] = csrString
						.Replace("{0}", subject.Ay())
						.Replace("{1}", TextByteUtil.HL(ci.F.F.H))
						.Replace("{2}", subject.DG())
						.Replace("{3}", subject.Dz() + " (" + ci.F.E.t.x.R + ")")
						.Replace("{4}", subject.AF() + "")
						.Replace("{5}", subject.AA() + " (" + ci.n.x.R + ")");
			}

			return subject;
		}

		public static String toHexString(byte[] data, String indent, String delimiter, bool isUpper, int lineBreak, String lineSeparator)
		{
			StringBuilder sb = new StringBuilder();
			int i = 0;
			// Each byte prints as high nibble then low nibble from cMap plus delimiter, so 0xAB
			// gives "ab:" in lower case. For 20 bytes with lineBreak 16, indent is added at i = 0
			// and i = 16, and the line separator only after byte 16, since after byte 20 i <
			// data.Length fails. One lineSeparator always ends the text, so empty data gives just
			// that. lineBreak must be above 0, or % throws DivideByZeroException.
			char[] cMap = isUpper ? new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9',  'A', 'B', 'C', 'D', 'E', 'F'}
					: new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9',  'a', 'b', 'c', 'd', 'e', 'f'};

			while (i < data.Length)
			{
				if (i % lineBreak == 0)
				{
					EpY.j(sb, indent, 720, '\u02CE');
				}

				Rkp.R(sb, cMap[(data[i] & 0xF0) >> 4], 931, 932);
				Rkp.R(sb, cMap[data[i] & 0xF], 712, 719);
				EpY.j(sb, delimiter, 525, '\u0213');
				i++;
				if (i % lineBreak == 0 && i < data.Length)
				{
					EpY.j(sb, lineSeparator, 32, '>');
				}
			}

			sb.Append(lineSeparator);
			String Ret = sb.ToString();
			return Ret;
		}

		public static String formatPublicKey(RXn subjectPKInfo, String indent, int lineBreak, String lineSeparator)
		{
			StringBuilder sb = new StringBuilder();
			// Subject Public Key
			object pubKey = subjectPKInfo.ihc;
			
			// RSA prints the modulus in hex and the exponent in decimal and hex. DSA prints pub,
			// P, Q and G from the algorithm parameters, and any other form is dumped as raw data
			// with fixed width 16 and "\n". An exception inside the RSA or DSA branch appends
			// "Error!!!" instead of propagating.
			if (pubKey is ROu)
			{
				try
				{
					EpY.j(sb, indent + "Modulus:\n", 769, '\u031F');
					EpY.j(sb, toHexString(((ROu)pubKey).w.t, indent + "    ", ":", false, lineBreak, lineSeparator), 648, '\u0296');
					EpY.j(sb, indent + "Exponent: ", 646, '\u0298');
					Asn1Codec.BigNumber PublicExponent = new Asn1Codec.BigNumber(1, ((ROu)pubKey).F.t);
					EpY.j(sb, PublicExponent.yP() + " (0x", 865, '\u037F');
					EpY.j(sb, TextByteUtil.HL(PublicExponent.yP()), 702, '\u02A0');
					EpY.j(sb, ")\n", 877, '\u0373');
				}
				catch (Exception)
				{
					EpY.j(sb, indent + "Error!!!", 851, '\u034D');
				}
			}
			else if (pubKey is IntegerBytesElement)
			{
				try
				{
					RMp parameters = new RMp();
					parameters.u(subjectPKInfo.t.iha.u());
					EpY.j(sb, indent + "pub:\n", 33, '?');
					EpY.j(sb, toHexString(((IntegerBytesElement)pubKey).t, indent + "    ", ":", false, lineBreak, lineSeparator), 434, '\u01AC');
					EpY.j(sb, indent + "P:\n", 223, '\u00C1');
					EpY.j(sb, toHexString(parameters.F.t, indent + "    ", ":", false, lineBreak, lineSeparator), 137, '\u0097');
					EpY.j(sb, indent + "Q:\n", 227, '\u00FD');
					sb.Append(toHexString(parameters.w.t, indent + "    ", ":", false, lineBreak, lineSeparator));
					sb.Append(indent + "G:\n");
					sb.Append(toHexString(parameters.U.t, indent + "    ", ":",  false, lineBreak, lineSeparator));
				}
				catch (Exception)
				{
					sb.Append(indent + "Error!!!");
				}
			}
			else
			{
				sb.Append(indent + "Data:\n");
				sb.Append(toHexString(((BerElement)pubKey).t, indent + "    ", ":", false, 16, "\n"));
			}
			String Ret = sb.ToString();
			return Ret;
		}

		public static object getPublicKeyParams(RXn subjectPKInfo)
		{
			// Returns boxed RSAParameters or DSAParameters straight from the stored fields, with
			// no width normalization. Any other key form, EC included, raises code 0.
			object pubKey = subjectPKInfo.ihc;
			if (pubKey is ROu)
			{
				try
				{
					return new RSAParameters()
					{
						Modulus = ((ROu)pubKey).w.t,
						Exponent = ((ROu)pubKey).F.t
					};
				}
				catch (Exception)
				{
					throw new CodedException(0, "Failed to parse RSA public key.");
				}
			}

			if (pubKey is IntegerBytesElement)
			{
				try
				{
					RMp parameters = new RMp();
					parameters.u(subjectPKInfo.t.iha.u());
					return new DSAParameters()
					{
						Y = ((IntegerBytesElement)pubKey).t,
						P = parameters.F.t,
						Q = parameters.w.t,
						G = parameters.U.t
					};
				}
				catch (Exception)
				{
					throw new CodedException(0, "Failed to parse DSA public key.");
				}
			}
			throw new CodedException(0, "Failed to parse public key.");
		}

		public static String getSignatureHashAlg(String algOId)
		{
			String signatureOIDs;
			// Unlisted OIDs, ECDSA ones included, raise code 0, so LoadCsrObject accepts only the
			// DSA and RSA signatures listed here.
			if (StringEqualsProxy.Q(algOId, "1.2.840.10040.4.3", 918, 940))
			{
				signatureOIDs = "SHA1";			// dsa-sha-1
			}
			else if (StringEqualsProxy.Q(algOId, "2.16.840.1.101.3.4.3.2", 532, 558))
			{
				signatureOIDs = "SHA256";		// dsa-sha-256
			}
			else if (StringEqualsProxy.Q(algOId, "1.2.840.113549.1.1.5", 356, 350))
			{
				signatureOIDs = "SHA1";			// rsa-sha-1
			}
			else if (StringEqualsProxy.Q(algOId, "1.2.840.113549.1.1.11", 574, 516))
			{
				signatureOIDs = "SHA256";		// rsa-sha-256
			}
			else if (StringEqualsProxy.Q(algOId, "1.2.840.113549.1.1.12", 509, 455))
			{
				signatureOIDs = "SHA384";		// rsa-sha-384
			}
			else if (StringEqualsProxy.Q(algOId, "1.2.840.113549.1.1.13", 412, 422))
			{
				signatureOIDs = "SHA512";		// rsa-sha-512
			}
			else 
			{
				throw new CodedException(0, "Unknown signature Hash algorithm: " + algOId + ".");
			}
			return signatureOIDs;
		}

		public static byte[] encryptPkcs8Key(String sPassword, byte[] key)
		{
			// Builds an EncryptedPrivateKeyInfo using PBES2. PBKDF2 gets an 8-byte random salt and
			// 2048 iterations, and the encryption scheme is DES-EDE3-CBC with its own 8-byte
			// random IV. The parameters and the ciphertext are placed in one outer buffer.
			int iterationCount = 2048;
			String PKCS_5_PBES2 = "1.2.840.113549.1.5.13";
			String PKCS_5_PBKDF2 = "1.2.840.113549.1.5.12";
			String DES_EDE3_CBC = "1.2.840.113549.3.7";
			byte[] salt = (byte[])EZd.yR(8);
			byte[] iv = (byte[])EZd.yR(8);

			BerEncodingBuffer kdfParams = new BerEncodingBuffer();
			kdfParams.Hb(salt);
			kdfParams.HV(iterationCount);
			kdfParams.ta();
			BerEncodingBuffer kdfAlgId = new BerEncodingBuffer();
			kdfAlgId.Hn(PKCS_5_PBKDF2);
			kdfAlgId.HD(kdfParams);
			kdfAlgId.ta();

			BerEncodingBuffer pbes2Params = new BerEncodingBuffer();
			pbes2Params.HD(kdfAlgId);
			// 3des
			BerEncodingBuffer encScheme = new BerEncodingBuffer();
			encScheme.Hn(DES_EDE3_CBC);
			encScheme.Hb(iv);
			encScheme.ta();
			pbes2Params.HD(encScheme);
			pbes2Params.ta();

			BerEncodingBuffer encAlgId = new BerEncodingBuffer();
			encAlgId.Hn(PKCS_5_PBES2);
			encAlgId.HD(pbes2Params);
			encAlgId.ta();

			BerEncodingBuffer encInfo = new BerEncodingBuffer();
			encInfo.HD(encAlgId);
			// The salt, iteration count and IV written into the parameters are the ones used to
			// encrypt, so a reader can repeat the derivation. sPassword travels in the csFormat
			// position and "hmacsha1" as the property string for RnX.
			byte[] encryptedKey = writeEncryptedData(key, sPassword, "DES-EDE3-CBC", salt, "hmacsha1", iterationCount, iv);
			encInfo.Hb(encryptedKey);
			encInfo.ta();
			return encInfo.JW();
		}

		public static String getPKCS1PrivateKey(String key, String sPassword)
		{
			byte[] keyData = null;
			String Ret;

			// The FRH.f test on "RSA" chooses between the RSA and DSA layouts. The key fields are
			// copied out with null checks and re-encoded as PKCS#1-style PEM. When TextByteUtil.ca
			// rejects sPassword the plain PEM is returned; otherwise the body is taken back out
			// and re-wrapped by writeEncrypted with a DEK-Info header.
			if (FRH.f(key, "RSA", 1023, '\u03A0'))
			{
				keyData = TextByteUtil.BT(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(key), "RSA PRIVATE KEY");
				RSp privateKeySequence = new RSp(keyData, "");
				RSAParameters key1 = default(RSAParameters);
				key1.Exponent = ((RSH)privateKeySequence).t == null ? null : ((RSH)privateKeySequence).t.ys();
				key1.Modulus = privateKeySequence.j == null ? null : privateKeySequence.j.ys();
				key1.D = privateKeySequence.M == null ? null : privateKeySequence.M.ys();
				key1.DP = privateKeySequence.c == null ? null : privateKeySequence.c.ys();
				key1.DQ = privateKeySequence.L == null ? null : privateKeySequence.L.ys();
				key1.P = privateKeySequence.x == null ? null : privateKeySequence.x.ys();
				key1.Q = privateKeySequence.P == null ? null : privateKeySequence.P.ys();
				key1.InverseQ = privateKeySequence.i == null ? null : privateKeySequence.i.ys();
				if (TextByteUtil.ca(sPassword))
				{
					Ret = convKeyBlobToPKCS1(key1);
				}
				else 
				{
					byte[] blob = writeEncrypted(TextByteUtil.BT(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(convKeyBlobToPKCS1(key1)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", sPassword);
					Ret = Asn1Codec.PemEncodingHelper.DecodeAsciiText(blob);
				}
			}
			else
			{
				keyData = TextByteUtil.BT(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(key), "DSA PRIVATE KEY");

				MIROREL privateKeySequence2 = new MIROREL(keyData, "");
				DSAParameters key2 = default(DSAParameters);
				key2.P = privateKeySequence2.S == null ? null : privateKeySequence2.S.ys();
				key2.Q = privateKeySequence2.D == null ? null : privateKeySequence2.D.ys();
				key2.G = privateKeySequence2.A == null ? null : privateKeySequence2.A.ys();
				key2.X = privateKeySequence2.R == null ? null : privateKeySequence2.R.ys();
				key2.Y = privateKeySequence2.k == null ? null : privateKeySequence2.k.ys();

				if (TextByteUtil.ca(sPassword))
				{
					Ret = convKeyBlobToPKCS1(key2);
				}
				else
				{
					byte[] blob = writeEncrypted(TextByteUtil.BT(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(convKeyBlobToPKCS1(key2)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", sPassword);
					Ret = Asn1Codec.PemEncodingHelper.DecodeAsciiText(blob);
				}
			}
			return Ret;
		}

		public static String getPKCS8PrivateKey(String key, String sPassword)
		{
			byte[] key1 = null;
			// The body under the RSA or DSA PRIVATE KEY label is relabelled "PRIVATE KEY" when no
			// password applies. Otherwise it goes through encryptPkcs8Key and is labelled
			// "ENCRYPTED PRIVATE KEY".
			if (FRH.f(key, "RSA", 63, '`'))
			{
				key1 = TextByteUtil.BT(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(key), "RSA PRIVATE KEY");
			}
			else
			{
				key1 = TextByteUtil.BT(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(key), "DSA PRIVATE KEY");
			}

			String blob;
			if (TextByteUtil.ca(sPassword))
			{
				blob = Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.r(key1, "PRIVATE KEY"));
			}
			else
			{
				byte[] encrypted = encryptPkcs8Key(sPassword, key1);
				blob = Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.r(encrypted, "ENCRYPTED PRIVATE KEY"));
			}
			return blob;
		}
	}
}
