/*
 * Holds the fixed byte labels and context strings used for TLS key derivation, Finished and
 * CertificateVerify handling, plus lookups that turn alert codes, signature schemes and named
 * groups into names or numbers and back. It also splits comma-separated name text that uses double
 * quotes and backslash escapes, and checks a host name against the cn=, dns: or ip: entries of
 * that text through WildcardMatcher. Every method is static and keeps no state of its own. The
 * lookups stand alone, while both host-name checks rely on SplitQuotedList to break the text into
 * entries first.
 */
namespace SqlFunctions
{
    internal sealed class TlsProtocolUtilities
    {
        /// <summary>
        /// Each label is built once through ByteUtils.wU when the class is first used, and the same
        /// array is handed to every caller, so callers must not write into these arrays.
        /// </summary>
        public static byte[] MasterSecretLabel = ByteUtils.wU("master secret");

        /// <summary>
        /// Allocates first.Length + second.Length bytes and passes each input to ArrayUtils.g with
        /// destination offsets 0 and first.Length, so second is placed directly after first; a null
        /// argument throws when its Length is read.
        /// </summary>
        internal static byte[] Concatenate(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            ArrayUtils.g(first, 0, result, 0, first.Length);
            ArrayUtils.g(second, 0, result, first.Length, second.Length);
            return result;
        }

        /// <summary>
        /// Same scheme as Concatenate with three destination offsets: 0, first.Length and
        /// first.Length + second.Length, giving a buffer whose size is the sum of all three
        /// lengths.
        /// </summary>
        internal static byte[] ConcatenateThree(byte[] first, byte[] second, byte[] third)
        {
            byte[] result = new byte[first.Length + second.Length + third.Length];
            ArrayUtils.g(first, 0, result, 0, first.Length);
            ArrayUtils.g(second, 0, result, first.Length, second.Length);
            ArrayUtils.g(third, 0, result, first.Length + second.Length, third.Length);
            return result;
        }

        public static byte[] ClientFinishedLabel = ByteUtils.wU("client finished");

        public static byte[] ServerFinishedLabel = ByteUtils.wU("server finished");

        public static byte[] KeyExpansionLabel = ByteUtils.wU("key expansion");

        public static byte[] ClientWriteKeyLabel = ByteUtils.wU("client write key");

        public static byte[] ServerWriteKeyLabel = ByteUtils.wU("server write key");

        public static byte[] IvBlockLabel = ByteUtils.wU("IV block");

        /// <summary>
        /// Short sender labels that TlsSecurityContext.GetFinishedLabel picks instead of the
        /// finished labels when the version is the one IsSsl3 tests for.
        /// </summary>
        public static byte[] SslClientSenderLabel = ByteUtils.wU("CLNT");

        public static byte[] SslServerSenderLabel = ByteUtils.wU("SRVR");

        public static uint ZeroValue = 0u;

        public static uint SecurityErrorCodeA = 2148204801u;

        public static uint SecurityErrorCodeB = 2148204809u;

        /// <summary>
        /// TLS 1.3 key-schedule names written out in full; the short forms such as c hs traffic and
        /// derived come further down.
        /// </summary>
        public static byte[] ExternalPskBinderLabel = ByteUtils.wU("external psk binder key");

        public static byte[] ResumptionPskBinderLabel = ByteUtils.wU("resumption psk binder key");

        public static byte[] ClientEarlyTrafficLabel = ByteUtils.wU("client early traffic secret");

        public static byte[] EarlyExporterLabel = ByteUtils.wU("early exporter master secret");

        public static byte[] ClientHandshakeTrafficLabel = ByteUtils.wU("client handshake traffic secret");

        public static byte[] ServerHandshakeTrafficLabel = ByteUtils.wU("server handshake traffic secret");

        public static byte[] ClientApplicationTrafficLabel = ByteUtils.wU("client application traffic secret");

        public static byte[] ServerApplicationTrafficLabel = ByteUtils.wU("server application traffic secret");

        public static byte[] ExporterMasterSecretLabel = ByteUtils.wU("exporter master secret");

        public static byte[] ResumptionMasterSecretLabel = ByteUtils.wU("resumption master secret");

        public static byte[] FinishedLabel = ByteUtils.wU("finished");

        /// <summary>
        /// Context strings that TlsSecurityContext.ComputeFinishedVerifyData places after its 64
        /// padding bytes and before a zero byte and the transcript hash.
        /// </summary>
        public static byte[] ServerCertificateVerifyContext = ByteUtils.wU("TLS 1.3, server CertificateVerify");

        public static byte[] ClientCertificateVerifyContext = ByteUtils.wU("TLS 1.3, client CertificateVerify");

