namespace Asn1Codec {
    #region Using Directives

    using System;
    using System.Collections;
    using System.Security.Cryptography;
    using System.Text;

    #endregion

    /// <summary>
    /// Provides NTLM authentication.
    /// </summary>
    sealed class NtlmClient : ProtocolConstants {
        #region Constants

        /// <summary>
        /// The NEGOTIATE_EXTENDED_SESSIONSECURITY flag.
        /// </summary>
        private const int FlagExtendedSessionSecurity = 0x00080000;

        /// <summary>
        /// The REQUEST_NON_NT_SESSION_KEY flag.
        /// </summary>
        private const int FlagNonNtSessionKey = 0x00400000;

        /// <summary>
        /// The flag that marks a reserved block in a challenge.
        /// </summary>
        private const int FlagLocalCall = 0x00004000;

        /// <summary>
        /// The NEGOTIATE_LM_KEY flag.
        /// </summary>
        private const int FlagLmKey = 0x00000080;

        /// <summary>
        /// The NEGOTIATE_SEAL flag.
        /// </summary>
        private const int FlagSeal = 0x00000020;

        /// <summary>
        /// The NEGOTIATE_SIGN flag.
        /// </summary>
        private const int FlagSign = 0x00000010;

        #endregion

        #region Static Fields

        private static string ClientSigningMagic = "session key to client-to-server signing key magic constant\0";
        private static string ClientSealingMagic = "session key to client-to-server sealing key magic constant\0";
        private static string ServerSigningMagic = "session key to server-to-client signing key magic constant\0";
        private static string ServerSealingMagic = "session key to server-to-client sealing key magic constant\0";

        /// <summary>
        /// The NEGOTIATE_56 flag.
        /// </summary>
        private static uint Negotiate56Flag = 2147483648u;

        private static byte VersionMajor = 0;
        private static byte VersionMinor = 0;
        private static int VersionBuild = 0;
        private static int NtlmRevision = 15;

        /// <summary>
        /// The plain text that is DES-encrypted to build the LM hash.
        /// </summary>
        private static byte[] LmMagic = new byte[] { 75, 71, 83, 33, 64, 35, 36, 37 };

        /// <summary>
        /// The DER-encoded Kerberos OID.
        /// </summary>
        private static byte[] KerberosOid = new byte[] { 42, 134, 72, 134, 247, 18, 1, 2, 2 };

        #endregion

        #region Fields

        private System.Security.Cryptography.ICryptoTransform incomingTransform;
        private byte[] clientSigningKey;
        private byte[] serverSigningKey;
        private string charset;
        private string userName;
        private string password;
        private string workstation;
        private string serverName;
        private bool newSession;
        private bool identify;
        private Certificate channelBindings;
        private QueryJoinAnalyzer.CipherState state;
        private int negotiatedFlags;
        private bool isServerSide;
        private byte[] serverSealingKeyBytes;
        private int flagsValue;
        /// <summary>The client's sealing key.</summary>
        private byte[] c;
        /// <summary>The SSPI security context, when the platform's NTLM is used.</summary>
        private object p;
        #endregion

        #region Private Support Members

        /// <summary>
        /// DES-encrypts the first 8 bytes of the challenge with the given key.
        /// A weak or semi-weak key yields 8 zero bytes.
        /// </summary>
        /// <param name="key">The DES key.</param>
        /// <param name="challenge">The challenge to encrypt.</param>
        /// <param name="encResult">The result will be placed here.</param>
        /// <param name="offset">The offset in the result to place the 8 byte encrypted result.</param>
        private static void DesEncrypt(byte[] key, byte[] challenge, byte[] encResult, int offset) {
            if (WeakKeyDesAlgorithm.IsWeakKey(key) || WeakKeyDesAlgorithm.IsSemiWeakKey(key)) {
                for (int i = offset; i < (offset + 8); i++) {
                    encResult[i] = (byte)0x00;
                }
            } else {
                try {
                    BlowfishRounds des = new BlowfishRounds();
                    CryptoHelper3.SetPaddingMode(des, System.Security.Cryptography.PaddingMode.None);
                    CryptoHelper3.SetCipherMode(des, System.Security.Cryptography.CipherMode.ECB);
                    CryptoHelper3.SetIV(des, key);
                    CryptoTransformBase.CreateCipherTransform<System.Security.Cryptography.SymmetricAlgorithm>(des, 'a', 'D').TransformBlock(challenge, 0, 8, encResult, offset);
                }
                catch (Exception ex) {
                    throw new MimeCodecException(ex, 0, "Could not DES-encrypt data.");
                }
            }
        }

