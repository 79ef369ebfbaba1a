/*
 * Collects the numeric codes, names and byte labels of a TLS stack in one static class, and adds
 * small helpers that convert between them: signature scheme and group names to ids and back, alert
 * codes to upper-case names, a scheme to its hash name, and a group to its key size. The byte
 * labels are built once from ASCII text by BufferHelper when the type is first used, and every
 * caller shares them. SplitQuotedList breaks a comma-separated list, which may contain quotes and
 * backslash escapes, into trimmed entries. MatchesCommonName and MatchesSubjectAltName run it over
 * a name list and pass the prefixed entries to WildcardMatcher3 to test a host or address.
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// All members are const or static, so nothing here needs an instance and every value is
	/// reached through the type name.
	/// </summary>
	internal sealed class TlsConstants
	{
        /// <summary>
        /// Shares the value 0 with CloseNotifyAlert further down, and is not one of the two alert
        /// levels, 1 and 2, defined later.
        /// </summary>
        public const int CloseNotifyAlertLevel = 0;
        /// <summary>
        /// Security levels run from 1 to 5 as plain ints, and nothing in this class checks that a
        /// value stays in that range.
        /// </summary>
        public const int SecurityLevel1 = 1;
        public const int SecurityLevel2 = 2;
        public const int SecurityLevel3 = 3;
        public const int SecurityLevel4 = 4;
        public const int SecurityLevel5 = 5;

        /* Protocol versions */
        public const int Ssl30Version = 0x0300;
        /// <summary>
        /// Every version keeps 3 in the high byte and raises the low byte by one per step, so
        /// 0x0303 is greater than 0x0301 and versions can be ordered as plain ints.
        /// </summary>
        public const int Tls10Version = 0x0301;
        public const int Tls11Version = 0x0302;
        public const int Tls12Version = 0x0303;
        public const int Tls13Version = 0x0304;

        /// <summary>
        /// These six codes share the high byte 0x7F and run consecutively from 0x7F12. They are
        /// larger than any byte, so they cannot be confused with the one-byte handshake type
        /// constants below.
        /// </summary>
        public const int EncryptedExtensionsMessageType = 0x7F12;
        public const int HelloRetryRequestMessageType = 0x7F13;
        public const int ClientHelloMessageType = 0x7F14;
        public const int ServerHelloMessageType = 0x7F15;
        public const int CertificateMessageType = 0x7F16;
        public const int FinishedMessageType = 0x7F17;

        /// <summary>
        /// Equals Tls10Version, 0x0301.
        /// </summary>
        public const int DefaultClientVersion = 0x0301;

        /* Cipher types */
        public const int StreamCipherType = 0;
        public const int BlockCipherType = 1;
        public const int AeadCipherType = 2;

        public const int MasterSecretLength = 48;
        public const int RecordHeaderLength = 5;
        public const int HandshakeHeaderLength = 4;
        public const int RandomLength = 32;
        public const int PreMasterSecretLength = 48;
        public const int ExportRsaKeyBits = 512;

        public const int NullCompressionMethod = 0;
        public const int ModeNone = 0;
        public const int ModeClient = 1;
        public const int ModeServer = 2;

        /* Content types */
        public const byte ChangeCipherSpecContentType = 20;
        /// <summary>
        /// These four content types, 20 to 23, are the only values IsNotTlsRecordType accepts.
        /// </summary>
        public const byte AlertContentType = 21;
        public const byte HandshakeContentType = 22;
        public const byte ApplicationDataContentType = 23;

        /* Handshake types */
        public const byte HandshakeHelloRequest = 0;
        public const byte HandshakeClientHello = 1;
        public const byte HandshakeServerHello = 2;
        public const byte HandshakeHelloVerifyRequest = 3;
        public const byte HandshakeNewSessionTicket = 4;
        public const byte HandshakeEndOfEarlyData = 5;
        public const byte HandshakeHelloRetryRequest = 6;
        public const byte HandshakeEncryptedExtensions = 8;
        public const byte HandshakeKeyUpdate = 24;
        /// <summary>
        /// Declared int, unlike the byte handshake constants around it, so storing it in a byte
        /// field needs a cast even though 254 fits.
        /// </summary>
        public const int HandshakeMessageHash = 254;

        /* Named curves */
        public const int Sect163k1Curve = 1;
        /// <summary>
        /// Curve ids 1 to 25 are consecutive and then jump to 29 and 30. Ids 23, 24, 25, 29 and 30
        /// equal the matching group ids further down.
        /// </summary>
        public const int Sect163r1Curve = 2;
        public const int Sect163r2Curve = 3;
        public const int Sect193r1Curve = 4;
        public const int Sect193r2Curve = 5;
        public const int Sect233k1Curve = 6;
        public const int Sect233r1Curve = 7;
        public const int Sect239k1Curve = 8;
        public const int Sect283k1Curve = 9;
        public const int Sect283r1Curve = 10;
        public const int Sect409k1Curve = 11;
        public const int Sect409r1Curve = 12;
        public const int Sect571k1Curve = 13;
        public const int Sect571r1Curve = 14;
        public const int Secp160k1Curve = 15;
        public const int Secp160r1Curve = 16;
        public const int Secp160r2Curve = 17;
        public const int Secp192k1Curve = 18;
        public const int Secp192r1Curve = 19;
        public const int Secp224k1Curve = 20;
        public const int Secp224r1Curve = 21;
        public const int Secp256k1Curve = 22;
        public const int Secp256r1Curve = 23;
        public const int Secp384r1Curve = 24;
        public const int Secp521r1Curve = 25;
        public const int X25519Curve = 29;
        public const int X448Curve = 30;
        /// <summary>
        /// The two arbitrary explicit curve ids sit at 0xff01 and 0xff02, far above the named
        /// curves, and no helper in this class maps them.
        /// </summary>
        public const int ArbitraryExplicitPrimeCurves = 0xff01;
        public const int ArbitraryExplicitChar2Curves = 0xff02;

        /// <summary>
        /// The handshake type list continues here with byte codes 11 to 16 and 20.
        /// </summary>
        public const byte HandshakeCertificate = 11;
        public const byte HandshakeServerKeyExchange = 12;
        public const byte HandshakeCertificateRequest = 13;
        public const byte HandshakeServerHelloDone = 14;
        public const byte HandshakeCertificateVerify = 15;
        public const byte HandshakeClientKeyExchange = 16;
        public const byte HandshakeFinished = 20;

        /* Alert levels */
        public const int WarningAlertLevel = 1;
        public const int FatalAlertLevel = 2;

        /* Alert descriptions */
        public const int CloseNotifyAlert = 0;
        /// <summary>
        /// GetAlertName looks up these codes by name, but not all of them have a case there:
        /// InappropriateFallbackAlert and every code from 109 upward fall to its default text.
        /// </summary>
        public const int UnexpectedMessageAlert = 10;
        public const int BadRecordMacAlert = 20;
        public const int DecryptionFailedAlert = 21;
        public const int RecordOverflowAlert = 22;
        public const int DecompressionFailureAlert = 30;
        public const int HandshakeFailureAlert = 40;
        public const int NoCertificateAlert = 41;
        public const int BadCertificateAlert = 42;
        public const int UnsupportedCertificateAlert = 43;
        public const int CertificateRevokedAlert = 44;
        public const int CertificateExpiredAlert = 45;
        public const int CertificateUnknownAlert = 46;
        public const int IllegalParameterAlert = 47;
        public const int UnknownCaAlert = 48;
        public const int AccessDeniedAlert = 49;
        public const int DecodeErrorAlert = 50;
        public const int DecryptErrorAlert = 51;
        public const int ExportRestrictionAlert = 60;
        public const int ProtocolVersionAlert = 70;
        public const int InsufficientSecurityAlert = 71;
        public const int InternalErrorAlert = 80;
        public const int InappropriateFallbackAlert = 86;
        public const int UserCanceledAlert = 90;
        public const int NoRenegotiationAlert = 100;
        public const int MissingExtensionAlert = 109;
        public const int UnsupportedExtensionAlert = 110;
        public const int CertificateUnobtainableAlert = 111;
        public const int UnrecognizedNameAlert = 112;
        public const int BadCertificateStatusResponseAlert = 113;
        public const int BadCertificateHashValueAlert = 114;
        public const int UnknownPskIdentityAlert = 115;
        public const int CertificateRequiredAlert = 116;
        public const int NoApplicationProtocolAlert = 120;

        public const int OcspStatusType = 1;

        /* Client certificate types */
        public const int RsaSignCertType = 1;
        public const int DssSignCertType = 2;
        public const int RsaFixedDhCertType = 3;
        public const int DssFixedDhCertType = 4;
        public const int RsaEphemeralDhCertType = 5;
        public const int DssEphemeralDhCertType = 6;
        public const int FortezzaDmsCertType = 20;

        /* Extension types */
        public const int ServerNameExtension = 0;
        public const int MaxFragmentLengthExtension = 1;
        public const int SupportedGroupsExtension = 10;
        public const int EcPointFormatsExtension = 11;
        public const int SignatureAlgorithmsExtension = 13;
        public const int UseSrtpExtension = 14;
        public const int HeartbeatExtension = 15;
        public const int AlpnExtension = 16;
        public const int ClientCertificateTypeExtension = 19;
        public const int ServerCertificateTypeExtension = 20;
        public const int KeyShareDraftExtension = 40;
        public const int PreSharedKeyExtension = 41;
        public const int EarlyDataExtension = 42;
        public const int SupportedVersionsExtension = 43;
        public const int CookieExtension = 44;
        public const int PskKeyExchangeModesExtension = 45;
        public const int CertificateAuthoritiesExtension = 47;
        public const int OidFiltersExtension = 48;
        public const int PostHandshakeAuthExtension = 49;
        public const int KeyShareExtension = 51;

        /* Named groups */
        public const int Secp256r1GroupId = 23;
        /// <summary>
        /// NamedGroupNameToId, NamedGroupIdToName and NamedGroupKeyBits pair these ids with the
        /// name strings below, so a new group has to be added to each helper to keep them
        /// consistent.
        /// </summary>
        public const int Secp384r1GroupId = 24;
        public const int Secp521r1GroupId = 25;
        public const int X25519GroupId = 29;
        public const int X448GroupId = 30;

        public const string EcdheSecp256r1Group = "ecdhe_secp256r1";
        public const string EcdheSecp384r1Group = "ecdhe_secp384r1";
        public const string EcdheSecp521r1Group = "ecdhe_secp521r1";
        public const string EcdheX25519Group = "ecdhe_x25519";
        public const string EcdheX448Group = "ecdhe_x448";

        /// <summary>
        /// Finite-field group ids 256 to 260 sit above every elliptic-curve id, so the two families
        /// never share a value.
        /// </summary>
        public const int FfdheGroup2048 = 256;
        public const int FfdheGroup3072 = 257;
        public const int FfdheGroup4096 = 258;
        public const int FfdheGroup6144 = 259;
        public const int FfdheGroup8192 = 260;

        public const string FfdheGroup2048Name = "ffdhe_2048";
        public const string FfdheGroup3072Name = "ffdhe_3072";
        public const string FfdheGroup4096Name = "ffdhe_4096";
        public const string FfdheGroup6144Name = "ffdhe_6144";
        public const string FfdheGroup8192Name = "ffdhe_8192";

        /* PSK key exchange modes */
        public const int PskKeMode = 0;
        public const int PskDheKeMode = 1;

        /* Signature schemes */
        public const int RsaPkcs1Sha256Scheme = 0x0401;
        /// <summary>
        /// Within the RSA PKCS#1 and ECDSA families the low byte stays fixed (01 and 03) while the
        /// high byte rises 4, 5, 6 with the hash. The RSA-PSS and EdDSA codes run consecutively
        /// from 0x0804.
        /// </summary>
        public const int RsaPkcs1Sha384Scheme = 0x0501;
        public const int RsaPkcs1Sha512Scheme = 0x0601;

        public const string RsaPkcs1Sha256Name = "rsa_pkcs1_sha256";
        public const string RsaPkcs1Sha384Name = "rsa_pkcs1_sha384";
        public const string RsaPkcs1Sha512Name = "rsa_pkcs1_sha512";

        public const int EcdsaSecp256r1Sha256Scheme = 0x0403;
        public const int EcdsaSecp384r1Sha384Scheme = 0x0503;
        public const int EcdsaSecp521r1Sha512Scheme = 0x0603;

        public const string EcdsaSecp256r1Sha256Name = "ecdsa_secp256r1_sha256";
        public const string EcdsaSecp384r1Sha384Name = "ecdsa_secp384r1_sha384";
        public const string EcdsaSecp521r1Sha512Name = "ecdsa_secp521r1_sha512";

        public const int RsaPssSha256Scheme = 0x0804;
        public const int RsaPssSha384Scheme = 0x0805;
        public const int RsaPssSha512Scheme = 0x0806;

        public const string RsaPssSha256Name = "rsa_pss_sha256";
        public const string RsaPssSha384Name = "rsa_pss_sha384";
        public const string RsaPssSha512Name = "rsa_pss_sha512";

        public const int Ed25519Scheme = 0x0807;
        public const int Ed448Scheme = 0x0808;

        public const string Ed25519Name = "ed25519";
        public const string Ed448Name = "ed448";

        /// <summary>
        /// These two codes have no name constant. SignatureSchemeToId cannot produce them,
        /// SignatureSchemeToName prints them as decimal (0x0201 gives "513"), and
        /// SignatureSchemeHashName throws for them.
        /// </summary>
        public const int RsaPkcs1Sha1Scheme = 0x0201;
        public const int EcdsaSha1Scheme = 0x0203;

        /* Key update */
        public const int UpdateNotRequested = 0;
        public const int UpdateRequested = 1;

        public const int UncompressedPointFormat = 0;

        /// <summary>
        /// These labels are public static arrays that are not readonly, so every caller shares one
        /// instance. Writing into one, or reassigning the field, changes it for all later users, so
        /// treat them as read-only.
        /// </summary>
        public static byte[] MasterSecretLabel = BufferHelper.ToAsciiBytes("master secret");
        public static byte[] ClientFinishedLabel = BufferHelper.ToAsciiBytes("client finished");
        public static byte[] ServerFinishedLabel = BufferHelper.ToAsciiBytes("server finished");

        public static byte[] KeyExpansionLabel = BufferHelper.ToAsciiBytes("key expansion");

        public static byte[] ClientWriteKeyLabel = BufferHelper.ToAsciiBytes("client write key");
        public static byte[] ServerWriteKeyLabel = BufferHelper.ToAsciiBytes("server write key");
        public static byte[] IvBlockLabel = BufferHelper.ToAsciiBytes("IV block");
        /// <summary>
        /// The two sender labels are four bytes each, unlike the longer phrase labels above.
        /// </summary>
        public static byte[] ClientSenderLabel = BufferHelper.ToAsciiBytes("CLNT");
        public static byte[] ServerSenderLabel = BufferHelper.ToAsciiBytes("SRVR");

        public static uint ZeroStatusCode = 0x00000000;
        public static uint ErrorStatusBase = 0x800B0101;
        public static uint ErrorStatusCode = 0x800B0109;


        /*
         * TLS 1.3
        */
        public static byte[] ExternalPskBinderKeyLabel = BufferHelper.ToAsciiBytes("external psk binder key");
        public static byte[] ResumptionPskBinderKeyLabel = BufferHelper.ToAsciiBytes("resumption psk binder key");
        public static byte[] ClientEarlyTrafficSecretLabel = BufferHelper.ToAsciiBytes("client early traffic secret");
        public static byte[] EarlyExporterMasterSecretLabel = BufferHelper.ToAsciiBytes("early exporter master secret");
        public static byte[] ClientHandshakeTrafficSecretLabel = BufferHelper.ToAsciiBytes("client handshake traffic secret");
        public static byte[] ServerHandshakeTrafficSecretLabel = BufferHelper.ToAsciiBytes("server handshake traffic secret");
        public static byte[] ClientApplicationTrafficSecretLabel = BufferHelper.ToAsciiBytes("client application traffic secret");
        public static byte[] ServerApplicationTrafficSecretLabel = BufferHelper.ToAsciiBytes("server application traffic secret");
        public static byte[] ExporterMasterSecretLabel = BufferHelper.ToAsciiBytes("exporter master secret");
        public static byte[] ResumptionMasterSecretLabel = BufferHelper.ToAsciiBytes("resumption master secret");
        public static byte[] FinishedLabel = BufferHelper.ToAsciiBytes("finished");
        /// <summary>
        /// The two CertificateVerify contexts differ only in the word server or client.
        /// </summary>
        public static byte[] ServerCertificateVerifyContext = BufferHelper.ToAsciiBytes("TLS 1.3, server CertificateVerify");
        public static byte[] ClientCertificateVerifyContext = BufferHelper.ToAsciiBytes("TLS 1.3, client CertificateVerify");

        /// <summary>
        /// These four short labels are twelve bytes each and sit beside the longer traffic secret
        /// labels above as separate arrays.
        /// </summary>
        public static byte[] ClientHandshakeTrafficLabel = BufferHelper.ToAsciiBytes("c hs traffic");
        public static byte[] ServerHandshakeTrafficLabel = BufferHelper.ToAsciiBytes("s hs traffic");
        public static byte[] ClientApplicationTrafficLabel = BufferHelper.ToAsciiBytes("c ap traffic");
        public static byte[] ServerApplicationTrafficLabel = BufferHelper.ToAsciiBytes("s ap traffic");
        public static byte[] DerivedLabel = BufferHelper.ToAsciiBytes("derived");

        public static byte[] EmptyLabel = BufferHelper.ToAsciiBytes("");
        public static byte[] Tls13LabelPrefix = BufferHelper.ToAsciiBytes("TLS 1.3, ");
        /// <summary>
        /// Both downgrade values are eight bytes long and differ only in the final byte: 0x01 here
        /// and 0x00 in DowngradeTls12Random. Like the labels, they are shared mutable arrays.
        /// </summary>
        public static byte[] DowngradeTls13Random = new byte[] { (byte)0x44, (byte)0x4F, (byte)0x57, (byte)0x4E, (byte)0x47, (byte)0x52, (byte)0x44, 0x01 };
        public static byte[] DowngradeTls12Random = new byte[] { (byte)0x44, (byte)0x4F, (byte)0x57, (byte)0x4E, (byte)0x47, (byte)0x52, (byte)0x44, 0x00 };
        public static byte[] EmptyBytes = new byte[] { };



        /// <summary>
        /// Allocates one array of the summed length, then copies array1 at offset 0 and array2
        /// right after it. For example, lengths 3 and 2 give a five-byte result with array2
        /// starting at index 3. Neither argument may be null, because its Length is read before any
        /// copy, while an empty argument adds nothing.
        /// </summary>
        internal static byte[] Concat(byte[] array1, byte[] array2)
		{
			byte[] array3 = new byte[array1.Length + array2.Length];
			ArrayCopier2.CopyArray(array1, 0, array3, 0, array1.Length);
			ArrayCopier2.CopyArray(array2, 0, array3, array1.Length, array2.Length);
			return array3;
		}

		/// <summary>
		/// Works like the two-array form with a third segment placed at array1.Length +
		/// array2.Length. For lengths 2, 3 and 4 the segments start at 0, 2 and 5 in a nine-byte
		/// result.
		/// </summary>
		internal static byte[] Concat(byte[] array1, byte[] array2, byte[] array3)
		{
			byte[] array4 = new byte[array1.Length + array2.Length + array3.Length];
			ArrayCopier2.CopyArray(array1, 0, array4, 0, array1.Length);
			ArrayCopier2.CopyArray(array2, 0, array4, array1.Length, array2.Length);
			ArrayCopier2.CopyArray(array3, 0, array4, array1.Length + array2.Length, array3.Length);
			return array4;
		}

        /// <summary>
        /// Maps an alert description code to an upper-case name for messages. Value 1 is handled
        /// before the switch: with isServer set it yields ENDOFEARLYDATA, and with isServer clear
        /// it has no case and gets the default text.
        /// </summary>
        internal static string GetAlertName(int value, bool isServer)
        {
            string result = "";
            if ((value == 1) && isServer)
            {
                result = "ENDOFEARLYDATA";
            }
            else
            {
                // The const alert codes serve as case labels, so any new alert constant needs its
                // own case here to get a name.
                switch (value)
                {
                    case CloseNotifyAlert:
                        result = "CLOSE_NOTIFY";
                        break;

                    case UnexpectedMessageAlert:
                        result = "UNEXPECTED_MESSAGE";
                        break;

                    case BadRecordMacAlert:
                        result = "BAD_RECORD_MAC";
                        break;

                    case DecryptionFailedAlert:
                        result = "DECRYPTION_FAILED";
                        break;

                    case RecordOverflowAlert:
                        result = "RECORD_OVERFLOW";
                        break;

                    case DecompressionFailureAlert:
                        result = "DECOMPRESSION_FAILURE";
                        break;

                    case HandshakeFailureAlert:
                        result = "HANDSHAKE_FAILURE";
                        break;

                    case NoCertificateAlert:
                        // Codes 41 and 60 get names ending in _RESERVED rather than the constant's
                        // own wording.
                        result = "NO_CERTIFICATE_RESERVED";
                        break;

                    case BadCertificateAlert:
                        result = "BAD_CERTIFICATE";
                        break;

                    case UnsupportedCertificateAlert:
                        result = "UNSUPPORTED_CERTIFICATE";
                        break;

                    case CertificateRevokedAlert:
                        result = "CERTIFICATE_REVOKED";
                        break;

                    case CertificateExpiredAlert:
                        result = "CERTIFICATE_EXPIRED";
                        break;

                    case CertificateUnknownAlert:
                        result = "CERTIFICATE_UNKNOWN";
                        break;

                    case IllegalParameterAlert:
                        result = "ILLEGAL_PARAMETER";
                        break;

                    case UnknownCaAlert:
                        result = "UNKNOWN_CA";
                        break;

                    case AccessDeniedAlert:
                        result = "ACCESS_DENIED";
                        break;

                    case DecodeErrorAlert:
                        result = "DECODE_ERROR";
                        break;

                    case DecryptErrorAlert:
                        result = "DECRYPT_ERROR";
                        break;

                    case ExportRestrictionAlert:
                        result = "EXPORT_RESTRICTION_RESERVED";
                        break;

                    case ProtocolVersionAlert:
                        result = "PROTOCOL_VERSION";
                        break;

                    case InsufficientSecurityAlert:
                        result = "INSUFFICIENT_SECURITY";
                        break;

                    case InternalErrorAlert:
                        result = "INTERNAL_ERROR";
                        break;

                    case UserCanceledAlert:
                        result = "USER_CANCELED";
                        break;

                    case NoRenegotiationAlert:
                        result = "NO_RENEGOTIATION";
                        break;

                    default:
                        result = "UNKOWN_ALERT";
                        break;
                }
                return result;
            }
            // The switch path already returns inside the else branch, so this return is reached
            // only from the value-1 branch.
            return result;
        }

        /// <summary>
        /// Returns true exactly when the byte is one of the four content types 20 to 23, so 22
        /// gives true, 24 gives false, and a true result means a recognised record type.
        /// </summary>
        internal static bool IsNotTlsRecordType(byte record)
        {
            return record == TlsConstants.ApplicationDataContentType || record == TlsConstants.HandshakeContentType || record == TlsConstants.ChangeCipherSpecContentType || record == TlsConstants.AlertContentType;
        }

        /// <summary>
        /// Reads the string as base 16 through Convert.ToInt32, so "41" gives 65. A non-hex
        /// character makes Convert throw FormatException, which SplitQuotedList does not catch.
        /// </summary>
        internal static int ParseHexInt(string format)
        {
            return Convert.ToInt32(format, 16);
        }

        /// <summary>
        /// Lists the ten characters that a backslash copies literally in SplitQuotedList. Any other
        /// character after a backslash starts a two-digit hex escape instead.
        /// </summary>
        internal static bool IsSpecialSeparatorChar(char ch)
        {
            return (ch == ',' || ch == '=' || ch == '+' || ch == '<' || ch == '>' || ch == '#' || ch == ':' || ch == ';' || ch == '\\' || ch == '\"');
        }

        /// <summary>
        /// Splits the list in one left-to-right pass with three pieces of state: inStr while inside
        /// double quotes, escaped after a backslash, and buf holding the first hex digit of an
        /// escape. Unquoted commas end an entry, each entry is trimmed, and the quote marks
        /// themselves are dropped. For example, the input a\41b, "x,y" ,c gives the three entries
        /// aAb, x,y and c.
        /// </summary>
        internal static EntryList SplitQuotedList(string arg)
        {
            string word = "";
            EntryList ret = new EntryList();
            bool inStr = false;
            bool escaped = false;
            // buf is cleared each time a new escape starts at the unquoted backslash branch, so
            // digits never carry over from one escape to the next.
            string buf = "";
            for (int i = 0; i < arg.Length; i++)
            {
                char ch = arg[i];
                if (inStr)
                {
                    // Inside quotes a backslash only makes the next character literal, and neither
                    // hex escapes nor commas mean anything there. An unclosed quote keeps the rest
                    // of the input, commas included, in the current entry.
                    if (escaped)
                    {
                        word += ch;
                        escaped = false;
                    }
                    else if (ch == '\\')
                    {
                        escaped = true;
                    }
                    else if (ch == '\"')
                    {
                        inStr = false;
                    }
                    else
                    {
                        word += ch;
                    }

                }
                else if (escaped)
                {
                    // Outside quotes an escaped special character is copied as it is, so \, keeps
                    // a comma inside the entry instead of splitting there.
                    if (IsSpecialSeparatorChar(ch))
                    {
                        word += ch;
                        escaped = false;
                    }
                    else
                    {
                        // The first non-special character after the backslash is only stored. The
                        // second completes the pair, which is parsed as hex and appended as a
                        // single char, so the escaped value is at most 0xFF.
                        if (buf.Length == 0)
                        {
                            buf += ch;
                        }
                        else
                        {
                            buf += ch;
                            word += (char)ParseHexInt(buf);
                            escaped = false;
                        }
                    }
                }
                else
                {

                    if (ch == ',')
                    {
                        // Every unquoted comma adds an entry, even an empty one, so ",,b" gives
                        // two empty strings and then b. Trim also strips spaces that came from
                        // inside quotes at the ends of an entry.
                        ret.Add(word.Trim());
                        word = "";
                    }
                    else if (ch == '\\')
                    {
                        escaped = true;
                        buf = "";
                    }
                    else if (ch == '\"')
                    {
                        inStr = true;
                    }
                    else
                    {
                        word += ch;
                    }
                }
            }

            // Only a non-empty final word is added, so a trailing comma adds no empty last entry.
            // An escape cut off by the end of the input contributes nothing.
            if (word.Length > 0)
            {
                ret.Add(word.Trim());
            }
            return ret;
        }

        /// <summary>
        /// Splits names with SplitQuotedList, passes each entry through GetPathPart, and stops at
        /// the first entry that HasPrefix accepts for "cn=". The text after its first three
        /// characters is matched against cnName by WildcardMatcher3 and that result is returned, so
        /// later cn= entries are never tried. With no such entry the method returns false. names
        /// must not be null, because SplitQuotedList reads its Length.
        /// </summary>
        internal static bool MatchesCommonName(string names, string cnName)
        {
            EntryList list = SplitQuotedList(names);
            for (int i = 0; i < list.GetCount(); i++)
            {
                object name = MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)list.PeekItem(i), 857, 878);
                if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)name, "cn=", 975, 999))
                {
                    return WildcardMatcher3.MatchPatternFlag(cnName, BufferHelper.Substring2((string)name, 3), true);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false at once when BufferHelper.IsNullOrEmpty holds for either argument.
        /// Otherwise each split entry is tested for a "dns:" prefix and then for "ip:", with four
        /// or three characters cut off before wildcard matching against name, and the first match
        /// returns true.
        /// </summary>
        internal static bool MatchesSubjectAltName(string names, string name)
        {
            if (!BufferHelper.IsNullOrEmpty(names) && !BufferHelper.IsNullOrEmpty(name))
            {
                EntryList list = SplitQuotedList(names);
                for (int i = 0; i < list.GetCount(); i++)
                {
                    object name2 = MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)list.PeekItem(i), 602, 621);
                    // An entry whose prefix fits but whose pattern does not match falls through to
                    // the next test and then to the next entry. MatchesCommonName, by contrast,
                    // returns after its first prefixed entry.
                    if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)name2, "dns:", 733, 757) && WildcardMatcher3.MatchPatternFlag(name, BufferHelper.Substring2((string)name2, 4), true))
                    {
                        return true;
                    }
                    else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)name2, "ip:", 549, 525) && WildcardMatcher3.MatchPatternFlag(name, BufferHelper.Substring2((string)name2, 3), true))
                    {
                        return true;
                    }
                }
                // Reached when no entry matched, including when the split list is empty.
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the name ordinally, so case matters and "RSA_PKCS1_SHA256" is not recognised.
        /// Any name other than the eleven listed throws OpmlException with the name in its message.
        /// </summary>
        internal static int SignatureSchemeToId(string signature)
        {
            if (BufferHelper.EqualsOrdinal(signature, RsaPkcs1Sha256Name))
            {
                return RsaPkcs1Sha256Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, RsaPkcs1Sha384Name))
            {
                return RsaPkcs1Sha384Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, RsaPkcs1Sha512Name))
            {
                return RsaPkcs1Sha512Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, EcdsaSecp256r1Sha256Name))
            {
                return EcdsaSecp256r1Sha256Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, EcdsaSecp384r1Sha384Name))
            {
                return EcdsaSecp384r1Sha384Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, EcdsaSecp521r1Sha512Name))
            {
                return EcdsaSecp521r1Sha512Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, RsaPssSha256Name))
            {
                return RsaPssSha256Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, RsaPssSha384Name))
            {
                return RsaPssSha384Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, RsaPssSha512Name))
            {
                return RsaPssSha512Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, Ed25519Name))
            {
                return Ed25519Scheme;
            }
            else if (BufferHelper.EqualsOrdinal(signature, Ed448Name))
            {
                return Ed448Scheme;
            }
            else {
                throw new OpmlException("Not supported signature scheme:" + signature);
            }
        }

        /// <summary>
        /// Reverses SignatureSchemeToId for the same eleven codes. Any other code does not throw
        /// but comes back as its decimal text: 0x0807 gives "ed25519", while 0x0203 gives "515".
        /// </summary>
        internal static string SignatureSchemeToName(int value)
        {
            switch (value) {
                case RsaPkcs1Sha256Scheme:
                    return (RsaPkcs1Sha256Name);
                case RsaPkcs1Sha384Scheme:
                    return (RsaPkcs1Sha384Name);
                case RsaPkcs1Sha512Scheme:
                    return (RsaPkcs1Sha512Name);
                case EcdsaSecp256r1Sha256Scheme:
                    return (EcdsaSecp256r1Sha256Name);
                case EcdsaSecp384r1Sha384Scheme:
                    return (EcdsaSecp384r1Sha384Name);
                case EcdsaSecp521r1Sha512Scheme:
                    return (EcdsaSecp521r1Sha512Name);
                case RsaPssSha256Scheme:
                    return (RsaPssSha256Name);
                case RsaPssSha384Scheme:
                    return (RsaPssSha384Name);
                case RsaPssSha512Scheme:
                    return (RsaPssSha512Name);
                case Ed25519Scheme:
                    return (Ed25519Name);
                case Ed448Scheme:
                    return (Ed448Name);
				default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Groups the nine RSA and ECDSA codes by hash size. Ed25519Scheme, Ed448Scheme and any
        /// unknown code throw OpmlException, so call this only for schemes that carry a separate
        /// hash.
        /// </summary>
        internal static string SignatureSchemeHashName(int value)
        {
            switch (value) {
                case RsaPkcs1Sha256Scheme:
                    return "SHA256";
                case EcdsaSecp256r1Sha256Scheme:
                    return "SHA256";
                case RsaPssSha256Scheme:
                    return "SHA256";
                case RsaPkcs1Sha384Scheme:
                    return "SHA384";
                case EcdsaSecp384r1Sha384Scheme:
                    return "SHA384";
                case RsaPssSha384Scheme:
                    return "SHA384";
                case RsaPkcs1Sha512Scheme:
                    return "SHA512";
                case EcdsaSecp521r1Sha512Scheme:
                    return "SHA512";
                case RsaPssSha512Scheme:
                    return "SHA512";
                default:
                    throw new OpmlException("Unknown signature scheme:" + value);
            }
        }

        /// <summary>
        /// Maps the ten group names, five finite-field and five elliptic-curve, to ids by ordinal
        /// comparison and throws OpmlException for anything else. For example, "ecdhe_x25519" gives
        /// 29 and "ffdhe_2048" gives 256.
        /// </summary>
        internal static int NamedGroupNameToId(string group)
        {
            if (BufferHelper.EqualsOrdinal(group, FfdheGroup2048Name))
            {
                return FfdheGroup2048;
            }
            else if (BufferHelper.EqualsOrdinal(group, FfdheGroup3072Name))
            {
                return FfdheGroup3072;
            }
            else if (BufferHelper.EqualsOrdinal(group, FfdheGroup4096Name))
            {
                return FfdheGroup4096;
            }
            else if (BufferHelper.EqualsOrdinal(group, FfdheGroup6144Name))
            {
                return FfdheGroup6144;
            }
            else if (BufferHelper.EqualsOrdinal(group, FfdheGroup8192Name))
            {
                return FfdheGroup8192;
            }
            else if (BufferHelper.EqualsOrdinal(group, EcdheSecp256r1Group))
            {
                return Secp256r1GroupId;
            }
            else if (BufferHelper.EqualsOrdinal(group, EcdheSecp384r1Group))
            {
                return Secp384r1GroupId;
            }
            else if (BufferHelper.EqualsOrdinal(group, EcdheSecp521r1Group))
            {
                return Secp521r1GroupId;
            }
            else if (BufferHelper.EqualsOrdinal(group, EcdheX25519Group))
            {
                return X25519GroupId;
            }
            else if (BufferHelper.EqualsOrdinal(group, EcdheX448Group))
            {
                return X448GroupId;
            }
            else
            {
                throw new OpmlException("Not supported group:" + group);
            }
        }

		/// <summary>
		/// Reverses NamedGroupNameToId for the same ten ids, but an unknown id does not throw. It
		/// returns a message string such as "Unknown group name for id: 99", which
		/// NamedGroupNameToId would reject if fed back.
		/// </summary>
		internal static string NamedGroupIdToName(int gid)
		{
			if (FfdheGroup2048 == gid)
			{
				return FfdheGroup2048Name;
			}
			else if (FfdheGroup3072 == gid)
			{
				return FfdheGroup3072Name;
			}
			else if (FfdheGroup4096 == gid)
			{
				return FfdheGroup4096Name;
			}
			else if (FfdheGroup6144 == gid)
			{
				return FfdheGroup6144Name;
			}
			else if (FfdheGroup8192 == gid)
			{
				return FfdheGroup8192Name;
			}
			else if (Secp256r1GroupId == gid)
			{
				return EcdheSecp256r1Group;
			}
			else if (Secp384r1GroupId == gid)
			{
				return EcdheSecp384r1Group;
			}
			else if (Secp521r1GroupId == gid)
			{
				return EcdheSecp521r1Group;
			}
			else if (X25519GroupId == gid)
			{
				return EcdheX25519Group;
			}
			else if (X448GroupId == gid)
			{
				return EcdheX448Group;
			}
			else
			{
				return "Unknown group name for id: " + gid;
			}
		}

        /// <summary>
        /// Returns the key size in bits for the five finite-field groups and the three secp curves,
        /// where secp521r1 gives 521, not 512. X25519 and X448 have no branch here and throw
        /// OpmlException, like any unknown id.
        /// </summary>
        internal static int NamedGroupKeyBits(int gid)
        {
            if (FfdheGroup2048 == gid)
            {
                return 2048;
            }
            else if (FfdheGroup3072 == gid)
            {
                return 3072;
            }
            else if (FfdheGroup4096 == gid)
            {
                return 4096;
            }
            else if (FfdheGroup6144 == gid)
            {
                return 6144;
            }
            else if (FfdheGroup8192 == gid)
            {
                return 8192;
            }
            else if (Secp256r1GroupId == gid)
            {
                return 256;
            }
            else if (Secp384r1GroupId == gid)
            {
                return 384;
            }
            else if (Secp521r1GroupId == gid)
            {
                return 521;
            }
            else
            {
                throw new OpmlException("Not supported gid:" + gid);
            }
        }
    }
}