        /// <summary>
        /// Short TLS 1.3 labels for handshake and application traffic secrets, kept next to the
        /// derived label.
        /// </summary>
        public static byte[] ClientHsTrafficLabel = ByteUtils.wU("c hs traffic");

        public static byte[] ServerHsTrafficLabel = ByteUtils.wU("s hs traffic");

        public static byte[] ClientApTrafficLabel = ByteUtils.wU("c ap traffic");

        public static byte[] ServerApTrafficLabel = ByteUtils.wU("s ap traffic");

        public static byte[] DerivedLabel = ByteUtils.wU("derived");

        public static byte[] EmptyBytes = ByteUtils.wU("");

        /// <summary>
        /// Equal to the leading part of both CertificateVerify context strings above.
        /// </summary>
        public static byte[] TlsContextPrefix = ByteUtils.wU("TLS 1.3, ");

        /// <summary>
        /// Raw eight-byte markers written as literals, not through ByteUtils.wU; this one and the
        /// next are the same except for the final byte, 1 here and 0 there.
        /// </summary>
        public static byte[] DowngradeTls13Marker = {68, 79, 87, 78, 71, 82, 68, 1};

        public static byte[] DowngradeTls12Marker = {68, 79, 87, 78, 71, 82, 68, 0};

        public static byte[] EmptyByteArray = {};

        /// <summary>
        /// Gives the upper-case name of an alert code for messages. Code 1 has a name only when
        /// earlyData is true; with earlyData false it reaches the default string, as does any code
        /// not listed, such as 5 or 255.
        /// </summary>
        internal static string AlertName(int alertCode, bool earlyData)
        {
            if (alertCode == 1 && earlyData)
            {
                return "ENDOFEARLYDATA";
            }

            switch (alertCode)
            {
                case 0:
                    return "CLOSE_NOTIFY";
                case 10:
                    return "UNEXPECTED_MESSAGE";
                case 20:
                    return "BAD_RECORD_MAC";
                case 21:
                    return "DECRYPTION_FAILED";
                case 22:
                    return "RECORD_OVERFLOW";
                case 30:
                    return "DECOMPRESSION_FAILURE";
                case 40:
                    return "HANDSHAKE_FAILURE";
                case 41:
                    return "NO_CERTIFICATE_RESERVED";
                case 42:
                    return "BAD_CERTIFICATE";
                case 43:
                    return "UNSUPPORTED_CERTIFICATE";
                case 44:
                    return "CERTIFICATE_REVOKED";
                case 45:
                    return "CERTIFICATE_EXPIRED";
                case 46:
                    return "CERTIFICATE_UNKNOWN";
                case 47:
                    return "ILLEGAL_PARAMETER";
                case 48:
                    return "UNKNOWN_CA";
                case 49:
                    return "ACCESS_DENIED";
                case 50:
                    return "DECODE_ERROR";
                case 51:
                    return "DECRYPT_ERROR";
                case 60:
                    return "EXPORT_RESTRICTION_RESERVED";
                case 70:
                    return "PROTOCOL_VERSION";
                case 71:
                    return "INSUFFICIENT_SECURITY";
                case 80:
                    return "INTERNAL_ERROR";
                case 90:
                    return "USER_CANCELED";
                case 100:
                    return "NO_RENEGOTIATION";
                default:
                    return "UNKOWN_ALERT";
            }
        }

        /// <summary>
        /// True for the four values 20, 21, 22 and 23; 19 or 24 give false.
        /// </summary>
        internal static bool IsRecordContentType(byte contentType)
        {
            return contentType >= 20 && contentType <= 23;
        }

        /// <summary>
        /// Parses base-16 text with System.Convert.ToInt32, so "41" gives 65 and "ff" gives 255;
        /// text that is not hex throws FormatException, which SplitQuotedList does not catch.
        /// </summary>
        internal static int ParseHexInt(string text)
        {
            int value = System.Convert.ToInt32(text, 16);
            return value;
        }