        private static byte[] ComputeResponse(byte[] key, byte[] challenge) {
            byte[] results = new byte[24];

            byte[] keyPartOne = PemEncodingHelper.CopyRange(key, 0, 7);
            byte[] keyPartTwo = PemEncodingHelper.CopyRange(key, 7, 7);
            byte[] keyPartThree = new byte[7];

            keyPartThree[0] = key[14];
            keyPartThree[1] = key[15];

            DesEncrypt(CreateDesKey(keyPartOne), challenge, results, 0);
            DesEncrypt(CreateDesKey(keyPartTwo), challenge, results, 8);
            DesEncrypt(CreateDesKey(keyPartThree), challenge, results, 16);

            return results;
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new NTLM authenticator.
        /// </summary>
        /// <param name="isServerSide">
        /// Indicates that the caller is the server side; when <c>true</c> the
        /// server side behavior is used.
        /// </param>
        public NtlmClient(bool isServerSide) {
            state = new QueryJoinAnalyzer.CipherState();
            negotiatedFlags = 0;
            this.isServerSide = false;
            state.Transform = null;
            incomingTransform = null;
            clientSigningKey = null;
            serverSealingKeyBytes = null;
            serverSigningKey = null;
            this.c = null;
            charset = "ASCII";
            userName = "";
            state.Text = "";
            password = "";
            workstation = "";
            serverName = "";
            state.IsReady = false;
            state.IsDone = false;
            newSession = true;
            state.Value = null;
            this.p = null;
            flagsValue = 0;
            state.IsActive = false;
            identify = false;
            channelBindings = null;
            state.Settings = new TextBuilder();
            this.isServerSide = isServerSide;
        }

        public NtlmClient(bool isServerSide, bool clientIntegrityRequired, bool clientConfidentialityRequired) {
            state = new QueryJoinAnalyzer.CipherState();
            negotiatedFlags = 0;
            this.isServerSide = false;
            state.Transform = null;
            incomingTransform = null;
            clientSigningKey = null;
            serverSealingKeyBytes = null;
            serverSigningKey = null;
            this.c = null;
            charset = "ASCII";
            userName = "";
            state.Text = "";
            password = "";
            workstation = "";
            serverName = "";
            state.IsReady = false;
            state.IsDone = false;
            newSession = true;
            state.Value = null;
            this.p = null;
            flagsValue = 0;
            state.IsActive = false;
            identify = false;
            channelBindings = null;
            state.Settings = new TextBuilder();
            this.isServerSide = isServerSide;
            state.IsReady = clientIntegrityRequired;
            state.IsDone = clientConfidentialityRequired;
        }
        #endregion
        #region Authenticator Support

        /// <summary>
        /// Return the trace text collected by this authenticator.
        /// </summary>
        /// <returns>The trace text.</returns>
        public string GetLog() {
            return ValueHelper2.ConvertToString<object>(state.Settings, 'Ĳ', 273);
        }

        public bool IsNewSession() {
            return newSession;
        }

        public void SetNewSession(bool value) {
            newSession = value;
        }

        /// <summary>
        /// Get whether client confidentiality is required.
        /// </summary>
        /// <returns><c>true</c> if client confidentiality is required.</returns>
        public bool GetFrameworkName() {
            return state.IsDone;
        }

        /// <summary>
        /// Set whether client confidentiality is required.
        /// </summary>
        /// <param name="clientConfidentialityRequired"><c>true</c> if client
        /// confidentiality is required.</param>
        public void SetSigned(bool clientConfidentialityRequired) {
            state.IsDone = clientConfidentialityRequired;
        }

        /// <summary>
        /// Get whether client integrity is required.
        /// </summary>
        /// <returns><c>true</c> if client integrity is required.</returns>
        public bool GetDotNetVersionLabel() {
            return state.IsReady;
        }

        /// <summary>
        /// Set whether client integrity is required.
        /// </summary>
        /// <param name="clientIntegrityRequired"><c>true</c> if client
        /// integrity is required.</param>
        public void SetSealed(bool clientIntegrityRequired) {
            state.IsReady = clientIntegrityRequired;
        }

        /// <summary>
        /// Set the workstation name given to the server.
        /// </summary>
        /// <param name="ws">the workstation</param>
        public void SetWorkstationName(string ws) {
            workstation = ws;
        }

        /// <summary>
        /// Gets the workstation name.
        /// </summary>
        /// <returns>the NTLM workstation name</returns>
        public string GetWorkstationName() {
            return workstation;
        }

        /// <summary>
        /// Set the channel bindings for this NTLM exchange.
        /// </summary>
        /// <param name="cb">the channel bindings</param>
        public void SetChannelBindings(Certificate cb) {
            channelBindings = cb;
        }

        /// <summary>
        /// Get the channel bindings for this NTLM exchange.
        /// </summary>
        /// <returns>the channel bindings</returns>
        public Certificate GetChannelBindings() {
            return channelBindings;
        }

        #endregion

        #region Authenticator Methods

        ~NtlmClient() {
            Dispose();
        }

        public void Dispose() {
            if (!EmptyByteArrays.x() && (state.IsReady || state.Value != null || this.p != null)) {
                SspiTokenHelper2.MarshalHandles(ref state.Value, ref this.p);
            }
            MelmeTro.help.odata.CalviLia_p_Logfile_rst.SuppressFinalization<object>(this, 130, 201);
        }

        public static bool IsNtlmPackage(string protocol) {
            return (!PemEncodingHelper.IsNullOrZeroLength(protocol)) && (ByteBuffer6.IndexOfBytes(PemEncodingHelper.Base64DecodeToBytes(protocol), KerberosOid) > 0);
        }

        public byte[] Authenticate(string protocol, string user, string domain, string password, string serverString, byte[] inputToken, object channelBindings) {
            if (inputToken == null || inputToken.Length == 0) {
                state.Settings = new TextBuilder();
            }
            if (ValueHelper.MeasureStringLength<string>(domain, 941, 952) == 0) {
                int _i = StringIndexer.N<string, string>(user, "\\", 71, 55);
                if (_i > -1) {
                    domain = ByteConverter.Substring(user, 0, _i);
                    user = ByteConverter.SubstringFrom(user, _i + 1);
                }
            }

            if (!(MelmeTro.unauth_rst.StringsEqual<string, string>(user, userName, 390, 507) &&
                  MelmeTro.unauth_rst.StringsEqual<string, string>(domain, state.Text, 90, 39) &&
                  MelmeTro.unauth_rst.StringsEqual<string, string>(password, this.password, 105, 20) &&
                  MelmeTro.unauth_rst.StringsEqual<string, string>(serverString, serverName, 565, 584))) {
                userName = user;
                state.Text = domain;
                this.password = password;
                serverName = serverString;
            }

            #region Sspi

            if (!EmptyByteArrays.x()) {
                if (PemEncodingHelper.EqualsIgnoreCase("Negotiate", protocol) || PemEncodingHelper.EqualsIgnoreCase("Kerberos", protocol) ||
                    (ValueHelper.MeasureStringLength<string>(userName, 74, 95) == 0 && ValueHelper.MeasureStringLength<string>(this.password, 219, 206) == 0) ||
                    state.IsReady) {

                    if (inputToken == null || inputToken.Length == 0) {
                        SspiTokenHelper2.MarshalHandles(ref state.Value, ref this.p);
                    }

                    return SspiTokenHelper2.GetAuthToken(protocol, serverString, user, domain, password, inputToken, isServerSide, ref state.Value, ref this.p, channelBindings, state.IsDone, flagsValue, state.Settings);
                }
            }
            #endregion

            try {
                state.Settings.Append("Getting authentication token.").Append("\r\n");
                state.Settings.Append("Parameters:").Append("\r\n");
                state.Settings.Append("\tprotocol=\"").Append(protocol).Append("\", user=\"").Append(user).Append("\"");
                state.Settings.Append(", domain=\"").Append(domain).Append("\", password(len)=\"").Append(password == null ? "null" : ColumnVisitor.ConcatToString<object, object>("", (object)ValueHelper.MeasureStringLength<string>(password, 722, 711), 645, 713)).Append("\"");
                state.Settings.Append(", server=\"").Append(serverString).Append("\"");
                state.Settings.Append(", server side=\"").Append((object)isServerSide).Append("\r\n");

                if (inputToken != null && inputToken.Length > 0) {
                    state.Settings.Append("Input token - ");
                    LogToken(inputToken, state.Settings);
                }

                if (!isServerSide) {
                    byte[] out_;
                    if (inputToken == null || inputToken.Length == 0) {
                        state.Settings.Append("Generating negotiate data.").Append("\r\n");

                        // Start Negotiation Packet.
                        out_ = CreateNegotiateMessage();
                    } else {
                        state.Settings.Append("Generating authentication data.").Append("\r\n");

                        // Handle initial Challenge
                        out_ = CreateAuthenticateMessage(inputToken);
                    }

                    state.Settings.Append("Generated token - ");
                    LogToken(out_, state.Settings);

                    return out_;
                } else {
                    return ProtocolConstants.EmptyBytes;
                }
            } finally {
                state.Settings.Append("Finished getting authentication token.").Append("\r\n");
            }
        }

        public string GetSessionKey() {
            if (!EmptyByteArrays.x() &&
                ((ValueHelper.MeasureStringLength<string>(userName, 741, 752) == 0 && ValueHelper.MeasureStringLength<string>(password, 620, 633) == 0) || state.IsReady)) {
                return SspiTokenHelper2.ResolveUserName(this.p, state.Value);
            } else {
                return "";
            }
        }

        public byte[] Wrap(byte[] i, int o, bool callerIsEncrypting) {
            if (!EmptyByteArrays.x() && state.IsReady) {
                return SspiTokenHelper2.WrapMessage(this.p, callerIsEncrypting, i, o);
            } else {
                return new byte[0];
            }
        }

        #endregion

        #region Crypto Support

        private void EnsureClientTransform() {
            if (incomingTransform == null &&
                this.c != null) {

                RandomMasker _ig = new RandomMasker();
                try {
                    _ig.X(this.c);
                    incomingTransform = DebugRequestHandler.CreateDecryptor<System.Security.Cryptography.SymmetricAlgorithm>(_ig, 944, 'ρ');
                } catch (CryptographicException ex) {
                    throw new MimeCodecException(ex);
                }
            }
        }

        private void EnsureServerTransform() {
            if (state.Transform == null &&
                serverSealingKeyBytes != null) {

                RandomMasker _ig = new RandomMasker();
                try {
                    _ig.X(serverSealingKeyBytes);
                    state.Transform = DebugRequestHandler.CreateDecryptor<System.Security.Cryptography.SymmetricAlgorithm>(_ig, 982, 'Χ');
                } catch (CryptographicException ex) {
                    throw new MimeCodecException(ex);
                }
            }
        }

        /// <summary>
        /// Decrypt the provided data.
        /// </summary>
        /// <param name="i">Input data, starting with a 16 byte signature</param>
        /// <param name="o">Index of input data to begin with</param>
        /// <param name="seal">Receives whether the data was sealed.</param>
        /// <returns>The decrypted data.</returns>
        public byte[] Unwrap(byte[] i, int o, bool[] seal) {
            if (!EmptyByteArrays.x() && state.IsReady) {
                bool wasSealed = false;
                byte[] result = SspiTokenHelper2.UnwrapMessage(this.p, i, o, ref wasSealed);
                seal[0] = wasSealed;
                return result;
            }

            byte[] signature = PemEncodingHelper.CopyRange(i, 0, 16);
            byte[] retval = new byte[i.Length - signature.Length];
            System.Security.Cryptography.ICryptoTransform _cT;

            if (isServerSide) {
                EnsureServerTransform();
                _cT = state.Transform;
            } else {
                EnsureClientTransform();
                _cT = incomingTransform;
            }

            try {
                if (_cT != null) {
                    _cT.TransformBlock(i, signature.Length, retval.Length, retval, 0);
                }
            } catch (System.Exception ex) {
                throw new MimeCodecException(ex);
            }

            return retval;
        }

        public int GetFlags() {
            return flagsValue;
        }

        public void SetFlags(int simulatedSecurityMode) {
            flagsValue = simulatedSecurityMode;
        }

        public void SetAlwaysSign(bool isFederated) {
            state.IsActive = isFederated;
        }

        public bool IsAlwaysSign() {
            return state.IsActive;
        }

        public void SetIdentify(bool successful) {
            identify = successful;
        }

        public bool IsIdentify() {
            return identify;
        }

        #endregion

        #region NTLM encoding/decoding.

        private static void WriteVersion(PacketBuffer resp) {
            resp.WriteByte(VersionMajor);
            resp.WriteByte(VersionMinor);
            resp.WriteInt16(VersionBuild);
            resp.WriteBytes(new byte[3]);
            resp.WriteByteValue(NtlmRevision);
        }

        private static void WriteOptionalString(PacketBuffer resp, string ustr, string charset, int offset, int[] flags, int flag) {
            WriteOptionalBytes(resp, GetBytes(ustr, charset), offset, flags, flag);
        }

        private static void WriteOptionalBytes(PacketBuffer resp, byte[] ustr, int offset, int[] flags, int flag) {
            if (ustr.Length > 0) {
                WriteSecurityBuffer(resp, ustr, offset);
                flags[0] |= flag;
            }
        }

        private static void WriteString(PacketBuffer resp, string ustr, string charset, int offset) {
            WriteSecurityBuffer(resp, GetBytes(ustr, charset), offset);
        }

        private static void WriteSecurityBuffer(PacketBuffer resp, byte[] ustr, int offset) {
            if (ustr.Length > 0) {
                // create the offset record
                resp.SetInt16At(offset, ustr.Length);
                resp.SetInt16At(offset + 2, ustr.Length);
                resp.SetInt32At(offset + 4, resp.GetWrittenLength());

                // insert the text
                resp.WriteBytes(ustr);
            }
        }

        private byte[] CreateNegotiateMessage() {
            EncodingPacketBuffer resp = new EncodingPacketBuffer();

            // insert the signature.
            resp.WriteCString("");

            // insert the type token.
            resp.WriteInt32(1);
            resp.WriteInt32(0);
            resp.WriteInt64(0L);
            resp.WriteInt64(0L);

            charset = "ASCII";
            string hostName = "";
            try {
                hostName = ArrayCopyHelper.e();
            } catch (Exception) {
            }

            if (isServerSide) {
                serverName = hostName;
            } else {
                if (ValueHelper.MeasureStringLength<string>(workstation, 298, 319) <= 0) {
                    workstation = NormalizeWorkstation(hostName);
                }
            }

            WriteVersion(resp);

            int[] flags = new int[] { unchecked((int)Negotiate56Flag) | 0x20000000 | 0x02000000 | FlagExtendedSessionSecurity | 0x00008000 | 0x00000200 | 0x00000004 | 0x00000002 | 0x00000001 };
            if (IsIdentify()) {
                flags[0] = flags[0] | FlagSign | FlagSeal | 0x40000000;
            }
            negotiatedFlags = flags[0];
            WriteOptionalString(resp, state.Text /* domain */, charset, 16, flags, 0x00001000);
            WriteOptionalString(resp, workstation, charset, 24, flags, 0x00002000);
            resp.SetInt32At(12, flags[0]);

            return resp.ToArray();
        }

        private byte[] CreateAuthenticateMessage(byte[] inputToken) {
            EncodingPacketBuffer resp = new EncodingPacketBuffer(inputToken);

            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(resp.ReadCString(), "NTLMSSP", 322, 319)) {
                throw new MimeCodecException(0, "Could not process server's NTLM authentication token: invalid signature.");
            }
            if (resp.ReadInt32() != 2) {
                throw new MimeCodecException(0, "Could not process server's NTLM authentication token: invalid message type.");
            }

            int targetNameLength = resp.ReadInt16();
            resp.ReadInt16();
            int targetNameOffset = resp.ReadInt32();
            string targetName = "";

            int serverFlags = resp.ReadInt32();
            negotiatedFlags = serverFlags;
            if ((serverFlags & 1) == 1) {
                negotiatedFlags &= -3;
                charset = "utf-16";
            } else if ((serverFlags & 2) != 2) {
                throw new MimeCodecException(0, "Could not process server's NTLM authentication token: no charset negotiated.");
            }

            if ((serverFlags & FlagExtendedSessionSecurity) != FlagExtendedSessionSecurity && (serverFlags & 0x00000200) != 0x00000200) {
                throw new MimeCodecException(0, "Could not process server's NTLM authentication token: no NTLM version negotiated.");
            }
            if ((serverFlags & FlagExtendedSessionSecurity) != FlagExtendedSessionSecurity) {
                negotiatedFlags &= -524289;
            }

            // Check for target name.
            if ((serverFlags & 4) == 4) {
                byte[] targetNameBytes = resp.SliceBytes(targetNameOffset, targetNameLength);
                targetName = GetString(targetNameBytes, charset);
                negotiatedFlags |= 0x00800000;
            }

            byte[] challenge = resp.ReadBytes(8); // NTLM Challenge
            resp.ReadBytes(8); // Reserved space.

            EncodingPacketBuffer targetInfo = null;
            ObjectStack2 infoList = new ObjectStack2();

            if ((serverFlags & 0x00800000) == 0x00800000) {
                int length = resp.ReadInt16();
                resp.ReadInt16();
                int targetInfoOffset = resp.ReadInt32();
                targetInfo = new EncodingPacketBuffer(resp.SliceBytes(targetInfoOffset, length));

                AuthBlob targetAV = new AuthBlob(targetInfo);
                while (targetAV.Flags != 0) {
                    infoList.Push(targetAV);
                    targetAV = new AuthBlob(targetInfo);
                }
            }

            if ((serverFlags & 0x02000000) == 0x02000000) {
                resp.ReadByte();
                resp.ReadByte();
                resp.ReadInt16();

                // Reserved.
                resp.ReadBytes(3);

                // NTLM compatibility.
                resp.ReadByte();
            }

            // Generate responses.
            EncodingPacketBuffer chal = new EncodingPacketBuffer();

            chal.WriteCString("");
            chal.WriteInt32(3);
            chal.WriteInt64(0L);
            chal.WriteInt64(0L);
            chal.WriteInt64(0L);
            chal.WriteInt64(0L);
            chal.WriteInt64(0L);
            chal.WriteInt64(0L);
            chal.WriteInt32(negotiatedFlags);
            WriteVersion(chal);

            byte[] ntHash = GetNtHash();
            byte[] ntResponse = null;
            byte[] lmResponse = null;

            byte[] encryptedKey = ProtocolConstants.EmptyBytes;

            byte[] sessionKey = null;
            if (IsAlwaysSign()) {
                byte[] clientChallenge = CryptoHelper3.GenerateRandomBytes(8);
                byte[] ntlmV2Hash = HmacMd5(GetBytes(
                    MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(userName, 407, 449), state.Text, 219, 'â'), "utf-16"), ntHash);

                if ((negotiatedFlags & 0x00800000) == 0x00800000) {
                    lmResponse = new byte[0];
                } else {
                    lmResponse = ComputeV2Response(ntlmV2Hash, clientChallenge, challenge);
                }

                byte[] val = GetChannelBindingHash();
                if (val != null) {
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(infoList, new AuthBlob(10, val), 962, 'ϔ');
                }
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(infoList, new AuthBlob(), 255, 'é');

                byte[] ntlmv2Blob = CreateBlob(infoList, clientChallenge);
                ntResponse = ComputeV2Response(ntlmV2Hash, ntlmv2Blob, challenge);

                if ((negotiatedFlags & 48) != 0) {
                    byte[] userSessionKey = HmacMd5(PemEncodingHelper.ConcatBytes(challenge, ntlmv2Blob), ntlmV2Hash);
                    userSessionKey = HmacMd5(userSessionKey, ntlmV2Hash);
                    sessionKey = userSessionKey;
                    if ((negotiatedFlags & 0x40000000) == 0x40000000) {
                        sessionKey = CryptoHelper3.GenerateRandomBytes(16);
                        encryptedKey = Rc4Transform(userSessionKey, sessionKey, 0, sessionKey.Length);
                    }
                }
            } else {
                if ((negotiatedFlags & FlagExtendedSessionSecurity) == FlagExtendedSessionSecurity) {
                    byte[] nonce = CryptoHelper3.GenerateRandomBytes(8);

                    EncodingPacketBuffer chall = new EncodingPacketBuffer();
                    chall.WriteBytes(challenge);
                    chall.WriteBytes(nonce);

                    ntResponse = ComputeResponse(ntHash, Md5(chall.ToArray()));
                    lmResponse = new byte[24];
                    Clock.c(nonce, 0, lmResponse, 0, 8);

                    for (int i = 8; i < 24; i++) {
                        lmResponse[i] = 0;
                    }
                } else {
                    ntResponse = ComputeResponse(ntHash, challenge);
                    if (newSession) {
                        lmResponse = ntResponse;
                    } else {
                        byte[] lmHash = GetLmHash(password);
                        lmResponse = ComputeResponse(lmHash, challenge);
                    }
                }

                if ((negotiatedFlags & 48) != 0) {
                    byte[] ntHashHash = Md4(ntHash);

                    if ((negotiatedFlags & FlagExtendedSessionSecurity) == FlagExtendedSessionSecurity) {
                        byte[] userSessionKey = HmacMd5(PemEncodingHelper.ConcatBytes(challenge, PemEncodingHelper.CopyRange(lmResponse, 0, 8)), ntHashHash);
                        sessionKey = CryptoHelper3.GenerateRandomBytes(16);
                        encryptedKey = Rc4Transform(userSessionKey, sessionKey, 0, sessionKey.Length);
                    } else {
                        sessionKey = GetLmSessionKey(ntHashHash, lmResponse, challenge);
                    }
                }
            }

