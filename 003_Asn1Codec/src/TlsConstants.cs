/*
 * Gathers the numeric codes, readable names and ASCII label bytes used by a TLS implementation,
 * along with static helpers that convert between them and match a host name against certificate
 * name text. ParseSignatureScheme and ParseNamedGroup turn names into codes, ignore case, and
 * throw PgpException on any name they do not know. GetSignatureSchemeName and GetNamedGroupName go
 * the other way and return fallback text instead of throwing, while GetHashAlgorithmName and
 * GetDhKeySize throw for codes they do not cover. ParseDistinguishedNames splits comma-separated
 * name text while honouring quotes and backslash escapes, and MatchesCommonName and
 * MatchesSubjectAltName search the entries it returns.
 */
using System;
using System.Text;

namespace Asn1Codec {
  /// <summary>
  /// Every member is static, so the helpers are called on the type itself with no instance state
  /// shared between calls.
  /// </summary>
  internal sealed class TlsConstants {

    // client handshake state
    public const int ClientStateInitial = 0;
    public const int ClientStateHelloSent = 1;
    public const int ClientStateKeyExchange = 2;
    public const int ClientStateFinishedSent = 3;
    public const int ClientStateConnected = 4;
    public const int ClientStateClosed = 5;

    // protocol versions
    public const int ProtocolVersionSsl30 = 768;
    public const int ProtocolVersionTls10 = 769;
    public const int ProtocolVersionTls11 = 770;
    public const int ProtocolVersionTls12 = 771;
    public const int ProtocolVersionTls13 = 772;
    /// <summary>
    /// Draft versions put 0x7F in the high byte and the draft number in the low byte: 32530 is
    /// 0x7F12, where 0x12 is 18, and each later draft adds 1, up to 32535 for draft 23.
    /// </summary>
    public const int DraftVersionTls13Draft18 = 32530;
    public const int DraftVersionTls13Draft19 = 32531;
    public const int DraftVersionTls13Draft20 = 32532;
    public const int DraftVersionTls13Draft21 = 32533;
    public const int DraftVersionTls13Draft22 = 32534;
    public const int DraftVersionTls13Draft23 = 32535;
    /// <summary>
    /// Holds 769, the same value as ProtocolVersionTls10, so SSL 3.0 at 768 falls below this
    /// minimum.
    /// </summary>
    public const int ProtocolVersionMinimum = 769;

    //compression_method
    public const int CompressionMethodNull = 0;
    public const int CompressionMethodDeflate = 1;
    public const int CompressionMethodLzs = 2;

    // lengths
    public const int MasterSecretLength = 48;
    public const int HandshakeFragmentLimit = 5;
    /// <summary>
    /// A handshake message header is one type byte followed by a three-byte length, which adds up
    /// to 4.
    /// </summary>
    public const int HandshakeHeaderLength = 4;
    public const int SessionIdLength = 32;
    public const int PremasterSecretLength = 48;
    public const int SmallBufferLength = 512;

    //NameType
    public const int ServerNameTypeHostName = 0;

    // certificate types
    public const int CertificateTypeX509 = 0;
    public const int CertificateTypeRawPublicKey = 1;
    public const int CertificateTypeOpenPgp = 2;

    // content_type
    public const byte ContentTypeChangeCipherSpec = 20;
    public const byte ContentTypeAlert = 21;
    public const byte ContentTypeHandshake = 22;
    public const byte ContentTypeApplicationData = 23;

    // HandshakeType
    public const byte HandshakeHelloRequest = 0;
    public const byte HandshakeClientHello = 1;
    public const byte HandshakeServerHello = 2;
    public const byte HandshakeHelloVerifyRequest = 3;
    public const byte HandshakeNewSessionTicket = 4;
    public const byte HandshakeEndOfEarlyData = 5;
    public const byte HandshakeHelloRetryRequest = 6;
    public const byte HandshakeEncryptedExtensions = 8;
    public const byte HandshakeKeyUpdate = 24;

    public const int PskKeyExchangeModeReserved = 254;