        /// <summary>
        /// Characters that, after an unquoted backslash in SplitQuotedList, are taken literally
        /// instead of starting a two-character hex escape.
        /// </summary>
        internal static bool IsSeparatorChar(char ch)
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
                case '\\':
                case '"':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Splits text on commas that are neither quoted nor escaped and trims each entry. Double
        /// quotes switch quoting on and off and are not kept; inside quotes a backslash makes the
        /// next character literal. Outside quotes a backslash followed by a separator character
        /// keeps that character, otherwise the next two characters are read as hex. Example:
        /// cn=a\,b, o="x,y" gives "cn=a,b" and "o=x,y".
        /// </summary>
        internal static NodeList SplitQuotedList(string text)
        {
            string current = "";
            NodeList parts = new NodeList();
            // escaped marks a pending backslash; in unquoted text hex collects the characters of a
            // hex escape until it holds two.
            bool escaped = false;
            bool quoted = false;
            string hex = "";
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                if (quoted)
                {
                    // Inside quotes there is no hex form: the character after a backslash is
                    // appended as it is, and a comma is kept instead of splitting.
                    if (escaped)
                    {
                        current += ch;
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
                        current += ch;
                    }
                }
                else if (escaped)
                {
                    // A separator ends the escape at once; otherwise the first character is held
                    // in hex and the second completes the escape, so \41 appends (char)65, the
                    // letter A.
                    if (IsSeparatorChar(ch))
                    {
                        current += ch;
                        escaped = false;
                    }
                    else if (hex.Length == 0)
                    {
                        hex += ch;
                    }
                    else
                    {
                        hex += ch;
                        current += (char) ParseHexInt(hex);
                        escaped = false;
                    }
                }
                else if (ch == ',')
                {
                    // Empty entries are kept, so "a,,b" gives "a", "" and "b".
                    parts.Add(current.Trim());
                    current = "";
                }
                else if (ch == '\\')
                {
                    escaped = true;
                    // hex is cleared at every new backslash so a prior escape's digits don't carry
                    // over.
                    hex = "";
                }
                else if (ch == '"')
                {
                    quoted = true;
                }
                else
                {
                    current += ch;
                }
            }

            // The final entry is added only when something was collected, so a trailing comma adds
            // nothing, while "a, " ends with an empty entry after trimming; an escape still
            // unfinished at the end is dropped.
            if (current.Length > 0)
            {
                parts.Add(current.Trim());
            }

            return parts;
        }

