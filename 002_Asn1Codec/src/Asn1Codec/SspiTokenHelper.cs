/*
 * Works with SSPI security handles that callers hold as plain objects. Each public helper casts
 * its object arguments to SecHandle and passes them to a native-call helper. Where callers pass
 * handles by ref, the helper writes the updated handles back to them. GetAuthenticationToken logs
 * its parameters and tokens to a TextBuilder2, gets the next token, looks up the system user and
 * only then stores the new credential and context handles. TokenState and TokenPacket write their
 * fields, with a length before each byte array, through BigEndianBuffer.
 */
namespace Asn1Codec {
    using System;
    using System.Linq;
    using System.Web;
    using System.Security;
    using System.Security.AccessControl;
    using System.Security.Principal;

    using nsoftware.Sys.Internal.Public;

    internal sealed class SspiTokenHelper 
    {
        /// <summary>
        /// Both objects are cast to SecHandle, so any other type throws. After the native call the
        /// locals are assigned back to the ref arguments, so the caller holds whatever handles the
        /// call left.
        /// </summary>
        public static void UpdateSecHandles(ref Object credentials, ref Object context) 
        {
         nsoftware.Sys.Internal.Public.SecHandle   credentialsHandle = (SecHandle)credentials;
         nsoftware.Sys.Internal.Public.SecHandle   contextHandle = (SecHandle)context;
            SspiNativeMethods.l(ref credentialsHandle, ref contextHandle, 423, 396);
    credentials = credentialsHandle;
      context = contextHandle;
        }
        /// <summary>
        /// Tries the name from the context handle first. If BufferHelper reports it null or empty,
        /// the credentials object is given to GetContextUserName and that result is returned as it
        /// is, even if empty.
        /// </summary>
        public static String GetUserName(Object context, Object credentials) {
         System.IComparable<String>   userName = GetHandleUserName(context);
    if (BufferHelper.IsNullOrEmpty(userName as string))
         {
            userName = GetContextUserName(credentials);
        }
            return (String)userName;
        }
        /// <summary>
        /// The finally block writes the closing log line even when token generation throws.
        /// Credentials and securityContext are only reassigned after a successful call, so on an
        /// exception the caller keeps its old handles.
        /// </summary>
        public static byte[] GetAuthenticationToken(String authScheme, String remoteHost, String user, String domain,
         String password, byte[] inputToken, bool serverSide, ref Object credentials, ref Object securityContext, Object schannelContext, 
            bool extendedProtection, int flags, TextBuilder2 log) {

            log.Append("Getting authentication token (System SSPI).").Append("\r\n");
            try {
                log.Append("Parameters:").Append("\r\n");
                log.Append("\tauth=\"").Append(authScheme
             ).Append("\", remote host=\"").Append(remoteHost).Append("\"");

                log.Append(", user=\"").Append(user).Append("\", domain=\"").Append(domain).Append("\"");

                // The password text itself is not appended. Only the value MeasureStringLength
                // derives from it goes into the log.
                log.Append(", password(len)=\"");
                if (password == null)
                    log.Append("null");
                else {
                    log.Append(ColumnVisitor.ConcatToString<object, object>("", (object)ValueHelper.MeasureStringLength<string>(password, 502, 483), 415, 467));
                }
                log.Append("\"");

                log.Append(", server side=\"").Append((object)serverSide
            ).Append("\", credentials=\"");
                // A null handle is logged as the word null. Any other handle is formatted by
                // ConvertToString.
                if (credentials == null)
                    log.Append("null");
                else
                    log.Append(ValueHelper2.ConvertToString<object>(credentials, 'h', 75));
                log.Append("\"");
                log.Append(", security context=\"");
                if (securityContext == null)
                    log.Append("null");
                else
                    log.Append(ValueHelper2.ConvertToString<object>(securityContext, '\u021E', 573));
                log.Append("\", schannel context=\"");
                if (schannelContext == null)
                    log.Append("null");
                else
                    log.Append(ValueHelper2.ConvertToString<object>(schannelContext, '\u000B', 40));
                log.Append("\"");
                log.Append(", extended protection=\"").Append((object)extendedProtection
                ).Append("\", flags=\"").Append((object)flags).Append("\"").Append("\r\n");
                // A first call with a null or empty input token skips this entry.
                if (inputToken != null && inputToken.Length > 0) {
                    log.Append("Input token - ");
                    NtlmAuthenticator.LogToken(inputToken, log);
                }
         nsoftware.Sys.Internal.Public.SecHandle    credentialsHandle = (SecHandle)credentials;
         nsoftware.Sys.Internal.Public.SecHandle    contextHandle = (SecHandle)securityContext;
         nsoftware.Sys.Internal.Public.SecHandle    schannelHandle = (SecHandle)schannelContext;
             // Credential and context handles go by ref and are written back below.
             // schannelContext is a by-value parameter, so any change to schannelHandle stays in
             // this method.
             Array token = BlowfishEncryptor.ComputeAuthToken(authScheme, remoteHost, user, domain, password, inputToken, serverSide,
               ref credentialsHandle, ref contextHandle, ref schannelHandle, extendedProtection, flags, 840, 792);
                if (token != null && (token as byte[]).Length > 0) {
                    log.Append("Generated token - ");
                    NtlmAuthenticator.LogToken(token as byte[], log);
                }
         // Uses the handles as ComputeAuthToken left them. The name is logged only when non-empty.
         System.IComparable<String>  systemUser  = GetUserName(contextHandle, credentialsHandle);
                if (!BufferHelper.IsNullOrEmpty(systemUser as string))
                    log.Append("\tSystem User: ").Append(systemUser as string).Append("\r\n");
                credentials = credentialsHandle;
                securityContext = contextHandle;
                return token as byte[];
            } finally {
                log.Append("Finished getting authentication token (System SSPI).").Append("\r\n");
            }
        }
        /// <summary>
        /// The encrypted flag is passed by ref to the helper, so the caller sees the value the
        /// helper leaves in it.
        /// </summary>
        public static byte[] UnwrapData(Object context, byte[] data, int count, ref bool encrypted) {
         Object      handle = (SecHandle)context;
         return SspiUnwrapper.X((SecHandle)handle, data, count, ref encrypted, 994, 907);

        }
        /// <summary>
        /// The encrypt flag, data and count go unchanged to EncryptMessage, whose array is returned
        /// directly.
        /// </summary>
        public static byte[] EncryptData(Object context, bool encrypt, byte[] data, int count) {
         object handle = (SecHandle)context;
         return EncryptedMessageElement.EncryptMessage((SecHandle)handle, encrypt, data, count, 219, 155);
        }
        public static string GetHandleUserName(Object context) {
         Object               handle = (SecHandle)context;
         return SspiNameResolver.F((SecHandle)handle, '\u0367', 787);
        }
        public static String GetContextUserName(Object context) {
         Object  handle = (SecHandle)context;
         return SspiIdentityResolver.n(handle as SecHandle, '\u01CA', 461);
        }
    }

