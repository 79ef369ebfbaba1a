/*
 * Holds the numeric code points and label texts of SSL 3.0 through TLS 1.3 as static fields, along
 * with small static helpers that work on them. The helpers form three independent groups: Concat
 * joins two or three byte arrays, the lookup methods convert between signature scheme or group
 * names, their ids, hash names and key sizes, and GetAlertName turns an alert code into a display
 * name. Host checking goes through MatchesCommonName or MatchesAlternativeName, which both split
 * their input with SplitDistinguishedName, and that splitter uses IsSpecialChar and ParseHex to
 * undo backslash escapes. No method keeps state between calls; the only shared data are the static
 * fields, whose byte arrays are built once during type initialization.
 */
namespace kwo170n
{
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// This class collects all the definition of the TLS standards.
    /// </summary>
    internal sealed class TlsConstants
    {


        /// <summary>
        /// Each byte[] label field in this class is filled during type initialization by passing
        /// its text to Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin, in the textual order of the
        /// fields. The fields from here through IvBlockLabel hold the label texts that the TLS 1.0
        /// to 1.2 pseudo-random function mixes in to derive the master secret, the key block and
        /// the Finished values.
        /// </summary>
        public static byte[] MasterSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("master secret");
        public static byte[] ClientFinishedLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client finished");
        public static byte[] ServerFinishedLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("server finished");
        public static byte[] KeyExpansionLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("key expansion");
        public static byte[] ClientWriteKeyLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client write key");
        public static byte[] ServerWriteKeyLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("server write key");
        public static byte[] IvBlockLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("IV block");
        /// <summary>
        /// ClientSender and ServerSender are the four-character sender texts that SSL 3.0 hashes
        /// into its Finished message. They are separate from the TLS "client finished" and "server
        /// finished" labels above.
        /// </summary>
        public static byte[] ClientSender = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("CLNT");
        public static byte[] ServerSender = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("SRVR");
        /// <summary>
        /// The three result codes are plain uint values kept beside the protocol numbers. Only
        /// ResultSuccess is zero, and the two others share the same high 16 bits.
        /// </summary>
        public static uint ResultSuccess = 0x00000000;
        public static uint ResultFailure = 0x80040001;
        public static uint ResultInvalidState = 0x80040009;
        /// <summary>
        /// From here through ResumptionMasterSecretLabel the TLS 1.3 key schedule labels are
        /// written out in full. The short forms such as "c hs traffic" are declared further down as
        /// separate fields for the same traffic secrets, so each role has two label fields that
        /// hold different texts.
        /// </summary>
        public static byte[] ExternalPskBinderKeyLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("external psk binder key");
        public static byte[] ResumptionPskBinderKeyLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("resumption psk binder key");
        public static byte[] ClientEarlyTrafficSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client early traffic secret");
        public static byte[] EarlyExporterMasterSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("early exporter master secret");
        public static byte[] ClientHandshakeTrafficSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client handshake traffic secret");
        public static byte[] ServerHandshakeTrafficSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("server handshake traffic secret");
        public static byte[] ClientApplicationTrafficSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client application traffic secret");
        public static byte[] ServerApplicationTrafficSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("server application traffic secret");
        public static byte[] ExporterMasterSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("exporter master secret");
        public static byte[] ResumptionMasterSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("resumption master secret");
        public static byte[] FinishedLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("finished");
        /// <summary>
        /// Both CertificateVerify context strings start with the same text that Tls13LabelPrefix
        /// holds, and they differ only in the word "server" or "client".
        /// </summary>
        public static byte[] ServerCertificateVerifyContext = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("TLS 1.3, server CertificateVerify");
        public static byte[] ClientCertificateVerifyContext = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("TLS 1.3, client CertificateVerify");
        public static byte[] ClientHandshakeTrafficLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("c hs traffic");
        public static byte[] ServerHandshakeTrafficLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("s hs traffic");
        public static byte[] ClientApplicationTrafficLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("c ap traffic");
        public static byte[] ServerApplicationTrafficLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("s ap traffic");
        public static byte[] DerivedLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("derived");
        public static byte[] EmptyLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("");
        public static byte[] Tls13LabelPrefix = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("TLS 1.3, ");
        /// <summary>
        /// The two downgrade sentinels are eight bytes each and differ only in their last byte:
        /// 0x01 in the TLS 1.2 field and 0x00 in the TLS 1.1 field.
        /// </summary>
        public static byte[] DowngradeTls12 = new byte[] { 0x44, 0x4F, 0x57, 0x4E, 0x47, 0x52, 0x44, 0x01 };
        public static byte[] DowngradeTls11 = new byte[] { 0x44, 0x4F, 0x57, 0x4E, 0x47, 0x52, 0x44, 0x00 };
        /// <summary>
        /// EmptyBytes is a single zero-length array shared by every user of the class.
        /// </summary>
        public static byte[] EmptyBytes = new byte[] { };

        /// <summary>
        /// Certificate type codes run from 0 to 5, with 0 meaning none.
        /// </summary>
        public const int CertificateTypeNone = 0;

        public const int CertificateTypeRsaSign = 1;

        public const int CertificateTypeDssSign = 2;

        public const int CertificateTypeRsaFixedDh = 3;

        public const int CertificateTypeDssFixedDh = 4;

        public const int CertificateTypeRsaEphemeralDh = 5;

