/*
 * Builds and parses NTLM messages for a client-side handshake, and passes the work to the
 * operating system's security provider whenever the built-in path is not chosen. Authenticate is
 * the entry point. An empty input token starts a new log and yields a negotiate message, a
 * challenge token yields an authenticate message, and a server-side instance on the built-in path
 * returns Defaults.gfk. Reading the challenge sets negotiatedFlags, which then selects the
 * response type and the session, signing and sealing keys kept in fields and in state. Seal relies
 * on those sealing keys, and LogToken writes every token into the shared log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Asn1Codec
{
    /// <summary>
    /// Holds one authentication conversation: credentials, negotiated flags, derived keys and the
    /// log live in instance fields and in the state struct, so each call to Authenticate builds on
    /// what earlier calls left behind.
    /// </summary>
    internal sealed class NtlmAuthenticator : Defaults
    { //NTLM authentication implementation and support methods

        /// <summary>
        /// Compared with the string read at the start of a server challenge; a mismatch aborts
        /// CreateAuthenticateMessage.
        /// </summary>
        private const string NtlmSignature = "NTLMSSP";
        /// <summary>
        /// Message type values: CreateNegotiateMessage writes 1, CreateAuthenticateMessage requires
        /// 2 in the challenge and writes 3, and LogToken branches on all three.
        /// </summary>
        private const int NegotiateMessage = 0x00000001;
        private const int ChallengeMessage = 0x00000002;
        private const int AuthenticateMessage = 0x00000003;
        /// <summary>
        /// Negotiate flag bits, one bit each; every value here fits in a positive int, so unchecked
        /// leaves it unchanged, and bit 31 is kept apart in Negotiate56.
        /// </summary>
        private const int NegotiateKeyExchange = unchecked(0x40000000);
        private const int Negotiate128 = unchecked(0x20000000);
        private const int Reserved1 = unchecked(0x10000000);
        private const int Reserved2 = unchecked(0x08000000);
        private const int Reserved3 = unchecked(0x04000000);
        private const int NegotiateVersion = unchecked(0x02000000);
        private const int Reserved4 = unchecked(0x01000000);
        private const int NegotiateTargetInfo = unchecked(0x00800000);
        private const int RequestNonNtSessionKey = unchecked(0x00400000);
        private const int Reserved5 = unchecked(0x00200000);
        private const int NegotiateIdentify = unchecked(0x00100000);
        /// <summary>
        /// Extended session security changes the NTLM response, how the session key is built and
        /// whether signing keys are derived at all.
        /// </summary>
        private const int NegotiateExtendedSessionSecurity = unchecked(0x00080000);
        private const int Reserved6 = unchecked(0x00040000);
        private const int TargetTypeServer = unchecked(0x00020000);
        private const int TargetTypeDomain = unchecked(0x00010000);
        private const int NegotiateAlwaysSign = unchecked(0x00008000);
        private const int Reserved7 = unchecked(0x00004000);
        private const int OemWorkstationSupplied = unchecked(0x00002000);
        private const int OemDomainSupplied = unchecked(0x00001000);
        private const int NegotiateAnonymous = unchecked(0x00000800);
        private const int Reserved8 = unchecked(0x00000400);
        private const int NegotiateNtlm = unchecked(0x00000200);
        private const int Reserved9 = unchecked(0x00000100);
        private const int NegotiateLmKey = unchecked(0x00000080);
        private const int NegotiateDatagram = unchecked(0x00000040);
        private const int NegotiateSeal = unchecked(0x00000020);
        private const int NegotiateSign = unchecked(0x00000010);
        private const int Reserved10 = unchecked(0x00000008);
        private const int RequestTarget = unchecked(0x00000004);
        private const int NegotiateOem = unchecked(0x00000002);
        private const int NegotiateUnicode = unchecked(0x00000001);
        /// <summary>
        /// Encoding names handed to KeyStoreWrapper.GetEncoding; state.A holds one of them as the
        /// charset for the strings of the current message.
        /// </summary>
        private const string AsciiCharset = "ASCII";
        private const string UnicodeCharset = "utf-16";

        /// <summary>
        /// Starts as the client's proposal in CreateNegotiateMessage and is replaced by the
        /// server's flags, then adjusted, in CreateAuthenticateMessage; every key-derivation helper
        /// reads it, so those helpers only give meaningful keys after the challenge has been
        /// processed.
        /// </summary>
        private int negotiatedFlags = 0;
        /// <summary>
        /// Set only when the negotiated flags include NegotiateSign, and left null by
        /// CreateSigningKey when extended session security was not negotiated.
        /// </summary>
        private byte[] clientSigningKey;

        /// <summary>
        /// Outside Mono, true sends Authenticate to the security provider instead of the built-in
        /// NTLM code, and switches Seal and Unseal to the provider path too.
        /// </summary>
        private bool isAnonymous;
        /// <summary>
        /// Only matters for plain NTLM without extended session security: true reuses the NT
        /// response as the LM response, false computes a separate LM response from the password.
        /// </summary>
        private bool allowUnicode;
        /// <summary>
        /// Optional; when set, NTLMv2 responses carry an extra target-info entry of kind 10 holding
        /// a hash derived from it.
        /// </summary>
        private CertificateHolder channelBindings;
        /// <summary>
        /// Shared conversation state: it receives the user (j), password (u), server (X) and
        /// workstation (y), and holds the current charset (A), the log (L), the provider handles
        /// (I, C), the sequence number (W) and the NTLMv2 switch (div).
        /// </summary>
        private TransformedResultSet.TransferState state;
        private bool l;                 // server side
        /// <summary>
        /// Filled by CreateSealingKey for the "Server" side; EnsureServerSealTransform turns it
        /// into the cached transform in state.G.
        /// </summary>
        private byte[] A;               // server sealing key
        /// <summary>
        /// Filled by CreateSealingKey for the "Client" side; EnsureClientSealTransform caches a
        /// transform for it in q.
        /// </summary>
        private byte[] d;               // client sealing key
        /// <summary>
        /// Receives the domain in Authenticate, possibly split out of the user name.
        /// </summary>
        private string Y;               // domain
        private ICryptoTransform q;     // the decryptor of sealed messages
        /// <summary>
        /// Read through GetGfoFlag when the negotiate flags are built.
        /// </summary>
        private bool gfo;

        //methods
        public NtlmAuthenticator(bool isServer)
        {
            // Every field is reset: the charset starts as ASCII, the strings start empty and a
            // fresh log is created; l is written twice and ends as isServer.
            this.l = false;
            q = null;
            state.G = null;
            clientSigningKey = null;
            this.d = null;
            state.n = null;
            this.A = null;
            state.A = AsciiCharset;
            state.j = "";
            this.Y = "";
            state.u = "";
            state.y = "";
            state.X = "";
            isAnonymous = false;
            state.m = false;
            allowUnicode = true;
            state.I = null;
            state.C = null;
            state.W = 0;
            state.div = false;
            gfo = false;
            channelBindings = null;
            state.L = new TextBuilder2();
            this.l = isServer;
        }

        /// <summary>
        /// Same initialisation as the single-argument constructor, after which the anonymous and
        /// use-session-key options are applied on top.
        /// </summary>
        public NtlmAuthenticator(bool isServer, bool anonymous, bool useSessionKey)
        {
            this.l = false;
            q = null;
            state.G = null;
            clientSigningKey = null;
            this.d = null;
            state.n = null;
            this.A = null;
            state.A = AsciiCharset;
            state.j = "";
            this.Y = "";
            state.u = "";
            state.y = "";
            state.X = "";
            isAnonymous = false;
            state.m = false;
            allowUnicode = true;
            state.I = null;
            state.C = null;
            state.W = 0;
            state.div = false;
            gfo = false;
            channelBindings = null;
            state.L = new TextBuilder2();
            this.l = isServer;
            isAnonymous = anonymous;
            state.m = useSessionKey;
        }

        /// <summary>
        /// Returns the accumulated log; Authenticate replaces it with a new one whenever it
        /// receives an empty input token.
        /// </summary>
        public string GetLogText()
        {
            return state.L.ToText();
        }

        public Boolean GetAllowUnicode()
        {
            return allowUnicode;
        }

        public void SetAllowUnicode(bool value)
        {
            allowUnicode = value;
        }

        public bool GetUseSessionKey()
        {
            return state.m;
        }

        /// <summary>
        /// Only the security-provider path in Authenticate reads this value.
        /// </summary>
        public void SetUseSessionKey(bool value)
        {
            state.m = value;
        }

        public bool GetIsAnonymous()
        {
            return isAnonymous;
        }

        public void SetIsAnonymous(bool value)
        {
            isAnonymous = value;
        }

        /// <summary>
        /// An empty value lets CreateNegotiateMessage fill the workstation from the local host name
        /// on the client side.
        /// </summary>
        public void SetWorkstationName(string value)
        {
            state.y = value;
        }

        public string GetWorkstationName()
        {
            return state.y;
        }

        public void SetChannelBindings(CertificateHolder value)
        {
            channelBindings = value;
        }

        public CertificateHolder GetChannelBindings()
        {
            return channelBindings;
        }

        /// <summary>
        /// The finalizer runs the same release as Dispose.
        /// </summary>
        ~NtlmAuthenticator()
        {
            Dispose();
        }

        public void Dispose() 
        {
            // Provider handles are refreshed through SspiTokenHelper only outside Mono, and only
            // when anonymous mode was used or a handle is present.
            if (!SessionBase.IsRunningOnMono() && (isAnonymous || state.I != null || state.C != null))
                SspiTokenHelper.UpdateSecHandles(ref state.I, ref state.C);
            MelmeTro.help.odata.CalviLia_p_Logfile_rst.SuppressFinalization<object>(this, 1009, 954);
        }

        /// <summary>
        /// Null or empty input gives false; otherwise the bytes from BufferHelper.N are searched
        /// for KerberosOid, and a match counts only when it begins after index 0.
        /// </summary>
        public static bool IsSpnegoHostValid(string value)
        {
            return !BufferHelper.IsNullOrEmpty(value) ? ByteBuilder.IndexOf(BufferHelper.N(value), KerberosOid) > 0 : false;
        }

        /// <summary>
        /// Produces the next outgoing token for protocol: the client calls it first with no input
        /// token and then with each token the server returns, while the instance keeps credentials,
        /// handles and flags between calls.
        /// </summary>
        public byte[] Authenticate(string protocol, string user, string domain, string password, string server, byte[] inputToken, object context)
        {
            if (inputToken == null || inputToken.Length == 0) //a new negotiation starts a new log
                this.state.L = new TextBuilder2();

            // When no domain is given, a user containing a backslash is split at separatorIndex,
            // the part before it becoming the domain and the part after it the user.
            if (ValueHelper.MeasureStringLength<string>(domain, 397, 408) == 0)
            {
                int separatorIndex = StringIndexer.N<string, string>(user, "\\", 285, 365);
                if (separatorIndex > -1)
                {
                    domain = BufferHelper.o(user, 0, separatorIndex);
                    user = BufferHelper.Substring2(user, separatorIndex + 1);
                }
            }

            // Any change in user, domain, password or server replaces all four stored values; the
            // message builders read these stored copies, not the parameters.
            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(user, state.j, 390, 507) || !MelmeTro.unauth_rst.StringsEqual<string, string>(domain, this.Y, 12, 113) || !MelmeTro.unauth_rst.StringsEqual<string, string>(password, state.u, 120, 5) || !MelmeTro.unauth_rst.StringsEqual<string, string>(server, state.X, 727, 682))
            { //new credentials
                state.j = user;
                this.Y = domain;
                state.u = password;
                state.X = server;
            }

            // Mono always falls through to the built-in NTLM code. Elsewhere, built-in code runs
            // only when the protocol is neither Negotiate nor Kerberos, a user or password is
            // present and anonymous mode is off; every other case goes to the provider.
            if (!SessionBase.IsRunningOnMono())
            {
                bool useBuiltInNtlm = !BufferHelper.EqualsOrdinal("Negotiate", protocol) && !BufferHelper.EqualsOrdinal("Kerberos", protocol) && (ValueHelper.MeasureStringLength<string>(state.j, 382, 363) != 0 || ValueHelper.MeasureStringLength<string>(state.u, 845, 856) != 0) && !isAnonymous;
                if (!useBuiltInNtlm)
                { //use the operating system's security provider
                    // An empty token marks a fresh handshake, so the handles are refreshed before
                    // the provider is asked for the first token.
                    if (inputToken == null || inputToken.Length == 0)
                        SspiTokenHelper.UpdateSecHandles(ref state.I, ref state.C);
                    return SspiTokenHelper.GetAuthenticationToken(protocol, server, user, domain, password, inputToken, this.l, ref state.I, ref state.C, context, state.m, state.W, state.L);
                }
            }

            // Only the password's length goes into the log, never its text.
            try {
                state.L.Append("Getting authentication token.").Append("\r\n");
                state.L.Append("Parameters:").Append("\r\n");
                state.L.Append("\tprotocol=\"").Append(protocol).Append("\", user=\"").Append(user).Append("\"");
                state.L.Append(", domain=\"").Append(domain).Append("\", password(len)=\"").Append(password == null ? "null" : ColumnVisitor.ConcatToString<object, object>("", (object)ValueHelper.MeasureStringLength<string>(password, 161, 180), 392, 452)).Append("\"");
                state.L.Append(", server=\"").Append(server).Append("\"");
                state.L.Append(", server side=\"").Append((object)this.l).Append("\r\n");

                if (inputToken != null && inputToken.Length > 0)
                {
                    state.L.Append("Input token - ");
                    LogToken(inputToken, state.L);
                }

                // Only the client builds messages here; a server-side instance logs the input and
                // returns Defaults.gfk.
                if (!this.l)
                { //client
                    byte[] tokenBytes;
                    if (inputToken == null || inputToken.Length == 0)
                    { //negotiate
                        state.L.Append("Generating negotiate data.").Append("\r\n");
                        tokenBytes = this.CreateNegotiateMessage();
                    }
                    else
                    { //auth
                        state.L.Append("Generating authentication data.").Append("\r\n");
                        tokenBytes = CreateAuthenticateMessage(inputToken);
                    }

                    state.L.Append("Generated token - ");
                    LogToken(tokenBytes, state.L);

                    return tokenBytes;
                }

                return Defaults.gfk;
            }
            finally
            {
                // Runs even when a message builder throws, so each attempt in the log is closed.
                state.L.Append("Finished getting authentication token.").Append("\r\n");
            }
        }

        /// <summary>
        /// Returns an empty string on Mono, or when a user or password is set and anonymous mode is
        /// off; otherwise SspiTokenHelper.GetUserName is asked using the provider handles.
        /// </summary>
        public string GetCredentialsBlob()
        {
            return (SessionBase.IsRunningOnMono() || (ValueHelper.MeasureStringLength<string>(state.j, 533, 512) != 0 || ValueHelper.MeasureStringLength<string>(state.u, 324, 337) != 0) && !isAnonymous) ? "" : SspiTokenHelper.GetUserName(state.C, state.I);
        }

        public Byte[] Unseal(Byte[] data, int offset, bool encrypt) 
        {
            // Data reaches SspiTokenHelper.EncryptData only outside Mono and in anonymous mode;
            // every other case returns an empty array.
            return (SessionBase.IsRunningOnMono() || !isAnonymous) ? new byte[0] : SspiTokenHelper.EncryptData(state.C, encrypt, data, offset);
        }

        /// <summary>
        /// Builds the transform for the key in A once and caches it in state.G; with no key,
        /// state.G stays null. A CryptographicException is rethrown as OpmlException.
        /// </summary>
        private void EnsureServerSealTransform()
        {
            if (state.G == null && this.A != null)
            {
                RandomMasker provider = new RandomMasker();
                try
                {
                    provider.SetKey(this.A);
                    state.G = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(provider, 216, '©');
                }
                catch (CryptographicException cex)
                {
                    throw new OpmlException(cex);
                }
            }
        }

        /// <summary>
        /// Same lazy caching as EnsureServerSealTransform, for the key in d, cached in q.
        /// </summary>
        private void EnsureClientSealTransform()
        {
            if (q == null && this.d != null)
            {
                RandomMasker provider = new RandomMasker();
                try
                {
                    provider.SetKey(this.d);
                    q = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(provider, 534, 'ɧ');
                }
                catch (CryptographicException cex)
                {
                    throw new OpmlException(cex);
                }
            }
        }

        /// <summary>
        /// On Mono or outside anonymous mode, data is split into the 16-byte piece from
        /// BufferHelper.F and the body after it, and the body goes through the cached seal
        /// transform. A server-side instance uses the transform built from d, a client-side one the
        /// transform built from A. If no key was derived, the transform is null and a zero-filled
        /// array of the body's length is returned. In anonymous mode outside Mono,
        /// SspiTokenHelper.UnwrapData is used and reports through encrypted[0].
        /// </summary>
        public byte[] Seal(byte[] data, int offset, bool[] encrypted)
        {
            if (SessionBase.IsRunningOnMono() || !isAnonymous)
            {
                byte[] signature = BufferHelper.F(data, 0, 16);
                byte[] result = new byte[data.Length - signature.Length];
                ICryptoTransform transform;
                if (this.l)
                {
                    this.EnsureClientSealTransform();
                    transform = q;
                }
                else
                {
                    this.EnsureServerSealTransform();
                    transform = state.G;
                }

                try
                {
                    // TransformBlock writes straight into result from index 0; encrypted is not
                    // touched on this path.
                    if (transform != null)
                        transform.TransformBlock(data, signature.Length, result.Length, result, 0);
                }
                catch (Exception ex)
                {
                    throw new OpmlException(ex);
                }
                return result;
            }

            bool isEncrypted = false;
            byte[] unwrapped = SspiTokenHelper.UnwrapData(state.C, data, offset, ref isEncrypted);
            encrypted[0] = isEncrypted;
            return unwrapped;
        }

        /// <summary>
        /// The sequence number is only forwarded to SspiTokenHelper.GetAuthenticationToken.
        /// </summary>
        public int GetSequenceNumber()
        {
            return state.W;
        }

        public void SetSequenceNumber(int value)
        {
            state.W = value;
        }

        /// <summary>
        /// True selects the NTLMv2 branch in CreateAuthenticateMessage; false gives plain NTLM or
        /// the NTLM2 session response.
        /// </summary>
        public void SetDivFlag(bool value)
        {
            state.div = value;
        }

        public bool GetDivFlag()
        {
            return state.div;
        }

        /// <summary>
        /// True makes the negotiate message also request signing, sealing and key exchange.
        /// </summary>
        public void SetGfoFlag(bool value)
        {
            gfo = value;
        }

        public bool GetGfoFlag()
        {
            return gfo;
        }

        //utility methods
        private static void WriteVersion(ByteBuffer message)
        {
            // Writes the 8-byte version structure: major, minor, a 16-bit build, three zero bytes
            // and the revision; LogVersion reads the same layout back.
            message.WriteByte(VersionMajor);
            message.WriteByte(VersionMinor);
            message.WriteUInt16(VersionBuild);
            message.WriteBytes(new byte[3]);
            message.WriteUByte(NtlmRevision);
        }

        /// <summary>
        /// Encodes value in charset and writes it as an optional field, so an empty string leaves
        /// both the field header and the flag untouched.
        /// </summary>
        private static void WriteOptionalString(ByteBuffer message, string value, string charset, int offset, int[] flags, int flag)
        {
            WriteOptionalField(message, EncodeString(value, charset), offset, flags, flag);
        }

        /// <summary>
        /// The flag is ORed into flags[0] only when there are bytes to write; flags is a
        /// one-element array, so the caller sees the change.
        /// </summary>
        private static void WriteOptionalField(ByteBuffer message, byte[] value, int offset, int[] flags, int flag)
        {
            if (value.Length > 0)
            {
                WriteField(message, value, offset);
                flags[0] |= flag;
            }
        }

        /// <summary>
        /// Unlike WriteOptionalString, no flag is touched; an empty string still leaves the header
        /// as written earlier.
        /// </summary>
        private static void WriteStringField(ByteBuffer message, string value, string charset, int offset)
        {
            WriteField(message, EncodeString(value, charset), offset);
        }

        /// <summary>
        /// Fills the 8-byte field header at offset with the length twice and the current end of the
        /// buffer as the data offset, then appends the data there. Example: with 88 bytes already
        /// written and a 12-byte value, the header reads 12, 12, 88 and the value takes bytes 88 to
        /// 99. Empty values write nothing, so the header keeps its zero placeholder, and data lands
        /// in the order the fields are written.
        /// </summary>
        private static void WriteField(ByteBuffer message, byte[] value, int offset)
        {
            if (value.Length > 0)
            {
                message.PutInt16(offset, value.Length);
                message.PutInt16(offset + 2, value.Length);
                message.PutInt32(offset + 4, message.GetWrittenLength());
                message.WriteBytes(value);
            }
        }

        private byte[] CreateNegotiateMessage()
        {
            // Header first: the leading string, message type 1, then zero placeholders for the
            // flags and for the domain and workstation headers, which the writes at positions 12,
            // 16 and 24 later overwrite; changing these writes moves those positions.
            ByteBuffer message = new BigEndianBuffer();
            message.WriteCString("");
            message.WriteInt32(NegotiateMessage);
            message.WriteInt32(0);
            message.WriteInt64(0L);
            message.WriteInt64(0L);

            // Strings in the negotiate message are encoded as ASCII; CreateAuthenticateMessage may
            // switch state.A to UTF-16 later.
            state.A = AsciiCharset;
            string hostName = "";
            try
            {
                // Failing to read the host name is not fatal; the name just stays empty.
                hostName = SocketHelper.i();
            }
            catch (System.Exception)
            { //the host name is optional
            }

            // A server-side instance records the host name as the server; a client keeps an
            // explicit workstation name and derives one from the host name only when none is set.
            if (this.l)
                state.X = hostName;
            else if (ValueHelper.MeasureStringLength<string>(state.y, 583, 594) <= 0)
                state.y = NormalizeWorkstation(hostName);

            WriteVersion(message);
            // (int)Negotiate56 turns bit 31 into the int's sign bit; the cast is unchecked by
            // default, so the bit pattern is kept.
            int[] flags = new int[] { (int)Negotiate56 | Negotiate128 | NegotiateVersion | NegotiateExtendedSessionSecurity | NegotiateAlwaysSign | NegotiateNtlm | RequestTarget | NegotiateOem | NegotiateUnicode };
            if (GetGfoFlag())
                flags[0] |= NegotiateSign | NegotiateSeal | NegotiateKeyExchange;

            // negotiatedFlags is copied before the domain and workstation bits can be added, so
            // those two bits appear only in the written message.
            this.negotiatedFlags = flags[0];

            WriteOptionalString(message, this.Y, state.A, 16, flags, OemDomainSupplied);
            WriteOptionalString(message, state.y, state.A, 24, flags, OemWorkstationSupplied);
            // The final flags are written into the placeholder at position 12 last, because the
            // optional writes just above can still add bits.
            message.PutInt32(12, flags[0]);

            return message.ToArray();
        }

        private byte[] CreateAuthenticateMessage(byte[] challengeToken)
        {
            // Reads the challenge strictly in order: signature, type, target name header, flags,
            // server challenge, 8 skipped bytes, optional target info header and optional version;
            // each read advances the buffer, so moving any of them misreads the rest.
            ByteBuffer challenge = new BigEndianBuffer(challengeToken);
            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(challenge.ReadString(), NtlmSignature, 288, 349)) 
                throw new OpmlException(0, "Could not process server's NTLM authentication token: invalid signature.");
            
            if (challenge.ReadInt32() != ChallengeMessage)
                throw new OpmlException(0, "Could not process server's NTLM authentication token: invalid message type.");

            int targetNameLength = challenge.ReadInt16();
            challenge.ReadInt16();
            int targetNameOffset = challenge.ReadInt32();

            int serverFlags = challenge.ReadInt32();

            // The server's flags replace the client's proposal and are then adjusted below; the
            // response and key code further down reads only this value.
            negotiatedFlags = serverFlags;

            // Unicode wins when offered: OEM is cleared and strings are encoded as UTF-16. Without
            // Unicode, OEM must be present or the challenge is rejected.
            if ((serverFlags & NegotiateUnicode) == NegotiateUnicode)
            {
                negotiatedFlags &= ~NegotiateOem;
                state.A = UnicodeCharset;
            }
            else if ((serverFlags & NegotiateOem) != NegotiateOem)
                throw new OpmlException(0, "Could not process server's NTLM authentication token: no charset negotiated.");

            // The server must offer at least one of extended session security and NTLM.
            if ((serverFlags & NegotiateExtendedSessionSecurity) != NegotiateExtendedSessionSecurity && (serverFlags & NegotiateNtlm) != NegotiateNtlm)
                throw new OpmlException(0, "Could not process server's NTLM authentication token: no NTLM version negotiated.");

            if ((serverFlags & NegotiateExtendedSessionSecurity) != NegotiateExtendedSessionSecurity)
                negotiatedFlags &= ~NegotiateExtendedSessionSecurity;

            // When the server set RequestTarget, the target name is decoded with the chosen
            // charset and NegotiateTargetInfo is added to negotiatedFlags, which later makes the
            // NTLMv2 branch send an empty LM response.
            if ((serverFlags & RequestTarget) == RequestTarget)
            {
                Byte[] targetNameBytes = challenge.GetBytes(targetNameOffset, targetNameLength);
                DecodeString(targetNameBytes, state.A);
                negotiatedFlags |= NegotiateTargetInfo;
            }

            //8-byte nonce from the server's challenge message
            Byte[] serverChallenge = challenge.ReadBytes(8);
            // The 8 bytes after the challenge are skipped and not used.
            challenge.ReadBytes(8);

            EntryList targetInfo = new EntryList();
            // Each TokenState reads one entry from the target info bytes; entries are collected
            // until one of kind 0 ends the list, and that terminator is not kept, because a new
            // one is added after the optional channel binding entry.
            if ((serverFlags & NegotiateTargetInfo) == NegotiateTargetInfo)
            {
                //Target information exists, copy it into the authenticate message
                int tiLength = challenge.ReadInt16();
                challenge.ReadInt16();
                int tiOffset = challenge.ReadInt32();

                ByteBuffer tiMessage = new BigEndianBuffer(challenge.GetBytes(tiOffset, tiLength));
                TokenState item = new TokenState(tiMessage);
                while (item.Kind != 0) //EOL
                {
                    targetInfo.AddItem(item);
                    item = new TokenState(tiMessage);
                }
            }

            if ((serverFlags & NegotiateVersion) == NegotiateVersion)
            { //skip the server's version
                challenge.ReadByte();
                challenge.ReadByte();
                challenge.ReadInt16();
                challenge.ReadBytes(3);
                challenge.ReadByte();
            }

            // After the type come six zero 8-byte slots that the field writes at positions 12, 20,
            // 28, 36, 44 and 52 fill later, followed by the adjusted flags and the version.
            ByteBuffer message = new BigEndianBuffer();
            message.WriteCString("");
            message.WriteInt32(AuthenticateMessage);
            message.WriteInt64(0L);
            message.WriteInt64(0L);
            message.WriteInt64(0L);
            message.WriteInt64(0L);
            message.WriteInt64(0L);
            message.WriteInt64(0L);
            message.WriteInt32(negotiatedFlags);
            WriteVersion(message);

            // ntHash feeds every branch below, either directly or through Md4.
            Byte[] ntHash = this.CreateNtHash();
            Byte[] ntResponse = null;
            Byte[] lmResponse = null;
            // Stays Defaults.gfk unless a random session key is generated and RC4-wrapped below.
            Byte[] encryptedSessionKey = Defaults.gfk;
            Byte[] sessionKey = null;
            if (GetDivFlag())
            { //NTLMv2
                // For NTLMv2, the key is HMAC-MD5 keyed with the NT hash over the UTF-16 text of
                // the normalized user combined with the domain. The LM slot gets an empty response
                // when target info was negotiated; otherwise it gets an LMv2 response whose blob
                // is just the 8-byte client challenge, giving 16 + 8 = 24 bytes.
                Byte[] clientChallenge = CryptoHelper.GenerateRandomBytes(8);
                Byte[] ntlmV2Hash = HmacMd5Hash(EncodeString(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(state.j, 647, 721), this.Y, 167, '\u009E'), UnicodeCharset), ntHash);
                if ((negotiatedFlags & NegotiateTargetInfo) == NegotiateTargetInfo)
                    lmResponse = new byte[0];
                else
                    lmResponse = CreateNtlmV2Response(ntlmV2Hash, clientChallenge, serverChallenge);

                // The channel binding entry, kind 10, goes in before the terminator entry added
                // next, so the list stays terminated.
                Byte[] bindingsHash = this.CreateChannelBindingsHash();
                if (bindingsHash != null)
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(targetInfo, new TokenState(10, bindingsHash), 271, 'ę');

                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(targetInfo, new TokenState(), 140, '\u009A');

                Byte[] blob = CreateNtlmV2Blob(targetInfo, clientChallenge);

                // ntResponse is the 16-byte HMAC proof followed by the blob itself.
                ntResponse = CreateNtlmV2Response(ntlmV2Hash, blob, serverChallenge);

                // Keys are built only when signing or sealing was negotiated. The user session key
                // is HMAC-MD5 under the NTLMv2 key over the server challenge and blob taken
                // together, then hashed again under the same key. With key exchange, a random
                // 16-byte key replaces it and is sent RC4-encrypted under the user session key.
                if ((negotiatedFlags & (NegotiateSign | NegotiateSeal)) != 0)
                {
                    Byte[] userSessionKey = HmacMd5Hash(BufferHelper.hO(serverChallenge, blob), ntlmV2Hash);
                    userSessionKey = HmacMd5Hash(userSessionKey, ntlmV2Hash);
                    sessionKey = userSessionKey;
                    if ((negotiatedFlags & NegotiateKeyExchange) == NegotiateKeyExchange)
                    {
                        sessionKey = CryptoHelper.GenerateRandomBytes(16);
                        encryptedSessionKey = this.Rc4Transform(userSessionKey, sessionKey, 0, sessionKey.Length);
                    }
                }
            }
            else
            { //NTLM or NTLM2 session response

                if ((negotiatedFlags & NegotiateExtendedSessionSecurity) == NegotiateExtendedSessionSecurity)
                {
                    // For the NTLM2 session response, the DES response covers the MD5 of the
                    // server challenge followed by the client challenge. DesEncrypt reads only 8
                    // bytes of its data, so only the first 8 bytes of that 16-byte digest matter.
                    // The LM slot carries the client challenge followed by 16 zero bytes, 24 in
                    // total.
                    Byte[] clientChallenge = CryptoHelper.GenerateRandomBytes(8);
                    ByteBuffer challenges = new BigEndianBuffer();
                    challenges.WriteBytes(serverChallenge);
                    challenges.WriteBytes(clientChallenge);

                    ntResponse = CreateDesResponse(ntHash, Md5(challenges.ToArray()));
                    lmResponse = new Byte[24];
                    ArrayCopier2.CopyArray(clientChallenge, 0, lmResponse, 0, 8);
                    for (int index = 8; index < 24; index++)
                        lmResponse[index] = (byte)0;
                }
                else
                { //NTLM
                    // Plain NTLM encrypts the server challenge directly; the LM slot either
                    // repeats the NT response or, when allowUnicode is false, carries a response
                    // built from the LM hash of the password.
                    ntResponse = CreateDesResponse(ntHash, serverChallenge);
                    if (allowUnicode)
                        lmResponse = ntResponse;
                    else
                    {
                        var lmHash = CreateLmHash(state.u);
                        lmResponse = CreateDesResponse(lmHash, serverChallenge);
                    }
                }

                // Md4(ntHash) is the user session key here. With extended session security, a
                // random 16-byte key is sent RC4-encrypted under an HMAC-MD5 of the server
                // challenge and the first 8 lmResponse bytes, which hold the client challenge;
                // otherwise CreateLmSessionKey picks the key from the flags.
                if ((negotiatedFlags & (NegotiateSign | NegotiateSeal)) != 0)
                {
                    Byte[] userSessionKey = Md4(ntHash);
                    if ((negotiatedFlags & NegotiateExtendedSessionSecurity) == NegotiateExtendedSessionSecurity)
                    {
                        Byte[] sessionBaseKey = HmacMd5Hash(BufferHelper.hO(serverChallenge, BufferHelper.F(lmResponse, 0, 8)), userSessionKey);
                        sessionKey = CryptoHelper.GenerateRandomBytes(16);
                        encryptedSessionKey = this.Rc4Transform(sessionBaseKey, sessionKey, 0, sessionKey.Length);
                    }
                    else
                        sessionKey = CreateLmSessionKey(userSessionKey, lmResponse, serverChallenge);
                }
            }

            // Signing and sealing keys are derived from sessionKey only for the features that were
            // negotiated.
            if ((negotiatedFlags & NegotiateSign) == NegotiateSign)
            {
                clientSigningKey = CreateSigningKey(sessionKey, "Client");
                state.n = CreateSigningKey(sessionKey, "Server");
            }

            if ((negotiatedFlags & NegotiateSeal) == NegotiateSeal)
            {
                // d gets the client-side sealing key and A the server-side one; Seal chooses
                // between them by l.
                this.d = this.CreateSealingKey(sessionKey, "Client");
                this.A = this.CreateSealingKey(sessionKey, "Server");
            }

            // Data follows the header in the order domain, user, workstation, LM, NT and session
            // key, each written by WriteField so its header records where it landed; the strings
            // use the charset chosen from the challenge.
            WriteStringField(message, this.Y, state.A, 28);
            WriteStringField(message, state.j, state.A, 36);
            WriteStringField(message, state.y, state.A, 44);
            WriteField(message, lmResponse, 12);
            WriteField(message, ntResponse, 20);
            WriteField(message, encryptedSessionKey, 52);

            return message.ToArray();
        }

        private Byte[] CreateChannelBindingsHash()
        { //channel binding for transport layer security
            // Without channel bindings, no entry is added to the NTLMv2 target info.
            if (channelBindings == null)
                return null;

            Byte[] tlsServerEndPoint = null;
            try
            {
                // SHA-256 is taken over the bytes from channelBindings.WQ(); a
                // CryptographicException becomes an OpmlException, so tlsServerEndPoint is set
                // whenever execution continues.
                HashAlgorithm hash = new Sha256Hash();
                HashDigestField.InitializeHash<HashAlgorithm>(hash, 342, 'ċ');
                tlsServerEndPoint = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hash, channelBindings.WQ(), 362, 352);
            }
            catch (CryptographicException cex)
            {
                throw new OpmlException(cex);
            }

            // The application data is the 21-byte ASCII prefix followed by the 32-byte SHA-256
            // digest, 53 bytes in all, which goes into a TokenPacket whose serialized form is
            // hashed with MD5 into the 16-byte entry value.
            Byte[] appData = BufferHelper.ToAsciiBytes("tls-server-end-point:");
            Byte[] array = new byte[appData.Length + tlsServerEndPoint.Length];
            ArrayCopier2.CopyArray(appData, 0, array, 0, appData.Length);
            ArrayCopier2.CopyArray(tlsServerEndPoint, 0, array, appData.Length, tlsServerEndPoint.Length);
            TokenPacket bindings = new TokenPacket();
            bindings.Nonce = array;
            return Md5(bindings.ToBytes());
        }

        private static byte[] CreateNtlmV2Blob(EntryList targetInfo, byte[] clientChallenge)
        { //computes the NTLMv2 blob
            // Blob layout: two bytes of 1, two zero bytes, four zero bytes, the 8-byte timestamp,
            // the 8-byte client challenge, four zero bytes, the serialized target info entries and
            // four closing zero bytes.
            ByteBuffer blob = new BigEndianBuffer();
            blob.WriteUByte(1);
            blob.WriteUByte(1);
            blob.WriteUByte(0);
            blob.WriteUByte(0);
            blob.WriteInt32(0);
            long timestamp = ArrayCopier2.x(); //convert from ms since 1/1/1970 to ms since 1/1/1601
            timestamp += 11644473600000L;
            // Example: an adjusted value of 5 ms becomes 50000 units of 100 ns.
            timestamp *= 10000; //convert from 1 ms resolution to 100ns resolution
            blob.WriteInt64(timestamp);
            blob.WriteBytes(clientChallenge);
            blob.WriteInt32(0);
            // A null list writes no entries, and the closing zero bytes follow directly.
            if (targetInfo != null)
            {
                for (int index = 0; index < targetInfo.GetCount(); index++)
                    blob.WriteBytes(((TokenState)targetInfo.PeekItem(index)).Serialize());
            }
            blob.WriteInt32(0);
            return blob.GetRawArray();
        }

        private static byte[] EncodeString(string value, string charset)
        {
            // Any failure in finding the encoding or encoding the value is rethrown as an
            // OpmlException that names the charset.
            try
            {
                return MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, System.Text.Encoding>(KeyStoreWrapper.GetEncoding<string>(charset, 788, 781), value, 179, 187);
            }
            catch (Exception objEx)
            {
                throw new OpmlException(objEx, 0, "Could not get bytes for charset \"" + charset + "\".");
            }
        }

        private static string DecodeString(byte[] value, string charset)
        {
            try
            {
                return EncodingHelper.s<System.Text.Encoding>(KeyStoreWrapper.GetEncoding<string>(charset, 728, 705), value, 0, value.Length, 243, 196);
            }
            catch (System.Exception ext)
            {
                throw new OpmlException(ext, 0, "Could not get string for charset \"" + charset + "\".");
            }
        }

        /// <summary>
        /// Picks the key without extended session security, by flag priority: the LM key flag wins
        /// over RequestNonNtSessionKey, and with neither flag userSessionKey is returned unchanged.
        /// The LM key case DES-encrypts the first 8 lmResponse bytes twice, under the first 7 LM
        /// hash bytes and under those bytes combined by BufferHelper.hO with four 0xbd bytes, then
        /// combines both 8-byte outputs.
        /// </summary>
        private byte[] CreateLmSessionKey(byte[] userSessionKey, byte[] lmResponse, byte[] serverChallenge)
        {
            Byte[] sessionKey = null;
            Byte[] lmHash = CreateLmHash(state.u);

            if ((negotiatedFlags & NegotiateLmKey) == NegotiateLmKey)
            {
                Byte[] keyPart = BufferHelper.F(lmHash, 0, 7);
                Byte[] response = BufferHelper.F(lmResponse, 0, 8);

                Byte[] first = new byte[8];
                DesEncrypt(keyPart, response, first, 0);

                Byte[] second = new byte[8];
                DesEncrypt(BufferHelper.hO(keyPart, new byte[] { unchecked((byte)0xbd), unchecked((byte)0xbd), unchecked((byte)0xbd), unchecked((byte)0xbd) }), response, second, 0);

                sessionKey = BufferHelper.hO(first, second);
            }
            else if ((negotiatedFlags & RequestNonNtSessionKey) == RequestNonNtSessionKey)
            {
                Byte[] keyPart = BufferHelper.F(lmHash, 0, 7);
                sessionKey = BufferHelper.hO(keyPart, new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });
            }
            else
                sessionKey = userSessionKey;

            return sessionKey;
        }

        private byte[] CreateSigningKey(byte[] sessionKey, string side)
        {
            byte[] signingKey;

            // A null session key gives null, and so does a negotiation without extended session
            // security; only with it is a key made, as MD5 over the session key combined with the
            // client or server signing constant.
            if (sessionKey == null)
                signingKey = null;
            else
            {
                if ((negotiatedFlags & NegotiateExtendedSessionSecurity) == NegotiateExtendedSessionSecurity)
                {
                    // side is normalized and compared with "CLIENT"; any other value selects the
                    // server constant.
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(side, 46, 120), "CLIENT", 547, 606))
                        signingKey = Md5(BufferHelper.hO(sessionKey, BufferHelper.Ux(ClientSigningMagic)));
                    else
                        signingKey = Md5(BufferHelper.hO(sessionKey, BufferHelper.Ux(ServerSigningMagic)));
                }
                else
                    signingKey = null;
            }
            return signingKey;
        }

        private byte[] CreateSealingKey(byte[] sessionKey, string side)
        {
            if (sessionKey == null)
                return null;

            byte[] sealingKey;
            // With extended session security, the session key is cut by strength (all of it for
            // 128-bit, its first 7 bytes for 56-bit, otherwise its first 5) and hashed with MD5
            // together with the client or server sealing constant.
            if ((negotiatedFlags & NegotiateExtendedSessionSecurity) == NegotiateExtendedSessionSecurity)
            {
                Byte[] key;
                // In the Negotiate56 tests below, the int flags and the uint constant are compared
                // as long; bit 31 sign-extends but stays set, so the test still holds when the
                // flag is present.
                if ((negotiatedFlags & Negotiate128) == Negotiate128)
                    key = sessionKey;
                else if ((negotiatedFlags & Negotiate56) == Negotiate56)
                    key = BufferHelper.F(sessionKey, 0, 7);
                else
                    key = BufferHelper.F(sessionKey, 0, 5);

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(side, 981, 899), "CLIENT", 276, 361))
                    sealingKey = Md5(BufferHelper.hO(key, BufferHelper.Ux(ClientSealingMagic)));
                else
                    sealingKey = Md5(BufferHelper.hO(key, BufferHelper.Ux(ServerSealingMagic)));
            }
            else
            {
                // Without extended session security, side is ignored and both sides get the same
                // key: the first 8 session key bytes, with the 56-bit case overwriting the last
                // byte and the other case overwriting bytes 5 to 7 with the constants shown.
                if ((negotiatedFlags & Negotiate56) == Negotiate56)
                {
                    sealingKey = BufferHelper.F(sessionKey, 0, 8);
                    sealingKey[sealingKey.Length - 1] = (byte) 0xa0;
                }
                else
                {
                    sealingKey = BufferHelper.F(sessionKey, 0, 8);
                    sealingKey[5] = (byte) 0xe5;
                    sealingKey[6] = 0x38;
                    sealingKey[7] = (byte) 0xb0;
                }
            }

            return sealingKey;
        }

        /// <summary>
        /// Both hash helpers rethrow a CryptographicException as an OpmlException that names the
        /// algorithm.
        /// </summary>
        private static byte[] Md4(byte[] data)
        {
            byte[] hash;
            try
            {
                hash = ConnectionOptions6.V<HashAlgorithm>(new Md4Hash(), data, '\u033C', '\u0317');
            }
            catch (CryptographicException cex)
            {
                throw new OpmlException(cex, 0, "Could not create MD4 hash.");
            }
            return hash;
        }

        private static byte[] Md5(byte[] data)
        {
            byte[] hash;
            try
            {
                hash = ConnectionOptions6.V<HashAlgorithm>(new Md5Hash(), data, 'd', 'O');
            }
            catch (CryptographicException cex)
            {
                throw new OpmlException(cex, 0, "Could not create MD5 hash.");
            }

            return hash;
        }

        /// <summary>
        /// Runs count bytes of data from offset through one TransformFinalBlock call under key; any
        /// failure is rethrown as an OpmlException.
        /// </summary>
        private byte[] Rc4Transform(byte[] key, byte[] data, int offset, int count)
        {
            try
            {
                RandomMasker rc4 = new RandomMasker();
                rc4.SetKey(key);

                ICryptoTransform transform = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(rc4, '\u028C', '\u02A9');
                return transform.TransformFinalBlock(data, offset, count);
            }
            catch (Exception ext)
            {
                throw new OpmlException(ext);
            }
        }

        /// <summary>
        /// Spreads the 56 bits of a 7-byte key over 8 bytes, seven bits each in the high positions,
        /// then sets the low bit so every byte holds an odd number of ones. Example: key[0] = 0xFF
        /// gives d[0] = 0xFE, whose seven ones are already odd, so it stays 0xFE; a byte that
        /// shifts to 0x00 becomes 0x01.
        /// </summary>
        private static byte[] ExpandDesKey(byte[] key)
        {
            byte[] d = new byte[8];
            d[0] = (Byte)(key[0] & 0xfe);
            d[1] = (Byte)((key[0] << 7 | (key[1] & 0xff) >> 1) & 0xfe);
            d[2] = (Byte)((key[1] << 6 | (key[2] & 0xff) >> 2) & 0xfe);
            d[3] = (Byte)((key[2] << 5 | (key[3] & 0xff) >> 3) & 0xfe);
            d[4] = (Byte)((key[3] << 4 | (key[4] & 0xff) >> 4) & 0xfe);
            d[5] = (Byte)((key[4] << 3 | (key[5] & 0xff) >> 5) & 0xfe);
            d[6] = (Byte)((key[5] << 2 | (key[6] & 0xff) >> 6) & 0xfe);
            d[7] = (Byte)(key[6] << 1 & 0xfe);

            for (int i = 0; i < d.Length; i++)
            {
                byte b = d[i];
                // The XOR of bits 7 to 1 is 1 when they hold an odd count of ones; only an even
                // count gets the low bit set.
                if (((b >> 7 ^ b >> 6 ^ b >> 5 ^ b >> 4 ^ b >> 3 ^ b >> 2 ^ b >> 1) & 0x1) == 0)
                    d[i] |= 0x1;
            }

            return d;
        }

        /// <summary>
        /// Encrypts exactly one 8-byte block of data from index 0 into output at outputOffset, in
        /// ECB mode with no padding. Weak and semi-weak keys produce eight zero bytes instead of
        /// calling the cipher.
        /// </summary>
        private static void DesEncrypt(byte[] key, byte[] data, byte[] output, int outputOffset)
        {
            if (WeakKeyDesAlgorithm.IsSemiWeakKey(key) || WeakKeyDesAlgorithm.IsWeakKey(key))
            {
                for (int i = outputOffset; i < outputOffset + 8; i++)
                    output[i] = 0;
            }
            else
            {
                try
                {
                    BlowfishRounds des = new BlowfishRounds();
                    CryptoHelper.SetPadding(des, PaddingMode.None);
                    CryptoHelper.SetCipherMode(des, CipherMode.ECB);
                    CryptoHelper.SetKey(des, key);

                    CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(des, '\u02DB', '\u02FE').TransformBlock(data, 0, 8, output, outputOffset);
                }
                catch (System.Exception ext)
                {
                    throw new OpmlException(ext, 0, "Could not DES-encrypt data.");
                }
            }
        }

        /// <summary>
        /// Splits a hash of at least 16 bytes into three 7-byte DES keys (bytes 0 to 6, bytes 7 to
        /// 13, and bytes 14 and 15 followed by five zeros) and encrypts the same 8-byte challenge
        /// under each, giving 8 + 8 + 8 = 24 bytes.
        /// </summary>
        private static byte[] CreateDesResponse(byte[] hash, byte[] challenge)
        {
            byte[] b = new byte[24];
            byte[] keyPart1 = BufferHelper.F(hash, 0, 7);
            byte[] keyPart2 = BufferHelper.F(hash, 7, 7);
            byte[] keyPart3 = new byte[7];

            keyPart3[0] = hash[14];
            keyPart3[1] = hash[15];

            DesEncrypt(ExpandDesKey(keyPart1), challenge, b, 0);
            DesEncrypt(ExpandDesKey(keyPart2), challenge, b, 8);
            DesEncrypt(ExpandDesKey(keyPart3), challenge, b, 16);
            return b;
        }

        private static string NormalizeWorkstation(string hostName)
        {
            return MelmeTro.unauth_rst.NormalizeName<string>(hostName, 379, 301);
        }

        /// <summary>
        /// The NT hash is MD4 over the stored password encoded as UTF-16.
        /// </summary>
        private byte[] CreateNtHash()
        {
            return Md4(EncodeString(state.u, UnicodeCharset));
        }

        /// <summary>
        /// Normalizes the password, encodes it as US-ASCII and splits the first 14 bytes into two
        /// 7-byte halves padded with zeros; bytes past 14 are ignored. Each half, expanded to a DES
        /// key, encrypts LmMagic into its 8 of the 16 result bytes. Example: 10 bytes fill the
        /// first half with bytes 0 to 6 and the second with bytes 7 to 9 plus four zeros.
        /// </summary>
        private static byte[] CreateLmHash(string password)
        { //LM hash

            byte[] passwordBytes;
            byte[] firstHalf;
            byte[] lmHash;
            byte[] secondHalf;
            int index, limit;

            passwordBytes = EncodeString(MelmeTro.unauth_rst.NormalizeName<string>(password, 939, 1021), "US-ASCII");
            firstHalf = new byte[7];
            secondHalf = new byte[7];
            index = 0;
            // index carries over between the loops, so the second copy starts at 7 even for a
            // short password; with 3 bytes, the second copy loop is skipped and only zeros follow.
            limit = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(7, passwordBytes.Length, 593, 'ɭ');
            while (index < limit)
            {
                firstHalf[index] = passwordBytes[index];
                index++;
            }

            while (index < 7)
            {
                firstHalf[index] = 0;
                index++;
            }

            limit = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(14, passwordBytes.Length, 275, 'į');
            while (index < limit)
            {
                secondHalf[index - 7] = passwordBytes[index];
                index++;
            }

            while (index < 14)
            {
                secondHalf[index - 7] = 0;
                index++;
            }

            lmHash = new byte[16];
            DesEncrypt(ExpandDesKey(firstHalf), LmMagic, lmHash, 0);
            DesEncrypt(ExpandDesKey(secondHalf), LmMagic, lmHash, 8);

            return lmHash;
        }

        /// <summary>
        /// HMAC-MD5 of data under key, giving 16 bytes; the argument order is data first, key
        /// second.
        /// </summary>
        private static byte[] HmacMd5Hash(byte[] data, byte[] key)
        { //HMAC-MD5
            try {
                HmacMd5 hmac = new HmacMd5(key);
                return ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hmac, data, 138, 128);
            }
            catch (CryptographicException cex) {
                throw new OpmlException(cex);
            }
        }

        /// <summary>
        /// Returns the HMAC-MD5 proof over serverChallenge followed by blob, with the blob placed
        /// after the proof. Example: an 8-byte client challenge as the blob yields 16 + 8 = 24
        /// bytes, the LMv2 response.
        /// </summary>
        private static byte[] CreateNtlmV2Response(byte[] hash, byte[] blob, byte[] serverChallenge)
        {
            byte[] combined1 = new byte[serverChallenge.Length + blob.Length];
            ArrayCopier2.CopyArray(serverChallenge, 0, combined1, 0, serverChallenge.Length);
            ArrayCopier2.CopyArray(blob, 0, combined1, serverChallenge.Length, blob.Length);

            Byte[] proof = HmacMd5Hash(combined1, hash);

            Byte[] combined2 = new byte[proof.Length + blob.Length];
            ArrayCopier2.CopyArray(proof, 0, combined2, 0, proof.Length);
            ArrayCopier2.CopyArray(blob, 0, combined2, proof.Length, blob.Length);

            return combined2;
        }

        private static string ToHex(byte[] data)
        { //convert bytes to hex string
            // Null input is handled the same way as empty input.
            if (data == null || data.Length == 0)
                return "";

            return BufferHelper.Us(BufferHelper.h(data, false));
        }

        //utility methods - log
        internal static void LogToken(byte[] token, TextBuilder2 log)
        {
            // A null log turns logging into a no-op; an empty token logs a note and returns before
            // the raw data line.
            if (log == null)
                return;

            if (token == null || token.Length == 0)
            {
                log.Append("Token is empty.").Append("\r\n");
                return;
            }

            // Tokens are classified in order: the NTLM test comes first, then a first byte with
            // bits 0x60 set is parsed as GSS-API, and anything else only gets its hex dump. Parse
            // errors in either parser are logged instead of being thrown.
            if (ByteBuilder.StartsWith(token, BufferHelper.Ux(""))) { //NTLM
                log.Append("Found NTLM token:").Append("\r\n");
                log.Append("\tLength: ").Append((object)token.Length).Append("\r\n");
                try
                {
                    ByteBuffer message = new BigEndianBuffer(token);

                    // The header is read in the order the builders write it; each branch then
                    // reads only the fields of its own message type.
                    string signature = message.ReadString();
                    int messageType = message.ReadInt32();

                    int flags;
                    string charset;

                    log.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("\tNTLMSSP Signature: ", signature, 490, 'Ǔ')).Append("\r\n");
                    if (messageType == ChallengeMessage)
                    { //challenge
                        log.Append("\tNTLM Message Type: Challenge").Append("\r\n");
                        int targetNameLength = message.ReadInt16();
                        int targetNameMaxLength = message.ReadInt16();
                        int targetNameOffset = message.ReadInt32();
                        flags = message.ReadInt32();
                        log.Append("\tFlags: ").Append(BufferHelper.Uq(flags)).Append("\r\n");
                        // The target name charset follows the Unicode flag and defaults to ASCII.
                        charset = AsciiCharset;
                        if ((flags & NegotiateUnicode) == NegotiateUnicode)
                            charset = UnicodeCharset;
                        LogString("Target Name: ", message, targetNameOffset, targetNameLength, targetNameMaxLength, charset, log);

                        Byte[] serverChallenge = message.ReadBytes(8);
                        log.Append("\tChallenge: ").Append(BufferHelper.Us(TextCodec2.EncodeBase64Bytes(serverChallenge, true))).Append("\r\n");
                        // In the log, the 8 bytes after the challenge are read only when Reserved7
                        // is set.
                        if ((flags & Reserved7) == Reserved7)
                        {
                            Byte[] reserved = message.ReadBytes(8);
                            log.Append("\tReserved: ").Append(BufferHelper.Us(TextCodec2.EncodeBase64Bytes(reserved, true))).Append("\r\n");
                        }

                        if ((flags & NegotiateTargetInfo) == NegotiateTargetInfo)
                        {
                            int targetInfoLength = message.ReadInt16();
                            int targetInfoMaxLength = message.ReadInt16();
                            int targetInfoOffset = message.ReadInt32();
                            if (targetInfoLength > 0)
                            {
                                // The target info slice uses the smaller of length and maximum
                                // length, and each entry is labelled by name for kinds 1 to 4 and
                                // 7, or by number otherwise.
                                Byte[] targetInfo = message.GetBytes(targetInfoOffset, targetInfoLength < targetInfoMaxLength ? targetInfoLength : targetInfoMaxLength);
                                log.Append("\tTarget Information: ");
                                ByteBuffer targetInfoMessage = new BigEndianBuffer(targetInfo);
                                TokenState item = new TokenState(targetInfoMessage);
                                while (item.Kind != 0)
                                { //EOL
                                    log.Append("Type: ");
                                    switch (item.Kind)
                                    {
                                        case 1:
                                            log.Append("1 (Server name)"); break;
                                        case 2:
                                            log.Append("2 (Domain name)"); break;
                                        case 3:
                                            log.Append("3 (DNS server name)"); break;
                                        case 4:
                                            log.Append("4 (DNS domain name)"); break;
                                        case 7:
                                            log.Append("7 (Timestamp)"); break;
                                        default:
                                            log.Append((object)item.Kind); break;
                                    }

                                    IEnumerable<char> data;

                                    data = BufferHelper.hT(item.Payload, UnicodeCharset);
                                    // Kind 7 entries are shown as a time: after 4 bytes of the
                                    // serialized entry are skipped, the 100 ns count is divided by
                                    // 10000 and shifted back by the same offset CreateNtlmV2Blob
                                    // adds.
                                    if (item.Kind == 7)
                                    {
                                        ByteBuffer timestampBuffer = new BigEndianBuffer(item.Serialize());
                                        timestampBuffer.ReadBytes(4);
                                        long milliseconds = timestampBuffer.ReadInt64() / 10000;
                                        milliseconds -= 11644473600000L;
                                        DateValue date = new DateValue(milliseconds);
                                        data = ValueHelper2.ConvertToString<object>(date, '\u02BC', 671);
                                    }
                                    log.Append(", Data: ").Append((string)data);
                                    log.Append("\t");
                                    item = new TokenState(targetInfoMessage);
                                }

                                log.Append("\r\n");
                            }
                        }

                        if ((flags & NegotiateVersion) == NegotiateVersion)
                            LogVersion(message, log);
                    }
                    else if (messageType == NegotiateMessage)
                    { //negotiate
                        log.Append("\tNTLM Message Type: Negotiate").Append("\r\n");
                        flags = message.ReadInt32();
                        log.Append("\tFlags: ").Append(BufferHelper.Uq(flags)).Append("\r\n");

                        // More than 16 written bytes means the domain and workstation headers are
                        // present.
                        if (message.GetWrittenLength() > 16)
                        { //supplied domain
                            int domainLength = message.ReadInt16();
                            int domainMaxLength = message.ReadInt16();
                            int domainOffset = message.ReadInt32();

                            int minOffset = domainOffset;
                            int workstationLength = message.ReadInt16();
                            int workstationMaxLength = message.ReadInt16();
                            int workstationOffset = message.ReadInt32();

                            if (minOffset > workstationOffset)
                                minOffset = workstationOffset;

                            // A version block is taken to sit between the headers and the first
                            // payload, so it is read when the position is still before the
                            // smallest offset, or when that offset is zero or less but bytes
                            // remain.
                            if (message.GetPosition() < minOffset || (minOffset <= 0 && message.GetRemaining() > 0))
                                LogVersion(message, log);

                            // Negotiate strings are decoded as ASCII, matching
                            // CreateNegotiateMessage.
                            LogString("Supplied Domain", message, domainOffset, domainLength, domainMaxLength, AsciiCharset, log);
                            LogString("Supplied Workstation", message, workstationOffset, workstationLength, workstationMaxLength, AsciiCharset, log);
                        }
                    }
                    else if (messageType == AuthenticateMessage)
                    { //authenticate
                        log.Append("\tNTLM Message Type: Authenticate").Append("\r\n");
                        int lmLength = message.ReadInt16();
                        int lmMaxLength = message.ReadInt16();
                        int lmOffset = message.ReadInt32();
                        // minOffset tracks where the first payload starts; header bytes before it
                        // hold the optional session key header, flags and version.
                        int minOffset = lmOffset;
                        int ntLength = message.ReadInt16();
                        int ntMaxLength = message.ReadInt16();
                        int ntOffset = message.ReadInt32();
                        if (minOffset > ntOffset) minOffset = ntOffset;
                        int domainLength = message.ReadInt16();
                        int domainMaxLength = message.ReadInt16();
                        int domainOffset = message.ReadInt32();
                        if (minOffset > domainOffset) minOffset = domainOffset;
                        int userLength = message.ReadInt16();
                        int userMaxLength = message.ReadInt16();
                        int userOffset = message.ReadInt32();
                        if (minOffset > userOffset) minOffset = userOffset;
                        int workstationLength = message.ReadInt16();
                        int workstationMaxLength = message.ReadInt16();
                        int workstationOffset = message.ReadInt32();
                        if (minOffset > workstationOffset) minOffset = workstationOffset;
                        int keyLength = 0;
                        int keyMaxLength = 0;
                        int keyOffset = 0;
                        // Without that optional header, the flags stay 0, so the strings are
                        // decoded as ASCII.
                        flags = 0;
                        if (message.GetPosition() < minOffset || (minOffset <= 0 && message.GetRemaining() > 0))
                        {
                            keyLength = message.ReadInt16();
                            keyMaxLength = message.ReadInt16();
                            keyOffset = message.ReadInt32();
                            flags = message.ReadInt32();
                            log.Append("\tFlags: ").Append(BufferHelper.Uq(flags)).Append("\r\n");
                            if (message.GetPosition() < minOffset || (minOffset <= 0 && message.GetRemaining() > 0))
                                LogVersion(message, log);
                        }

                        charset = AsciiCharset;
                        if ((flags & NegotiateUnicode) == NegotiateUnicode)
                            charset = UnicodeCharset;
                        LogString("Domain Name", message, domainOffset, domainLength, domainMaxLength, charset, log);
                        LogString("User", message, userOffset, userLength, userMaxLength, charset, log);
                        LogString("Workstation", message, workstationOffset, workstationLength, workstationMaxLength, charset, log);

                        // Responses and the session key are logged through LogBytes instead of
                        // being decoded as text.
                        LogBytes("LM/LMv2 Response", message, lmOffset, lmLength, lmMaxLength, log);
                        LogBytes("NTLM/NTLMv2 Response", message, ntOffset, ntLength, ntMaxLength, log);
                        LogBytes("Session Key", message, keyOffset, keyLength, keyMaxLength, log);
                    }
                }
                catch (System.Exception ext)
                {
                    log.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Log token error: ", OpmlException.GetErrorText(ext), 204, 'õ')).Append("\r\n");
                }
            }
            else if ((token[0] & 0x60) == 0x60)
            { //GSS-API
                log.Append("Found GSS-API token:").Append("\r\n");
                try
                {
                    BerCodec reader = new BerCodec(token);
                    reader.TrimToContent();

                    // The first OID decides the path: the SPNEGO OID leads into the token walk,
                    // and any other OID is only reported.
                    Object oid = reader.ReadTaggedOidString();
                    log.Append("\tOID: ").Append(oid as string).Append("\r\n");

                    if (oid is string && MelmeTro.unauth_rst.StringsEqual<string, string>(oid as string, "1.3.6.1.5.5.2", 24, 101))
                    {
                        log.Append("\tFound SPNEGO token. ");
                        reader = reader.CloneReader();

                        // Tag 0xa0 marks NegTokenInit and 0xa1 NegTokenTarg; only NegTokenInit is
                        // walked further.
                        if (reader.GetIdentifier() == 0xa0)
                        {
                            log.Append("Init token (NegTokenInit):").Append("\r\n");
                            reader = reader.CloneReader();

                            while (!reader.IsAtEnd())
                            {
                                BerCodec element = reader.CloneReader();
                                // Inside NegTokenInit, 0xa0 holds the mechanism type list and 0xa2
                                // the mechanism token; other tags are passed over without logging.
                                if (element.GetIdentifier() == 0xa0)
                                {
                                    log.Append("\t\tFound mech types: ").Append("\r\n");
                                    element = element.CloneReader();
                                    while (!element.IsAtEnd())
                                        log.Append("\t\t\t").Append(element.ReadTaggedOidString()).Append("\r\n");
                                }
                                else if (element.GetIdentifier() == 0xa2)
                                {
                                    byte[] mechToken = element.ReadContent();
                                    log.Append("\t\tFound mech token, length is ").Append((object)mechToken.Length).Append(".");
                                    // A mech token whose first byte has bits 0x60 set is opened as
                                    // GSS-API, and the Kerberos OID selects Kerberos decoding.
                                    if (mechToken.Length > 0 && (mechToken[0] & 0x60) == 0x60) //likely GSS-API
                                    {
                                        BerCodec mechReader = new BerCodec(mechToken);
                                        mechReader.TrimToContent();
                                        Object mechOid = mechReader.ReadTaggedOidString();
                                        if (mechOid is string && MelmeTro.unauth_rst.StringsEqual<string, string>(mechOid as string, "1.2.840.113554.1.2.2", 350, 291))
                                        {
                                            log.Append(" Kerberos ");
                                            // Two bytes follow the Kerberos OID; the first selects
                                            // type 1, 2 or 3, and the second is skipped.
                                            int kerberosType = mechReader.ReadByte();
                                            mechReader.ReadByte();
                                            if (kerberosType == 1)
                                            {
                                                log.Append("KRB_AP_REQ token:").Append("\r\n");
                                                LogKerberosToken(mechReader, log, "\t\t\t");
                                            }
                                            else if (kerberosType == 2)
                                            {
                                                log.Append("KRB_AP_REP token:").Append("\r\n");
                                                LogKerberosToken(mechReader, log, "\t\t\t");
                                            }
                                            else if (kerberosType == 3)
                                            {
                                                log.Append("KRB_ERROR token:").Append("\r\n");
                                                LogKerberosToken(mechReader, log, "\t\t\t");
                                            }
                                            else
                                                log.Append("Unknown type(").Append((object)kerberosType).Append(")").Append("\r\n");
                                        }
                                        else
                                            log.Append("\t\tUnknown mech token, OID is ").Append(mechOid as string).Append("\r\n");
                                    }
                                    else
                                        log.Append("\r\n");
                                }
                            }
                        }
                        else if (reader.GetIdentifier() == 0xa1)
                            log.Append("Response token (NegTokenTarg).").Append("\r\n");
                        else
                            log.Append("Unknown token type (").Append((object)reader.GetIdentifier()).Append(").").Append("\r\n");
                    }
                    else
                        log.Append("Unknown token OID.");
                }
                catch (Exception ext)
                {
                    log.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Log token error: ", OpmlException.GetErrorText(ext), 567, 'Ȏ')).Append("\r\n");
                }
            }
            else
                log.Append("Unknown token type.").Append("\r\n");

            // Every non-empty token ends with its full hex dump, whichever branch ran.
            log.Append("\tRaw Data: ").Append(ToHex(token)).Append("\r\n");
        }

        /// <summary>
        /// Consumes 8 bytes in WriteVersion's layout and advances message past them.
        /// </summary>
        private static void LogVersion(ByteBuffer message, TextBuilder2 log)
        {
            log.Append("\tOS Version: Version ");
            log.Append(message.ReadByte());
            log.Append('.');
            log.Append(message.ReadByte());
            log.Append(" (Build ");
            log.Append((object)message.ReadInt16());
            log.Append("); ");
            message.ReadBytes(3);
            log.Append("NTLM Current Revision ");
            log.Append(message.ReadByte());
            log.Append("\r\n");
        }

        /// <summary>
        /// Nothing is logged for a length of zero or less; otherwise the smaller of length and
        /// maximum length is read at offset and decoded with charset, and a decoding failure
        /// surfaces as an OpmlException that LogToken catches.
        /// </summary>
        private static void LogString(string label, ByteBuffer message, int offset, int length, int maxLength, string charset, TextBuilder2 log)
        {
            if (length > 0) {
                Byte[] value = message.GetBytes(offset, length < maxLength ? length : maxLength);
                log.Append(MessageFormatter.y<string, string, string>("\t", label, ": ", 'þ', 210)).Append(DecodeString(value, charset)).Append("\r\n");
            }
        }

        /// <summary>
        /// Uses the same bounds as LogString, but formats the bytes instead of decoding them.
        /// </summary>
        private static void LogBytes(string label, ByteBuffer message, int offset, int length, int maxLength, TextBuilder2 log)
        {
            if (length > 0) {
                byte[] value = message.GetBytes(offset, length < maxLength ? length : maxLength);
                log.Append(MessageFormatter.y<string, string, string>("\t", label, ": ", '5', 25)).Append(BufferHelper.Us(BufferHelper.r(8, value, true))).Append("\r\n");
            }
        }

        /// <summary>
        /// Takes successive elements with CloneReader: version, message type, options, the ticket
        /// with its version, realm and principal names, then the authenticator's encryption type. A
        /// null reader or log does nothing, and a null indent becomes empty. Message types 14 and
        /// 30 are named; any other is printed as a number.
        /// </summary>
        private static void LogKerberosToken(BerCodec reader, TextBuilder2 log, string indent)
        {
            if (reader == null || log == null)
                return;
            else if (indent == null)
                indent = "";

            reader = reader.CloneReader();
            reader.TrimToContent();

            BerCodec field = reader.CloneReader();
            log.Append(indent).Append("Pvno : ").Append((object)field.ReadIntValue()).Append("\r\n");
            field = reader.CloneReader();
            int messageType = field.ReadIntValue();
            log.Append(indent).Append("NSG Type : ");
            if (messageType == 14)
            { //AP_REQ
                log.Append("AP-REQ (14)").Append("\r\n");
                field = reader.CloneReader();
                log.Append(indent).Append("APOptions: ");
                byte[] options = field.ReadContent();
                // The two option bits are tested on the fourth byte from the end, with
                // NegotiateDatagram and NegotiateSeal serving only as the masks 0x40 and 0x20;
                // fewer than 4 bytes logs Unknown.
                if (options != null && options.Length >= 4)
                {
                    log.Append("use-session-key(").Append(((options[options.Length - 4] & NegotiateDatagram) == NegotiateDatagram) ? "1" : "0").Append(") ");
                    log.Append("mutual-required(").Append(((options[options.Length - 4] & NegotiateSeal) == NegotiateSeal) ? "1" : "0").Append(") ");
                    log.Append(BufferHelper.Us(BufferHelper.r(8, options, true))).Append("\r\n");
                }
                else
                    log.Append("Unknown").Append("\r\n");

                field = reader.CloneReader();
                BerCodec ticket = field.CloneReader();
                ticket.TrimToContent();
                field = ticket.CloneReader();
                log.Append(indent).Append("Ticket: ").Append("\r\n");
                log.Append(indent).Append("\tTkt-vno: ").Append((object)field.ReadIntValue()).Append("\r\n");
                field = ticket.CloneReader();
                log.Append(indent).Append("\tRealm: ").Append(BufferHelper.UI(field.ReadContent())).Append("\r\n");
                field = ticket.CloneReader();
                field.TrimToContent();
                log.Append(indent).Append("\tPrincipal Name: type(").Append((object)field.CloneReader().ReadIntValue()).Append(")").Append("\r\n");
                field = field.CloneReader();
                field.TrimToContent();
                while (!field.IsAtEnd())
                    log.Append(indent).Append("\t\tName: ").Append(BufferHelper.UI(field.ReadContent())).Append("\r\n");

                field = reader.CloneReader();
                field = field.CloneReader();
                field.TrimToContent();
                log.Append(indent).Append("Authenticator Encryption Type: ").Append((object)field.ReadIntValue()).Append("\r\n");
            }
            else if (messageType == 30) //KRB_ERROR
                log.Append("KRB-ERROR (30)").Append("\r\n");
            else
                log.Append("Unknown (").Append((object)messageType).Append(")").Append("\r\n");
        }

        //member vars - constant
        private static string ClientSigningMagic = "session key to client-to-server signing key magic constant\0";
        /// <summary>
        /// Each constant ends with an explicit \0, which is part of the string passed to
        /// BufferHelper.Ux for the key hash.
        /// </summary>
        private static string ClientSealingMagic = "session key to client-to-server sealing key magic constant\0";
        private static string ServerSigningMagic = "session key to server-to-client signing key magic constant\0";
        private static string ServerSealingMagic = "session key to server-to-client sealing key magic constant\0";
        /// <summary>
        /// Bit 31 does not fit a positive int, so it is held as a uint and cast where the int flags
        /// are built.
        /// </summary>
        private static uint Negotiate56 = 0x80000000;
        /// <summary>
        /// Version fields written by WriteVersion; the build is written as 16 bits.
        /// </summary>
        private static byte VersionMajor = 0x00;
        private static byte VersionMinor = 0x00;
        private static int VersionBuild = 0x000000;
        private static int NtlmRevision = 0x0f;
        /// <summary>
        /// A fixed 8-byte plaintext that CreateLmHash encrypts under each password half.
        /// </summary>
        private static byte[] LmMagic = new byte[] { 0x4B, 0x47, 0x53, 0x21, 0x40, 0x23, 0x24, 0x25 };

        //Kerberos OID
        private static Byte[] KerberosOid = new byte[]{0x2a,(byte)0x86,0x48,(byte)0x86,(byte)0xf7
        		,0x12,0x01,0x02,0x02};
    }
}