    //ExtensionType
    public const int ExtensionMaxFragmentLength = 1;
    public const int ExtensionClientCertificateUrl = 2;
    public const int ExtensionTrustedCaKeys = 3;
    public const int ExtensionTruncatedHmac = 4;
    public const int ExtensionStatusRequest = 5;
    public const int ExtensionUserMapping = 6;
    public const int ExtensionClientAuthz = 7;
    public const int ExtensionServerAuthz = 8;
    public const int ExtensionCertType = 9;
    public const int ExtensionSupportedGroups = 10;
    public const int ExtensionEcPointFormats = 11;
    public const int ExtensionSrp = 12;
    public const int ExtensionSignatureAlgorithms = 13;
    public const int ExtensionUseSrtp = 14;
    public const int ExtensionHeartbeat = 15;
    public const int ExtensionAlpn = 16;
    public const int ExtensionStatusRequestV2 = 17;
    public const int ExtensionSignedCertificateTimestamp = 18;
    public const int ExtensionClientCertificateType = 19;
    public const int ExtensionServerCertificateType = 20;
    public const int ExtensionPadding = 21;
    public const int ExtensionEncryptThenMac = 22;
    public const int ExtensionExtendedMasterSecret = 23;
    public const int ExtensionTokenBinding = 24;
    public const int ExtensionCachedInfo = 25;
    public const int ExtensionReserved29 = 29;
    public const int ExtensionReserved30 = 30;
    public const int ExtensionRenegotiationInfo = 65281;
    public const int ExtensionPrivateUseTwo = 65282;

    // HandshakeType (continued)
    public const byte HandshakeCertificate = 11;
    public const byte HandshakeServerKeyExchange = 12;
    public const byte HandshakeCertificateRequest = 13;
    public const byte HandshakeServerHelloDone = 14;
    public const byte HandshakeCertificateVerify = 15;
    public const byte HandshakeClientKeyExchange = 16;
    public const byte HandshakeFinished = 20;

    // AlertLevel
    public const int AlertLevelWarning = 1;
    public const int AlertLevelFatal = 2;

    // AlertType
    public const int AlertCloseNotify = 0;
    public const int AlertUnexpectedMessage = 10;
    public const int AlertBadRecordMac = 20;
    public const int AlertDecryptionFailed = 21;
    public const int AlertRecordOverflow = 22;
    public const int AlertDecompressionFailure = 30;
    public const int AlertHandshakeFailure = 40;
    public const int AlertNoCertificate = 41;
    public const int AlertBadCertificate = 42;
    public const int AlertUnsupportedCertificate = 43;
    public const int AlertCertificateRevoked = 44;
    public const int AlertCertificateExpired = 45;
    public const int AlertCertificateUnknown = 46;
    public const int AlertIllegalParameter = 47;
    public const int AlertUnknownCa = 48;
    public const int AlertAccessDenied = 49;
    public const int AlertDecodeError = 50;
    public const int AlertDecryptError = 51;
    public const int AlertExportRestriction = 60;
    public const int AlertProtocolVersion = 70;
    public const int AlertInsufficientSecurity = 71;
    public const int AlertInternalError = 80;
    public const int AlertInappropriateFallback = 86;
    public const int AlertUserCanceled = 90;
    public const int AlertNoRenegotiation = 100;

    // TLS 1.3
    public const int AlertMissingExtension = 109;
    public const int AlertUnsupportedExtension = 110;
    public const int AlertCertificateUnobtainable = 111;
    public const int AlertUnrecognizedName = 112;
    public const int AlertBadCertificateStatusResponse = 113;
    public const int AlertBadCertificateHashValue = 114;
    public const int AlertUnknownPskIdentity = 115;
    public const int AlertCertificateRequired = 116;
    public const int AlertNoApplicationProtocol = 120;

    //hash
    public const int HashAlgorithmMd5 = 1;
    /// <summary>
    /// Has the same value 1 as HashAlgorithmMd5, and C# rejects two case labels with the same
    /// constant, so only one of them can appear in any one switch.
    /// </summary>
    public const int HashAlgorithmMd5Alias = 1;
    /// <summary>
    /// These hash codes are the high byte of the signature scheme codes further down, e.g. Sha256
    /// is 4 and SchemeRsaPkcs1Sha256 is 0x0401.
    /// </summary>
    public const int HashAlgorithmSha1 = 2;
    public const int HashAlgorithmSha224 = 3;
    public const int HashAlgorithmSha256 = 4;
    public const int HashAlgorithmSha384 = 5;
    public const int HashAlgorithmSha512 = 6;

