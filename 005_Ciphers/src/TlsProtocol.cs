/*
 * Defines TLS protocol constants and static helpers that hold no per-call state: numeric codes for
 * versions, record types, alerts, named groups and signature schemes, plus byte-array labels
 * encoded once at type initialization. The lookup methods convert between text names and numeric
 * codes in both directions, and most reject unknown input by throwing CodecException.
 * ParseNameList splits a comma-separated name string while honouring quotes and backslash escapes,
 * with NeedsEscapeChar and IndexOfSignatureScheme handling the escape cases. MatchesCommonName and
 * MatchesSubjectAltName feed each parsed entry to HostNameMatcher to compare it with a host name.
 */
namespace Ciphers
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data.SqlTypes;
    using System.Security;
    using System.Security.Cryptography;
    using MelmeTro;
    /// <summary>
    /// Every member is const or static and there is no instance data, so every helper here can be
    /// called without creating an object.
    /// </summary>
    internal sealed class TlsProtocol
    {
        public const int CompressionNull = 0;
        public const int CompressionDeflate = 1;
        public const int CompressionLzs = 2;
        public const int CompressionReserved3 = 3;
        public const int CompressionReserved4 = 4;
        public const int CompressionReserved5 = 5;
        /// <summary>
        /// Version codes are the two-byte major/minor pair read as one int. For example, 769 is
        /// 0x0301 (TLS 1.0) and 771 is 0x0303 (TLS 1.2).
        /// </summary>
        public const int Ssl30Version = 768;
        public const int Tls10Version = 769;
        public const int Tls11Version = 770;
        public const int Tls12Version = 771;
        public const int Tls13Version = 772;
        public const int GreaseFirstValue = 32530;
        public const int GreaseSecondValue = 32531;
        public const int GreaseThirdValue = 32532;
        public const int GreaseFourthValue = 32533;
        public const int Tls10RecordVersion = 769;
        public const int ContentTypeZero = 0;
        public const int ContentTypeOne = 1;
        public const int ContentTypeTwo = 2;
        public const int MaxFragmentLength = 48;
        public const int RecordHeaderFive = 5;
        public const int RecordHeaderFour = 4;
        public const int HandshakeHeaderLength = 32;
        public const int HandshakeHeaderMax = 48;
        public const int ExtensionBufferSize = 512;
        public const int AlertLevelWarning = 0;
        public const int HandshakeTypeHelloRequest = 0;
        public const int HandshakeTypeClientHello = 1;
        public const int HandshakeTypeServerHello = 2;
        /// <summary>
        /// These four record types, 20 to 23, are exactly the range that IsRecordContentType
        /// accepts.
        /// </summary>
        public const byte RecordTypeChangeCipherSpec = 20;
        public const byte RecordTypeAlert = 21;
        public const byte RecordTypeHandshake = 22;
        public const byte RecordTypeApplicationData = 23;
        public const byte AlertCloseNotifyLevel = 0;
        public const byte AlertLevelFatalOne = 1;
        public const byte AlertLevelFatalTwo = 2;
        public const byte CertificateTypeX509 = 3;
        public const byte CertificateTypeRawKey = 4;
        public const byte CertificateTypeOther = 5;
        public const byte CertificateTypeReserved = 6;
        public const byte SignatureAlgorithmEcdsa = 8;
        public const byte SignatureAlgorithmRsa = 24;
        public const byte ExtensionServerName = 11;
        public const byte ExtensionMaxFragment = 12;
        public const byte ExtensionSignatureAlgorithms = 13;
        public const byte ExtensionSupportedGroups = 14;
        public const byte ExtensionHeartbeat = 15;
        public const byte ExtensionAlpn = 16;
        public const byte ExtensionSessionTicket = 20;
        public const int CompressionMethodDeflateId = 1;
        public const int CompressionMethodLzsId = 2;
        public const int HelloVerifyRequestType = 0;
        public const int SupportedGroupsType = 10;
        public const int ExtensionCookie = 20;
        public const int ExtensionPadding = 21;
        public const int ExtensionPreSharedKey = 22;
        public const int ExtensionEarlyData = 30;
        public const int HandshakeEncryptedExtensions = 40;
        public const int HandshakeCertificate = 41;
        public const int HandshakeServerKeyExchange = 42;
        public const int HandshakeCertificateRequest = 43;
        public const int HandshakeServerHelloDone = 44;
        public const int HandshakeCertificateVerify = 45;
        public const int HandshakeClientKeyExchange = 46;
        public const int HandshakeFinished = 47;
        public const int HandshakeCertificateUrl = 48;
        public const int HandshakeCertificateStatus = 49;
        public const int HandshakeSupplementalData = 50;
        public const int HandshakeKeyUpdate = 51;
        public const int HandshakeNewSessionTicket = 60;
        public const int HandshakeEndOfEarlyData = 70;
        public const int HandshakeMessageHash = 71;
        public const int AlertInternalError = 80;
        public const int AlertInappropriateFallback = 86;
        public const int AlertUserCanceled = 90;
        public const int AlertNoRenegotiation = 100;
        public const int AlertMissingExtension = 109;
        public const int AlertUnsupportedExtension = 110;
        public const int AlertCertificateUnobtainable = 111;
        public const int AlertUnrecognizedName = 112;
        public const int AlertBadCertificateStatusResponse = 113;
        public const int AlertBadCertificateHashValue = 114;
        public const int AlertUnknownPskIdentity = 115;
        public const int AlertCertificateRequired = 116;
        public const int AlertNoApplicationProtocol = 120;
        /// <summary>
        /// Some constants share a value (KeyUpdateUpdateNotRequested and KeyUpdateNotRequested are
        /// both 1, and ExtensionSessionTicket and ExtensionCookie are both 20), so a value alone
        /// cannot be mapped back to a single name.
        /// </summary>
        public const int KeyUpdateUpdateNotRequested = 1;
        public const int KeyUpdateNotRequested = 1;
        public const int KeyUpdateRequested = 2;
        public const int PskKeyExchangeModeDhe = 3;
        public const int PskKeyExchangeModeOther = 4;
        public const int PskKeyExchangeModeFive = 5;
        public const int PskKeyExchangeModeSix = 6;
        public const int PskModeDefault = 20;
        public const int CertificateStatusTypeNone = 0;
        public const int CertificateStatusTypeOcsp = 1;
        public const int NamedCurveDefault = 10;
        public const int NamedCurveSecp256 = 13;
        public const int NamedCurveSecp384 = 14;
        public const int NamedCurveSecp521 = 15;
        public const int NamedCurveX25519 = 16;
        public const int NamedCurveX448 = 19;
        public const int KeyShareDefault = 20;
        public const int ClientHelloRandomLength = 40;
        public const int ServerHelloRandomLength = 41;
        public const int SessionIdLengthLimit = 42;
        public const int CipherSuiteListLimit = 43;
        public const int CompressionListLimit = 44;
        public const int ExtensionsListLimit = 45;
        public const int ServerNameListLimit = 47;
        public const int SignatureSchemeListLimit = 48;
        public const int SupportedVersionsLimit = 49;
        /// <summary>
        /// GetNamedGroupId and GetNamedGroupName repeat these five ids as literals rather than
        /// referring to these constants, so a change here must be made there too.
        /// </summary>
        public const int NamedGroupSecp256Id = 23;
        public const int NamedGroupSecp384Id = 24;
        public const int NamedGroupSecp521Id = 25;
        public const int NamedGroupX25519Id = 29;
        public const int NamedGroupX448Id = 30;
        public const string Secp256r1GroupName = "ecdhe_secp256r1";
        public const string Secp384r1GroupName = "ecdhe_secp384r1";
        public const string Secp521r1GroupName = "ecdhe_secp521r1";
        public const string X25519GroupName = "ecdhe_x25519";
        public const string X448GroupName = "ecdhe_x448";
        /// <summary>
        /// Unlike the ECDHE ids, these FFDHE ids are read by name in GetNamedGroupId,
        /// GetNamedGroupName and GetGroupKeySize, so changing one value updates all three.
        /// </summary>
        public const int Ffdhe2048Id = 256;
        public const int Ffdhe3072Id = 257;
        public const int Ffdhe4096Id = 258;
        public const int Ffdhe6144Id = 259;
        public const int Ffdhe8192Id = 260;
        public const string Ffdhe2048GroupName = "ffdhe_2048";
        public const string Ffdhe3072GroupName = "ffdhe_3072";
        public const string Ffdhe4096GroupName = "ffdhe_4096";
        public const string Ffdhe6144GroupName = "ffdhe_6144";
        public const string Ffdhe8192GroupName = "ffdhe_8192";
        public const int SignatureSchemeZero = 0;
        public const int SignatureSchemeOne = 1;
        /// <summary>
        /// Signature scheme ids are two-byte code points read as one int. For example, 1025 is
        /// 0x0401. GetSignatureSchemeId and GetHashAlgorithmName repeat these values as literals.
        /// </summary>
        public const int RsaPkcs1Sha256Id = 1025;
        public const int RsaPkcs1Sha384Id = 1281;
        public const int RsaPkcs1Sha512Id = 1537;
        public const string RsaPkcs1Sha256Name = "rsa_pkcs1_sha256";
        public const string RsaPkcs1Sha384Name = "rsa_pkcs1_sha384";
        public const string RsaPkcs1Sha512Name = "rsa_pkcs1_sha512";
        public const int EcdsaSecp256Sha256Id = 1027;
        public const int EcdsaSecp384Sha384Id = 1283;
        public const int EcdsaSecp521Sha512Id = 1539;
        public const string EcdsaSecp256Sha256Name = "ecdsa_secp256r1_sha256";
        public const string EcdsaSecp384Sha384Name = "ecdsa_secp384r1_sha384";
        public const string EcdsaSecp521Sha512Name = "ecdsa_secp521r1_sha512";
        public const int RsaPssSha256Id = 2052;
        public const int RsaPssSha384Id = 2053;
        public const int RsaPssSha512Id = 2054;
        public const string RsaPssSha256Name = "rsa_pss_sha256";
        public const string RsaPssSha384Name = "rsa_pss_sha384";
        public const string RsaPssSha512Name = "rsa_pss_sha512";
        public const int Ed25519Id = 2055;
        public const int Ed448Id = 2056;
        public const string Ed25519Name = "ed25519";
        public const string Ed448Name = "ed448";
        public const int Sha1RsaId = 513;
        public const int Sha1EcdsaId = 515;
        public const int PskDheKeyExchangeZero = 0;
        public const int PskDheKeyExchangeOne = 1;
        public const int PskDheKeyExchangeNone = 0;

        /// <summary>
        /// Builds a new array of length Exp.Length + Seed.Length, with Exp at offset 0 and Seed
        /// right after it. For example, [1,2] and [3] give [1,2,3]. Either input may be empty, but
        /// a null input fails on its Length.
        /// </summary>
        internal static byte[] ConcatTwoArrays(byte[] Exp, byte[] Seed)
        {
            byte[] array = new byte[Exp.Length + Seed.Length];
            ArrayUtil.Copy(Exp, 0, array, 0, Exp.Length);
            ArrayUtil.Copy(Seed, 0, array, Exp.Length, Seed.Length);
            return array;
        }

        /// <summary>
        /// Concatenate A with B and C
        /// </summary>
        internal static byte[] ConcatThreeArrays(byte[] A, byte[] B, byte[] C)
        {
            // The three parts are placed back to back: B starts at A.Length and C starts at
            // A.Length + B.Length, so the result length is the sum of the three.
            byte[] array = new byte[A.Length + B.Length + C.Length];
            ArrayUtil.Copy(A, 0, array, 0, A.Length);
            ArrayUtil.Copy(B, 0, array, A.Length, B.Length);
            ArrayUtil.Copy(C, 0, array, A.Length + B.Length, C.Length);
            return array;
        }

        /// <summary>
        /// Code 1 is tested before the switch because its meaning depends on tls13. With tls13 set
        /// it yields ENDOFEARLYDATA; without it, 1 has no case and falls to the default string.
        /// Codes without a case, such as 86 or 109 to 120, also return the default text instead of
        /// throwing.
        /// </summary>
        internal static string GetAlertName(int code, bool tls13)
        {
            string result;
            if (code == 1 && tls13)
            {
                result = "ENDOFEARLYDATA";
            }
            else
            {
                switch (code)
                {
                    case 0:
                        result = "CLOSE_NOTIFY";
                        break;
                    case 10:
                        result = "UNEXPECTED_MESSAGE";
                        break;
                    case 20:
                        result = "BAD_RECORD_MAC";
                        break;
                    case 21:
                        result = "DECRYPTION_FAILED";
                        break;
                    case 22:
                        result = "RECORD_OVERFLOW";
                        break;
                    case 30:
                        result = "DECOMPRESSION_FAILURE";
                        break;
                    case 40:
                        result = "HANDSHAKE_FAILURE";
                        break;
                    case 41:
                        result = "NO_CERTIFICATE_RESERVED";
                        break;
                    case 42:
                        result = "BAD_CERTIFICATE";
                        break;
                    case 43:
                        result = "UNSUPPORTED_CERTIFICATE";
                        break;
                    case 44:
                        result = "CERTIFICATE_REVOKED";
                        break;
                    case 45:
                        result = "CERTIFICATE_EXPIRED";
                        break;
                    case 46:
                        result = "CERTIFICATE_UNKNOWN";
                        break;
                    case 47:
                        result = "ILLEGAL_PARAMETER";
                        break;
                    case 48:
                        result = "UNKNOWN_CA";
                        break;
                    case 49:
                        result = "ACCESS_DENIED";
                        break;
                    case 50:
                        result = "DECODE_ERROR";
                        break;
                    case 51:
                        result = "DECRYPT_ERROR";
                        break;
                    case 60:
                        result = "EXPORT_RESTRICTION_RESERVED";
                        break;
                    case 70:
                        result = "PROTOCOL_VERSION";
                        break;
                    case 71:
                        result = "INSUFFICIENT_SECURITY";
                        break;
                    case 80:
                        result = "INTERNAL_ERROR";
                        break;
                    case 90:
                        result = "USER_CANCELED";
                        break;
                    case 100:
                        result = "NO_RENEGOTIATION";
                        break;
                    default:
                        result = "UNKOWN_ALERT";
                        break;
                }
            }
            return result;
        }

        internal static bool IsRecordContentType(byte value)
        {
            // flag is true when value lies outside 20 to 23. For example, 19 and 24 give false,
            // while 20 and 23 give true.
            bool flag = value < 20 || value > 23;
            bool result;
            if (!flag)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        internal static int IndexOfSignatureScheme(string text)
        {
            // ParseNameList calls this with the two characters it gathered after a backslash, then
            // casts the int result to a char. The result comes straight from FeedOps.Sort.ParseInt
            // with no checking here.
            int result = MelmeTro.FeedOps.Sort.ParseInt<string>(text, 16, 329, 295);
            return result;
        }

        internal static bool NeedsEscapeChar(char c)
        {
            // Returns true for exactly ten characters: , = + < > # : ; \ and the double quote.
            // ParseNameList uses this to decide whether a backslash is followed by a literal
            // character or by a two-character code.
            bool flag = c == ',' || c == '=';
            bool flag2;
            if (flag)
            {
                flag2 = true;
            }
            else
            {
                flag2 = ((c == '+' || c == '<' || c == '>') || ((c == '#' || c == ':') || c == ';' || c == '\\'));
            }
            bool result = flag2 || c == '"';
            return result;
        }

        /// <summary>
        /// Scans the text one character at a time with two flags. quoted is set by an unescaped
        /// double quote and cleared by the next one, and escaped is set by a backslash. An
        /// unquoted, unescaped comma ends the current entry. For example, CN=a\,b,O=x gives two
        /// entries, CN=a,b and O=x. The quote characters themselves are never kept.
        /// </summary>
        internal static ObjectList ParseNameList(string text)
        {
            string current = "";
            ObjectList list = new ObjectList();
            bool escaped = false;
            bool quoted = false;
            // Holds the characters of a backslash escape whose first character is not one that
            // NeedsEscapeChar accepts. It is reset at every backslash outside quotes.
            string hex = "";
            for (int index = 0; index < text.Length; index++)
            {
                char ch = KeyParser.GetCharAt<string>(text, index, 468, 'ǒ');
                // Inside quotes a comma is ordinary text. A backslash makes only the next
                // character literal, with no two-character form.
                if (quoted)
                {
                    if (escaped)
                    {
                        current = Sha256Hash.ConcatPair<object, object>(current, ch, '<', 'K');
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
                        current = Sha256Hash.ConcatPair<object, object>(current, ch, 'Α', 'Ϧ');
                    }
                }
                else
                {
                    if (escaped)
                    {
                        // Outside quotes, a backslash followed by a special character keeps that
                        // character and ends the escape after one character.
                        if (NeedsEscapeChar(ch))
                        {
                            current = Sha256Hash.ConcatPair<object, object>(current, ch, 'Σ', 'ϔ');
                            escaped = false;
                        }
                        else if (AtomFeedWriter3.GetStringLength<string>(hex, 'ʟ', 739) == 0)
                        {
                            // The first character of a two-character escape is only stored in hex.
                            // escaped stays true, so the next character also arrives in this
                            // branch.
                            hex = Sha256Hash.ConcatPair<object, object>(hex, ch, '#', 'T');
                        }
                        else
                        {
                            hex = Sha256Hash.ConcatPair<object, object>(hex, ch, 'Ϡ', 'Η');
                            // The second character completes hex. Both characters are converted
                            // through IndexOfSignatureScheme and added to current as a single
                            // char, which ends the escape.
                            current = Sha256Hash.ConcatPair<object, object>(current, (char)IndexOfSignatureScheme(hex), 'Α', 'Ϧ');
                            escaped = false;
                        }
                    }
                    else if (ch == ',')
                    {
                        // The entry is trimmed and stored, even if it is empty. So "a,,b" yields
                        // an empty middle entry, while a trailing comma yields nothing extra
                        // because the final flush below checks the length.
                        FinallyElement.AppendItem<object, ArrayList>(list, ValidateTag.TrimText<string>(current, 4, 'g'), 382, 'Ļ');
                        current = "";
                    }
                    else if (ch == '\\')
                    {
                        // Clearing hex here means leftover characters from an earlier escape
                        // cannot combine with this one.
                        escaped = true;
                        hex = "";
                    }
                    else if (ch == '"')
                    {
                        quoted = true;
                    }
                    else
                    {
                        current = Sha256Hash.ConcatPair<object, object>(current, ch, 'ͻ', '\u030C');
                    }
                }
            }
            // Only current is flushed at the end. A trailing lone backslash, or an escape with
            // just one character gathered in hex, adds nothing to the result.
            if (current.Length > 0)
            {
                list.Add(current.Trim());
            }
            return list;
        }

        /// <summary>
        /// Checks the parsed subject entries in order. The first entry that passes the "cn=" check
        /// decides the result, even if its host comparison fails, so any later CN entry is never
        /// tried. If no entry passes the check, the result is false.
        /// </summary>
        internal static bool MatchesCommonName(string subject, string host)
        {
            ObjectList names = ParseNameList(subject);
            for (int index = 0; index < names.GetCount(); index++)
            {
                // Each entry goes through CsvWriter.TransformValue before the prefix test, so the
                // "cn=" comparison applies to the transformed text and not to the raw entry.
                string entry = CsvWriter.TransformValue<string>((string)names.Get(index), 568, 546);
                if (ZipEntryMetadata.EvaluateStringCondition<string, string>(entry, "cn=", 939, 986))
                {
                    // SubstringFromIndex(entry, 3) removes the three characters of "cn=". The rest
                    // is passed as the pattern to HostNameMatcher with true as its third argument.
                    return HostNameMatcher.Matches(host, ByteConverter.SubstringFromIndex(entry, 3), true);
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike MatchesCommonName, this keeps scanning after a failed match and returns true on
        /// the first entry that matches. Entries that pass neither the "dns:" nor the "ip:" check
        /// are skipped.
        /// </summary>
        internal static bool MatchesSubjectAltName(string names, string host)
        {
            // If the helper reports either the name list or the host as empty, the method returns
            // false before any parsing is done.
            if (Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(names) || Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(host))
            {
                return false;
            }
            ObjectList entries = ParseNameList(names);
            for (int index = 0; index < entries.GetCount(); index++)
            {
                string entry = CsvWriter.TransformValue<string>((string)entries.Get(index), 564, 558);
                // The offset 4 is the length of "dns:". The remainder is matched against host in
                // the same way as the common-name path.
                if (ZipEntryMetadata.EvaluateStringCondition<string, string>(entry, "dns:", 169, 216) && HostNameMatcher.Matches(host, ByteConverter.SubstringFromIndex(entry, 4), true))
                {
                    return true;
                }
                // The offset 3 is the length of "ip:". IP entries go through the same
                // HostNameMatcher call as DNS names.
                if (ZipEntryMetadata.EvaluateStringCondition<string, string>(entry, "ip:", 131, 242) && HostNameMatcher.Matches(host, ByteConverter.SubstringFromIndex(entry, 3), true))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares text against eleven scheme names, using the helper's case-insensitive test, in
        /// a fixed order and returns the first match. For example, "ED25519" gives 2055. The
        /// literals are the same as the *Name and *Id constants above, so both places must change
        /// together.
        /// </summary>
        internal static int GetSignatureSchemeId(string text)
        {
            int result;
            if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "rsa_pkcs1_sha256"))
            {
              result = 1025;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "rsa_pkcs1_sha384"))
            {
              result = 1281;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "rsa_pkcs1_sha512"))
            {
              result = 1537;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ecdsa_secp256r1_sha256"))
            {
              result = 1027;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ecdsa_secp384r1_sha384"))
            {
              result = 1283;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ecdsa_secp521r1_sha512"))
            {
              result = 1539;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "rsa_pss_sha256"))
            {
              result = 2052;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "rsa_pss_sha384"))
            {
              result = 2053;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "rsa_pss_sha512"))
            {
              result = 2054;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ed25519"))
            {
              result = 2055;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ed448"))
            {
              result = 2056;
            }
            else
            {
              // Any name outside the eleven raises CodecException, with the rejected text added to
              // the message.
              throw new CodecException(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Not supported signature scheme:", text, 837, 830));
            }
            return result;
        }

        /// <summary>
        /// Covers nine scheme ids: the RSA PKCS#1, ECDSA and RSA-PSS ones. Ed25519 (2055) and Ed448
        /// (2056) are not listed and reach the default case, so
        /// GetHashAlgorithmName(GetSignatureSchemeId("ed448")) throws.
        /// </summary>
        internal static string GetHashAlgorithmName(int id)
        {
            string result;
            switch (id)
            {
                case 1025:
                    result = "SHA256";
                    break;
                case 1281:
                    result = "SHA384";
                    break;
                case 1027:
                    result = "SHA256";
                    break;
                case 1283:
                    result = "SHA384";
                    break;
                case 1537:
                    result = "SHA512";
                    break;
                case 1539:
                    result = "SHA512";
                    break;
                case 2052:
                    result = "SHA256";
                    break;
                case 2053:
                    result = "SHA384";
                    break;
                case 2054:
                    result = "SHA512";
                    break;
                default:
                    // Unknown ids throw, with the id added to the message. This differs from
                    // GetNamedGroupName, which returns text for an unknown id.
                    throw new CodecException(Sha256Hash.ConcatPair<object, object>("Unknown signature scheme:", id, 'Ά', 'ϱ'));
            }
            return result;
        }

        /// <summary>
        /// Maps ten group names, five FFDHE and five ECDHE, to their ids using the helper's
        /// case-insensitive test. For example, "ECDHE_X25519" gives 29. Any other name throws from
        /// the final branch.
        /// </summary>
        internal static int GetNamedGroupId(string text)
        {
            int result;
            if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ffdhe_2048"))
            {
              result = TlsProtocol.Ffdhe2048Id;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ffdhe_3072"))
            {
              result = TlsProtocol.Ffdhe3072Id;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ffdhe_4096"))
            {
              result = TlsProtocol.Ffdhe4096Id;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ffdhe_6144"))
            {
              result = TlsProtocol.Ffdhe6144Id;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ffdhe_8192"))
            {
              result = TlsProtocol.Ffdhe8192Id;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ecdhe_secp256r1"))
            {
              result = 23;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ecdhe_secp384r1"))
            {
              result = 24;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ecdhe_secp521r1"))
            {
              result = 25;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ecdhe_x25519"))
            {
              result = 29;
            }
            else
            {
                if (!Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(text, "ecdhe_x448"))
                {
                    throw new CodecException(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Not supported group:", text, 802, 857));
                }
                result = 30;
            }
            return result;
        }

        /// <summary>
        /// The inverse of GetNamedGroupId for the same ten ids. For example, 257 gives
        /// "ffdhe_3072".
        /// </summary>
        internal static string GetNamedGroupName(int id)
        {
            string text;
            if (id == TlsProtocol.Ffdhe2048Id)
            {
                text = "ffdhe_2048";
            }
            else if (id == TlsProtocol.Ffdhe3072Id)
            {
                text = "ffdhe_3072";
            }
            else if (id == TlsProtocol.Ffdhe4096Id)
            {
                text = "ffdhe_4096";
            }
            else if (id == TlsProtocol.Ffdhe6144Id)
            {
                text = "ffdhe_6144";
            }
            else if (id == TlsProtocol.Ffdhe8192Id)
            {
                text = "ffdhe_8192";
            }
            else if (id == 23)
            {
                text = "ecdhe_secp256r1";
            }
            else if (id == 24)
            {
                text = "ecdhe_secp384r1";
            }
            else if (id == 25)
            {
                text = "ecdhe_secp521r1";
            }
            else if (id == 29)
            {
                text = "ecdhe_x25519";
            }
            else if (id == 30)
            {
                text = "ecdhe_x448";
            }
            else
            {
                // An unknown id does not throw. It returns a message string in the name's place,
                // so callers cannot tell a failed lookup from a real name by exception.
                text = Sha256Hash.ConcatPair<object, object>("Unknown group name for id: ", id, 'ƹ', 'ǎ');
            }
            return text;
        }

        /// <summary>
        /// Only FFDHE ids have a size here, and the size in bits matches the number in the group
        /// name. For example, 4096 comes from id 258. ECDHE ids such as 23 reach the throw below.
        /// </summary>
        internal static int GetGroupKeySize(int id)
        {
            int result;
            if (id == TlsProtocol.Ffdhe2048Id)
            {
              result = 2048;
            }
            else if (id == TlsProtocol.Ffdhe3072Id)
            {
              result = 3072;
            }
            else if (id == TlsProtocol.Ffdhe4096Id)
            {
              result = 4096;
            }
            else if (id == TlsProtocol.Ffdhe6144Id)
            {
              result = 6144;
            }
            else
            {
                if (id != TlsProtocol.Ffdhe8192Id)
                {
                    // Any id other than 256 to 260 throws CodecException, with the id added to the
                    // message.
                    throw new CodecException(Sha256Hash.ConcatPair<object, object>("Not supported gid:", id, 'õ', '\u0082'));
                }
                result = 8192;
            }
            return result;
        }

        /// <summary>
        /// Each label is encoded once during type initialization and shared as a single public,
        /// writable array. A write to any element is therefore seen by every later user of that
        /// field.
        /// </summary>
        public static byte[] MasterSecretLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("master secret");
        public static byte[] ClientFinishedLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client finished");
        public static byte[] ServerFinishedLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("server finished");
        public static byte[] KeyExpansionLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("key expansion");
        public static byte[] ClientWriteKeyLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client write key");
        public static byte[] ServerWriteKeyLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("server write key");
        public static byte[] IvBlockLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("IV block");
        /// <summary>
        /// Four-byte sender tags, one for the client side and one for the server side, stored in
        /// the same shared-array form as the labels above.
        /// </summary>
        public static byte[] ClientSenderTag = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("CLNT");
        public static byte[] ServerSenderTag = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("SRVR");
        /// <summary>
        /// These codes are static fields rather than const, so they can be reassigned at run time,
        /// and any change is seen by all code that reads them.
        /// </summary>
        public static uint NoErrorCode = 0u;
        public static uint InvalidHandleErrorCode = 2148204801u;
        public static uint InvalidTokenErrorCode = 2148204809u;
        public static byte[] ExternalPskBinderLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("external psk binder key");
        public static byte[] ResumptionPskBinderLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("resumption psk binder key");
        public static byte[] ClientEarlyTrafficLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client early traffic secret");
        public static byte[] EarlyExporterMasterLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("early exporter master secret");
        public static byte[] ClientHandshakeTrafficLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client handshake traffic secret");
        public static byte[] ServerHandshakeTrafficLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("server handshake traffic secret");
        public static byte[] ClientAppTrafficLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("client application traffic secret");
        public static byte[] ServerAppTrafficLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("server application traffic secret");
        public static byte[] ExporterMasterLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("exporter master secret");
        public static byte[] ResumptionMasterLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("resumption master secret");
        public static byte[] FinishedLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("finished");
        /// <summary>
        /// Context strings for TLS 1.3 CertificateVerify, one per side. Tls13ContextPrefix below
        /// holds only their common leading text.
        /// </summary>
        public static byte[] ServerCertVerifyContext = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("TLS 1.3, server CertificateVerify");
        public static byte[] ClientCertVerifyContext = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("TLS 1.3, client CertificateVerify");
        /// <summary>
        /// Short labels, two for handshake traffic and two for application traffic, one per
        /// direction. They sit alongside the long-form labels above and are not derived from them.
        /// </summary>
        public static byte[] ClientHsTrafficShortLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("c hs traffic");
        public static byte[] ServerHsTrafficShortLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("s hs traffic");
        public static byte[] ClientApTrafficShortLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("c ap traffic");
        public static byte[] ServerApTrafficShortLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("s ap traffic");
        public static byte[] DerivedLabel = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("derived");
        public static byte[] EmptyContext = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("");
        public static byte[] Tls13ContextPrefix = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("TLS 1.3, ");
        /// <summary>
        /// An eight-byte marker whose last byte is 1. It shares its first seven bytes with
        /// Tls13DowngradeTls11Marker, so only the final byte tells the two apart.
        /// </summary>
        public static byte[] Tls13DowngradeTls12Marker = new byte[]{68, 79, 87, 78, 71, 82, 68, 1};

        /// <summary>
        /// Same as Tls13DowngradeTls12Marker except for the last byte, which is 0 here. Code that
        /// compares markers must check all eight bytes.
        /// </summary>
        public static byte[] Tls13DowngradeTls11Marker = new byte[]{68, 79, 87, 78, 71, 82, 68, 0};
    }
}
