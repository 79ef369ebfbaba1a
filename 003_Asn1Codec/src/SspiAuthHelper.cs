/*
 * Runs security-context operations on SecHandle values that callers keep as plain objects. Each
 * method casts the object to SecHandle, passes it to a helper and casts the helper's object result
 * back. GetAuthToken logs its inputs and gets a token from XxteaAlgorithm.GetSspiToken. It then
 * logs the token and the user name found by ResolveUserName. Last, it writes the changed
 * credential and context handles back through its ref parameters so the caller can reuse them on
 * the next call. WrapBuffer and UnwrapBuffer push data through a context handle. MatchPattern and
 * CredentialState stand apart from these methods.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec {
  internal sealed class SspiAuthHelper {
			/// <summary>
			/// The handles go by ref to the release call, and the changed locals are then copied
			/// back into the caller's variables, so the caller holds the values left after release.
			/// </summary>
			public static void ResetHandles(ref object handle, ref Object flags) {
				SecHandle sHandle = (SecHandle)handle;
				SecHandle sFlags = (SecHandle)flags;
				Sha512_256Hash.ReleaseHandles(ref sHandle, ref sFlags, 263, 356);
				handle = sHandle;
				flags = sFlags;
			}

			/// <summary>
			/// The context handle is tried first. If its name is null or judged too short by
			/// IsNullOrShort, the name is read from the credentials handle instead. GetAuthToken
			/// calls this with (context, credentials) in that order.
			/// </summary>
			public static string ResolveUserName(object handle, object flags) {
				object result = ReadUserName(handle);
				if (PemEncodingHelper.IsNullOrShort(result as string)) {
					result = ReadHandleString(flags);
				}
        return (result as string);
			}

			/// <summary>
			/// The try has no catch, so an exception from the token call still logs the closing
			/// line in finally and then reaches the caller with no token returned. The password is
			/// logged only as its length, never as its text.
			/// </summary>
			public static byte[] GetAuthToken(string auth, string remoteHostname, string user, string domain, string password, byte[] inToken, bool serverSide, ref object credentials, ref object securityContext, object schannelContext, bool channelBindingEnabled, int flags, TextBuilder2 log) {
				log.Append("Getting authentication token (System SSPI).").Append("\r\n");
				byte[] token;
				try {
					log.Append("Parameters:").Append("\r\n");
					log.Append("\tauth=\"").Append(auth).Append("\", remote host=\"").Append(remoteHostname).Append("\"");
					log.Append(", user=\"").Append(user).Append("\", domain=\"").Append(domain).Append("\"");
					log.Append(", password(len)=\"").Append(password == null ? "null" : NumberBlock.ToStringValue<object, object>("", (object)StringLengthHelper.LengthOf<string>(password, 500, 471), 216, 157)).Append("\"");
					log.Append(", server side=\"").Append((object)serverSide).Append("\", credentials=\"").Append(credentials == null ? "null" : PrimaryChannel.ConvertToString<object>(credentials, 755, '\u02B8')).Append("\"");
					log.Append(", security context=\"").Append(securityContext == null ? "null" : PrimaryChannel.ConvertToString<object>(securityContext, 337, '\u011A')).Append("\", schannel context=\"").Append(schannelContext == null ? "null" : PrimaryChannel.ConvertToString<object>(schannelContext, 214, '\u009D')).Append("\"");
					log.Append(", extended protection=\"").Append((object)channelBindingEnabled).Append("\", flags=\"").Append((object)flags).Append("\"").Append("\r\n");
					if ((inToken != null) && (inToken.Length > 0)) {
						log.Append("Input token - ");
						NtlmAuthenticator.DumpBytes(inToken, log);
					}
					// Locals hold the handles so they can go by ref to the token call.
					// schannelContext is not a ref parameter, so any change made to schHandle
					// stays local.
					SecHandle credHandle = (SecHandle)credentials;
					SecHandle sctxHandle = (SecHandle)securityContext;
					SecHandle schHandle = (SecHandle)schannelContext;
					object result = XxteaAlgorithm.GetSspiToken<string, string, string, string, string>(auth, remoteHostname, user, domain, password, inToken, serverSide, ref credHandle, ref sctxHandle, ref schHandle, channelBindingEnabled, flags, 155, '\u0081');
					// The token is logged only when it is a non-empty byte array. If the result is
					// not a byte array, the method returns null.
					if ((result as byte[] != null) && (((byte[])result).Length > 0)) {
						log.Append("Generated token - ");
						NtlmAuthenticator.DumpBytes(result as byte[], log);
					}
					object systemUser = ResolveUserName(sctxHandle, credHandle);
					if (!PemEncodingHelper.IsNullOrShort(systemUser as string)) {
						log.Append("\tSystem User: ").Append(systemUser as string).Append("\r\n");
					}
					// Writing the handles back hands the context that the call created or updated
					// to the caller. Without this, the next exchange round would start from the
					// old handles.
					credentials = credHandle;
					securityContext = sctxHandle;
					token = result as byte[];
				} finally {
					log.Append("Finished getting authentication token (System SSPI).").Append("\r\n");
				}
				return token;
			}

			/// <summary>
			/// encrypted is passed by ref so the decrypt helper can change it for the caller. A
			/// result that is not a byte array comes back as null.
			/// </summary>
			public static byte[] UnwrapBuffer(object handle, byte[] input, int startIndex, ref bool encrypted) {
				SecHandle nsHandle = (SecHandle)handle;
				object result = BlockCipherTransform.DecryptNtlmMessage<SecHandle>(nsHandle, input, startIndex, ref encrypted, '\u00DF', 153);
				return (result as byte[]);
			}

			/// <summary>
			/// The input and start index go straight to the encrypt helper, and encrypt is passed
			/// to it unchanged.
			/// </summary>
			public static byte[] WrapBuffer(object handle, bool encrypt, byte[] input, int startIndex) {
				object nsHandle = (SecHandle)handle;
				object result = EncryptedDataWriter.EncryptBuffer<SecHandle>((SecHandle)nsHandle, encrypt, input, startIndex, 686, 699);
				return result as byte[];
			}

			public static string ReadUserName(object handle) {
				object nsHandle = (SecHandle)handle;
				object result = OpenPgpPacket.QueryContextNames<SecHandle>((SecHandle)nsHandle, 6, 27);
				return result as string;
			}

			/// <summary>
			/// The direct (string) cast, unlike the 'as string' used elsewhere, throws if the
			/// helper returns a non-string object.
			/// </summary>
			public static string ReadHandleString(object handle) {
				object nsHandle = (SecHandle)handle;
				object sspiResult = SspiNames.QueryCredentialsUser<SecHandle>((SecHandle)nsHandle, 740, '\u02FD');
				return (string)sspiResult;
			}

    /// <summary>
    /// Both generic arguments are cast to string, T1 as the input and T0 as the pattern. The method
    /// returns every regex match. A non-string argument makes the cast throw.
    /// </summary>
    internal static MatchCollection MatchPattern<T0, T1>(T1 input, T0 pattern, RegexOptions options, short tag, int seed) where T0 : class where T1 : class {
      return Regex.Matches((string)(object)input, (string)(object)pattern, options);
    }

    /// <summary>
    /// LayoutKind.Auto lets the runtime order these fields, so this struct cannot be marshalled to
    /// native code that expects a fixed layout.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct CredentialState {
		  internal string ServerName;
		  internal int ServerPort;
		  internal string BindingName;
		  internal string ManagedUser;
		  internal int TokenLength;
		  internal string HostName;
		  internal string NetworkName;
		  internal string EndpointName;
		  internal long ExpiryTicks;
		  internal string PackageName;
		  internal string ContextName;
		  internal string KeyName;
		  internal string ServicePrincipal;
		  internal bool IsAuthenticated;
		  internal bool IsServerSide;
		  internal long CreatedTicks;
		  internal bool IsDelegated;
		  internal bool IsMutual;
		  internal bool IsConfidential;
		  internal bool IsIntegrity;
		  internal int ContextFlags;
		  internal IRecordBuilder SecurityStatus;
		  internal int ExtendedFlags;
		  internal EntryList ClientContext;
		  internal EntryList ServerContext;
		  internal EntryList ChannelContext;
		  internal bool HasChannelBinding;
		  internal string ChannelBindingData;
	  }
  }
}