    public const int StatusCode20 = 20;
    public const int StatusCode0 = 0;
    public const int StatusCode1 = 1;
    public const int StatusCode10 = 10;
    public const int StatusCode11 = 11;
    public const int StatusCode13 = 13;
    public const int StatusCode14 = 14;
    public const int StatusCode15 = 15;
    public const int StatusCode16 = 16;
    public const int StatusCode19 = 19;
    /// <summary>
    /// Has the same value 20 as StatusCode20, so a switch can list only one of them.
    /// </summary>
    public const int StatusCode20Alias = 20;
    public const int StatusCode40 = 40;
    public const int StatusCode41 = 41;
    public const int StatusCode42 = 42;
    public const int StatusCode43 = 43;
    public const int StatusCode44 = 44;
    public const int StatusCode45 = 45;
    public const int StatusCode47 = 47;
    public const int StatusCode48 = 48;
    public const int StatusCode49 = 49;
    public const int StatusCode51 = 51;

    // TLS Supported Group Registry
    public const int NamedGroupSecp256r1Code = 23;
    public const int NamedGroupSecp384r1Code = 24;
    public const int NamedGroupSecp521r1Code = 25;
    public const int NamedGroupX25519Code = 29;
    public const int NamedGroupX448Code = 30;

    public const string NamedGroupNameSecp256r1 = "ecdhe_secp256r1";
    public const string NamedGroupNameSecp384r1 = "ecdhe_secp384r1";
    public const string NamedGroupNameSecp521r1 = "ecdhe_secp521r1";
    public const string NamedGroupNameX25519 = "ecdhe_x25519";
    public const string NamedGroupNameX448 = "ecdhe_x448";

    // Finite Field Diffie-Hellman Parameters
    public const int NamedGroupFfdhe2048 = 256;
    public const int NamedGroupFfdhe3072 = 257;
    public const int NamedGroupFfdhe4096 = 258;
    public const int NamedGroupFfdhe6144 = 259;
    public const int NamedGroupFfdhe8192 = 260;

    public const string NamedGroupNameFfdhe2048 = "ffdhe_2048";
    public const string NamedGroupNameFfdhe3072 = "ffdhe_3072";
    public const string NamedGroupNameFfdhe4096 = "ffdhe_4096";
    public const string NamedGroupNameFfdhe6144 = "ffdhe_6144";
    public const string NamedGroupNameFfdhe8192 = "ffdhe_8192";

    public const int HashSignatureNone = 0;
    public const int HashSignatureAnonymous = 1;

    // TLS Signature Scheme / SignatureSchemes

    /* RSASSA_PKCS1_v1_5 algorithms */
    public const int SchemeRsaPkcs1Sha256 = 1025;
    public const int SchemeRsaPkcs1Sha384 = 1281;
    public const int SchemeRsaPkcs1Sha512 = 1537;

    public const string SchemeNameRsaPkcs1Sha256 = "rsa_pkcs1_sha256";
    public const string SchemeNameRsaPkcs1Sha384 = "rsa_pkcs1_sha384";
    public const string SchemeNameRsaPkcs1Sha512 = "rsa_pkcs1_sha512";

    /* ECDSA algorithms */
    public const int SchemeEcdsaSecp256r1Sha256 = 1027;
    public const int SchemeEcdsaSecp384r1Sha384 = 1283;
    public const int SchemeEcdsaSecp521r1Sha512 = 1539;

    public const string SchemeNameEcdsaSecp256r1Sha256 = "ecdsa_secp256r1_sha256";
    public const string SchemeNameEcdsaSecp384r1Sha384 = "ecdsa_secp384r1_sha384";
    public const string SchemeNameEcdsaSecp521r1Sha512 = "ecdsa_secp521r1_sha512";

    /* RSASSA-PSS algorithms */
    public const int SchemeRsaPssSha256 = 2052;
    public const int SchemeRsaPssSha384 = 2053;
    public const int SchemeRsaPssSha512 = 2054;