        /// <summary>
        /// Protocol versions are two bytes, major then minor. For example, 0x0303 is major 3, minor
        /// 3, which TLS uses for 1.2; SSL 3.0 through TLS 1.3 raise only the minor byte, from 0 to
        /// 4.
        /// </summary>
        public const int Ssl30 = 0x0300;

        public const int Tls10 = 0x0301;

        public const int Tls11 = 0x0302;

        public const int Tls12 = 0x0303;

        public const int Tls13 = 0x0304;

        /// <summary>
        /// Draft TLS 1.3 versions put 0x7F in the high byte and the draft number in the low byte.
        /// For example, 0x7F12 has low byte 0x12 = 18 for draft 18, and 0x7F17 has 0x17 = 23 for
        /// draft 23.
        /// </summary>
        public const int Tls13Draft18 = 0x7F12;
        public const int Tls13Draft19 = 0x7F13;
        public const int Tls13Draft20 = 0x7F14;
        public const int Tls13Draft21 = 0x7F15;
        public const int Tls13Draft22 = 0x7F16;
        public const int Tls13Draft23 = 0x7F17;

        /// <summary>
        /// DefaultVersion holds the same value as Tls10, so changing one does not change the other.
        /// </summary>
        public const int DefaultVersion = 0x0301;

        /// <summary>
        /// Entity codes: 0 for none, 1 for the client side, 2 for the server side.
        /// </summary>
        public const int EntityNone = 0;
        public const int EntityClient = 1;
        public const int EntityServer = 2;
        /// <summary>
        /// PreMasterSecretLength is 0x30 = 48 bytes, the same size as MasterSecretLength.
        /// </summary>
        public const int PreMasterSecretLength = 0x30;
        /// <summary>
        /// A record header is 5 bytes: one content type byte, a two-byte version and a two-byte
        /// length. A handshake header, by contrast, is 4 bytes: one type byte and a three-byte
        /// length.
        /// </summary>
        public const int RecordHeaderLength = 5;
        public const int HandshakeHeaderLength = 4;

        /// <summary>
        /// RandomLength is the size of the client and server hello random values, 32 bytes each.
        /// </summary>
        public const int RandomLength = 32;
        public const int MasterSecretLength = 48;

        public const int MinKeySize = 0x0200;

        /// <summary>
        /// PointFormatDefault and PointFormatUncompressed both have the value 0, so a switch
        /// statement cannot list them as two separate cases.
        /// </summary>
        public const int PointFormatDefault = 0x00;
        public const int PointFormatUncompressed = 0x00;
        public const int PointFormatCompressedPrime = 0x01;
        public const int PointFormatCompressedChar2 = 0x02;

        // Record Type - ContentType
        public const byte ContentChangeCipherSpec = 20;
        /// <summary>
        /// IsValidContentType accepts exactly the range 20 to 23 that these four content types
        /// cover.
        /// </summary>
        public const byte ContentAlert = 21;
        public const byte ContentHandshake = 22;
        public const byte ContentApplicationData = 23;
        /// <summary>
        /// Handshake message types are a byte space separate from content types. So
        /// HandshakeFinished (20) having the same number as ContentChangeCipherSpec (20) is not a
        /// clash; a value must always be read together with the layer it came from.
        /// </summary>
        public const byte HandshakeHelloRequest = 0;
        public const byte HandshakeClientHello = 1;
        public const byte HandshakeServerHello = 2;
        public const byte HandshakeHelloVerifyRequest = 3;
        public const byte HandshakeNewSessionTicket = 4;
        public const byte HandshakeEndOfEarlyData = 5;
        /// <summary>
        /// HandshakeHelloRetryRequest has its own type number 6 here, next to the TLS 1.3 types
        /// EndOfEarlyData (5) and EncryptedExtensions (8).
        /// </summary>
        public const byte HandshakeHelloRetryRequest = 6;
        public const byte HandshakeEncryptedExtensions = 8;
        public const byte HandshakeKeyUpdate = 24;

        public const int BuiltInCipherStart = 254;

        /// <summary>
        /// Curve ids 0x01 to 0x19 are the binary (sect) and prime (secp) curves of the named-curve
        /// registry, which TLS 1.3 carries on as supported groups. That is why CurveSecp256r1 0x17
        /// equals GroupSecp256r1 23, and CurveX25519 0x1D equals GroupX25519 29.
        /// </summary>
        public const int CurveSect163k1 = 0x01;

        public const int CurveSect163r1 = 0x02;

        public const int CurveSect163r2 = 0x03;

        public const int CurveSect193r1 = 0x04;

        public const int CurveSect193r2 = 0x05;

        public const int CurveSect233k1 = 0x06;

        public const int CurveSect233r1 = 0x07;

        public const int CurveSect239k1 = 0x08;

        public const int CurveSect283k1 = 0x09;

        public const int CurveSect283r1 = 0x0A;

        public const int CurveSect409k1 = 0x0B;

        public const int CurveSect409r1 = 0x0C;

        public const int CurveSect571k1 = 0x0D;

        public const int CurveSect571r1 = 0x0E;

        public const int CurveSecp160k1 = 0x0F;

        public const int CurveSecp160r1 = 0x10;

        public const int CurveSecp160r2 = 0x11;

        public const int CurveSecp192k1 = 0x12;

