/*
 * Keeps a registry of cipher suite definitions keyed by suite code, plus a separate table of
 * display texts for any code. Each definition is a static field whose constructor registers it.
 * Negotiation code picks codes with GetCodeSelection or SelectSuite, then GetByCode returns a
 * fresh, initialized copy that holds the per-connection cipher, keyed hasher, cached transforms
 * and nonce. After InitCipher and SetMacKey have loaded keys, Encrypt, Decrypt and ComputeHash
 * work on record data. The static Prf family expands secrets with the numbered keyed hashes. The
 * static tables are shared by every caller, so only copies from GetByCode or Clone should receive
 * keys.
 */
namespace SqlFunctions
{



	/// <summary>
	/// Summary description for CipherSuite.
	/// </summary>
	internal sealed class CipherSuite
	{
		/// <summary>
		/// Maps each installed suite code to its registered instance, and the constructor writes
		/// into it. This field and registeredSuites must stay above the static suite fields,
		/// because C# runs static field initializers in text order and a suite built first would
		/// find them null. A later suite with the same code replaces the earlier entry.
		/// </summary>
		private static System.Collections.Hashtable suitesByCode = new System.Collections.Hashtable();
		/// <summary>
		/// Holds the installed suites whose code has no bits set in 0x00FF0000, in declaration
		/// order. FindCodeByName, FindByName and GetCodeSelection all walk it in that order, so
		/// moving a field changes the default order returned for a "*" selection.
		/// </summary>
		private static NodeList registeredSuites = new NodeList();

		/// <summary>
		/// Code-to-text table read only by LookupName. It is filled apart from the installed
		/// suites, so a code can have a text here without any CipherSuite instance.
		/// </summary>
		private static System.Collections.Hashtable suiteNames = BuildNameTable();

        /// <summary>
        /// Table of 48 repeated bytes that GetInnerPad returns when hashId is 1. It is public and
        /// shared, so writing into the array changes it for every suite.
        /// </summary>
        public static byte[]
		md5InnerPad = new byte[]{0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36}
        ;

		/// <summary>
		/// Table of 40 repeated bytes that GetInnerPad returns for every hashId other than 1.
		/// </summary>
		public static byte[]
		sha1InnerPad = new byte[]{0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36}
        ;

		/// <summary>
		/// Table of 48 bytes that GetOuterPad returns when hashId is 1.
		/// </summary>
		public static byte[]
		md5OuterPad = new byte[]{0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C}
        ;

		/// <summary>
		/// Table of 40 bytes that GetOuterPad returns for every hashId other than 1.
		/// </summary>
		public static byte[]
		sha1OuterPad = new byte[]{0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C}
        ;
	     
		//
		// TLS 1.3 cipher suites
		//

		internal static CipherSuite TlsAes128GcmSha256 =
			new CipherSuite("TLS_AES_128_GCM_SHA256", 0x1301,
			             0, 3, "AES-GCM", 128, 1, 0, 772, true);
		/// <summary>
		/// The arguments are name, code, key-exchange id (read by GetKeyExchangeName and the Is
		/// checks), hash id (see GetHashName), cipher name for CryptoHelper.CreateSymmetric,
		/// strength in bits, priority, verify length, version and install. Key-exchange 0 fails
		/// every Is check. Version 772 equals 0x0304, so GetCodeSelection keeps these suites when
		/// protocol is 0x3000, and SelectSuite accepts them only through its allowTls13 branch.
		/// </summary>
		internal static CipherSuite TlsAes256GcmSha384 =
			new CipherSuite("TLS_AES_256_GCM_SHA384", 0x1302,
			             0, 4, "AES-GCM", 256, 2, 0, 772, true);
		internal static CipherSuite TlsChaCha20Poly1305Sha256 =
			new CipherSuite("TLS_CHACHA20_POLY1305_SHA256", 0x1303,
			             0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772, true);


		/// <summary>
		/// This is the ten-argument form with version 771. GetCodeSelection drops such a suite when
		/// maxVersion is below 771, and GetPriorityFor returns its priority when asked for version
		/// 771.
		/// </summary>
		internal static CipherSuite TlsDheRsaWithAes256CbcSha256 =
			new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 0x006B,
			             7, 3, "AES", 256, 1, 12, 771, true);