    /// <summary>
    /// Kind and payload laid out as two 16-bit fields and then the bytes. For example, Kind 5 with
    /// a two-byte payload serializes to six bytes: the kind, the length 2, then the payload.
    /// </summary>
    internal sealed class TokenState {
        public const int StatusNone = 0;
        public const int StatusOpen = 1;
        public const int StatusActive = 2;
        public const int hot = 3;
        public const int StatusPaused = 4;
        public const int StatusReady = 5;
        public const int StatusBusy = 6;
        public const int StatusIdle = 7;
        public const int StatusClosed = 8;
        public const int StatusQueued = 9;
        public const int StatusTerminated = 10;
        public int Kind = StatusNone;
        public byte[] Payload = Defaults.EmptyBytes;
        /// <summary>
        /// Reads in the same order Serialize writes: kind, length, then exactly that many payload
        /// bytes. Changing one side without the other breaks round trips.
        /// </summary>
        internal TokenState(ByteBuffer reader) {
            this.Kind = reader.ReadInt16();
            int length = reader.ReadInt16();
            Payload = reader.ReadBytes(length);
        }
        public TokenState() { this.Kind = StatusNone; }
        public TokenState(int kind, byte[] payload) {
            this.Kind = kind;
            Payload = payload;
        }
        public byte[] Serialize() {
         ByteBuffer buffer = new BigEndianBuffer();
            ((BigEndianBuffer)buffer).WriteUInt16(this.Kind);
         // A null payload is written as length 0 with no bytes after it. It therefore reads back
         // through ReadBytes(0) rather than as null.
         int length = Payload == null ? 0 : Payload.Length;
            ((BigEndianBuffer)buffer).WriteUInt16(length);
            if (length > 0) {
                ((BigEndianBuffer)buffer).WriteBytes(Payload);
            }
            return ((BigEndianBuffer)buffer).ToArray();
        }
    }
    /// <summary>
    /// Serializes as 32-bit integers and arrays in this order: Flags, token length, token,
    /// SequenceNumber, signature length, signature, nonce length, nonce. For example, Flags 1, a
    /// three-byte token, sequence 7, and null signature and nonce give 4+4+3+4+4+4 = 23 bytes.
    /// </summary>
    internal sealed class TokenPacket {
        public byte[] Token;
        public byte[] Signature;
        public byte[] Nonce;
        public byte[] ToBytes() {
         ByteBuffer buffer = new BigEndianBuffer();
            ((BigEndianBuffer)buffer).WriteInt32(this.Flags);
         int tokenLength = Token == null ? 0 : Token.Length;
            ((BigEndianBuffer)buffer).WriteInt32(tokenLength);
            if (tokenLength > 0) {
                (buffer as BigEndianBuffer).WriteBytes(Token);
            }
            (buffer as BigEndianBuffer).WriteInt32(SequenceNumber);
         // Null and empty arrays are both written as a zero length with nothing after it, so a
         // reader cannot tell them apart.
         int signatureLength = this.Signature == null ? 0 : Signature.Length;
            ((BigEndianBuffer)buffer).WriteInt32(signatureLength);
            if (signatureLength > 0) {
                ((BigEndianBuffer)buffer).WriteBytes(Signature);
            }
         int nonceLength = this.Nonce == null ? 0 : this.Nonce.Length;
            (buffer as BigEndianBuffer).WriteInt32(nonceLength);
            if (nonceLength > 0) {
                (buffer as BigEndianBuffer).WriteBytes(Nonce);
            }
            return (buffer as BigEndianBuffer).ToArray();
        }
        /// <summary>
        /// Declared after ToBytes but written first. SequenceNumber is written between the token
        /// and the signature.
        /// </summary>
        public int Flags = 0;
        public int SequenceNumber = 0;
        public TokenPacket() {
        }
    }
}