            // Create the signing keys.
            if ((negotiatedFlags & FlagSign) == FlagSign) {
                clientSigningKey = CreateSigningKey(sessionKey, "Client");
                serverSigningKey = CreateSigningKey(sessionKey, "Server");
            }

            // Create the sealing keys.
            if ((negotiatedFlags & FlagSeal) == FlagSeal) {
                serverSealingKeyBytes = CreateSealingKey(sessionKey, "Client");
                this.c = CreateSealingKey(sessionKey, "Server");
            }

            // Write domain and username.
            WriteString(chal, state.Text /* domain */, charset, 28);
            WriteString(chal, userName, charset, 36);
            WriteString(chal, workstation, charset, 44);

            // Insert our crypto.
            WriteSecurityBuffer(chal, lmResponse, 12);
            WriteSecurityBuffer(chal, ntResponse, 20);
            WriteSecurityBuffer(chal, encryptedKey, 52);

            return chal.ToArray();
        }

        private byte[] GetChannelBindingHash() {
            if (channelBindings != null) {
                byte[] chcbs;
                try {
                    System.Security.Cryptography.ICryptoTransform icrypt = new Sha256Hash();
                    HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(icrypt as System.Security.Cryptography.HashAlgorithm, 591, 'Ȓ');
                    chcbs = ReplaySocket.ComputeKeyedHash<System.Security.Cryptography.HashAlgorithm>(icrypt as System.Security.Cryptography.HashAlgorithm,
                        channelBindings.g(), 361, 355);
                } catch (CryptographicException ex) {
                    throw new MimeCodecException(ex);
                }

                byte[] h = PemEncodingHelper.EncodeAsciiOrLatin("tls-server-end-point:");
                byte[] cbData = new byte[h.Length + chcbs.Length];
                Clock.c(h, 0, cbData, 0, h.Length);
                Clock.c(chcbs, 0, cbData, h.Length, chcbs.Length);

                NtlmPacket _Jo = new NtlmPacket();
                _Jo.TertiaryBytes = cbData;
                return Md5(_Jo.Serialize());
            }

            return null;
        }

