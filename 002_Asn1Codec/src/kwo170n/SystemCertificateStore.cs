/*
 * Wraps one Windows X509Store opened by ch and runs lookups, key exports, imports and certificate
 * signing against it. The shared state field holds the store, the password given to ch, and the
 * subject, encoded bytes and Raa result of the last K lookup. lo(byte[], ...) reads state.F, which
 * only K sets, so a K call must come before it. Most lookups walk every certificate without
 * breaking out, so the last certificate that qualifies is the one used. Key exports turn .NET RSA
 * or DSA parameters into Asn1Codec structures that TextByteUtil wraps under PEM-style labels, and
 * the chain builder searches further stores named by RCL settings.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace kwo170n {
	internal sealed partial class SystemCertificateStore : ComponentCore, RYF {
		private HZ.aan state;

		/// <summary>
		/// The store is released through Fl only when disposing is true; base disposal runs in both
		/// cases.
		/// </summary>
		public override void GV(bool disposing)
		{
			if (disposing) {
				Fl();
			}
			base.GV(disposing);
		}

		/// <summary>
		/// A location of 0 selects CurrentUser and any other value selects LocalMachine. The
		/// password is kept in state.I so that later creation calls (I, R, lo) can use it when
		/// loading generated certificate data.
		/// </summary>
		public void ch(int location, byte[] storeName, string password)
		{
			state.I = password;
			state.w = new X509Store(TextByteUtil.Hu(storeName), location == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
			SqlExpressionNode.A<X509Store>(state.w, OpenFlags.ReadWrite, '͑', 776);
		}

		/// <summary>
		/// Setting w to null after release makes a second call a no-op, because the null check
		/// skips RZu.c.
		/// </summary>
		public void Fl()
		{
			if (state.w != null) {
				RZu.c<X509Store>(state.w, 103, 123);
				state.w = null;
			}
		}

		/// <summary>
		/// Lookup by subject and encoded certificate bytes, with issuer and serial left empty so
		/// the issuer-plus-serial branch in K is never taken.
		/// </summary>
		public Raa kA(string subject, byte[] encoded)
		{
			return K("", "", subject, encoded);
		}

		/// <summary>
		/// Lookup by issuer and serial number. The null encoded array is what K copies into
		/// state.P.
		/// </summary>
		public Raa kA(string issuer, string serialNumber)
		{
			return K(issuer, serialNumber, "", (byte[])null);
		}

		/// <summary>
		/// Each certificate is tested in a fixed order and no test stops the loop, so a later match
		/// replaces an earlier one. When aR.h is positive for both issuer and serialNumber, only
		/// the issuer-plus-serial test runs for every certificate. Otherwise the tests run in
		/// order: exact subject, then the RSv.vY subject test, then a comparison of the encoded
		/// bytes.
		/// </summary>
		public Raa K(string issuer, string serialNumber, string subject, byte[] encoded)
		{
			X509Certificate2 match = null;
			// Subject and encoded bytes are saved because lo(byte[], ...) later passes state.U and
			// state.P to kc and ke to find the public key.
			state.U = subject;
			state.P = (byte[])TextByteUtil.J(encoded);
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 709, '˨'), 873, '̵');
			while (jM.A<X509Certificate2Enumerator>(enumerator, 593, 589)) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 836, 827) as X509Certificate2;
				if (aR.h<string>(issuer, 'ʠ', '˅') > 0 && aR.h<string>(serialNumber, 'Ţ', 'ć') > 0) {
					if (StringEqualsProxy.Q<string, string>(issuer, DigestInfoElement.G<X509Certificate>(certificate, 49, '\u001D'), 727, 749) && StringEqualsProxy.Q<string, string>(serialNumber, ROa.i<X509Certificate2>(certificate, 'Ȓ', 616), 611, 601)) {
						match = certificate;
					}
				} else if (aR.h<string>(subject, 'ư', 'Ǖ') > 0 && StringEqualsProxy.Q<string, string>(subject, CertificateSubjectProxy.R<X509Certificate>(certificate, 156, 154), 599, 621)) {
					match = certificate;
				} else if (match == null && aR.h<string>(subject, 'Ȗ', 'ɳ') > 0 && RSv.vY(subject, CertificateSubjectProxy.R<X509Certificate>(certificate, 522, 524))) {
					match = certificate;
				} else if (TextByteUtil.Bx(RSv.fW(encoded), nCp.l<X509Certificate>(certificate, X509ContentType.Cert, 235, 139))) {
					match = certificate;
				}
			}
			// The Raa is stored in state.F before the null check, so a failed lookup leaves an
			// empty Raa rather than the previous result for later calls.
			Raa info = new Raa();
			state.F = info;
			if (match == null) {
				return info;
			}
			info.a(TextByteUtil.J(EQL.n<X509Certificate2>(match, 230, 243)));
			info.B(S(match));
			info.w(X(match));
			info.O(m(match));
			// The issuer is reformatted through FormatDistinguishedName, as the subject is further
			// down, so both come back in the same part order.
			info.f(FormatDistinguishedName(DigestInfoElement.G<X509Certificate>(match, 136, '¤')));
			info.S(P(match));
			info.i(v(match));
			info.N(execmodel.JoiningRowCache.h<AsymmetricAlgorithm>(aw.R<PublicKey>(ERZ.F<X509Certificate2>(match, 'ƶ', 474), 'À', 'Ã'), 235, '\u009E'));
			info.L(ROa.i<X509Certificate2>(match, '\u001F', 101));
			info.T(K(match));
			info.u(FormatDistinguishedName(match.Subject));
			// The three fingerprints are computed over the certificate's raw DER bytes with MD5,
			// SHA1 and SHA256 through RSv.vv.
			info.Z(RSv.vv("MD5", match.RawData));
			info.ah(RSv.vv("SHA1", match.RawData));
			info.aa(RSv.vv("SHA256", match.RawData));
			info.aj(T(match));
			info.aB(match.FriendlyName);
			return info;
		}

		/// <summary>
		/// Splits on ", " with empty entries dropped and passes each part through EnR.W with a
		/// comma set. Each part is placed ahead of the running result, so the parts come out in
		/// reverse order. The first part, taken while aR.h of result is not positive, gets no
		/// trailing separator. For example, the parts CN=A, O=B, C=US become "C=US, O=B, CN=A".
		/// </summary>
		private string FormatDistinguishedName(string name)
		{
			string[] parts = (string[])Ruk.G<string>(name, new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries, 1009, 917);
			string result = "";
			for (int i = 0; i < parts.Length; i++) {
				string part;
				if (aR.h<string>(result, 'f', '\u0003') <= 0) {
					part = EnR.W<string>(parts[i], new char[] { ',' }, 166, 'È');
				} else {
					part = TwoPartConcatProxy.B<string, string>(EnR.W<string>(parts[i], new char[] { ',' }, 632, 'Ȗ'), ", ", '5', 37);
				}
				result = TwoPartConcatProxy.B<string, string>(part, result, 'φ', 982);
			}
			return result;
		}

		/// <summary>
		/// Every certificate whose execmodel.RowCache.i value or subject equals name is removed,
		/// not only the first or last one.
		/// </summary>
		public void hc(string name)
		{
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 548, 'ȉ'), 776, '͔');
			while (enumerator.MoveNext()) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 571, 580) as X509Certificate2;
				if (StringEqualsProxy.Q<string, string>(name, execmodel.RowCache.i<X509Certificate2>(certificate, 969, 953), 376, 322) || StringEqualsProxy.Q<string, string>(name, CertificateSubjectProxy.R<X509Certificate>(certificate, 669, 667), 212, 238)) {
					state.w.Remove(certificate);
				}
			}
		}

		/// <summary>
		/// The date from EFH.m is formatted through RdQ.r with the pattern dd-MMM-yyyy HH:mm:ss. X
		/// below uses the same pattern for the date from FgT.M.
		/// </summary>
		protected internal string S(X509Certificate2 certificate)
		{
			return RdQ.r(EFH.m<X509Certificate2>(certificate, 1017, 'Έ'), "dd-MMM-yyyy HH:mm:ss") as string;
		}

		protected internal string X(X509Certificate2 certificate)
		{
			return RdQ.r(FgT.M<X509Certificate2>(certificate, 'ƕ', 'Ǌ'), "dd-MMM-yyyy HH:mm:ss") as string;
		}

		/// <summary>
		/// Produces one RSg per extension, in enumeration order. Each RSg carries the OID value
		/// from Fan.k, the raw data from MIRORELTemplate.h and the Critical flag.
		/// </summary>
		protected internal ObjectVector m(X509Certificate2 certificate)
		{
			ObjectVector extensions = new ObjectVector();
			X509ExtensionEnumerator enumerator = (X509ExtensionEnumerator)Eka.J<X509ExtensionCollection>(MelmeTro.BeldeVio.ListFeeds.u<X509Certificate2>(certificate, 917, 954), 216, 158);
			while (enumerator.MoveNext()) {
				X509Extension extension = (X509Extension)nBv.N<X509ExtensionEnumerator>(enumerator, 'ς', 'ϗ');
				extensions.Add(new RSg(Fan.k<Oid>(aC.Q<AsnEncodedData>(extension, 'Ć', 'Ā'), 300, 'Ĩ'), MelmeTro.MIRORELTemplate.h<AsnEncodedData>(extension, 266, 275), extension.Critical));
			}
			return extensions;
		}

		protected internal string P(X509Certificate2 certificate)
		{
			// FriendlyName is returned when aR.h is positive for the execmodel.RowCache.i value;
			// otherwise the subject is returned.
			return aR.h<string>(execmodel.RowCache.i<X509Certificate2>(certificate, 640, 752), 'Ʌ', 'Ƞ') > 0 ? certificate.FriendlyName : CertificateSubjectProxy.R<X509Certificate>(certificate, 178, 180);
		}

		/// <summary>
		/// The last certificate matching name by execmodel.RowCache.i value or subject is exported
		/// with its private parameters. It is built as a private key info structure holding the RSA
		/// or DSA key and wrapped with TextByteUtil. An empty string is returned when nothing
		/// matches or the key is neither RSA nor DSA.
		/// </summary>
		public string kl(string name, string password)
		{
			X509Certificate2 match = null;
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 399, 'Ƣ'), 539, 'ɇ');
			while (jM.A<X509Certificate2Enumerator>(enumerator, 657, 653)) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 108, 19) as X509Certificate2;
				if (StringEqualsProxy.Q<string, string>(name, execmodel.RowCache.i<X509Certificate2>(certificate, 881, 769), 882, 840) || StringEqualsProxy.Q<string, string>(name, CertificateSubjectProxy.R<X509Certificate>(certificate, 975, 969), 681, 659)) {
					match = certificate;
				}
			}
			if (match != null) {
				if (RRX.K<X509Certificate2>(match, '΅', 912) is RSA) {
					RSAParameters parameters = Rnj.e<RSA>((RSA)RRX.K<X509Certificate2>(match, 'Ɋ', 607), true, 888, '͊');
					RMd privateKey = new RMd();
					// Version 0, then the RSA fields in order: modulus, public exponent, private
					// exponent, the two primes, the two CRT exponents and the coefficient. Each is
					// built as a BigNumber with sign argument 1 from the exported big-endian
					// bytes.
					privateKey.T.H = 0;
					privateKey.l.t = new Asn1Codec.BigNumber(1, parameters.Modulus).ys();
					privateKey.p.t = new Asn1Codec.BigNumber(1, parameters.Exponent).ys();
					privateKey.Y.t = new Asn1Codec.BigNumber(1, parameters.D).ys();
					privateKey.d.t = new Asn1Codec.BigNumber(1, parameters.P).ys();
					privateKey.e.t = new Asn1Codec.BigNumber(1, parameters.Q).ys();
					privateKey.o.t = new Asn1Codec.BigNumber(1, parameters.DP).ys();
					privateKey.x.t = new Asn1Codec.BigNumber(1, parameters.DQ).ys();
					privateKey.b.t = new Asn1Codec.BigNumber(1, parameters.InverseQ).ys();
					privateKey.S.gdy = false;
					PrivateKeyInfoElement keyInfo = new PrivateKeyInfoElement();
					keyInfo.igv.H = 0;
					// This is the rsaEncryption algorithm identifier. The encoded RSA key
					// structure goes into the y octet field of the outer structure.
					keyInfo.M.x.R = "1.2.840.113549.1.1.1";
					keyInfo.y.t = privateKey.u();
					keyInfo.N.gdy = false;
					return TextByteUtil.Hi(TextByteUtil.r(keyInfo.u(), "RSA PRIVATE KEY"));
				}
				if (RRX.K<X509Certificate2>(match, '̢', 823) is DSA) {
					DSAParameters parameters = Ekd.t<DSA>((DSA)RRX.K<X509Certificate2>(match, 'ǩ', 508), true, 752, '˕');
					RMp domainParameters = new RMp();
					// The DSA domain parameters p, q and g become the algorithm parameters. The
					// private value X is encoded on its own as the key field.
					domainParameters.F.t = new Asn1Codec.BigNumber(1, parameters.P).ys();
					domainParameters.w.t = new Asn1Codec.BigNumber(1, parameters.Q).ys();
					domainParameters.U.t = new Asn1Codec.BigNumber(1, parameters.G).ys();
					RML privateValue = new RML();
					privateValue.t = new Asn1Codec.BigNumber(1, parameters.X).ys();
					PrivateKeyInfoElement keyInfo = new PrivateKeyInfoElement();
					keyInfo.igv.H = 0;
					keyInfo.M.x.R = "1.2.840.10040.4.1";
					keyInfo.M.iha.L(true);
					keyInfo.M.iha = domainParameters;
					keyInfo.y.t = privateValue.u();
					keyInfo.N.gdy = false;
					return TextByteUtil.Hi(TextByteUtil.r(keyInfo.u(), "DSA PRIVATE KEY"));
				}
			}
			return "";
		}

		/// <summary>
		/// Uses the same name test as kl. The result is the HasPrivateKey flag of the last matching
		/// certificate, and false when none matches.
		/// </summary>
		public bool hY(string name)
		{
			X509Certificate2 match = null;
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 12, '!'), 769, '͝');
			while (enumerator.MoveNext()) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 60, 67) as X509Certificate2;
				if (StringEqualsProxy.Q<string, string>(name, execmodel.RowCache.i<X509Certificate2>(certificate, 811, 859), 913, 939) || StringEqualsProxy.Q<string, string>(name, CertificateSubjectProxy.R<X509Certificate>(certificate, 230, 224), 222, 228)) {
					match = certificate;
				}
			}
			if (match != null) {
				return match.HasPrivateKey;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Uses the same name test as kl. An empty string means no certificate matched the name.
		/// </summary>
		public string hk(string name)
		{
			X509Certificate2 match = null;
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 983, 'Ϻ'), 312, 'Ť');
			while (jM.A<X509Certificate2Enumerator>(enumerator, 990, 962)) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 380, 259) as X509Certificate2;
				if (StringEqualsProxy.Q<string, string>(name, execmodel.RowCache.i<X509Certificate2>(certificate, 242, 130), 313, 259) || StringEqualsProxy.Q<string, string>(name, CertificateSubjectProxy.R<X509Certificate>(certificate, 950, 944), 499, 457)) {
					match = certificate;
				}
			}
			if (match != null) {
				// Throws if the private key object does not expose CSP container information; no
				// type check is made here.
				return ((ICspAsymmetricAlgorithm)match.PrivateKey).CspKeyContainerInfo.KeyContainerName;
			} else {
				return "";
			}
		}

		/// <summary>
		/// Uses the same per-certificate precedence as K without the issuer-plus-serial branch.
		/// encodedKey is compared with the encoded value of the certificate's public key, not with
		/// the whole certificate. The output is a public key info structure built according to the
		/// public key's algorithm OID.
		/// </summary>
		public string ke(string subject, byte[] encodedKey)
		{
			X509Certificate2 match = null;
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 962, 'ϯ'), 850, '̎');
			while (jM.A<X509Certificate2Enumerator>(enumerator, 905, 917)) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 382, 257) as X509Certificate2;
				if (StringEqualsProxy.Q<string, string>(subject, CertificateSubjectProxy.R<X509Certificate>(certificate, 485, 483), 19, 41)) {
					match = certificate;
				} else if (match == null && RSv.vY(subject, CertificateSubjectProxy.R<X509Certificate>(certificate, 128, 134))) {
					match = certificate;
				} else if (TextByteUtil.Bx(encodedKey, MelmeTro.MIRORELTemplate.h<AsnEncodedData>(RSw.O<PublicKey>(ERZ.F<X509Certificate2>(certificate, 'ȉ', 613), 'π', 963), 827, 802))) {
					match = certificate;
				}
			}
			if (match != null) {
				if (StringEqualsProxy.Q<string, string>(Fan.k<Oid>(FEa.t<PublicKey>(ERZ.F<X509Certificate2>(match, 'ɺ', 534), 'Ğ', 271), 750, '˪'), "1.2.840.113549.1.1.1", 779, 817)) {
					// A BIT STRING needs a leading unused-bits count, so the key is copied one
					// byte in. A new array is zero-filled, so a 140-byte key becomes 141 bytes
					// with byte 0 equal to 0.
					byte[] publicKey = (byte[])RkT.F<X509Certificate>(match, 629, 'ȸ');
					byte[] bitString = new byte[publicKey.Length + 1];
					nFj.x<Array, Array>(publicKey, 0, bitString, 1, publicKey.Length, 64, 16);
					RXn keyInfo = new RXn();
					keyInfo.t.x.R = "1.2.840.113549.1.1.1";
					keyInfo.T.t = bitString;
					return TextByteUtil.Hi(TextByteUtil.r(keyInfo.u(), "RSA PUBLIC KEY"));
				}
				if (StringEqualsProxy.Q<string, string>(Fan.k<Oid>(FEa.t<PublicKey>(ERZ.F<X509Certificate2>(match, 'ʓ', 767), 'Ƭ', 445), 483, 'ǧ'), "1.2.840.10040.4.1", 950, 908)) {
					// The certificate's encoded DSA parameters are passed to a BerElement, which
					// is given 48, the ASN.1 SEQUENCE tag value. That element is set as the
					// algorithm parameters of the output.
					BerElement domainParameters = new BerElement();
					domainParameters.T(48);
					domainParameters.u(ERZ.F<X509Certificate2>(match, 'ǿ', 403).EncodedParameters.RawData);
					byte[] publicKey = match.GetPublicKey();
					byte[] bitString = new byte[publicKey.Length + 1];
					Array.Copy(publicKey, 0, bitString, 1, publicKey.Length);
					RXn keyInfo = new RXn();
					keyInfo.t.x.R = "1.2.840.10040.4.1";
					keyInfo.t.iha.gdy = true;
					keyInfo.t.iha.x = 48;
					keyInfo.t.iha = domainParameters;
					keyInfo.T.t = bitString;
					return TextByteUtil.Hi(TextByteUtil.r(keyInfo.u(), "DSA PUBLIC KEY"));
				}
			}
			return "";
		}

		/// <summary>
		/// Maps the algorithm OID from Hi.l to a label. The RSA OID gives RSA_RSA, the DSA OID
		/// gives X957_DSA, and any other value gives an empty string.
		/// </summary>
		protected internal string v(X509Certificate2 certificate)
		{
			string algorithm = kwo170n.Hi.l<X509Certificate>(certificate, '\u0097', 'ä') as string;
			if (StringEqualsProxy.Q<string, string>(algorithm, "1.2.840.113549.1.1.1", 439, 397)) {
				return "RSA_RSA";
			}
			if (StringEqualsProxy.Q<string, string>(algorithm, "1.2.840.10040.4.1", 863, 869)) {
				return "X957_DSA";
			}
			return "";
		}

		protected internal string K(X509Certificate2 certificate)
		{
			return RSv.fa(Fan.k<Oid>(Si.K<X509Certificate2>(certificate, 320, 319), 978, 'ϖ'));
		}

		/// <summary>
		/// Versions 1 to 3 map to V1 to V3. Any other value returned by RkZ.f yields an empty
		/// string.
		/// </summary>
		protected internal string T(X509Certificate2 certificate)
		{
			switch (RkZ.f<X509Certificate2>(certificate, 440, 'ǘ')) {
				case 1:
					return "V1";
				case 2:
					return "V2";
				case 3:
					return "V3";
				default:
					return "";
			}
		}

		/// <summary>
		/// For each store index, the certificate's bytes are wrapped under the CERTIFICATE label
		/// and parsed into an RSS. The wrapped bytes and four values read from that RSS are handed
		/// to target.P. The count is re-read from state.w.Certificates on every pass.
		/// </summary>
		public void he(RCL target)
		{
			for (int i = 0; i < state.w.Certificates.Count; i++) {
				byte[] pem = (byte[])TextByteUtil.r(EQL.n<X509Certificate2>(RMg.v<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 227, 'Î'), i, 783, '͍'), 619, 638), "CERTIFICATE");
				RSS certificate = new RSS(pem);
				target.P(pem, certificate.DG(), certificate.DP(), certificate.AD(), certificate.Do());
			}
		}

		/// <summary>
		/// Uses the same name test as kl but returns a key object made by the RFE factory instead
		/// of text. RSA arguments go in the order modulus, exponent, D, P, Q, DP, DQ, InverseQ, and
		/// DSA arguments in the order X, P, Q, G. The result is null when nothing matches or the
		/// key type is neither RSA nor DSA.
		/// </summary>
		public RFk kx(string name, string password)
		{
			X509Certificate2 match = null;
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 568, 'ȕ'), 25, 'E');
			while (jM.A<X509Certificate2Enumerator>(enumerator, 335, 339)) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 201, 182) as X509Certificate2;
				if (StringEqualsProxy.Q<string, string>(name, execmodel.RowCache.i<X509Certificate2>(certificate, 698, 714), 974, 1012) || StringEqualsProxy.Q<string, string>(name, CertificateSubjectProxy.R<X509Certificate>(certificate, 779, 781), 631, 589)) {
					match = certificate;
				}
			}
			if (match != null) {
				if (RRX.K<X509Certificate2>(match, 'ǽ', 488) is RSA) {
					RSAParameters parameters = Rnj.e<RSA>((RSA)RRX.K<X509Certificate2>(match, 'ɼ', 617), true, 514, 'Ȱ');
					Asn1Codec.IKeySpec keyParameters = new RFL(new Asn1Codec.BigNumber(1, parameters.Modulus), new Asn1Codec.BigNumber(1, parameters.Exponent), new Asn1Codec.BigNumber(1, parameters.D), new Asn1Codec.BigNumber(1, parameters.P), new Asn1Codec.BigNumber(1, parameters.Q), new Asn1Codec.BigNumber(1, parameters.DP), new Asn1Codec.BigNumber(1, parameters.DQ), new Asn1Codec.BigNumber(1, parameters.InverseQ));
					RFE factory = RFE.y("RSA") as RFE;
					RRu privateKey = factory.GM(keyParameters);
					return (RFk)(object)privateKey;
				}
				if (RRX.K<X509Certificate2>(match, '̨', 829) is DSA) {
					DSAParameters parameters = ((DSA)RRX.K<X509Certificate2>(match, 'Ĵ', 289)).ExportParameters(true);
					Asn1Codec.IKeySpec keyParameters = new DsaPrivateKeyValues(new Asn1Codec.BigNumber(1, parameters.X), new Asn1Codec.BigNumber(1, parameters.P), new Asn1Codec.BigNumber(1, parameters.Q), new Asn1Codec.BigNumber(1, parameters.G));
					RFE factory = RFE.y("DSA") as RFE;
					RRu privateKey = factory.GM(keyParameters);
					return (RFk)(object)privateKey;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same matching as ke. Only public parameters are exported (false), and the
		/// result comes from the RFE factory's Gh. The result is null when nothing matches or the
		/// public key is not an RSACryptoServiceProvider or a DSACryptoServiceProvider.
		/// </summary>
		public RRZ kc(string subject, byte[] encodedKey)
		{
			X509Certificate2 match = null;
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 965, 'Ϩ'), 278, 'Ŋ');
			while (jM.A<X509Certificate2Enumerator>(enumerator, 468, 456)) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 942, 977) as X509Certificate2;
				if (StringEqualsProxy.Q<string, string>(subject, CertificateSubjectProxy.R<X509Certificate>(certificate, 501, 499), 204, 246)) {
					match = certificate;
				} else if (match == null && RSv.vY(subject, CertificateSubjectProxy.R<X509Certificate>(certificate, 708, 706))) {
					match = certificate;
				} else if (TextByteUtil.Bx(encodedKey, MelmeTro.MIRORELTemplate.h<AsnEncodedData>(RSw.O<PublicKey>(ERZ.F<X509Certificate2>(certificate, 'ó', 159), 'Ǭ', 495), 869, 892))) {
					match = certificate;
				}
			}
			if (match != null) {
				if (aw.R<PublicKey>(ERZ.F<X509Certificate2>(match, 'ȼ', 592), 'ǀ', 'ǃ') is RSACryptoServiceProvider) {
					RSAParameters parameters = Rnj.e<RSA>((RSACryptoServiceProvider)aw.R<PublicKey>(ERZ.F<X509Certificate2>(match, '˝', 689), 'ƙ', 'ƚ'), false, 418, 'Ɛ');
					Asn1Codec.BigNumber modulus = new Asn1Codec.BigNumber(1, parameters.Modulus);
					Asn1Codec.BigNumber exponent = new Asn1Codec.BigNumber(1, parameters.Exponent);
					Asn1Codec.IKeySpec keyParameters = new RsaPublicKeyValues(modulus, exponent);
					RFE factory = RFE.y("RSA") as RFE;
					object publicKey = factory.Gh(keyParameters);
					return (RRZ)publicKey;
				}
				if (aw.R<PublicKey>(ERZ.F<X509Certificate2>(match, '¤', 200), '>', '=') is DSACryptoServiceProvider) {
					DSAParameters parameters = ((DSACryptoServiceProvider)match.PublicKey.Key).ExportParameters(false);
					Asn1Codec.BigNumber y = new Asn1Codec.BigNumber(1, parameters.Y);
					Asn1Codec.BigNumber p = new Asn1Codec.BigNumber(1, parameters.P);
					Asn1Codec.BigNumber q = new Asn1Codec.BigNumber(1, parameters.Q);
					Asn1Codec.BigNumber g = new Asn1Codec.BigNumber(1, parameters.G);
					Asn1Codec.IKeySpec keyParameters = new DsaPublicKeyValues(y, p, q, g);
					RFE factory = RFE.y("DSA") as RFE;
					object publicKey = factory.Gh(keyParameters);
					return (RRZ)publicKey;
				}
			}
			return null;
		}

		/// <summary>
		/// Both handle methods throw on every call, and FA always returns -1.
		/// </summary>
		public nint Mz()
		{
			throw new CodedException(r, "Functionality not available");
		}

		public void ht(nint handle)
		{
			throw new CodedException(r, "Functionality not available");
		}

		public int FA()
		{
			return -1;
		}

		/// <summary>
		/// The matched certificate comes first in the returned array, followed by its issuers in
		/// order. An empty array is returned when name matches nothing.
		/// </summary>
		public RSS[] hR(string name)
		{
			ObjectVector chain = new ObjectVector();
			X509Certificate2 match = null;
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 718, 'ˣ'), 294, 'ź');
			while (jM.A<X509Certificate2Enumerator>(enumerator, 60, 32)) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 204, 179) as X509Certificate2;
				if (StringEqualsProxy.Q<string, string>(name, execmodel.RowCache.i<X509Certificate2>(certificate, 211, 163), 349, 359) || StringEqualsProxy.Q<string, string>(name, CertificateSubjectProxy.R<X509Certificate>(certificate, 615, 609), 89, 99)) {
					match = certificate;
				}
			}
			if (match != null) {
				byte[] pem = (byte[])TextByteUtil.r(match.RawData, "CERTIFICATE");
				chain.Add(new RSS(pem));
				AddIssuerChain(match, chain);
			}
			return (RSS[])chain.ToArray(typeof(RSS));
		}

		/// <summary>
		/// Recursion stops at a certificate whose subject equals its issuer, or when no store
		/// yields an accepted issuer. CurrentUser stores named in settings.ya() are searched before
		/// LocalMachine stores named in settings.yj(). Each list is split on CRLF, and the stores
		/// are opened read-only.
		/// </summary>
		private void AddIssuerChain(X509Certificate2 certificate, ObjectVector chain)
		{
			string subject = CertificateSubjectProxy.R<X509Certificate>(certificate, 827, 829);
			string issuer = DigestInfoElement.G<X509Certificate>(certificate, 871, '͋');
			if (StringEqualsProxy.Q<string, string>(subject, issuer, 409, 419)) {
				return;
			}
			RCL settings = new RCL((object)null, new object());
			string[] userStores = (string[])TextByteUtil.g(settings.ya(), "\r\n", true, false);
			for (int i = 0; i < userStores.Length; i++) {
				X509Store store = new X509Store(userStores[i], StoreLocation.CurrentUser);
				SqlExpressionNode.A<X509Store>(store, OpenFlags.ReadOnly, 'Ŀ', 358);
				X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(store, 980, 'Ϲ'), 893, '̡');
				while (jM.A<X509Certificate2Enumerator>(enumerator, 247, 235)) {
					X509Certificate2 candidate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 459, 436) as X509Certificate2;
					// A candidate is accepted only when its subject equals the issuer name and
					// RSv.vn returns true for the child's raw bytes and the candidate's wrapped
					// bytes. After adding it, the search recurses on the candidate and returns, so
					// at most one issuer is added per level.
					if (StringEqualsProxy.Q<string, string>(issuer, CertificateSubjectProxy.R<X509Certificate>(candidate, 708, 706), 963, 1017)) {
						byte[] pem = (byte[])TextByteUtil.r(EQL.n<X509Certificate2>(candidate, 484, 497), "CERTIFICATE");
						RZu.c<X509Store>(store, 596, 584);
						if (RSv.vn(EQL.n<X509Certificate2>(certificate, 376, 365), pem)) {
							ListAddProxy.R<object, ArrayList>(chain, new RSS(pem), 385, 482);
							AddIssuerChain(candidate, chain);
							return;
						}
					}
				}
				RZu.c<X509Store>(store, 572, 544);
			}
			string[] machineStores = (string[])TextByteUtil.g(settings.yj(), "\r\n", true, false);
			for (int i = 0; i < machineStores.Length; i++) {
				X509Store store = new X509Store(machineStores[i], StoreLocation.LocalMachine);
				SqlExpressionNode.A<X509Store>(store, OpenFlags.ReadOnly, 'Ȝ', 581);
				X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(store, 143, '¢'), V, 'ˠ');
				while (enumerator.MoveNext()) {
					X509Certificate2 candidate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 559, 592) as X509Certificate2;
					if (StringEqualsProxy.Q<string, string>(issuer, CertificateSubjectProxy.R<X509Certificate>(candidate, 639, 633), 263, 317)) {
						byte[] pem = (byte[])TextByteUtil.r(candidate.RawData, "CERTIFICATE");
						store.Close();
						if (RSv.vn(certificate.RawData, pem)) {
							chain.Add(new RSS(pem));
							AddIssuerChain(candidate, chain);
							return;
						}
					}
				}
				store.Close();
			}
		}

		/// <summary>
		/// Certificate data comes from RSv.c, which receives the state.I password. When aR.h is not
		/// positive for that password, null is used when loading. The key is stored machine-wide,
		/// persisted and exportable, then the certificate is added and the store is closed.
		/// </summary>
		public void I(string subject, int serialNumber, int validFrom, int validDays, RSS issuer, Raa info, ObjectVector extensions, string keyContainer, int keyLength, string hashAlgorithm)
		{
			byte[] data = (byte[])RSv.c(subject, serialNumber, state.I, validFrom, validDays, issuer, info, extensions, keyLength, hashAlgorithm);
			X509Certificate2 certificate;
			if (aR.h<string>(state.I, '\u0095', 'ð') > 0) {
				certificate = new X509Certificate2(data, state.I, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
			} else {
				certificate = new X509Certificate2(data, (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
			}
			SqlExpressionNode.A<X509Store>(state.w, OpenFlags.ReadWrite, 'Ų', 299);
			EkZ.a<X509Store, X509Certificate2>(state.w, certificate, 193, 'Ô');
			state.w.Close();
		}

		/// <summary>
		/// The result starts as ComponentCore.gfr and is replaced by a PFX export of every
		/// certificate that passes the state.U test, so the last one wins. A state.U of "*" accepts
		/// every certificate. When aR.h returns 0 for the password, null is passed as the export
		/// password.
		/// </summary>
		public byte[] hI(string password)
		{
			byte[] result = (byte[])ComponentCore.gfr;
			SqlExpressionNode.A<X509Store>(state.w, OpenFlags.ReadWrite, '¯', 246);
			X509Certificate2Enumerator enumerator = (X509Certificate2Enumerator)Bd.H<X509Certificate2Collection>(EZH.f<X509Store>(state.w, 427, 'Ɔ'), 922, 'φ');
			while (enumerator.MoveNext()) {
				X509Certificate2 certificate = MelmeTro.AppOps.GetAPIRequestLogs.d<X509Certificate2Enumerator>(enumerator, 163, 220) as X509Certificate2;
				if (StringEqualsProxy.Q<string, string>(state.U, "*", 649, 691) || RSv.vY(state.U, CertificateSubjectProxy.R<X509Certificate>(certificate, 123, 125))) {
					result = certificate.Export(X509ContentType.Pfx, aR.h<string>(password, 'ȍ', 'ɨ') == 0 ? null : password);
				}
			}
			state.w.Close();
			return result;
		}

		/// <summary>
		/// The file is read through EgH.E and loaded with the same machine-wide, persisted,
		/// exportable key flags. It is added to the store, and the store is closed afterwards.
		/// </summary>
		public void lo(string fileName, string password, string keyName, int flags)
		{
			SqlExpressionNode.A<X509Store>(state.w, OpenFlags.ReadWrite, 'ʵ', 748);
			X509Certificate2 certificate = new X509Certificate2(EgH.E<string>(fileName, 887, 825), aR.h<string>(password, 'ƶ', 'Ǔ') == 0 ? null : password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
			state.w.Add(certificate);
			state.w.Close();
		}

		/// <summary>
		/// Follows the same steps as I: generate the data through RSv.c, load it with or without
		/// state.I, add it to the store, then close.
		/// </summary>
		public void R(string subject, int serialNumber, int validFrom, int validDays, RSS issuer, Raa info, ObjectVector extensions, string keyContainer, int keyLength, string hashAlgorithm)
		{
			byte[] data = (byte[])RSv.c(subject, serialNumber, state.I, validFrom, validDays, issuer, info, extensions, keyLength, hashAlgorithm);
			X509Certificate2 certificate;
			if (aR.h<string>(state.I, 'Ǫ', 'Ə') > 0) {
				certificate = new X509Certificate2(data, state.I, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
			} else {
				certificate = new X509Certificate2(data, (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
			}
			SqlExpressionNode.A<X509Store>(state.w, OpenFlags.ReadWrite, '͛', 770);
			EkZ.a<X509Store, X509Certificate2>(state.w, certificate, 844, '͙');
			state.w.Close();
		}

		/// <summary>
		/// Builds a certificate from a request. Subject and public key bits come from the request,
		/// and the issuer comes from state.F. It is signed with key material found through the last
		/// K lookup. Returns null when neither a private key nor a public key is found.
		/// </summary>
		public string lo(byte[] certificateRequest, long serialNumber, int startDays, int validDays, string hashAlgorithm)
		{
			byte[] requestData = (byte[])TextByteUtil.BT(certificateRequest, "NEW CERTIFICATE REQUEST");
			RMw request = new RMw();
			request.u(requestData);
			IntegerElement version = new IntegerElement();
			// X.509 numbers versions from zero, so the integer 2 marks a version 3 certificate.
			version.H = 2;
			RXR certificate = new RXR();
			certificate.Q.t.b = version;
			certificate.Q.T.t = new Asn1Codec.BigNumber(1, TextByteUtil.cJ(serialNumber)).ys();
			// The signature algorithm OID from RSv.fE is written both inside the signed part and
			// to the outer algorithm field, so the two match.
			certificate.Q.j.x.R = RSv.fE(hashAlgorithm);
			certificate.Q.R.v = RSv.P(state.F.r());
			TimeElement notBefore = certificate.Q.ihd.b;
			DateTime date = MelmeTro.AppOps.UpdateUser.W(160, 175);
			// njE.Y is applied to the UpdateUser.W date with startDays for both bounds and again
			// with validDays for notAfter, so the window length follows validDays.
			notBefore.e = RSv.a(njE.Y(ref date, startDays, 'Ύ', 935));
			TimeElement notAfter = certificate.Q.ihd.a;
			date = MelmeTro.AppOps.UpdateUser.W(581, 586);
			date = njE.Y(ref date, startDays, '¡', 136);
			notAfter.e = RSv.a(njE.Y(ref date, validDays, '̨', 769));
			certificate.Q.v = request.F.G;
			// The subject key algorithm is always set to the RSA OID, whatever the request holds;
			// only the key bits are copied from it.
			certificate.Q.ihe.t.x.R = "1.2.840.113549.1.1.1";
			certificate.Q.ihe.T = request.F.E.T;
			certificate.T.x.R = certificate.Q.j.x.R;
			CollectionElement attributes = request.F.a;
			AttributeSetElement extensionRequest = attributes as AttributeSetElement;
			// Extensions are copied only when the request attributes are an AttributeSetElement
			// and its f() is positive.
			if (extensionRequest != null && extensionRequest.f() > 0) {
				certificate.Q.ihf.gdy = true;
				RXu extensions = (RXu)RSv.Pf(extensionRequest);
				certificate.Q.ihf.t = extensions.u();
			}
			// The signing key is looked up by the name held in the last Raa, and the public key by
			// the subject and encoded bytes saved by K.
			RFg signingKey = (RFg)(object)kx(state.F.J(), state.I);
			RFF publicKey = (RFF)(object)kc(state.U, state.P);
			if (signingKey == null && publicKey == null) {
				return null;
			}
			RSAParameters parameters = default(RSAParameters);
			// Modulus and exponent are first taken from the public key when ke finds one. If the
			// named certificate has a private key, its modulus and private exponent overwrite
			// them. The CRT fields are added only when the key is an RFd.
			if (aR.h<string>(ke(state.U, state.P), 'ͼ', '̙') > 0) {
				parameters.Modulus = ToBytes(publicKey.je());
				parameters.Exponent = ToBytes(publicKey.jc());
			}
			if (hY(state.F.J())) {
				parameters.Modulus = ToBytes(signingKey.je());
				parameters.D = ToBytes(signingKey.jI());
				RFd crtKey = signingKey as RFd;
				if (crtKey != null) {
					parameters.Exponent = ToBytes(crtKey.jR());
					parameters.P = ToBytes(crtKey.jY());
					parameters.Q = ToBytes(crtKey.jk());
					parameters.DP = ToBytes(crtKey.jt());
					parameters.DQ = ToBytes(crtKey.jU());
					parameters.InverseQ = ToBytes(crtKey.jW());
				}
			}
			REL signer = new REL();
			kwo170n.Hi.B<RSA>(signer, parameters, 'Ψ', 959);
			// The encoding of the to-be-signed part is signed with the hash chosen by EZS.K().GR
			// for hashAlgorithm.
			byte[] signature = (byte[])signer.i(certificate.Q.u(), (object)EZS.K().GR(hashAlgorithm));
			// A leading zero byte is added as the unused-bits count for the BIT STRING; an empty
			// signature is stored as is.
			if (signature != null && signature.Length > 0) {
				byte[] bitString = new byte[signature.Length + 1];
				RMO.y(signature, 0, bitString, 1, signature.Length);
				certificate.f.t = bitString;
			} else {
				certificate.f.t = signature;
			}
			return TextByteUtil.Hi(TextByteUtil.r(certificate.u(), "CERTIFICATE"));
		}

		/// <summary>
		/// Rug.T resolves the provider type and takes the provider name by reference, so it may
		/// change that name before both CspParameters are built. A missing container raises code
		/// 221. A public key that differs from the container's key raises code 282.
		/// </summary>
		public void lq(byte[] certificateData, string containerName, string providerName, int keyNumber)
		{
			uint providerType = Rug.T(ref providerName);
			CspKeyContainerInfo containerInfo = new CspKeyContainerInfo(new CspParameters((int)providerType, providerName, containerName));
			if (!Utf8StringElement.T<CspKeyContainerInfo>(containerInfo, '͍', 857)) {
				throw new CodedException(221, "Could not find key: a key with that name does not exist.");
			}
			CspParameters parameters = new CspParameters((int)providerType, providerName, containerName);
			parameters.KeyNumber = keyNumber;
			RSA key = new RSACryptoServiceProvider(parameters);
			byte[] der = (byte[])TextByteUtil.BT(certificateData, "CERTIFICATE");
			X509Certificate2 certificate = new X509Certificate2(der);
			// The public key check is skipped when the container name is empty or null by TextByteUtil.ca,
			// so the certificate is linked to the key without comparison.
			if (!TextByteUtil.ca(containerName)) {
				if (!TextByteUtil.Bx(FaO.d<RSACryptoServiceProvider>(aw.R<PublicKey>(ERZ.F<X509Certificate2>(certificate, '̶', 858), 'ə', 'ɚ') as RSACryptoServiceProvider, false, 447, 'ǣ'), FaO.d<RSACryptoServiceProvider>(key as RSACryptoServiceProvider, false, 857, '̅'))) {
					throw new CodedException(282, "The public key doesn't match!");
				}
			}
			// The key is linked to the certificate before the certificate is added, so the stored
			// entry carries the container key. The store is then opened read-write, the
			// certificate added, and the store closed.
			RMa.Wm<AsymmetricAlgorithm, X509Certificate2>(certificate, (RSACryptoServiceProvider)key, 707, 'ʖ');
			state.w.Open(OpenFlags.ReadWrite);
			state.w.Add(certificate);
			state.w.Close();
		}

		/// <summary>
		/// A null BigNumber maps to null, so optional RSA fields stay unset in the parameters
		/// passed to the signer.
		/// </summary>
		private static byte[] ToBytes(Asn1Codec.BigNumber value)
		{
			if (value == null) {
				return null;
			}
			return value.ys();
		}
	}
}