        public const int CurveSecp192r1 = 0x13;

        public const int CurveSecp224k1 = 0x14;

        public const int CurveSecp224r1 = 0x15;

        public const int CurveSecp256k1 = 0x16;

        public const int CurveSecp256r1 = 0x17;

        public const int CurveSecp384r1 = 0x18;

        public const int CurveSecp521r1 = 0x19;

        public const int CurveX25519 = 0x1D;

        public const int CurveX448 = 0x1E;

        /// <summary>
        /// The two 0xFF0x ids mark curves whose parameters are sent explicitly instead of named,
        /// one for prime fields and one for binary fields.
        /// </summary>
        public const int CurveArbitraryExplicitPrime = 0xFF01;

        public const int CurveArbitraryExplicitChar2 = 0xFF02;

        public const byte HandshakeCertificate = 11; // 0x0B
        public const byte HandshakeServerKeyExchange = 12; // 0x0C
        public const byte HandshakeCertificateRequest = 13; // 0x0D
        public const byte HandshakeServerHelloDone = 14; // 0x0E
        public const byte HandshakeCertificateVerify = 15; // 0x0F
        public const byte HandshakeClientKeyExchange = 16; // 0x10

        public const byte HandshakeFinished = 20; // 0x14

        /// <summary>
        /// Alert levels: 1 for warning, 2 for fatal.
        /// </summary>
        public const int AlertLevelWarning = 0x01;

        public const int AlertLevelFatal = 0x02;

        /// <summary>
        /// GetAlertName names CloseNotify through NoRenegotiation except InappropriateFallback.
        /// InappropriateFallback and every code from MissingExtension upward fall to its default
        /// name.
        /// </summary>
        public const int AlertCloseNotify = 0;
        
        public const int AlertUnexpectedMessage = 0x0A;

        public const int AlertBadRecordMac = 0x14;

        public const int AlertDecryptionFailed = 0x15;

        public const int AlertRecordOverflow = 0x16;

        public const int AlertDecompressionFailure = 0x1E;

        public const int AlertHandshakeFailure = 0x28;

        public const int AlertNoCertificate = 0x29;

        public const int AlertBadCertificate = 0x2A;

        public const int AlertUnsupportedCertificate = 0x2B;

        public const int AlertCertificateRevoked = 0x2C;

        public const int AlertCertificateExpired = 0x2D;

        public const int AlertCertificateUnknown = 0x2E;

        public const int AlertIllegalParameter = 0x2F;

        public const int AlertUnknownCa = 0x30;

        public const int AlertAccessDenied = 0x31;

        public const int AlertDecodeError = 0x32;

        public const int AlertDecryptError = 0x33;

        public const int AlertExportRestriction = 0x3C;

        public const int AlertProtocolVersion = 0x46;

        public const int AlertInsufficientSecurity = 0x47;

        public const int AlertInternalError = 0x50;

        public const int AlertInappropriateFallback = 0x56;

        public const int AlertUserCanceled = 0x5A;

        public const int AlertNoRenegotiation = 0x64;

        public const int AlertMissingExtension = 0x6D;

        public const int AlertUnsupportedExtension = 0x6E;

        public const int AlertCertificateUnobtainable = 0x6F;

        public const int AlertUnrecognizedName = 0x70;

        public const int AlertBadCertificateStatusResponse = 0x71;

        public const int AlertBadCertificateHashValue = 0x72;

        public const int AlertUnknownPskIdentity = 0x73;

        public const int AlertCertificateRequired = 0x74;
        
        public const int AlertNoApplicationProtocol = 0x78;

        /// <summary>
        /// SignatureAlgorithmRsa and the Hash ids are the one-byte signature and hash codes of TLS
        /// 1.2. Each older scheme id below is built as hash &lt;&lt; 8 | signature; for example,
        /// SchemeRsaPkcs1Sha256 0x0401 is HashSha256 0x04 with SignatureAlgorithmRsa 0x01.
        /// </summary>
        public const int SignatureAlgorithmRsa = 0x01;

        public const int HashMd5 = 0x01;

        public const int HashSha1 = 0x02;

        public const int HashSha224 = 0x03;

        public const int HashSha256 = 0x04;

        public const int HashSha384 = 0x05;

        public const int HashSha512 = 0x06;

        /// <summary>
        /// ExtensionTypeCount is 20, which matches the number of Ext constants declared right after
        /// it.
        /// </summary>
        public const int ExtensionTypeCount = 20;
        public const int ExtServerName = 0;
        public const int ExtMaxFragmentLength = 1;
        public const int ExtSupportedGroups = 10;
        public const int ExtEcPointFormats = 11;
        public const int ExtSignatureAlgorithms = 13;
        public const int ExtUseSrtp = 14;
        public const int ExtHeartbeat = 15;
        public const int ExtApplicationLayerProtocolNegotiation = 16;
        public const int ExtClientCertificateType = 19;
        public const int ExtServerCertificateType = 20;
        /// <summary>
        /// Key share appears under two code points, 40 in ExtKeyShareDraft and 51 in ExtKeyShare,
        /// so code that looks for the extension may need to check both.
        /// </summary>
        public const int ExtKeyShareDraft = 40;
        public const int ExtPreSharedKey = 41;
        public const int ExtEarlyData = 42;
        public const int ExtSupportedVersions = 43;
        public const int ExtCookie = 44;
        public const int ExtPskKeyExchangeModes = 45;
        public const int ExtCertificateAuthorities = 47;
        public const int ExtOidFilters = 48;
        public const int ExtPostHandshakeAuth = 49;
        public const int ExtKeyShare = 51;
        /// <summary>
        /// The ECDHE group ids share one number space with the FFDHE ids at 0x0100 to 0x0104. The
        /// GroupName strings are the same texts that GetGroupId accepts and GetGroupName returns,
        /// but those methods use their own literals, not these constants.
        /// </summary>
        public const int GroupSecp256r1 = 23;
        public const int GroupSecp384r1 = 24;
        public const int GroupSecp521r1 = 25;
        public const int GroupX25519 = 29;
        public const int GroupX448 = 30;

