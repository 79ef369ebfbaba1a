using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
    /// <summary>
    /// Helpers that pass SSPI credential and context handles around as boxed objects and unbox them
    /// to SecHandle for each native call.
    /// </summary>
    internal sealed class SspiTokenHelper2
    {
        /// <summary>
        /// Unboxes both handles, passes them by reference to the native call, then boxes them back,
        /// so callers see any change made to either handle.
        /// </summary>
        public static void MarshalHandles(ref object first, ref object second)
        {
            SecHandle secHandle = (SecHandle)first;
            SecHandle secHandle2 = (SecHandle)second;
            SspiNativeMethods.l(ref secHandle, ref secHandle2, 248, 211);
            first = secHandle;
            second = secHandle2;
        }

        /// <summary>
        /// Uses the account name from the security context first; only when that is null or empty
        /// does it use the name from the credentials handle.
        /// </summary>
        public static string ResolveUserName(object context, object credentials)
        {
            string text = SspiTokenHelper2.GetAccountName(context);
            if (PemEncodingHelper.IsNullOrZeroLength(text))
            {
                text = SspiTokenHelper2.GetPackageName(credentials);
            }
            return text;
        }

        /// <summary>
        /// Writes parameters, input and output tokens to the log around the token call; the
        /// "Finished" line is written by the finally block even when the call throws.
        /// </summary>
        public static byte[] GetAuthToken(string auth, string remoteHost, string user, string domain, string password, byte[] inputToken, bool serverSide, ref object credentials, ref object context, object schannelContext, bool extendedProtection, int flags, TextBuilder log)
        {
            log.Append("Getting authentication token (System SSPI).").Append("\r\n");
            byte[] result;
            try
            {
                log.Append("Parameters:").Append("\r\n");
                log.Append("\tauth=\"").Append(auth).Append("\", remote host=\"").Append(remoteHost).Append("\"");
                log.Append(", user=\"").Append(user).Append("\", domain=\"").Append(domain).Append("\"");
                // Only the password length is logged, never its text; a null password logs as
                // "null".
                log.Append(", password(len)=\"").Append((password == null) ? "null" : ColumnVisitor.ConcatToString<object, object>("", ValueHelper.MeasureStringLength<string>(password, 361, 380), 725, 665)).Append("\"");
                log.Append(", server side=\"").Append(serverSide).Append("\", credentials=\"").Append((credentials == null) ? "null" : ValueHelper2.ConvertToString<object>(credentials, 'Ë', 232)).Append("\"");
                log.Append(", security context=\"").Append((context == null) ? "null" : ValueHelper2.ConvertToString<object>(context, 'ʶ', 661)).Append("\", schannel context=\"").Append((schannelContext == null) ? "null" : ValueHelper2.ConvertToString<object>(schannelContext, '̥', 774)).Append("\"");
                log.Append(", extended protection=\"").Append(extendedProtection).Append("\", flags=\"").Append(flags).Append("\"").Append("\r\n");
                if (inputToken != null && inputToken.Length > 0)
                {
                    log.Append("Input token - ");
                    NtlmClient.LogToken(inputToken, log);
                }
                // A null handle casts to a null SecHandle: the token call then makes new
                // credentials and a new context, and a null schannel context adds no bindings.
                SecHandle secHandle = (SecHandle)credentials;
                SecHandle secHandle2 = (SecHandle)context;
                SecHandle secHandle3 = (SecHandle)schannelContext;
                byte[] token = BlowfishEncryptor.ComputeAuthToken<string, string, string, string, string>(auth, remoteHost, user, domain, password, inputToken, serverSide, ref secHandle, ref secHandle2, ref secHandle3, extendedProtection, flags, 191, 239) as byte[];
                if (token != null && token.Length > 0)
                {
                    log.Append("Generated token - ");
                    NtlmClient.LogToken(token, log);
                }
                // Context and credentials are passed in that order, matching ResolveUserName,
                // which reads the context first.
                string text = SspiTokenHelper2.ResolveUserName(secHandle2, secHandle);
                if (!PemEncodingHelper.IsNullOrZeroLength(text))
                {
                    log.Append("\tSystem User: ").Append(text).Append("\r\n");
                }
                // Handles updated by the token call are written back only on success; if it
                // throws, the caller's credentials and context stay as they were.
                credentials = secHandle;
                context = secHandle2;
                result = token;
            }
            finally
            {
                log.Append("Finished getting authentication token (System SSPI).").Append("\r\n");
            }
            return result;
        }

        /// <summary>
        /// isEncrypted is passed by reference to the unwrap call. Returns null when that call
        /// yields no byte array.
        /// </summary>
        public static byte[] UnwrapMessage(object context, byte[] data, int length, ref bool isEncrypted)
        {
            return SspiUnwrapper.X<SecHandle>((SecHandle)context, data, length, ref isEncrypted, 246, 159);
        }

        public static byte[] WrapMessage(object context, bool encrypt, byte[] data, int length)
        {
            return EncryptedMessageElement.EncryptMessage<SecHandle>((SecHandle)context, encrypt, data, length, 355, 291);
        }

        public static string GetAccountName(object context)
        {
            return SspiNameResolver.F<SecHandle>((SecHandle)context, 'ʙ', 749);
        }

        public static string GetPackageName(object credentials)
        {
            return SspiIdentityResolver.n<SecHandle>((SecHandle)credentials, 'ɘ', 607);
        }

        public SspiTokenHelper2()
        {
        }

        internal sealed class SspiContextState
        {
            internal TableInfo2 Context;

            internal byte[] Token;

            internal System.Security.Cryptography.X509Certificates.X509Store CertificateStore;

            internal string Target;

            internal SspiContextState()
            {
            }
        }

        internal struct CredentialState
        {
            internal string ServerName, BindingName, ManagedUser, HostName, NetworkName, EndpointName, PackageName, ContextName, KeyName, ServicePrincipal, ChannelBindingData;
            internal int ServerPort, TokenLength, ContextFlags, ExtendedFlags;
            internal long ExpiryTicks, CreatedTicks;
            internal bool IsAuthenticated, IsServerSide, IsDelegated, IsMutual, IsConfidential, IsIntegrity, HasChannelBinding;
            internal IEventSink SecurityStatus;
            internal EntryList ClientContext, ServerContext, ChannelContext;
        }
    }
}