    public const string SchemeNameRsaPssSha256 = "rsa_pss_sha256";
    public const string SchemeNameRsaPssSha384 = "rsa_pss_sha384";
    public const string SchemeNameRsaPssSha512 = "rsa_pss_sha512";

    /* EdDSA algorithms */
    public const int SchemeEd25519 = 2055;
    public const int SchemeEd448 = 2056;

    public const string SchemeNameEd25519 = "ed25519";
    public const string SchemeNameEd448 = "ed448";

    /* Legacy algorithms */
    public const int SchemeRsaPkcs1Sha1Code = 513;
    public const int SchemeEcdsaSha1Code = 515;

    /// <summary>
    /// SignatureAnonymousFlag and SignatureNoneFlag both hold 0, so the two cannot be told apart by
    /// value.
    /// </summary>
    public const int SignatureAnonymousFlag = 0;
    public const int SignatureRsaFlag = 1;
    public const int SignatureNoneFlag = 0;

    /// <summary>
    /// Label arrays are built once, when the type initializes, as the ASCII bytes of their text;
    /// they are public, non-readonly static arrays shared by every caller, so writing into one or
    /// reassigning it changes it for all later users.
    /// </summary>
    public static byte[] LabelMasterSecret = Encoding.ASCII.GetBytes("master secret");
    public static byte[] LabelClientFinished = Encoding.ASCII.GetBytes("client finished");
    public static byte[] LabelServerFinished = Encoding.ASCII.GetBytes("server finished");
    public static byte[] LabelKeyExpansion = Encoding.ASCII.GetBytes("key expansion");
    public static byte[] LabelClientWriteKey = Encoding.ASCII.GetBytes("client write key");
    public static byte[] LabelServerWriteKey = Encoding.ASCII.GetBytes("server write key");
    public static byte[] LabelIvBlock = Encoding.ASCII.GetBytes("IV block");
    public static byte[] LabelClnt = Encoding.ASCII.GetBytes("CLNT");
    public static byte[] LabelSrvr = Encoding.ASCII.GetBytes("SRVR");
    public static uint SecurityStatusSuccess = 0u;
    public static uint SecurityStatusLow = 2148204801u;
    public static uint SecurityStatusHigh = 2148204809u;
    public static byte[] LabelExternalPskBinderKey = Encoding.ASCII.GetBytes("external psk binder key");
    public static byte[] LabelResumptionPskBinderKey = Encoding.ASCII.GetBytes("resumption psk binder key");
    public static byte[] LabelClientEarlyTrafficSecret = Encoding.ASCII.GetBytes("client early traffic secret");
    public static byte[] LabelEarlyExporterMasterSecret = Encoding.ASCII.GetBytes("early exporter master secret");
    public static byte[] LabelClientHandshakeTrafficSecret = Encoding.ASCII.GetBytes("client handshake traffic secret");
    public static byte[] LabelServerHandshakeTrafficSecret = Encoding.ASCII.GetBytes("server handshake traffic secret");
    public static byte[] LabelClientApplicationTrafficSecret = Encoding.ASCII.GetBytes("client application traffic secret");
    public static byte[] LabelServerApplicationTrafficSecret = Encoding.ASCII.GetBytes("server application traffic secret");
    public static byte[] LabelExporterMasterSecret = Encoding.ASCII.GetBytes("exporter master secret");
    public static byte[] LabelResumptionMasterSecret = Encoding.ASCII.GetBytes("resumption master secret");
    public static byte[] LabelFinished = Encoding.ASCII.GetBytes("finished");
    /// <summary>
    /// Both CertificateVerify labels begin with the same bytes that LabelTls13Prefix holds.
    /// </summary>
    public static byte[] LabelServerCertificateVerify = Encoding.ASCII.GetBytes("TLS 1.3, server CertificateVerify");
    public static byte[] LabelClientCertificateVerify = Encoding.ASCII.GetBytes("TLS 1.3, client CertificateVerify");
    public static byte[] LabelClientHandshakeTraffic = Encoding.ASCII.GetBytes("c hs traffic");
    public static byte[] LabelServerHandshakeTraffic = Encoding.ASCII.GetBytes("s hs traffic");
    public static byte[] LabelClientApplicationTraffic = Encoding.ASCII.GetBytes("c ap traffic");
    public static byte[] LabelServerApplicationTraffic = Encoding.ASCII.GetBytes("s ap traffic");
    public static byte[] LabelDerived = Encoding.ASCII.GetBytes("derived");
    public static byte[] LabelEmpty = Encoding.ASCII.GetBytes("");

