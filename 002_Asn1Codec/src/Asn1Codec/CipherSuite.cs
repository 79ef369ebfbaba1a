/*
 * Models TLS cipher suites as objects that each pair a symmetric cipher, an HMAC and a
 * key-exchange code. It registers a fixed set of suites in static tables and provides selection,
 * filtering and key-derivation helpers. Each static suite field at the end of the class runs the
 * constructor, which records the suite by id in suitesById and, for two-byte ids, appends it to
 * suiteList in declaration order. Lookups by id return an initialized clone, so per-connection
 * cipher, HMAC and cached transforms live on the clone while the registered instances stay shared.
 * A connection then sets keys, gets transforms lazily and encrypts or decrypts through
 * EncryptBlocks and DecryptBlocks, while static helpers build a length-prefixed seed and expand a
 * key with chained HMAC blocks.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Holds both the per-instance suite description and the shared registries; instances built
    /// with the register flag false, as CloneSuite builds them, never enter the registries.
    /// </summary>
    internal sealed class CipherSuite
    {
        /// <summary>
        /// GetBlockSizeBytes returns 12 for the first three of these ids and the cipher key size in
        /// bytes for any other id, these last two included.
        /// </summary>
        internal const int Tls13Aes128GcmSha256Id = 0x1301;
        internal const int Tls13Aes256GcmSha384Id = 0x1302;
        internal const int Tls13ChaCha20Poly1305Id = 0x1303;
        internal const int Tls13Aes256GcmSha384AltId = 0x1304;
        internal const int Tls13Aes128GcmSha256AltId = 0x1305;

        /// <summary>
        /// Key-exchange codes stored in keyExchange. The Is* predicates group them by number:
        /// IsRsaKeyExchange takes 2, 6, 8, 10; IsDheKeyExchange 9, 10, 15; IsEcdhKeyExchange 13,
        /// 14, 15; IsDhRsaKeyExchange 11, 12; IsEcdheKeyExchange 3, 5, 6; IsDhAnonKeyExchange 1, 2,
        /// 4, 7, 8, 12, 14. The suites with ids 0x1301 to 0x1303 use 0, which no predicate accepts
        /// and GetKeyExchangeName maps to null.
        /// </summary>
        public const int KeyExchangeNull = 0;

        public const int KeyExchangeRsa = 1;
        public const int KeyExchangeDhDss = 2;
        public const int KeyExchangeDhRsa = 3;
        public const int KeyExchangeDheDss = 4;
        public const int KeyExchangeDssEphemeral = 5;
        public const int KeyExchangeDssEphemeralExport = 6;
        public const int KeyExchangeDheRsa = 7;
        public const int KeyExchangeDhAnon = 8;
        public const int KeyExchangeAnon = 9;
        public const int KeyExchangeAnonExport = 10;
        public const int KeyExchangeEcdheEcdsa = 11;
        public const int KeyExchangeEcdheRsa = 12;
        public const int KeyExchangeEcdhEcdsa = 13;
        public const int KeyExchangeEcdhRsa = 14;

        public const int KeyExchangeEcdhe = 15;

        /// <summary>
        /// Hash ids stored in state.mode. CreateHmacForHash builds an HMAC only for 1 to 4, so 0
        /// and HashSha512 leave a suite without an HMAC, although GetHashName still names 5.
        /// </summary>
        public const int HashNone = 0; //none

        public const int HashMd5 = 1; //md5
        public const int HashSha1 = 2; //sha

        public const int HashSha256 = 3; //sha256
        public const int HashSha384 = 4; //sha384

        public const int HashSha512 = 0x05;
        /// <summary>
        /// The value 12 serves several roles: it is the protocolFlags argument of most registered
        /// suites, a key-exchange code in IsDhAnonKeyExchange and IsDhRsaKeyExchange, and
        /// GetBlockSizeBytes' result for three ids.
        /// </summary>
        public const int CipherTypeStream = 0x0c;

        public const int CipherModeBlock = 0x01;
        public const int CipherModeAead = 0x02;
        public const int CipherModeCcm = 0x04;
        public const int CipherModeGcm = 0x08;
        /// <summary>
        /// Value 16 is what GetVerifyFlags reports for AEAD ciphers and the non-DES length that
        /// GetAuthTagLength gives suites with RSA-coded key exchange.
        /// </summary>
        public const int CipherFlagsDefault = 0x10;

        /// <summary>
        /// Id as registered; it is also the key in suitesById and the value FilterSuites,
        /// FindSuiteIndexByName and GetSuiteId return.
        /// </summary>
        private int suiteId;
        /// <summary>
        /// One of the key-exchange codes above, tested by the Is* predicates and
        /// GetKeyExchangeName.
        /// </summary>
        private int keyExchange;
        /// <summary>
        /// Eighth constructor argument; only GetProtocolFlags reads it, and CloneSuite copies it.
        /// </summary>
        private int protocolFlags;

        /// <summary>
        /// Created by InitializeCipher from state.mode; null when the hash id has no HMAC mapping.
        /// Must be keyed through SetHashKey before ComputeHmac gives a keyed result.
        /// </summary>
        private HmacAlgorithmBase hmac; //HMAC
        /// <summary>
        /// Set only by InitializeCipher. Clones from GetSuiteById have it, while a registered
        /// instance has it only if InitializeCipher was called on it; the key-size, type-test and
        /// transform members all read it.
        /// </summary>
        private SymmetricAlgorithm cipher;

        /// <summary>
        /// Built on the first GetEncryptor call and reused afterwards, so any internal state it
        /// keeps carries across records on the same instance.
        /// </summary>
        private ICryptoTransform encryptor;

        /// <summary>
        /// Per-suite data: keyText is the suite name, ivText the cipher algorithm name, mode the
        /// hash id, blockSize the key length in bytes, padding and offset the constructor values,
        /// buffer and output stored key arrays, and transform the cached decryptor.
        /// </summary>
        private CipherUtilityBase.ParseState state;

        /// <summary>
        /// Reads only the name table, so it also names ids that have no CipherSuite object; e.g.
        /// 0x1301 yields "TLS_AES_128_GCM_SHA256 (0x1301)". A missing or empty entry falls back to
        /// generated text.
        /// </summary>
        internal static string GetSuiteName(int q)
        {
            object ac = (string)SocketHelper.GetItem(suiteNames, q);
            object ad;
            bool af = BufferHelper.IsNullOrEmpty(ac as string);
            if (af)
            {
                // Fallback text is "Unknown (" followed by the id and ")", so every id yields a
                // non-empty string.
                ac = MessageFormatter2.Concat<object, object, object>("Unknown (", q, ")", 'L', 'E');
            }
            ad = (string)ac;
            return (string)ad;
        }

        /// <summary>
        /// Builds the id-to-name table used by GetSuiteName, covering many more ids than have
        /// CipherSuite objects. Keys are plain ints whose hex form matches the code shown in each
        /// name; a later SetItem on the same key would replace an earlier entry.
        /// </summary>
        internal static Hashtable BuildCipherNameTable()
        {
            Hashtable t = new Hashtable();
            SocketHelper.SetItem(t, 1, "TLS_RSA_WITH_NULL_MD5 (0x0001)");
            SocketHelper.SetItem(t, 2, "TLS_RSA_WITH_NULL_SHA (0x0002)");
            SocketHelper.SetItem(t, 3, "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)");
            SocketHelper.SetItem(t, 4, "TLS_RSA_WITH_RC4_128_MD5 (0x0004)");
            SocketHelper.SetItem(t, 5, "TLS_RSA_WITH_RC4_128_SHA (0x0005)");
            SocketHelper.SetItem(t, 6, "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)");
            SocketHelper.SetItem(t, 7, "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)");
            SocketHelper.SetItem(t, 8, "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)");
            SocketHelper.SetItem(t, 9, "TLS_RSA_WITH_DES_CBC_SHA (0x0009)");
            SocketHelper.SetItem(t, 10, "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)");
            SocketHelper.SetItem(t, 11, "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)");
            SocketHelper.SetItem(t, 12, "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)");
            SocketHelper.SetItem(t, 13, "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)");
            SocketHelper.SetItem(t, 14, "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)");
            SocketHelper.SetItem(t, 15, "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)");
            SocketHelper.SetItem(t, 16, "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)");
            SocketHelper.SetItem(t, 17, "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)");
            SocketHelper.SetItem(t, 18, "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)");
            SocketHelper.SetItem(t, 19, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)");
            SocketHelper.SetItem(t, 20, "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)");
            SocketHelper.SetItem(t, 21, "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)");
            SocketHelper.SetItem(t, 22, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)");
            SocketHelper.SetItem(t, 23, "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)");
            SocketHelper.SetItem(t, 24, "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)");
            SocketHelper.SetItem(t, 25, "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)");
            SocketHelper.SetItem(t, 26, "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)");
            SocketHelper.SetItem(t, 27, "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)");
            SocketHelper.SetItem(t, 28, "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)");
            SocketHelper.SetItem(t, 29, "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)");
            SocketHelper.SetItem(t, 30, "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)");
            SocketHelper.SetItem(t, 31, "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)");
            SocketHelper.SetItem(t, 32, "TLS_KRB5_WITH_RC4_128_SHA (0x0020)");
            SocketHelper.SetItem(t, 33, "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)");
            SocketHelper.SetItem(t, 34, "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)");
            SocketHelper.SetItem(t, 35, "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)");
            SocketHelper.SetItem(t, 36, "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)");
            SocketHelper.SetItem(t, 37, "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)");
            SocketHelper.SetItem(t, 38, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)");
            SocketHelper.SetItem(t, 39, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)");
            SocketHelper.SetItem(t, 40, "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)");
            SocketHelper.SetItem(t, 41, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)");
            SocketHelper.SetItem(t, 42, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)");
            SocketHelper.SetItem(t, 43, "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)");
            SocketHelper.SetItem(t, 44, "TLS_PSK_WITH_NULL_SHA (0x002c)");
            SocketHelper.SetItem(t, 45, "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)");
            SocketHelper.SetItem(t, 46, "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)");
            SocketHelper.SetItem(t, 47, "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)");
            SocketHelper.SetItem(t, 48, "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)");
            SocketHelper.SetItem(t, 49, "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)");
            SocketHelper.SetItem(t, 50, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)");
            SocketHelper.SetItem(t, 51, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)");
            SocketHelper.SetItem(t, 52, "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)");
            SocketHelper.SetItem(t, 53, "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)");
            SocketHelper.SetItem(t, 54, "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)");
            SocketHelper.SetItem(t, 55, "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)");
            SocketHelper.SetItem(t, 56, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)");
            SocketHelper.SetItem(t, 57, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)");
            SocketHelper.SetItem(t, 58, "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)");
            SocketHelper.SetItem(t, 59, "TLS_RSA_WITH_NULL_SHA256 (0x003b)");
            SocketHelper.SetItem(t, 60, "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)");
            SocketHelper.SetItem(t, 61, "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)");
            SocketHelper.SetItem(t, 62, "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)");
            SocketHelper.SetItem(t, 63, "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)");
            SocketHelper.SetItem(t, 64, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)");
            SocketHelper.SetItem(t, 65, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)");
            SocketHelper.SetItem(t, 66, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)");
            SocketHelper.SetItem(t, 67, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)");
            SocketHelper.SetItem(t, 68, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)");
            SocketHelper.SetItem(t, 69, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)");
            SocketHelper.SetItem(t, 70, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)");
            SocketHelper.SetItem(t, 96, "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)");
            SocketHelper.SetItem(t, 97, "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)");
            SocketHelper.SetItem(t, 98, "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)");
            SocketHelper.SetItem(t, 99, "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)");
            SocketHelper.SetItem(t, 100, "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)");
            SocketHelper.SetItem(t, 101, "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)");
            SocketHelper.SetItem(t, 102, "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)");
            SocketHelper.SetItem(t, 103, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)");
            SocketHelper.SetItem(t, 104, "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)");
            SocketHelper.SetItem(t, 105, "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)");
            SocketHelper.SetItem(t, 106, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)");
            SocketHelper.SetItem(t, 107, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)");
            SocketHelper.SetItem(t, 108, "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)");
            SocketHelper.SetItem(t, 109, "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)");
            SocketHelper.SetItem(t, 128, "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)");
            SocketHelper.SetItem(t, 129, "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)");
            SocketHelper.SetItem(t, 130, "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)");
            SocketHelper.SetItem(t, 131, "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)");
            SocketHelper.SetItem(t, 132, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)");
            SocketHelper.SetItem(t, 133, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)");
            SocketHelper.SetItem(t, 134, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)");
            SocketHelper.SetItem(t, 135, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)");
            SocketHelper.SetItem(t, 136, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)");
            SocketHelper.SetItem(t, 137, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)");
            SocketHelper.SetItem(t, 138, "TLS_PSK_WITH_RC4_128_SHA (0x008a)");
            SocketHelper.SetItem(t, 139, "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)");
            SocketHelper.SetItem(t, 140, "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)");
            SocketHelper.SetItem(t, 141, "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)");
            SocketHelper.SetItem(t, 142, "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)");
            SocketHelper.SetItem(t, 143, "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)");
            SocketHelper.SetItem(t, 144, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)");
            SocketHelper.SetItem(t, 145, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)");
            SocketHelper.SetItem(t, 146, "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)");
            SocketHelper.SetItem(t, 147, "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)");
            SocketHelper.SetItem(t, 148, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)");
            SocketHelper.SetItem(t, 149, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)");
            SocketHelper.SetItem(t, 150, "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)");
            SocketHelper.SetItem(t, 151, "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)");
            SocketHelper.SetItem(t, 152, "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)");
            SocketHelper.SetItem(t, 153, "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)");
            SocketHelper.SetItem(t, 154, "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)");
            SocketHelper.SetItem(t, 155, "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)");
            SocketHelper.SetItem(t, 156, "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)");
            SocketHelper.SetItem(t, 157, "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)");
            SocketHelper.SetItem(t, 158, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)");
            SocketHelper.SetItem(t, 159, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)");
            SocketHelper.SetItem(t, 160, "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)");
            SocketHelper.SetItem(t, 161, "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)");
            SocketHelper.SetItem(t, 162, "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)");
            SocketHelper.SetItem(t, 163, "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)");
            SocketHelper.SetItem(t, 164, "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)");
            SocketHelper.SetItem(t, 165, "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)");
            SocketHelper.SetItem(t, 166, "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)");
            SocketHelper.SetItem(t, 167, "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)");
            SocketHelper.SetItem(t, 168, "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)");
            SocketHelper.SetItem(t, 169, "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)");
            SocketHelper.SetItem(t, 170, "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)");
            SocketHelper.SetItem(t, 171, "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)");
            SocketHelper.SetItem(t, 172, "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)");
            SocketHelper.SetItem(t, 173, "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)");
            SocketHelper.SetItem(t, 174, "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)");
            SocketHelper.SetItem(t, 175, "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)");
            SocketHelper.SetItem(t, 176, "TLS_PSK_WITH_NULL_SHA256 (0x00b0)");
            SocketHelper.SetItem(t, 177, "TLS_PSK_WITH_NULL_SHA384 (0x00b1)");
            SocketHelper.SetItem(t, 178, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)");
            SocketHelper.SetItem(t, 179, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)");
            SocketHelper.SetItem(t, 180, "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)");
            SocketHelper.SetItem(t, 181, "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)");
            SocketHelper.SetItem(t, 182, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)");
            SocketHelper.SetItem(t, 183, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)");
            SocketHelper.SetItem(t, 184, "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)");
            SocketHelper.SetItem(t, 185, "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)");
            SocketHelper.SetItem(t, 186, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)");
            SocketHelper.SetItem(t, 187, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)");
            SocketHelper.SetItem(t, 188, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)");
            SocketHelper.SetItem(t, 189, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)");
            SocketHelper.SetItem(t, 190, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)");
            SocketHelper.SetItem(t, 191, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)");
            SocketHelper.SetItem(t, 192, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)");
            SocketHelper.SetItem(t, 193, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)");
            SocketHelper.SetItem(t, 194, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)");
            SocketHelper.SetItem(t, 195, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)");
            SocketHelper.SetItem(t, 196, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)");
            SocketHelper.SetItem(t, 197, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)");
            // Ids with high byte 0xc0 start here; 49153 is 0xc001. IsEcdheSuiteId tests two ranges
            // inside this block.
            SocketHelper.SetItem(t, 49153, "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)");
            SocketHelper.SetItem(t, 49154, "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)");
            SocketHelper.SetItem(t, 49155, "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)");
            SocketHelper.SetItem(t, 49156, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)");
            SocketHelper.SetItem(t, 49157, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)");
            SocketHelper.SetItem(t, 49158, "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)");
            SocketHelper.SetItem(t, 49159, "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)");
            SocketHelper.SetItem(t, 49160, "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)");
            SocketHelper.SetItem(t, 49161, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)");
            SocketHelper.SetItem(t, 49162, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)");
            SocketHelper.SetItem(t, 49163, "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)");
            SocketHelper.SetItem(t, 49164, "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)");
            SocketHelper.SetItem(t, 49165, "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)");
            SocketHelper.SetItem(t, 49166, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)");
            SocketHelper.SetItem(t, 49167, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)");
            SocketHelper.SetItem(t, 49168, "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)");
            SocketHelper.SetItem(t, 49169, "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)");
            SocketHelper.SetItem(t, 49170, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)");
            SocketHelper.SetItem(t, 49171, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)");
            SocketHelper.SetItem(t, 49172, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)");
            SocketHelper.SetItem(t, 49173, "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)");
            SocketHelper.SetItem(t, 49174, "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)");
            SocketHelper.SetItem(t, 49175, "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)");
            SocketHelper.SetItem(t, 49176, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)");
            SocketHelper.SetItem(t, 49177, "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)");
            SocketHelper.SetItem(t, 49178, "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)");
            SocketHelper.SetItem(t, 49179, "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)");
            SocketHelper.SetItem(t, 49180, "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)");
            SocketHelper.SetItem(t, 49181, "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)");
            SocketHelper.SetItem(t, 49182, "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)");
            SocketHelper.SetItem(t, 49183, "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)");
            SocketHelper.SetItem(t, 49184, "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)");
            SocketHelper.SetItem(t, 49185, "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)");
            SocketHelper.SetItem(t, 49186, "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)");
            SocketHelper.SetItem(t, 49187, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)");
            SocketHelper.SetItem(t, 49188, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)");
            SocketHelper.SetItem(t, 49189, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)");
            SocketHelper.SetItem(t, 49190, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)");
            SocketHelper.SetItem(t, 49191, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)");
            SocketHelper.SetItem(t, 49192, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)");
            SocketHelper.SetItem(t, 49193, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)");
            SocketHelper.SetItem(t, 49194, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)");
            SocketHelper.SetItem(t, 49195, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)");
            SocketHelper.SetItem(t, 49196, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)");
            SocketHelper.SetItem(t, 49197, "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)");
            SocketHelper.SetItem(t, 49198, "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)");
            SocketHelper.SetItem(t, 49199, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)");
            SocketHelper.SetItem(t, 49200, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)");
            SocketHelper.SetItem(t, 49201, "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)");
            SocketHelper.SetItem(t, 49202, "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)");
            SocketHelper.SetItem(t, 49203, "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)");
            SocketHelper.SetItem(t, 49204, "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)");
            SocketHelper.SetItem(t, 49205, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)");
            SocketHelper.SetItem(t, 49206, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)");
            SocketHelper.SetItem(t, 49207, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)");
            SocketHelper.SetItem(t, 49208, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)");
            SocketHelper.SetItem(t, 49209, "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)");
            SocketHelper.SetItem(t, 49210, "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)");
            SocketHelper.SetItem(t, 49211, "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)");
            SocketHelper.SetItem(t, 49212, "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)");
            SocketHelper.SetItem(t, 49213, "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)");
            SocketHelper.SetItem(t, 49214, "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)");
            SocketHelper.SetItem(t, 49215, "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)");
            SocketHelper.SetItem(t, 49216, "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)");
            SocketHelper.SetItem(t, 49217, "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)");
            SocketHelper.SetItem(t, 49218, "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)");
            SocketHelper.SetItem(t, 49219, "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)");
            SocketHelper.SetItem(t, 49220, "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)");
            SocketHelper.SetItem(t, 49221, "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)");
            SocketHelper.SetItem(t, 49222, "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)");
            SocketHelper.SetItem(t, 49223, "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)");
            SocketHelper.SetItem(t, 49224, "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)");
            SocketHelper.SetItem(t, 49225, "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)");
            SocketHelper.SetItem(t, 49226, "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)");
            SocketHelper.SetItem(t, 49227, "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)");
            SocketHelper.SetItem(t, 49228, "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)");
            SocketHelper.SetItem(t, 49229, "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)");
            SocketHelper.SetItem(t, 49230, "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)");
            SocketHelper.SetItem(t, 49231, "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)");
            SocketHelper.SetItem(t, 49232, "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)");
            SocketHelper.SetItem(t, 49233, "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)");
            SocketHelper.SetItem(t, 49234, "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)");
            SocketHelper.SetItem(t, 49235, "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)");
            SocketHelper.SetItem(t, 49236, "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)");
            SocketHelper.SetItem(t, 49237, "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)");
            SocketHelper.SetItem(t, 49238, "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)");
            SocketHelper.SetItem(t, 49239, "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)");
            SocketHelper.SetItem(t, 49240, "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)");
            SocketHelper.SetItem(t, 49241, "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)");
            SocketHelper.SetItem(t, 49242, "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)");
            SocketHelper.SetItem(t, 49243, "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)");
            SocketHelper.SetItem(t, 49244, "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)");
            SocketHelper.SetItem(t, 49245, "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)");
            SocketHelper.SetItem(t, 49246, "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)");
            SocketHelper.SetItem(t, 49247, "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)");
            SocketHelper.SetItem(t, 49248, "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)");
            SocketHelper.SetItem(t, 49249, "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)");
            SocketHelper.SetItem(t, 49250, "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)");
            SocketHelper.SetItem(t, 49251, "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)");
            SocketHelper.SetItem(t, 49252, "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)");
            SocketHelper.SetItem(t, 49253, "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)");
            SocketHelper.SetItem(t, 49254, "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)");
            SocketHelper.SetItem(t, 49255, "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)");
            SocketHelper.SetItem(t, 49256, "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)");
            SocketHelper.SetItem(t, 49257, "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)");
            SocketHelper.SetItem(t, 49258, "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)");
            SocketHelper.SetItem(t, 49259, "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)");
            SocketHelper.SetItem(t, 49260, "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)");
            SocketHelper.SetItem(t, 49261, "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)");
            SocketHelper.SetItem(t, 49262, "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)");
            SocketHelper.SetItem(t, 49263, "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)");
            SocketHelper.SetItem(t, 49264, "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)");
            SocketHelper.SetItem(t, 49265, "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)");
            SocketHelper.SetItem(t, 49266, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)");
            SocketHelper.SetItem(t, 49267, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)");
            SocketHelper.SetItem(t, 49268, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)");
            SocketHelper.SetItem(t, 49269, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)");
            SocketHelper.SetItem(t, 49270, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)");
            SocketHelper.SetItem(t, 49271, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)");
            SocketHelper.SetItem(t, 49272, "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)");
            SocketHelper.SetItem(t, 49273, "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)");
            SocketHelper.SetItem(t, 49274, "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)");
            SocketHelper.SetItem(t, 49275, "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)");
            SocketHelper.SetItem(t, 49276, "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)");
            SocketHelper.SetItem(t, 49277, "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)");
            SocketHelper.SetItem(t, 49278, "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)");
            SocketHelper.SetItem(t, 49279, "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)");
            SocketHelper.SetItem(t, 49280, "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)");
            SocketHelper.SetItem(t, 49281, "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)");
            SocketHelper.SetItem(t, 49282, "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)");
            SocketHelper.SetItem(t, 49283, "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)");
            SocketHelper.SetItem(t, 49284, "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)");
            SocketHelper.SetItem(t, 49285, "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)");
            SocketHelper.SetItem(t, 49286, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)");
            SocketHelper.SetItem(t, 49287, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)");
            SocketHelper.SetItem(t, 49288, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)");
            SocketHelper.SetItem(t, 49289, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)");
            SocketHelper.SetItem(t, 49290, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)");
            SocketHelper.SetItem(t, 49291, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)");
            SocketHelper.SetItem(t, 49292, "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)");
            SocketHelper.SetItem(t, 49293, "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)");
            SocketHelper.SetItem(t, 49294, "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)");
            SocketHelper.SetItem(t, 49295, "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)");
            SocketHelper.SetItem(t, 49296, "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)");
            SocketHelper.SetItem(t, 49297, "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)");
            SocketHelper.SetItem(t, 49298, "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)");
            SocketHelper.SetItem(t, 49299, "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)");
            SocketHelper.SetItem(t, 49300, "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)");
            SocketHelper.SetItem(t, 49301, "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)");
            SocketHelper.SetItem(t, 49302, "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)");
            SocketHelper.SetItem(t, 49303, "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)");
            SocketHelper.SetItem(t, 49304, "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)");
            SocketHelper.SetItem(t, 49305, "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)");
            SocketHelper.SetItem(t, 49306, "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)");
            SocketHelper.SetItem(t, 49307, "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)");
            SocketHelper.SetItem(t, 49308, "TLS_RSA_WITH_AES_128_CCM (0xc09c)");
            SocketHelper.SetItem(t, 49309, "TLS_RSA_WITH_AES_256_CCM (0xc09d)");
            SocketHelper.SetItem(t, 49310, "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)");
            SocketHelper.SetItem(t, 49311, "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)");
            SocketHelper.SetItem(t, 49312, "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)");
            SocketHelper.SetItem(t, 49313, "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)");
            SocketHelper.SetItem(t, 49314, "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)");
            SocketHelper.SetItem(t, 49315, "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)");
            SocketHelper.SetItem(t, 49316, "TLS_PSK_WITH_AES_128_CCM (0xc0a4)");
            SocketHelper.SetItem(t, 49317, "TLS_PSK_WITH_AES_256_CCM (0xc0a5)");
            SocketHelper.SetItem(t, 49318, "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)");
            SocketHelper.SetItem(t, 49319, "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)");
            SocketHelper.SetItem(t, 49320, "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)");
            SocketHelper.SetItem(t, 49321, "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)");
            SocketHelper.SetItem(t, 49322, "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)");
            SocketHelper.SetItem(t, 49323, "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)");
            SocketHelper.SetItem(t, 49324, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)");
            SocketHelper.SetItem(t, 49325, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)");
            SocketHelper.SetItem(t, 49326, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)");
            SocketHelper.SetItem(t, 49327, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)");
            SocketHelper.SetItem(t, 52243, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)");
            SocketHelper.SetItem(t, 52244, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)");
            SocketHelper.SetItem(t, 52245, "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)");
            // These four keys carry only two distinct names, so the table maps ids to names but
            // cannot be reversed into a unique name-to-id lookup.
            SocketHelper.SetItem(t, 65278, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)");
            SocketHelper.SetItem(t, 65279, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)");
            SocketHelper.SetItem(t, 65504, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)");
            SocketHelper.SetItem(t, 65505, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)");
            // Three-byte codes, e.g. 65664 is 0x010080. They exceed 0xffff, which the
            // constructor's (id & 0xff0000) test uses to keep such ids out of suiteList.
            SocketHelper.SetItem(t, 65664, "SSL2_RC4_128_WITH_MD5 (0x010080)");
            SocketHelper.SetItem(t, 131200, "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)");
            SocketHelper.SetItem(t, 196736, "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)");
            SocketHelper.SetItem(t, 262272, "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)");
            SocketHelper.SetItem(t, 327808, "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)");
            SocketHelper.SetItem(t, 393280, "SSL2_DES_64_CBC_WITH_MD5 (0x060040)");
            SocketHelper.SetItem(t, 458944, "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)");
            // Only this key uses a constant; the next four spell the same values as
            // Tls13Aes256GcmSha384Id through Tls13Aes128GcmSha256AltId literally, so changing a
            // constant does not move those entries.
            SocketHelper.SetItem(t, Tls13Aes128GcmSha256Id, "TLS_AES_128_GCM_SHA256 (0x1301)");
            SocketHelper.SetItem(t, 0x1302, "TLS_AES_256_GCM_SHA384 (0x1302)");
            SocketHelper.SetItem(t, 0x1303, "TLS_CHACHA20_POLY1305_SHA256 (0x1303)");
            SocketHelper.SetItem(t, 0x1304, "TLS_AES_256_GCM_SHA384 (0x1304)");
            SocketHelper.SetItem(t, 0x1305, "TLS_AES_128_GCM_SHA256 (0x1305)");
            // The result is stored once in the static suiteNames and kept for the process
            // lifetime.
            object ac = t;
            return (Hashtable)ac;
        }

        /// <summary>
        /// Registers the suite and, through the next overload, gives it the default offset 768.
        /// </summary>
        public CipherSuite(string q, int ac, int ad, int af, string aj, int an, int ap, int @as) : this(q, ac, ad, af, aj, an, ap, @as, true)
        {
        }

        /// <summary>
        /// Supplies 768 as the offset. CloneSuite calls this overload with register false, so a
        /// clone always carries 768 whatever offset the source suite had.
        /// </summary>
        public CipherSuite(string q, int ac, int ad, int af, string aj, int an, int ap, int @as, bool at) : this(q, ac, ad, af, aj, an, ap, @as, 768, at)
        {
        }

        /// <summary>
        /// Arguments in order: name, id, key-exchange code, hash id, cipher algorithm name, key
        /// length in bits, padding value, protocol flags, offset, and whether to register. The
        /// offset is what FilterSuites compares with its version limit and what SelectSuite tests
        /// against 0x304.
        /// </summary>
        public CipherSuite(string q, int ac, int ad, int af, string aj, int an, int ap, int @as, int at, bool av)
        {
            CipherSuite bn = this;
            bool aw;
            object ax = q;
            bn.state.keyText = (string)ax;
            suiteId = ac;
            keyExchange = ad;
            CipherSuite bp = this;
            int az = af;
            bp.state.mode = az;
            CipherSuite bs = this;
            int bc = ap;
            bs.state.padding = bc;
            protocolFlags = @as;
            CipherSuite bt = this;
            System.IEquatable<string> bd = aj;
            bt.state.ivText = (object)bd as string;
            CipherSuite bw = this;
            // Key bits are stored as bytes: 256 gives 32, 192 gives 24, 40 gives 5. The integer
            // division drops any remainder, so CloneSuite's multiply by 8 only round-trips
            // multiples of 8.
            int bf = an / 8;
            bw.state.blockSize = bf;
            CipherSuite bx = this;
            int bj = at;
            bx.state.offset = bj;
            // Unregistered instances, such as clones, return here and stay out of both tables.
            aw = !av;
            if (aw)
            {
                return;
            }
            // The map holds this instance itself; GetSuiteById hands out clones of it, while
            // SelectSuite returns it directly.
            SocketHelper.SetItem(suitesById, ac, this);
            // Only ids with no bits in 0xff0000 join suiteList, which drives name searches and
            // FilterSuites; e.g. 0x1301 joins and 0x010080 would not. Suites join in field
            // declaration order, and that order is what FilterSuites returns for a wildcard.
            aw = (ac & 0xff0000) != 0;
            if (!aw)
            {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(suiteList, this, 323, '\u0155');
            }
        }

        /// <summary>
        /// Must run before any cipher, HMAC or transform member is used; CloneSuite calls it. It
        /// creates the cipher from the algorithm name in state.ivText and the HMAC from the hash
        /// id.
        /// </summary>
        public void InitializeCipher()
        {
            bool q;
            cipher = CryptoHelper.CreateSymmetricAlgorithm(state.ivText);
            q = cipher == null;
            if (q)
            {
                // An unsupported algorithm name stops here with CryptographicException, so no
                // initialized suite is left without a cipher.
                throw new CryptographicException(MessageFormatter.FormatMessage<string, string, string>("Cipher Algorithm '", state.ivText, "' not supported", '\u00F2', 222));
            }
            // Every non-AEAD cipher, a stream cipher included, is switched to CBC with no padding;
            // AEAD ciphers keep the settings they were created with.
            q = IsAeadCipher();
            if (!q)
            {
                CryptoHelper.SetCipherMode(cipher, CipherMode.CBC);
                CryptoHelper.SetPadding(cipher, PaddingMode.None);
            }
            // May be null for hash ids other than 1 to 4; the HMAC-based members then have nothing
            // to work on.
            hmac = CreateHashAlgorithm();
        }

        /// <summary>
        /// Returns the algorithm name given to the constructor, e.g. "AES-GCM" or "3DES".
        /// </summary>
        public string GetCipherAlgorithmName()
        {
            System.IConvertible q = state.ivText;
            return (object)q as string;
        }

        public int GetHashSizeBytes()
        {
            // HMAC digest size in bytes: 256 bits give 32, 384 bits give 48. Needs
            // InitializeCipher to have created hmac.
            int q = CryptoHelper.GetHashSize((HashAlgorithm)hmac) / 8;
            return q;
        }

        public int GetCipherKeySize()
        {
            // GetBlockSizeBytes divides this result by 8, so it is treated as a bit count.
            int q = IntSizeReader.GetKeySize<SymmetricAlgorithm>(cipher, 130, 193);
            return q;
        }

        public int GetFixedIvLength()
        {
            // Returns state.blockSize, the constructor's key-bit argument over 8: 32 for the
            // 256-bit suites, 16 for 128-bit, 5 for the 40-bit DES ones.
            int q = state.blockSize;
            return q;
        }

        public int GetAuthTagLength()
        {
            int q;
            // For RSA-coded exchanges (2, 6, 8, 10) the result is 8 when the algorithm is exactly
            // "DES" and 16 otherwise; every other suite gets GetFixedIvLength. E.g.
            // RsaExportDes40CbcShaSuite (code 2, "DES") gives 8, while RsaAes128CbcShaSuite (code
            // 1) gives 128 / 8 = 16.
            bool ac = IsRsaKeyExchange();
            if (ac)
            {
                q = MelmeTro.unauth_rst.StringsEqual<string, string>(state.ivText, "DES", 1015, 906) ? 8 : CipherFlagsDefault;
            }
            else
            {
                q = this.GetFixedIvLength();
            }
            return q;
        }

        public int GetBlockSizeBytes()
        {
            int q;
            // Ids 0x1301 to 0x1303 take the fixed 12. All others, 0x1304 and 0x1305 included, need
            // an initialized cipher for the key-size path; e.g. a 256-bit key gives 32.
            bool ac = suiteId != Tls13Aes128GcmSha256Id && suiteId != Tls13Aes256GcmSha384Id && suiteId != Tls13ChaCha20Poly1305Id;
            if (!ac)
            {
                q = CipherTypeStream;
            }
            else
            {
                q = GetCipherKeySize() / 8;
            }
            return q;
        }

        public int GetKeyExchangeKind()
        {
            int q = keyExchange;
            return q;
        }

        public string GetKeyExchangeName()
        {
            object q;
            // Maps codes to labels: 1 and 2 give RSA; 3, 4, 13 and 14 give DH; 5 to 8, 11 and 12
            // give DH Ephemeral; 9, 10 and 15 give DH Anonymous. Anything else, including the 0
            // used by the 0x1301 to 0x1303 suites, gives null, which callers must allow.
            switch (this.GetKeyExchangeKind())
            {
                case 1:
                case 2:
                    q = "RSA";
                    break;
                case 3:
                case 4:
                case 13:
                case 14:
                    q = "DH";
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 11:
                case 12:
                    q = "DH Ephemeral";
                    break;
                case 9:
                case 10:
                case 15:
                    q = "DH Anonymous";
                    break;
                default:
                    q = null;
                    break;
            }
            return (string)q;
        }

        public void SetKeys(byte[] q, byte[] ac)
        {
            // The IV (second array) is set only when it has at least one byte, so a null or empty
            // IV leaves the cipher's current IV unchanged. The key is always set, after the IV.
            bool ad = ac == null || ac.Length <= 0;
            if (!ad)
            {
                CryptoHelper.SetInitializationVector(cipher, ac);
            }
            // Transforms are cached after first use, so calling SetKeys after GetEncryptor or
            // GetDecryptor does not rebuild them.
            CryptoHelper.SetKey(cipher, q);
        }

        public byte[] GetIvBytes()
        {
            // Returns what CryptoHelper.GetKey reads from cipher, which is the array SetKeys last
            // passed to SetKey.
            System.Array q = CryptoHelper.GetKey(cipher);
            return (object)q as byte[];
        }

        public void SetHashKey(byte[] q)
        {
            // Keys the HMAC and then keeps the same array reference in state.buffer, so later
            // writes into the caller's array are visible through GetHashKeyBytes.
            CryptoHelper.SetHmacKey((KeyedHashAlgorithm)hmac, q);
            CipherSuite ad = this;
            System.Array ac = q;
            ad.state.buffer = (byte[])ac;
        }

        public void SetMacKeyBytes(byte[] q)
        {
            CipherSuite ad = this;
            byte[] ac = q;
            // Stores the reference only; GetMacKeyBytes is its sole reader in this class, and
            // CloneSuite does not copy it.
            ad.state.output = ac;
        }

        public byte[] GetMacKeyBytes()
        {
            System.Array q = state.output;
            return (byte[])q;
        }

        public int GetVerifyFlags()
        {
            // Returns 16 for AEAD ciphers and 0 otherwise, including before InitializeCipher while
            // cipher is null.
            int q = IsAeadCipher() ? CipherFlagsDefault : 0;
            return q;
        }

        public byte[] GetHashKeyBytes()
        {
            System.Array q = state.buffer;
            return (byte[])q;
        }

        public bool IsStreamCipher()
        {
            // Both type tests yield false while cipher is null, i.e. before InitializeCipher.
            bool q = (object)cipher is Rc4Cipher;
            return q;
        }

        public bool IsAeadCipher()
        {
            bool q = (object)cipher is AeadCipher;
            return q;
        }

        public ICryptoTransform GetEncryptor()
        {
            System.IDisposable q;
            // Created on the first call and cached in encryptor for every later call on this
            // instance; clones start without one.
            bool ac = encryptor == null;
            if (ac)
            {
                encryptor = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(cipher, '\u0305', '\u0320');
            }
            q = encryptor;
            return q as ICryptoTransform;
        }

        public ICryptoTransform GetDecryptor()
        {
            System.IDisposable q;
            // The decryptor is cached in state.transform, separately from the encryptor, so each
            // direction is built once per instance.
            bool ac = state.transform == null;
            if (ac)
            {
                CipherSuite af = this;
                System.IDisposable ad = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(cipher, 242, '\u0083');
                af.state.transform = (ICryptoTransform)ad;
            }
            q = state.transform;
            return (ICryptoTransform)q;
        }

        public byte[] GetInnerPadBlock()
        {
            System.Array q;
            // Hash id 1 (HashMd5) selects the 48-byte block and every other id the 40-byte one.
            // The static arrays themselves are returned, so writing into the result changes them
            // for all suites.
            bool ac = state.mode == 1;
            if (ac)
            {
                q = innerPadBlock;
            }
            else
            {
                q = innerPadBlockShort;
            }
            return q as byte[];
        }

        public byte[] GetOuterPadBlock()
        {
            object q;
            // Same selection as GetInnerPadBlock, for the outer blocks.
            bool ac = state.mode == 1;
            if (ac)
            {
                q = outerPadBlock;
            }
            else
            {
                q = outerPadBlockShort;
            }
            return (byte[])q;
        }

        public string GetHashName()
        {
            object q;
            // Names hash ids 1 to 5, including HashSha512, which has no HMAC; 0 and unknown ids
            // give null.
            switch (state.mode)
            {
                case HashMd5:
                    q = "MD5";
                    break;
                case HashSha1:
                    q = "SHA1";
                    break;
                case HashSha256:
                    q = "SHA256";
                    break;
                case HashSha384:
                    q = "SHA384";
                    break;
                case HashSha512:
                    q = "SHA512";
                    break;
                default:
                    q = null;
                    break;
            }
            return (string)q;
        }

        public int GetHashId()
        {
            int q = state.mode;
            return q;
        }

        public byte[] ComputeHmac(byte[] q)
        {
            // Uses the instance HMAC created by InitializeCipher, keyed through SetHashKey, over
            // the whole array.
            System.Array ac = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hmac, q, 781, 775);
            return (object)ac as byte[];
        }

        public void ApplyAeadEncrypt(byte[] q, byte[] ac, byte[] ad)
        {
            StreamingCipher aj;
            object af;

            // Does nothing for non-AEAD ciphers, so callers may call it unconditionally.
            bool an = IsAeadCipher();
            if (!an)
            {
                return;
            }
            // The third array selects the direction. When it is non-empty, the decryptor receives
            // all three arrays; when it is null or empty, the encryptor receives the first two.
            // Both calls pass 128. The explicit casts throw InvalidCastException if the cached
            // transforms are not of those types.
            an = ad == null || ad.Length <= 0;
            if (!an)
            {
                af = (PaddedCipherTransform)GetDecryptor();
                (af as PaddedCipherTransform).SetAuthParameters(q, ac, ad, 128);
                return;
            }
            // Encryptor path, taken when the third array is null or empty.
            aj = (BlockTransformBase)GetEncryptor();
            ((BlockTransformBase)(object)aj).InitializeAuth(q, ac, 128);
        }

        public byte[] EncryptBlocks(byte[] q)
        {
            int af;
            object ac = GetEncryptor();
            System.Array ad = q;

            // Works in place: the output buffer is the input array, so the caller's bytes are
            // overwritten. For non-AEAD ciphers that same array is returned.
            af = ((ICryptoTransform)ac).TransformBlock(q, 0, q.Length, (object)ad as byte[], 0);
            bool an = IsAeadCipher();
            if (!an)
            {
                return (byte[])(object)ad;
            }
            // Called with empty input only to collect whatever the transform still holds; GetBlock
            // is read after this call.
            System.Array aj = (ac as ICryptoTransform).TransformFinalBlock(SessionBase.EmptyBytes, 0, 0);
            // For AEAD ciphers the result is a new array of transformed bytes, then final-block
            // output, then GetBlock. E.g. a 20-byte input whose final call yields nothing and
            // whose GetBlock returns 16 bytes gives 36 bytes.
            ad = TlsConstants.Concat((byte[])(object)ad, (object)aj as byte[], ((IBlockTransform)(object)(ac as ICryptoTransform)).GetBlock());
            return (object)ad as byte[];
        }

        public byte[] DecryptBlocks(byte[] q)
        {
            int af;
            object ac = GetDecryptor();
            System.Array ad = q;

            // Decrypts in place like EncryptBlocks, overwriting the caller's array, which non-AEAD
            // ciphers return unchanged.
            af = ((ICryptoTransform)ac).TransformBlock(q, 0, q.Length, (object)ad as byte[], 0);
            bool an = IsAeadCipher();
            if (!an)
            {
                return (object)ad as byte[];
            }
            object aj = ((ICryptoTransform)ac).TransformFinalBlock(SessionBase.EmptyBytes, 0, 0);
            // The AEAD result appends only the final-block output; unlike EncryptBlocks, nothing
            // from GetBlock is added.
            ad = TlsConstants.Concat((byte[])(object)ad, (byte[])aj);
            return (byte[])ad;
        }

        public int GetSuiteId()
        {
            int q = suiteId;
            return q;
        }

        public bool IsDheKeyExchange()
        {
            // True for 9, 10 and 15, the codes GetKeyExchangeName labels DH Anonymous; SelectSuite
            // tests this set against its aj flag.
            bool q = keyExchange == 9 || keyExchange == 10 || keyExchange == KeyExchangeEcdhe;
            return q;
        }

        public bool IsDhAnonKeyExchange()
        {
            // True for 1, 2, 4, 7, 8, 14 and 12 (written through CipherTypeStream). SelectSuite
            // uses it for certificates of key type 1.
            bool q = keyExchange == 1 || keyExchange == 2 || keyExchange == 4 || keyExchange == 7 || keyExchange == 8 || keyExchange == 14 || keyExchange == CipherTypeStream;
            return q;
        }

        public bool IsEcdheKeyExchange()
        {
            // True for 3, 5 and 6; SelectSuite uses it for certificates of key type 2.
            bool q = keyExchange == 3 || keyExchange == 5 || keyExchange == 6;
            return q;
        }

        public bool IsRsaKeyExchange()
        {
            // True for 2, 6, 8 and 10. SelectSuite and FilterSuites drop these suites unless their
            // allow flag is set, and GetAuthTagLength branches on it.
            bool q = keyExchange == 2 || keyExchange == 8 || keyExchange == 6 || keyExchange == 10;
            return q;
        }

        public bool IsDhOrDheKeyExchange()
        {
            // Union of IsDhRsaKeyExchange and IsEcdhKeyExchange, i.e. codes 11 to 15.
            bool q = IsDhRsaKeyExchange() || IsEcdhKeyExchange();
            return q;
        }

        public bool IsEcdhKeyExchange()
        {
            // True for 13, 14 and 15; SelectSuite requires the certificate's own curve to be
            // listed for these.
            bool q = keyExchange == 13 || keyExchange == 14 || keyExchange == KeyExchangeEcdhe;
            return q;
        }

        public bool IsDhRsaKeyExchange()
        {
            // True for 11 and 12 (12 written through CipherTypeStream).
            bool q = keyExchange == 11 || keyExchange == CipherTypeStream;
            return q;
        }

        public bool MatchesCipherName(string q)
        {
            // This is a substring test of the normalized name within the filter text q, so a suite
            // matches wherever its name appears in a delimited list. A suite also matches when its
            // normalized name occurs inside a longer listed name.
            bool ac = StringIndexer.IndexOf<string, string>(q, MelmeTro.unauth_rst.NormalizeName<string>(state.keyText, 873, 831), 620, 540) >= 0;
            return ac;
        }

        public int GetPrimeFlags(int q)
        {
            int ac;
            // Returns state.padding only for 0x303 or for a value whose low 16 bits
            // TlsContext.IsTls13Version accepts; all other versions get 0. E.g. a SHA384 suite
            // (padding 2) gives 2 for 0x303.
            bool ad = q != 0x303 && !TlsContext.IsTls13Version((short)(q & 65535));
            if (ad)
            {
                ac = 0;
            }
            else
            {
                ac = state.padding;
            }
            return ac;
        }

        public int GetProtocolFlags()
        {
            int q = protocolFlags;
            return q;
        }

        public static int FindSuiteIndexByName(string q)
        {
            int ad = 0;
            // Linear search by exact ordinal name over suiteList. It returns the suite id rather
            // than a list position, or -1 when absent; registered ids are all positive, so -1 is
            // unambiguous.
            while (ad < suiteList.GetCount())
            {
                int af;
                bool aj = BufferHelper.EqualsOrdinal(((CipherSuite)suiteList.PeekItem(ad)).state.keyText, q);
                if (aj)
                {
                    af = ((CipherSuite)suiteList.PeekItem(ad)).suiteId;
                    return af;
                }
                ad++;
            }
            return -1;
        }

        public static int[] FilterSuites(string q, int ac, bool ad, int af)
        {
            // Builds the ordered id list to offer. q is the name filter, ac the highest offset
            // kept, ad whether RSA-coded suites stay, and af a mode value. The list starts with
            // every suite in registration order.
            EntryList aj = new EntryList();
            int an;
            for (an = 0; an < suiteList.GetCount(); an++)
            {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(aj, suiteList.PeekItem(an), 214, '\u00C0');
            }
            // A "*" anywhere in q keeps the full list and ignores any names listed beside it.
            bool ax = StringIndexer.IndexOf<string, string>(q, "*", 513, 625) != -1;
            if (!ax)
            {
                // Otherwise q is split on ";" and each name found is added in the filter's order;
                // unknown names are dropped, and a repeated name appears twice.
                object ap = BufferHelper.Split(q, ";", true);
                aj = new EntryList();
                for (an = 0; an < (ap as string[]).Length; an++)
                {
                    CipherSuite @as = FindSuiteByName((ap as string[])[an]);
                    if (@as != null)
                    {
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(aj, @as, 795, '\u030D');
                    }
                }
            }
            // Unless ad is set, suites for which IsRsaKeyExchange is true are removed, keeping the
            // order of the rest.
            if (!ad)
            {
                EntryList at = aj;
                aj = new EntryList();
                for (an = 0; an < at.GetCount(); an++)
                {
                    CipherSuite @as = (CipherSuite)at.PeekItem(an);
                    if (!@as.IsRsaKeyExchange())
                    {
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(aj, @as, 556, '\u023A');
                    }
                }
            }
            // Walks backwards so RemoveAtIndex never shifts entries not yet visited. Suites whose
            // offset exceeds ac are removed, and when af is 0x3000 those below 0x304 go too. E.g.
            // "*" with ac 0x303 and af 0 drops only the three 0x304 suites, while ac 0x304 with af
            // 0x3000 keeps only those three.
            for (an = aj.GetCount() - 1; an >= 0; an--)
            {
                CipherSuite @as = (CipherSuite)aj.PeekItem(an);
                if (@as.state.offset > ac)
                {
                    aj.RemoveAtIndex(an);
                }
                else if (af == 0x3000)
                {
                    if (@as.state.offset < 0x304)
                    {
                        aj.RemoveAtIndex(an);
                    }
                }
            }
            int[] av = new int[aj.GetCount()];
            for (an = 0; an < av.Length; an++)
            {
                av[an] = ((CipherSuite)aj.PeekItem(an)).suiteId;
            }
            return av;
        }

        public static CipherSuite GetSuiteById(int q)
        {
            // The registered instance is never handed out here; callers receive their own copy.
            object ac = (CipherSuite)SocketHelper.GetItem(suitesById, q), ad;
            bool af = (CipherSuite)ac != null;
            if (af)
            {
                // Returns a fresh, initialized copy so a caller can key it and cache transforms
                // without touching the shared instance. An unsupported algorithm throws
                // CryptographicException from InitializeCipher at this point; an unknown id gives
                // null.
                ad = (ac as CipherSuite).CloneSuite();
            }
            else
            {
                ad = null;
            }
            return (CipherSuite)ad;
        }

        public static CipherSuite SelectSuite(int[] q, CertificateHolder ac, EntryList ad, string af, bool aj, bool an, bool ap)
        {
            // Returns the first id in q's order that passes every filter, as the registered
            // instance itself rather than a clone, or null. ac is the certificate (may be null),
            // ad the curve ids, af the name filter with "*" meaning any, an the RSA allowance; aj
            // and ap relax checks below.
            bool @as = StringIndexer.IndexOf<string, string>(af, "*", 803, 851) >= 0;
            EntryList at = new EntryList();
            int av = -1;
            bool aw;
            bool ax;
            // For certificates of key type 3, the certificate's curve is converted to an internal
            // id for comparison with the curve list. Otherwise av stays -1 and ax can become true
            // only if the list holds -1.
            bool bn = ac != null && ac.GetKeyType() == 3;
            if (bn)
            {
                av = EcdhKeyExchange.ToInternalCurveId(((EccParameters)CertificateKeyExtractor.GetKeyParameters(ac)).CurveType);
            }
            // aw records whether any listed curve is a NIST curve, and ax whether the
            // certificate's own curve is listed; a null list leaves both false.
            aw = false;
            ax = false;
            int az = 0;
            while (ad != null && az < ad.GetCount())
            {
                int bc = (int)ad.PeekItem(az);
                bn = TlsConnection.IsNistCurve(bc);
                if (bn)
                {
                    aw = true;
                }
                bn = bc == av;
                if (bn)
                {
                    ax = true;
                }
                az++;
            }
            for (int bd = 0; bd < q.Length; bd++)
            {
                // Unknown ids are skipped, so a client list holding only unsupported ids ends in
                // null.
                CipherSuite bf = (CipherSuite)SocketHelper.GetItem(suitesById, q[bd]);
                if (bf == null)
                {
                    continue;
                }
                // RSA-coded suites (2, 6, 8, 10) are skipped unless an is set.
                bn = an || !bf.IsRsaKeyExchange();
                if (!bn)
                {
                    continue;
                }
                // Without a wildcard, a suite must match the filter text through
                // MatchesCipherName.
                bn = @as || bf.MatchesCipherName(af);
                if (!bn)
                {
                    continue;
                }
                // When aj is false, suites with codes 9, 10 or 15 are accepted at once without
                // certificate checks. When aj is true they fall through to the certificate branch
                // like the others.
                bn = !bf.IsDheKeyExchange() ? true : aj;
                if (!bn)
                {
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(at, bf, 525, '\u021B');
                }
                else if (ac != null)
                {
                    // Reached only with a certificate; without one, no suite outside the branch
                    // above is accepted. When ap is set, a suite with offset 0x304 is accepted
                    // here without key-type checks.
                    bn = !ap || bf.state.offset != 0x304;
                    if (!bn)
                    {
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(at, bf, 308, '\u0122');
                    }
                    else
                    {
                        // A certificate of key type 1 accepts suites approved by
                        // IsDhAnonKeyExchange.
                        bn = ac.GetKeyType() != 1 || !bf.IsDhAnonKeyExchange();
                        if (!bn)
                        {
                            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(at, bf, 640, '\u0296');
                        }
                        else
                        {
                            // A certificate of key type 2 accepts suites with codes 3, 5 and 6.
                            bn = ac.GetKeyType() != 2 || !bf.IsEcdheKeyExchange();
                            if (!bn)
                            {
                                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(at, bf, 632, '\u026E');
                            }
                            else
                            {
                                // Key type 3 needs a code from 11 to 15 and at least one NIST
                                // curve in the list. Codes 13 to 15 additionally need the
                                // certificate's curve to be listed, and every other combination
                                // leaves the suite out.
                                bn = ac.GetKeyType() != 3 || !bf.IsDhOrDheKeyExchange() || !aw;
                                if (!bn)
                                {
                                    bn = bf.IsEcdhKeyExchange() && !ax;
                                    if (!bn)
                                    {
                                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(at, bf, 530, '\u0204');
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Accepted suites keep q's order, so index 0 is the earliest acceptable id in the
            // client's list.
            bn = at.GetCount() <= 0;
            if (bn)
            {
                return null;
            }
            object bj = (CipherSuite)at.PeekItem(0);
            return (CipherSuite)bj;
        }

        public override string ToString()
        {
            // Name followed by the id in hex between " (0x" and ")"; the digit formatting comes
            // from BufferHelper.ToHexString.
            System.Collections.Generic.IEnumerable<char> q = ParameterHandlerBase.ConcatStrings<string, string, string, string>(state.keyText, " (0x", BufferHelper.ToHexString((long)suiteId, 2, false), ")", '\u026F', 582);
            return (object)q as string;
        }

        public CipherSuite CloneSuite()
        {
            // Copies the description fields into an unregistered instance, with blockSize * 8
            // restoring the key bits, and then initializes its cipher and HMAC. Keys, transforms
            // and the stored key arrays are not copied, and offset becomes 768 through the
            // overload used.
            object q = new CipherSuite(state.keyText, suiteId, keyExchange, state.mode, state.ivText, state.blockSize * 8, state.padding, protocolFlags, false);
            ((CipherSuite)q).InitializeCipher();
            object ac = (CipherSuite)q;
            return ac as CipherSuite;
        }

        public HmacAlgorithmBase CreateHashAlgorithm()
        {
            // Builds a new HMAC on each call from the suite's hash id; null for ids without a
            // mapping.
            object q = CreateHmacForHash(state.mode);
            return q as HmacAlgorithmBase;
        }

        private static HmacAlgorithmBase CreateHmacForHash(int q)
        {
            KeyedHashAlgorithm ac;
            int ad = q;
            // Returns a new HMAC for ids 1 to 4 and null for any other id, 0 and HashSha512
            // included. Callers that use the result without a null check need one of those four
            // ids.
            switch (ad)
            {
                case HashMd5:
                    ac = new HmacMd5();
                    break;
                case HashSha1:
                    ac = new HmacSha1();
                    break;
                case HashSha256:
                    ac = new HmacSha256();
                    break;
                case HashSha384:
                    ac = new HmacSha384();
                    break;
                default:
                    ac = null;
                    break;
            }
            return (object)ac as HmacAlgorithmBase;
        }

        private static CipherSuite FindSuiteByName(string q)
        {
            // Linear search using MelmeTro.unauth_rst.StringsEqual; the first match in
            // registration order wins, and none gives null. FilterSuites uses it for each listed
            // name.
            int ac = 0;
            while (ac < suiteList.GetCount())
            {
                object ad = (CipherSuite)suiteList.PeekItem(ac);
                bool cond = MelmeTro.unauth_rst.StringsEqual<string, string>(q, ((CipherSuite)ad).state.keyText, 41, 84);
                if (cond)
                {
                    return ad as CipherSuite;
                }
                ac++;
            }
            return null;
        }

        public static byte[] ComputeHmacById(int q, byte[] ac, byte[] ad)
        {
            KeyedHashAlgorithm af;

            // Builds a one-off HMAC for hash id q, keys it with ac and hashes ad, without using
            // any suite instance. Ids outside 1 to 4 give no HMAC object to key.
            af = CreateHmacForHash(q);
            ((HmacAlgorithmBase)((object)af as HmacAlgorithmBase)).SetKey(ac);

            object aj = ReplaySocket.ComputeKeyedHash<HashAlgorithm>((HmacAlgorithmBase)(object)af, ad, 47, 37);
            System.Array an = aj as byte[];
            return (object)an as byte[];
        }

        public static byte[] ComputePrf(int q, byte[] ac, byte[] ad, int af)
        {
            object aj;
            int an;
            object ap, @as;
            object av;
            System.Array aw;
            object az;
            try
            {
                // Expands key ac with seed ad into af bytes using hash id q. Block n is HMAC(ac,
                // previous block || ad || n), starting from an empty previous block, and the
                // blocks are concatenated and cut to af bytes.
                aj = CreateHmacForHash(q);
                // an = max(af, hash length) bounds the loop, but the loop stops as soon as af
                // bytes exist, after ceil(af / hash length) rounds.
                an = af;
                bool bc = CryptoHelper.GetHashSize((HashAlgorithm)(aj as HmacAlgorithmBase)) / 8 <= an;
                if (!bc)
                {
                    an = CryptoHelper.GetHashSize((HashAlgorithm)(aj as HmacAlgorithmBase)) / 8;
                }
                // An af of 0 or less asks for exactly one hash length. E.g. with SHA256 (32 bytes)
                // and af 42, an is 42; round 1 gives 32 bytes, round 2 reaches 64 and breaks, and
                // 42 are kept. With af 0, af becomes 32 and one round suffices.
                bc = af <= 0;
                if (bc)
                {
                    af = an;
                }
                ap = new ByteBuilder();
                @as = new byte[0];
                for (int at = 1; at <= an; at++)
                {
                    // A fresh HMAC is built and keyed each round, so no state carries between
                    // rounds except the previous block.
                    aj = CreateHmacForHash(q);
                    (aj as HmacAlgorithmBase).SetKey(ac);
                    // Input for round n is the previous block (empty in round 1), then the seed,
                    // then the counter byte n & 255.
                    av = new ByteBuilder((byte[])@as);
                    (av as ByteBuilder).Append(ad);
                    ((ByteBuilder)av).AppendByte((byte)(at & 255));
                    aw = ReplaySocket.ComputeKeyedHash<HashAlgorithm>((HmacAlgorithmBase)aj, ((ByteBuilder)av).ToArray(), 799, 789);
                    ((ByteBuilder)ap).Append((object)aw as byte[]);
                    bc = (ap as ByteBuilder).GetLength() >= af;
                    if (bc)
                    {
                        break;
                    }
                    // This round's output becomes the prefix of the next round's input.
                    @as = (byte[])(object)aw;
                }
                az = ((ByteBuilder)ap).Slice(0, af);
            }
            catch (System.Exception bd)
            {
                // Every exception raised during the derivation, from the HMAC or the buffer
                // helpers alike, is rethrown as an OpmlException built from the original.
                throw new OpmlException((object)bd as System.Exception);
            }
            return az as byte[];
        }

        public static byte[] BuildPrfSeed(byte[] q, int ac, byte[] ad, byte[] af)
        {
            // Writes the output length as a 16-bit value, then one byte holding af.Length +
            // q.Length, then af and q back to back, then one byte holding ad.Length and ad. E.g.
            // length 32 with a 6-byte af, a 5-byte q and a 32-byte ad gives 2 + 1 + 11 + 1 + 32 =
            // 47 bytes. Null arrays fail at .Length.
            object aj = new ByteBuffer();
            ((ByteBuffer)aj).WriteUInt16(ac);
            (aj as ByteBuffer).WriteUByte(af.Length + q.Length);
            (aj as ByteBuffer).WriteBytes(af);
            (aj as ByteBuffer).WriteBytes(q);
            (aj as ByteBuffer).WriteUByte(ad.Length);
            (aj as ByteBuffer).WriteBytes(ad);
            System.Array an = (aj as ByteBuffer).ToArray();
            return (object)an as byte[];
        }

        public static byte[] ComputePrfWithSeed(int q, byte[] ac, byte[] ad, byte[] af, int aj, byte[] an)
        {
            object ap, @as;
            // Argument roles shift between layers: an is written first, ad follows it, and af goes
            // last with its own length byte. aj is both the encoded length and the number of bytes
            // ComputePrf returns.
            ap = BuildPrfSeed(ad, aj, af, an);
            @as = ComputePrf(q, ac, (byte[])ap, aj);
            return (byte[])@as;
        }

        public static byte[] ComputeFinishedHash(int q, byte[] ac, byte[] ad, byte[] af, byte[] aj)
        {
            // The output length is one hash length of id q: 32 bytes for HashSha256, 48 for
            // HashSha384. Through ComputePrfWithSeed, aj is written first in the seed, then ad,
            // and af last.
            object an = ComputePrfWithSeed(q, ac, ad, af, CryptoHelper.GetHashSize((HashAlgorithm)CreateHmacForHash(q)) / 8, aj);
            return an as byte[];
        }

        public static bool IsEcdheSuiteId(int q)
        {
            // True for 0xc001 to 0xc019 and 0xc023 to 0xc032. E.g. 0xc02f is true, while 0xc01a
            // and 0xcc13 are false.
            bool ac = q >= 49153 && q <= 49177 || q >= 49187 && q <= 49202;
            return ac;
        }

        public static bool ContainsEcdheSuite(EntryList q)
        {
            for (int i = 0; i < q.GetCount(); i++)
            {
                // Entries are unboxed as int, so a non-int entry throws InvalidCastException. The
                // scan stops at the first match.
                bool ac = IsEcdheSuiteId((int)q.PeekItem(i));
                if (ac)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Must stay declared before the suite fields below: static initializers run in text order,
        /// and each suite constructor writes into this table and suiteList. It maps every
        /// registered id to its instance.
        /// </summary>
        private static Hashtable suitesById = new Hashtable();

        /// <summary>
        /// Registered suites with two-byte ids in declaration order; FilterSuites, FindSuiteByName
        /// and FindSuiteIndexByName walk it.
        /// </summary>
        private static EntryList suiteList = new EntryList();

        /// <summary>
        /// Filled once from BuildCipherNameTable; only GetSuiteName reads it.
        /// </summary>
        private static Hashtable suiteNames = BuildCipherNameTable();

        /// <summary>
        /// 48 bytes of one repeated value, returned by GetInnerPadBlock for hash id 1. The array is
        /// public and mutable, and callers receive it directly.
        /// </summary>
        public static byte[] innerPadBlock = new byte[]{0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
            0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
            0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
            0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36};

        /// <summary>
        /// 40-byte counterpart returned for every hash id other than 1.
        /// </summary>
        public static byte[] innerPadBlockShort = new byte[40] { 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
               0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
               0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
               0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36 };

        /// <summary>
        /// 48-byte outer block returned by GetOuterPadBlock for hash id 1.
        /// </summary>
        public static byte[] outerPadBlock = new byte[48] { 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c,
               0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c,
               0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c,
               0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c };

        /// <summary>
        /// 40-byte outer block returned for every other hash id.
        /// </summary>
        public static byte[] outerPadBlockShort = new byte[40] { 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c,
               0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c,
               0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c,
               0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c, 0x5c };

        /// <summary>
        /// The 0x1301 to 0x1303 suites use key-exchange code 0, protocol flags 0 and offset 0x304.
        /// FilterSuites keeps them only when its limit reaches 0x304, and SelectSuite accepts them
        /// early when ap is set. The SHA384 suite passes padding 2, the others 1.
        /// </summary>
        internal static CipherSuite Aes128GcmSha256Suite = new CipherSuite("TLS_AES_128_GCM_SHA256", Tls13Aes128GcmSha256Id, 0, HashSha256, "AES-GCM", 128, 1, 0,
               0x304, true);

        internal static CipherSuite Aes256GcmSha384Suite = new CipherSuite("TLS_AES_256_GCM_SHA384", Tls13Aes256GcmSha384Id, 0, HashSha384, "AES-GCM", 256, 2, 0,
               0x304, true);

        internal static CipherSuite ChaCha20Poly1305Suite = new CipherSuite("TLS_CHACHA20_POLY1305_SHA256", Tls13ChaCha20Poly1305Id, 0, HashSha256,
               "CHACHA20-POLY1305", 256, 1, 0, 0x304, true);

        /// <summary>
        /// From here most suites pass CipherTypeStream (12) as protocol flags. Those given offset
        /// 0x303 are dropped by FilterSuites under a lower limit, while those built with the
        /// eight-argument constructor get 768.
        /// </summary>
        internal static CipherSuite DheRsaAes256CbcSha256Suite = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 0x6b, 7, HashSha256, "AES", 256, 1, CipherTypeStream,
               0x303, true);

        internal static CipherSuite DheDssAes256CbcSha256Suite = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 0x6a, 5, HashSha256, "AES", 256, 1, CipherTypeStream,
               0x303, true);

        /// <summary>
        /// Eight-argument form, registered with the default offset 768.
        /// </summary>
        internal static CipherSuite DheRsaAes256CbcShaSuite = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 0x39, 7, HashSha1, "AES", 256, 1, CipherTypeStream);

        internal static CipherSuite DheDssAes256CbcShaSuite = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 0x38, 5, HashSha1, "AES", 256, 1, CipherTypeStream);

        internal static CipherSuite DheRsaAes128CbcSha256Suite = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 0x67, 7, HashSha256, "AES", 128, 1, CipherTypeStream,
               0x303, true);

        internal static CipherSuite DheDssAes128CbcSha256Suite = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 0x40, 5, HashSha256, "AES", 128, 1, CipherTypeStream,
               0x303, true);

        internal static CipherSuite DheRsaAes128CbcShaSuite = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 0x33, 7, HashSha1, "AES", 128, 1, CipherTypeStream);

        internal static CipherSuite DheDssAes128CbcShaSuite = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 0x32, 5, HashSha1, "AES", 128, 1, CipherTypeStream);

        internal static CipherSuite DheRsa3DesCbcShaSuite = new CipherSuite("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 0x16, 7, HashSha1, "3DES", 192, 1, CipherTypeStream);

        internal static CipherSuite DheDss3DesCbcShaSuite = new CipherSuite("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 0x13, 5, HashSha1, "3DES", 192, 1, CipherTypeStream);

        internal static CipherSuite DheRsaDesCbcShaSuite = new CipherSuite("TLS_DHE_RSA_WITH_DES_CBC_SHA", 0x15, 7, HashSha1, "DES", 64, 1, CipherTypeStream);

        internal static CipherSuite DheDssDesCbcShaSuite = new CipherSuite("TLS_DHE_DSS_WITH_DES_CBC_SHA", 0x12, 5, HashSha1, "DES", 64, 1, CipherTypeStream);

        /// <summary>
        /// Code 6 counts as RSA-coded and "DES" makes GetAuthTagLength return 8; the 40 key bits
        /// become a blockSize of 5.
        /// </summary>
        internal static CipherSuite DheDssExportDes40CbcShaSuite = new CipherSuite("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 17, 6, HashSha1, "DES", 40, 1, CipherTypeStream);

        /// <summary>
        /// Code 8 is both RSA-coded and in IsDhAnonKeyExchange's set, and its label is DH
        /// Ephemeral.
        /// </summary>
        internal static CipherSuite DheRsaExportDes40CbcShaSuite = new CipherSuite("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 0x14, 8, HashSha1, "DES", 40, 1, CipherTypeStream);

        internal static CipherSuite RsaAes256CbcSha256Suite = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA256", 0x3d, 1, HashSha256, "AES", 256, 1, CipherTypeStream,
               0x303, true);

        /// <summary>
        /// KeyExchangeAnon (9) is in IsDheKeyExchange's set, so SelectSuite's aj flag decides how
        /// these suites are treated.
        /// </summary>
        internal static CipherSuite DhAnonAes256CbcSha256Suite = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 0x6d, KeyExchangeAnon, HashSha256, "AES", 256, 1,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite RsaAes256CbcShaSuite = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA", 0x35, 1, HashSha1, "AES", 256, 1, CipherTypeStream);

        internal static CipherSuite DhAnonAes256CbcShaSuite = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 0x3a, KeyExchangeAnon, HashSha1, "AES", 256, 1, CipherTypeStream);

        internal static CipherSuite RsaAes128CbcSha256Suite = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA256", 0x3c, 1, HashSha256, "AES", 128, 1, CipherTypeStream,
               0x303, true);

        internal static CipherSuite DhAnonAes128CbcSha256Suite = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 0x6c, KeyExchangeAnon, HashSha256, "AES", 128, 1,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite RsaAes128CbcShaSuite = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA", 0x2f, 1, HashSha1, "AES", 128, 1, CipherTypeStream);

        internal static CipherSuite DhAnonAes128CbcShaSuite = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 0x34, KeyExchangeAnon, HashSha1, "AES", 128, 1, CipherTypeStream);

        internal static CipherSuite Rsa3DesCbcShaSuite = new CipherSuite("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 10, 1, HashSha1, "3DES", 192, 1, CipherTypeStream);

        internal static CipherSuite DhAnon3DesCbcShaSuite = new CipherSuite("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 27, KeyExchangeAnon, HashSha1, "3DES", 192, 1, CipherTypeStream);

        internal static CipherSuite RsaDesCbcShaSuite = new CipherSuite("TLS_RSA_WITH_DES_CBC_SHA", 9, 1, HashSha1, "DES", 64, 1, CipherTypeStream);

        internal static CipherSuite DhAnonDesCbcShaSuite = new CipherSuite("TLS_DH_ANON_WITH_DES_CBC_SHA", 26, KeyExchangeAnon, HashSha1, "DES", 64, 1, CipherTypeStream);

        /// <summary>
        /// Code 2 is labelled RSA and counts as RSA-coded, so this suite survives filtering only
        /// when RSA-coded suites are allowed.
        /// </summary>
        internal static CipherSuite RsaExportDes40CbcShaSuite = new CipherSuite("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 8, 2, HashSha1, "DES", 40, 1, CipherTypeStream);

        /// <summary>
        /// KeyExchangeAnonExport (10) satisfies both IsDheKeyExchange and IsRsaKeyExchange.
        /// </summary>
        internal static CipherSuite DhAnonExportDes40CbcShaSuite = new CipherSuite("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 25, KeyExchangeAnonExport, HashSha1, "DES", 40, 1, CipherTypeStream);

        /// <summary>
        /// InitializeCipher also sets CBC and no padding on this "RC4" cipher because it is not
        /// AEAD; IsStreamCipher is true when the created object is an Rc4Cipher.
        /// </summary>
        internal static CipherSuite RsaRc4128Md5Suite = new CipherSuite("TLS_RSA_WITH_RC4_128_MD5", 4, 1, HashMd5, "RC4", 128, 1, CipherTypeStream);

        internal static CipherSuite RsaRc4128ShaSuite = new CipherSuite("TLS_RSA_WITH_RC4_128_SHA", 5, 1, HashSha1, "RC4", 128, 1, CipherTypeStream);

        internal static CipherSuite DhAnonRc4128Md5Suite = new CipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 24, KeyExchangeAnon, HashMd5, "RC4", 128, 1, CipherTypeStream);

        /// <summary>
        /// IsAeadCipher decides at run time from the created cipher object, not from the "AES-GCM"
        /// name given here.
        /// </summary>
        internal static CipherSuite RsaAes128GcmSha256Suite = new CipherSuite("TLS_RSA_WITH_AES_128_GCM_SHA256", 0x9c, 1, HashSha256, "AES-GCM", 128, 1, CipherTypeStream,
               0x303, true);

        /// <summary>
        /// SHA384 suites pass padding 2, which GetPrimeFlags returns for qualifying versions.
        /// </summary>
        internal static CipherSuite RsaAes256GcmSha384Suite = new CipherSuite("TLS_RSA_WITH_AES_256_GCM_SHA384", 0x9d, 1, HashSha384, "AES-GCM", 256, 2, CipherTypeStream,
               0x303, true);

        internal static CipherSuite DheRsaAes128GcmSha256Suite = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 0x9e, 7, HashSha256, "AES-GCM", 128,
               1, CipherTypeStream, 0x303, true);

        internal static CipherSuite DheRsaAes256GcmSha384Suite = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 0x9f, 7, HashSha384, "AES-GCM", 256, 2,
               CipherTypeStream, 0x303, true);

        /// <summary>
        /// Code 4 puts this suite under DH in GetKeyExchangeName and inside IsDhAnonKeyExchange's
        /// set.
        /// </summary>
        internal static CipherSuite DhRsaAes128GcmSha256Suite = new CipherSuite("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 160, 4, HashSha256, "AES-GCM", 128, 1,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite DhRsaAes256GcmSha384Suite = new CipherSuite("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 161, 4, HashSha384, "AES-GCM", 256, 2,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite DheDssAes128GcmSha256Suite = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 162, 5, HashSha256, "AES-GCM", 128,
               1, CipherTypeStream, 0x303, true);

        internal static CipherSuite DheDssAes256GcmSha384Suite = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 163, 5, HashSha384, "AES-GCM", 256,
               2, CipherTypeStream, 0x303, true);

        /// <summary>
        /// Code 3 is labelled DH and falls in IsEcdheKeyExchange's set.
        /// </summary>
        internal static CipherSuite DhDssAes128GcmSha256Suite = new CipherSuite("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 164, 3, HashSha256, "AES-GCM", 128, 1,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite DhDssAes256GcmSha384Suite = new CipherSuite("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 165, 3, HashSha384, "AES-GCM", 256, 2,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite DhAnonAes128GcmSha256Suite = new CipherSuite("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 166, KeyExchangeAnon, HashSha256, "AES-GCM", 128,
               1, CipherTypeStream, 0x303, true);

        internal static CipherSuite DhAnonAes256GcmSha384Suite = new CipherSuite("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 167, KeyExchangeAnon, HashSha384, "AES-GCM", 256,
               2, CipherTypeStream, 0x303, true);

        /// <summary>
        /// These CBC-SHA suites carry offset 0x301, so FilterSuites keeps them for limits of 0x301
        /// and above. Code 13 requires the certificate's curve to be listed in SelectSuite.
        /// </summary>
        internal static CipherSuite EcdhEcdsa3DesCbcShaSuite = new CipherSuite("TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA", 49155, 13, HashSha1, "3DES", 192,
               1, CipherTypeStream, 0x301, true);

        internal static CipherSuite EcdhEcdsaAes128CbcShaSuite = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA", 49156, 13, HashSha1, "AES", 128,
               1, CipherTypeStream, 0x301, true);

        internal static CipherSuite EcdhEcdsaAes256CbcShaSuite = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA", 49157, 13, HashSha1, "AES", 256, 1,
               CipherTypeStream, 0x301, true);

        /// <summary>
        /// Code 11 is in IsDhRsaKeyExchange's set and needs a NIST curve but not the certificate's
        /// own curve.
        /// </summary>
        internal static CipherSuite EcdheEcdsa3DesCbcShaSuite = new CipherSuite("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA", 49160, 11, HashSha1, "3DES", 192,
               1, CipherTypeStream, 0x301, true);

        internal static CipherSuite EcdheEcdsaAes128CbcShaSuite = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA", 49161, 11, HashSha1, "AES", 128,
               1, CipherTypeStream, 0x301, true);

        internal static CipherSuite EcdheEcdsaAes256CbcShaSuite = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA", 49162, 11, HashSha1, "AES", 256,
               1, CipherTypeStream, 0x301, true);

        /// <summary>
        /// Code 14 belongs to both IsEcdhKeyExchange and IsDhAnonKeyExchange.
        /// </summary>
        internal static CipherSuite EcdhRsa3DesCbcShaSuite = new CipherSuite("TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA", 49165, 14, HashSha1, "3DES", 192, 1,
               CipherTypeStream, 0x301, true);

        internal static CipherSuite EcdhRsaAes128CbcShaSuite = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA", 49166, 14, HashSha1, "AES", 128, 1,
               CipherTypeStream, 0x301, true);

        /// <summary>
        /// The id is written as 0xc00f, the same value as key 49167 in the name table.
        /// </summary>
        internal static CipherSuite EcdhRsaAes256CbcShaSuite = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA", 0xc00f, 14, HashSha1, "AES", 256, 1,
               CipherTypeStream, 0x301, true);

        /// <summary>
        /// Code 12 falls in IsDhRsaKeyExchange's and IsDhAnonKeyExchange's sets.
        /// </summary>
        internal static CipherSuite EcdheRsa3DesCbcShaSuite = new CipherSuite("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA", 49170, 12, HashSha1, "3DES", 192,
               1, CipherTypeStream, 0x301, true);

        internal static CipherSuite EcdheRsaAes128CbcShaSuite = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA", 49171, 12, HashSha1, "AES", 128, 1,
               CipherTypeStream, 0x301, true);

        internal static CipherSuite EcdheRsaAes256CbcShaSuite = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA", 49172, 12, HashSha1, "AES", 256, 1,
               CipherTypeStream, 0x301, true);

        /// <summary>
        /// Code 15 falls in both IsDheKeyExchange and IsEcdhKeyExchange, and its label is DH
        /// Anonymous.
        /// </summary>
        internal static CipherSuite EcdhAnon3DesCbcShaSuite = new CipherSuite("TLS_ECDH_ANON_WITH_3DES_EDE_CBC_SHA", 49175, 15, HashSha1, "3DES", 192,
               1, CipherTypeStream, 0x301, true);

        internal static CipherSuite EcdhAnonAes128CbcShaSuite = new CipherSuite("TLS_ECDH_ANON_WITH_AES_128_CBC_SHA", 49176, 15, HashSha1, "AES", 128, 1,
               CipherTypeStream, 0x301, true);

        internal static CipherSuite EcdhAnonAes256CbcShaSuite = new CipherSuite("TLS_ECDH_ANON_WITH_AES_256_CBC_SHA", 49177, 15, HashSha1, "AES", 256, 1,
               CipherTypeStream, 0x301, true);

        /// <summary>
        /// SHA256 and SHA384 CBC suites with offset 0x303; their ids fall in the second range of
        /// IsEcdheSuiteId.
        /// </summary>
        internal static CipherSuite EcdheEcdsaAes128CbcSha256Suite = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256", 49187, 11, HashSha256, "AES", 128,
               1, CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdheEcdsaAes256CbcSha384Suite = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384", 49188, 11, HashSha384, "AES", 256,
               2, CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdhEcdsaAes128CbcSha256Suite = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256", 49189, 13, HashSha256, "AES", 128,
               1, CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdhEcdsaAes256CbcSha384Suite = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384", 49190, 13, HashSha384, "AES", 256, 2,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdheRsaAes128CbcSha256Suite = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256", 49191, 12, HashSha256, "AES", 128, 1,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdheRsaAes256CbcSha384Suite = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384", 49192, 12, HashSha384, "AES", 256, 2,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdhRsaAes128CbcSha256Suite = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256", 49193, 14, HashSha256, "AES", 128, 1,
               CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdhRsaAes256CbcSha384Suite = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384", 49194, 14, HashSha384, "AES", 256, 2,
               CipherTypeStream, 0x303, true);

        /// <summary>
        /// GCM suites with ids 49195 to 49202 end IsEcdheSuiteId's second range.
        /// </summary>
        internal static CipherSuite EcdheEcdsaAes128GcmSha256Suite = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256", 49195, 11, HashSha256, "AES-GCM",
               128, 1, CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdheEcdsaAes256GcmSha384Suite = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384", 49196, 11, HashSha384, "AES-GCM",
               256, 2, CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdhEcdsaAes128GcmSha256Suite = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256", 49197, 13, HashSha256, "AES-GCM",
               128, 1, CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdhEcdsaAes256GcmSha384Suite = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384", 49198, 13, HashSha384, "AES-GCM",
               256, 2, CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdheRsaAes128GcmSha256Suite = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", 49199, 12, HashSha256, "AES-GCM", 128,
               1, CipherTypeStream, 0x303, true);

        /// <summary>
        /// SHA384 GCM suite with padding 2, like the other SHA384 entries.
        /// </summary>
        internal static CipherSuite EcdheRsaAes256GcmSha384Suite = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", 49200, 12, HashSha384, "AES-GCM", 256
               , 2, CipherTypeStream, 0x303, true);

        internal static CipherSuite EcdhRsaAes128GcmSha256Suite = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256", 49201, 14, HashSha256, "AES-GCM", 128,
               1, CipherTypeStream, 0x303, true);

        /// <summary>
        /// Last registered suite; it joins the end of suiteList and so ends FilterSuites' wildcard
        /// order.
        /// </summary>
        internal static CipherSuite EcdhRsaAes256GcmSha384Suite = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384", 49202, 14, HashSha384, "AES-GCM", 256,
               2, CipherTypeStream, 0x303, true);
    }
}