        public const string GroupNameSecp256r1 = "ecdhe_secp256r1";
        public const string GroupNameSecp384r1 = "ecdhe_secp384r1";
        public const string GroupNameSecp521r1 = "ecdhe_secp521r1";
        public const string GroupNameX25519 = "ecdhe_x25519";
        public const string GroupNameX448 = "ecdhe_x448";

        /// <summary>
        /// FFDHE ids 0x0100 to 0x0104, that is 256 to 260, rise one step for each larger modulus,
        /// from 2048 bits up to 8192 bits.
        /// </summary>
        public const int GroupFfdhe2048 = 0x0100;
        public const int GroupFfdhe3072 = 0x0101;
        public const int GroupFfdhe4096 = 0x0102;
        public const int GroupFfdhe6144 = 0x0103;
        public const int GroupFfdhe8192 = 0x0104;
        /* finite_field_dhe */
        public const string GroupNameFfdhe2048 = "ffdhe_2048";
        public const string GroupNameFfdhe3072 = "ffdhe_3072";
        public const string GroupNameFfdhe4096 = "ffdhe_4096";
        public const string GroupNameFfdhe6144 = "ffdhe_6144";
        public const string GroupNameFfdhe8192 = "ffdhe_8192";
        /* SignatureScheme */
        public const int SignatureTypeRsa = 0;
        public const int SignatureTypeEcdsa = 1;
        /// <summary>
        /// The RSA PKCS#1 and ECDSA schemes keep the hash in the high byte (04, 05, 06) and the
        /// signature in the low byte (01 for RSA, 03 for ECDSA).
        /// </summary>
        public const int SchemeRsaPkcs1Sha256 = 0x0401; /* rsa_pkcs1_sha256 */
        public const int SchemeRsaPkcs1Sha384 = 0x0501; /* rsa_pkcs1_sha384 */
        public const int SchemeRsaPkcs1Sha512 = 0x0601; /* rsa_pkcs1_sha512 */
        public const string SchemeNameRsaPkcs1Sha256 = "rsa_pkcs1_sha256";
        public const string SchemeNameRsaPkcs1Sha384 = "rsa_pkcs1_sha384";
        public const string SchemeNameRsaPkcs1Sha512 = "rsa_pkcs1_sha512";
        public const int SchemeEcdsaSecp256r1Sha256 = 0x0403; /* ecdsa_secp256r1_sha256 */
        public const int SchemeEcdsaSecp384r1Sha384 = 0x0503; /* ecdsa_secp384r1_sha384 */
        public const int SchemeEcdsaSecp521r1Sha512 = 0x0603; /* ecdsa_secp521r1_sha512 */
        public const string SchemeNameEcdsaSecp256r1Sha256 = "ecdsa_secp256r1_sha256";
        public const string SchemeNameEcdsaSecp384r1Sha384 = "ecdsa_secp384r1_sha384";
        public const string SchemeNameEcdsaSecp521r1Sha512 = "ecdsa_secp521r1_sha512";
        /// <summary>
        /// RSA-PSS and EdDSA schemes all have 0x08 in the high byte and break the hash &lt;&lt; 8 |
        /// signature pattern, so their hash cannot be read from the id. GetHashAlgorithmName lists
        /// the PSS ones one by one.
        /// </summary>
        public const int SchemeRsaPssSha256 = 0x0804; /* rsa_pss_sha256 */
        public const int SchemeRsaPssSha384 = 0x0805; /* rsa_pss_sha384 */
        public const int SchemeRsaPssSha512 = 0x0806; /* rsa_pss_sha512 */
        public const string SchemeNameRsaPssSha256 = "rsa_pss_sha256";
        public const string SchemeNameRsaPssSha384 = "rsa_pss_sha384";
        public const string SchemeNameRsaPssSha512 = "rsa_pss_sha512";
        public const int SchemeEd25519 = 0x0807; /* ed25519 */
        public const int SchemeEd448 = 0x0808; /* ed448 */
        public const string SchemeNameEd25519 = "ed25519";
        public const string SchemeNameEd448 = "ed448";

        /// <summary>
        /// The SHA-1 schemes 0x0201 and 0x0203 have no name constants. GetSignatureSchemeName and
        /// GetHashAlgorithmName do not list them, so the first returns its unknown text and the
        /// second throws for them.
        /// </summary>
        public const int SchemeRsaPkcs1Sha1 = 0x0201;
        public const int SchemeEcdsaSha1 = 0x0203;

        /// <summary>
        /// Trace levels: 0 for debug, 1 for fatal.
        /// </summary>
        public const int TraceDebug = 0x00;
        public const int TraceFatal = 0x01;