    /// <summary>
    /// Equal to the opening bytes of LabelServerCertificateVerify and LabelClientCertificateVerify.
    /// </summary>
    public static byte[] LabelTls13Prefix = Encoding.ASCII.GetBytes("TLS 1.3, ");

    // TLS 1.3 downgrade markers
    public static byte[] DowngradeTls12Marker = new byte[] {
            0x44,0x4F,0x57,0x4E,0x47,0x52,0x44,0x01
    };
    /// <summary>
    /// Both downgrade markers are eight bytes long and differ only in their last byte, 0x00 here
    /// against 0x01 in DowngradeTls12Marker.
    /// </summary>
    public static byte[] DowngradeTls11Marker = new byte[] {
      0x44, 0x4F, 0x57, 0x4E, 0x47, 0x52, 0x44, 0x00
    };

    public static byte[] EmptyBytes = new byte[] { };

    /// <summary>
    /// Returns a new array holding the bytes of p_nonce followed by those of p2; neither input is
    /// changed, and a null input throws.
    /// </summary>
    internal static byte[] ConcatBytes(byte[] p_nonce, byte[] p2)
    {
      var arr = new byte[p_nonce.Length + p2.Length];
      Array.Copy(p_nonce, 0, arr, 0, p_nonce.Length);
      // The second array starts right after the first: joining 3 bytes and 2 bytes gives 5 bytes,
      // with p2 at offsets 3 and 4.
      Array.Copy(p2, 0, arr, p_nonce.Length, p2.Length);
      return arr;
    }

    /// <summary>
    /// Three-part form of the join above; each part begins at the sum of the lengths before it.
    /// </summary>
    internal static byte[] ConcatBytes(byte[] p_nonce, byte[] p2, byte[] p3)
    {
      var arr = new byte[p_nonce.Length + p2.Length + p3.Length];
      Array.Copy(p_nonce, 0, arr, 0, p_nonce.Length);
      Array.Copy(p2, 0, arr, p_nonce.Length, p2.Length);
      // p3 starts after both earlier arrays, e.g. parts of 2, 3 and 4 bytes place p3 at offsets 5
      // to 8 of a 9-byte result.
      Array.Copy(p3, 0, arr, p_nonce.Length + p2.Length, p3.Length);
      return arr;
    }

    /// <summary>
    /// Maps an alert code to its upper-case name, with earlyData only able to change the answer for
    /// code 1.
    /// </summary>
    internal static string GetAlertName(int alert, bool earlyData)
    {
      // Runs before the switch, because 1 is not one of its cases: with earlyData false, code 1
      // reaches the default text.
      if (alert == 1 && earlyData)
        return "ENDOFEARLYDATA";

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
        // Any code without a case of its own, as well as negative values, ends here.
        default:
          return "UNKOWN_ALERT";
      }
    }

    internal static bool IsTlsContentType(byte contentType)
    {
      // Inclusive range 20 to 23: 22 (handshake) gives true, while 19 and 24 give false.
      return contentType >= ContentTypeChangeCipherSpec && contentType <= ContentTypeApplicationData;
    }

    internal static int ParseHex(string s)
    {
      // Reads s as base-16 text, e.g. "41" gives 65 and "ff" gives 255; text that is not hex
      // throws FormatException.
      return Convert.ToInt32(s, 16);
    }

    internal static bool IsSpecialDnChar(char arg)
    {
      // These ten characters may follow a backslash in a name and then stand for themselves
      // instead of starting a hex escape.
      return arg == ',' || arg == '=' || arg == '+' || arg == '<' || arg == '>'
             || arg == '#' || arg == ':' || arg == ';' || arg == '\\' || arg == '"';
    }