        private static byte[] CreateBlob(ObjectStack2 tr, byte[] clientChallenge) {
            EncodingPacketBuffer blob = new EncodingPacketBuffer();

            blob.WriteByteValue(1);
            blob.WriteByteValue(1);
            blob.WriteByteValue(0);
            blob.WriteByteValue(0);

            blob.WriteInt32(0);

            long timestamp = Clock.F();
            timestamp += 11644473600000L;
            timestamp *= 10000L;
            blob.WriteInt64(timestamp);

            blob.WriteBytes(clientChallenge);
            blob.WriteInt32(0);

            if (tr != null) {
                for (int i = 0; i < tr.GetCount(); i++) {
                    AuthBlob tav = (AuthBlob)tr.ReadAt(i);
                    blob.WriteBytes(tav.Serialize());
                }
            }
            blob.WriteInt32(0);

            return blob.GetBuffer();
        }
        #endregion

        #region Authentication Aids.

        private static byte[] GetBytes(string s, string charset) {
            try {
                return MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, System.Text.Encoding>(KeyStoreWrapper.GetEncoding<string>(charset, 449, 472), s, 676, 684);
            } catch (System.Exception ex) {
                throw new MimeCodecException(ex, 0, "Could not get bytes for charset \"" + charset + "\".");
            }
        }

