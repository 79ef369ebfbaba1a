/*
 * Holds a table of dotted object identifier strings and lookups between digest, padding and cipher
 * names and those identifiers. It also holds BER encoders for SEQUENCE and SET shapes. The list
 * writers share one pattern: each child is encoded into a fresh BerCodec, the whole is tagged, and
 * the result is appended to the caller's codec. Nesting RdnSequenceListWriter over
 * RdnSequenceWriter over SequenceEncoder therefore builds the encoding from the innermost pairs
 * outward. The static helpers each wrap one framework call behind a guard that runs it only when
 * the XOR of two numeric arguments minus a constant is zero. Otherwise they return a fixed
 * default.
 */
using System;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Diagnostics;
using System.Net;
using System.Runtime.Remoting;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Security.Cryptography;
using System.Web;
using System.Collections.Generic;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec
{
	internal sealed class NetworkAdapterHelper : Asn1BytesReader
	{
		public NetworkAdapterHelper()
		{
		}

		internal static void ReadAdapterInfo<T0>(T0 a, bool b, int h, char n) where T0 : IList
		{
			// The adapter query is forwarded with a and b only when n XOR h equals 98; any other
			// pair does nothing, e.g. h = 0 with n = (char)98 forwards, while h = 1 with the same
			// n does not.
			if (((n ^ h) - 98) == 0)
			{
				SystemIPHlpAPI.GetAdapterInfo(a, b);
			}
		}

		internal static string GetTranslatedPath<T0>(T0 a, short b, char h) where T0 : HttpWorkerRequest
		{
			string val = null;
			// Returns null unless b XOR h is 87, in which case the path comes from the worker
			// request's GetFilePathTranslated.
			if (((b ^ h) - 87) == 0)
			{
				val = a.GetFilePathTranslated();
			}
			return val;
		}
	}
	/// <summary>
	/// Constants are dotted-decimal identifiers compared as whole strings, so an incoming OID must
	/// match character for character; the four trailing names are RSA scheme labels returned by the
	/// padding lookups below.
	/// </summary>
	internal sealed class ObjectIds
	{
		public const string DsaKeyOid = "1.2.840.10040.4.1";

		public const string DsaSignatureOid = "1.2.840.10040.4.3";

		public const string RsaEncryptionOid = "1.2.840.113549.1.1.1";

		public const string Md2WithRsaOid = "1.2.840.113549.1.1.2";

		public const string Md5WithRsaOid = "1.2.840.113549.1.1.4";

		public const string Sha1WithRsaOid = "1.2.840.113549.1.1.5";

		public const string RsaMgf1Oid = "1.2.840.113549.1.1.8";

		public const string PSpecifiedOid = "1.2.840.113549.1.1.9";

		public const string RsaPssOid = "1.2.840.113549.1.1.10";

		public const string Sha256WithRsaOid = "1.2.840.113549.1.1.11";

		public const string Sha384WithRsaOid = "1.2.840.113549.1.1.12";

		public const string Sha512WithRsaOid = "1.2.840.113549.1.1.13";

		public const string Sha224WithRsaOid = "1.2.840.113549.1.1.14";

		public const string RsaOaepOid = "1.2.840.113549.1.1.7";

		public const string EcPublicKeyOid = "1.2.840.10045.2.1";

		public const string EcdsaSha1Oid = "1.2.840.10045.4.1";

		public const string EcdsaSha224Oid = "1.2.840.10045.4.3.1";

		public const string EcdsaSha256Oid = "1.2.840.10045.4.3.2";

		public const string EcdsaSha384Oid = "1.2.840.10045.4.3.3";

		public const string EcdsaSha512Oid = "1.2.840.10045.4.3.4";

		public const string DataContentOid = "1.2.840.113549.1.7.1";

		public const string EnvelopedDataOid = "1.2.840.113549.1.7.3";

		public const string SignedDataOid = "1.2.840.113549.1.7.2";

		public const string EncryptedDataOid = "1.2.840.113549.1.7.6";

		public const string ContentTypeOid = "1.2.840.113549.1.9.2";

		public const string ChallengePasswordOid = "1.2.840.113549.1.9.3";

		public const string MessageDigestOid = "1.2.840.113549.1.9.4";

		public const string SigningTimeOid = "1.2.840.113549.1.9.5";

		public const string UnstructuredNameOid = "1.2.840.113549.1.9.8";

		public const string SmimeCapabilitiesOid = "1.2.840.113549.1.9.15";

		public const string SigningCertificateV2Oid = "1.2.840.113549.1.9.16.1.9";

		public const string SmimeEncryptionKeyPrefOid = "1.2.840.113549.1.9.16.3.8";

		public const string FriendlyNameOid = "1.2.840.113549.1.9.20";

		public const string LocalKeyIdOid = "1.2.840.113549.1.9.21";

		public const string X509CertificateCertOid = "1.2.840.113549.1.9.22.1";

		public const string PkcsKeyBagOid = "1.2.840.113549.1.12.1.1";

		public const string PkcsShroudedKeyBagOid = "1.2.840.113549.1.12.1.2";

		public const string PkcsCertBagOid = "1.2.840.113549.1.12.1.3";

		public const string PkcsCrlBagOid = "1.2.840.113549.1.12.1.4";

		public const string PkcsSecretBagOid = "1.2.840.113549.1.12.1.5";

		public const string PkcsSafeContentsBagOid = "1.2.840.113549.1.12.1.6";

		public const string Pkcs12BagSafeContentsOid = "1.2.840.113549.1.12.10.1.1";

		public const string Pkcs12CertBagTypeOid = "1.2.840.113549.1.12.10.1.2";

		public const string Pkcs12CrlBagTypeOid = "1.2.840.113549.1.12.10.1.3";

		public const string Md5Oid = "1.2.840.113549.2.5";

		public const string Rc2CbcOid = "1.2.840.113549.3.2";

		public const string Rc4Oid = "1.2.840.113549.3.4";

		public const string TripleDesCbcOid = "1.2.840.113549.3.7";

		public const string CspNameOid = "1.3.6.1.4.1.311.17.1";

		public const string EnrollCertTypeOid = "1.3.6.1.4.1.311.20.2.3";

		public const string CertificateTemplateOid = "1.3.6.1.4.1.311.25.1";

		public const string DesCbcOid = "1.3.14.3.2.7";

		public const string Sha1Oid = "1.3.14.3.2.26";

		public const string OiwSha1RsaSignatureOid = "1.3.14.3.2.29";

		public const string Sha256Oid = "2.16.840.1.101.3.4.2.1";

		public const string Sha384Oid = "2.16.840.1.101.3.4.2.2";

		public const string Sha512Oid = "2.16.840.1.101.3.4.2.3";

		public const string Sha224Oid = "2.16.840.1.101.3.4.2.4";

		public const string AesOid = "2.16.840.1.101.3.4.1";

		public const string Aes128CbcOid = "2.16.840.1.101.3.4.1.2";

		public const string Aes192CbcOid = "2.16.840.1.101.3.4.1.22";

		public const string Aes256CbcOid = "2.16.840.1.101.3.4.1.42";

		public const string CommonNameOid = "2.5.4.3";

		public const string SurnameOid = "2.5.4.4";

		public const string SerialNumberOid = "2.5.4.5";

		public const string CountryNameOid = "2.5.4.6";

		public const string LocalityNameOid = "2.5.4.7";

		public const string StateOrProvinceOid = "2.5.4.8";

		public const string StreetAddressOid = "2.5.4.9";

		public const string OrganizationNameOid = "2.5.4.10";

		public const string OrganizationalUnitOid = "2.5.4.11";

		public const string TitleOid = "2.5.4.12";

		public const string PostalCodeOid = "2.5.4.17";

		public const string GivenNameOid = "2.5.4.42";

		public const string InitialsOid = "2.5.4.43";

		public const string UserIdOid = "0.9.2342.19200300.100.1.1";

		public const string EmailOid = "0.9.2342.19200300.100.1.3";

		public const string EmailAddressOid = "1.2.840.113549.1.9.1";

		public const string DomainComponentOid = "0.9.2342.19200300.100.1.25";

		public const string SubjectKeyIdentifierOid = "2.5.29.14";

		public const string KeyUsageOid = "2.5.29.15";

		public const string SubjectAltNameOid = "2.5.29.17";

		public const string BasicConstraintsOid = "2.5.29.19";

		public const string AuthorityKeyIdentifierOid = "2.5.29.35";

		public const string ExtendedKeyUsageOid = "2.5.29.37";

		public const string ExtensionRequestOid = "1.2.840.113549.1.9.14";

		public const string RsaesOaepName = "RSAES-OAEP";

		public const string RsaesPkcs1Name = "RSAES-PKCS1-v1_5";

		public const string RsassaPssName = "RSASSA-PSS";

		public const string RsassaPkcs1Name = "RSASSA-PKCS1-v1_5";

		/// <summary>
		/// Maps a digest OID to its lower-case hash name. Any OID outside the six listed ones
		/// throws OpmlException, so callers cannot get back an empty or default name.
		/// </summary>
		public static string HashNameFromOid(string a)
		{
			string val;
			if (XmlName.AreEqual<string, string>(a, Md5Oid, 326, 305))
			{
				val = "md5";
			}
			else if (XmlName.AreEqual<string, string>(a, Sha1Oid, 180, 195))
			{
				val = "sha1";
			}
			else if (XmlName.AreEqual<string, string>(a, ObjectIds.Sha256Oid, 289, 342))
			{
				val = "sha256";
			}
			else if (XmlName.AreEqual<string, string>(a, ObjectIds.Sha384Oid, 673, 726))
			{
				val = "sha384";
			}
			else if (XmlName.AreEqual<string, string>(a, ObjectIds.Sha512Oid, 915, 996))
			{
				val = "sha512";
			}
			else
			{
				if (!XmlName.AreEqual<string, string>(a, ObjectIds.Sha224Oid, 805, 850))
				{
					throw new OpmlException("Unknown hash oid:" + a);
				}
				val = "sha224";
			}
			return val;
		}

		/// <summary>
		/// Reverse of HashNameFromOid, but matched case-insensitively, so "SHA256" and "sha256"
		/// both give the SHA-256 OID; any other name throws OpmlException with the name appended.
		/// </summary>
		public static string OidFromHashName(string a)
		{
			string val;
			if (PemEncodingHelper.EqualsIgnoreCase(a, "md5"))
			{
				val = Md5Oid;
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(a, "sha1"))
			{
				val = Sha1Oid;
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(a, "sha256"))
			{
				val = ObjectIds.Sha256Oid;
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(a, "sha384"))
			{
				val = ObjectIds.Sha384Oid;
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(a, "sha512"))
			{
				val = ObjectIds.Sha512Oid;
			}
			else
			{
				if (!PemEncodingHelper.EqualsIgnoreCase(a, "sha224"))
				{
					throw new OpmlException(AtomFeed.ConcatValues<string, string>("Unknown hash oid:", a, 986, 995));
				}
				val = ObjectIds.Sha224Oid;
			}
			return val;
		}

		/// <summary>
		/// Only the OAEP identifier maps to the OAEP name; every other value falls back to the
		/// PKCS1 v1.5 encryption name instead of throwing.
		/// </summary>
		public static string PaddingNameFromOid(string a)
		{
			object val;
			if (XmlName.AreEqual<string, string>(a, "1.2.840.113549.1.1.7", 112, 7))
			{
				val = ObjectIds.RsaesOaepName;
			}
			else
			{
				val = ObjectIds.RsaesPkcs1Name;
			}
			return val as string;
		}

		/// <summary>
		/// Only the PSS identifier maps to the PSS name; any other value falls back to the PKCS1
		/// v1.5 signature name.
		/// </summary>
		public static string SignaturePaddingFromOid(string a)
		{
			object val;
			if (XmlName.AreEqual<string, string>(a, ObjectIds.RsaPssOid, 940, 987))
			{
				val = ObjectIds.RsassaPssName;
			}
			else
			{
				val = ObjectIds.RsassaPkcs1Name;
			}
			return val as string;
		}

		/// <summary>
		/// Gives key length in bits for the bulk cipher OIDs: RC2 and RC4 both report 128 and DES
		/// reports 64. An unrecognised OID returns -1 rather than throwing, so callers must check
		/// for a negative result.
		/// </summary>
		public static int KeySizeFromOid(string a)
		{
			int val;
			if (XmlName.AreEqual<string, string>(a, ObjectIds.Rc2CbcOid, 984, 943))
			{
				val = 128;
			}
			else if (XmlName.AreEqual<string, string>(a, ObjectIds.TripleDesCbcOid, 208, 167))
			{
				val = 192;
			}
			else if (XmlName.AreEqual<string, string>(a, ObjectIds.DesCbcOid, 167, 208))
			{
				val = 64;
			}
			else if (XmlName.AreEqual<string, string>(a, ObjectIds.Rc4Oid, 840, 831))
			{
				val = 128;
			}
			else if (XmlName.AreEqual<string, string>(a, ObjectIds.Aes128CbcOid, 233, 158))
			{
				val = 128;
			}
			else if (XmlName.AreEqual<string, string>(a, ObjectIds.Aes192CbcOid, 329, 318))
			{
				val = 192;
			}
			else
			{
				if (!a.Equals(ObjectIds.Aes256CbcOid))
				{
					return -1;
				}
				val = 256;
			}
			return val;
		}

		internal static void ApplyRequestHeaders<T0, T1>(T1 a, T0 b, short d, short f) where T0 : class where T1 : HttpWebRequest
		{
			// The selector picks the header: f XOR d equal to 89 gives 0 and sets Accept, 90 gives
			// 1 and sets UserAgent, and anything else leaves the request untouched. For example, d
			// = 0 and f = 90 sets UserAgent. A non-string b becomes null through the as cast.
			int selector = (f ^ d) - 89;
			if (selector == 0)
			{
				a.Accept = b as string;
			}
			else if (selector == 1)
			{
				a.UserAgent = b as string;
			}
		}
	}
	internal sealed partial class ValueCloner : Asn1ObjectIdReader
	{
		public ValueCloner()
		{
		}

		internal static object CloneValue<T0>(T0 a, int b, short h) where T0 : ICloneable
		{
			object val = null;
			// Clone runs only when h XOR b is 105; otherwise null is returned, so a skipped call
			// looks the same as a clone that returned null.
			if (((h ^ b) - 105) == 0)
			{
				val = a.Clone();
			}
			return val;
		}
	}
	/// <summary>
	/// Two-field SEQUENCE (tag 48, 0x30) whose first field is Cloner and second is Element;
	/// RdnSequenceWriter creates these as its set members.
	/// </summary>
	internal sealed class SequenceEncoder : Asn1Reader
	{
		internal ValueCloner Cloner = new ValueCloner();

		internal Asn1Reader Element = new Asn1Reader();

		public SequenceEncoder()
		{
			ExpectedTag = 48;
			Element.SetDefinite(false);
		}

		public override void Encode(BerCodec a)
		{
			// Fields go into a separate codec first so BeginSequence can wrap their combined bytes
			// before they reach a. Encoding Element before Cloner would swap the field order that
			// DecodeContent reads.
			BerCodec val = new BerCodec();
			Cloner.Encode(val);
			Element.Encode(val);
			val.BeginSequence();
			a.WriteEncoded(val.EncodeValue());
		}

		protected internal override int DecodeContent(byte[] a, int b)
		{
			// Decoding is incremental, with b as the offset into a. If Cloner is not complete, the
			// offset after its attempt is returned and Element is not touched. If Element is
			// incomplete, its offset is returned without skipping an end marker. Only when both
			// are complete is Element's tag saved as expected and the offset passed through
			// SkipEndOfContents.
			b = Cloner.Decode(a, b);
			int result = b;
			if (Cloner.IsComplete)
			{
				b = Element.Decode(a, b);
				if (Element.IsComplete)
				{
					Element.SaveTagAsExpected();
					b = SkipEndOfContents(a, b);
					result = b;
				}
				else
				{
					result = b;
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Encodes a SET (tag 49, 0x31) whose items must all be Asn1Reader instances; CreateLink
	/// supplies plain Asn1Reader elements when decoding.
	/// </summary>
	internal sealed class AttributeSetWriter : NodeListBase
	{
		public AttributeSetWriter()
		{
			ExpectedTag = 49;
		}

		public override void Encode(BerCodec a)
		{
			BerCodec val = new BerCodec();
			for (int i = 0; i < Items.Q(); i++)
			{
				// One item of the wrong type aborts with error 222 before anything is written to
				// a, because items are first collected in the local codec val.
				if (!(Items.G(i) is Asn1Reader))
				{
					throw new OpmlException(222, "Type validation error in SetOfAttributeValues.");
				}
				((Asn1Reader)Items.G(i)).Encode(val);
			}
			// The tag wraps the concatenated item encodings as one SET; with no items the loop is
			// skipped and the tagged codec is still written to a.
			val.SetTag(ExpectedTag);
			a.WriteEncoded(val.EncodeValue());
		}

		protected internal override Asn1Reader CreateLink()
		{
			return new Asn1Reader();
		}

		internal static bool IsTraceEnabled<T0>(T0 a, int b, int h) where T0 : TraceSwitch
		{
			// Defaults to true, not false, when b XOR h is not 95, so a skipped check reads as
			// tracing enabled.
			bool result = true;
			if (((b ^ h) - 95) == 0)
			{
				result = a.TraceInfo;
			}
			return result;
		}

		internal static bool DisconnectRemoting<T0>(T0 a, int b, int h) where T0 : MarshalByRefObject
		{
			// Returns false without disconnecting anything unless b XOR h is 125.
			bool result = false;
			if (((b ^ h) - 125) == 0)
			{
				result = RemotingServices.Disconnect(a);
			}
			return result;
		}
	}
	/// <summary>
	/// Same SET encoding as AttributeSetWriter, but every item must be a SignedDataEncoder2, which
	/// CreateLink also creates for decoding.
	/// </summary>
	internal sealed class SetOfWriter : NodeListBase
	{
		public SetOfWriter()
		{
			ExpectedTag = 49;
		}

		public override void Encode(BerCodec b)
		{
			BerCodec val = new BerCodec();
			for (int i = 0; i < Items.Q(); i++)
			{
				if (!(Items.G(i) is SignedDataEncoder2))
				{
					throw new OpmlException(222, "Type validation error in SetOfAttributeValues.");
				}
				((SignedDataEncoder2)Items.G(i)).Encode(val);
			}
			val.SetTag(ExpectedTag);
			b.WriteEncoded(val.EncodeValue());
		}

		protected internal override Asn1Reader CreateLink()
		{
			return new SignedDataEncoder2();
		}

		/// <summary>
		/// Holder for a uint array; the constructor does not allocate Words, so it is null until
		/// assigned.
		/// </summary>
		internal sealed class UintBuffer
		{
			internal uint[] Words;

			internal UintBuffer()
			{
			}
		}

		internal static Exception GetInnerException<T0>(T0 b, int h, char n) where T0 : Exception
		{
			Exception val = null;
			// The inner exception is read only when h XOR n is 109; otherwise null is returned,
			// the same value as for an exception with no inner one.
			if (((h ^ n) - 109) == 0)
			{
				val = b.InnerException;
			}
			return val;
		}
	}
	/// <summary>
	/// SET (tag 49) of SequenceEncoder pairs; an item of any other type makes Encode throw error
	/// 222 before a is written.
	/// </summary>
	internal sealed class RdnSequenceWriter : NodeListBase
	{
		public RdnSequenceWriter()
		{
			ExpectedTag = 49;
		}

		public override void Encode(BerCodec a)
		{
			BerCodec val = new BerCodec();
			for (int i = 0; i < Items.Q(); i++)
			{
				if (!(Items.G(i) is SequenceEncoder))
				{
					throw new OpmlException(222, "Type validation error in RDNSequence.");
				}
				((SequenceEncoder)Items.G(i)).Encode(val);
			}
			val.SetTag(ExpectedTag);
			a.WriteEncoded(val.EncodeValue());
		}

		protected internal override Asn1Reader CreateLink()
		{
			return new SequenceEncoder();
		}

		internal static int GetHashSize<T0>(T0 a, int b, int h) where T0 : HashAlgorithm
		{
			// When b XOR h is not 79, 8 is returned. For b = 0 and h = 79 the XOR is 79, the
			// difference is zero, and HashSize is read from a.
			int result = 8;
			if (((b ^ h) - 79) == 0)
			{
				result = a.HashSize;
			}
			return result;
		}

		internal static int QueryNativeStatus(short a, char b)
		{
			// Selector 0 (a XOR b equal to 110) returns RtlLib.GetLastError. Selector 1 (111)
			// returns Kerberos.GetCredentialExpiration. Every other pair returns 5.
			int selector = (a ^ b) - 110;
			int result = 5;
			if (selector == 0)
			{
				result = RtlLib.GetLastError();
			}
			else if (selector == 1)
			{
				result = Kerberos.GetCredentialExpiration();
			}
			return result;
		}
	}
	/// <summary>
	/// Outer SEQUENCE (tag 48) of RdnSequenceWriter sets; encoding it encodes each set, which in
	/// turn encodes its SequenceEncoder pairs, and only the finished whole is appended to a.
	/// </summary>
	internal sealed class RdnSequenceListWriter : NodeListBase
	{
		public RdnSequenceListWriter()
		{
			ExpectedTag = 48;
		}

		public override void Encode(BerCodec a)
		{
			BerCodec val = new BerCodec();
			for (int i = 0; i < Items.Q(); i++)
			{
				if (!(Items.G(i) is RdnSequenceWriter))
				{
					throw new OpmlException(222, "Type validation error in RDNSequence.");
				}
				((RdnSequenceWriter)Items.G(i)).Encode(val);
			}
			val.SetTag(ExpectedTag);
			a.WriteEncoded(val.EncodeValue());
		}

		protected internal override Asn1Reader CreateLink()
		{
			return new RdnSequenceWriter();
		}

		/// <summary>
		/// Record of label, value, flags and order; the constructor sets nothing, so the strings
		/// start null and the integers zero.
		/// </summary>
		internal sealed class AttributeEntry
		{
			internal string Label;

			internal int Flags;

			internal string Value;

			internal int Order;

			internal AttributeEntry()
			{
			}
		}

		internal static IEnumerator GetListEnumerator<T0>(T0 a, int b, int h) where T0 : ArrayList
		{
			IEnumerator val = null;
			// The enumerator is created only when h XOR b is 115; otherwise null is returned, so
			// callers must check before iterating.
			if (((h ^ b) - 115) == 0)
			{
				val = a.GetEnumerator();
			}
			return val;
		}

		internal static bool IsSocketConnected<T0>(T0 a, char b, char h) where T0 : Socket
		{
			bool result = true;
			// Reports true when b XOR h is not 69, so a skipped check looks like a connected
			// socket.
			if (((b ^ h) - 69) == 0)
			{
				result = a.Connected;
			}
			return result;
		}
	}
}