		internal static CipherSuite TlsDheDssWithAes256CbcSha256 =
			new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 0x006A,
			             5, 3, "AES", 256, 1, 12, 771, true);

		/// <summary>
		/// This is the eight-argument form. The chained constructors supply install = true and
		/// version 768, so these suites pass any maxVersion of 768 or more, but GetCodeSelection
		/// removes them when protocol is 0x3000.
		/// </summary>
		internal static CipherSuite TlsDheRsaWithAes256CbcSha =
			new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 0x0039,
			             7, 2, "AES", 256, 1, 12);

		internal static CipherSuite TlsDheDssWithAes256CbcSha =
			new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 0x0038,
			             5, 2, "AES", 256, 1, 12);

		internal static CipherSuite TlsDheRsaWithAes128CbcSha256 =
			new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 0x0067,
			             7, 3, "AES", 128, 1, 12, 771, true);

		internal static CipherSuite TlsDheDssWithAes128CbcSha256 =
			new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 0x0040,
			             5, 3, "AES", 128, 1, 12, 771, true);

		internal static CipherSuite TlsDheRsaWithAes128CbcSha =
			new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 0x0033,
			             7, 2, "AES", 128, 1, 12);

		internal static CipherSuite TlsDheDssWithAes128CbcSha =
			new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 0x0032,
			             5, 2, "AES", 128, 1, 12);

		internal static CipherSuite TlsDheRsaWith3DesEdeCbcSha =
			new CipherSuite("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 0x0016,
			             7, 2, "3DES", 192, 1, 12);

		internal static CipherSuite TlsDheDssWith3DesEdeCbcSha =
			new CipherSuite("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 0x0013,
			             5, 2, "3DES", 192, 1, 12);

		/// <summary>
		/// Strength 64 gives keyBytes 8. Because key-exchange 7 is not an export id, IvSize returns
		/// KeySize(), which is 8 here.
		/// </summary>
		internal static CipherSuite TlsDheRsaWithDesCbcSha =
			new CipherSuite("TLS_DHE_RSA_WITH_DES_CBC_SHA", 0x0015,
			             7, 2, "DES", 64, 1, 12);

		internal static CipherSuite TlsDheDssWithDesCbcSha =
			new CipherSuite("TLS_DHE_DSS_WITH_DES_CBC_SHA", 0x0012,
			             5, 2, "DES", 64, 1, 12);

		/// <summary>
		/// Key-exchange 6 makes IsExportCipher true, so GetCodeSelection and SelectSuite skip this
		/// suite unless allowExport is set. Strength 40 gives keyBytes 5 (40 / 8). IvSize returns 8
		/// because the cipher name is "DES".
		/// </summary>
		internal static CipherSuite TlsDheDssExportWithDes40CbcSha =
			new CipherSuite("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 0x0011,
			             6, 2, "DES", 40, 1, 12);

		/// <summary>
		/// Key-exchange 8 counts as both export and RSA key exchange. With allowExport set and a
		/// certificate whose tk() is 1, SelectSuite can take it.
		/// </summary>
		internal static CipherSuite TlsDheRsaExportWithDes40CbcSha =
			new CipherSuite("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 0x0014,
			             8, 2, "DES", 40, 1, 12);

		internal static CipherSuite TlsRsaWithAes256CbcSha256 =
			new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA256", 0x003D,
			             1, 3, "AES", 256, 1, 12, 771, true);

		/// <summary>
		/// Key-exchange 9 is one of the anonymous ids. SelectSuite adds such suites without looking
		/// at any certificate when requireCertificate is false.
		/// </summary>
		internal static CipherSuite TlsDhAnonWithAes256CbcSha256 =
			new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 0x006D,
			             9, 3, "AES", 256, 1, 12, 771, true);

		internal static CipherSuite TlsRsaWithAes256CbcSha =
			new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA", 0x0035,
			             1, 2, "AES", 256, 1, 12);

		internal static CipherSuite TlsDhAnonWithAes256CbcSha =
			new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 0x003A,
			             9, 2, "AES", 256, 1, 12);

		internal static CipherSuite TlsRsaWithAes128CbcSha256 =
			new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA256", 0x003C,
			             1, 3, "AES", 128, 1, 12, 771, true);

		internal static CipherSuite TlsDhAnonWithAes128CbcSha256 =
			new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 0x006C,
			             9, 3, "AES", 128, 1, 12, 771, true);

		internal static CipherSuite TlsRsaWithAes128CbcSha =
			new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA", 0x002F,
			             1, 2, "AES", 128, 1, 12);

		internal static CipherSuite TlsDhAnonWithAes128CbcSha =
			new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 0x0034,
			             9, 2, "AES", 128, 1, 12);

		/// <summary>
		/// Strength 192 gives keyBytes 24, and IvSize also returns 24 for this non-export suite.
		/// </summary>
		internal static CipherSuite TlsRsaWith3DesEdeCbcSha =
			new CipherSuite("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 0x000A,
			             1, 2, "3DES", 192, 1, 12);

		internal static CipherSuite TlsDhAnonWith3DesEdeCbcSha =
			new CipherSuite("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 0x001B,
			             9, 2, "3DES", 192, 1, 12);

		internal static CipherSuite TlsRsaWithDesCbcSha =
			new CipherSuite("TLS_RSA_WITH_DES_CBC_SHA", 0x0009,
			             1, 2, "DES", 64, 1, 12);

		internal static CipherSuite TlsDhAnonWithDesCbcSha =
			new CipherSuite("TLS_DH_ANON_WITH_DES_CBC_SHA", 0x001A,
			             9, 2, "DES", 64, 1, 12);

		/// <summary>
		/// Key-exchange 2 is both export and RSA, so allowExport must be set for selection.
		/// </summary>
		internal static CipherSuite TlsRsaExportWithDes40CbcSha =
			new CipherSuite("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 0x0008,
			             2, 2, "DES", 40, 1, 12);

		/// <summary>
		/// Key-exchange 10 is both export and anonymous. MatchesName compares against the
		/// upper-cased name, so the lower-case "anon" here does not affect it. FindByName and
		/// GetCodeSelection, however, need this exact casing in the requested text.
		/// </summary>
		internal static CipherSuite TlsDhAnonExportWithDes40CbcSha =
			new CipherSuite("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 0x0019,
			             10, 2, "DES", 40, 1, 12);

		/// <summary>
		/// HashId 1 selects the 48-byte pads, the name "MD5" and, through CreateHasherFor,
		/// HmacMd52. Every other suite here gets the 40-byte pads.
		/// </summary>
		internal static CipherSuite TlsRsaWithRc4128Md5 =
			new CipherSuite("TLS_RSA_WITH_RC4_128_MD5", 0x0004,
			             1, 1, "RC4", 128, 1, 12);

		internal static CipherSuite TlsRsaWithRc4128Sha =
			new CipherSuite("TLS_RSA_WITH_RC4_128_SHA", 0x0005,
			             1, 2, "RC4", 128, 1, 12);

		internal static CipherSuite TlsDhAnonWithRc4128Md5 =
			new CipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 0x0018,
			             9, 1, "RC4", 128, 1, 12);

		internal static CipherSuite TlsRsaWithAes128GcmSha256 =
			new CipherSuite("TLS_RSA_WITH_AES_128_GCM_SHA256", 0x009C,
			             1, 3, "AES-GCM", 128, 1, 12, 771, true);

		/// <summary>
		/// Strength 256 gives keyBytes 32, and hashId 4 maps to "SHA384" and SecondKeyedHash.
		/// Priority 2 is what GetPriorityFor returns for this suite under version 771 or a version
		/// that IsTls13Version accepts.
		/// </summary>
		internal static CipherSuite TlsRsaWithAes256GcmSha384 =
			new CipherSuite("TLS_RSA_WITH_AES_256_GCM_SHA384", 0x009D,
			             1, 4, "AES-GCM", 256, 2, 12, 771, true);

		internal static CipherSuite TlsDheRsaWithAes128GcmSha256 =
			new CipherSuite("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 0x009E,
			             7, 3, "AES-GCM", 128, 1, 12, 771, true);

		internal static CipherSuite TlsDheRsaWithAes256GcmSha384 =
			new CipherSuite("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 0x009F,
			             7, 4, "AES-GCM", 256, 2, 12, 771, true);

		/// <summary>
		/// Key-exchange 4 is named "DH" by GetKeyExchangeName but falls under IsRsaKeyExchange, not
		/// IsDhKeyExchange. SelectSuite therefore pairs it with certificates whose tk() is 1.
		/// </summary>
		internal static CipherSuite TlsDhRsaWithAes128GcmSha256 =
			new CipherSuite("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 0x00A0,
			             4, 3, "AES-GCM", 128, 1, 12, 771, true);

		internal static CipherSuite TlsDhRsaWithAes256GcmSha384 =
			new CipherSuite("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 0x00A1,
			             4, 4, "AES-GCM", 256, 2, 12, 771, true);

		internal static CipherSuite TlsDheDssWithAes128GcmSha256 =
			new CipherSuite("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 0x00A2,
			             5, 3, "AES-GCM", 128, 1, 12, 771, true);

		internal static CipherSuite TlsDheDssWithAes256GcmSha384 =
			new CipherSuite("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 0x00A3,
			             5, 4, "AES-GCM", 256, 2, 12, 771, true);

		/// <summary>
		/// Key-exchange 3 is the only static "DH" id that IsDhKeyExchange accepts. SelectSuite
		/// pairs it with certificates whose tk() is 2.
		/// </summary>
		internal static CipherSuite TlsDhDssWithAes128GcmSha256 =
			new CipherSuite("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 0x00A4,
			             3, 3, "AES-GCM", 128, 1, 12, 771, true);

		internal static CipherSuite TlsDhDssWithAes256GcmSha384 =
			new CipherSuite("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 0x00A5,
			             3, 4, "AES-GCM", 256, 2, 12, 771, true);

		internal static CipherSuite TlsDhAnonWithAes128GcmSha256 =
			new CipherSuite("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 0x00A6,
		                  9, 3, "AES-GCM", 128, 1, 12, 771, true);

		internal static CipherSuite TlsDhAnonWithAes256GcmSha384 =
			new CipherSuite("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 0x00A7,
		                  9, 4, "AES-GCM", 256, 2, 12, 771, true);
	    
		/// <summary>
		/// These entries pass version 769 explicitly. Key-exchange 13 satisfies IsEcdhStatic, so
		/// SelectSuite takes them only when the certificate's curve is among the offered curves.
		/// </summary>
		internal static CipherSuite TlsEcdhEcdsaWith3DesEdeCbcSha =
			new CipherSuite("TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA", 0xC003,
			             13, 2, "3DES", 192, 1, 12, 769, true);

		internal static CipherSuite TlsEcdhEcdsaWithAes128CbcSha =
			new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA", 0xC004,
			             13, 2, "AES", 128, 1, 12, 769, true);

		internal static CipherSuite TlsEcdhEcdsaWithAes256CbcSha =
			new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA", 0xC005,
			             13, 2, "AES", 256, 1, 12, 769, true);

		/// <summary>
		/// Key-exchange 11 is ECDH ephemeral. SelectSuite needs only some offered curve that passes
		/// IsSecpCurve, not the certificate's own curve.
		/// </summary>
		internal static CipherSuite TlsEcdheEcdsaWith3DesEdeCbcSha =
			new CipherSuite("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA", 0xC008,
			             11, 2, "3DES", 192, 1, 12, 769, true);

		internal static CipherSuite TlsEcdheEcdsaWithAes128CbcSha =
			new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA", 0xC009,
			             11, 2, "AES", 128, 1, 12, 769, true);

		internal static CipherSuite TlsEcdheEcdsaWithAes256CbcSha =
			new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA", 0xC00A,
			             11, 2, "AES", 256, 1, 12, 769, true);

		/// <summary>
		/// Key-exchange 14 satisfies both IsRsaKeyExchange and IsEcdhStatic. For a certificate with
		/// tk() 1, the RSA branch of SelectSuite accepts it before any curve check runs.
		/// </summary>
		internal static CipherSuite TlsEcdhRsaWith3DesEdeCbcSha =
			new CipherSuite("TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA", 0xC00D,
			             14, 2, "3DES", 192, 1, 12, 769, true);

		internal static CipherSuite TlsEcdhRsaWithAes128CbcSha =
			new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA", 0xC00E,
			             14, 2, "AES", 128, 1, 12, 769, true);

		internal static CipherSuite TlsEcdhRsaWithAes256CbcSha =
			new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA", 0xC00F,
			             14, 2, "AES", 256, 1, 12, 769, true);

		/// <summary>
		/// Key-exchange 12 is ECDH ephemeral and also counts as RSA key exchange in
		/// IsRsaKeyExchange.
		/// </summary>
		internal static CipherSuite TlsEcdheRsaWith3DesEdeCbcSha =
			new CipherSuite("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA", 0xC012,
			             12, 2, "3DES", 192, 1, 12, 769, true);

		internal static CipherSuite TlsEcdheRsaWithAes128CbcSha =
			new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA", 0xC013,
			             12, 2, "AES", 128, 1, 12, 769, true);

		internal static CipherSuite TlsEcdheRsaWithAes256CbcSha =
			new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA", 0xC014,
			             12, 2, "AES", 256, 1, 12, 769, true);

		/// <summary>
		/// Key-exchange 15 is both anonymous and static ECDH. SelectSuite takes the anonymous path
		/// first when requireCertificate is false.
		/// </summary>
		internal static CipherSuite TlsEcdhAnonWith3DesEdeCbcSha =
			new CipherSuite("TLS_ECDH_ANON_WITH_3DES_EDE_CBC_SHA", 0xC017,
			             15, 2, "3DES", 192, 1, 12, 769, true);

		internal static CipherSuite TlsEcdhAnonWithAes128CbcSha =
			new CipherSuite("TLS_ECDH_ANON_WITH_AES_128_CBC_SHA", 0xC018,
			             15, 2, "AES", 128, 1, 12, 769, true);

		internal static CipherSuite TlsEcdhAnonWithAes256CbcSha =
			new CipherSuite("TLS_ECDH_ANON_WITH_AES_256_CBC_SHA", 0xC019,
			             15, 2, "AES", 256, 1, 12, 769, true);

		internal static CipherSuite TlsEcdheEcdsaWithAes128CbcSha256 =
			new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256", 0xC023,
			             11, 3, "AES", 128, 1, 12, 771, true);

		internal static CipherSuite TlsEcdheEcdsaWithAes256CbcSha384 =
			new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384", 0xC024,
			             11, 4, "AES", 256, 2, 12, 771, true);

		/// <summary>
		/// The Alt suffix only keeps the field name distinct. Lookups use the code 0xC025 and the
		/// suite name text.
		/// </summary>
		internal static CipherSuite TlsEcdhEcdsaWithAes128CbcSha256Alt =
			new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256", 0xC025,
			             13, 3, "AES", 128, 1, 12, 771, true);

		internal static CipherSuite TlsEcdhEcdsaWithAes256CbcSha384 =
			new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384", 0xC026,
			             13, 4, "AES", 256, 2, 12, 771, true);

		internal static CipherSuite TlsEcdheRsaWithAes128CbcSha256 =
			new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256", 0xC027,
			             12, 3, "AES", 128, 1, 12, 771, true);

		internal static CipherSuite TlsEcdheRsaWithAes256CbcSha384 =
			new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384", 0xC028,
			             12, 4, "AES", 256, 2, 12, 771, true);

		internal static CipherSuite TlsEcdhRsaWithAes128CbcSha256 =
			new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256", 0xC029,
			             14, 3, "AES", 128, 1, 12, 771, true);

		internal static CipherSuite TlsEcdhRsaWithAes256CbcSha384 =
			new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384", 0xC02A,
			             14, 4, "AES", 256, 2, 12, 771, true);

		internal static CipherSuite TlsEcdheEcdsaWithAes128GcmSha256 =
			new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256", 0xC02B,
			             11, 3, "AES-GCM", 128, 1, 12, 771, true);

		internal static CipherSuite TlsEcdheEcdsaWithAes256GcmSha384 =
			new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384", 0xC02C,
			             11, 4, "AES-GCM", 256, 2, 12, 771, true);

		internal static CipherSuite TlsEcdhEcdsaWithAes128GcmSha256Alt =
			new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256", 0xC02D,
			             13, 3, "AES-GCM", 128, 1, 12, 771, true);

		internal static CipherSuite TlsEcdhEcdsaWithAes256GcmSha384Alt =
			new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384", 0xC02E,
			             13, 4, "AES-GCM", 256, 2, 12, 771, true);

		internal static CipherSuite TlsEcdheRsaWithAes128GcmSha256 =
			new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", 0xC02F,
			             12, 3, "AES-GCM", 128, 1, 12, 771, true);

		internal static CipherSuite TlsEcdheRsaWithAes256GcmSha384 =
			new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", 0xC030,
			             12, 4, "AES-GCM", 256, 2, 12, 771, true);

		internal static CipherSuite TlsEcdhRsaWithAes128GcmSha256 =
			new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256", 0xC031,
			             14, 3, "AES-GCM", 128, 1, 12, 771, true);

		internal static CipherSuite TlsEcdhRsaWithAes256GcmSha384 =
			new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384", 0xC032,
			             14, 4, "AES-GCM", 256, 2, 12, 771, true);

		/// <summary>
		/// Suite text. FindByName matches it exactly, FindCodeByName passes it to ByteUtils.S,
		/// MatchesName upper-cases it, and ToString prints it.
		/// </summary>
		private string  name;
		/// <summary>
		/// Suite code. It keys suitesByCode, and GetCode and the selection methods return it.
		/// </summary>
		private int code;
		/// <summary>
		/// Key-exchange id that GetKeyExchangeName and the IsAnonymous, IsRsaKeyExchange,
		/// IsDhKeyExchange, IsExportCipher and IsEcdh checks read.
		/// </summary>
		private int keyExchange;
		/// <summary>
		/// Hash id that selects the pads, the hasher from CreateHasherFor and the text from
		/// GetHashName.
		/// </summary>
		private int hashId;
		/// <summary>
		/// Value that GetPriorityFor returns for versions it accepts, and 0 otherwise.
		/// </summary>
		private int priority;
		/// <summary>
		/// Stored as given, and GetVerifyLength returns it.
		/// </summary>
		private int verifyLength;
		/// <summary>
		/// Name passed to CryptoHelper.CreateSymmetric in Initialize. IvSize also compares it with
		/// "DES" for export suites.
		/// </summary>
		private string cipherName;
		/// <summary>
		/// Key length in bytes: the constructor's strength divided by 8 with integer division.
		/// Clone multiplies it back by 8 to rebuild the strength.
		/// </summary>
		private int keyBytes;
		/// <summary>
		/// Keyed hasher set only by Initialize. It stays null on the registered instances.
		/// </summary>
		private KeyedHashBase hasher;
		/// <summary>
		/// The array last passed to SetMacKey, kept by reference.
		/// </summary>
		private byte[] macKey;
		/// <summary>
		/// Symmetric algorithm created by Initialize and null until then. BlockSize, the transforms
		/// and ComputeHash need an initialized instance, such as one from GetByCode or Clone.
		/// </summary>
		private System.Security.Cryptography.SymmetricAlgorithm cipher;
		/// <summary>
		/// Encryptor created on the first GetEncryptor call and reused afterwards.
		/// </summary>
		private System.Security.Cryptography.ICryptoTransform encryptor;
		/// <summary>
		/// Decryptor created on the first GetDecryptor call and reused afterwards.
		/// </summary>
		private System.Security.Cryptography.ICryptoTransform decryptor;
		/// <summary>
		/// Array stored by SetNonce and returned by GetNonce. Nothing else in the class reads it.
		/// </summary>
		private byte[] nonce;
		/// <summary>
		/// Protocol version number. The shorter constructors default it to 768, and
		/// GetCodeSelection and SelectSuite compare it.
		/// </summary>
		private int version;

		
		

		/// <summary>
		/// Returns the table text, which already ends with the hex code. When ByteUtils.wk reports
		/// true for the looked-up string, it builds a fallback text with the decimal code instead.
		/// For example, 0x1234 would produce "Unknown (4660)".
		/// </summary>
		internal static string LookupName(int value)
		{
			string s = (string) suiteNames[value];
			if (ByteUtils.wk(s))
			{
				s = "Unknown (" + value + ")";
			}
			return s;
		}

		/// <summary>
		/// Builds the text table once during static initialization. Hashtable.Add throws
		/// ArgumentException on a repeated key, which would make static initialization of the whole
		/// type fail, so every key here must stay distinct.
		/// </summary>
		internal static System.Collections.Hashtable BuildNameTable()
		{
			System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
			hashtable.Add(0x0001, "TLS_RSA_WITH_NULL_MD5 (0x0001)");
			hashtable.Add(0x0002, "TLS_RSA_WITH_NULL_SHA (0x0002)");
			hashtable.Add(0x0003, "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)");
			hashtable.Add(0x0004, "TLS_RSA_WITH_RC4_128_MD5 (0x0004)");
			hashtable.Add(0x0005, "TLS_RSA_WITH_RC4_128_SHA (0x0005)");
			hashtable.Add(0x0006, "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)");
			hashtable.Add(0x0007, "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)");
			hashtable.Add(0x0008, "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)");
			hashtable.Add(0x0009, "TLS_RSA_WITH_DES_CBC_SHA (0x0009)");
			hashtable.Add(0x000a, "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)");
			hashtable.Add(0x000b, "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)");
			hashtable.Add(0x000c, "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)");
			hashtable.Add(0x000d, "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)");
			hashtable.Add(0x000e, "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)");
			hashtable.Add(0x000f, "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)");
			hashtable.Add(0x0010, "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)");
			hashtable.Add(0x0011, "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)");
			hashtable.Add(0x0012, "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)");
			hashtable.Add(0x0013, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)");
			hashtable.Add(0x0014, "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)");
			hashtable.Add(0x0015, "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)");
			hashtable.Add(0x0016, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)");
			hashtable.Add(0x0017, "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)");
			hashtable.Add(0x0018, "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)");
			hashtable.Add(0x0019, "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)");
			hashtable.Add(0x001a, "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)");
			hashtable.Add(0x001b, "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)");
			hashtable.Add(0x001c, "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)");
			hashtable.Add(0x001d, "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)");
			hashtable.Add(0x001e, "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)");
			hashtable.Add(0x001f, "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)");
			hashtable.Add(0x0020, "TLS_KRB5_WITH_RC4_128_SHA (0x0020)");
			hashtable.Add(0x0021, "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)");
			hashtable.Add(0x0022, "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)");
			hashtable.Add(0x0023, "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)");
			hashtable.Add(0x0024, "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)");
			hashtable.Add(0x0025, "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)");
			hashtable.Add(0x0026, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)");
			hashtable.Add(0x0027, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)");
			hashtable.Add(0x0028, "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)");
			hashtable.Add(0x0029, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)");
			hashtable.Add(0x002a, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)");
			hashtable.Add(0x002b, "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)");
			hashtable.Add(0x002c, "TLS_PSK_WITH_NULL_SHA (0x002c)");
			hashtable.Add(0x002d, "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)");
			hashtable.Add(0x002e, "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)");
			hashtable.Add(0x002f, "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)");
			hashtable.Add(0x0030, "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)");
			hashtable.Add(0x0031, "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)");
			hashtable.Add(0x0032, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)");
			hashtable.Add(0x0033, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)");
			hashtable.Add(0x0034, "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)");
			hashtable.Add(0x0035, "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)");
			hashtable.Add(0x0036, "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)");
			hashtable.Add(0x0037, "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)");
			hashtable.Add(0x0038, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)");
			hashtable.Add(0x0039, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)");
			hashtable.Add(0x003a, "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)");
			hashtable.Add(0x003b, "TLS_RSA_WITH_NULL_SHA256 (0x003b)");
			hashtable.Add(0x003c, "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)");
			hashtable.Add(0x003d, "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)");
			hashtable.Add(0x003e, "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)");
			hashtable.Add(0x003f, "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)");
			hashtable.Add(0x0040, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)");
			hashtable.Add(0x0041, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)");
			hashtable.Add(0x0042, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)");
			hashtable.Add(0x0043, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)");
			hashtable.Add(0x0044, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)");
			hashtable.Add(0x0045, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)");
			hashtable.Add(0x0046, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)");
			hashtable.Add(0x0060, "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)");
			hashtable.Add(0x0061, "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)");
			hashtable.Add(0x0062, "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)");
			hashtable.Add(0x0063, "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)");
			hashtable.Add(0x0064, "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)");
			hashtable.Add(0x0065, "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)");
			hashtable.Add(0x0066, "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)");
			hashtable.Add(0x0067, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)");
			hashtable.Add(0x0068, "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)");
			hashtable.Add(0x0069, "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)");
			hashtable.Add(0x006a, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)");
			hashtable.Add(0x006b, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)");
			hashtable.Add(0x006c, "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)");
			hashtable.Add(0x006d, "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)");
			hashtable.Add(0x0080, "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)");
			hashtable.Add(0x0081, "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)");
			hashtable.Add(0x0082, "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)");
			hashtable.Add(0x0083, "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)");
			hashtable.Add(0x0084, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)");
			hashtable.Add(0x0085, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)");
			hashtable.Add(0x0086, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)");
			hashtable.Add(0x0087, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)");
			hashtable.Add(0x0088, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)");
			hashtable.Add(0x0089, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)");
			hashtable.Add(0x008a, "TLS_PSK_WITH_RC4_128_SHA (0x008a)");
			hashtable.Add(0x008b, "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)");
			hashtable.Add(0x008c, "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)");
			hashtable.Add(0x008d, "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)");
			hashtable.Add(0x008e, "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)");
			hashtable.Add(0x008f, "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)");
			hashtable.Add(0x0090, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)");
			hashtable.Add(0x0091, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)");
			hashtable.Add(0x0092, "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)");
			hashtable.Add(0x0093, "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)");
			hashtable.Add(0x0094, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)");
			hashtable.Add(0x0095, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)");
			hashtable.Add(0x0096, "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)");
			hashtable.Add(0x0097, "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)");
			hashtable.Add(0x0098, "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)");
			hashtable.Add(0x0099, "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)");
			hashtable.Add(0x009a, "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)");
			hashtable.Add(0x009b, "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)");
			hashtable.Add(0x009c, "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)");
			hashtable.Add(0x009d, "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)");
			hashtable.Add(0x009e, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)");
			hashtable.Add(0x009f, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)");
			hashtable.Add(0x00a0, "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)");
			hashtable.Add(0x00a1, "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)");
			hashtable.Add(0x00a2, "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)");
			hashtable.Add(0x00a3, "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)");
			hashtable.Add(0x00a4, "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)");
			hashtable.Add(0x00a5, "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)");
			hashtable.Add(0x00a6, "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)");
			hashtable.Add(0x00a7, "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)");
			hashtable.Add(0x00a8, "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)");
			hashtable.Add(0x00a9, "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)");
			hashtable.Add(0x00aa, "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)");
			hashtable.Add(0x00ab, "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)");
			hashtable.Add(0x00ac, "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)");
			hashtable.Add(0x00ad, "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)");
			hashtable.Add(0x00ae, "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)");
			hashtable.Add(0x00af, "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)");
			hashtable.Add(0x00b0, "TLS_PSK_WITH_NULL_SHA256 (0x00b0)");
			hashtable.Add(0x00b1, "TLS_PSK_WITH_NULL_SHA384 (0x00b1)");
			hashtable.Add(0x00b2, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)");
			hashtable.Add(0x00b3, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)");
			hashtable.Add(0x00b4, "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)");
			hashtable.Add(0x00b5, "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)");
			hashtable.Add(0x00b6, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)");
			hashtable.Add(0x00b7, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)");
			hashtable.Add(0x00b8, "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)");
			hashtable.Add(0x00b9, "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)");
			hashtable.Add(0x00ba, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)");
			hashtable.Add(0x00bb, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)");
			hashtable.Add(0x00bc, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)");
			hashtable.Add(0x00bd, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)");
			hashtable.Add(0x00be, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)");
			hashtable.Add(0x00bf, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)");
			hashtable.Add(0x00c0, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)");
			hashtable.Add(0x00c1, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)");
			hashtable.Add(0x00c2, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)");
			hashtable.Add(0x00c3, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)");
			hashtable.Add(0x00c4, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)");
			hashtable.Add(0x00c5, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)");
			hashtable.Add(0xc001, "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)");
			hashtable.Add(0xc002, "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)");
			hashtable.Add(0xc003, "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)");
			hashtable.Add(0xc004, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)");
			hashtable.Add(0xc005, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)");
			hashtable.Add(0xc006, "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)");
			hashtable.Add(0xc007, "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)");
			hashtable.Add(0xc008, "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)");
			hashtable.Add(0xc009, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)");
			hashtable.Add(0xc00a, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)");
			hashtable.Add(0xc00b, "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)");
			hashtable.Add(0xc00c, "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)");
			hashtable.Add(0xc00d, "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)");
			hashtable.Add(0xc00e, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)");
			hashtable.Add(0xc00f, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)");
			hashtable.Add(0xc010, "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)");
			hashtable.Add(0xc011, "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)");
			hashtable.Add(0xc012, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)");
			hashtable.Add(0xc013, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)");
			hashtable.Add(0xc014, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)");
			hashtable.Add(0xc015, "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)");
			hashtable.Add(0xc016, "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)");
			hashtable.Add(0xc017, "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)");
			hashtable.Add(0xc018, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)");
			hashtable.Add(0xc019, "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)");
			hashtable.Add(0xc01a, "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)");
			hashtable.Add(0xc01b, "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)");
			hashtable.Add(0xc01c, "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)");
			hashtable.Add(0xc01d, "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)");
			hashtable.Add(0xc01e, "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)");
			hashtable.Add(0xc01f, "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)");
			hashtable.Add(0xc020, "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)");
			hashtable.Add(0xc021, "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)");
			hashtable.Add(0xc022, "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)");
			hashtable.Add(0xc023, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)");
			hashtable.Add(0xc024, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)");
			hashtable.Add(0xc025, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)");
			hashtable.Add(0xc026, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)");
			hashtable.Add(0xc027, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)");
			hashtable.Add(0xc028, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)");
			hashtable.Add(0xc029, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)");
			hashtable.Add(0xc02a, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)");
			hashtable.Add(0xc02b, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)");
			hashtable.Add(0xc02c, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)");
			hashtable.Add(0xc02d, "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)");
			hashtable.Add(0xc02e, "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)");
			hashtable.Add(0xc02f, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)");
			hashtable.Add(0xc030, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)");
			hashtable.Add(0xc031, "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)");
			hashtable.Add(0xc032, "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)");
			hashtable.Add(0xc033, "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)");
			hashtable.Add(0xc034, "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)");
			hashtable.Add(0xc035, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)");
			hashtable.Add(0xc036, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)");
			hashtable.Add(0xc037, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)");
			hashtable.Add(0xc038, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)");
			hashtable.Add(0xc039, "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)");
			hashtable.Add(0xc03a, "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)");
			hashtable.Add(0xc03b, "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)");
			hashtable.Add(0xc03c, "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)");
			hashtable.Add(0xc03d, "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)");
			hashtable.Add(0xc03e, "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)");
			hashtable.Add(0xc03f, "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)");
			hashtable.Add(0xc040, "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)");
			hashtable.Add(0xc041, "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)");
			hashtable.Add(0xc042, "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)");
			hashtable.Add(0xc043, "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)");
			hashtable.Add(0xc044, "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)");
			hashtable.Add(0xc045, "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)");
			hashtable.Add(0xc046, "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)");
			hashtable.Add(0xc047, "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)");
			hashtable.Add(0xc048, "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)");
			hashtable.Add(0xc049, "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)");
			hashtable.Add(0xc04a, "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)");
			hashtable.Add(0xc04b, "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)");
			hashtable.Add(0xc04c, "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)");
			hashtable.Add(0xc04d, "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)");
			hashtable.Add(0xc04e, "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)");
			hashtable.Add(0xc04f, "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)");
			hashtable.Add(0xc050, "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)");
			hashtable.Add(0xc051, "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)");
			hashtable.Add(0xc052, "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)");
			hashtable.Add(0xc053, "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)");
			hashtable.Add(0xc054, "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)");
			hashtable.Add(0xc055, "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)");
			hashtable.Add(0xc056, "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)");
			hashtable.Add(0xc057, "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)");
			hashtable.Add(0xc058, "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)");
			hashtable.Add(0xc059, "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)");
			hashtable.Add(0xc05a, "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)");
			hashtable.Add(0xc05b, "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)");
			hashtable.Add(0xc05c, "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)");
			hashtable.Add(0xc05d, "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)");
			hashtable.Add(0xc05e, "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)");
			hashtable.Add(0xc05f, "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)");
			hashtable.Add(0xc060, "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)");
			hashtable.Add(0xc061, "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)");
			hashtable.Add(0xc062, "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)");
			hashtable.Add(0xc063, "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)");
			hashtable.Add(0xc064, "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)");
			hashtable.Add(0xc065, "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)");
			hashtable.Add(0xc066, "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)");
			hashtable.Add(0xc067, "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)");
			hashtable.Add(0xc068, "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)");
			hashtable.Add(0xc069, "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)");
			hashtable.Add(0xc06a, "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)");
			hashtable.Add(0xc06b, "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)");
			hashtable.Add(0xc06c, "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)");
			hashtable.Add(0xc06d, "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)");
			hashtable.Add(0xc06e, "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)");
			hashtable.Add(0xc06f, "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)");
			hashtable.Add(0xc070, "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)");
			hashtable.Add(0xc071, "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)");
			hashtable.Add(0xc072, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)");
			hashtable.Add(0xc073, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)");
			hashtable.Add(0xc074, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)");
			hashtable.Add(0xc075, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)");
			hashtable.Add(0xc076, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)");
			hashtable.Add(0xc077, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)");
			hashtable.Add(0xc078, "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)");
			hashtable.Add(0xc079, "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)");
			hashtable.Add(0xc07a, "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)");
			hashtable.Add(0xc07b, "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)");
			hashtable.Add(0xc07c, "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)");
			hashtable.Add(0xc07d, "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)");
			hashtable.Add(0xc07e, "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)");
			hashtable.Add(0xc07f, "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)");
			hashtable.Add(0xc080, "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)");
			hashtable.Add(0xc081, "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)");
			hashtable.Add(0xc082, "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)");
			hashtable.Add(0xc083, "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)");
			hashtable.Add(0xc084, "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)");
			hashtable.Add(0xc085, "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)");
			hashtable.Add(0xc086, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)");
			hashtable.Add(0xc087, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)");
			hashtable.Add(0xc088, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)");
			hashtable.Add(0xc089, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)");
			hashtable.Add(0xc08a, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)");
			hashtable.Add(0xc08b, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)");
			hashtable.Add(0xc08c, "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)");
			hashtable.Add(0xc08d, "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)");
			hashtable.Add(0xc08e, "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)");
			hashtable.Add(0xc08f, "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)");
			hashtable.Add(0xc090, "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)");
			hashtable.Add(0xc091, "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)");
			hashtable.Add(0xc092, "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)");
			hashtable.Add(0xc093, "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)");
			hashtable.Add(0xc094, "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)");
			hashtable.Add(0xc095, "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)");
			hashtable.Add(0xc096, "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)");
			hashtable.Add(0xc097, "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)");
			hashtable.Add(0xc098, "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)");
			hashtable.Add(0xc099, "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)");
			hashtable.Add(0xc09a, "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)");
			hashtable.Add(0xc09b, "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)");
			hashtable.Add(0xc09c, "TLS_RSA_WITH_AES_128_CCM (0xc09c)");
			hashtable.Add(0xc09d, "TLS_RSA_WITH_AES_256_CCM (0xc09d)");
			hashtable.Add(0xc09e, "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)");
			hashtable.Add(0xc09f, "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)");
			hashtable.Add(0xc0a0, "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)");
			hashtable.Add(0xc0a1, "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)");
			hashtable.Add(0xc0a2, "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)");
			hashtable.Add(0xc0a3, "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)");
			hashtable.Add(0xc0a4, "TLS_PSK_WITH_AES_128_CCM (0xc0a4)");
			hashtable.Add(0xc0a5, "TLS_PSK_WITH_AES_256_CCM (0xc0a5)");
			hashtable.Add(0xc0a6, "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)");
			hashtable.Add(0xc0a7, "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)");
			hashtable.Add(0xc0a8, "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)");
			hashtable.Add(0xc0a9, "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)");
			hashtable.Add(0xc0aa, "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)");
			hashtable.Add(0xc0ab, "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)");
			hashtable.Add(0xc0ac, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)");
			hashtable.Add(0xc0ad, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)");
			hashtable.Add(0xc0ae, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)");
			hashtable.Add(0xc0af, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)");
			hashtable.Add(0xcc13, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)");
			hashtable.Add(0xcc14, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)");
			hashtable.Add(0xcc15, "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)");
			hashtable.Add(0xfefe, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)");
			hashtable.Add(0xfeff, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)");
			hashtable.Add(0xffe0, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)");
			hashtable.Add(0xffe1, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)");
			// Three-byte keys share this table with two-byte codes. Because of the 0x00FF0000 mask
			// in the constructor, a suite built with such a code would go into suitesByCode but
			// never into registeredSuites.
			hashtable.Add(0x010080, "SSL2_RC4_128_WITH_MD5 (0x010080)");
			hashtable.Add(0x020080, "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)");
			hashtable.Add(0x030080, "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)");
			hashtable.Add(0x040080, "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)");
			hashtable.Add(0x050080, "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)");
			hashtable.Add(0x060040, "SSL2_DES_64_CBC_WITH_MD5 (0x060040)");
			hashtable.Add(0x0700c0, "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)");
			// Codes 0x1301 to 0x1303 also have installed instances above, but LookupName reads
			// only this table.
			hashtable.Add(0x1301, "TLS_AES_128_GCM_SHA256 (0x1301)");
			hashtable.Add(0x1302, "TLS_AES_256_GCM_SHA384 (0x1302)");
			hashtable.Add(0x1303, "TLS_CHACHA20_POLY1305_SHA256 (0x1303)");
			hashtable.Add(0x1304, "TLS_AES_256_GCM_SHA384 (0x1304)");
			hashtable.Add(0x1305, "TLS_AES_128_GCM_SHA256 (0x1305)");
			return hashtable;
		}




		/// <summary>
		/// Registers the suite (install = true) with the default version 768 by chaining through
		/// the nine-argument form.
		/// </summary>
		internal CipherSuite(string name, int suite, int keyExchange, int hashId, string cipherAlgo, int cipherStrength, int priority, int verifyLength)
			: this(name, suite, keyExchange, hashId, cipherAlgo, cipherStrength, priority, verifyLength, true)
		{
		}

		/// <summary>
		/// Supplies version 768 and passes install through. Clone uses this form with install =
		/// false, so its copy is never registered.
		/// </summary>
		internal CipherSuite(string name, int suite, int keyExchange, int hashId, string cipherAlgo, int cipherStrength, int priority, int verifyLength, bool install)
			: this(name, suite, keyExchange, hashId, cipherAlgo, cipherStrength, priority, verifyLength, 768, install)
		{
		}

		/// <summary>
		/// Stores the arguments and, when install is true, publishes this instance from inside
		/// static initialization. Nothing here creates the cipher or the hasher; Initialize does
		/// that.
		/// </summary>
		internal CipherSuite(string name,
				int suite,
				int keyExchange,
				int hashId,
				string cipherAlgo,
				int cipherStrength,
				int priority,
				int verifyLength,
				int nversion,
				bool install)
		{
			this.name = name;
			code = suite;
			this.keyExchange = keyExchange;
			this.hashId = hashId;
			this.priority = priority;
			this.verifyLength = verifyLength;
			cipherName = cipherAlgo;
			// Integer division: 128 gives 16, 192 gives 24, 40 gives 5 and 256 gives 32.
			keyBytes = cipherStrength / 8;
			version = nversion;

			if (install)
			{
				// The last constructor to use a code wins, and earlier instances stay only in
				// registeredSuites.
				suitesByCode[suite] = this;

				// Example: 0xC02F & 0x00FF0000 is 0, so that suite is listed. A code such as
				// 0x010080 would pass only the line above.
				if ((suite & 0x00ff0000)==0)
				{
					registeredSuites.Add(this);
				}
			}
		}

		/// <summary>
		/// Must run before any method that uses cipher or hasher. Clone calls it, so instances from
		/// GetByCode arrive ready; the registered static instances are never initialized here.
		/// </summary>
		internal void Initialize()
		{
			cipher = CryptoHelper.CreateSymmetric(cipherName);

			if (cipher == null)
			{
				// A null result from CryptoHelper.CreateSymmetric becomes a
				// CryptographicException, so GetByCode and Clone can throw for a suite whose
				// cipher name is not supported.
				throw new System.Security.Cryptography.CryptographicException("Cipher Algorithm '" + cipherName + "' not supported");
			}

			// AEAD ciphers keep their own mode. Block ciphers are set to CBC with no padding, so
			// padding has to be handled outside this class before Encrypt.
			if (IsAead() == false)
			{
				CryptoHelper.SetCipherMode(cipher, System.Security.Cryptography.CipherMode.CBC);
				CryptoHelper.SetPadding(cipher, System.Security.Cryptography.PaddingMode.None);
			}

			// The hasher is created unkeyed, and SetMacKey supplies its key later.
			hasher = CreateHasher();
		}

		public string GetCipherName()
		{
			return cipherName;
		}

		/// <summary>
		/// Converts the bit size reported for the keyed hasher into bytes, so a 160-bit size gives
		/// 20.
		/// </summary>
		internal int HashSize()
		{
			return CryptoHelper.GetHashSize(hasher) / 8;
		}

		/// <summary>
		/// Returns the cipher's block size as reported. NonceLength divides it by 8, so it is read
		/// as bits.
		/// </summary>
		internal int BlockSize()
		{
			return cipher.BlockSize;
		}

		internal int KeySize()
		{
			return keyBytes;
		}

		/// <summary>
		/// For non-export suites this returns the key length, for example 16 for AES-128 or 32 for
		/// AES-256. For export suites it returns 8 when the cipher is "DES" and 16 otherwise.
		/// </summary>
		internal int IvSize()
		{
			if (IsExportCipher() == false)
			{
				return KeySize();
			}
			return cipherName.Equals("DES") ? 8 : 16;
		}

		/// <summary>
		/// 4865, 4866 and 4867 are 0x1301, 0x1302 and 0x1303, the three codes declared first, and
		/// they get 12. Any other suite uses its block size in bytes, for example 128 / 8 = 16.
		/// </summary>
		internal int NonceLength()
		{
			if (code == 4865 || code == 4866 || (code == 4867))
			{
				return 12;
			}

			return BlockSize() / 8;
		}

		public int GetKeyExchange()
		{
			return keyExchange;
		}

		/// <summary>
		/// Maps the key-exchange id to a family text: 1–2 give "RSA"; 3, 4, 13 and 14 give "DH";
		/// 5–8, 11 and 12 give "DH Ephemeral"; 9, 10 and 15 give "DH Anonymous". Any other id,
		/// including 0, gives null.
		/// </summary>
		public string GetKeyExchangeName()
		{
			string text;
			switch (GetKeyExchange())
			{
				default:
					text = null;
					break;
				case 1:
				case 2:
					text = "RSA";
					break;
				case 3:
				case 4:
				case 13:
				case 14:
					text = "DH";
					break;
				case 5:
				case 6:
				case 7:
				case 8:
				case 11:
				case 12:
					text = "DH Ephemeral";
					break;
				case 9:
				case 10:
				case 15:
					text = "DH Anonymous";
					break;
			}
			return text;
		}

		/// <summary>
		/// An empty or null iv leaves the cipher's current IV unchanged; only the key is always
		/// set. Because GetEncryptor and GetDecryptor cache their transforms, this should run
		/// before their first call so the transforms are built from the intended key.
		/// </summary>
		internal void InitCipher(byte[] key, byte[] iv)
		{
			if (iv != null && iv.Length > 0)
			{
				CryptoHelper.SetIV(cipher, iv);
			}
			CryptoHelper.SetKey(cipher, key);
		}

		internal byte[] GetCipherIv()
		{
			return CryptoHelper.GetKey(cipher);
		}

		/// <summary>
		/// Keys the hasher first and then keeps the same array reference. GetMacKey returns that
		/// array, not a copy.
		/// </summary>
		internal void SetMacKey(byte[] data)
		{
			CryptoHelper.SetHashKey(hasher, data);
			macKey = data;
		}

		/// <summary>
		/// Stores the reference without copying, and GetNonce hands back that same array.
		/// </summary>
		internal void SetNonce(byte[] value)
		{
			nonce = value;
		}

		internal byte[] GetNonce()
		{
			return nonce;
		}

		/// <summary>
		/// Gives 16 for AEAD ciphers and 0 for all others.
		/// </summary>
		internal int GetRecordIvLength()
		{
			return IsAead()?16:0;
		}

		internal byte[] GetMacKey()
		{
			return macKey;
		}

		/// <summary>
		/// True when CryptoHelper.CreateSymmetric produced a PlainCipher. Before Initialize the
		/// field is null and the is test yields false.
		/// </summary>
		internal bool IsPlainCipher()
		{
			return cipher is PlainCipher;
		}

		/// <summary>
		/// Initialize, ProcessAeadRecord, Encrypt, Decrypt and GetRecordIvLength all branch on
		/// this. Like IsPlainCipher, it yields false before Initialize.
		/// </summary>
		internal bool IsAead()
		{
			return cipher is AeadAlgorithmBase;
		}

		/// <summary>
		/// Creates the encryptor once and returns the same object on every later call, so state
		/// kept inside the transform carries across records.
		/// </summary>
		internal System.Security.Cryptography.ICryptoTransform GetEncryptor()
		{
			if (encryptor == null)
			{
				encryptor = cipher.CreateEncryptor();
			}
			return encryptor;
		}

		/// <summary>
		/// Creates the decryptor once and reuses it in the same way as GetEncryptor.
		/// </summary>
		internal System.Security.Cryptography.ICryptoTransform GetDecryptor()
		{
			if (decryptor == null)
			{
				decryptor = cipher.CreateDecryptor();
			}
			return decryptor;
		}

		/// <summary>
		/// HashId 1 gets the 48-byte table. Every other id, including 3 and 4, gets the 40-byte
		/// table.
		/// </summary>
		internal byte[] GetInnerPad()
		{
			if (hashId == 1)
			{
				return md5InnerPad;
			}
			return sha1InnerPad;
		}

		/// <summary>
		/// Chooses the outer pad by the same rule as GetInnerPad.
		/// </summary>
		internal byte[] GetOuterPad()
		{
			if (hashId == 1)
			{
				return md5OuterPad;
			}

			return sha1OuterPad;
		}

		/// <summary>
		/// Id 5 has a name here but no case in CreateHasherFor, so a suite with hashId 5 would end
		/// up with a null hasher.
		/// </summary>
		internal string GetHashName()
		{
			switch (hashId)
			{
				default:
					return null;
				case 1:
					return "MD5";
				case 2:
					return "SHA1";
				case 3:
					return "SHA256";
				case 4:
					return "SHA384";
				case 5:
					return "SHA512";
			}
		}

		internal int GetHashId()
		{
			return hashId;
		}

		/// <summary>
		/// Uses the hasher keyed by SetMacKey. On an instance that has not been initialized, hasher
		/// is null and the call throws NullReferenceException.
		/// </summary>
		internal byte[] ComputeHash(byte[] value)
		{
			return hasher.ComputeHash(value);
		}

		/// <summary>
		/// Does nothing for non-AEAD ciphers. A non-empty clientRandom sends the three arrays to
		/// the decryptor's jc; otherwise the encryptor's jj receives keyBlock, serverRandom and
		/// 128. Both calls go to the cached transforms, which creates them if needed.
		/// </summary>
		internal void ProcessAeadRecord(byte[] keyBlock, byte[] serverRandom, byte[] clientRandom)
		{
			if (IsAead() == false)
			{
				return;
			}
			if (clientRandom != null && clientRandom.Length > 0)
			{
				((DecryptorBase) GetDecryptor()).jc(keyBlock, serverRandom, clientRandom);
			}
			else
			{
				((EncryptorBase) GetEncryptor()).jj(keyBlock, serverRandom, 128);
			}
		}

		/// <summary>
		/// Runs the whole input through one TransformBlock call. For non-AEAD ciphers the result is
		/// the input array itself, now holding the transformed bytes.
		/// </summary>
		internal byte[] Encrypt(byte[] value)
		{
			System.Security.Cryptography.ICryptoTransform transform = GetEncryptor();
			byte[] obj = value;
			// The output buffer is value itself, so the caller's array receives the transformed
			// bytes in place.
			int written = transform.TransformBlock(value, 0, value.Length, obj, 0);
			if (IsAead())
			{
				// For AEAD, an empty final block flushes the transform. The result is the
				// transformed bytes, then the final-block output, then the bytes from
				// ICipherStream.GetKeyBytes(), joined in that order into a new array.
				byte[] values = transform.TransformFinalBlock(SessionBase.EmptyBytes, 0, 0);
				obj = TlsProtocolUtilities.ConcatenateThree(obj, values, ((ICipherStream)transform).GetKeyBytes());
			}
			return obj;
		}

		/// <summary>
		/// Mirrors Encrypt with the cached decryptor, again writing the output into value in place.
		/// </summary>
		internal byte[] Decrypt(byte[] value)
		{
			System.Security.Cryptography.ICryptoTransform transform = GetDecryptor();
			byte[] obj= value;
			int written = transform.TransformBlock(value, 0, value.Length, obj, 0);
			if (IsAead()) {
				// For AEAD, the output of an empty final block is appended after the transformed
				// bytes. Unlike Encrypt, nothing from ICipherStream is added.
				byte[] values = transform.TransformFinalBlock(SessionBase.EmptyBytes, 0, 0);
				obj = TlsProtocolUtilities.Concatenate(obj, values);
			}
			return obj;
		}

		internal int GetCode()
		{
			return code;
		}

		/// <summary>
		/// Key-exchange ids 9, 10 and 15.
		/// </summary>
		internal bool IsAnonymous()
		{
			return keyExchange == 9 || keyExchange == 10 || keyExchange == 15;
		}

		/// <summary>
		/// Covers ids 1, 2, 4, 7, 8, 12 and 14. These include the ephemeral RSA ids 7 and 12 and
		/// the static ECDH id 14, so this check does not follow the family names from
		/// GetKeyExchangeName.
		/// </summary>
		internal bool IsRsaKeyExchange()
		{
			return keyExchange == 1 || keyExchange == 2 || keyExchange == 4 || keyExchange == 7 || keyExchange == 8 || keyExchange == 14 || keyExchange == 12;
		}

		/// <summary>
		/// Only ids 3, 5 and 6 count. The ephemeral ids 7 and 8 go to IsRsaKeyExchange instead.
		/// </summary>
		internal bool IsDhKeyExchange()
		{
			return keyExchange == 3 || keyExchange == 5 || keyExchange == 6;
		}

		/// <summary>
		/// Ids 2, 6, 8 and 10. They set IvSize's special case and are filtered out when allowExport
		/// is false.
		/// </summary>
		internal bool IsExportCipher()
		{
			return keyExchange == 2 || keyExchange == 8 || keyExchange == 6 || keyExchange == 10;
		}

		/// <summary>
		/// Combines ids 11 and 12 from IsEcdhEphemeral with ids 13, 14 and 15 from IsEcdhStatic.
		/// </summary>
		internal bool IsEcdhFamily()
		{
			return IsEcdhEphemeral() || IsEcdhStatic();
		}

		/// <summary>
		/// Ids 13, 14 and 15. For these, SelectSuite also needs the certificate's own curve to have
		/// been offered.
		/// </summary>
		internal bool IsEcdhStatic()
		{
			return keyExchange == 13 || keyExchange == 14 || keyExchange == 15;
		}

		/// <summary>
		/// Ids 11 and 12. For these, SelectSuite needs only some offered curve that passes
		/// IsSecpCurve.
		/// </summary>
		internal bool IsEcdhEphemeral()
		{
			return keyExchange == 11 || keyExchange == 12;
		}

		/// <summary>
		/// True when value contains the upper-cased name anywhere. value itself is not upper-cased,
		/// so lower-case text never matches. A longer name also contains a shorter one:
		/// "TLS_RSA_WITH_AES_128_CBC_SHA256" matches both that suite and
		/// TLS_RSA_WITH_AES_128_CBC_SHA.
		/// </summary>
		internal bool MatchesName(string value)
		{
			return value.IndexOf(name.ToUpper()) >= 0;
		}

		/// <summary>
		/// Only version 771, or a version that IsTls13Version accepts after masking to 16 bits,
		/// returns the stored priority. Any other version returns 0. For example,
		/// TlsRsaWithAes256GcmSha384 gives 2 for 771 and 0 for 769.
		/// </summary>
		internal int GetPriorityFor(int version)
		{
			if (version == 771 || TlsSecurityContext.IsTls13Version((short) (version & 65535 /* 0xFFFF */)))
			{
				return priority;
			}

			return 0;
		}

		internal int GetVerifyLength()
		{
			return verifyLength;
		}

		/// <summary>
		/// Scans registeredSuites in declaration order and returns the code of the first suite for
		/// which ByteUtils.S(name, str) is true, or -1 when none is.
		/// </summary>
		public static int FindCodeByName(string str)
		{
			int i = 0;
			while (i < registeredSuites.C())
			{
				if (ByteUtils.S((registeredSuites.f(i) as CipherSuite).name, str))
				{
					return (registeredSuites.f(i) as CipherSuite).code;
				}
				i++;
			}

			return -1;
		}

		/// <summary>
		/// Returns suite codes in order, with no duplicates removed. Without "*" in value, only the
		/// names listed in it are used, in the order given. Then export suites are filtered out
		/// unless allowExport is set, followed by the version filters. The result can be empty.
		/// </summary>
		public static int[] GetCodeSelection(string value, int maxVersion, bool allowExport, int protocol)
		{
			NodeList selected = new NodeList();
			for (int j=0;j<registeredSuites.C();j++)
			{
				selected.Add(registeredSuites.f(j));
			}

			// Any "*" anywhere keeps every registered suite in declaration order and ignores the
			// rest of the text. Otherwise the full list is replaced by the requested names.
			if (value.IndexOf("*") == -1)
			{
				// Entries must equal a suite name exactly, including case, because FindByName uses
				// Equals. Unknown entries are skipped silently, and a name listed twice yields its
				// code twice.
				string[] strs = ByteUtils.y(value, ";", true);
				selected = new NodeList();
				for (int k=0;k<strs.Length;k++)
				{
					CipherSuite suite = FindByName(strs[k]);
					if (suite == null)
					{
						continue;
					}
					selected.Add(suite);
				}
			}

			// Copies into a new list instead of removing in place, which keeps the order of the
			// remaining suites.
			if (allowExport == false)
			{
				NodeList all = selected;
				selected = new NodeList();
				for (int l=0;l<all.C(); l++)
				{
					CipherSuite suite = (CipherSuite)all.f(l);
					if (suite.IsExportCipher())
					{
						continue;
					}
					selected.Add(suite);
				}
			}

			// Walks backwards so that removing index m with q never shifts an element that is
			// still to be visited.
			for (int m= (selected.C()-1);  m>=0; m--)
			{
				CipherSuite suite = (CipherSuite)selected.f(m);
				// Example: with maxVersion 771, the 772 suites are dropped, while suites at 768,
				// 769 and 771 stay.
				if (suite.version > maxVersion)
				{
					selected.q(m);
				}
                else if (protocol == 0x3000)
                {
                    // With protocol 0x3000, only suites at version 0x0304 (772) or above survive.
                    // The eight-argument suites at 768 and the others at 769 or 771 are all
                    // removed.
                    if (suite.version < 0x0304)
                    {
                        selected.q(m);
                    }
                }
			}
			// Copies the surviving codes into an array that keeps the list order.
			int[] codes = new int[selected.C()];
			for (int n=0;n<codes.Length; n++)
			{
				codes[n] = ((CipherSuite)selected.f(n)).code;
			}
			return codes;
		}


		/// <summary>
		/// Returns null for an unregistered code. Otherwise it returns a fresh initialized copy, so
		/// keys and transforms set by one caller never reach the shared registered instance. This
		/// can throw CryptographicException from Initialize.
		/// </summary>
		public static CipherSuite GetByCode(int id)
		{
			CipherSuite registered = (CipherSuite)suitesByCode[id];
			CipherSuite result = registered;
			if (registered != null)
			{
				result = result.Clone();
			}
			return result;
		}

		/// <summary>
		/// Picks the first id in ids, in the caller's order, that survives the filters for export,
		/// name, anonymity, certificate type and curve. It returns the registered instance itself,
		/// not a clone, or null when nothing fits.
		/// </summary>
		public static CipherSuite SelectSuite(int[] ids, CertificateInfo certificate, NodeList curves, string v, bool requireCertificate, bool allowExport, bool allowTls13)
		{
			// A "*" anywhere in v turns off the MatchesName filter. Otherwise each suite's
			// upper-cased name must occur somewhere in v.
			bool flag = v.IndexOf("*") >= 0;
			NodeList candidates = new NodeList();
			int certificateCurve = -1;
			// A curve id is derived only when certificate.tk() returns 3. Otherwise
			// certificateCurve stays -1, and the curve loop below sets hasCertificateCurve only if
			// an offered value equals -1.
			if (certificate != null && certificate.tk() == 3)
			{
				certificateCurve = EcdhAgreement.ToInternalCurveId(((KeyBlob)CertificateKeyConverter.ExtractEcKeyParameters(certificate)).bri);
			}

			bool hasSecpCurve = false;
			bool hasCertificateCurve = false;
			// With curves null or empty, both flags stay false. ECDH suites then never pass the
			// tk() == 3 branch below.
			if (curves!=null && curves.C()>0)
			{
				for (int l=0; l< curves.C(); l++)
				{
					// Each element is unboxed to int, so the list must hold boxed int values; any
					// other type throws InvalidCastException.
					int k = (int) curves.f(l);
					if (TlsHandshakeProtocol.IsSecpCurve(k))
					{
						hasSecpCurve = true;
					}

					if (k == certificateCurve)
					{
						hasCertificateCurve = true;
					}
				}
			}

			// Keeps the caller's order, so earlier ids win. For example, ids {0x0035, 0x002F} with
			// an RSA certificate return 0x0035.
			for (int j= 0; j<ids.Length;j++)
			{
				// Unregistered codes are skipped without error.
				CipherSuite suite = (CipherSuite)suitesByCode[ids[j]];
				if (suite == null)
				{
					continue;
				}

				if (!allowExport && suite.IsExportCipher())
				{
					continue;
				}

				if (!flag && suite.MatchesName(v)==false)
				{
					continue;
				}

				// When requireCertificate is false, anonymous suites are accepted even with a null
				// certificate. When it is true, they fall through and must pass the certificate
				// checks below.
				if (suite.IsAnonymous() && !requireCertificate)
				{
					candidates.Add(suite);
					continue;
				}

				// Every remaining branch reads the certificate, so without one only anonymous
				// suites can be chosen.
				if (certificate == null)
				{
					continue;
				}

				// A suite at version 772 is accepted for any certificate type when allowTls13 is
				// set. Otherwise it falls through, and since its key-exchange id 0 fails every
				// family check, it is dropped.
				if (allowTls13 && suite.version == 772)
				{
					candidates.Add(suite);
				}
				else if (certificate.tk() == 1 && suite.IsRsaKeyExchange())
				{
					candidates.Add(suite);
				}
				else if (certificate.tk() == 2 && suite.IsDhKeyExchange())
				{
					candidates.Add(suite);
				}
				else if (certificate.tk() == 3 && suite.IsEcdhFamily() && hasSecpCurve)
				{
					// An ephemeral ECDH suite needs only the secp flag. A static ECDH suite is
					// also skipped unless the certificate's own curve was among those offered.
					if (!(suite.IsEcdhStatic() && !hasCertificateCurve))
					{
						candidates.Add(suite);
					}
				}
			}

			// Only the first candidate is used, so the list serves just to record that a match was
			// found.
			if (candidates.C() > 0)
			{
				return (CipherSuite)candidates.f(0);
			}
			return null;
		}

		/// <summary>
		/// Formats the name followed by the code, which ByteUtils.a renders with arguments 2 and
		/// false inside "(0x" and ")".
		/// </summary>
		public override string ToString()
		{
			return name + " (0x" + ByteUtils.a((long)code, 2, false) + ")";
		}

		/// <summary>
		/// Builds an unregistered copy (install = false) from the stored values, rebuilding the
		/// strength as keyBytes * 8. The copy gets the default version 768, not this instance's
		/// version, and none of the keys, transforms or nonce set on this instance. Initialize then
		/// gives it its own cipher and hasher.
		/// </summary>
		internal CipherSuite Clone()
		{
			CipherSuite copy = new CipherSuite(name, code, keyExchange, hashId, cipherName, keyBytes * 8, priority, verifyLength, false);
			copy.Initialize();
			return copy;
		}

		/// <summary>
		/// Creates a new, unkeyed hasher on each call; it does not touch the hasher field.
		/// </summary>
		public KeyedHashBase CreateHasher()
		{
			return CreateHasherFor(hashId);
		}

		/// <summary>
		/// Only ids 1 to 4 produce a hasher, and every other id yields null. Callers that use the
		/// result right away then throw NullReferenceException, which Prf wraps in AuthException.
		/// </summary>
		private static KeyedHashBase CreateHasherFor(int type)
		{
			switch (type)
			{
				default:
					return null;
				case 1:
					return new HmacMd52();
				case 2:
					return new ThirdKeyedHash();
				case 3:
					return new FirstKeyedHash();
				case 4:
					return new SecondKeyedHash();
			}
		}

		/// <summary>
		/// Linear scan with exact, case-sensitive Equals against each registered name. It returns
		/// the registered instance, or null when nothing matches.
		/// </summary>
		private static CipherSuite FindByName(string suiteId)
		{
			for (int j = 0; j < registeredSuites.C(); j++)
			{
				CipherSuite suite = (registeredSuites.f(j) as CipherSuite);
				if (suiteId.Equals(suite.name))
				{
					return suite;
				}
			}
			return null;
		}

		/// <summary>
		/// Creates a new hasher of the given type, keys it with secret through n, and hashes value
		/// once. It does not use any suite's instance state.
		/// </summary>
		internal static byte[] ComputeHmac(int type, byte[] secret, byte[] value)
		{
			KeyedHashBase keyedHash = CreateHasherFor(type);
			keyedHash.n(secret); 
			byte[] values = keyedHash.ComputeHash(value);
			return values;
		}

		/// <summary>
		/// Expands secret into length bytes. Block i is the keyed hash of the previous block, then
		/// the seed, then the byte i &amp; 0xFF, and the first block has no previous part. Example
		/// with a 32-byte hash and length 40: block 1 gives 32 bytes, block 2 brings the total to
		/// 64, the loop stops, and Slice keeps the first 40.
		/// </summary>
		public static byte[] Prf(int type, byte[] secret, byte[] seed, int length)
		{
			byte[] values;
			try
			{
				KeyedHashBase keyedHash = CreateHasherFor(type);
				int iterations = length;
				// The loop limit is the larger of length and the hash size in bytes. Each pass
				// adds a whole hash, so the break below always ends the loop long before this
				// limit.
				if (CryptoHelper.GetHashSize(keyedHash) / 8 > iterations)
				{
					iterations = CryptoHelper.GetHashSize(keyedHash) / 8;
				}
				// A length of zero or less becomes the hash size, because in that case iterations
				// equals the hash size. The result is then exactly one block.
				if (length <= 0)
				{
					length = iterations;
				}
				ByteBuilder output = new ByteBuilder();
				byte[] bytes = new byte[0];
				for (int index = 1; index <= iterations; ++index)
				{
					// A new hasher is created and keyed on each pass, so no state carries over
					// between blocks except the previous hash value.
					keyedHash = CreateHasherFor(type);
					keyedHash.n(secret);
					ByteBuilder block = new ByteBuilder(bytes);
					block.AppendBytes(seed);
					// Only the low byte of the counter goes in, so it would wrap after 255 blocks.
					block.AppendByte((byte)(index & (int)byte.MaxValue));
					byte[] hash = keyedHash.ComputeHash(block.ToArray());
					output.AppendBytes(hash);
					// Stops as soon as enough bytes exist. The last block can overshoot, and Slice
					// trims the excess.
					if (output.Length() >= length)
					{
						break;
					}
					bytes = hash;
				}

				values = output.Slice(0, length);
			}
			catch(System.Exception ex)
			{
				// Any failure, including a type with no hasher, is rethrown as AuthException
				// wrapping the original exception.
				throw new AuthException(ex);
			}
			return values;
		}

		/// <summary>
		/// Lays out the seed as: length written by WriteInt16, one byte for the combined prefix and
		/// label length, the prefix, the label, one byte for the context length, then the context.
		/// Example: a 6-byte prefix, a 3-byte label and an empty context give
		/// [length][9][prefix][label][0]. All three arrays must be non-null.
		/// </summary>
		public static byte[] BuildPrfSeed(byte[] label, int length, byte[] context, byte[] prefix)
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.WriteInt16(length);
			buffer.WriteByte(prefix.Length + label.Length);
			buffer.WriteBytes(prefix);
			buffer.WriteBytes(label);
			buffer.WriteByte(context.Length);
			buffer.WriteBytes(context);
			return buffer.ToArray();
		}

		/// <summary>
		/// Builds the seed with the same length that Prf then produces, so the length recorded in
		/// the seed always matches the output size.
		/// </summary>
		public static byte[] ComputeSeededPrf(int type, byte[] secret, byte[] label, byte[] context, int length, byte[] prefix)
		{
			byte[] seed = BuildPrfSeed(label, length, context, prefix);
			byte[] values = Prf(type, secret, seed, length);
			return values;
		}

		/// <summary>
		/// Uses the hash size in bytes of the chosen hasher as the output length. For a 256-bit
		/// hash that is 32 bytes.
		/// </summary>
		public static byte[] ComputeFinalPrf(int type, byte[] secret, byte[] label, byte[] context, byte[] prefix)
		{
			byte[] result = ComputeSeededPrf(type, secret, label, context, CryptoHelper.GetHashSize(CreateHasherFor(type))/8, prefix);
			return result;
		}

		/// <summary>
		/// True for codes 0xC001–0xC019 and 0xC023–0xC032, both ends included. 0xC01A–0xC022 and
		/// anything above 0xC032 return false, even though the name table lists more 0xC0xx codes.
		/// </summary>
		public static bool IsEcdheSuiteCode(int i)
		{
			if ((i >= 0xc001 && i <= 0xc019) || (i >= 0xc023 && i <= 0xc032))
			{
				return true; 
			}
			return false; 
		}

		/// <summary>
		/// Stops at the first matching code. Elements are unboxed to int, so the list must hold
		/// boxed int values; an empty list returns false.
		/// </summary>
		public static bool ContainsEcdheSuite(NodeList codes)
		{
			for (int j=0; j< codes.C(); j++)
			{
				if (IsEcdheSuiteCode((int) (codes.f(j)))) 
				{
					return true; 
				}
			}
			return false; 
		}
	}

}