        private static string GetString(byte[] b, string charset) {
            try {
                return EncodingHelper.s<System.Text.Encoding>(KeyStoreWrapper.GetEncoding<string>(charset, 351, 326), b, 0, b.Length, 99, 84);
            } catch (System.Exception ex) {
                throw new MimeCodecException(ex, 0, "Could not get string for charset \"" + charset + "\".");
            }
        }

        private byte[] GetLmSessionKey(byte[] userSessionKey, byte[] lmResponse, byte[] challenge) {
            byte[] response = null;

            byte[] key = GetLmHash(password);
            if ((negotiatedFlags & FlagLmKey) == FlagLmKey) {
                byte[] lmbytes = PemEncodingHelper.CopyRange(key, 0, 7);
                byte[] chalbytes = PemEncodingHelper.CopyRange(lmResponse, 0, 8);

                byte[] lm1 = new byte[8];
                DesEncrypt(lmbytes, chalbytes, lm1, 0);

                byte[] lm2 = new byte[8];
                DesEncrypt(PemEncodingHelper.ConcatBytes(lmbytes, new byte[] { 189, 189, 189, 189 }), chalbytes, lm2, 0);

                response = PemEncodingHelper.ConcatBytes(lm1, lm2);
            } else if ((negotiatedFlags & FlagNonNtSessionKey) == FlagNonNtSessionKey) {
                byte[] lm = PemEncodingHelper.CopyRange(key, 0, 7);
                response = PemEncodingHelper.ConcatBytes(lm, new byte[8]);
            } else {
                response = userSessionKey;
            }

            return response;
        }

