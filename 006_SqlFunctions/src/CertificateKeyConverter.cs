/*
 * Converts certificate material between text, ASN.1 and framework forms: distinguished names,
 * ASN.1 times and subject alternative names are parsed and formatted; decoded RSA, DSA and EC keys
 * become RSAParameters, DSAParameters or KeyBlob values and XML key strings; and encrypted
 * private-key bodies are decrypted. BuildSignedCertificate builds and signs X.509 certificates,
 * and VerifySignature checks them against an issuer key. ExportPkcs12Certificate generates a key,
 * has BuildSignedCertificate certify it, and wraps both into a password-protected PKCS#12 blob
 * through EncryptPkcs12 and ComputePkcs12Mac. All shared state is static and set once by the
 * static constructor: the compiled text patterns and the OidNames map that both name formatting
 * and name parsing read.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using BigNumber = Asn1Codec.BigNumber;

namespace SqlFunctions
{
	/// <summary>
	/// Every member is static, so no instance is needed and all callers share the compiled matchers
	/// and OidNames.
	/// </summary>
	internal sealed class CertificateKeyConverter
	{
		/// <summary>
		/// Key usage flag values, most significant first; entry i pairs with KeyUsageNames[i], so
		/// 128 goes with "Digital Signatures" and 1 with "Encryption Only". Both arrays must keep
		/// the same length and order.
		/// </summary>
		public static int[] KeyUsageBits;

		public static string[] KeyUsageNames;

		/// <summary>
		/// Source text for PemBlockRegex. Group 2 is the run of dashes, group 3 the label, group 8
		/// the block of "Name: value" header lines, and group 9 the Base64 body that
		/// ExtractPrivateKeyBytes decodes.
		/// </summary>
		public static string PemBlockPattern;

		/// <summary>
		/// Matches one header line: group 1 is the name and group 2 the value, which may continue
		/// onto further lines ending in a backslash.
		/// </summary>
		public static string HeaderLinePattern;

		/// <summary>
		/// Matches a one-line SSH public key: group 1 is the key type, group 6 the Base64 blob and
		/// group 7 the optional comment after a space.
		/// </summary>
		public static string SshPublicKeyPattern;

		/// <summary>
		/// Matches a whole user-key file in fixed field order: group 1 is the file version, 2 the
		/// key type, 3 the encryption name that DecryptPuttyPrivateKey accepts, 4 the comment, 5
		/// and 7 the declared public and private line counts, 6 and 8 the Base64 bodies, and 9 the
		/// MAC text.
		/// </summary>
		public static string PuttyKeyPattern;

		public static PatternMatcher PemBlockRegex;

		public static PatternMatcher HeaderLineRegex;

		public static PatternMatcher SshPublicKeyRegex;

		public static PatternMatcher PuttyKeyRegex;

		/// <summary>
		/// Maps attribute-type OIDs to the short names used in distinguished-name text.
		/// LookupOidName reads it forward and LookupOidByName scans it backward, so each short name
		/// must appear only once or the reverse scan returns whichever OID the hashtable yields
		/// first.
		/// </summary>
		protected internal static Hashtable OidNames;

		public static int SequenceCounter;

		static CertificateKeyConverter()
		{
			CertificateKeyConverter.KeyUsageBits = new int[]
			{
				128,
				64,
				32,
				16,
				8,
				4,
				2,
				1
			};
			CertificateKeyConverter.KeyUsageNames = new string[]
			{
				"Digital Signatures",
				"Key Authentication",
				"Key Encryption",
				"Data Encryption",
				"Key Agreement",
				"Certificate Signing",
				"Key Signing",
				"Encryption Only"
			};
			// The BEGIN line accepts four or five dashes and an optional word before PRIVATE or
			// PUBLIC KEY, or CERTIFICATE. The group numbers concatenated into the string form
			// backreferences that make the END line repeat the same dashes and the same label, so
			// mismatched armour does not match.
			CertificateKeyConverter.PemBlockPattern = "((-{4,5})[ \\t]?BEGIN ((((?:(.+) )?(PRIVATE|PUBLIC)) KEY)|CERTIFICATE)[ \\t]?\\" + 2 + ")(?:[\\r\\n|\\r|\\n]*)((?:.*:(?:[ \\t](?:[^\\\\\\r\\n]*(?:\\\\(?:\\r\\n|\\r|\\n)?)?)*)?(?:\\r\\n|\\r|\\n))*)(?:[\\r\\n|\\r|\\n]*)((?:[a-zA-Z0-9+/]+={0,2}(?:[\\r\\n|\\r|\\n]+))+)(\\" + 2 + "[ \\t]?END \\" + 3 + "[ \\t]?\\" + 2 + ")(?:[\\r\\n|\\r|\\n]*)";
			CertificateKeyConverter.HeaderLinePattern = "([^: \\t\\r\\n]+)[ \\t]*:((?:[^\\\\\\r\\n]*(?:[ \\t]*\\\\(?:\\r\\n|\\r|\\n))*)+)(?:\\r\\n|\\r|\\n)";
			CertificateKeyConverter.SshPublicKeyPattern = "((ssh-(rsa|dsa|dss))|(ecdsa-sha2-nistp(256|384|521))) ([a-zA-Z0-9+/]+={0,2})(?: (.*))?";
			CertificateKeyConverter.PuttyKeyPattern = "PuTTY-User-Key-File-(1|2):[ \\t]*ssh-(rsa|dss)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Encryption:[ \\t]*(aes256-cbc|none)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Comment:[ \\t]*(.*)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Public-Lines:[ \\t]*(\\d+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})[ \\t]*(?:[\\r\\n|\\r|\\n]*)Private-Lines:[ \\t]*(\\d+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})[ \\t]*(?:[\\r\\n|\\r|\\n]*)Private-MAC:[ \\t]*([a-zA-Z0-9]+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)";
			// Each matcher is built from the current value of its pattern string, so the strings
			// must be assigned first; the same option value 6 is passed to all four.
			CertificateKeyConverter.PemBlockRegex = new PatternMatcher(CertificateKeyConverter.PemBlockPattern, 6);
			CertificateKeyConverter.HeaderLineRegex = new PatternMatcher(CertificateKeyConverter.HeaderLinePattern, 6);
			CertificateKeyConverter.SshPublicKeyRegex = new PatternMatcher(CertificateKeyConverter.SshPublicKeyPattern, 6);
			CertificateKeyConverter.PuttyKeyRegex = new PatternMatcher(CertificateKeyConverter.PuttyKeyPattern, 6);
			CertificateKeyConverter.OidNames = new Hashtable();
			CertificateKeyConverter.SequenceCounter = 0;
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "1.2.840.113549.1.9.1", "E");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.3", "CN");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.6", "C");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.7", "L");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.8", "S");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.9", "STREET");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.10", "O");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.11", "OU");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.12", "T");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.17", "PostalCode");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.4", "SN");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.42", "G");
			HashtableUtils.Put(CertificateKeyConverter.OidNames, "2.5.4.43", "I");
		}

		/// <summary>
		/// Turns the text of an ASN.1 time into a DateTime. Tag 24 is GeneralizedTime with a
		/// four-digit year and is tried against the exact formats below; any other tag is read as
		/// UTCTime with a two-digit year.
		/// </summary>
		public static DateTime ParseAsn1Time(int tag, string text)
		{
			if (tag != 24)
			{
				int year = ByteUtils.ParseInt(ByteUtils.Substring(text, 0, 2));
				// Two-digit years below 50 are put in the 2000s by prefixing "20", so
				// "491231235959Z" becomes "20491231235959Z"; years 50 and above are passed on with
				// two digits, leaving the century to DateTimeParser.ParseUtcTime. FormatAsn1Time
				// uses the same 2050 boundary when writing.
				if (year < 50)
				{
					text = "20" + text;
				}
				return DateTimeParser.ParseUtcTime(text);
			}
			// Formats run from hour-only to millisecond precision, each with and without a
			// trailing Z, so shortened GeneralizedTime values still parse; text matching none of
			// them makes ParseExact fail.
			string[] formats = new string[]
			{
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
			return DateTimeParser.ParseExact(text, formats, true);
		}

		/// <summary>
		/// Returns null for an OID missing from OidNames; callers use that null to fall back to the
		/// dotted OID itself.
		/// </summary>
		public static string LookupOidName(string oid)
		{
			return (string)HashtableUtils.Get(CertificateKeyConverter.OidNames, oid);
		}

		/// <summary>
		/// Parses text such as "CN=a, O=b" into a DistinguishedName holding one RelativeName per
		/// pair, in input order. It is a single scan that alternates between a key mode and a value
		/// mode; backslash escapes are not interpreted and only double quotes protect commas.
		/// </summary>
		public static DistinguishedName ParseDistinguishedName(string dn)
		{
			DistinguishedName name = new DistinguishedName();
			SpecWriter key = new SpecWriter();
			SpecWriter value = new SpecWriter();
			// readingKey turns false at the first '=' and true again at each unquoted ',';
			// complete marks that the current pair is emitted on this character.
			bool readingKey = true;
			bool inQuotes = false;
			bool complete = false;
			for (int i = 0; i < dn.Length; i++)
			{
				char ch = dn[i];
				if (readingKey)
				{
					// In key mode every space is dropped, so " O" after a comma becomes the key
					// "O". A second '=' in one pair lands in the value, because key mode has
					// already ended.
					if (ch != '=')
					{
						if (ch != ' ')
						{
							key.Append(ch);
						}
					}
					else
					{
						readingKey = false;
					}
				}
				else
				{
					// Inside quotes every character, commas included, is appended, and the quote
					// characters themselves stay in the value: O="x, y" stores the value "x, y"
					// with its quotes.
					if (inQuotes)
					{
						if (ch == '"')
						{
							inQuotes = false;
							value.Append(ch);
						}
						else
						{
							value.Append(ch);
						}
					}
					else if (ch == '"')
					{
						inQuotes = true;
						value.Append(ch);
					}
					else if (ch == ',')
					{
						// An unquoted comma ends the value without being stored; spaces written
						// before the comma stay at the end of the value.
						readingKey = true;
						complete = true;
					}
					else
					{
						value.Append(ch);
					}
					// The last character also closes the pair, so the final value needs no
					// trailing comma. A key whose '=' is the last character never enters value
					// mode and emits no pair.
					if (i == dn.Length - 1)
					{
						complete = true;
					}
					if (complete)
					{
						AttributeValuePair pair = new AttributeValuePair();
						// Known short names are turned back into OIDs, and anything else is stored
						// as written, so a dotted OID can serve as the key. The string tag follows
						// the resolved OID and the content is the bytes of the value text.
						string oid = CertificateKeyConverter.LookupOidByName(key.GetText());
						pair.Type.Oid = oid;
						pair.Value.Tag = CertificateKeyConverter.GetStringTag(oid);
						pair.Value.Content = ByteUtils.GetTextBytes(value.GetText());
						RelativeName rdn = new RelativeName();
						rdn.AddChild(pair);
						name.AddChild(rdn);
						complete = false;
						// Fresh builders start the next pair; key mode was already restored by the
						// comma branch.
						key = new SpecWriter();
						value = new SpecWriter();
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Writes a DistinguishedName back as KEY=value pairs joined by ", ", visiting every pair
		/// of every RelativeName in order, so multi-valued RDNs come out flattened. For the short
		/// names in OidNames it reverses ParseDistinguishedName.
		/// </summary>
		public static string FormatDistinguishedName(DistinguishedName name)
		{
			NodeList rdns = name.Children;
			string text = "";
			for (int i = 0; i < rdns.Count(); i++)
			{
				RelativeName rdn = (RelativeName)rdns.Get(i);
				NodeList pairs = rdn.Children;
				for (int j = 0; j < pairs.Count(); j++)
				{
					AttributeValuePair pair = (AttributeValuePair)pairs.Get(j);
					string key = pair.Type.Oid;
					string value = "";
					// Tag 30 (BMPString) holds UTF-16 big-endian text; every other string tag is
					// read with ByteUtils.GetText.
					if (pair.Value.Tag == 30)
					{
						value = ByteUtils.DecodeText(pair.Value.Content, "UTF-16BE");
					}
					else
					{
						value = ByteUtils.GetText(pair.Value.Content);
					}
					// A value containing a comma is wrapped in quotes so ParseDistinguishedName
					// reads it back as one value; a value that already starts or ends with a quote
					// is left alone.
					if (value.IndexOf(",") >= 0 && !value.StartsWith("\"") && !value.EndsWith("\""))
					{
						value = "\"" + value + "\"";
					}
					// Unknown OIDs stay in dotted form as the key, which ParseDistinguishedName
					// accepts again through LookupOidByName's fallback.
					if (CertificateKeyConverter.LookupOidName(key) != null)
					{
						key = CertificateKeyConverter.LookupOidName(key);
					}
					text = string.Concat(new string[]
					{
						text,
						text.Length > 0 ? ", " : "",
						key,
						"=",
						value
					});
				}
			}
			return text;
		}

		private static string LookupOidByName(string name)
		{
			IEnumerator keys = HashtableUtils.GetKeys(CertificateKeyConverter.OidNames);
			while (keys.MoveNext())
			{
				string oid = (string)keys.Current;
				string shortName = (string)HashtableUtils.Get(CertificateKeyConverter.OidNames, oid);
				if (name.Equals(shortName))
				{
					return oid;
				}
			}
			return name;
		}

		/// <summary>
		/// Chooses the ASN.1 string type for a value: the four listed OIDs, including the one
		/// OidNames maps to E, get tag 22 (IA5String); every other attribute gets tag 19
		/// (PrintableString).
		/// </summary>
		private static int GetStringTag(string oid)
		{
			if (oid.Equals("1.2.840.113549.1.9.1") || oid.Equals("0.9.2342.19200300.100.1.25") || oid.Equals("0.9.2342.19200300.100.1.3") || oid.Equals("1.2.840.113549.1.9.2"))
			{
				return 22;
			}
			return 19;
		}

		/// <summary>
		/// Formats with the invariant culture and appends Z without converting the time zone, so
		/// callers pass UTC. Years before 2050 use the two-digit-year UTCTime form, a year of 2049
		/// being written as 49; from 2050 on, the four-digit GeneralizedTime form is returned.
		/// </summary>
		public static string FormatAsn1Time(DateTime time)
		{
			string utcTime = time.ToString("yyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
			string generalizedTime = time.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
			if (time.Year < 2050)
			{
				return utcTime;
			}
			return generalizedTime;
		}

		/// <summary>
		/// Returns the RSA parameters of a certificate with private fields when it has them, boxed
		/// as object, or null when it has neither key.
		/// </summary>
		public static object ExtractKeyObject(CertificateInfo certificate)
		{
			return CertificateKeyConverter.ExtractRsaKeyParameters(certificate, false);
		}

		/// <summary>
		/// Casts the certificate's key objects to the RSA-shaped interfaces and hands them to
		/// BuildRsaParameters. An empty public-key byte array discards the public key, and
		/// HasPrivateKey returning false discards the private one, so absent keys are never read.
		/// </summary>
		public static object ExtractRsaKeyParameters(CertificateInfo certificate, bool publicOnly)
		{
			// publicOnly skips fetching the private key, which keeps D, P, Q and the CRT values
			// out of the result.
			IRecordCollection privateKey = publicOnly ? null : ((IRecordCollection)certificate.GetPrivateKey());
			IRowCommand publicKey = (IRowCommand)certificate.GetPublicKey();
			if (certificate.GetPublicKeyBytes().Length <= 0)
			{
				publicKey = null;
			}
			if (!certificate.HasPrivateKey())
			{
				privateKey = null;
			}
			return CertificateKeyConverter.BuildRsaParameters(privateKey, publicKey);
		}

		/// <summary>
		/// Copies the big integers of either key into an RSAParameters. The private key is applied
		/// second, so when both exist its modulus and exponent win. A private key that is not an
		/// IRecordAdapter contributes only Modulus and D, and Exponent then comes from the public
		/// key or stays null. Returns null only when both inputs are null.
		/// </summary>
		public static object BuildRsaParameters(IRecordCollection privateKey, IRowCommand publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}
			RSAParameters result = default(RSAParameters);
			if (publicKey != null)
			{
				result.Modulus = CertificateKeyConverter.GetBytes(publicKey.GetRecords());
				result.Exponent = CertificateKeyConverter.GetBytes(publicKey.GetAllRecords());
			}
			if (privateKey != null)
			{
				result.Modulus = CertificateKeyConverter.GetBytes(privateKey.GetRecords());
				result.D = CertificateKeyConverter.GetBytes(privateKey.GetPage());
				if (privateKey is IRecordAdapter)
				{
					IRecordAdapter crtKey = (IRecordAdapter)privateKey;
					result.Exponent = CertificateKeyConverter.GetBytes(crtKey.GetFirst());
					result.P = CertificateKeyConverter.GetBytes(crtKey.GetLast());
					result.Q = CertificateKeyConverter.GetBytes(crtKey.GetNext());
					result.DP = CertificateKeyConverter.GetBytes(crtKey.GetPrevious());
					result.DQ = CertificateKeyConverter.GetBytes(crtKey.GetCurrent());
					result.InverseQ = CertificateKeyConverter.GetBytes(crtKey.GetAll());
				}
			}
			return result;
		}

		/// <summary>
		/// DSA counterpart of ExtractRsaKeyParameters, with the same rules for discarding an empty
		/// public key or a missing private key; the private key is always requested.
		/// </summary>
		public static object ExtractDsaKeyParameters(CertificateInfo certificate)
		{
			IRecordView privateKey = (IRecordView)certificate.GetPrivateKey();
			IRecordDescriber publicKey = (IRecordDescriber)certificate.GetPublicKey();
			if (certificate.GetPublicKeyBytes().Length <= 0)
			{
				publicKey = null;
			}
			if (!certificate.HasPrivateKey())
			{
				privateKey = null;
			}
			return CertificateKeyConverter.BuildDsaParameters(privateKey, publicKey);
		}

		/// <summary>
		/// Fills Y from the public key and X from the private key. The domain values P, G and Q
		/// come from whichever key is read last, so the private key's domain wins when both exist;
		/// null inputs leave their fields null.
		/// </summary>
		public static object BuildDsaParameters(IRecordView privateKey, IRecordDescriber publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}
			DSAParameters result = default(DSAParameters);
			IFieldAccessor domain = null;
			if (publicKey != null)
			{
				result.Y = CertificateKeyConverter.GetBytes(publicKey.GetBatch());
				domain = publicKey.GetAccessor();
			}
			if (privateKey != null)
			{
				result.X = CertificateKeyConverter.GetBytes(privateKey.GetView());
				domain = privateKey.GetAccessor();
			}
			if (domain != null)
			{
				result.P = CertificateKeyConverter.GetBytes(domain.GetKey());
				result.G = CertificateKeyConverter.GetBytes(domain.GetIndexOf());
				result.Q = CertificateKeyConverter.GetBytes(domain.GetValueOf());
			}
			return result;
		}

		/// <summary>
		/// EC counterpart of the two extractors above; the result is a boxed KeyBlob or null.
		/// </summary>
		public static object ExtractEcKeyParameters(CertificateInfo certificate)
		{
			IRowSource privateKey = (IRowSource)certificate.GetPrivateKey();
			IRowEnumerable publicKey = (IRowEnumerable)certificate.GetPublicKey();
			if (certificate.GetPublicKeyBytes().Length <= 0)
			{
				publicKey = null;
			}
			if (!certificate.HasPrivateKey())
			{
				privateKey = null;
			}
			return CertificateKeyConverter.BuildEcParameters(privateKey, publicKey);
		}

		/// <summary>
		/// Builds a KeyBlob whose private scalar and public coordinates are left-padded or trimmed
		/// to the curve's byte size. The curve index comes from the private key's domain when there
		/// is one, and from the public key's only otherwise.
		/// </summary>
		public static object BuildEcParameters(IRowSource privateKey, IRowEnumerable publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}
			KeyBlob result = new KeyBlob();
			EcDomainParams domain = null;
			// -1 means no curve has been identified yet; it is the value checked before CurveIndex
			// is stored.
			int curveIndex = -1;
			if (privateKey != null)
			{
				domain = privateKey.GetCursor();
				curveIndex = EcKeyBase.GetFieldSize(domain);
				// EcdsaCngKey.PadToSize takes the data first and the size second, the reverse of
				// this class's own PadToSize.
				result.PrivateKey = EcdsaCngKey.PadToSize(CertificateKeyConverter.GetBytes(privateKey.GetRecordSet()), EcdsaCngKey.CurveByteSize(curveIndex));
			}
			if (publicKey != null)
			{
				domain = publicKey.GetCursor();
				if (curveIndex == -1)
				{
					curveIndex = EcKeyBase.GetFieldSize(domain);
				}
				result.PublicX = EcdsaCngKey.PadToSize(CertificateKeyConverter.GetBytes(publicKey.GetEnumerator().GetX()), EcdsaCngKey.CurveByteSize(curveIndex));
				result.PublicY = EcdsaCngKey.PadToSize(CertificateKeyConverter.GetBytes(publicKey.GetEnumerator().GetY()), EcdsaCngKey.CurveByteSize(curveIndex));
			}
			// A key was present but its domain gave no supported curve index, so decoding stops
			// with error 280 rather than storing -1.
			if (domain != null)
			{
				if (curveIndex == -1)
				{
					throw new AuthException(280, "Error decoding key: unsupported EC curve.");
				}
				result.CurveIndex = curveIndex;
			}
			return result;
		}

		/// <summary>
		/// Fixes the byte widths of DSA values. The key size is P's bit length plus 8, rounded down
		/// to a multiple of 64: a 129-byte P with a leading zero gives (1032 + 8) / 64 * 64 = 1024
		/// bits, and a 128-byte P also gives 1024. Y, G and P are then padded or trimmed to keyBits
		/// / 8 bytes. P must be non-null.
		/// </summary>
		public static void NormalizeDsaParameters(ref DSAParameters parameters)
		{
			int keyBits = (parameters.P.Length * 8 + 8) / 64 * 64;
			parameters.Y = CertificateKeyConverter.PadToSize(keyBits / 8, parameters.Y);
			parameters.G = CertificateKeyConverter.PadToSize(keyBits / 8, parameters.G);
			parameters.P = CertificateKeyConverter.PadToSize(keyBits / 8, parameters.P);
			// Subgroup size follows the key size: below 2048 bits Q and X get 20 bytes, from 2048
			// to 3071 bits 28 bytes, and from 3072 bits 32 bytes.
			int subgroupBits;
			if (keyBits >= 2048)
			{
				if (keyBits >= 3072)
				{
					subgroupBits = 256;
				}
				else
				{
					subgroupBits = 224;
				}
			}
			else
			{
				subgroupBits = 160;
			}
			parameters.Q = CertificateKeyConverter.PadToSize(subgroupBits / 8, parameters.Q);
			parameters.X = CertificateKeyConverter.PadToSize(subgroupBits / 8, parameters.X);
		}

		/// <summary>
		/// Pads the modulus and private components to widths derived from the modulus length.
		/// Nothing changes when Modulus is null, and Exponent is never touched.
		/// </summary>
		public static void NormalizeRsaParameters(ref RSAParameters parameters)
		{
			if (parameters.Modulus == null)
			{
				return;
			}
			// The modulus length in bytes is rounded to a multiple of 8, down when the remainder
			// is below 4 and up otherwise, then turned into bits: 129 bytes (a leading zero) gives
			// 128 * 8 = 1024 bits, and 255 bytes gives (248 + 8) * 8 = 2048 bits.
			int keyBits = (parameters.Modulus.Length - parameters.Modulus.Length % 8 + ((parameters.Modulus.Length % 8 < 4) ? 0 : 8)) * 8;
			parameters.Modulus = CertificateKeyConverter.PadToSize(keyBits / 8, parameters.Modulus);
			parameters.D = CertificateKeyConverter.PadToSize(keyBits / 8, parameters.D);
			// Primes and CRT values are half the modulus length, keyBits / 16 bytes each, so a
			// 1024-bit key gets 64-byte P, Q, DP, DQ and InverseQ.
			parameters.P = CertificateKeyConverter.PadToSize(keyBits / 16, parameters.P);
			parameters.Q = CertificateKeyConverter.PadToSize(keyBits / 16, parameters.Q);
			parameters.DQ = CertificateKeyConverter.PadToSize(keyBits / 16, parameters.DQ);
			parameters.InverseQ = CertificateKeyConverter.PadToSize(keyBits / 16, parameters.InverseQ);
			parameters.DP = CertificateKeyConverter.PadToSize(keyBits / 16, parameters.DP);
		}

		/// <summary>
		/// Resizes data to exactly size bytes while keeping the low-order end: shorter input is
		/// left-padded with zeros and longer input loses leading bytes. With size 4, {5,6} becomes
		/// {0,0,5,6} and {0,1,2,3,4} becomes {1,2,3,4}. Null gives null, and an exact fit returns
		/// the same array rather than a copy.
		/// </summary>
		public static byte[] PadToSize(int size, byte[] data)
		{
			if (data == null)
			{
				return null;
			}
			int difference = size - data.Length;
			if (difference == 0)
			{
				return data;
			}
			byte[] result = new byte[data.Length + difference];
			if (difference > 0)
			{
				ArrayUtils.Copy(data, 0, result, difference, data.Length);
			}
			else
			{
				// A negative difference starts the copy -difference bytes into data, so exactly
				// result.Length trailing bytes survive.
				ArrayUtils.Copy(data, -difference, result, 0, result.Length);
			}
			return result;
		}

		/// <summary>
		/// Key type 1 is written as an RSAKeyValue and type 2 as a DSAKeyValue; any other type, a
		/// null certificate or a certificate without key material gives an empty string.
		/// includePrivate only decides which elements are written, since private values are
		/// extracted either way.
		/// </summary>
		public static string ToXmlKeyString(CertificateInfo certificate, bool includePrivate)
		{
			if (certificate == null)
			{
				return "";
			}
			if (certificate.GetKeyType() == 1)
			{
				object rsaKey = CertificateKeyConverter.ExtractKeyObject(certificate);
				if (rsaKey == null)
				{
					return "";
				}
				RSAParameters rsaParameters = (RSAParameters)rsaKey;
				return CertificateKeyConverter.RsaToXml(rsaParameters, includePrivate);
			}
			else
			{
				if (certificate.GetKeyType() != 2)
				{
					return "";
				}
				object dsaKey = CertificateKeyConverter.ExtractDsaKeyParameters(certificate);
				if (dsaKey == null)
				{
					return "";
				}
				DSAParameters dsaParameters = (DSAParameters)dsaKey;
				return CertificateKeyConverter.DsaToXml(dsaParameters, includePrivate);
			}
		}

		/// <summary>
		/// Writes Modulus and Exponent, then P, Q, DP, DQ, InverseQ and D when includePrivate is
		/// set. Null or empty values are skipped by AppendXmlElement, so a public-only key yields
		/// only the first two elements even with includePrivate true.
		/// </summary>
		public static string RsaToXml(RSAParameters parameters, bool includePrivate)
		{
			SpecWriter writer = new SpecWriter();
			// parameters is a struct passed by value, so the padding applied here changes only
			// this local copy and never the caller's value.
			CertificateKeyConverter.NormalizeRsaParameters(ref parameters);
			writer.Append("<RSAKeyValue>");
			CertificateKeyConverter.AppendXmlElement(writer, "Modulus", parameters.Modulus);
			CertificateKeyConverter.AppendXmlElement(writer, "Exponent", parameters.Exponent);
			if (includePrivate)
			{
				CertificateKeyConverter.AppendXmlElement(writer, "P", parameters.P);
				CertificateKeyConverter.AppendXmlElement(writer, "Q", parameters.Q);
				CertificateKeyConverter.AppendXmlElement(writer, "DP", parameters.DP);
				CertificateKeyConverter.AppendXmlElement(writer, "DQ", parameters.DQ);
				CertificateKeyConverter.AppendXmlElement(writer, "InverseQ", parameters.InverseQ);
				CertificateKeyConverter.AppendXmlElement(writer, "D", parameters.D);
			}
			writer.Append("</RSAKeyValue>");
			return writer.GetText();
		}

		/// <summary>
		/// Writes P, Q, G, Y, then J when present, and X only with includePrivate; normalization
		/// runs first on the local copy so the widths match the key size.
		/// </summary>
		public static string DsaToXml(DSAParameters parameters, bool includePrivate)
		{
			CertificateKeyConverter.NormalizeDsaParameters(ref parameters);
			SpecWriter writer = new SpecWriter();
			writer.Append("<DSAKeyValue>");
			CertificateKeyConverter.AppendXmlElement(writer, "P", parameters.P);
			CertificateKeyConverter.AppendXmlElement(writer, "Q", parameters.Q);
			CertificateKeyConverter.AppendXmlElement(writer, "G", parameters.G);
			CertificateKeyConverter.AppendXmlElement(writer, "Y", parameters.Y);
			CertificateKeyConverter.AppendXmlElement(writer, "J", parameters.J);
			if (includePrivate)
			{
				CertificateKeyConverter.AppendXmlElement(writer, "X", parameters.X);
			}
			writer.Append("</DSAKeyValue>");
			return writer.GetText();
		}

		/// <summary>
		/// Writes &lt;name&gt;Base64&lt;/name&gt; for a non-empty value and nothing at all for null
		/// or empty input, which is how optional key fields are left out of the XML.
		/// </summary>
		private static void AppendXmlElement(SpecWriter writer, string name, byte[] value)
		{
			if (value != null && value.Length > 0)
			{
				writer.Append("<" + name + ">");
				writer.Append(ByteUtils.GetAsciiText(ByteUtils.EncodeBase64(value, false)));
				writer.Append("</" + name + ">");
			}
		}

		/// <summary>
		/// Null in gives null out, so the Build methods leave fields unset for missing values.
		/// </summary>
		private static byte[] GetBytes(BigNumber value)
		{
			if (value == null)
			{
				return null;
			}
			return value.ToByteArray();
		}

		/// <summary>
		/// Reads a whole file into a buffer sized from the file's length. Failing to open throws
		/// error 303; a read error, or a file that ends before the buffer is full, throws error
		/// 305. Errors while closing are ignored.
		/// </summary>
		public static byte[] ReadAllFileBytes(string path)
		{
			BlockReader reader = null;
			try
			{
				reader = new BlockReader(path);
			}
			catch (IOException)
			{
				throw new AuthException(303, "Could not open file (" + path + ").");
			}
			FileLocator file = new FileLocator(path);
			// The length is taken once here and cast to int, so only that many bytes are read.
			byte[] buffer = new byte[(int)file.Length()];
			int read = 0;
			int offset = 0;
			try
			{
				// Each read asks for the rest of the buffer and advances offset by what arrived;
				// the loop ends when a read returns nothing.
				while ((read = reader.Read(buffer, offset, buffer.Length - offset)) > 0 && offset < buffer.Length)
				{
					offset += read;
				}
			}
			catch (IOException)
			{
				throw new AuthException(305, "Could not read file contents (" + path + ").");
			}
			finally
			{
				try
				{
					reader.Close();
				}
				catch (IOException)
				{
				}
			}
			// A file shorter than its reported length is reported instead of returning a buffer
			// with a zero-filled tail.
			if (offset < buffer.Length)
			{
				throw new AuthException(305, "Could not read file contents: reached unexpected EOF (" + path + ").");
			}
			return buffer;
		}

		/// <summary>
		/// Hashes data with the algorithm named for HashAlgorithm.Create and returns the digest as
		/// hex text. Null or empty data gives an empty string. Any exception while creating the
		/// hash or hashing, such as an unrecognised name, leaves the digest as zero bytes, so the
		/// call still returns text instead of throwing.
		/// </summary>
		public static string ComputeHashHex(string algorithm, byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return "";
			}
			byte[] hash = SessionBase.EmptyBytes;
			try
			{
				hash = HashAlgorithm.Create(algorithm).ComputeHash(data);
			}
			catch (Exception)
			{
			}
			return ByteUtils.GetText(ByteUtils.EncodeHex(8, hash, 0, hash.Length));
		}

		/// <summary>
		/// Accepts either armoured text or raw bytes. The bytes are read as ASCII and matched
		/// against PemBlockRegex; without a match the input is returned unchanged, otherwise group
		/// 9, the Base64 body, is decoded and passed through PrependZeroIfNeeded.
		/// </summary>
		protected internal static byte[] ExtractPrivateKeyBytes(byte[] data)
		{
			RegexReplacer match = CertificateKeyConverter.PemBlockRegex.Match(ByteUtils.GetAsciiText(data));
			if (!match.HasMatch())
			{
				return data;
			}
			return CertificateKeyConverter.PrependZeroIfNeeded(ByteUtils.DecodeBase64(match.GetGroupValue(9)));
		}

		/// <summary>
		/// Prepends one zero byte unless ByteUtils.HasLeadingZero already reports one; the input
		/// array itself is returned when nothing is added.
		/// </summary>
		public static byte[] PrependZeroIfNeeded(byte[] data)
		{
			if (!ByteUtils.HasLeadingZero(data))
			{
				data = ByteUtils.PrependZeros(1, data);
			}
			return data;
		}

		/// <summary>
		/// Shorthand for DecryptWithCipher with no hash name, zero iterations and no explicit IV,
		/// leaving those choices to CipherConfigurator's defaults.
		/// </summary>
		public static byte[] DecryptKeyData(byte[] data, string password, string algorithm, byte[] iv, bool deriveIv)
		{
			return CertificateKeyConverter.DecryptWithCipher(data, password, algorithm, iv, deriveIv, null, 0, null);
		}

		/// <summary>
		/// Decrypts an encrypted private-key body with a key derived from the password. Null or
		/// "none" in any case returns data untouched. The algorithm name picks cipher and key
		/// length, the IV supplies the salt, and failures to create the cipher or to decrypt are
		/// both reported as error 271.
		/// </summary>
		public static byte[] DecryptWithCipher(byte[] data, string password, string algorithm, byte[] iv, bool deriveIv, string hashName, int iterations, byte[] explicitIv)
		{
			if (algorithm != null && !ByteUtils.EqualsIgnoreCase(algorithm, "none"))
			{
				SymmetricAlgorithm cipher = null;
				byte[] key = null;
				byte[] derivedIv = null;
				string cipherName = "";
				int keyLength = 0;
				// The triple-DES names are compared case-sensitively and take a 24-byte key; only
				// AES-128-CBC, compared ignoring case, takes a 16-byte AES key, and any other name
				// throws 271 before a cipher is created.
				if (algorithm.Equals("DES-EDE3-CBC") || algorithm.Equals("3des-cbc") || algorithm.Equals("DES-EDE3-CFB"))
				{
					cipherName = "3des";
					keyLength = 24;
				}
				else
				{
					if (!ByteUtils.EqualsIgnoreCase(algorithm, "AES-128-CBC"))
					{
						string message = "Cannot open certificate store: unknown algorithm identifer \"" + algorithm + "\".";
						throw new AuthException(271, message);
					}
					cipherName = "aes";
					keyLength = 16;
				}
				key = new byte[keyLength];
				if (deriveIv)
				{
					derivedIv = new byte[8];
				}
				try
				{
					cipher = CryptoHelper.CreateSymmetric(cipherName);
				}
				catch (Exception ex)
				{
					throw new AuthException(271, AuthException.GetMessage(ex));
				}
				// Names ending in CFB run in CFB mode and all others in CBC. Padding is turned
				// off, so the output keeps whatever padding bytes the plaintext had.
				CryptoHelper.SetCipherMode(cipher, algorithm.EndsWith("CFB") ? CipherMode.CFB : CipherMode.CBC);
				CryptoHelper.SetPadding(cipher, PaddingMode.None);
				try
				{
					CipherConfigurator configurator = new CipherConfigurator();
					if (hashName != null)
					{
						configurator.SetHashAlgorithm(hashName);
					}
					configurator.SetPassword(password);
					// Only the first 8 bytes of a longer IV serve as the salt; an IV of 8 bytes or
					// fewer, or null, is passed as it is.
					if (iv != null && iv.Length > 8)
					{
						configurator.SetSalt(ByteUtils.CopyRange(iv, 0, 8));
					}
					else
					{
						configurator.SetSalt(iv);
					}
					configurator.DeriveKey(iterations, key, null, deriveIv);
					byte[] cipherIv = deriveIv ? derivedIv : iv;
					// A non-empty explicitIv replaces whichever IV was chosen on the line above.
					if (explicitIv != null && explicitIv.Length > 0)
					{
						cipherIv = explicitIv;
					}
					// Any exception here, from key derivation, the IV or the transform, becomes
					// error 271 carrying the underlying message.
					data = cipher.CreateDecryptor(key, cipherIv).TransformFinalBlock(data, 0, data.Length);
				}
				catch (Exception ex2)
				{
					string message2 = "Cannot open certificate store: could not decrypt data (" + AuthException.GetMessage(ex2) + ").";
					throw new AuthException(271, message2);
				}
			}
			return data;
		}

		/// <summary>
		/// Decrypts the private body of a user-key file. Only "aes256-cbc" is accepted, after
		/// lower-casing; null or "none" returns data unchanged and any other name throws 271. The
		/// key depends on the passphrase alone, with no salt, and the IV is 16 zero bytes.
		/// </summary>
		public static byte[] DecryptPuttyPrivateKey(byte[] data, string passphrase, string encryption)
		{
			if (encryption != null && !ByteUtils.EqualsIgnoreCase(encryption, "none"))
			{
				encryption = encryption.ToLower();
				SymmetricAlgorithm cipher = null;
				if (encryption.Equals("aes256-cbc"))
				{
					try
					{
						cipher = CryptoHelper.CreateSymmetric("aes");
					}
					catch (Exception ex)
					{
						throw new AuthException(271, AuthException.GetMessage(ex));
					}
					CryptoHelper.SetCipherMode(cipher, CipherMode.CBC);
					CryptoHelper.SetPadding(cipher, PaddingMode.None);
					try
					{
						// The 32-byte key is SHA-1 over four zero bytes followed by the UTF-8
						// passphrase (20 bytes), then the first 12 bytes of SHA-1 over the bytes
						// 0,0,0,1 followed by the passphrase.
						byte[] passphraseBytes = ByteUtils.GetUtf8Bytes(passphrase);
						byte[] key = new byte[32];
						Sha1Hash2 sha1 = new Sha1Hash2();
						// TransformBlock also copies its four input bytes into key at the given
						// offset; the digest copied in afterwards overwrites them, so key ends up
						// holding hash output only.
						sha1.TransformBlock(new byte[]
						{
							0,
							0,
							0,
							0
						}, 0, 4, key, 0);
						sha1.TransformFinalBlock(passphraseBytes, 0, passphraseBytes.Length);
						HashtableUtils.Copy(CryptoHelper.GetHashValue(sha1), 0, key, 0, 20);
						// Initialize resets the hash so the second digest starts from a fresh
						// state.
						sha1.Initialize();
						sha1.TransformBlock(new byte[]
						{
							0,
							0,
							0,
							1
						}, 0, 4, key, 20);
						sha1.TransformFinalBlock(passphraseBytes, 0, passphraseBytes.Length);
						HashtableUtils.Copy(CryptoHelper.GetHashValue(sha1), 0, key, 20, 12);
						// No padding is removed, so the result is a whole number of AES blocks and
						// may carry trailing padding.
						return cipher.CreateDecryptor(key, new byte[16]).TransformFinalBlock(data, 0, data.Length);
					}
					catch (Exception ex2)
					{
						string message = "Cannot open certificate store: could not decrypt data (" + AuthException.GetMessage(ex2) + ").";
						throw new AuthException(271, message);
					}
				}
				string message2 = "Cannot open certificate store: unknown algorithm identifer \"" + encryption + "\".";
				throw new AuthException(271, message2);
			}
			return data;
		}

		/// <summary>
		/// Builds a PKCS#8 PrivateKeyInfo for an RSA key: version 0, the algorithm OID that
		/// GetOidName names RSA_RSA, and the encoded RSAPrivateKey sequence as the private-key
		/// octets. Every parameter must be non-null and non-empty, because PrependZeroIfNegative
		/// reads its first byte.
		/// </summary>
		private static PrivateKeyInfo BuildRsaPrivateKeyInfo(RSAParameters parameters)
		{
			// Each integer passes through PrependZeroIfNegative so a set top bit in its first byte
			// is not read as a negative DER INTEGER.
			return new PrivateKeyInfo
			{
				Version = 
				{
					Number = 0
				},
				Algorithm = 
				{
					ObjectId = 
					{
						Oid = "1.2.840.113549.1.1.1"
					}
				},
				PrivateKey = 
				{
					Content = new RsaKeyParser
					{
						Version = 
						{
							Number = 0
						},
						Modulus = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.Modulus)
						},
						PublicExponent = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.Exponent)
						},
						PrivateExponent = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.D)
						},
						Prime1 = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.P)
						},
						Prime2 = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.Q)
						},
						Exponent1 = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.DP)
						},
						Exponent2 = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.DQ)
						},
						Coefficient = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.InverseQ)
						},
						OtherPrimes = 
						{
							Definite = false
						}
					}.ToBytes()
				},
				Attributes = 
				{
					Definite = true
				}
			};
		}

		/// <summary>
		/// DSA form of PrivateKeyInfo: the algorithm carries the domain values G, P and Q as
		/// parameters, and the private-key octets hold only X encoded as an INTEGER; Y is not
		/// stored.
		/// </summary>
		private static PrivateKeyInfo BuildDsaPrivateKeyInfo(DSAParameters parameters)
		{
			return new PrivateKeyInfo
			{
				Version = 
				{
					Number = 0
				},
				Algorithm = 
				{
					ObjectId = 
					{
						Oid = "1.2.840.10040.4.1"
					},
					Parameters = new DsaKeyParser
					{
						Base = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.G)
						},
						Prime = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.P)
						},
						Subprime = 
						{
							Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.Q)
						}
					}
				},
				PrivateKey = 
				{
					Content = new DsaPrivateInt
					{
						Content = CertificateKeyConverter.PrependZeroIfNegative(parameters.X)
					}.ToBytes()
				},
				Attributes = 
				{
					Definite = true
				}
			};
		}

		/// <summary>
		/// Creates a new key pair and a certificate for it and returns both as a password-protected
		/// PKCS#12 blob. The encrypted key forms one content and the certificate plus the issuer's
		/// chain a second, separately encrypted content; a MAC over both, keyed from the password,
		/// completes the structure. The certificate is self-signed when issuer is null and signed
		/// by issuer's key otherwise.
		/// </summary>
		public static byte[] ExportPkcs12Certificate(string subject, int serialNumber, string password, int startDays, int validDays, CertificateInfo issuer, global::CertificateInfo issuerInfo, NodeList extensions, int keySize, string signatureAlgorithm)
		{
			// A DSA key is generated when either issuer form reports X957_DSA as its public key
			// algorithm, and an RSA key otherwise.
			string keyOid = "1.2.840.113549.1.1.1";
			if (issuer != null && issuer.GetPublicKeyAlgorithm().Equals("X957_DSA"))
			{
				keyOid = "1.2.840.10040.4.1";
			}
			else if (issuerInfo != null && issuerInfo.GetPublicKeyAlgorithm().Equals("X957_DSA"))
			{
				keyOid = "1.2.840.10040.4.1";
			}
			AsymmetricAlgorithm asymmetricAlgorithm = null;
			object keyParameters = null;
			PrivateKeyInfo privateKeyInfo = null;
			// The exported parameters, private part included, go both into the encrypted
			// PrivateKeyInfo and, through keyParameters, into BuildSignedCertificate, so the
			// stored key and the certified key are the same.
			if (keyOid.Equals("1.2.840.113549.1.1.1"))
			{
				asymmetricAlgorithm = new PaddedRsa();
				asymmetricAlgorithm.KeySize = keySize;
				RSAParameters rsaParameters = ((PaddedRsa)asymmetricAlgorithm).ExportParameters(true);
				privateKeyInfo = CertificateKeyConverter.BuildRsaPrivateKeyInfo(rsaParameters);
				keyParameters = rsaParameters;
			}
			else if (keyOid.Equals("1.2.840.10040.4.1"))
			{
				asymmetricAlgorithm = new DsaSigner();
				asymmetricAlgorithm.KeySize = keySize;
				DSAParameters dsaParameters = ((DsaSigner)asymmetricAlgorithm).ExportKeyParameters(true);
				privateKeyInfo = CertificateKeyConverter.BuildDsaPrivateKeyInfo(dsaParameters);
				keyParameters = dsaParameters;
			}
			// One derivation object with an 8-byte random salt and 2000 iterations serves both
			// encrypted contents; the salt array is refilled for the second one further down.
			KeyDerivationParams derivation = new KeyDerivationParams();
			byte[] salt = CryptoHelper.GenerateRandomBytes(8);
			CryptoHelper.FillRandom(salt);
			derivation.Salt.Content = salt;
			derivation.Iterations.Number = 2000;
			EncryptedContentInfo encryptedKey = new EncryptedContentInfo();
			encryptedKey.Algorithm.ObjectId.Oid = "1.2.840.113549.1.12.1.3";
			encryptedKey.Algorithm.Parameters = derivation;
			// The key is encrypted with the same OID, salt and iteration count that are written
			// into encryptedKey's algorithm, so a reader can rederive the key from those stored
			// values and the password.
			encryptedKey.EncryptedBytes.Content = CertificateKeyConverter.EncryptPkcs12(privateKeyInfo.ToBytes(), "1.2.840.113549.1.12.1.3", derivation.Salt.Content, derivation.Iterations.Number, password);
			// This single localKeyId object is attached both to the key bag and, through
			// AddCertBag, to the end-entity certificate bag, which pairs the key with its
			// certificate; chain certificates get no attribute.
			BagAttribute2 localKeyId = new BagAttribute2();
			localKeyId.Type.Oid = "1.2.840.113549.1.9.21";
			localKeyId.Values.AddChild(new Asn1OctetString
			{
				Content = ByteUtils.Int32ToBytes(16777216)
			});
			// The friendly name is 18 random digits encoded as a BMPString, tag 30 with UTF-16
			// big-endian content, the same encoding FormatDistinguishedName decodes for tag 30.
			BagAttribute2 friendlyName = new BagAttribute2();
			friendlyName.Type.Oid = "1.2.840.113549.1.9.20";
			string nameText = "";
			Random random = new Random();
			for (int j = 0; j < 18; j++)
			{
				nameText += random.Next(0, 9).ToString();
			}
			Asn1Element nameValue = new Asn1Element();
			nameValue.SetTag(30);
			nameValue.Content = ByteUtils.EncodeText(nameText, "UTF-16BE");
			friendlyName.Values.AddChild(nameValue);
			CertBag keyBag = new CertBag();
			keyBag.BagId.Oid = "1.2.840.113549.1.12.10.1.2";
			keyBag.BagValue.Inner = encryptedKey;
			keyBag.Attributes.AddChild(localKeyId);
			keyBag.Attributes.AddChild(friendlyName);
			AuthenticatedSafe2 keyContents = new AuthenticatedSafe2();
			keyContents.AddChild(keyBag);
			DataContentInfo keyData = new DataContentInfo();
			// The key contents are serialized here, before the shared salt array is refilled
			// below; moving this after the refill would record a salt different from the one the
			// key was encrypted with.
			keyData.Content = keyContents.ToBytes();
			ContentInfo keyContent = new ContentInfo();
			keyContent.ContentType.Oid = "1.2.840.113549.1.7.1";
			keyContent.Content3.Inner = keyData;
			// The certificate is built from the newly generated key; issuer decides whether it is
			// self-signed.
			Certificate certificate = CertificateKeyConverter.BuildSignedCertificate(keyParameters, subject, serialNumber, startDays, validDays, issuer, extensions, signatureAlgorithm);
			BagValue certificateValue = new BagValue();
			certificateValue.Content = certificate.ToBytes();
			AuthenticatedSafe2 certificateContents = new AuthenticatedSafe2();
			CertificateKeyConverter.AddCertBag(certificateContents, localKeyId, certificateValue);
			if (issuer != null)
			{
				CertificateInfo[] chain = issuer.GetChain();
				for (int k = 0; k < chain.Length; k++)
				{
					certificateValue = new BagValue();
					certificateValue.Content = chain[k].GetEncoded();
					CertificateKeyConverter.AddCertBag(certificateContents, null, certificateValue);
				}
			}
			// Fresh random salt for the certificate content, written into the same array; the
			// iteration count of 2000 is kept.
			CryptoHelper.FillRandom(salt);
			derivation.Salt.Content = salt;
			EncryptedData encryptedData = new EncryptedData();
			encryptedData.Version.Number = 0;
			encryptedData.EncryptedContent.ContentType.Oid = "1.2.840.113549.1.7.1";
			// The certificate content uses a different encryption OID from the key, which
			// EncryptPkcs12 maps to its own key length and cipher.
			encryptedData.EncryptedContent.Algorithm.ObjectId.Oid = "1.2.840.113549.1.12.1.6";
			encryptedData.EncryptedContent.Algorithm.Parameters = derivation;
			encryptedData.EncryptedContent.EncryptedBytes.Content = CertificateKeyConverter.EncryptPkcs12(certificateContents.ToBytes(), "1.2.840.113549.1.12.1.6", derivation.Salt.Content, derivation.Iterations.Number, password);
			ContentInfo certificateContent = new ContentInfo();
			certificateContent.ContentType.Oid = "1.2.840.113549.1.7.6";
			certificateContent.Content3.Inner = encryptedData;
			AuthenticatedSafe safe = new AuthenticatedSafe();
			safe.AddChild(keyContent);
			safe.AddChild(certificateContent);
			// The MAC uses the digest OID GetOidName names OIWSEC_sha1 and its own 20-byte random
			// salt; ComputePkcs12Mac derives the MAC key with a single iteration, and the
			// Iterations field is set not definite rather than given a number.
			MacData macData = new MacData();
			macData.Mac.DigestAlgorithm.ObjectId.Oid = "1.3.14.3.2.26";
			macData.Mac.DigestAlgorithm.Parameters.SetDefinite(false);
			salt = new byte[20];
			CryptoHelper.FillRandom(salt);
			macData.Salt.Content = salt;
			// The MAC covers safe.ToBytes(), the same encoding the Pfx stores below, so the
			// contents must not change between these two calls.
			macData.Mac.Digest.Content = CertificateKeyConverter.ComputePkcs12Mac(safe.ToBytes(), salt, password);
			macData.Iterations.SetDefinite(false);
			// A version 3 Pfx whose authSafe is a data content holding the encoded sequence as an
			// octet string.
			Pfx pfx = new Pfx();
			pfx.Version.Number = 3;
			pfx.AuthSafe.ContentType.Oid = "1.2.840.113549.1.7.1";
			pfx.AuthSafe.Content3.Inner = new Asn1OctetString(safe.ToBytes());
			pfx.MacData = macData;
			return pfx.ToBytes();
		}

		/// <summary>
		/// Builds a version 3 X.509 certificate for key (RSAParameters, DSAParameters or KeyBlob)
		/// with the given subject, serial, validity and extensions, then signs the encoded TBS
		/// part. Every TBS field must be set before signing, because the signature covers
		/// TbsPart.ToBytes() as it stands at that moment.
		/// </summary>
		public static Certificate BuildSignedCertificate(object key, string subject, int serialNumber, int startDays, int validDays, CertificateInfo issuer, NodeList extensions, string signatureAlgorithm)
		{
			string keyOid = "1.2.840.113549.1.1.1";
			// signatureAlgorithm becomes an RSA signature OID first, SHA-1 by default; DSA keys
			// always use the DSA signature OID, and EC keys get theirs later from the curve.
			string signatureOid = CertificateKeyConverter.GetSignatureOid(signatureAlgorithm);
			// Only DSAParameters and KeyBlob are recognised by type; anything else is handled as
			// RSA and later cast to RSAParameters.
			if (key is DSAParameters)
			{
				keyOid = "1.2.840.10040.4.1";
				signatureOid = "1.2.840.10040.4.3";
			}
			else if (key is KeyBlob)
			{
				keyOid = "1.2.840.10045.2.1";
				signatureOid = "1.2.840.10045.4.3.2";
			}
			// Version number 2 is how X.509 encodes version 3.
			AlgorithmIdentifier version = new AlgorithmIdentifier();
			version.Number = 2;
			// The serial is serialNumber's bytes read as a positive BigNumber (sign 1), so the
			// encoded serial is never negative.
			Certificate certificate = new Certificate
			{
				TbsPart = 
				{
					Version = 
					{
						Inner = version
					},
					SerialNumber = 
					{
						Content = new BigNumber(1, ByteUtils.Int32ToBytes(serialNumber)).ToByteArray()
					}
				}
			};
			// Without an issuer the subject text is parsed for the issuer name as well; otherwise
			// the issuer's subject text is parsed.
			if (issuer == null)
			{
				certificate.TbsPart.Issuer.Name = CertificateKeyConverter.ParseDistinguishedName(subject);
			}
			else
			{
				certificate.TbsPart.Issuer.Name = CertificateKeyConverter.ParseDistinguishedName(issuer.GetSubject());
			}
			// Both bounds are offsets from the current UTC time: notBefore is now plus startDays
			// and notAfter is now plus startDays plus validDays, so startDays 0 and validDays 365
			// give a 365-day window starting now. UtcNow is read separately for each bound.
			certificate.TbsPart.Validity.NotBefore.Text = CertificateKeyConverter.FormatAsn1Time(DateTime.UtcNow.AddDays((double)startDays));
			certificate.TbsPart.Validity.NotAfter.Text = CertificateKeyConverter.FormatAsn1Time(DateTime.UtcNow.AddDays((double)startDays).AddDays((double)validDays));
			certificate.TbsPart.Subject.Name = CertificateKeyConverter.ParseDistinguishedName(subject);
			byte[] encoded = null;
			if (keyOid.Equals("1.2.840.113549.1.1.1"))
			{
				RSAParameters rsaParameters = (RSAParameters)key;
				RsaPublicKey2 rsaKey = new RsaPublicKey2();
				rsaKey.PublicExponent.Content = rsaParameters.Exponent;
				rsaKey.Modulus.Content = rsaParameters.Modulus;
				encoded = rsaKey.ToBytes();
				// A BIT STRING's content starts with its count of unused bits; the leading zero
				// byte says every bit is used. The DSA and EC keys and the signature value get the
				// same prefix.
				byte[] rsaBits = new byte[encoded.Length + 1];
				Array.Copy(encoded, 0, rsaBits, 1, encoded.Length);
				certificate.TbsPart.PublicKeyInfo.Algorithm.ObjectId.Oid = "1.2.840.113549.1.1.1";
				certificate.TbsPart.PublicKeyInfo.PublicKey.Content = rsaBits;
				certificate.TbsPart.PublicKeyInfo.ParsedKey = rsaKey;
				certificate.TbsPart.Signature.ObjectId.Oid = signatureOid;
			}
			else if (keyOid.Equals("1.2.840.10040.4.1"))
			{
				DSAParameters dsaParameters = (DSAParameters)key;
				DsaKeyParser dsaDomain = new DsaKeyParser();
				dsaDomain.Base.Content = CertificateKeyConverter.PrependZeroIfNegative(dsaParameters.G);
				dsaDomain.Prime.Content = CertificateKeyConverter.PrependZeroIfNegative(dsaParameters.P);
				dsaDomain.Subprime.Content = CertificateKeyConverter.PrependZeroIfNegative(dsaParameters.Q);
				Asn1IntegerBytes publicValue = new Asn1IntegerBytes();
				publicValue.Content = CertificateKeyConverter.PrependZeroIfNegative(dsaParameters.Y);
				encoded = publicValue.ToBytes();
				byte[] dsaBits = new byte[encoded.Length + 1];
				Array.Copy(encoded, 0, dsaBits, 1, encoded.Length);
				certificate.TbsPart.PublicKeyInfo.Algorithm.ObjectId.Oid = "1.2.840.10040.4.1";
				certificate.TbsPart.PublicKeyInfo.PublicKey.Content = dsaBits;
				certificate.TbsPart.PublicKeyInfo.ParsedKey = publicValue;
				certificate.TbsPart.PublicKeyInfo.Algorithm.Parameters = dsaDomain;
				certificate.TbsPart.Signature.ObjectId.Oid = signatureOid;
			}
			else if (keyOid.Equals("1.2.840.10045.2.1"))
			{
				KeyBlob ecKey = (KeyBlob)key;
				// A KeyBlob without public coordinates cannot be placed in a certificate, so a
				// private-only EC key is rejected here.
				if (ecKey.PublicX == null || ecKey.PublicY == null)
				{
					throw new AuthException("No EC public key.");
				}
				byte[] point = EcKeyBase.EncodePoint(ecKey.PublicX, ecKey.PublicY, ecKey.CurveIndex);
				Asn1BitString pointBits = new Asn1BitString(point);
				byte[] ecBits = new byte[point.Length + 1];
				Array.Copy(point, 0, ecBits, 1, point.Length);
				certificate.TbsPart.PublicKeyInfo.Algorithm.ObjectId.Oid = "1.2.840.10045.2.1";
				certificate.TbsPart.PublicKeyInfo.PublicKey.Content = ecBits;
				certificate.TbsPart.PublicKeyInfo.ParsedKey = pointBits;
				// For EC keys the signature OID is replaced by the one matching the curve index,
				// and the curve OID becomes the algorithm parameters.
				signatureOid = CertificateKeyConverter.GetEcSignatureOid(ecKey.CurveIndex);
				certificate.TbsPart.PublicKeyInfo.Algorithm.Parameters = new Asn1ObjectIdentifier
				{
					Oid = EcdsaCngKey.CurveIndexToOid(ecKey.CurveIndex)
				};
				certificate.TbsPart.Signature.ObjectId.Oid = signatureOid;
			}
			// Each entry of extensions must be a ChainCertificate giving OID, value bytes and a
			// critical flag, the shape ConvertAttributeList produces. A critical extension gets
			// the DER TRUE byte 0xFF; a non-critical one leaves the field not definite.
			if (extensions != null && extensions.Count() > 0)
			{
				certificate.TbsPart.Extensions.Definite = true;
				ExtensionSet extensionSet = new ExtensionSet();
				for (int i = 0; i < extensions.Count(); i++)
				{
					ChainCertificate source = (ChainCertificate)extensions.Get(i);
					string oid = source.GetOid();
					Extension extension = new Extension();
					extension.Id.Oid = oid;
					extension.Value.Content = source.GetValue();
					if (source.IsCritical())
					{
						extension.Critical.Definite = true;
						extension.Critical.Content = new byte[]
						{
							byte.MaxValue
						};
					}
					else
					{
						extension.Critical.Definite = false;
					}
					extensionSet.AddChild(extension);
				}
				certificate.TbsPart.Extensions.Content = extensionSet.ToBytes();
			}
			// With an issuer, the issuer's key signs: key type 1 uses RSA with the hash picked
			// from signatureOid, type 2 uses DSA, and type 3 is refused. Without an issuer the
			// certificate is signed by its own key.
			if (issuer != null)
			{
				if (issuer.GetKeyType() == 1)
				{
					certificate.SignatureAlgorithm.ObjectId.Oid = signatureOid;
					RSAParameters issuerRsa = (RSAParameters)CertificateKeyConverter.ExtractKeyObject(issuer);
					PaddedRsa rsa = new PaddedRsa();
					rsa.ImportParameters(issuerRsa);
					encoded = rsa.SignData(certificate.TbsPart.ToBytes(), CertificateKeyConverter.CreateRsaHash(signatureOid));
				}
				else if (issuer.GetKeyType() == 2)
				{
					certificate.SignatureAlgorithm.ObjectId.Oid = signatureOid;
					DSAParameters issuerDsa = (DSAParameters)CertificateKeyConverter.ExtractDsaKeyParameters(issuer);
					DsaSigner dsa = new DsaSigner();
					dsa.ImportKeyParameters(issuerDsa);
					byte[] dsaSignature = dsa.SignData(certificate.TbsPart.ToBytes());
					DsaSignatureStructure signatureStructure = new DsaSignatureStructure();
					// The DSA signature is taken as a 20-byte r followed by a 20-byte s and
					// re-encoded as a sequence of two integers, so this path expects a 40-byte
					// signature.
					signatureStructure.R.Content = ByteUtils.CopyRange(dsaSignature, 0, 20);
					signatureStructure.S.Content = ByteUtils.CopyRange(dsaSignature, 20, 20);
					encoded = signatureStructure.ToBytes();
				}
				else if (issuer.GetKeyType() == 3)
				{
					throw new AuthException("Issue EC certificate is not supported.");
				}
			}
			else if (key is RSAParameters)
			{
				certificate.SignatureAlgorithm.ObjectId.Oid = signatureOid;
				PaddedRsa rsa2 = new PaddedRsa();
				rsa2.ImportParameters((RSAParameters)key);
				encoded = rsa2.SignData(certificate.TbsPart.ToBytes(), CertificateKeyConverter.CreateRsaHash(signatureOid));
			}
			else if (key is DSAParameters)
			{
				certificate.SignatureAlgorithm.ObjectId.Oid = signatureOid;
				DsaSigner dsa2 = new DsaSigner();
				dsa2.ImportKeyParameters((DSAParameters)key);
				byte[] dsaSignature2 = dsa2.SignData(certificate.TbsPart.ToBytes());
				DsaSignatureStructure signatureStructure2 = new DsaSignatureStructure();
				signatureStructure2.R.Content = ByteUtils.CopyRange(dsaSignature2, 0, 20);
				signatureStructure2.S.Content = ByteUtils.CopyRange(dsaSignature2, 20, 20);
				encoded = signatureStructure2.ToBytes();
			}
			else if (key is KeyBlob)
			{
				certificate.SignatureAlgorithm.ObjectId.Oid = signatureOid;
				EcdsaCngKey ecdsa = new EcdsaCngKey();
				ecdsa.ImportKey((KeyBlob)key);
				byte[] ecSignature = ecdsa.SignData(certificate.TbsPart.ToBytes(), CertificateKeyConverter.CreateEcHash(signatureOid));
				EcSignatureStructure ecStructure = new EcSignatureStructure();
				// The EC signature is split into equal halves, r then s, before being encoded as a
				// sequence.
				ecStructure.R.Content = ByteUtils.CopyRange(ecSignature, 0, ecSignature.Length / 2);
				ecStructure.S.Content = ByteUtils.CopyRange(ecSignature, ecSignature.Length / 2, ecSignature.Length / 2);
				encoded = ecStructure.ToBytes();
			}
			// encoded holds the signature structure at this point; the leading zero unused-bits
			// byte turns it into BIT STRING content.
			byte[] signatureBits = new byte[encoded.Length + 1];
			Array.Copy(encoded, 0, signatureBits, 1, encoded.Length);
			certificate.SignatureValue.Content = signatureBits;
			return certificate;
		}

		/// <summary>
		/// Decodes the certificate bytes, builds a CertificateInfo from the issuer's bytes and
		/// checks the certificate's signature with the issuer's public key.
		/// </summary>
		public static bool VerifyCertificateBytes(byte[] certificateBytes, byte[] issuerBytes)
		{
			CertificateChoice choice = new CertificateChoice();
			choice.Decode(certificateBytes);
			return CertificateKeyConverter.VerifySignature(choice.PlainCertificate, new CertificateInfo(issuerBytes));
		}

		/// <summary>
		/// Checks the signature against TbsPart.ToBytes(), choosing the algorithm from the issuer's
		/// key type: 1 RSA, 2 DSA, 3 EC; any other type returns false. Every branch skips the first
		/// byte of the signature BIT STRING, its unused-bits count.
		/// </summary>
		public static bool VerifySignature(Certificate certificate, CertificateInfo issuer)
		{
			if (issuer.GetKeyType() == 1)
			{
				RSAParameters rsaParameters = (RSAParameters)CertificateKeyConverter.ExtractKeyObject(issuer);
				PaddedRsa rsa = new PaddedRsa();
				rsa.ImportParameters(rsaParameters);
				// The stored OID passes through GetSignatureOid, which returns a dotted OID
				// unchanged because it contains none of the hash names searched for, and
				// CreateRsaHash then picks the hash from it.
				return rsa.VerifyData(certificate.TbsPart.ToBytes(), CertificateKeyConverter.CreateRsaHash(CertificateKeyConverter.GetSignatureOid(certificate.SignatureAlgorithm.ObjectId.Oid)), new ByteBuilder(certificate.SignatureValue.Content, 1, certificate.SignatureValue.Content.Length - 1).ToArray());
			}
			if (issuer.GetKeyType() == 2)
			{
				DSAParameters dsaParameters = (DSAParameters)CertificateKeyConverter.ExtractDsaKeyParameters(issuer);
				DsaSigner dsa = new DsaSigner();
				dsa.ImportKeyParameters(dsaParameters);
				DsaSignatureStructure signatureStructure = new DsaSignatureStructure();
				// The DSA signature is stored as a sequence of r and s; the two are joined back
				// into the raw r-then-s bytes given to DsaSigner.VerifyData.
				signatureStructure.ReadFrom(certificate.SignatureValue.Content, 1);
				byte[] signature = new byte[signatureStructure.R.Content.Length + signatureStructure.S.Content.Length];
				Array.Copy(signatureStructure.R.Content, 0, signature, 0, signatureStructure.R.Content.Length);
				Array.Copy(signatureStructure.S.Content, 0, signature, signatureStructure.R.Content.Length, signatureStructure.S.Content.Length);
				return dsa.VerifyData(certificate.TbsPart.ToBytes(), signature);
			}
			if (issuer.GetKeyType() == 3)
			{
				KeyBlob ecKey = (KeyBlob)CertificateKeyConverter.ExtractEcKeyParameters(issuer);
				EcdsaCngKey ecdsa = new EcdsaCngKey();
				ecdsa.ImportKey(ecKey);
				ecdsa.SetEphemeral(false);
				ByteBuilder signature2 = new ByteBuilder(certificate.SignatureValue.Content, 1, certificate.SignatureValue.Content.Length - 1);
				return ecdsa.VerifyData(certificate.TbsPart.ToBytes(), signature2.ToArray(), CertificateKeyConverter.CreateEcHash(certificate.SignatureAlgorithm.ObjectId.Oid));
			}
			return false;
		}

		/// <summary>
		/// Maps an RSA signature OID to a hash object; the SHA-1 entry also accepts the OID that
		/// GetOidName names OIWSEC_sha1RSASign. Any other OID throws CryptographicException.
		/// </summary>
		private static HashAlgorithm CreateRsaHash(string oid)
		{
			if (oid.Equals("1.2.840.113549.1.1.2"))
			{
				return new Md2Hash2();
			}
			if (oid.Equals("1.2.840.113549.1.1.4"))
			{
				return new Md5Hash2();
			}
			if (oid.Equals("1.2.840.113549.1.1.5") || oid.Equals("1.3.14.3.2.29"))
			{
				return new Sha1Hash2();
			}
			if (oid.Equals("1.2.840.113549.1.1.11"))
			{
				return new Sha256Hash3();
			}
			if (oid.Equals("1.2.840.113549.1.1.12"))
			{
				return new Sha384Hash3();
			}
			if (oid.Equals("1.2.840.113549.1.1.13"))
			{
				return new WordHashBase();
			}
			if (!oid.Equals("1.2.840.113549.1.1.14"))
			{
				throw new CryptographicException("Unsupported hash.");
			}
			return new Sha224Hash2();
		}

		/// <summary>
		/// EC counterpart of CreateRsaHash for the OIDs GetSignatureAlgorithmName names ECDSA_SHA1
		/// through ECDSA_SHA512; any other OID throws.
		/// </summary>
		private static HashAlgorithm CreateEcHash(string oid)
		{
			if (oid.Equals("1.2.840.10045.4.1"))
			{
				return new Sha1Hash2();
			}
			if (oid.Equals("1.2.840.10045.4.3.2"))
			{
				return new Sha256Hash3();
			}
			if (oid.Equals("1.2.840.10045.4.3.3"))
			{
				return new Sha384Hash3();
			}
			if (oid.Equals("1.2.840.10045.4.3.4"))
			{
				return new WordHashBase();
			}
			if (!oid.Equals("1.2.840.10045.4.3.1"))
			{
				throw new CryptographicException("Unsupported hash.");
			}
			return new Sha224Hash2();
		}

		/// <summary>
		/// Curve indexes 0, 1 and 2 give the OIDs that CreateEcHash maps to Sha256Hash3,
		/// Sha384Hash3 and WordHashBase; other indexes throw.
		/// </summary>
		private static string GetEcSignatureOid(int curveIndex)
		{
			if (curveIndex == 0)
			{
				return "1.2.840.10045.4.3.2";
			}
			if (curveIndex == 1)
			{
				return "1.2.840.10045.4.3.3";
			}
			if (curveIndex != 2)
			{
				throw new CryptographicException("Unsupported curve.");
			}
			return "1.2.840.10045.4.3.4";
		}

		/// <summary>
		/// Turns a free-form algorithm name into an RSA signature OID by case-insensitive substring
		/// search, so "sha256WithRSA" and "SHA-256" both give 1.2.840.113549.1.1.11. Null or empty
		/// means SHA-1; a name matching nothing, such as a dotted OID, is returned unchanged.
		/// </summary>
		public static string GetSignatureOid(string algorithm)
		{
			if (algorithm == null || algorithm.Length <= 0)
			{
				return "1.2.840.113549.1.1.5";
			}
			// The tests run in order and the first hit wins, with MD2 and MD5 checked before any
			// SHA name.
			string upper = algorithm.ToUpper();
			if (upper.IndexOf("MD2") >= 0)
			{
				return "1.2.840.113549.1.1.2";
			}
			if (upper.IndexOf("MD5") >= 0)
			{
				return "1.2.840.113549.1.1.4";
			}
			if (upper.IndexOf("SHA1") >= 0 || upper.IndexOf("SHA-1") >= 0)
			{
				return "1.2.840.113549.1.1.5";
			}
			if (upper.IndexOf("SHA256") >= 0 || upper.IndexOf("SHA-256") >= 0)
			{
				return "1.2.840.113549.1.1.11";
			}
			if (upper.IndexOf("SHA384") >= 0 || upper.IndexOf("SHA-384") >= 0)
			{
				return "1.2.840.113549.1.1.12";
			}
			if (upper.IndexOf("SHA512") >= 0 || upper.IndexOf("SHA-512") >= 0)
			{
				return "1.2.840.113549.1.1.13";
			}
			if (upper.IndexOf("SHA224") >= 0 || upper.IndexOf("SHA-224") >= 0)
			{
				return "1.2.840.113549.1.1.14";
			}
			return algorithm;
		}

		/// <summary>
		/// Encrypts a PKCS#12 content with a key and 8-byte IV that Pkcs12KeyDerivation derives
		/// from salt, iterations and password using SHA1. The OID picks the key length, 40 bits by
		/// default, and the cipher helper. An OID outside the list yields an empty array, and any
		/// exception during derivation or encryption is reported as a wrong password, error 271.
		/// </summary>
		private static byte[] EncryptPkcs12(byte[] data, string algorithmOid, byte[] salt, int iterations, string password)
		{
			int keyBits = 40;
			if (algorithmOid.Equals("1.2.840.113549.1.12.1.1"))
			{
				keyBits = 128;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.2"))
			{
				keyBits = 40;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.3"))
			{
				keyBits = 192;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.4"))
			{
				keyBits = 128;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.5"))
			{
				keyBits = 128;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.6"))
			{
				keyBits = 40;
			}
			Pkcs12KeyDerivation derivation = new Pkcs12KeyDerivation();
			derivation.SetSalt(salt);
			derivation.SetHashAlgorithm("SHA1");
			derivation.SetPassword(password);
			try
			{
				// The key is keyBits / 8 bytes: 40 bits gives 5 bytes and 192 gives 24.
				byte[] key = derivation.DeriveKey(iterations, keyBits / 8);
				byte[] iv = derivation.DeriveIV(iterations, 8);
				if (algorithmOid.Equals("1.2.840.113549.1.12.1.1") || algorithmOid.Equals("1.2.840.113549.1.12.1.2"))
				{
					return Rc4Cipher.Encrypt(data, key);
				}
				if (algorithmOid.Equals("1.2.840.113549.1.12.1.3") || algorithmOid.Equals("1.2.840.113549.1.12.1.4"))
				{
					return Rc2Cipher2.Encrypt(data, key, iv);
				}
				if (algorithmOid.Equals("1.2.840.113549.1.12.1.5") || algorithmOid.Equals("1.2.840.113549.1.12.1.6"))
				{
					return TripleDesCipher2.Encrypt(data, key, iv, keyBits);
				}
				return SessionBase.EmptyBytes;
			}
			catch (Exception)
			{
				throw new AuthException(271, "Cannot open certificate store: The specified password is not correct.");
			}
		}

		/// <summary>
		/// DER INTEGERs are signed, so a value whose first byte is 0x80 or more gets a zero byte in
		/// front: {0x80, 0x01} becomes {0x00, 0x80, 0x01}. Other values come back as the same
		/// array. value must be non-null and non-empty.
		/// </summary>
		private static byte[] PrependZeroIfNegative(byte[] value)
		{
			if (value[0] >= 128)
			{
				byte[] result = new byte[value.Length + 1];
				Array.Copy(value, 0, result, 1, value.Length);
				return result;
			}
			return value;
		}

		/// <summary>
		/// Wraps encoded certificate bytes as a certificate value inside a certificate bag and
		/// appends the bag to contents; attribute, when not null, is attached to the bag.
		/// </summary>
		private static void AddCertBag(AuthenticatedSafe2 contents, BagAttribute2 attribute, BagValue value)
		{
			BagAttribute certificate = new BagAttribute();
			certificate.BagId.Oid = "1.2.840.113549.1.9.22.1";
			certificate.Value.Inner = value;
			CertBag bag = new CertBag();
			bag.BagId.Oid = "1.2.840.113549.1.12.10.1.3";
			bag.BagValue.Inner = certificate;
			if (attribute != null)
			{
				bag.Attributes.AddChild(attribute);
			}
			contents.AddChild(bag);
		}

		/// <summary>
		/// Derives a 20-byte MAC key from password and salt with SHA1 and one iteration, then
		/// computes ThirdKeyedHash over data with it; any failure is reported as error 222.
		/// </summary>
		private static byte[] ComputePkcs12Mac(byte[] data, byte[] salt, string password)
		{
			Pkcs12KeyDerivation derivation = new Pkcs12KeyDerivation();
			derivation.SetSalt(salt);
			derivation.SetHashAlgorithm("SHA1");
			derivation.SetPassword(password);
			try
			{
				byte[] key = derivation.DeriveMacKey(1, 20);
				return new ThirdKeyedHash(key).ComputeHash(data);
			}
			catch (Exception)
			{
				throw new AuthException(222, "The specified password is not correct.");
			}
		}

		/// <summary>
		/// Removes and returns the next token of a distinguished name after skipping leading white
		/// space: a lone '=' or ',', a quoted string including its quotes, or plain text up to the
		/// next unescaped '=' or ','. A backslash makes the following character ordinary. Returns
		/// null when input is empty, or when a quote is never closed, in which case nothing is
		/// consumed.
		/// </summary>
		private static string ReadDnToken(DnTokenizer input)
		{
			DnTokenizer token = new DnTokenizer();
			input.TrimStart();
			if (input.Length() == 0)
			{
				return null;
			}
			if (input.CharAt(0) == '=' || input.CharAt(0) == ',')
			{
				token.CopyFrom(input);
				token.Keep(0, 1);
				input.Skip(1);
				return token.ToText();
			}
			if (input.CharAt(0) == '"')
			{
				for (int i = 1; i < input.Length(); i++)
				{
					if (input.CharAt(i) == '\\')
					{
						i++;
					}
					else if (input.CharAt(i) == '"')
					{
						token.CopyFrom(input);
						token.Keep(0, i + 1);
						input.Skip(i + 1);
						return token.ToText();
					}
				}
				return null;
			}
			// Plain text keeps any trailing spaces, since only leading space is trimmed; with no
			// delimiter left, the rest of input becomes the token and input is cleared.
			for (int j = 0; j < input.Length(); j++)
			{
				if (input.CharAt(j) == '\\')
				{
					j++;
				}
				else if (input.CharAt(j) == ',' || input.CharAt(j) == '=')
				{
					token.CopyFrom(input);
					token.Keep(0, j);
					input.Skip(j);
					return token.ToText();
				}
			}
			token.CopyFrom(input);
			input.Clear();
			return token.ToText();
		}

		/// <summary>
		/// Produces a canonical form for comparing names: pairs are read with ReadDnToken, S is
		/// renamed ST, pairs are sorted by key and then value, and the result is joined with ','
		/// and no spaces, so "O=b, CN=a" becomes "CN=a,O=b". Text that does not parse as key=value
		/// pairs, or anything that throws, returns the input unchanged.
		/// </summary>
		public static string NormalizeDistinguishedName(string dn)
		{
			string result;
			try
			{
				NodeList keys = new NodeList();
				NodeList values = new NodeList();
				DnTokenizer tokenizer = new DnTokenizer();
				tokenizer.SetText(dn);
				while (tokenizer.Length() > 0)
				{
					string key = CertificateKeyConverter.ReadDnToken(tokenizer);
					// Every pair must be key, '=', value; anything else in the second position
					// makes the whole name unparseable.
					if (CertificateKeyConverter.ReadDnToken(tokenizer) != "=")
					{
						result = dn;
						return result;
					}
					string value = CertificateKeyConverter.ReadDnToken(tokenizer);
					keys.Add(key);
					values.Add(value);
					// After a value comes either ',' or the end of input; a null token with text
					// still left means an unclosed quote, which also returns the input.
					string separator = CertificateKeyConverter.ReadDnToken(tokenizer);
					if (separator == null && tokenizer.Length() == 0)
					{
						break;
					}
					if (separator != ",")
					{
						result = dn;
						return result;
					}
				}
				for (int i = 0; i < keys.Count(); i++)
				{
					if ((string)keys.Get(i) == "S")
					{
						keys.Set("ST", i);
					}
				}
				// Bubble sort by key, then by value for equal keys, using String.CompareTo, so the
				// order follows the current culture's comparison rules; equal pairs are never
				// swapped.
				for (int i = 0; i < keys.Count() - 1; i++)
				{
					for (int j = keys.Count() - 1; j > i; j--)
					{
						string previousKey = (string)keys.Get(j - 1);
						string currentKey = (string)keys.Get(j);
						string previousValue = (string)values.Get(j - 1);
						string currentValue = (string)values.Get(j);
						if (previousKey.CompareTo(currentKey) > 0 || (previousKey.CompareTo(currentKey) == 0 && previousValue.CompareTo(currentValue) > 0))
						{
							keys.Set(currentKey, j - 1);
							values.Set(currentValue, j - 1);
							keys.Set(previousKey, j);
							values.Set(previousValue, j);
						}
					}
				}
				string text = "";
				for (int k = 0; k < keys.Count(); k++)
				{
					if (text.Length > 0)
					{
						text += ",";
					}
					text = string.Concat(new string[]
					{
						text,
						(string)keys.Get(k),
						"=",
						(string)values.Get(k)
					});
				}
				return text;
			}
			catch (Exception)
			{
				result = dn;
			}
			return result;
		}

		/// <summary>
		/// Tests whether dn contains component, first as plain text and then with component's
		/// comma-separated parts in reverse order joined by ", ". For "CN=a,O=b" the second search
		/// string is "O=b, CN=a".
		/// </summary>
		public static bool IsDnComponentPresent(string component, string dn)
		{
			if (dn.IndexOf(component) >= 0)
			{
				return true;
			}
			SpecWriter writer = new SpecWriter();
			int position = 0;
			bool inQuotes = false;
			for (int i = 0; i < component.Length; i++)
			{
				char ch = component[i];
				// Spaces are dropped only at the start of a part, where position is 0; spaces
				// inside a part are kept.
				if (!(position == 0 && ch == ' '))
				{
					// An unquoted comma puts ", " in front of everything gathered so far and
					// resets position, so the next part's characters are inserted ahead of the
					// earlier parts.
					if (!inQuotes && ch == ',')
					{
						position = 0;
						writer.Insert(0, ", ");
					}
					else
					{
						if (ch == '"')
						{
							inQuotes = !inQuotes;
						}
						SpecWriter target = writer;
						int insertAt = position;
						position = insertAt + 1;
						target.Insert(insertAt, new char[]
						{
							ch
						});
					}
				}
			}
			return dn.IndexOf(writer.GetText()) >= 0;
		}

		/// <summary>
		/// Display names for signature OIDs; the entries here take precedence over GetOidName, so
		/// 1.3.14.3.2.29 gives "sha1RSA" here instead of GetOidName's OIWSEC_sha1RSASign, and all
		/// other OIDs fall through to GetOidName.
		/// </summary>
		public static string GetSignatureAlgorithmName(string oid)
		{
			if (oid.Equals("1.3.14.3.2.29"))
			{
				return "sha1RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.5"))
			{
				return "RSA_SHA1RSA";
			}
			if (oid.Equals("1.2.840.10040.4.3"))
			{
				return "DATA_STRUCTURE";
			}
			if (oid.Equals("1.2.840.113549.1.1.4"))
			{
				return "RSA_MD5";
			}
			if (oid.Equals("1.2.840.10045.4.1"))
			{
				return "ECDSA_SHA1";
			}
			if (oid.Equals("1.2.840.10045.4.3.1"))
			{
				return "ECDSA_SHA224";
			}
			if (oid.Equals("1.2.840.10045.4.3.2"))
			{
				return "ECDSA_SHA256";
			}
			if (oid.Equals("1.2.840.10045.4.3.3"))
			{
				return "ECDSA_SHA384";
			}
			if (oid.Equals("1.2.840.10045.4.3.4"))
			{
				return "ECDSA_SHA512";
			}
			return CertificateKeyConverter.GetOidName(oid);
		}

		/// <summary>
		/// Fixed table from dotted OID to symbolic name, tested top to bottom by exact string
		/// comparison. GetKeyAlgorithmName and ExportPkcs12Certificate rely on the same spellings,
		/// such as X957_DSA.
		/// </summary>
		public static string GetOidName(string oid)
		{
			if (oid.Equals("1.2.840.113549"))
			{
				return "RSA";
			}
			if (oid.Equals("1.2.840.113549.1"))
			{
				return "PKCS";
			}
			if (oid.Equals("1.2.840.113549.2"))
			{
				return "RSA_HASH";
			}
			if (oid.Equals("1.2.840.113549.3"))
			{
				return "RSA_ENCRYPT";
			}
			if (oid.Equals("1.2.840.113549.1.1"))
			{
				return "PKCS_1";
			}
			if (oid.Equals("1.2.840.113549.1.2"))
			{
				return "PKCS_2";
			}
			if (oid.Equals("1.2.840.113549.1.3"))
			{
				return "PKCS_3";
			}
			if (oid.Equals("1.2.840.113549.1.4"))
			{
				return "PKCS_4";
			}
			if (oid.Equals("1.2.840.113549.1.5"))
			{
				return "PKCS_5";
			}
			if (oid.Equals("1.2.840.113549.1.6"))
			{
				return "PKCS_6";
			}
			if (oid.Equals("1.2.840.113549.1.7"))
			{
				return "PKCS_7";
			}
			if (oid.Equals("1.2.840.113549.1.8"))
			{
				return "PKCS_8";
			}
			if (oid.Equals("1.2.840.113549.1.9"))
			{
				return "PKCS_9";
			}
			if (oid.Equals("1.2.840.113549.1.10"))
			{
				return "PKCS_10";
			}
			if (oid.Equals("1.2.840.113549.1.12"))
			{
				return "PKCS_12";
			}
			if (oid.Equals("1.2.840.113549.1.1.2"))
			{
				return "RSA_MD2";
			}
			if (oid.Equals("1.2.840.113549.1.1.3"))
			{
				return "RSA_MD4";
			}
			if (oid.Equals("1.2.840.113549.1.1.4"))
			{
				return "RSA_MD5";
			}
			if (oid.Equals("1.2.840.113549.1.1.1"))
			{
				return "RSA_RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.2"))
			{
				return "RSA_MD2RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.3"))
			{
				return "RSA_MD4RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.4"))
			{
				return "RSA_MD5RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.5"))
			{
				return "RSA_SHA1RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.6"))
			{
				return "RSA_SETOAEP_RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.11"))
			{
				return "RSA_SHA256RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.12"))
			{
				return "RSA_SHA384RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.13"))
			{
				return "RSA_SHA512RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.14"))
			{
				return "RSA_SHA224RSA";
			}
			if (oid.Equals("1.2.840.113549.1.3.1"))
			{
				return "RSA_DH";
			}
			if (oid.Equals("1.2.840.113549.1.7.1"))
			{
				return "RSA_data";
			}
			if (oid.Equals("1.2.840.113549.1.7.2"))
			{
				return "RSA_signedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.3"))
			{
				return "RSA_envelopedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.4"))
			{
				return "RSA_signEnvData";
			}
			if (oid.Equals("1.2.840.113549.1.7.5"))
			{
				return "RSA_digestedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.5"))
			{
				return "RSA_hashedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.6"))
			{
				return "RSA_encryptedData";
			}
			if (oid.Equals("1.2.840.113549.1.9.1"))
			{
				return "RSA_emailAddr";
			}
			if (oid.Equals("1.2.840.113549.1.9.2"))
			{
				return "RSA_unstructName";
			}
			if (oid.Equals("1.2.840.113549.1.9.3"))
			{
				return "RSA_contentType";
			}
			if (oid.Equals("1.2.840.113549.1.9.4"))
			{
				return "RSA_messageDigest";
			}
			if (oid.Equals("1.2.840.113549.1.9.5"))
			{
				return "RSA_signingTime";
			}
			if (oid.Equals("1.2.840.113549.1.9.6"))
			{
				return "RSA_counterSign";
			}
			if (oid.Equals("1.2.840.113549.1.9.7"))
			{
				return "RSA_challengePwd";
			}
			if (oid.Equals("1.2.840.113549.1.9.8"))
			{
				return "RSA_unstructAddr";
			}
			if (oid.Equals("1.2.840.113549.1.9.9"))
			{
				return "RSA_extCertAttrs";
			}
			if (oid.Equals("1.2.840.113549.1.9.15"))
			{
				return "RSA_SMIMECapabilities";
			}
			if (oid.Equals("1.2.840.113549.1.9.15.1"))
			{
				return "RSA_preferSignedData";
			}
			if (oid.Equals("1.2.840.113549.3.2"))
			{
				return "RSA_RC2CBC";
			}
			if (oid.Equals("1.2.840.113549.3.4"))
			{
				return "RSA_RC4";
			}
			if (oid.Equals("1.2.840.113549.3.7"))
			{
				return "RSA_DES_EDE3_CBC";
			}
			if (oid.Equals("1.2.840.113549.3.9"))
			{
				return "RSA_RC5_CBCPad";
			}
			if (oid.Equals("1.2.840.10046"))
			{
				return "ANSI_x942";
			}
			if (oid.Equals("1.2.840.10046.2.1"))
			{
				return "ANSI_x942_DH";
			}
			if (oid.Equals("1.2.840.10040"))
			{
				return "X957";
			}
			if (oid.Equals("1.2.840.10040.4.1"))
			{
				return "X957_DSA";
			}
			if (oid.Equals("1.2.840.10040.4.3"))
			{
				return "DATA_STRUCTURE";
			}
			if (oid.Equals("2.16.840.1.101.3.4.3.2"))
			{
				return "dsa-with-sha256";
			}
			if (oid.Equals("2.5"))
			{
				return "DS";
			}
			if (oid.Equals("2.5.8"))
			{
				return "DSALG";
			}
			if (oid.Equals("2.5.8.1"))
			{
				return "DSALG_CRPT";
			}
			if (oid.Equals("2.5.8.2"))
			{
				return "DSALG_HASH";
			}
			if (oid.Equals("2.5.8.3"))
			{
				return "DSALG_SIGN";
			}
			if (oid.Equals("2.5.8.1.1"))
			{
				return "DSALG_RSA";
			}
			if (oid.Equals("1.3.14"))
			{
				return "OIW";
			}
			if (oid.Equals("1.3.14.3.2"))
			{
				return "OIWSEC";
			}
			if (oid.Equals("1.3.14.3.2.2"))
			{
				return "OIWSEC_md4RSA";
			}
			if (oid.Equals("1.3.14.3.2.3"))
			{
				return "OIWSEC_md5RSA";
			}
			if (oid.Equals("1.3.14.3.2.4"))
			{
				return "OIWSEC_md4RSA2";
			}
			if (oid.Equals("1.3.14.3.2.6"))
			{
				return "OIWSEC_desECB";
			}
			if (oid.Equals("1.3.14.3.2.7"))
			{
				return "OIWSEC_desCBC";
			}
			if (oid.Equals("1.3.14.3.2.8"))
			{
				return "OIWSEC_desOFB";
			}
			if (oid.Equals("1.3.14.3.2.9"))
			{
				return "OIWSEC_desCFB";
			}
			if (oid.Equals("1.3.14.3.2.10"))
			{
				return "OIWSEC_desMAC";
			}
			if (oid.Equals("1.3.14.3.2.11"))
			{
				return "OIWSEC_rsaSign";
			}
			if (oid.Equals("1.3.14.3.2.12"))
			{
				return "OIWSEC_dsa";
			}
			if (oid.Equals("1.3.14.3.2.13"))
			{
				return "OIWSEC_shaDSA";
			}
			if (oid.Equals("1.3.14.3.2.14"))
			{
				return "OIWSEC_mdc2RSA";
			}
			if (oid.Equals("1.3.14.3.2.15"))
			{
				return "OIWSEC_shaRSA";
			}
			if (oid.Equals("1.3.14.3.2.16"))
			{
				return "OIWSEC_dhCommMod";
			}
			if (oid.Equals("1.3.14.3.2.17"))
			{
				return "OIWSEC_desEDE";
			}
			if (oid.Equals("1.3.14.3.2.18"))
			{
				return "OIWSEC_sha";
			}
			if (oid.Equals("1.3.14.3.2.19"))
			{
				return "OIWSEC_mdc2";
			}
			if (oid.Equals("1.3.14.3.2.20"))
			{
				return "OIWSEC_dsaComm";
			}
			if (oid.Equals("1.3.14.3.2.21"))
			{
				return "OIWSEC_dsaCommSHA";
			}
			if (oid.Equals("1.3.14.3.2.22"))
			{
				return "OIWSEC_rsaXchg";
			}
			if (oid.Equals("1.3.14.3.2.23"))
			{
				return "OIWSEC_keyHashSeal";
			}
			if (oid.Equals("1.3.14.3.2.24"))
			{
				return "OIWSEC_md2RSASign";
			}
			if (oid.Equals("1.3.14.3.2.25"))
			{
				return "OIWSEC_md5RSASign";
			}
			if (oid.Equals("1.3.14.3.2.26"))
			{
				return "OIWSEC_sha1";
			}
			if (oid.Equals("1.3.14.3.2.27"))
			{
				return "OIWSEC_dsaSHA1";
			}
			if (oid.Equals("1.3.14.3.2.28"))
			{
				return "OIWSEC_dsaCommSHA1";
			}
			if (oid.Equals("1.3.14.3.2.29"))
			{
				return "OIWSEC_sha1RSASign";
			}
			if (oid.Equals("1.3.14.7.2"))
			{
				return "OIWDIR";
			}
			if (oid.Equals("1.3.14.7.2.1"))
			{
				return "OIWDIR_CRPT";
			}
			if (oid.Equals("1.3.14.7.2.2"))
			{
				return "OIWDIR_HASH";
			}
			if (oid.Equals("1.3.14.7.2.3"))
			{
				return "OIWDIR_SIGN";
			}
			if (oid.Equals("1.3.14.7.2.2.1"))
			{
				return "OIWDIR_md2";
			}
			if (oid.Equals("1.3.14.7.2.3.1"))
			{
				return "OIWDIR_md2RSA";
			}
			if (oid.Equals("2.16.840.1.101.2.1"))
			{
				return "INFOSEC";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.1"))
			{
				return "INFOSEC_sdnsSignature";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.2"))
			{
				return "INFOSEC_mosaicSignature";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.3"))
			{
				return "INFOSEC_sdnsConfidentiality";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.4"))
			{
				return "INFOSEC_mosaicConfidentiality";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.5"))
			{
				return "INFOSEC_sdnsIntegrity";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.6"))
			{
				return "INFOSEC_mosaicIntegrity";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.7"))
			{
				return "INFOSEC_sdnsTokenProtection";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.8"))
			{
				return "INFOSEC_mosaicTokenProtection";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.9"))
			{
				return "INFOSEC_sdnsKeyManagement";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.10"))
			{
				return "INFOSEC_mosaicKeyManagement";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.11"))
			{
				return "INFOSEC_sdnsKMandSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.12"))
			{
				return "INFOSEC_mosaicKMandSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.13"))
			{
				return "INFOSEC_SuiteASignature";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.14"))
			{
				return "INFOSEC_SuiteAConfidentiality";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.15"))
			{
				return "INFOSEC_SuiteAIntegrity";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.16"))
			{
				return "INFOSEC_SuiteATokenProtection";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.17"))
			{
				return "INFOSEC_SuiteAKeyManagement";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.18"))
			{
				return "INFOSEC_SuiteAKMandSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.19"))
			{
				return "INFOSEC_mosaicUpdatedSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.20"))
			{
				return "INFOSEC_mosaicKMandUpdSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.21"))
			{
				return "INFOSEC_mosaicUpdatedInteg";
			}
			// Unlisted OIDs come back as their dotted text, so callers always get a printable
			// value and can compare it with the input to detect an unknown OID.
			return oid;
		}

		/// <summary>
		/// Parses a comma-separated list of type:value entries into GeneralNames. The type is
		/// lower-cased and matched by prefix, so "emailAddress" counts as email and "DNS" as dns.
		/// Entries are not trimmed, so a space after a comma becomes part of the next type and
		/// makes it unrecognised; the text after the first colon is kept as the value.
		/// </summary>
		public static GeneralNameSet ParseSubjectAltNames(string names)
		{
			GeneralNameSet nameSet = new GeneralNameSet();
			string[] entries = ByteUtils.Split(names, ",");
			for (int i = 0; i < entries.Length; i++)
			{
				string entry = entries[i];
				int colon = entry.IndexOf(':');
				// The colon must exist and not be the first character; an empty value after it is
				// allowed.
				if (colon <= 0 || colon >= entry.Length)
				{
					throw new AuthException("Bad format in SubjectAltNames");
				}
				string type = ByteUtils.Substring(entry, 0, colon).ToLower();
				string value = ByteUtils.SubstringFrom(entry, colon + 1);
				int tag = 0;
				GeneralName generalName = new GeneralName();
				generalName.TextValue = value;
				// The numbers are the GeneralName choice tags: 1 e-mail, 2 DNS name, 6 URI, 7 IP
				// address and 8 registered ID. Directory names, other names and every other type
				// throw with the type text in the message.
				if (type.StartsWith("email"))
				{
					tag = 1;
				}
				else if (type.StartsWith("uri"))
				{
					tag = 6;
				}
				else if (type.StartsWith("dns"))
				{
					tag = 2;
				}
				else if (type.StartsWith("rid"))
				{
					tag = 8;
				}
				else if (type.StartsWith("ip"))
				{
					tag = 7;
				}
				else if (type.StartsWith("dirname"))
				{
					type += " not supported.";
					throw new AuthException(type);
				}
				else
				{
					if (type.StartsWith("othername"))
					{
						type += " not supported.";
						throw new AuthException(type);
					}
					type += " not supported.";
					throw new AuthException(type);
				}
				// OR-ing in 128 marks the tag as context-specific, the class GeneralName choices
				// are encoded with.
				generalName.SetTag(tag | 128);
				nameSet.AddChild(generalName);
			}
			return nameSet;
		}

		/// <summary>
		/// Turns an encoded GeneralNames value back into the type:value text that
		/// ParseSubjectAltNames reads, joined by ','. Input whose first byte is 4 is first
		/// unwrapped from an OCTET STRING, as an extension value arrives. Names without a text
		/// value are skipped.
		/// </summary>
		public static string FormatSubjectAltNames(byte[] data)
		{
			if (data[0] == 4)
			{
				Asn1OctetString octets = new Asn1OctetString();
				octets.Decode(data);
				data = octets.Content;
			}
			GeneralNameSet nameSet = new GeneralNameSet();
			nameSet.Decode(data);
			string text = "";
			for (int i = 0; i < nameSet.VerifyTag(); i++)
			{
				GeneralName generalName = (GeneralName)nameSet.GetChild(i);
				if (generalName.TextValue != null)
				{
					if (text.Length > 0)
					{
						text += ",";
					}
					int tag = generalName.TagNumber;
					// Tag 0 is written with no prefix and tag 4 as dirname:; tags 3, 5 and
					// anything above 8 throw. The other prefixes match those ParseSubjectAltNames
					// accepts.
					if (tag != 0)
					{
						if (tag != 1)
						{
							if (tag != 2)
							{
								if (tag != 4)
								{
									if (tag != 6)
									{
										if (tag != 7)
										{
											if (tag != 8)
											{
												throw new AuthException("SubjectAltName type is not supported.");
											}
											text += "rid:";
										}
										else
										{
											text += "ip:";
										}
									}
									else
									{
										text += "uri:";
									}
								}
								else
								{
									text += "dirname:";
								}
							}
							else
							{
								text += "dns:";
							}
						}
						else
						{
							text += "email:";
						}
					}
					text += generalName.TextValue;
				}
			}
			return text;
		}

		/// <summary>
		/// Rounds the integer's bit length up to whole bytes: 1023 bits gives 1024 and 1025 gives
		/// 1032.
		/// </summary>
		public static int GetKeySizeInBits(byte[] modulus)
		{
			int bitLength = new BigNumber(modulus).BitLength();
			return (bitLength + 7) / 8 * 8;
		}

		/// <summary>
		/// Size of a parsed public key: the RSA modulus or the DSA public value; any other parsed
		/// form, EC included, gives 0.
		/// </summary>
		public static int GetPublicKeyBits(SubjectPublicKeyInfo keyInfo)
		{
			Asn1Element parsedKey = keyInfo.ParsedKey;
			if (parsedKey is RsaPublicKey2)
			{
				return CertificateKeyConverter.GetKeySizeInBits(((RsaPublicKey2)parsedKey).Modulus.Content);
			}
			if (parsedKey is Asn1IntegerBytes)
			{
				return CertificateKeyConverter.GetKeySizeInBits(((Asn1IntegerBytes)parsedKey).Content);
			}
			return 0;
		}

		/// <summary>
		/// Names the key algorithm from its OID with the spellings GetOidName uses for RSA and DSA,
		/// IdEcPublicKey for EC, and an empty string otherwise.
		/// </summary>
		public static string GetKeyAlgorithmName(SubjectPublicKeyInfo keyInfo)
		{
			string oid = keyInfo.Algorithm.ObjectId.Oid;
			if (oid.Equals("1.2.840.113549.1.1.1"))
			{
				return "RSA_RSA";
			}
			if (oid.Equals("1.2.840.10040.4.1"))
			{
				return "X957_DSA";
			}
			if (oid.Equals("1.2.840.10045.2.1"))
			{
				return "IdEcPublicKey";
			}
			return "";
		}

		/// <summary>
		/// Rebuilds the parsed public key as an AsymmetricEngine through AsymmetricFactory. RSA
		/// takes modulus and exponent as positive integers; DSA takes Y with P, Q and G decoded
		/// from the algorithm parameters; EC decodes the point on the curve named by the parameters
		/// OID. Any exception becomes error 280, and an unknown parsed form also throws 280.
		/// </summary>
		public static AsymmetricEngine ValidatePublicKey(SubjectPublicKeyInfo keyInfo)
		{
			AsymmetricEngine engine = null;
			Asn1Element parsedKey = keyInfo.ParsedKey;
			if (parsedKey is RsaPublicKey2)
			{
				try
				{
					AsymmetricFactory factory = AsymmetricFactory.GetInstance("RSA");
					BigNumber modulus = new BigNumber(1, ((RsaPublicKey2)parsedKey).Modulus.Content);
					BigNumber exponent = new BigNumber(1, ((RsaPublicKey2)parsedKey).PublicExponent.Content);
					engine = factory.GeneratePublic(new RsaKeySpec(modulus, exponent));
				}
				catch (Exception)
				{
					string message = "Could not validate key data.";
					throw new AuthException(280, message);
				}
			}
			else if (parsedKey is Asn1IntegerBytes)
			{
				try
				{
					DsaKeyParser domain = new DsaKeyParser();
					domain.Decode(keyInfo.Algorithm.Parameters.ToBytes());
					BigNumber y = new BigNumber(1, ((Asn1IntegerBytes)parsedKey).Content);
					BigNumber p = new BigNumber(1, domain.Prime.Content);
					BigNumber q = new BigNumber(1, domain.Subprime.Content);
					BigNumber g = new BigNumber(1, domain.Base.Content);
					IRsaPrivateKey keySpec = new DsaKeySpec(y, p, q, g);
					AsymmetricFactory factory = AsymmetricFactory.GetInstance("DSA");
					engine = factory.GeneratePublic(keySpec);
				}
				catch (Exception)
				{
					string message = "Could not validate key data.";
					throw new AuthException(280, message);
				}
			}
			else if (parsedKey is Asn1BitString)
			{
				try
				{
					// EC parameters must be a named-curve OID; a failed cast on any other
					// parameter form is caught and reported as 280 like every other failure.
					string curveOid = ((Asn1ObjectIdentifier)keyInfo.Algorithm.Parameters).Oid;
					EcDomainParams curve = EcKeyBase.CreateCurve(curveOid);
					EcCurveParameters point = EcKeyBase.DecodePoint(parsedKey.Content, curveOid);
					IRsaPrivateKey keySpec2 = new EcKeySpec(point, curve);
					AsymmetricFactory factory = AsymmetricFactory.GetInstance("EC");
					engine = factory.GeneratePublic(keySpec2);
				}
				catch (Exception)
				{
					string message = "Could not validate key data.";
					throw new AuthException(280, message);
				}
			}
			else
			{
				throw new AuthException(280, "Unrecognized public key format.");
			}
			return engine;
		}

		/// <summary>
		/// Encodes the whole SubjectPublicKeyInfo and armours it with a label chosen from the
		/// algorithm OID, RSA PUBLIC KEY or DSA PUBLIC KEY.
		/// </summary>
		public static string ExportPublicKeyPem(SubjectPublicKeyInfo keyInfo)
		{
			byte[] data = keyInfo.ToBytes();
			string oid = keyInfo.Algorithm.ObjectId.Oid;
			if (oid.Equals("1.2.840.113549.1.1.1"))
			{
				data = ByteUtils.ToPem(data, "RSA PUBLIC KEY");
			}
			else if (oid.Equals("1.2.840.10040.4.1"))
			{
				data = ByteUtils.ToPem(data, "DSA PUBLIC KEY");
			}
			return ByteUtils.GetText(data);
		}

		/// <summary>
		/// Collects extensions from every attribute whose OID is 1.2.840.113549.1.9.14, reading
		/// only the first value of each; other attributes are ignored.
		/// </summary>
		public static ExtensionSet ParseExtensionRequest(AttributeCollection2 attributes)
		{
			ExtensionSet result = new ExtensionSet();
			for (int i = 0; i < attributes.VerifyTag(); i++)
			{
				AttributeSet attribute = (AttributeSet)attributes.GetChild(i);
				string oid = attribute.Type.Oid;
				if (oid.Equals("1.2.840.113549.1.9.14"))
				{
					Asn1Element value = attribute.Values.GetChild(0);
					Asn1Stream stream = new Asn1Stream(value.Content);
					int index = 0;
					Asn1Stream element = null;
					// Extensions are read by index until ReadChunk throws, which is the only way
					// this loop ends. Each yields its OID from element 0 and its value from
					// element 1, and is stored as non-critical.
					for (;;)
					{
						try
						{
							element = stream.ReadChunk(index);
						}
						catch (Exception)
						{
							break;
						}
						string extensionOid = element.ReadOidTextAt(0);
						Asn1Stream extensionValue = element.ReadChunk(1);
						Extension extension = new Extension();
						extension.Id.Oid = extensionOid;
						extension.Value.Content = extensionValue.Data;
						extension.Critical.Definite = false;
						result.AddChild(extension);
						index++;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Turns an ExtensionSet into the ChainCertificate list BuildSignedCertificate expects.
		/// Critical is true only when the field is present and its first content byte is non-zero,
		/// so an absent field reads as not critical.
		/// </summary>
		public static NodeList ConvertAttributeList(ExtensionSet extensions)
		{
			NodeList result = new NodeList();
			for (int i = 0; i < extensions.VerifyTag(); i++)
			{
				Extension extension = (Extension)extensions.GetChild(i);
				result.Add(new ChainCertificate(extension.Id.Oid, extension.Value.Content, extension.Critical.IsDefinite() && extension.Critical.Content[0] != 0));
			}
			return result;
		}

		/// <summary>
		/// Reads a file of any length in 64 KiB chunks into a growing builder, without relying on a
		/// length taken in advance. A missing file gives an empty array rather than an error; any
		/// exception while reading throws error 305.
		/// </summary>
		public static byte[] ReadFileContents(string path)
		{
			FileLocator file = new FileLocator(path);
			if (!file.Exists())
			{
				return SessionBase.EmptyBytes;
			}
			ByteBuilder builder = new ByteBuilder();
			byte[] buffer = new byte[65536];
			int read = 0;
			BlockReader reader = null;
			try
			{
				reader = new BlockReader(file);
				while ((read = reader.Read(buffer)) > 0)
				{
					builder.AppendSegment(buffer, 0, read);
				}
				reader.Close();
			}
			catch (Exception)
			{
				throw new AuthException(305, "Could not read file (" + file.GetPath() + ").");
			}
			finally
			{
				// The reader is closed again here whether or not the try block completed; errors
				// from this close are ignored.
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return builder.ToArray();
		}
	}
}
