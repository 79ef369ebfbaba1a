namespace Asn1Codec {
    using System;
    using System.Collections;
    using System.Security.Cryptography;
    using System.Text;

    internal sealed class NtlmAuthenticator : ProtocolConstants {

        private const int NegotiateSign = 16;

        private const int NegotiateSeal = 32;

        private const int NegotiateLmKey = 128;

        private const int NegotiateOemDomainSupplied = 4096;

        private const int NegotiateAlwaysSign = 32768;

        private const int Negotiate128 = 536870912;

        private const int NegotiateKeyExchange = 1073741824;

        private bool isServer;

        private byte[] clientSigningKey;

        private byte[] serverSigningKey;

        private byte[] clientSealingKey;

        private byte[] serverSealingKey;

        private string user;

        private string domain;

        private string password;

        private string workstation;

        private string serverName;

        private bool useSystemSspi;

        private bool serverSide;

        private bool ntlmV2;

        private bool signing;

        private bool sealing;

        private Certificate credentials;

        public NtlmAuthenticator(bool server) {
            Counter = 0;
            isServer = false;
            Encryptor = null;
            Decryptor = null;
            clientSigningKey = null;
            clientSealingKey = null;
            serverSigningKey = null;
            serverSealingKey = null;
            Label = "ASCII";
            user = "";
            domain = "";
            password = "";
            workstation = "";
            serverName = "";
            useSystemSspi = false;
            serverSide = false;
            ntlmV2 = true;
            Context = null;
            State = null;
            Flags = 0;
            signing = false;
            sealing = false;
            credentials = null;
            Handle = new TextBuilder();
            isServer = server;
        }

        public NtlmAuthenticator(bool server, bool systemSspi, bool side) {
            Counter = 0;
            isServer = false;
            Encryptor = null;
            Decryptor = null;
            clientSigningKey = null;
            clientSealingKey = null;
            serverSigningKey = null;
            serverSealingKey = null;
            Label = "ASCII";
            user = "";
            domain = "";
            password = "";
            workstation = "";
            serverName = "";
            useSystemSspi = false;
            serverSide = false;
            ntlmV2 = true;
            Context = null;
            State = null;
            Flags = 0;
            signing = false;
            sealing = false;
            credentials = null;
            Handle = new TextBuilder();
            isServer = server;
            useSystemSspi = systemSspi;
            serverSide = side;
        }

        public string GetUserNameText() {
            return Handle.ToText();
        }

        public bool IsNtlmV2() {
            return ntlmV2;
        }

        public void SetNtlmV2(bool value) {
            ntlmV2 = value;
        }

        public bool IsServerSide() {
            return serverSide;
        }

        public void SetServerSide(bool value) {
            serverSide = value;
        }

        public bool IsServerMode() {
            return useSystemSspi;
        }

        public void SetServerMode(bool value) {
            useSystemSspi = value;
        }

        public void SetTargetName(string value) {
            workstation = value;
        }

        public string GetTargetName() {
            return workstation;
        }

        public void SetCredentials(Certificate value) {
            credentials = value;
        }

        public Certificate GetCredentials() {
            return credentials;
        }

        ~NtlmAuthenticator() {
            GetDnTag();
        }

        public void GetDnTag() {
            if (!(BufferDefaults.GetAlgorithm() || !useSystemSspi && Context == null && State == null)) {
                SspiAuthHelper.ResetHandles(ref Context, ref State);
            }
            HmacMd5.ReleaseResources<object>(this, 914, 'ε');
        }

        public static bool IsNullOrEmptyDomain(string token) {
            bool result;
            if (TextCodec3.IsNullOrShort(token)) {
                result = false;
            } else {
                result = ByteBuffer3.l(TextCodec3.DecodeBase64Text(token), KerberosOid) > 0;
            }
            return result;
        }

        public byte[] GetAuthenticationToken(string protocol, string userName, string domainName, string userPassword, string server, byte[] token, object context) {
            if (token == null || token.Length == 0) {
                Handle = new TextBuilder();
            }
            if (StringLengthHelper.J<string>(domainName, 111, 76) == 0) {
                int index = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(userName, "\\", 282, 'ı');
                if (index > -1) {
                    domainName = TextCodec3.SubstringRange(userName, 0, index);
                    userName = TextCodec3.SubstringFrom(userName, index + 1);
                }
            }
            if (! XmlName.AreEqual<string, string>(userName, user, 380, 267) || ! XmlName.AreEqual<string, string>(domainName, domain, 360, 287) || ! XmlName.AreEqual<string, string>(userPassword, password, 537, 622) || ! XmlName.AreEqual<string, string>(server, serverName, 861, 810)) {
                user = userName;
                domain = domainName;
                password = userPassword;
                serverName = server;
            }
            if (! BufferDefaults.GetAlgorithm() && ! (! TextCodec3.EqualsIgnoreCase("Negotiate", protocol) && ! TextCodec3.EqualsIgnoreCase("Kerberos", protocol) && (StringLengthHelper.J<string>(user, 133, 166) != 0 || StringLengthHelper.J<string>(password, 47, 12) != 0) && ! useSystemSspi)) {
                if (token.Length == 0) {
                    SspiAuthHelper.ResetHandles(ref Context, ref State);
                }
                return SspiAuthHelper.GetAuthToken(protocol, server, userName, domainName, userPassword, token, isServer, ref Context, ref State, context, serverSide, Flags, Handle) as byte[];
            }
            try {
                Handle.Append("Getting authentication token.").Append("\r\n");
                Handle.Append("Parameters:").Append("\r\n");
                Handle.Append("\tprotocol=\"").Append(protocol).Append("\", user=\"").Append(userName).Append("\"");
                Handle.Append(", domain=\"").Append(domainName).Append("\", password(len)=\"").Append(userPassword == null ? "null" : NumberBlock.s<object, object>("", (object)StringLengthHelper.J<string>(userPassword, 687, 652), 303, 362)).Append("\"");
                Handle.Append(", server=\"").Append(server).Append("\"");
                Handle.Append(", server side=\"").Append((object)isServer).Append("\r\n");
                if (token != null && token.Length > 0) {
                    Handle.Append("Input token - ");
                    LogToken(token, Handle);
                }
                if (isServer) {
                    return EmptyBytes;
                }
                byte[] result = null;
                if (token == null || token.Length == 0) {
                    Handle.Append("Generating negotiate data.").Append("\r\n");
                    result = BuildNegotiateMessage();
                } else {
                    Handle.Append("Generating authentication data.").Append("\r\n");
                    result = BuildAuthenticateMessage(token);
                }
                Handle.Append("Generated token - ");
                LogToken(result, Handle);
                return result;
            } finally {
                Handle.Append("Finished getting authentication token.").Append("\r\n");
            }
        }

        public string GetSessionKeyText() {
            if (BufferDefaults.GetAlgorithm() || (StringLengthHelper.J<string>(user, 39, 4) != 0 || StringLengthHelper.J<string>(password, 714, 745) != 0) && ! useSystemSspi) {
                return "";
            } else {
                return SspiAuthHelper.ResolveUserName(State, Context);
            }
        }

        public byte[] Encrypt(byte[] data, int length, bool seal) {
            if (BufferDefaults.GetAlgorithm() || ! useSystemSspi) {
                return new byte[0];
            } else {
                return (byte[])SspiAuthHelper.WrapBuffer(State, seal, data, length);
            }
        }

        private void InitDecryptor() {
            if (Decryptor == null && serverSealingKey != null) {
                CsrMasker cipher = new CsrMasker();
                try {
                    cipher.D(serverSealingKey);
                    Decryptor = XmlNamespaceScope.CreateDecryptorFor<SymmetricAlgorithm>(cipher, 449, 441);
                } catch (CryptographicException ex) {
                    throw new PgpException(ex);
                }
            }
        }

        private void InitEncryptor() {
            if (Encryptor == null && clientSealingKey != null) {
                CsrMasker cipher = new CsrMasker();
                try {
                    cipher.D(clientSealingKey);
                    Encryptor = XmlNamespaceScope.CreateDecryptorFor<SymmetricAlgorithm>(cipher, 306, 330);
                } catch (CryptographicException ex) {
                    throw new PgpException(ex);
                }
            }
        }

        public byte[] Decrypt(byte[] data, int length, bool[] result) {
            if ( ! (BufferDefaults.GetAlgorithm() || ! useSystemSspi)) {
                bool flag = false;
                byte[] output = (byte[])SspiAuthHelper.UnwrapBuffer(State, data, length, ref flag);
                result[0] = flag;
                return output;
            } else {
                byte[] signature = TextCodec3.CopySegment(data, 0, 16);
                byte[] output = new byte[data.Length - signature.Length];
                IDisposable transform = null;
                if (isServer) {
                    InitEncryptor();
                    transform = Encryptor;
                } else {
                    InitDecryptor();
                    transform = Decryptor;
                }
                try {
                    if (transform != null) {
                        ((ICryptoTransform)transform).TransformBlock(data, signature.Length, output.Length, output, 0);
                    }
                } catch (Exception ex) {
                    throw new PgpException(ex);
                }
                return output;
            }
        }

        public int GetNegotiatedFlags() {
            return Flags;
        }

        public void SetNegotiatedFlags(int value) {
            Flags = value;
        }

        public void SetSigning(bool value) {
            signing = value;
        }

        public bool IsSigning() {
            return signing;
        }

        public void SetSealing(bool value) {
            sealing = value;
        }

        public bool IsSealing() {
            return sealing;
        }

        private static void WriteVersion(PacketBuffer message) {
            message.yN(VersionMajor);
            message.yN(VersionMinor);
            message.yv(VersionBuild);
            message.j(new byte[3]);
            message.ym(NtlmRevision);
        }

        private static void WriteFlaggedString(PacketBuffer message, string text, string charset, int offset, int[] flags, int flag) {
            WriteFlaggedBytes(message, GetBytes(text, charset), offset, flags, flag);
        }

        private static void WriteFlaggedBytes(PacketBuffer message, byte[] data, int offset, int[] flags, int flag) {
            if (data.Length > 0) {
                WriteField(message, data, offset);
                flags[0] |= flag;
            }
        }

        private static void WriteStringField(PacketBuffer message, string text, string charset, int offset) {
            WriteField(message, GetBytes(text, charset), offset);
        }

        private static void WriteField(PacketBuffer message, byte[] data, int offset) {
            if (data.Length > 0) {
                message.Q(offset, (long)data.Length);
                message.Q(offset + 2, (long)data.Length);
                message.u(offset + 4, (long)message.GetPayloadLength());
                message.j(data);
            }
        }

        private byte[] BuildNegotiateMessage() {
            PacketBuffer message = new TypedPacketBuffer();
            message.yX("");
            message.yk(1);
            message.yk(0);
            message.yo(0L);
            message.yo(0L);
            Label = "ASCII";
            string machineName = "";
            try {
                machineName = HashtableUtil.i();
            } catch (Exception) {
            }
            if (isServer) {
                serverName = machineName;
            } else if (StringLengthHelper.J<string>(workstation, 639, 604) <= 0) {
                workstation = ToUpperName(machineName);
            }
            WriteVersion(message);
            int[] flags = new int[]{(int)Negotiate56 | Negotiate128 | 33554432 | 524288 | NegotiateAlwaysSign | 512 | 4 | 2 | 1};
            if (IsSealing()) {
                flags[0] = flags[0] | NegotiateSign | NegotiateSeal | NegotiateKeyExchange;
            }
            Counter = flags[0];
            WriteFlaggedString(message, domain, Label, 16, flags, NegotiateOemDomainSupplied);
            WriteFlaggedString(message, workstation, Label, 24, flags, 8192);
            message.u(12, (long)flags[0]);
            return message.V();
        }

        private byte[] BuildAuthenticateMessage(byte[] challengeToken) {
            PacketBuffer reader = new TypedPacketBuffer(challengeToken);
            if ( ! XmlName.AreEqual<string, string>(reader.P(), "NTLMSSP", 563, 580)) {
                throw new PgpException(0, "Could not process server's NTLM authentication token: invalid signature.");
            }
            if (reader.BB() != 2) {
                throw new PgpException(0, "Could not process server's NTLM authentication token: invalid message type.");
            }
            int targetLength = reader.z();
            reader.z();
            int targetOffset = reader.BB();
            string targetName = "";
            int serverFlags = reader.BB();
            Counter = serverFlags;
            if ((serverFlags & 1) == 1) {
                Counter &= -3;
                Label = "utf-16";
            } else if ((serverFlags & 2) != 2) {
                throw new PgpException(0, "Could not process server's NTLM authentication token: no charset negotiated.");
            }
            if ((serverFlags & 524288) != 524288 && (serverFlags & 512) != 512) {
                throw new PgpException(0, "Could not process server's NTLM authentication token: no NTLM version negotiated.");
            }
            if ((serverFlags & 524288) != 524288) {
                Counter &= -524289;
            }
            if ((serverFlags & 4) == 4) {
                byte[] targetBytes = (byte[])reader.H(targetOffset, targetLength);
                targetName = GetString(targetBytes, Label);
                Counter |= 8388608;
            }
            byte[] challenge = (byte[])reader.yq(8);
            reader.yq(8);
            NamespaceList targetInfo = new NamespaceList();
            if ((serverFlags & 8388608) == 8388608) {
                int infoLength = reader.z();
                reader.z();
                int infoOffset = reader.BB();
                PacketBuffer infoReader = new TypedPacketBuffer((byte[])reader.H(infoOffset, infoLength));
                TokenBuffer item = new TokenBuffer(infoReader);
                while (item.MessageType != 0) {
                    targetInfo.AddItem(item);
                    item = new TokenBuffer(infoReader);
                }
            }
            if ((serverFlags & 33554432) == 33554432) {
                reader.GetSequence();
                reader.GetSequence();
                reader.z();
                reader.yq(3);
                reader.GetSequence();
            }
            PacketBuffer message = new TypedPacketBuffer();
            message.yX("");
            message.yk(3);
            message.yo(0L);
            message.yo(0L);
            message.yo(0L);
            message.yo(0L);
            message.yo(0L);
            message.yo(0L);
            message.yk(Counter);
            WriteVersion(message);
            byte[] ntHash = GetPasswordHash();
            byte[] ntResponse = null;
            byte[] lmResponse = null;
            byte[] encryptedKey = EmptyBytes;
            byte[] sessionKey = null;
            if (IsSigning()) {
                byte[] clientChallenge = (byte[])CryptoBridge.GenerateRandomBytes(8);
                byte[] v2Hash = ComputeHmac(GetBytes(AtomFeed.ConcatValues<string, string>(GeneralSettings.A<string>(user, '˴', 682), domain, 962, 1019), "utf-16"), ntHash);
                if ((Counter & 8388608) == 8388608) {
                    lmResponse = new byte[0];
                } else {
                    lmResponse = BuildV2Response(v2Hash, clientChallenge, challenge);
                }
                byte[] channelBindings = GetChannelBindings();
                if (channelBindings != null) {
                    DavLockEntry.AddAndGetIndex<ArrayList, object>(targetInfo, new TokenBuffer(10, channelBindings), '̤', 820);
                }
                DavLockEntry.AddAndGetIndex<ArrayList, object>(targetInfo, new TokenBuffer(), '»', 171);
                byte[] blob = BuildBlob(targetInfo, clientChallenge);
                ntResponse = BuildV2Response(v2Hash, blob, challenge);
                if ((Counter & 48) != 0) {
                    byte[] keyData = ComputeHmac(TextCodec3.ConcatBytes(challenge, blob), v2Hash);
                    keyData = ComputeHmac(keyData, v2Hash);
                    sessionKey = keyData;
                    if ((Counter & NegotiateKeyExchange) == NegotiateKeyExchange) {
                        sessionKey = (byte[])CryptoBridge.GenerateRandomBytes(16);
                        encryptedKey = EncryptKey(keyData, sessionKey, 0, sessionKey.Length);
                    }
                }
            } else {
                if ((Counter & 524288) == 524288) {
                    byte[] clientChallenge = (byte[])CryptoBridge.GenerateRandomBytes(8);
                    PacketBuffer sessionData = new TypedPacketBuffer();
                    sessionData.j(challenge);
                    sessionData.j(clientChallenge);
                    ntResponse = ComputeResponse(ntHash, Md5(sessionData.V()));
                    lmResponse = new byte[24];
                    ArrayCopier.F(clientChallenge, 0, lmResponse, 0, 8);
                    for (int index = 8; index < 24; index++) {
                        lmResponse[index] = 0;
                    }
                } else {
                    ntResponse = ComputeResponse(ntHash, challenge);
                    if (ntlmV2) {
                        lmResponse = ntResponse;
                    } else {
                        byte[] lmHash = GetLmHash(password);
                        lmResponse = ComputeResponse(lmHash, challenge);
                    }
                }
                if ((Counter & 48) != 0) {
                    byte[] userSessionKey = Md4(ntHash);
                    if ((Counter & 524288) == 524288) {
                        byte[] keyData = ComputeHmac(TextCodec3.ConcatBytes(challenge, TextCodec3.CopySegment(lmResponse, 0, 8)), userSessionKey);
                        sessionKey = (byte[])CryptoBridge.GenerateRandomBytes(16);
                        encryptedKey = EncryptKey(keyData, sessionKey, 0, sessionKey.Length);
                    } else {
                        sessionKey = GetLmSessionKey(userSessionKey, lmResponse, challenge);
                    }
                }
            }
            if ((Counter & NegotiateSign) == NegotiateSign) {
                clientSigningKey = GetSigningKey(sessionKey, "Client");
                serverSigningKey = GetSigningKey(sessionKey, "Server");
            }
            if ((Counter & NegotiateSeal) == NegotiateSeal) {
                clientSealingKey = GetSealingKey(sessionKey, "Client");
                serverSealingKey = GetSealingKey(sessionKey, "Server");
            }
            WriteStringField(message, domain, Label, 28);
            WriteStringField(message, user, Label, 36);
            WriteStringField(message, workstation, Label, 44);
            WriteField(message, lmResponse, 12);
            WriteField(message, ntResponse, 20);
            WriteField(message, encryptedKey, 52);
            return message.V();
        }

        private byte[] GetChannelBindings() {
            if (credentials == null) {
                return null;
            } else {
                byte[] hash = null;
                try {
                    Sha256Hash algorithm = new Sha256Hash();
                    HashInitializer.InitializeHash<HashAlgorithm>(algorithm, 252, 128);
                    hash = (byte[])Asn1DigestReader.ComputeDigest<HashAlgorithm>(algorithm, credentials.qi(), 94, 57);
                } catch (CryptographicException ex) {
                    throw new PgpException(ex);
                }
                byte[] prefix = (byte[])TextCodec3.EncodeAsciiOrLatin1Bytes("tls-server-end-point:");
                byte[] data = new byte[prefix.Length + hash.Length];
                ArrayCopier.F(prefix, 0, data, 0, prefix.Length);
                ArrayCopier.F(hash, 0, data, prefix.Length, hash.Length);
                AuthMessage bindings = new AuthMessage();
                bindings.Extra = data;
                return Md5(bindings.Serialize());
            }
        }

        private static byte[] BuildBlob(NamespaceList items, byte[] clientChallenge) {
            TypedPacketBuffer blob = new TypedPacketBuffer();
            blob.ym(1);
            blob.ym(1);
            blob.ym(0);
            blob.ym(0);
            blob.yk(0);
            long time = ArrayCopier.P();
            time += 11644473600000L;
            time *= 10000L;
            blob.yo(time);
            blob.j(clientChallenge);
            blob.yk(0);
            if (items != null) {
                for (int index = 0; index < items.ItemCount(); index++) {
                    TokenBuffer item = (TokenBuffer)items.GetItemAt(index);
                    blob.j(item.ToBytes());
                }
            }
            blob.yk(0);
            return (byte[])blob.u();
        }

        private static byte[] GetBytes(string text, string charset) {
            try {
                return (byte[])AesDecryptStream.R<Encoding, string>(EncodingLookup.F<string>(charset, 531, 588), text, '̸', 849);
            } catch (Exception ex) {
                throw new PgpException(ex, 0, "Could not get bytes for charset \"" + charset + "\".");
            }
        }

        private static string GetString(byte[] data, string charset) {
            try {
                return (string)TextCodec2.DecodeBytes<Encoding>(EncodingLookup.F<string>(charset, 735, 640), data, 0, data.Length, '\u000C', 'f');
            } catch (Exception ex) {
                throw new PgpException(ex, 0, "Could not get string for charset \"" + charset + "\".");
            }
        }

        private byte[] GetLmSessionKey(byte[] userSessionKey, byte[] lmResponse, byte[] challenge) {
            byte[] key = null;
            byte[] lmHash = GetLmHash(password);
            if ((Counter & NegotiateLmKey) == NegotiateLmKey) {
                byte[] keyStart = TextCodec3.CopySegment(lmHash, 0, 7);
                byte[] data = TextCodec3.CopySegment(lmResponse, 0, 8);
                byte[] first = new byte[8];
                DesEncrypt(keyStart, data, first, 0);
                byte[] second = new byte[8];
                DesEncrypt(TextCodec3.ConcatBytes(keyStart, new byte[]{189, 189, 189, 189}), data, second, 0);
                key = TextCodec3.ConcatBytes(first, second);
            } else if ((Counter & 4194304) == 4194304) {
                byte[] keyStart = TextCodec3.CopySegment(lmHash, 0, 7);
                key = TextCodec3.ConcatBytes(keyStart, new byte[8]);
            } else {
                key = userSessionKey;
            }
            return key;
        }

        private byte[] GetSigningKey(byte[] sessionKey, string side) {
            if (sessionKey == null) {
                return null;
            } else {
                byte[] key = null;
                if ((Counter & 524288) == 524288) {
                    if (XmlName.AreEqual<string, string>(GeneralSettings.A<string>(side, 'A', 31), "CLIENT", 575, 584)) {
                        key = Md5(TextCodec3.ConcatBytes(sessionKey, TextCodec3.EncodeDefault(ClientSigningMagic)));
                    } else {
                        key = Md5(TextCodec3.ConcatBytes(sessionKey, TextCodec3.EncodeDefault(ServerSigningMagic)));
                    }
                } else {
                    key = null;
                }
                return key;
            }
        }

        private byte[] GetSealingKey(byte[] sessionKey, string side) {
            if (sessionKey == null) {
                return null;
            } else {
                byte[] key = null;
                if ((Counter & 524288) == 524288) {
                    if ((Negotiate128 & Counter) == Negotiate128) {
                        key = sessionKey;
                    } else if ((Counter & (long)Negotiate56) == Negotiate56) {
                        key = TextCodec3.CopySegment(sessionKey, 0, 7);
                    } else {
                        key = TextCodec3.CopySegment(sessionKey, 0, 5);
                    }
                    if (XmlName.AreEqual<string, string>(GeneralSettings.A<string>(side, '\u009A', 196), "CLIENT", 357, 274)) {
                        key = Md5(TextCodec3.ConcatBytes(key, TextCodec3.EncodeDefault(ClientSealingMagic)));
                    } else {
                        key = Md5(TextCodec3.ConcatBytes(key, TextCodec3.EncodeDefault(ServerSealingMagic)));
                    }
                } else {
                    if ((Counter & (long)Negotiate56) == Negotiate56) {
                        key = TextCodec3.CopySegment(sessionKey, 0, 8);
                        key[key.Length - 1] = 160;
                    } else {
                        key = TextCodec3.CopySegment(sessionKey, 0, 8);
                        key[5] = 229;
                        key[6] = 56;
                        key[7] = 176;
                    }
                }
                return key;
            }
        }

        private static byte[] Md4(byte[] data) {
            try {
                return (byte[])TaggedValue.ComputeDigest<HashAlgorithm>(new TemplateFormatter(), data, 165, 173);
            } catch (CryptographicException ex) {
                throw new PgpException(ex, 0, "Could not create MD4 hash.");
            }
        }

        private static byte[] Md5(byte[] data) {
            try {
                return (byte[])TaggedValue.ComputeDigest<HashAlgorithm>(new Md5Hasher(), data, 568, 560);
            } catch (CryptographicException ex) {
                throw new PgpException(ex, 0, "Could not create MD5 hash.");
            }
        }

        private byte[] EncryptKey(byte[] key, byte[] data, int offset, int count) {
            try {
                CsrMasker cipher = new CsrMasker();
                cipher.D(key);
                ICryptoTransform transform = (ICryptoTransform)ArchiveSession.CreateCryptoTransform<SymmetricAlgorithm>(cipher, 382, 304);
                return transform.TransformFinalBlock(data, offset, count);
            } catch (Exception ex) {
                throw new PgpException(ex);
            }
        }

        private static byte[] ExpandDesKey(byte[] key) {
            byte[] result = new byte[8];
            result[0] = (byte)(key[0] & 254);
            result[1] = (byte)((key[0] << 7 | (key[1] & 255) >> 1) & 254);
            result[2] = (byte)((key[1] << 6 | (key[2] & 255) >> 2) & 254);
            result[3] = (byte)((key[2] << 5 | (key[3] & 255) >> 3) & 254);
            result[4] = (byte)((key[3] << 4 | (key[4] & 255) >> 4) & 254);
            result[5] = (byte)((key[4] << 3 | (key[5] & 255) >> 5) & 254);
            result[6] = (byte)((key[5] << 2 | (key[6] & 255) >> 6) & 254);
            result[7] = (byte)(key[6] << 1 & 254);
            for (int index = 0; index < result.Length; index++) {
                byte value = result[index];
                bool evenParity = ((value >> 7 ^ value >> 6 ^ value >> 5 ^ value >> 4 ^ value >> 3 ^ value >> 2 ^ value >> 1) & 1) == 0;
                if (evenParity) {
                    result[index] |= 1;
                }
            }
            return result;
        }

        private static void DesEncrypt(byte[] key, byte[] data, byte[] output, int offset) {
            if (DesCipher.IsWeakKey(key) || DesCipher.IsSemiWeakKey(key)) {
                for (int index = offset; index < offset + 8; index++) {
                    output[index] = 0;
                }
            } else {
                try {
                    Block8Engine des = new Block8Engine();
                    CryptoBridge.SetPaddingMode(des, PaddingMode.None);
                    CryptoBridge.SetCipherMode(des, CipherMode.ECB);
                    CryptoBridge.SetKeyBytes(des, key);
                    ((ICryptoTransform)ArchiveSession.CreateCryptoTransform<SymmetricAlgorithm>(des, 694, 760)).TransformBlock(data, 0, 8, output, offset);
                } catch (Exception ex) {
                    throw new PgpException(ex, 0, "Could not DES-encrypt data.");
                }
            }
        }

        private static byte[] ComputeResponse(byte[] hash, byte[] challenge) {
            byte[] response = new byte[24];
            byte[] first = TextCodec3.CopySegment(hash, 0, 7);
            byte[] second = TextCodec3.CopySegment(hash, 7, 7);
            byte[] third = new byte[7];
            third[0] = hash[14];
            third[1] = hash[15];
            DesEncrypt(ExpandDesKey(first), challenge, response, 0);
            DesEncrypt(ExpandDesKey(second), challenge, response, 8);
            DesEncrypt(ExpandDesKey(third), challenge, response, 16);
            return response;
        }

        private static string ToUpperName(string text) {
            return GeneralSettings.A<string>(text, '̪', 884);
        }

        private byte[] GetPasswordHash() {
            return Md4(GetBytes(password, "utf-16"));
        }

        private static byte[] GetLmHash(string text) {
            byte[] bytes = GetBytes(GeneralSettings.A<string>(text, 'ý', 163), "US-ASCII");
            byte[] first = new byte[7];
            byte[] second = new byte[7];
            int index = 0;
            int limit = ClampHelper.d(7, bytes.Length, '̇', 814);
            while (index < limit) {
                first[index] = bytes[index];
                index++;
            }
            while (index < 7) {
                first[index] = 0;
                index++;
            }
            limit = ClampHelper.d(14, bytes.Length, '÷', 222);
            while (index < limit) {
                second[index - 7] = bytes[index];
                index++;
            }
            while (index < 14) {
                second[index - 7] = 0;
                index++;
            }
            byte[] hash = new byte[16];
            DesEncrypt(ExpandDesKey(first), LmMagic, hash, 0);
            DesEncrypt(ExpandDesKey(second), LmMagic, hash, 8);
            return hash;
        }

        private static byte[] ComputeHmac(byte[] data, byte[] key) {
            try {
                Md5Hash hmac = new Md5Hash(key);
                return (byte[])Asn1DigestReader.ComputeDigest<HashAlgorithm>(hmac, data, 439, 464);
            } catch (CryptographicException ex) {
                throw new PgpException(ex);
            }
        }

        private static byte[] BuildV2Response(byte[] key, byte[] clientData, byte[] challenge) {
            byte[] input = new byte[challenge.Length + clientData.Length];
            ArrayCopier.F(challenge, 0, input, 0, challenge.Length);
            ArrayCopier.F(clientData, 0, input, challenge.Length, clientData.Length);
            byte[] proof = ComputeHmac(input, key);
            byte[] response = new byte[proof.Length + clientData.Length];
            ArrayCopier.F(proof, 0, response, 0, proof.Length);
            ArrayCopier.F(clientData, 0, response, proof.Length, clientData.Length);
            return response;
        }

        private static string ToHexText(byte[] data) {
            if (data == null || data.Length == 0) {
                return "";
            } else {
                return TextCodec3.DecodeDefaultText(TextCodec3.ConvertBytesWithFlag(data, false));
            }
        }

        internal static void LogToken(byte[] token, TextBuilder log) {
            if (log == null) {
                return;
            }
            if (token == null || token.Length == 0) {
                log.Append("Token is empty.").Append("\r\n");
            } else {
                if (ByteBuffer3.Q(token, TextCodec3.EncodeDefault(""))) {
                    log.Append("Found NTLM token:").Append("\r\n");
                    log.Append("\tLength: ").Append((object)token.Length).Append("\r\n");
                    try {
                        PacketBuffer reader = new TypedPacketBuffer(token);
                        string signature = reader.P();
                        int messageType = reader.BB();
                        log.Append(AtomFeed.ConcatValues<string, string>("\tNTLMSSP Signature: ", signature, 588, 629)).Append("\r\n");
                        if (messageType == 2) {
                            log.Append("\tNTLM Message Type: Challenge").Append("\r\n");
                            int targetLength = reader.z();
                            int targetMax = reader.z();
                            int targetOffset = reader.BB();
                            int flags = reader.BB();
                            log.Append("\tFlags: ").Append(TextCodec3.FormatIntHex(flags)).Append("\r\n");
                            string charset = "ASCII";
                            if ((flags & 1) == 1) {
                                charset = "utf-16";
                            }
                            LogString("Target Name: ", reader, targetOffset, targetLength, targetMax, charset, log);
                            byte[] challenge = (byte[])reader.yq(8);
                            log.Append("\tChallenge: ").Append(TextCodec3.DecodeDefaultText(StreamCodec.EncodeHexBytes(challenge, true))).Append("\r\n");
                            if ((flags & 16384) == 16384) {
                                byte[] reserved = (byte[])reader.yq(8);
                                log.Append("\tReserved: ").Append(TextCodec3.DecodeDefaultText(StreamCodec.EncodeHexBytes(reserved, true))).Append("\r\n");
                            }
                            if ((flags & 8388608) == 8388608) {
                                int infoLength = reader.z();
                                int infoMax = reader.z();
                                int infoOffset = reader.BB();
                                if (infoLength > 0) {
                                    byte[] info = (byte[])reader.H(infoOffset, infoLength < infoMax ? infoLength : infoMax);
                                    log.Append("\tTarget Information: ");
                                    PacketBuffer infoReader = new TypedPacketBuffer(info);
                                    TokenBuffer item = new TokenBuffer(infoReader);
                                    while (item.MessageType != 0) {
                                        log.Append("Type: ");
                                        switch (item.MessageType) {
                                            case 1:
                                                log.Append("1 (Server name)");
                                                break;
                                            case 2:
                                                log.Append("2 (Domain name)");
                                                break;
                                            case 3:
                                                log.Append("3 (DNS server name)");
                                                break;
                                            case 4:
                                                log.Append("4 (DNS domain name)");
                                                break;
                                            case 7:
                                                log.Append("7 (Timestamp)");
                                                break;
                                            default:
                                                log.Append((object)item.MessageType);
                                                break;
                                        }
                                        object text = TextCodec3.fh(item.Payload, "utf-16");
                                        if (item.MessageType == 7) {
                                            PacketBuffer timeReader = new TypedPacketBuffer(item.ToBytes());
                                            timeReader.yq(4);
                                            long time = timeReader.Bk() / 10000L;
                                            time -= 11644473600000L;
                                            DateValue date = new DateValue(time);
                                            text = PrimaryChannel.ConvertToString<object>(date, 652, 'ˇ');
                                        }
                                        log.Append(", Data: ").Append((string)text);
                                        log.Append("\t");
                                        item = new TokenBuffer(infoReader);
                                    }
                                    log.Append("\r\n");
                                }
                            }
                            if ((flags & 33554432) == 33554432) {
                                LogVersion(reader, log);
                            }
                        } else if (messageType == 1) {
                            log.Append("\tNTLM Message Type: Negotiate").Append("\r\n");
                            int flags = reader.BB();
                            log.Append("\tFlags: ").Append(TextCodec3.FormatIntHex(flags)).Append("\r\n");
                            if (reader.GetPayloadLength() > 16) {
                                int domainLength = reader.z();
                                int domainMax = reader.z();
                                int domainOffset = reader.BB();
                                int dataStart = domainOffset;
                                int hostLength = reader.z();
                                int hostMax = reader.z();
                                int hostOffset = reader.BB();
                                if (dataStart > hostOffset) {
                                    dataStart = hostOffset;
                                }
                                if (reader.e() < dataStart || (dataStart <= 0 && reader.l() > 0)) {
                                    LogVersion(reader, log);
                                }
                                LogString("Supplied Domain", reader, domainOffset, domainLength, domainMax, "ASCII", log);
                                LogString("Supplied Workstation", reader, hostOffset, hostLength, hostMax, "ASCII", log);
                            }
                        } else if (messageType == 3) {
                            log.Append("\tNTLM Message Type: Authenticate").Append("\r\n");
                            int lmLength = reader.z();
                            int lmMax = reader.z();
                            int lmOffset = reader.BB();
                            int dataStart = lmOffset;
                            int ntLength = reader.z();
                            int ntMax = reader.z();
                            int ntOffset = reader.BB();
                            if (dataStart > ntOffset) {
                                dataStart = ntOffset;
                            }
                            int domainLength = reader.z();
                            int domainMax = reader.z();
                            int domainOffset = reader.BB();
                            if (dataStart > domainOffset) {
                                dataStart = domainOffset;
                            }
                            int userLength = reader.z();
                            int userMax = reader.z();
                            int userOffset = reader.BB();
                            if (dataStart > userOffset) {
                                dataStart = userOffset;
                            }
                            int hostLength = reader.z();
                            int hostMax = reader.z();
                            int hostOffset = reader.BB();
                            if (dataStart > hostOffset) {
                                dataStart = hostOffset;
                            }
                            int keyLength = 0;
                            int keyMax = 0;
                            int keyOffset = 0;
                            int flags = 0;
                            if (reader.e() < dataStart || (dataStart <= 0 && reader.l() > 0)) {
                                keyLength = reader.z();
                                keyMax = reader.z();
                                keyOffset = reader.BB();
                                flags = reader.BB();
                                log.Append("\tFlags: ").Append(TextCodec3.FormatIntHex(flags)).Append("\r\n");
                                if (reader.e() < dataStart || (dataStart <= 0 && reader.l() > 0)) {
                                    LogVersion(reader, log);
                                }
                            }
                            string charset = "ASCII";
                            if ((flags & 1) == 1) {
                                charset = "utf-16";
                            }
                            LogString("Domain Name", reader, domainOffset, domainLength, domainMax, charset, log);
                            LogString("User", reader, userOffset, userLength, userMax, charset, log);
                            LogString("Workstation", reader, hostOffset, hostLength, hostMax, charset, log);
                            LogBytes("LM/LMv2 Response", reader, lmOffset, lmLength, lmMax, log);
                            LogBytes("NTLM/NTLMv2 Response", reader, ntOffset, ntLength, ntMax, log);
                            LogBytes("Session Key", reader, keyOffset, keyLength, keyMax, log);
                        }
                    } catch (Exception ex) {
                        log.Append(AtomFeed.ConcatValues<string, string>("Log token error: ", PgpException.Y(ex), 279, 302)).Append("\r\n");
                    }
                } else if ((token[0] & 96) == 96) {
                    log.Append("Found GSS-API token:").Append("\r\n");
                    try {
                        BerCodec codec = new BerCodec(token);
                        codec.ExtractContent();
                        string oid = codec.ReadObjectIdString();
                        log.Append("\tOID: ").Append(oid).Append("\r\n");
                        if (oid != null && XmlName.AreEqual<string, string>(oid, "1.3.6.1.5.5.2", 978, 933)) {
                            log.Append("\tFound SPNEGO token. ");
                            codec = codec.OpenSub();
                            if (codec.GetTag() == 160) {
                                log.Append("Init token (NegTokenInit):").Append("\r\n");
                                codec = codec.OpenSub();
                                while ( ! codec.IsAtEnd()) {
                                    BerCodec element = codec.OpenSub();
                                    if (element.GetTag() == 160) {
                                        log.Append("\t\tFound mech types: ").Append("\r\n");
                                        element = element.OpenSub();
                                        while ( ! element.IsAtEnd()) {
                                            log.Append("\t\t\t").Append(element.ReadObjectIdString()).Append("\r\n");
                                        }
                                    } else if (element.GetTag() == 162) {
                                        byte[] mechToken = element.ReadContent();
                                        log.Append("\t\tFound mech token, length is ").Append((object)mechToken.Length).Append(".");
                                        if (mechToken.Length > 0 && (mechToken[0] & 96) == 96) {
                                            BerCodec mech = new BerCodec(mechToken);
                                            mech.ExtractContent();
                                            string mechOid = mech.ReadObjectIdString();
                                            if (mechOid != null && XmlName.AreEqual<string, string>(mechOid, "1.2.840.113554.1.2.2", 371, 260)) {
                                                log.Append(" Kerberos ");
                                                int kerberosType = mech.ReadByte();
                                                mech.ReadByte();
                                                if (kerberosType == 1) {
                                                    log.Append("KRB_AP_REQ token:").Append("\r\n");
                                                    LogKerberos(mech, log, "\t\t\t");
                                                } else if (kerberosType == 2) {
                                                    log.Append("KRB_AP_REP token:").Append("\r\n");
                                                    LogKerberos(mech, log, "\t\t\t");
                                                } else if (kerberosType == 3) {
                                                    log.Append("KRB_ERROR token:").Append("\r\n");
                                                    LogKerberos(mech, log, "\t\t\t");
                                                } else {
                                                    log.Append("Unknown type(").Append((object)kerberosType).Append(")").Append("\r\n");
                                                }
                                            } else {
                                                log.Append("\t\tUnknown mech token, OID is ").Append(mechOid).Append("\r\n");
                                            }
                                        } else {
                                            log.Append("\r\n");
                                        }
                                    }
                                }
                            } else if (codec.GetTag() == 161) {
                                log.Append("Response token (NegTokenTarg).").Append("\r\n");
                            } else {
                                log.Append("Unknown token type (").Append((object)codec.GetTag()).Append(").").Append("\r\n");
                            }
                        } else {
                            log.Append("Unknown token OID.");
                        }
                    } catch (Exception ex) {
                        log.Append(AtomFeed.ConcatValues<string, string>("Log token error: ", PgpException.Y(ex), 333, 372)).Append("\r\n");
                    }
                } else {
                    log.Append("Unknown token type.").Append("\r\n");
                }
                log.Append("\tRaw Data: ").Append(ToHexText(token)).Append("\r\n");
            }
        }

        private static void LogVersion(PacketBuffer reader, TextBuilder log) {
            log.Append("\tOS Version: Version ");
            log.Append(reader.GetSequence());
            log.Append('.');
            log.Append(reader.GetSequence());
            log.Append(" (Build ");
            log.Append((object)reader.z());
            log.Append("); ");
            reader.yq(3);
            log.Append("NTLM Current Revision ");
            log.Append(reader.GetSequence()).Append("\r\n");
        }

        private static void LogString(string label, PacketBuffer reader, int offset, int length, int maxLength, string charset, TextBuilder log) {
            if (length > 0) {
                byte[] data = (byte[])reader.H(offset, length < maxLength ? length : maxLength);
                log.Append(MessageBuilder.M<string, string, string>("\t", label, ": ", 316, 'ŝ')).Append(GetString(data, charset)).Append("\r\n");
            }
        }

        private static void LogBytes(string label, PacketBuffer reader, int offset, int length, int maxLength, TextBuilder log) {
            if (length > 0) {
                byte[] data = (byte[])reader.H(offset, length < maxLength ? length : maxLength);
                log.Append(MessageBuilder.M<string, string, string>("\t", label, ": ", 904, 'ϩ')).Append(TextCodec3.DecodeDefaultText(TextCodec3.Q(8, data, true))).Append("\r\n");
            }
        }

        private static void LogKerberos(BerCodec codec, TextBuilder log, string indent) {
            if (codec == null || log == null) {
                return;
            }
            if (indent == null) {
                indent = "";
            }
            codec = codec.OpenSub();
            codec.ExtractContent();
            BerCodec element = codec.OpenSub();
            log.Append(indent).Append("Pvno : ").Append((object)element.ReadInteger()).Append("\r\n");
            element = codec.OpenSub();
            int messageType = element.ReadInteger();
            log.Append(indent).Append("NSG Type : ");
            if (messageType == 14) {
                log.Append("AP-REQ (14)").Append("\r\n");
                element = codec.OpenSub();
                log.Append(indent).Append("APOptions: ");
                byte[] options = element.ReadContent();
                if (options != null && options.Length >= 4) {
                    log.Append("use-session-key(").Append((options[options.Length - 4] & 64) == 64 ? "1" : "0").Append(") ");
                    log.Append("mutual-required(").Append((options[options.Length - 4] & 32) == 32 ? "1" : "0").Append(") ");
                    log.Append(TextCodec3.DecodeDefaultText(TextCodec3.Q(8, options, true))).Append("\r\n");
                } else {
                    log.Append("Unknown").Append("\r\n");
                }
                element = codec.OpenSub();
                BerCodec ticket = element.OpenSub();
                ticket.ExtractContent();
                element = ticket.OpenSub();
                log.Append(indent).Append("Ticket: ").Append("\r\n");
                log.Append(indent).Append("\tTkt-vno: ").Append((object)element.ReadInteger()).Append("\r\n");
                element = ticket.OpenSub();
                log.Append(indent).Append("\tRealm: ").Append(TextCodec3.TrimNulTerminator(element.ReadContent())).Append("\r\n");
                element = ticket.OpenSub();
                element.ExtractContent();
                log.Append(indent).Append("\tPrincipal Name: type(").Append((object)element.OpenSub().ReadInteger()).Append(")").Append("\r\n");
                element = element.OpenSub();
                element.ExtractContent();
                while ( ! element.IsAtEnd()) {
                    log.Append(indent).Append("\t\tName: ").Append(TextCodec3.TrimNulTerminator(element.ReadContent())).Append("\r\n");
                }
                element = codec.OpenSub();
                element = element.OpenSub();
                element.ExtractContent();
                log.Append(indent).Append("Authenticator Encryption Type: ").Append((object)element.ReadInteger()).Append("\r\n");
            } else if (messageType == 30) {
                log.Append("KRB-ERROR (30)").Append("\r\n");
            } else {
                log.Append("Unknown (").Append((object)messageType).Append(")").Append("\r\n");
            }
        }

        private static string ClientSigningMagic = "session key to client-to-server signing key magic constant\0";

        private static string ClientSealingMagic = "session key to client-to-server sealing key magic constant\0";

        private static string ServerSigningMagic = "session key to server-to-client signing key magic constant\0";

        private static string ServerSealingMagic = "session key to server-to-client sealing key magic constant\0";

        private static uint Negotiate56 = 2147483648u;

        private static byte VersionMajor = 0;

        private static byte VersionMinor = 0;

        private static int VersionBuild = 0;

        private static int NtlmRevision = 15;

        private static byte[] LmMagic = new byte[]{75, 71, 83, 33, 64, 35, 36, 37};

        private static byte[] KerberosOid = new byte[]{42, 134, 72, 134, 247, 18, 1, 2, 2};
    }
}
