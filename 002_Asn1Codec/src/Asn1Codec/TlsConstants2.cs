using System;

namespace Asn1Codec
{
    internal sealed class TlsConstants2
    {
        internal static byte[] ConcatTwo(byte[] first, byte[] second)
        {
            byte[] combined = new byte[first.Length + second.Length];
            Clock.c(first, 0, combined, 0, first.Length);
            Clock.c(second, 0, combined, first.Length, second.Length);
            return combined;
        }

        internal static byte[] ConcatThree(byte[] first, byte[] second, byte[] third)
        {
            byte[] combined = new byte[first.Length + second.Length + third.Length];
            Clock.c(first, 0, combined, 0, first.Length);
            Clock.c(second, 0, combined, first.Length, second.Length);
            Clock.c(third, 0, combined, first.Length + second.Length, third.Length);
            return combined;
        }

        internal static string GetAlertName(int code, bool earlyData)
        {
            bool isEndOfEarlyData = code == 1 && earlyData;
            string result;
            if (isEndOfEarlyData)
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

        internal static bool IsValidContentType(byte contentType)
        {
            return contentType >= 20 && contentType <= 23;
        }

        internal static int ParseIntegerValue(string text)
        {
            return RsaPrivateKeySpec.ParseInteger<string>(text, 16, 'ȗ', 578);
        }

        internal static bool IsDelimiterChar(char ch)
        {
            bool result;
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
                case '\\':
                case '"':
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        internal static ObjectStack2 SplitQuotedList(string value)
        {
            string current = "";
            ObjectStack2 items = new ObjectStack2();
            bool escaped = false;
            bool quoted = false;
            string hexDigits = "";
            for (int i = 0; i < value.Length; i++)
            {
                char ch = ColumnVisitor.ReadCharAt<string>(value, i, 'o', '\0');
                bool inQuotes = quoted;
                if (inQuotes)
                {
                    bool wasEscaped = escaped;
                    if (wasEscaped)
                    {
                        current = ColumnVisitor.ConcatToString<string, char>(current, ch, 143, 195);
                        escaped = false;
                        continue;
                    }
                    bool isBackslash = ch == '\\';
                    if (isBackslash)
                    {
                        escaped = true;
                        continue;
                    }
                    bool isQuote = ch == '"';
                    if (isQuote)
                    {
                        quoted = false;
                        continue;
                    }
                    current = ColumnVisitor.ConcatToString<string, char>(current, ch, 793, 853);
                }
                else
                {
                    bool wasEscaped = escaped;
                    if (wasEscaped)
                    {
                        bool isDelimiter = TlsConstants2.IsDelimiterChar(ch);
                        if (isDelimiter)
                        {
                            current = ColumnVisitor.ConcatToString<string, char>(current, ch, 17, 93);
                            escaped = false;
                        }
                        else
                        {
                            bool isFirstDigit = ValueHelper.MeasureStringLength<string>(hexDigits, 16, 5) == 0;
                            if (isFirstDigit)
                            {
                                hexDigits = ColumnVisitor.ConcatToString<string, char>(hexDigits, ch, 613, 553);
                            }
                            else
                            {
                                hexDigits = ColumnVisitor.ConcatToString<string, char>(hexDigits, ch, 588, 512);
                                current = ColumnVisitor.ConcatToString<string, char>(current, (char)TlsConstants2.ParseIntegerValue(hexDigits), 964, 904);
                                escaped = false;
                            }
                        }
                    }
                    else
                    {
                        bool isSeparator = ch == ',';
                        if (isSeparator)
                        {
                            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(items, MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(current, 243, '\u0091'), 464, 'ǆ');
                            current = "";
                        }
                        else
                        {
                            bool isBackslash = ch == '\\';
                            if (isBackslash)
                            {
                                escaped = true;
                                hexDigits = "";
                            }
                            else
                            {
                                bool isQuote = ch == '"';
                                if (isQuote)
                                {
                                    quoted = true;
                                }
                                else
                                {
                                    current = ColumnVisitor.ConcatToString<string, char>(current, ch, 555, 615);
                                }
                            }
                        }
                    }
                }
            }
            bool hasRemainder = current.Length > 0;
            if (hasRemainder)
            {
                items.Add(current.Trim());
            }
            return items;
        }

        internal static bool MatchesCommonName(string subject, string host)
        {
            ObjectStack2 parts = TlsConstants2.SplitQuotedList(subject);
            for (int i = 0; i < parts.GetCount(); i++)
            {
                string part = MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)parts.ReadAt(i), 612, 595);
                bool isCommonName = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(part, "cn=", 857, 881);
                if (isCommonName)
                {
                    return WildcardMatcher3.MatchPatternFlag(host, ByteConverter.SubstringFrom(part, 3), true);
                }
            }
            return false;
        }