        public const int CertificateFormatDefault = 0;

        /// <summary>
        /// Sizes the result to first.Length + second.Length and calls RMO.y twice, passing 0 and
        /// then first.Length as destination offsets. For example, lengths 3 and 5 give an 8-byte
        /// result with second placed from index 3. A null argument throws NullReferenceException
        /// when its Length is read, before anything is allocated. A sum past int.MaxValue wraps
        /// negative in unchecked code, which makes the array creation throw OverflowException.
        /// </summary>
        internal static byte[] Concat(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            RMO.y(first, 0, result, 0, first.Length);
            RMO.y(second, 0, result, first.Length, second.Length);
            return result;
        }

        /// <summary>
        /// Same scheme with three parts: each destination offset is the sum of the lengths before
        /// it. For example, lengths 2, 3 and 4 give a 9-byte result with offsets 0, 2 and 5.
        /// </summary>
        internal static byte[] Concat(byte[] first, byte[] second, byte[] third)
        {
            byte[] result = new byte[first.Length + second.Length + third.Length];
            RMO.y(first, 0, result, 0, first.Length);
            RMO.y(second, 0, result, first.Length, second.Length);
            RMO.y(third, 0, result, first.Length + second.Length, third.Length);
            return result;
        }

        /// <summary>
        /// Maps an alert description code to an upper-case display name; the earlyData flag matters
        /// only for code 1.
        /// </summary>
        internal static string GetAlertName(int alert, bool earlyData)
        {
            // No alert constant has the value 1. With earlyData set it gets the early-data name
            // before the switch; without it, code 1 falls to the default case.
            if (1 == alert && earlyData)
            {
                return "ENDOFEARLYDATA";
            }
            switch (alert)
            {
                case AlertCloseNotify:
                    return "CLOSE_NOTIFY";
                case AlertUnexpectedMessage:
                    return "UNEXPECTED_MESSAGE";
                case AlertBadRecordMac:
                    return "BAD_RECORD_MAC";
                case AlertDecryptionFailed:
                    return "DECRYPTION_FAILED";
                case AlertRecordOverflow:
                    return "RECORD_OVERFLOW";
                case AlertDecompressionFailure:
                    return "DECOMPRESSION_FAILURE";
                case AlertHandshakeFailure:
                    return "HANDSHAKE_FAILURE";
                case AlertNoCertificate:
                    return "NO_CERTIFICATE_RESERVED";
                case AlertBadCertificate:
                    return "BAD_CERTIFICATE";
                case AlertUnsupportedCertificate:
                    return "UNSUPPORTED_CERTIFICATE";
                case AlertCertificateRevoked:
                    return "CERTIFICATE_REVOKED";
                case AlertCertificateExpired:
                    return "CERTIFICATE_EXPIRED";
                case AlertCertificateUnknown:
                    return "CERTIFICATE_UNKNOWN";
                case AlertIllegalParameter:
                    return "ILLEGAL_PARAMETER";
                case AlertUnknownCa:
                    return "UNKNOWN_CA";
                case AlertAccessDenied:
                    return "ACCESS_DENIED";
                case AlertDecodeError:
                    return "DECODE_ERROR";
                case AlertDecryptError:
                    return "DECRYPT_ERROR";
                case AlertExportRestriction:
                    return "EXPORT_RESTRICTION_RESERVED";
                case AlertProtocolVersion:
                    return "PROTOCOL_VERSION";
                case AlertInsufficientSecurity:
                    return "INSUFFICIENT_SECURITY";
                case AlertInternalError:
                    return "INTERNAL_ERROR";
                case AlertUserCanceled:
                    return "USER_CANCELED";
                case AlertNoRenegotiation:
                    return "NO_RENEGOTIATION";
                // Reached for InappropriateFallback, MissingExtension and every higher code
                // declared above, and for any value not listed, such as 1 without earlyData.
                default:
                    return "UNKOWN_ALERT";
            }
        }

        /// <summary>
        /// Returns false below 20 or above 23. For example, 19 and 24 are rejected and 22
        /// (handshake) is accepted, so every ContentXxx constant passes and nothing else does.
        /// </summary>
        internal static bool IsValidContentType(byte contentType)
        {
            return (contentType < 20 || contentType > 23) ? false : true;
        }

        /// <summary>
        /// Reads the text as base 16 through Convert.ToInt32, which throws FormatException for a
        /// character that is not a hex digit. SplitDistinguishedName always passes exactly two
        /// characters, so when both are hex digits the result is 0 to 255.
        /// </summary>
        internal static int ParseHex(string value)
        {
            return Convert.ToInt32(value, 16);
        }