    // splits a distinguished name or name list on commas, honouring quotes and escapes
    internal static NamespaceList ParseDistinguishedNames(string val)
    {
      // sb collects the current entry, and buf collects the hex digits of an escape outside
      // quotes; a null val throws at val.Length.
      var sb = "";

      var ret = new NamespaceList();

      // backslashes marks that the previous character was an unconsumed backslash, and quoted
      // marks that the scan is between double quotes.
      var backslashes = false;
      var quoted = false;
      var buf = "";

      for (var i = 0; i < val.Length; ++i)
      {
        var ch = val[i];

        // Inside quotes, commas and special characters are kept as text, and only a backslash or a
        // closing quote has any effect.
        if (quoted)
        {
          // Inside quotes, a backslash keeps the next character as it is, so \" adds a quote
          // without ending the quoted part.
          if (backslashes)
          {
            sb = sb + ch;
            backslashes = false;
          }
          else if (ch == '\\')
          {
            backslashes = true;
          }
          else if (ch == '"')
          {
            // The quote marks themselves are never copied into the entry.
            quoted = false;
          }
          else
          {
            sb = sb + ch;
          }
        }
        else if (backslashes)
        {
          // Outside quotes, a backslash before one of the special characters keeps that character,
          // so a\,b stays one entry, "a,b".
          if (IsSpecialDnChar(ch))
          {
            sb = sb + ch;
            backslashes = false;
          }
          else if (buf.Length == 0)
          {
            // The first hex digit of an escape is held until a second digit arrives.
            buf = buf + ch;
          }
          else
          {
            buf = buf + ch;
            // Two digits make one character: \41 gathers "41", ParseHex gives 65, and that adds
            // 'A'.
            sb = sb + (char) ParseHex(buf);
            backslashes = false;
          }
        }
        else if (ch == ',')
        {
          // A comma outside quotes closes the entry with surrounding spaces trimmed; two commas in
          // a row add an empty string.
          ret.Add(sb.Trim());
          sb = "";
        }
        else if (ch == '\\')
        {
          backslashes = true;
          // buf is cleared at each new escape so that digits from an earlier escape are not
          // reused.
          buf = "";
        }
        else if (ch == '"')
        {
          quoted = true;
        }
        else
        {
          sb = sb + ch;
        }
      }

      // Text after the last comma is added only when sb is not empty, so a trailing comma adds no
      // empty entry, and an escape left unfinished at the end is dropped.
      if (sb.Length > 0)
        ret.Add(sb.Trim());

      return (ret);
    }

    /// <summary>
    /// Returns the result for the first entry that begins "cn=" in any case, and false when no
    /// entry does; later cn entries are never compared.
    /// </summary>
    internal static bool MatchesCommonName(string dn, string host)
    {
      var ary = ParseDistinguishedNames(dn);

      for (var i = 0; i < ary.ItemCount(); i++)
      {
        var name = ((string)ary.GetItemAt(i)).ToLower();

        if (name.StartsWith("cn="))
        {
          // Everything after "cn=" is compared to host without regard to case, so "CN=Example.com"
          // matches "example.com", while "CN = x" is not taken as a cn entry.
          return (string.Compare(host, name.Substring(3), true) == 0);
        }
      }

      return (false);
    }

    /// <summary>
    /// Returns true when any entry is a "dns:" or "ip:" entry whose value equals host without
    /// regard to case, and false for a null or empty argument.
    /// </summary>
    internal static bool MatchesSubjectAltName(string subject, string host)
    {
      if (string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(host))
        return (false);

      var ary = ParseDistinguishedNames(subject);

      for (var i = 0; i < ary.ItemCount(); i++)
      {
        var name = ((string)ary.GetItemAt(i)).ToLower();

        // The prefix length decides the cut: "dns:" is 4 characters and "ip:" is 3, so
        // "DNS:host.test" compares "host.test".
        if (name.StartsWith("dns:") && string.Compare(host, name.Substring(4), true) == 0
            ||
            name.StartsWith("ip:") && string.Compare(host, name.Substring(3), true) == 0)
        {
          return (true);
        }
      }

      return (false);
    }

    internal static bool EqualsIgnoreCase(string a, string b)
    {
      // Ignores case, and two null strings compare equal.
      return string.Compare(a, b, true) == 0;
    }