        /// <summary>
        /// Splits subject into entries, lowercases each one and tests only the first entry starting
        /// with cn=; later cn= entries are never looked at, and false comes back when none exists.
        /// </summary>
        internal static bool MatchesCommonName(string subject, string hostName)
        {
            NodeList parts = SplitQuotedList(subject);
            for (int index = 0; index < parts.C(); index++)
            {
                string part = ((string) parts.f(index)).ToLower();
                if (part.StartsWith("cn="))
                {
                    // The lowercased entry and the prefix length 3 go through ByteUtils.V, and the
                    // result is matched against hostName, which is not lowercased here, with the
                    // flag true.
                    return WildcardMatcher.Match(hostName, ByteUtils.V(part, 3), true);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false at once when ByteUtils.wk is true for either argument; otherwise the first
        /// entry that passes decides and gives true.
        /// </summary>
        internal static bool MatchesSubjectAltName(string alternativeNames, string hostName)
        {
            if (ByteUtils.wk(alternativeNames) || ByteUtils.wk(hostName))
            {
                return false;
            }

            NodeList parts = SplitQuotedList(alternativeNames);
            for (int index = 0; index < parts.C(); index++)
            {
                string part = ((string) parts.f(index)).ToLower();
                // An entry passes only if it starts with dns: or ip: and the entry with its prefix
                // length, 4 or 3, fed through ByteUtils.V matches hostName; entries with any other
                // prefix are skipped.
                if ((part.StartsWith("dns:") && WildcardMatcher.Match(hostName, ByteUtils.V(part, 4), true)) ||
                    (part.StartsWith("ip:") && WildcardMatcher.Match(hostName, ByteUtils.V(part, 3), true)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tests name against each known scheme in turn with ByteUtils.S and returns the code of
        /// the first hit; any other name throws AuthException. GetSignatureSchemeName maps all
        /// eleven codes back to the same names.
        /// </summary>
        internal static int GetSignatureScheme(string name)
        {
            if (ByteUtils.S(name, "rsa_pkcs1_sha256"))
            {
                return 1025;
            }

            if (ByteUtils.S(name, "rsa_pkcs1_sha384"))
            {
                return 1281;
            }

            if (ByteUtils.S(name, "rsa_pkcs1_sha512"))
            {
                return 1537;
            }

            if (ByteUtils.S(name, "ecdsa_secp256r1_sha256"))
            {
                return 1027;
            }

            if (ByteUtils.S(name, "ecdsa_secp384r1_sha384"))
            {
                return 1283;
            }

            if (ByteUtils.S(name, "ecdsa_secp521r1_sha512"))
            {
                return 1539;
            }

            if (ByteUtils.S(name, "rsa_pss_sha256"))
            {
                return 2052;
            }

            if (ByteUtils.S(name, "rsa_pss_sha384"))
            {
                return 2053;
            }

            if (ByteUtils.S(name, "rsa_pss_sha512"))
            {
                return 2054;
            }

            if (ByteUtils.S(name, "ed25519"))
            {
                return 2055;
            }

            if (ByteUtils.S(name, "ed448"))
            {
                return 2056;
            }

            throw new AuthException("Not supported signature scheme:" + name);
        }

        /// <summary>
        /// Unlike GetSignatureScheme, an unknown code does not throw but comes back as its decimal
        /// text, so 9999 gives "9999".
        /// </summary>
        internal static string GetSignatureSchemeName(int scheme)
        {
            switch (scheme)
            {
                case 1025:
                    return "rsa_pkcs1_sha256";
                case 1281:
                    return "rsa_pkcs1_sha384";
                case 1537:
                    return "rsa_pkcs1_sha512";
                case 1027:
                    return "ecdsa_secp256r1_sha256";
                case 1283:
                    return "ecdsa_secp384r1_sha384";
                case 1539:
                    return "ecdsa_secp521r1_sha512";
                case 2052:
                    return "rsa_pss_sha256";
                case 2053:
                    return "rsa_pss_sha384";
                case 2054:
                    return "rsa_pss_sha512";
                case 2055:
                    return "ed25519";
                case 2056:
                    return "ed448";
                default:
                    return scheme.ToString();
            }
        }

        /// <summary>
        /// Groups the nine RSA and ECDSA codes by their hash. The ed25519 and ed448 codes, 2055 and
        /// 2056, have no entry and throw, so TLS 1.3 signing or CertificateVerify hashing fails for
        /// those schemes.
        /// </summary>
        internal static string GetHashName(int scheme)
        {
            switch (scheme)
            {
                case 1025:
                case 1027:
                case 2052:
                    return "SHA256";
                case 1281:
                case 1283:
                case 2053:
                    return "SHA384";
                case 1537:
                case 1539:
                case 2054:
                    return "SHA512";
                default:
                    throw new AuthException("Unknown signature scheme:" + scheme);
            }
        }

        /// <summary>
        /// Same first-hit lookup as GetSignatureScheme over ten group names; anything else throws
        /// AuthException.
        /// </summary>
        internal static int GetNamedGroup(string name)
        {
            if (ByteUtils.S(name, "ffdhe_2048"))
            {
                return 256;
            }

            if (ByteUtils.S(name, "ffdhe_3072"))
            {
                return 257;
            }

            if (ByteUtils.S(name, "ffdhe_4096"))
            {
                return 258;
            }

            if (ByteUtils.S(name, "ffdhe_6144"))
            {
                return 259;
            }

            if (ByteUtils.S(name, "ffdhe_8192"))
            {
                return 260;
            }

            if (ByteUtils.S(name, "ecdhe_secp256r1"))
            {
                return 23;
            }

            if (ByteUtils.S(name, "ecdhe_secp384r1"))
            {
                return 24;
            }

            if (ByteUtils.S(name, "ecdhe_secp521r1"))
            {
                return 25;
            }

            if (ByteUtils.S(name, "ecdhe_x25519"))
            {
                return 29;
            }

            if (ByteUtils.S(name, "ecdhe_x448"))
            {
                return 30;
            }

            throw new AuthException("Not supported group:" + name);
        }

        /// <summary>
        /// An unknown id yields a descriptive string instead of an exception.
        /// </summary>
        internal static string GetGroupName(int group)
        {
            switch (group)
            {
                case 256:
                    return "ffdhe_2048";
                case 257:
                    return "ffdhe_3072";
                case 258:
                    return "ffdhe_4096";
                case 259:
                    return "ffdhe_6144";
                case 260:
                    return "ffdhe_8192";
                case 23:
                    return "ecdhe_secp256r1";
                case 24:
                    return "ecdhe_secp384r1";
                case 25:
                    return "ecdhe_secp521r1";
                case 29:
                    return "ecdhe_x25519";
                case 30:
                    return "ecdhe_x448";
                default:
                    return "Unknown group name for id: " + group;
            }
        }

        /// <summary>
        /// Returns the size in bits for the five ffdhe groups and the three secp curves; 29 and 30
        /// throw even though GetNamedGroup hands them out.
        /// </summary>
        internal static int GetFiniteFieldKeySize(int group)
        {
            switch (group)
            {
                case 256:
                    return 2048;
                case 257:
                    return 3072;
                case 258:
                    return 4096;
                case 259:
                    return 6144;
                case 260:
                    return 8192;
                case 23:
                    return 256;
                case 24:
                    return 384;
                case 25:
                    return 521;
                default:
                    throw new AuthException("Not supported gid:" + group);
            }
        }

        public TlsProtocolUtilities()
        {
        }
    }
}