        /// <summary>
        /// These ten characters are taken literally when they follow a backslash in
        /// SplitDistinguishedName. Any other character after a backslash starts a two-character hex
        /// escape.
        /// </summary>
        internal static bool IsSpecialChar(char ch)
        {
            switch (ch)
            {
                case ',':
                case '=':
                case '+':
                case '<':
                case '>':
                case '#':
                case ':':
                case ';':
                case '"':
                case '\\':
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Splits a comma-separated name into a list of trimmed entries, honouring backslash
        /// escapes and double-quoted sections, and returns the list. For example, CN=a\,b, O="x,y"
        /// gives "CN=a,b" and "O=x,y". The character loop keeps three pieces of state between
        /// characters: text for the current entry, the escaped and quoted flags, and hex for
        /// pending escape digits.
        /// </summary>
        internal static ObjectVector SplitDistinguishedName(string name)
        {
            string text = "";
            ObjectVector list = new ObjectVector();
            bool escaped = false;
            bool quoted = false;
            string hex = "";
            int index = 0;
            while (index < name.Length)
            {
                char ch = name[index];
                // Inside quotes, commas are kept and a backslash makes the next character literal
                // whatever it is, with no hex form. The closing quote ends quoted mode without
                // being added to the entry.
                if (quoted)
                {
                    if (escaped)
                    {
                        text += ch;
                        escaped = false;
                    }
                    else if (ch == '\\')
                    {
                        escaped = true;
                    }
                    else if (ch == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        text += ch;
                    }
                }
                else if (escaped)
                {
                    if (IsSpecialChar(ch))
                    {
                        text += ch;
                        escaped = false;
                    }
                    else if (hex.Length == 0)
                    {
                        hex += ch;
                    }
                    else
                    {
                        hex += ch;
                        text += (char)ParseHex(hex);
                        escaped = false;
                    }
                }
                else if (ch == ',')
                {
                    list.Add(text.Trim());
                    text = "";
                }
                else if (ch == '\\')
                {
                    escaped = true;
                    hex = "";
                }
                else if (ch == '"')
                {
                    quoted = true;
                }
                else
                {
                    text += ch;
                }
                index++;
            }
            // The last entry is added only when its untrimmed length is above zero, so a trailing
            // comma adds nothing more. But "a, " adds "a" and then "", because " " has length 1
            // before trimming. An escape or quote still open at the end adds what was collected; a
            // single pending hex digit is dropped.
            if (text.Length > 0)
            {
                list.Add(text.Trim());
            }
            return list;
        }

        /// <summary>
        /// Scans the split subject in order, and the first entry whose space-trimmed text starts
        /// with lowercase "cn=" alone decides the result; later "cn=" entries are never tried.
        /// StartsWith here is case-sensitive, so an entry written "CN=" is skipped. If no entry
        /// matches, the result is false.
        /// </summary>
        internal static bool MatchesCommonName(string subject, string host)
        {
            ObjectVector list = SplitDistinguishedName(subject);
            for (int index = 0; index < list.v(); index++)
            {
                string text = ((string)list.r(index)).Trim(' ');
                if (text.StartsWith("cn="))
                {
                    // The 3 passed to TextByteUtil.BI is the length of "cn="; the host, that value
                    // and true go to SqlFunctions.WildcardMatcher.Match.
                    return SqlFunctions.WildcardMatcher.Match(host, TextByteUtil.BI(text, 3), true);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false at once when TextByteUtil.ca reports true for either argument, before any
        /// splitting. Otherwise it splits the alternative names with the same rules as a
        /// distinguished name, so the entries are comma-separated. It returns true on the first
        /// entry beginning with lowercase "dns:" or "ip:" whose remainder matches the host, ignores
        /// entries with other prefixes, and returns false after the last entry.
        /// </summary>
        internal static bool MatchesAlternativeName(string alternativeNames, string host)
        {
            bool result;
            if (TextByteUtil.ca(alternativeNames) || TextByteUtil.ca(host))
            {
                result = false;
                return result;
            }
            ObjectVector list = SplitDistinguishedName(alternativeNames);
            for (int index = 0; index < list.v(); index++)
            {
                string text = ((string)list.r(index)).Trim(' ');
                // The 4 and 3 passed to TextByteUtil.BI are the lengths of "dns:" and "ip:", in
                // the same way as in MatchesCommonName.
                if (text.IndexOf("dns:") == 0 && SqlFunctions.WildcardMatcher.Match(host, TextByteUtil.BI(text, 4), true))
                {
                    result = true;
                    return result;
                }
                if (text.IndexOf("ip:") == 0 && SqlFunctions.WildcardMatcher.Match(host, TextByteUtil.BI(text, 3), true))
                {
                    result = true;
                    return result;
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Compares the name through TextByteUtil.Be against the eleven scheme texts in turn and
        /// returns the id of the first that matches. It uses literals instead of the SchemeName
        /// constants, so changing a constant's text does not change what this method accepts.
        /// </summary>
        internal static int GetSignatureSchemeId(string name)
        {
            bool matched = TextByteUtil.Be(name, "rsa_pkcs1_sha256");
            int result;
            if (matched)
            {
                result = SchemeRsaPkcs1Sha256;
            }
            else
            {
                matched = TextByteUtil.Be(name, "rsa_pkcs1_sha384");
                if (matched)
                {
                    result = SchemeRsaPkcs1Sha384;
                }
                else
                {
                    matched = TextByteUtil.Be(name, "rsa_pkcs1_sha512");
                    if (matched)
                    {
                        result = SchemeRsaPkcs1Sha512;
                    }
                    else
                    {
                        matched = TextByteUtil.Be(name, "ecdsa_secp256r1_sha256");
                        if (matched)
                        {
                            result = SchemeEcdsaSecp256r1Sha256;
                        }
                        else
                        {
                            matched = TextByteUtil.Be(name, "ecdsa_secp384r1_sha384");
                            if (matched)
                            {
                                result = SchemeEcdsaSecp384r1Sha384;
                            }
                            else
                            {
                                matched = TextByteUtil.Be(name, "ecdsa_secp521r1_sha512");
                                if (matched)
                                {
                                    result = SchemeEcdsaSecp521r1Sha512;
                                }
                                else
                                {
                                    matched = TextByteUtil.Be(name, "rsa_pss_sha256");
                                    if (matched)
                                    {
                                        result = SchemeRsaPssSha256;
                                    }
                                    else
                                    {
                                        matched = TextByteUtil.Be(name, "rsa_pss_sha384");
                                        if (matched)
                                        {
                                            result = SchemeRsaPssSha384;
                                        }
                                        else
                                        {
                                            matched = TextByteUtil.Be(name, "rsa_pss_sha512");
                                            if (matched)
                                            {
                                                result = SchemeRsaPssSha512;
                                            }
                                            else
                                            {
                                                matched = TextByteUtil.Be(name, "ed25519");
                                                if (matched)
                                                {
                                                    result = SchemeEd25519;
                                                }
                                                else
                                                {
                                                    matched = TextByteUtil.Be(name, "ed448");
                                                    if (matched)
                                                    {
                                                        result = SchemeEd448;
                                                    }
                                                    else
                                                    {
                                                        // Any name outside the eleven texts above, including
                                                        // the SHA-1 schemes, throws CodedException with the
                                                        // name appended.
                                                        throw new CodedException("Not supported signature scheme:" + name);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Turns a scheme id into its name for the same eleven schemes as GetSignatureSchemeId,
        /// using plain integer comparisons.
        /// </summary>
        internal static string GetSignatureSchemeName(int scheme)
        {
            bool matched = scheme == SchemeRsaPkcs1Sha256;
            string result;
            if (matched)
            {
                result = "rsa_pkcs1_sha256";
            }
            else
            {
                matched = scheme == SchemeRsaPkcs1Sha384;
                if (matched)
                {
                    result = "rsa_pkcs1_sha384";
                }
                else
                {
                    matched = scheme == SchemeRsaPkcs1Sha512;
                    if (matched)
                    {
                        result = "rsa_pkcs1_sha512";
                    }
                    else
                    {
                        matched = scheme == SchemeEcdsaSecp256r1Sha256;
                        if (matched)
                        {
                            result = "ecdsa_secp256r1_sha256";
                        }
                        else
                        {
                            matched = scheme == SchemeEcdsaSecp384r1Sha384;
                            if (matched)
                            {
                                result = "ecdsa_secp384r1_sha384";
                            }
                            else
                            {
                                matched = scheme == SchemeEcdsaSecp521r1Sha512;
                                if (matched)
                                {
                                    result = "ecdsa_secp521r1_sha512";
                                }
                                else
                                {
                                    matched = scheme == SchemeRsaPssSha256;
                                    if (matched)
                                    {
                                        result = "rsa_pss_sha256";
                                    }
                                    else
                                    {
                                        matched = scheme == SchemeRsaPssSha384;
                                        if (matched)
                                        {
                                            result = "rsa_pss_sha384";
                                        }
                                        else
                                        {
                                            matched = scheme == SchemeRsaPssSha512;
                                            if (matched)
                                            {
                                                result = "rsa_pss_sha512";
                                            }
                                            else
                                            {
                                                matched = scheme == SchemeEd25519;
                                                if (matched)
                                                {
                                                    result = "ed25519";
                                                }
                                                else
                                                {
                                                    matched = scheme == SchemeEd448;
                                                    if (matched)
                                                    {
                                                        result = "ed448";
                                                    }
                                                    else
                                                    {
                                                        // An unknown id does not throw; it returns the
                                                        // number followed by the message text. For example,
                                                        // 0x0201 gives "513Unknown signature scheme:".
                                                        result = scheme + "Unknown signature scheme:";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the hash name for a scheme id, spelled "SHA256", "SHA384" or "SHA512" as in
        /// HashAlgorithmName. The literal cases are the same schemes as the constants: 0x0501 is
        /// SchemeRsaPkcs1Sha384, 0x0503 is SchemeEcdsaSecp384r1Sha384, and 0x0601 and 0x0603 are
        /// the RSA and ECDSA SHA-512 schemes.
        /// </summary>
        internal static string GetHashAlgorithmName(int scheme)
        {
            // Every case assigns this variable or throws, so the initial value is never returned.
            string hashName = "";
            switch (scheme)
            {
                case SchemeRsaPkcs1Sha256:
                    hashName = "SHA256";
                    break;
                case 0x0501:
                    hashName = "SHA384";
                    break;
                case SchemeEcdsaSecp256r1Sha256:
                    hashName = "SHA256";
                    break;
                case 0x0503:
                    hashName = "SHA384";
                    break;
                case 0x0601:
                case 0x0603:
                    hashName = "SHA512";
                    break;
                case SchemeRsaPssSha256:
                    hashName = "SHA256";
                    break;
                case SchemeRsaPssSha384:
                    hashName = "SHA384";
                    break;
                case SchemeRsaPssSha512:
                    hashName = "SHA512";
                    break;
                // Ed25519, Ed448, the SHA-1 schemes and any other id end here with CodedException.
                default:
                    throw new CodedException("Unknown signature scheme:" + scheme);
            }
            return hashName;
        }

        /// <summary>
        /// Checks the five FFDHE names and then the five ECDHE names through TextByteUtil.Be and
        /// returns the first match's id. Any other name throws CodedException naming it.
        /// </summary>
        internal static int GetGroupId(string name)
        {
            bool matched = TextByteUtil.Be(name, "ffdhe_2048");
            int result;
            if (matched)
            {
                result = GroupFfdhe2048;
            }
            else
            {
                matched = TextByteUtil.Be(name, "ffdhe_3072");
                if (matched)
                {
                    result = GroupFfdhe3072;
                }
                else
                {
                    matched = TextByteUtil.Be(name, "ffdhe_4096");
                    if (matched)
                    {
                        result = GroupFfdhe4096;
                    }
                    else
                    {
                        matched = TextByteUtil.Be(name, "ffdhe_6144");
                        if (matched)
                        {
                            result = GroupFfdhe6144;
                        }
                        else
                        {
                            matched = TextByteUtil.Be(name, "ffdhe_8192");
                            if (matched)
                            {
                                result = GroupFfdhe8192;
                            }
                            else
                            {
                                matched = TextByteUtil.Be(name, "ecdhe_secp256r1");
                                if (matched)
                                {
                                    result = GroupSecp256r1;
                                }
                                else
                                {
                                    matched = TextByteUtil.Be(name, "ecdhe_secp384r1");
                                    if (matched)
                                    {
                                        result = GroupSecp384r1;
                                    }
                                    else
                                    {
                                        matched = TextByteUtil.Be(name, "ecdhe_secp521r1");
                                        if (matched)
                                        {
                                            result = GroupSecp521r1;
                                        }
                                        else
                                        {
                                            matched = TextByteUtil.Be(name, "ecdhe_x25519");
                                            if (matched)
                                            {
                                                result = GroupX25519;
                                            }
                                            else
                                            {
                                                matched = TextByteUtil.Be(name, "ecdhe_x448");
                                                if (matched)
                                                {
                                                    result = GroupX448;
                                                }
                                                else
                                                {
                                                    throw new CodedException("Not supported group:" + name);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps the ten group ids back to their names. An unknown id does not throw, unlike
        /// GetGroupId; for example, 0x0105 returns "Unknown group name for id: 261".
        /// </summary>
        internal static string GetGroupName(int group)
        {
            bool matched = group == GroupFfdhe2048;
            string result;
            if (matched)
            {
                result = "ffdhe_2048";
            }
            else
            {
                matched = group == GroupFfdhe3072;
                if (matched)
                {
                    result = "ffdhe_3072";
                }
                else
                {
                    matched = group == GroupFfdhe4096;
                    if (matched)
                    {
                        result = "ffdhe_4096";
                    }
                    else
                    {
                        matched = group == GroupFfdhe6144;
                        if (matched)
                        {
                            result = "ffdhe_6144";
                        }
                        else
                        {
                            matched = group == GroupFfdhe8192;
                            if (matched)
                            {
                                result = "ffdhe_8192";
                            }
                            else
                            {
                                matched = group == GroupSecp256r1;
                                if (matched)
                                {
                                    result = "ecdhe_secp256r1";
                                }
                                else
                                {
                                    matched = group == GroupSecp384r1;
                                    if (matched)
                                    {
                                        result = "ecdhe_secp384r1";
                                    }
                                    else
                                    {
                                        matched = group == GroupSecp521r1;
                                        if (matched)
                                        {
                                            result = "ecdhe_secp521r1";
                                        }
                                        else
                                        {
                                            matched = group == GroupX25519;
                                            if (matched)
                                            {
                                                result = "ecdhe_x25519";
                                            }
                                            else
                                            {
                                                matched = group == GroupX448;
                                                if (matched)
                                                {
                                                    result = "ecdhe_x448";
                                                }
                                                else
                                                {
                                                    result = "Unknown group name for id: " + group;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the size in bits for a group id: the FFDHE modulus size, or 256, 384 or 521 for
        /// the three prime ECDHE curves.
        /// </summary>
        internal static int GetGroupKeySize(int group)
        {
            bool matched = group == GroupFfdhe2048;
            int result;
            if (matched)
            {
                result = 2048;
            }
            else
            {
                matched = group == GroupFfdhe3072;
                if (matched)
                {
                    result = 3072;
                }
                else
                {
                    matched = group == GroupFfdhe4096;
                    if (matched)
                    {
                        result = 4096;
                    }
                    else
                    {
                        matched = group == GroupFfdhe6144;
                        if (matched)
                        {
                            result = 6144;
                        }
                        else
                        {
                            matched = group == GroupFfdhe8192;
                            if (matched)
                            {
                                result = 8192;
                            }
                            else
                            {
                                matched = group == GroupSecp256r1;
                                if (matched)
                                {
                                    result = 256;
                                }
                                else
                                {
                                    matched = group == GroupSecp384r1;
                                    if (matched)
                                    {
                                        result = 384;
                                    }
                                    else
                                    {
                                        matched = group == GroupSecp521r1;
                                        if (matched)
                                        {
                                            result = 521;
                                        }
                                        else
                                        {
                                            // GroupX25519 and GroupX448 are not listed above, so
                                            // they throw here like any other id; for example, 29
                                            // gives "Not supported gid:29".
                                            throw new CodedException("Not supported gid:" + group);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