    /// <summary>
    /// Maps a scheme name, in any case, to its numeric code, e.g. "RSA_PSS_SHA256" gives 2052.
    /// </summary>
    internal static int ParseSignatureScheme(string signatureScheme)
    {
      if (EqualsIgnoreCase(signatureScheme, SchemeNameRsaPkcs1Sha256))
        return SchemeRsaPkcs1Sha256;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameRsaPkcs1Sha384))
        return SchemeRsaPkcs1Sha384;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameRsaPkcs1Sha512))
        return SchemeRsaPkcs1Sha512;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameEcdsaSecp256r1Sha256))
        return SchemeEcdsaSecp256r1Sha256;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameEcdsaSecp384r1Sha384))
        return SchemeEcdsaSecp384r1Sha384;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameEcdsaSecp521r1Sha512))
        return SchemeEcdsaSecp521r1Sha512;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameRsaPssSha256))
        return SchemeRsaPssSha256;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameRsaPssSha384))
        return SchemeRsaPssSha384;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameRsaPssSha512))
        return SchemeRsaPssSha512;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameEd25519))
        return SchemeEd25519;
      if (EqualsIgnoreCase(signatureScheme, SchemeNameEd448))
        return SchemeEd448;
      // Names outside the eleven listed above, the legacy schemes among them, throw PgpException.
      throw new PgpException("Not supported signature scheme:" + signatureScheme);
    }

    /// <summary>
    /// Reverse of ParseSignatureScheme; it never throws, because an unknown code comes back as its
    /// decimal text, e.g. 513 gives "513".
    /// </summary>
    internal static string GetSignatureSchemeName(int signatureScheme)
    {
      String ret = "";
      if (signatureScheme == SchemeRsaPkcs1Sha256)
        ret = SchemeNameRsaPkcs1Sha256;
      else if (signatureScheme == SchemeRsaPkcs1Sha384)
        ret = SchemeNameRsaPkcs1Sha384;
      else if (signatureScheme == SchemeRsaPkcs1Sha512)
        ret = SchemeNameRsaPkcs1Sha512;
      else if (signatureScheme == SchemeEcdsaSecp256r1Sha256)
        ret = SchemeNameEcdsaSecp256r1Sha256;
      else if (signatureScheme == SchemeEcdsaSecp384r1Sha384)
        ret = SchemeNameEcdsaSecp384r1Sha384;
      else if (signatureScheme == SchemeEcdsaSecp521r1Sha512)
        ret = SchemeNameEcdsaSecp521r1Sha512;
      else if (signatureScheme == SchemeRsaPssSha256)
        ret = SchemeNameRsaPssSha256;
      else if (signatureScheme == SchemeRsaPssSha384)
        ret = SchemeNameRsaPssSha384;
      else if (signatureScheme == SchemeRsaPssSha512)
        ret = SchemeNameRsaPssSha512;
      else if (signatureScheme == SchemeEd25519)
        ret = SchemeNameEd25519;
      else if (signatureScheme == SchemeEd448)
        ret = SchemeNameEd448;
      else
        ret = signatureScheme.ToString();
      return ret;
    }

    /// <summary>
    /// Returns the hash name that a scheme code carries, e.g. 1283 gives "SHA384".
    /// </summary>
    internal static string GetHashAlgorithmName(int signaturescheme)
    {
      string ret = "";

      switch (signaturescheme)
      {
        case SchemeRsaPkcs1Sha256:
          ret = "SHA256";
          break;
        case SchemeRsaPkcs1Sha384:
          ret = "SHA384";
          break;
        case SchemeRsaPkcs1Sha512:
          ret = "SHA512";
          break;
        case SchemeEcdsaSecp256r1Sha256:
          ret = "SHA256";
          break;
        case SchemeEcdsaSecp384r1Sha384:
          ret = "SHA384";
          break;
        case SchemeEcdsaSecp521r1Sha512:
          ret = "SHA512";
          break;
        case SchemeRsaPssSha256:
          ret = "SHA256";
          break;
        case SchemeRsaPssSha384:
          ret = "SHA384";
          break;
        case SchemeRsaPssSha512:
          ret = "SHA512";
          break;
        default:
          // EdDSA, legacy and unknown codes throw PgpException instead of returning a name.
          throw new PgpException("Unknown signature scheme:" + signaturescheme);
      }

      return ret;
    }

    /// <summary>
    /// Maps a group name, in any case, to its code, e.g. "FFDHE_3072" gives 257 and "ecdhe_x25519"
    /// gives 29; other names throw PgpException.
    /// </summary>
    internal static int ParseNamedGroup(string group)
    {
      if (EqualsIgnoreCase(group, NamedGroupNameFfdhe2048))
        return NamedGroupFfdhe2048;
      if (EqualsIgnoreCase(group, NamedGroupNameFfdhe3072))
        return NamedGroupFfdhe3072;
      if (EqualsIgnoreCase(group, NamedGroupNameFfdhe4096))
        return NamedGroupFfdhe4096;
      if (EqualsIgnoreCase(group, NamedGroupNameFfdhe6144))
        return NamedGroupFfdhe6144;
      if (EqualsIgnoreCase(group, NamedGroupNameFfdhe8192))
        return NamedGroupFfdhe8192;
      if (EqualsIgnoreCase(group, NamedGroupNameSecp256r1))
        return NamedGroupSecp256r1Code;
      if (EqualsIgnoreCase(group, NamedGroupNameSecp384r1))
        return NamedGroupSecp384r1Code;
      if (EqualsIgnoreCase(group, NamedGroupNameSecp521r1))
        return NamedGroupSecp521r1Code;
      if (EqualsIgnoreCase(group, NamedGroupNameX25519))
        return NamedGroupX25519Code;
      if (EqualsIgnoreCase(group, NamedGroupNameX448))
        return NamedGroupX448Code;
      throw new PgpException("Not supported group:" + group);
    }

    internal static string GetNamedGroupName(int gid)
    {
      // Reverse of ParseNamedGroup; an unknown id returns a message containing the number instead
      // of throwing, so callers cannot tell failure from the result type alone.
      string ret = "";

      if (gid == NamedGroupFfdhe2048)
        ret = NamedGroupNameFfdhe2048;
      else if (gid == NamedGroupFfdhe3072)
        ret = NamedGroupNameFfdhe3072;
      else if (gid == NamedGroupFfdhe4096)
        ret = NamedGroupNameFfdhe4096;
      else if (gid == NamedGroupFfdhe6144)
        ret = NamedGroupNameFfdhe6144;
      else if (gid == NamedGroupFfdhe8192)
        ret = NamedGroupNameFfdhe8192;
      else if (gid == NamedGroupSecp256r1Code)
        ret = NamedGroupNameSecp256r1;
      else if (gid == NamedGroupSecp384r1Code)
        ret = NamedGroupNameSecp384r1;
      else if (gid == NamedGroupSecp521r1Code)
        ret = NamedGroupNameSecp521r1;
      else if (gid == NamedGroupX25519Code)
        ret = NamedGroupNameX25519;
      else if (gid == NamedGroupX448Code)
        ret = NamedGroupNameX448;
      else
        ret = "Unknown group name for id: " + gid;

      return ret;
    }

    /// <summary>
    /// Returns the key size in bits for a group, e.g. 257 gives 3072 and 25 gives 521.
    /// </summary>
    internal static int GetDhKeySize(int gid)
    {
      int ret;

      // X25519 (29) and X448 (30) have no branch, so they throw PgpException the same way unknown
      // ids do.
      if (gid == NamedGroupFfdhe2048)
        ret = 2048;
      else if (gid == NamedGroupFfdhe3072)
        ret = 3072;
      else if (gid == NamedGroupFfdhe4096)
        ret = 4096;
      else if (gid == NamedGroupFfdhe6144)
        ret = 6144;
      else if (gid == NamedGroupFfdhe8192)
        ret = 8192;
      else if (gid == NamedGroupSecp256r1Code)
        ret = 256;
      else if (gid == NamedGroupSecp384r1Code)
        ret = 384;
      else if (gid == NamedGroupSecp521r1Code)
        ret = 521;
      else
        throw new PgpException("Not supported gid:" + gid);

      return ret;
    }

  }
}