        internal static bool MatchesServerIdentity(string alternativeNames, string host)
        {
            bool isMissing = PemEncodingHelper.IsNullOrZeroLength(alternativeNames) || PemEncodingHelper.IsNullOrZeroLength(host);
            bool result;
            if (isMissing)
            {
                result = false;
            }
            else
            {
                ObjectStack2 parts = TlsConstants2.SplitQuotedList(alternativeNames);
                for (int i = 0; i < parts.GetCount(); i++)
                {
                    string part = MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)parts.ReadAt(i), 922, 941);
                    bool isMatch = (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(part, "dns:", 134, 174) && WildcardMatcher3.MatchPatternFlag(host, ByteConverter.SubstringFrom(part, 4), true)) || (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(part, "ip:", 836, 876) && WildcardMatcher3.MatchPatternFlag(host, ByteConverter.SubstringFrom(part, 3), true));
                    if (isMatch)
                    {
                        return true;
                    }
                }
                result = false;
            }
            return result;
        }

        internal static int GetSignatureSchemeId(string name)
        {
            bool isRsaPkcs1Sha256 = PemEncodingHelper.EqualsIgnoreCase(name, "rsa_pkcs1_sha256");
            int result;
            if (isRsaPkcs1Sha256)
            {
                result = 1025;
            }
            else
            {
                bool isRsaPkcs1Sha384 = PemEncodingHelper.EqualsIgnoreCase(name, "rsa_pkcs1_sha384");
                if (isRsaPkcs1Sha384)
                {
                    result = 1281;
                }
                else
                {
                    bool isRsaPkcs1Sha512 = PemEncodingHelper.EqualsIgnoreCase(name, "rsa_pkcs1_sha512");
                    if (isRsaPkcs1Sha512)
                    {
                        result = 1537;
                    }
                    else
                    {
                        bool isEcdsaSecp256r1 = PemEncodingHelper.EqualsIgnoreCase(name, "ecdsa_secp256r1_sha256");
                        if (isEcdsaSecp256r1)
                        {
                            result = 1027;
                        }
                        else
                        {
                            bool isEcdsaSecp384r1 = PemEncodingHelper.EqualsIgnoreCase(name, "ecdsa_secp384r1_sha384");
                            if (isEcdsaSecp384r1)
                            {
                                result = 1283;
                            }
                            else
                            {
                                bool isEcdsaSecp521r1 = PemEncodingHelper.EqualsIgnoreCase(name, "ecdsa_secp521r1_sha512");
                                if (isEcdsaSecp521r1)
                                {
                                    result = 1539;
                                }
                                else
                                {
                                    bool isRsaPssSha256 = PemEncodingHelper.EqualsIgnoreCase(name, "rsa_pss_sha256");
                                    if (isRsaPssSha256)
                                    {
                                        result = 2052;
                                    }
                                    else
                                    {
                                        bool isRsaPssSha384 = PemEncodingHelper.EqualsIgnoreCase(name, "rsa_pss_sha384");
                                        if (isRsaPssSha384)
                                        {
                                            result = 2053;
                                        }
                                        else
                                        {
                                            bool isRsaPssSha512 = PemEncodingHelper.EqualsIgnoreCase(name, "rsa_pss_sha512");
                                            if (isRsaPssSha512)
                                            {
                                                result = 2054;
                                            }
                                            else
                                            {
                                                bool isEd25519 = PemEncodingHelper.EqualsIgnoreCase(name, "ed25519");
                                                if (isEd25519)
                                                {
                                                    result = 2055;
                                                }
                                                else
                                                {
                                                    bool isEd448 = PemEncodingHelper.EqualsIgnoreCase(name, "ed448");
                                                    if (!isEd448)
                                                    {
                                                        throw new MimeCodecException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Not supported signature scheme:", name, 671, 'ʦ'));
                                                    }
                                                    result = 2056;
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

        internal static string GetSignatureHashName(int scheme)
        {
            string hashName = "";
            switch (scheme)
            {
                case 1025:
                case 1027:
                case 2052:
                    hashName = "SHA256";
                    break;
                case 1281:
                case 1283:
                case 2053:
                    hashName = "SHA384";
                    break;
                case 1537:
                case 1539:
                case 2054:
                    hashName = "SHA512";
                    break;
                default:
                    throw new MimeCodecException(ColumnVisitor.ConcatToString<string, int>("Unknown signature scheme:", scheme, 648, 708));
            }
            return hashName;
        }

        internal static int GetGroupId(string name)
        {
            bool isFfdhe2048 = PemEncodingHelper.EqualsIgnoreCase(name, "ffdhe_2048");
            int result;
            if (isFfdhe2048)
            {
                result = 256;
            }
            else
            {
                bool isFfdhe3072 = PemEncodingHelper.EqualsIgnoreCase(name, "ffdhe_3072");
                if (isFfdhe3072)
                {
                    result = 257;
                }
                else
                {
                    bool isFfdhe4096 = PemEncodingHelper.EqualsIgnoreCase(name, "ffdhe_4096");
                    if (isFfdhe4096)
                    {
                        result = 258;
                    }
                    else
                    {
                        bool isFfdhe6144 = PemEncodingHelper.EqualsIgnoreCase(name, "ffdhe_6144");
                        if (isFfdhe6144)
                        {
                            result = 259;
                        }
                        else
                        {
                            bool isFfdhe8192 = PemEncodingHelper.EqualsIgnoreCase(name, "ffdhe_8192");
                            if (isFfdhe8192)
                            {
                                result = 260;
                            }
                            else
                            {
                                bool isSecp256r1 = PemEncodingHelper.EqualsIgnoreCase(name, "ecdhe_secp256r1");
                                if (isSecp256r1)
                                {
                                    result = 23;
                                }
                                else
                                {
                                    bool isSecp384r1 = PemEncodingHelper.EqualsIgnoreCase(name, "ecdhe_secp384r1");
                                    if (isSecp384r1)
                                    {
                                        result = 24;
                                    }
                                    else
                                    {
                                        bool isSecp521r1 = PemEncodingHelper.EqualsIgnoreCase(name, "ecdhe_secp521r1");
                                        if (isSecp521r1)
                                        {
                                            result = 25;
                                        }
                                        else
                                        {
                                            bool isX25519 = PemEncodingHelper.EqualsIgnoreCase(name, "ecdhe_x25519");
                                            if (isX25519)
                                            {
                                                result = 29;
                                            }
                                            else
                                            {
                                                bool isX448 = PemEncodingHelper.EqualsIgnoreCase(name, "ecdhe_x448");
                                                if (!isX448)
                                                {
                                                    throw new MimeCodecException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Not supported group:", name, 42, '\u0013'));
                                                }
                                                result = 30;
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

        internal static string GetGroupName(int groupId)
        {
            bool isFfdhe2048 = groupId == 256;
            string result;
            if (isFfdhe2048)
            {
                result = "ffdhe_2048";
            }
            else
            {
                bool isFfdhe3072 = groupId == 257;
                if (isFfdhe3072)
                {
                    result = "ffdhe_3072";
                }
                else
                {
                    bool isFfdhe4096 = groupId == 258;
                    if (isFfdhe4096)
                    {
                        result = "ffdhe_4096";
                    }
                    else
                    {
                        bool isFfdhe6144 = groupId == 259;
                        if (isFfdhe6144)
                        {
                            result = "ffdhe_6144";
                        }
                        else
                        {
                            bool isFfdhe8192 = groupId == 260;
                            if (isFfdhe8192)
                            {
                                result = "ffdhe_8192";
                            }
                            else
                            {
                                bool isSecp256r1 = groupId == 23;
                                if (isSecp256r1)
                                {
                                    result = "ecdhe_secp256r1";
                                }
                                else
                                {
                                    bool isSecp384r1 = groupId == 24;
                                    if (isSecp384r1)
                                    {
                                        result = "ecdhe_secp384r1";
                                    }
                                    else
                                    {
                                        bool isSecp521r1 = groupId == 25;
                                        if (isSecp521r1)
                                        {
                                            result = "ecdhe_secp521r1";
                                        }
                                        else
                                        {
                                            bool isX25519 = groupId == 29;
                                            if (isX25519)
                                            {
                                                result = "ecdhe_x25519";
                                            }
                                            else
                                            {
                                                bool isX448 = groupId == 30;
                                                if (isX448)
                                                {
                                                    result = "ecdhe_x448";
                                                }
                                                else
                                                {
                                                    result = ColumnVisitor.ConcatToString<string, int>("Unknown group name for id: ", groupId, 632, 564);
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

        internal static int GetFfdheKeySize(int groupId)
        {
            bool isFfdhe2048 = groupId == 256;
            int result;
            if (isFfdhe2048)
            {
                result = 2048;
            }
            else
            {
                bool isFfdhe3072 = groupId == 257;
                if (isFfdhe3072)
                {
                    result = 3072;
                }
                else
                {
                    bool isFfdhe4096 = groupId == 258;
                    if (isFfdhe4096)
                    {
                        result = 4096;
                    }
                    else
                    {
                        bool isFfdhe6144 = groupId == 259;
                        if (isFfdhe6144)
                        {
                            result = 6144;
                        }
                        else
                        {
                            bool isFfdhe8192 = groupId == 260;
                            if (isFfdhe8192)
                            {
                                result = 8192;
                            }
                            else
                            {
                                throw new MimeCodecException(ColumnVisitor.ConcatToString<string, int>("Not supported gid:", groupId, 286, 338));
                            }
                        }
                    }
                }
            }
            return result;
        }

        public const int ConnectionStateNone = 0;

        public const int ConnectionStatePending = 1;

        public const int ConnectionStateActive = 2;

        public const int ConnectionStateClosed = 3;

        public const int ConnectionStateFailed = 4;

        public const int ConnectionStateAborted = 5;

        public const int Ssl30Version = 768;

        public const int Tls10Version = 769;

        public const int Tls11Version = 770;

        public const int Tls12Version = 771;

        public const int Tls13Version = 772;

        public const int PrivateVersionOne = 32530;

        public const int PrivateVersionTwo = 32531;

        public const int PrivateVersionThree = 32532;

        public const int PrivateVersionFour = 32533;

        public const int Tls10LegacyVersion = 769;

        public const int SignatureAnonymous = 0;

        public const int SignatureRsa = 1;

        public const int SignatureDsa = 2;

        public const int MaxExtensionBytes = 48;

        public const int CookieMaxLength = 5;

        public const int SniNameTypeHost = 4;

        public const int SessionIdLength = 32;

        public const int MasterSecretLength = 48;

        public const int MaxInitialPacket = 512;

        public const int EarlyDataNone = 0;

        public const int PskModeNone = 0;

        public const int PskModeKe = 1;

        public const int PskModeDheKe = 2;

        public const byte ChangeCipherSpecType = 20;

        public const byte AlertRecordType = 21;

        public const byte HandshakeRecordType = 22;

        public const byte ApplicationDataRecordType = 23;

        public const byte HelloRequestType = 0;

        public const byte ClientHelloType = 1;

        public const byte ServerHelloType = 2;

        public const byte NewSessionTicketType = 3;

        public const byte EndOfEarlyDataType = 4;

        public const byte EncryptedExtensionsType = 5;

        public const byte CertificateMessageType = 6;

        public const byte CompressedCertificateType = 8;

        public const byte KeyUpdateType = 24;

        public const byte CertificateRequestMessageType = 11;

        public const byte ServerKeyExchangeType = 12;

        public const byte CertificateRequestType = 13;

        public const byte CertificateVerifyType = 14;

        public const byte ServerHelloDoneType = 15;

        public const byte ClientKeyExchangeType = 16;

        public const byte FinishedType = 20;

        public const int ErrorLevelWarning = 1;

        public const int ErrorLevelFatal = 2;

        public const int ErrorLevelNone = 0;

        public const int HandshakeStageStart = 10;

        public const int HandshakeStageHello = 20;

        public const int HandshakeStageServerHello = 21;

        public const int HandshakeStageCertificate = 22;

        public const int HandshakeStageKeyExchange = 30;

        public const int HandshakeStageServerDone = 40;

        public const int HandshakeStageClientKeyExchange = 41;

        public const int HandshakeStageClientFinished = 42;

        public const int HandshakeStageServerFinished = 43;

        public const int HandshakeStageResumed = 44;

        public const int HandshakeStageRenegotiate = 45;

        public const int HandshakeStageEarlyData = 46;

        public const int HandshakeStageKeyUpdate = 47;

        public const int HandshakeStageAlert = 48;

        public const int HandshakeStageComplete = 49;

        public const int HandshakeStageClose = 50;

        public const int HandshakeStageLast = 51;

        public const int HandshakeStageRequest = 60;

        public const int HandshakeStageTicket = 70;

        public const int HandshakeStageLimit = 71;

        public const int AlertInternalError = 80;

        public const int AlertSlotSeven = 86;

        public const int AlertUserCanceled = 90;

        public const int AlertNoRenegotiation = 100;

        public const int AlertSlotNine = 109;

        public const int AlertSlotTen = 110;

        public const int AlertSlotEleven = 111;

        public const int AlertSlotTwelve = 112;

        public const int AlertSlotThirteen = 113;

        public const int AlertSlotFourteen = 114;

        public const int AlertSlotFifteen = 115;

        public const int AlertSlotSixteen = 116;

        public const int AlertSlotTwenty = 120;

        public const int KeyUpdateNotRequested = 1;

        public const int KeyUpdateRequested = 1;

        public const int KeyUpdateResponse = 2;

        public const int ExtensionSlotThree = 3;

        public const int ExtensionSlotFour = 4;

        public const int ExtensionSlotFive = 5;

        public const int ExtensionSlotSix = 6;

        public const int ExtensionSlotTwenty = 20;

        public const int StatusOk = 0;

        public const int StatusPending = 1;

        public const int StatusTen = 10;

        public const int StatusThirteen = 13;

        public const int StatusFourteen = 14;

        public const int StatusFifteen = 15;

        public const int StatusSixteen = 16;

        public const int StatusNineteen = 19;

        public const int StatusTwenty = 20;

        public const int StatusForty = 40;

        public const int StatusFortyOne = 41;

        public const int StatusFortyTwo = 42;

        public const int StatusFortyThree = 43;

        public const int StatusFortyFour = 44;

        public const int StatusFortyFive = 45;

        public const int StatusFortySeven = 47;

        public const int StatusFortyEight = 48;

        public const int StatusFortyNine = 49;

        public const int NamedGroupSecp256r1 = 23;

        public const int NamedGroupSecp384r1 = 24;

        public const int NamedGroupSecp521r1 = 25;

        public const int NamedGroupX25519 = 29;

        public const int NamedGroupX448 = 30;

        public const string EcdheSecp256r1GroupName = "ecdhe_secp256r1";

        public const string EcdheSecp384r1GroupName = "ecdhe_secp384r1";

        public const string EcdheSecp521r1GroupName = "ecdhe_secp521r1";

        public const string EcdheX25519GroupName = "ecdhe_x25519";

        public const string EcdheX448GroupName = "ecdhe_x448";

        public const int FfdheGroup2048Id = 256;

        public const int FfdheGroup3072Id = 257;

        public const int FfdheGroup4096Id = 258;

        public const int FfdheGroup6144Id = 259;

        public const int FfdheGroup8192Id = 260;

        public const string Ffdhe2048GroupName = "ffdhe_2048";

        public const string Ffdhe3072GroupName = "ffdhe_3072";

        public const string Ffdhe4096GroupName = "ffdhe_4096";

        public const string Ffdhe6144GroupName = "ffdhe_6144";

        public const string Ffdhe8192GroupName = "ffdhe_8192";

        public const int SchemeNone = 0;

        public const int SchemeSlotOne = 1;

        public const int RsaPkcs1Sha256Id = 1025;

        public const int RsaPkcs1Sha384Id = 1281;

        public const int RsaPkcs1Sha512Id = 1537;

        public const string RsaPkcs1Sha256Name = "rsa_pkcs1_sha256";

        public const string RsaPkcs1Sha384Name = "rsa_pkcs1_sha384";

        public const string RsaPkcs1Sha512Name = "rsa_pkcs1_sha512";

        public const int EcdsaSecp256r1Sha256Id = 1027;

        public const int EcdsaSecp384r1Sha384Id = 1283;

        public const int EcdsaSecp521r1Sha512Id = 1539;

        public const string EcdsaSecp256r1Sha256Name = "ecdsa_secp256r1_sha256";

        public const string EcdsaSecp384r1Sha384Name = "ecdsa_secp384r1_sha384";

        public const string EcdsaSecp521r1Sha512Name = "ecdsa_secp521r1_sha512";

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

        public const int EcdsaSha1Id = 513;

        public const int RsaPkcs1Sha1Id = 515;

        public const int CompressionNone = 0;

        public const int CompressionDeflate = 1;

        public const int CompressionSlotZero = 0;

        public static byte[] MasterSecretLabel = PemEncodingHelper.EncodeAsciiOrLatin("master secret");

        public static byte[] ClientFinishedLabel = PemEncodingHelper.EncodeAsciiOrLatin("client finished");

        public static byte[] ServerFinishedLabel = PemEncodingHelper.EncodeAsciiOrLatin("server finished");

        public static byte[] KeyExpansionLabel = PemEncodingHelper.EncodeAsciiOrLatin("key expansion");

        public static byte[] ClientWriteKeyLabel = PemEncodingHelper.EncodeAsciiOrLatin("client write key");

        public static byte[] ServerWriteKeyLabel = PemEncodingHelper.EncodeAsciiOrLatin("server write key");

        public static byte[] IvBlockLabel = PemEncodingHelper.EncodeAsciiOrLatin("IV block");

        public static byte[] ClientSenderLabel = PemEncodingHelper.EncodeAsciiOrLatin("CLNT");

        public static byte[] ServerSenderLabel = PemEncodingHelper.EncodeAsciiOrLatin("SRVR");

        public static uint SecurityStatusOk = 0U;

        public static uint SecurityStatusCodeA = 2148204801U;

        public static uint SecurityStatusCodeB = 2148204809U;

        public static byte[] ExternalPskBinderKeyLabel = PemEncodingHelper.EncodeAsciiOrLatin("external psk binder key");

        public static byte[] ResumptionPskBinderKeyLabel = PemEncodingHelper.EncodeAsciiOrLatin("resumption psk binder key");

        public static byte[] ClientEarlyTrafficSecretLabel = PemEncodingHelper.EncodeAsciiOrLatin("client early traffic secret");

        public static byte[] EarlyExporterMasterSecretLabel = PemEncodingHelper.EncodeAsciiOrLatin("early exporter master secret");

        public static byte[] ClientHandshakeTrafficSecretLabel = PemEncodingHelper.EncodeAsciiOrLatin("client handshake traffic secret");

        public static byte[] ServerHandshakeTrafficSecretLabel = PemEncodingHelper.EncodeAsciiOrLatin("server handshake traffic secret");

        public static byte[] ClientApplicationTrafficSecretLabel = PemEncodingHelper.EncodeAsciiOrLatin("client application traffic secret");

        public static byte[] ServerApplicationTrafficSecretLabel = PemEncodingHelper.EncodeAsciiOrLatin("server application traffic secret");

        public static byte[] ExporterMasterSecretLabel = PemEncodingHelper.EncodeAsciiOrLatin("exporter master secret");

        public static byte[] ResumptionMasterSecretLabel = PemEncodingHelper.EncodeAsciiOrLatin("resumption master secret");

        public static byte[] FinishedLabel = PemEncodingHelper.EncodeAsciiOrLatin("finished");

        public static byte[] ServerCertificateVerifyLabel = PemEncodingHelper.EncodeAsciiOrLatin("TLS 1.3, server CertificateVerify");

        public static byte[] ClientCertificateVerifyLabel = PemEncodingHelper.EncodeAsciiOrLatin("TLS 1.3, client CertificateVerify");

        public static byte[] ClientHandshakeTrafficLabel = PemEncodingHelper.EncodeAsciiOrLatin("c hs traffic");

        public static byte[] ServerHandshakeTrafficLabel = PemEncodingHelper.EncodeAsciiOrLatin("s hs traffic");

        public static byte[] ClientApTrafficLabel = PemEncodingHelper.EncodeAsciiOrLatin("c ap traffic");

        public static byte[] ServerApTrafficLabel = PemEncodingHelper.EncodeAsciiOrLatin("s ap traffic");

        public static byte[] DerivedLabel = PemEncodingHelper.EncodeAsciiOrLatin("derived");

        public static byte[] EmptyLabel = PemEncodingHelper.EncodeAsciiOrLatin("");

        public static byte[] Tls13LabelPrefix = PemEncodingHelper.EncodeAsciiOrLatin("TLS 1.3, ");

        public static byte[] DowngradeTls13Sentinel = new byte[]
        {
            68,
            79,
            87,
            78,
            71,
            82,
            68,
            1
        };

        public static byte[] DowngradeTls12Sentinel = new byte[]
        {
            68,
            79,
            87,
            78,
            71,
            82,
            68,
            0
        };
    }
}