        private byte[] CreateSigningKey(byte[] sessionKey, string host) {
            if (sessionKey != null) {
                if ((negotiatedFlags & FlagExtendedSessionSecurity) == FlagExtendedSessionSecurity) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(host, 477, 395), "CLIENT", 930, 991)) {
                        return Md5(PemEncodingHelper.ConcatBytes(sessionKey, PemEncodingHelper.EncodeDefault(ClientSigningMagic)));
                    } else {
                        return Md5(PemEncodingHelper.ConcatBytes(sessionKey, PemEncodingHelper.EncodeDefault(ServerSigningMagic)));
                    }
                }
            }

            return null;
        }

        private byte[] CreateSealingKey(byte[] sessionKey, string host) {
            if (sessionKey == null) {
                return null;
            }

            byte[] key;
            if ((negotiatedFlags & FlagExtendedSessionSecurity) == FlagExtendedSessionSecurity) {
                if ((0x20000000 & negotiatedFlags) == 0x20000000) {
                    key = sessionKey;
                } else if ((negotiatedFlags & (long)Negotiate56Flag) == Negotiate56Flag) {
                    key = PemEncodingHelper.CopyRange(sessionKey, 0, 7);
                } else {
                    key = PemEncodingHelper.CopyRange(sessionKey, 0, 5);
                }

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(host, 240, 166), "CLIENT", 299, 342)) {
                    key = Md5(PemEncodingHelper.ConcatBytes(key, PemEncodingHelper.EncodeDefault(ClientSealingMagic)));
                } else {
                    key = Md5(PemEncodingHelper.ConcatBytes(key, PemEncodingHelper.EncodeDefault(ServerSealingMagic)));
                }
            } else {
                if ((negotiatedFlags & (long)Negotiate56Flag) == Negotiate56Flag) {
                    key = PemEncodingHelper.CopyRange(sessionKey, 0, 8);
                    key[key.Length - 1] = (byte)0xA0;
                } else {
                    key = PemEncodingHelper.CopyRange(sessionKey, 0, 8);
                    key[5] = (byte)0xE5;
                    key[6] = (byte)0x38;
                    key[7] = (byte)0xB0;
                }
            }

            return key;
        }

        private static byte[] Md4(byte[] bytes) {
            try {
                return ConnectionOptions6.V<System.Security.Cryptography.HashAlgorithm>(new Md4Hash(), bytes, 'Ǌ', 'ǡ');
            } catch (CryptographicException ex) {
                throw new MimeCodecException(ex, 0, "Could not create MD4 hash.");
            }
        }

        private static byte[] Md5(byte[] bytes) {
            try {
                return ConnectionOptions6.V<System.Security.Cryptography.HashAlgorithm>(new Md5Hash(), bytes, '̱', '̚');
            } catch (CryptographicException ex) {
                throw new MimeCodecException(ex, 0, "Could not create MD5 hash.");
            }
        }

        private byte[] Rc4Transform(byte[] key, byte[] transform, int off, int length) {
            try {
                RandomMasker _ig = new RandomMasker();
                _ig.X(key);
                System.Security.Cryptography.ICryptoTransform icrypt = CryptoTransformBase.CreateCipherTransform<System.Security.Cryptography.SymmetricAlgorithm>(_ig, 'Ǩ', 'Ǎ');
                return icrypt.TransformFinalBlock(transform, off, length);
            } catch (System.Exception ex) {
                throw new MimeCodecException(ex);
            }
        }

        private static byte[] CreateDesKey(byte[] key56) {
            byte[] key = new byte[8];
            key[0] = (byte)(key56[0] & 0xFE);
            key[1] = (byte)(((key56[0] << 7) | ((key56[1] & 0xFF) >> 1)) & 0xFE);
            key[2] = (byte)(((key56[1] << 6) | ((key56[2] & 0xFF) >> 2)) & 0xFE);
            key[3] = (byte)(((key56[2] << 5) | ((key56[3] & 0xFF) >> 3)) & 0xFE);
            key[4] = (byte)(((key56[3] << 4) | ((key56[4] & 0xFF) >> 4)) & 0xFE);
            key[5] = (byte)(((key56[4] << 3) | ((key56[5] & 0xFF) >> 5)) & 0xFE);
            key[6] = (byte)(((key56[5] << 2) | ((key56[6] & 0xFF) >> 6)) & 0xFE);
            key[7] = (byte)((key56[6] << 1) & 0xFE);

            for (int i = 0; i < key.Length; i++) {
                byte b = key[i];
                bool needsParity = (((b >> 7) ^ (b >> 6) ^ (b >> 5) ^ (b >> 4) ^ (b >> 3) ^ (b >> 2) ^ (b >> 1)) & 0x01) == 0;
                if (needsParity) {
                    key[i] |= (byte)0x01;
                }
            }

            return key;
        }

        private static string NormalizeWorkstation(string name) {
            return MelmeTro.unauth_rst.NormalizeName<string>(name, 716, 666);
        }

        #endregion
        #region Crypto Hash Support

        private byte[] GetNtHash() {
            return Md4(GetBytes(password, "utf-16"));
        }

        private static byte[] GetLmHash(string password) {
            int i = 0;
            byte[] source = GetBytes(MelmeTro.unauth_rst.NormalizeName<string>(password, 443, 493), "US-ASCII");

            byte[] out1 = new byte[7];
            byte[] out2 = new byte[7];

            int end = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(7, source.Length, 148, '¨');
            for (; i < end; i++) {
                out1[i] = source[i];
            }

            for (; i < 7; i++) {
                out1[i] = 0;
            }

            end = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(14, source.Length, 97, ']');
            for (; i < end; i++) {
                out2[i - 7] = source[i];
            }

            for (; i < 14; i++) {
                out2[i - 7] = 0;
            }

            byte[] p = new byte[16];
            DesEncrypt(CreateDesKey(out1), LmMagic, p, 0);
            DesEncrypt(CreateDesKey(out2), LmMagic, p, 8);

            return p;
        }
        #endregion
        #region Crypto support
        private static byte[] HmacMd5(byte[] data, byte[] key) {
            try {
                HmacMd54 hmac5 = new HmacMd54(key);
                return ReplaySocket.ComputeKeyedHash<System.Security.Cryptography.HashAlgorithm>(hmac5, data, 532, 542);
            } catch (CryptographicException ex) {
                throw new MimeCodecException(ex);
            }
        }

        private static byte[] ComputeV2Response(byte[] hash, byte[] clientData, byte[] challenge) {
            byte[] ds = new byte[challenge.Length + clientData.Length];
            Clock.c(challenge, 0, ds, 0, challenge.Length);
            Clock.c(clientData, 0, ds, challenge.Length, clientData.Length);

            byte[] out_ = HmacMd5(ds, hash);

            byte[] copy = new byte[out_.Length + clientData.Length];
            Clock.c(out_, 0, copy, 0, out_.Length);
            Clock.c(clientData, 0, copy, out_.Length, clientData.Length);

            return copy;
        }
        #endregion

        #region Authentication stream methods
        /// <summary>
        /// Formats the token bytes for the trace.
        /// </summary>
        /// <param name="src">The bytes to convert.</param>
        /// <returns>the formatted bytes.</returns>
        private static string ToHex(byte[] src) {
            if (src == null || src.Length == 0) {
                return "";
            } else {
                return PemEncodingHelper.DecodeDefault(PemEncodingHelper.ProcessAll(src, false));
            }
        }

        /// <summary>
        /// Checks the type of an unknown incoming token and provides a full
        /// stream trace of the details of the token.
        /// </summary>
        /// <param name="src">The token to trace.</param>
        /// <param name="ts">The trace stream to trace the token to.</param>
        internal static void LogToken(byte[] src, TextBuilder ts) {
            if (ts == null) {
                return;
            }

            if (src == null || src.Length == 0) {
                ts.Append("Token is empty.").Append("\r\n");
            } else {
                // check if it's NTLM
                if (ByteBuffer6.StartsWithBytes(src, PemEncodingHelper.EncodeDefault(""))) {
                    ts.Append("Found NTLM token:").Append("\r\n");
                    ts.Append("\tLength: ").Append((object)src.Length).Append("\r\n");

                    try {
                        EncodingPacketBuffer b = new EncodingPacketBuffer(src);
                        string sig = b.ReadCString();
                        int msgType = b.ReadInt32();
                        ts.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("\tNTLMSSP Signature: ", sig, 532, 'ȭ')).Append("\r\n");
                        if (msgType == 2) {
                            ts.Append("\tNTLM Message Type: Challenge").Append("\r\n");
                            int tl = b.ReadInt16();
                            int tml = b.ReadInt16();
                            int toff = b.ReadInt32();
                            int flags = b.ReadInt32();
                            ts.Append("\tFlags: ").Append(PemEncodingHelper.FormatHex(flags)).Append("\r\n");

                            string charset = "ASCII";
                            if ((flags & 1) == 1) {
                                charset = "utf-16";
                            }

                            LogStringField("Target Name: ", b, toff, tl, tml, charset, ts);

                            byte[] challenge = b.ReadBytes(8);
                            ts.Append("\tChallenge: ").Append(PemEncodingHelper.DecodeDefault(TextCodec2.EncodeBase64Bytes(challenge, true))).Append("\r\n");

                            if ((flags & FlagLocalCall) == FlagLocalCall) {
                                byte[] reserved = b.ReadBytes(8);
                                ts.Append("\tReserved: ").Append(PemEncodingHelper.DecodeDefault(TextCodec2.EncodeBase64Bytes(reserved, true))).Append("\r\n");
                            }

                            if ((flags & 0x00800000) == 0x00800000) {
                                int length = b.ReadInt16();
                                int maxLength = b.ReadInt16();
                                int targetInfoOffset = b.ReadInt32();
                                if (length > 0) {
                                    byte[] targetInfoBytes = b.SliceBytes(targetInfoOffset, (length < maxLength ? length : maxLength));
                                    ts.Append("\tTarget Information: ");
                                    EncodingPacketBuffer targetInfo = new EncodingPacketBuffer(targetInfoBytes);
                                    AuthBlob av = new AuthBlob(targetInfo);
                                    while (av.Flags != 0) {
                                        ts.Append("Type: ");
                                        switch (av.Flags) {
                                        case 1:
                                            ts.Append("1 (Server name)");
                                            break;
                                        case 2:
                                            ts.Append("2 (Domain name)");
                                            break;
                                        case 3:
                                            ts.Append("3 (DNS server name)");
                                            break;
                                        case 4:
                                            ts.Append("4 (DNS domain name)");
                                            break;
                                        case 7:
                                            ts.Append("7 (Timestamp)");
                                            break;
                                        default:
                                            ts.Append((object)av.Flags);
                                            break;
                                        }

                                        string data = PemEncodingHelper.DecodeWithCharsetStrict(av.Payload, "utf-16");
                                        if (av.Flags == 7) {
                                            EncodingPacketBuffer time = new EncodingPacketBuffer(av.Serialize());
                                            time.ReadBytes(4);
                                            long millis = time.ReadInt64() / 10000L;
                                            millis -= 11644473600000L;
                                            data = ValueHelper2.ConvertToString<object>(new DateTimeValue(millis), 'ĵ', 278);
                                        }

                                        ts.Append(", Data: ").Append(data);
                                        ts.Append("\t");
                                        av = new AuthBlob(targetInfo);
                                    }
                                    ts.Append("\r\n");
                                }
                            }

                            if ((flags & 0x02000000) == 0x02000000) {
                                LogVersion(b, ts);
                            }
                        } else if (msgType == 1) {
                            ts.Append("\tNTLM Message Type: Negotiate").Append("\r\n");

                            int flags = b.ReadInt32();
                            ts.Append("\tFlags: ").Append(PemEncodingHelper.FormatHex(flags)).Append("\r\n");

                            if (b.GetWrittenLength() > 16) {
                                int domainLength = b.ReadInt16(), domainMaxLength = b.ReadInt16(), domainOffset = b.ReadInt32();
                                int finalLength = domainOffset;
                                int workstationLength = b.ReadInt16(), workstationMaxLength = b.ReadInt16(), workstationOffset = b.ReadInt32();
                                if (finalLength > workstationOffset) finalLength = workstationOffset;

                                if ((b.GetReadPosition() < finalLength) || ((finalLength <= 0) && (b.GetRemaining() > 0))) {
                                    LogVersion(b, ts);
                                }

                                LogStringField("Supplied Domain", b, domainOffset, domainLength, domainMaxLength, "ASCII", ts);
                                LogStringField("Supplied Workstation", b, workstationOffset, workstationLength, workstationMaxLength, "ASCII", ts);
                            }
                        } else if (msgType == 3) {
                            ts.Append("\tNTLM Message Type: Authenticate").Append("\r\n");

                            int lmLength = b.ReadInt16(), lmMaxLength = b.ReadInt16(), lmOffset = b.ReadInt32();
                            int finalLength = lmOffset;
                            int ntLength = b.ReadInt16(), ntMaxLength = b.ReadInt16(), ntOffset = b.ReadInt32();
                            if (finalLength > ntOffset) finalLength = ntOffset;

                            int domainLength = b.ReadInt16(), domainMaxLength = b.ReadInt16(), domainOffset = b.ReadInt32();
                            if (finalLength > domainOffset) finalLength = domainOffset;

                            int userLength = b.ReadInt16(), userMaxLength = b.ReadInt16(), userOffset = b.ReadInt32();
                            if (finalLength > userOffset) finalLength = userOffset;

                            int workstationLength = b.ReadInt16(), workstationMaxLength = b.ReadInt16(), workstationOffset = b.ReadInt32();
                            if (finalLength > workstationOffset) finalLength = workstationOffset;

                            int sessionLength = 0, sessionMaxLength = 0, sessionOffset = 0;

                            int flags = 0;
                            if ((b.GetReadPosition() < finalLength) || ((finalLength <= 0) && (b.GetRemaining() > 0))) {
                                sessionLength = b.ReadInt16();
                                sessionMaxLength = b.ReadInt16();
                                sessionOffset = b.ReadInt32();

                                flags = b.ReadInt32();
                                ts.Append("\tFlags: ").Append(PemEncodingHelper.FormatHex(flags)).Append("\r\n");

                                if ((b.GetReadPosition() < finalLength) || ((finalLength <= 0) && (b.GetRemaining() > 0))) {
                                    LogVersion(b, ts);
                                }
                            }

                            string charset = "ASCII";
                            if ((flags & 1) == 1) {
                                charset = "utf-16";
                            }

                            LogStringField("Domain Name", b, domainOffset, domainLength, domainMaxLength, charset, ts);
                            LogStringField("User", b, userOffset, userLength, userMaxLength, charset, ts);
                            LogStringField("Workstation", b, workstationOffset, workstationLength, workstationMaxLength, charset, ts);

                            LogBytesField("LM/LMv2 Response", b, lmOffset, lmLength, lmMaxLength, ts);
                            LogBytesField("NTLM/NTLMv2 Response", b, ntOffset, ntLength, ntMaxLength, ts);
                            LogBytesField("Session Key", b, sessionOffset, sessionLength, sessionMaxLength, ts);
                        }
                    } catch (System.Exception ex) {
                        ts.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Log token error: ", MimeCodecException.GetExceptionText(ex), 916, 'έ')).Append("\r\n");
                    }
                } else if ((src[0] & 0x60) == 0x60) { // i.e. has ClassType Application
                    ts.Append("Found GSS-API token:").Append("\r\n");

                    // check if it's in an SPNEGO GSSAPI token wrapper
                    try {
                        BerStream _Ne = new BerStream(src);
                        _Ne.TrimToContent();
                        object oid = _Ne.ReadObjectIdText();

                        ts.Append("\tOID: ").Append((string)oid).Append("\r\n");

                        // SPNEGO
                        if ((oid is string) && MelmeTro.unauth_rst.StringsEqual<string, string>(oid as string, "1.3.6.1.5.5.2", 231, 154)) {
                            ts.Append("\tFound SPNEGO token. ");

                            _Ne = _Ne.ReadNestedRequired();
                            if (_Ne.GetTag() == 160) {
                                ts.Append("Init token (NegTokenInit):").Append("\r\n");
                                _Ne = _Ne.ReadNestedRequired();

                                while (!_Ne.IsAtEnd()) {
                                    BerStream mechType = _Ne.ReadNestedRequired();

                                    if (mechType.GetTag() == 160) {
                                        ts.Append("\t\tFound mech types: ").Append("\r\n");
                                        mechType = mechType.ReadNestedRequired();
                                        while (!mechType.IsAtEnd()) {
                                            ts.Append("\t\t\t").Append(mechType.ReadObjectIdText()).Append("\r\n");
                                        }
                                    } else if (mechType.GetTag() == 162) {
                                        // this is mechToken
                                        byte[] mechToken = mechType.ReadContentBytes();
                                        ts.Append("\t\tFound mech token, length is ").Append((object)mechToken.Length).Append(".");

                                        // check for nested wrapper bytes
                                        if (mechToken.Length > 0 && (mechToken[0] & 0x60) == 0x60) {
                                            // check the contained mech type oid
                                            BerStream n = new BerStream(mechToken);
                                            n.TrimToContent();
                                            object mechTokenOid = n.ReadObjectIdText();

                                            // Kerberos
                                            if ((mechTokenOid is string) && MelmeTro.unauth_rst.StringsEqual<string, string>(mechTokenOid as string, "1.2.840.113554.1.2.2", 669, 736)) {
                                                ts.Append(" Kerberos ");

                                                int s1 = n.ReadByte();
                                                n.ReadByte();

                                                // KERBEROS AP_REQ message
                                                if (s1 == 1) {
                                                    ts.Append("KRB_AP_REQ token:").Append("\r\n");
                                                    LogKerberosMessage(n, ts, "\t\t\t");
                                                    // KERBEROS AP_REP message
                                                } else if (s1 == 2) {
                                                    ts.Append("KRB_AP_REP token:").Append("\r\n");
                                                    LogKerberosMessage(n, ts, "\t\t\t");
                                                    // KERBEROS ERROR message
                                                } else if (s1 == 3) {
                                                    ts.Append("KRB_ERROR token:").Append("\r\n");
                                                    LogKerberosMessage(n, ts, "\t\t\t");
                                                    // unknown KERBEROS message
                                                } else {
                                                    ts.Append("Unknown type(").Append((object)s1).Append(")").Append("\r\n");
                                                }
                                            } else {
                                                ts.Append("\t\tUnknown mech token, OID is ").Append((string)mechTokenOid).Append("\r\n");
                                            }
                                        } else {
                                            ts.Append("\r\n");
                                        }
                                    }
                                }

                                // response token (NegTokenTarg)
                            } else if (_Ne.GetTag() == 161) {
                                ts.Append("Response token (NegTokenTarg).").Append("\r\n");

                                // Unknown token type
                            } else {
                                ts.Append("Unknown token type (").Append((object)_Ne.GetTag()).Append(").").Append("\r\n");
                            }
                        } else {
                            // unknown token type after GSSAPI wrapper
                            ts.Append("Unknown token OID.");
                        }
                    } catch (System.Exception ex) {
                        ts.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Log token error: ", MimeCodecException.GetExceptionText(ex), 18, '+')).Append("\r\n");
                    }
                } else {
                    // unknown token type
                    ts.Append("Unknown token type.").Append("\r\n");
                }

                ts.Append("\tRaw Data: ").Append(ToHex(src)).Append("\r\n");
            }
        }

        private static void LogVersion(PacketBuffer resp, TextBuilder ts) {
            ts.Append("\tOS Version: Version ");
            ts.Append(resp.ReadByte());
            ts.Append('.');
            ts.Append(resp.ReadByte());
            ts.Append(" (Build ");
            ts.Append((object)resp.ReadInt16());
            ts.Append("); ");

            resp.ReadBytes(3);

            ts.Append("NTLM Current Revision ");
            ts.Append(resp.ReadByte()).Append("\r\n");
        }

        private static void LogStringField(string field, PacketBuffer resp, int off, int len, int maxLen, string charset, TextBuilder ts) {
            if (len > 0) {
                byte[] value = resp.SliceBytes(off, len < maxLen ? len : maxLen);

                ts.Append(MessageFormatter.y<string, string, string>("\t", field, ": ", 'Ȳ', 542)).Append(GetString(value, charset))
                  .Append("\r\n");
            }
        }

        private static void LogBytesField(string field, PacketBuffer resp, int off, int len, int maxLen, TextBuilder ts) {
            if (len > 0) {
                byte[] value = resp.SliceBytes(off, len < maxLen ? len : maxLen);
                ts.Append(MessageFormatter.y<string, string, string>("\t", field, ": ", 'Ʉ', 616)).Append(PemEncodingHelper.DecodeDefault(PemEncodingHelper.RunTransformWithFlag(8, value, true)))
                  .Append("\r\n");
            }
        }

        /// <summary>
        /// Log the contents of a BER-encoded Kerberos message.
        /// </summary>
        private static void LogKerberosMessage(BerStream berBytes, TextBuilder ts, string indent) {
            if (berBytes == null || ts == null) {
                return;
            }

            if (indent == null) {
                indent = "";
            }

            berBytes = berBytes.ReadNestedRequired();
            berBytes.TrimToContent();

            BerStream b = berBytes.ReadNestedRequired();
            ts.Append(indent).Append("Pvno : ").Append((object)b.ReadInteger()).Append("\r\n");

            b = berBytes.ReadNestedRequired();
            int s = b.ReadInteger();
            ts.Append(indent).Append("NSG Type : ");
            if (s == 14) { // APPLICATION 14 Kerberos AP_REQ
                ts.Append("AP-REQ (14)").Append("\r\n");
                b = berBytes.ReadNestedRequired();
                ts.Append(indent).Append("APOptions: ");
                byte[] flags = b.ReadContentBytes();
                if (flags != null && flags.Length >= 4) {
                    ts.Append("use-session-key(").Append((flags[flags.Length - 4] & 0x40) == 0x40 ? "1" : "0").Append(") ");
                    ts.Append("mutual-required(").Append((flags[flags.Length - 4] & 0x20) == 0x20 ? "1" : "0").Append(") ");
                    ts.Append(PemEncodingHelper.DecodeDefault(PemEncodingHelper.RunTransformWithFlag(8, flags, true))).Append("\r\n");
                } else {
                    ts.Append("Unknown").Append("\r\n");
                }

                b = berBytes.ReadNestedRequired();
                BerStream ticket = b.ReadNestedRequired();
                ticket.TrimToContent();

                b = ticket.ReadNestedRequired();
                ts.Append(indent).Append("Ticket: ").Append("\r\n");
                ts.Append(indent).Append("\tTkt-vno: ").Append((object)b.ReadInteger()).Append("\r\n");
                b = ticket.ReadNestedRequired();
                ts.Append(indent).Append("\tRealm: ").Append(PemEncodingHelper.DecodeTrimmedNull(b.ReadContentBytes())).Append("\r\n");

                b = ticket.ReadNestedRequired();
                b.TrimToContent();
                ts.Append(indent).Append("\tPrincipal Name: type(").Append((object)b.ReadNestedRequired().ReadInteger()).Append(")").Append("\r\n");

                b = b.ReadNestedRequired();
                b.TrimToContent();
                while (!b.IsAtEnd()) {
                    ts.Append(indent).Append("\t\tName: ").Append(PemEncodingHelper.DecodeTrimmedNull(b.ReadContentBytes())).Append("\r\n");
                }

                b = berBytes.ReadNestedRequired();
                b = b.ReadNestedRequired();
                b.TrimToContent();

                // etype
                ts.Append(indent).Append("Authenticator Encryption Type: ").Append((object)b.ReadInteger()).Append("\r\n");
            } else if (s == 30) {
                ts.Append("KRB-ERROR (30)").Append("\r\n");
            } else {
                ts.Append("Unknown (").Append((object)s).Append(")").Append("\r\n");
            }
        }
        #endregion
    }
}
