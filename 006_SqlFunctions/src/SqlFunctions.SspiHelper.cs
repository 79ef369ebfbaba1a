/*
 * Thin layer over the SystemNTLM calls that keeps security handles boxed as object and unboxes
 * them to SecHandle for each call. AcquireToken is the main path: it logs its parameters and
 * tokens, asks SystemNTLM for the next token with the handles passed by reference, and hands the
 * updated credential and context handles back through its ref parameters for the next round,
 * DecryptMessage and ReleaseHandles. GetUserName reads the name from the context attributes,
 * falling back to the credential attributes.
 */
using nsoftware.Sys.Internal.Public;

using nsoftware;
namespace SqlFunctions {
		internal sealed class SspiHelper {
				/// <summary>
				/// Frees both handles and writes the values left by FreeHandles back into the
				/// caller's objects.
				/// </summary>
				public static void ReleaseHandles(ref object credentials, ref object context)
				{
						SecHandle credHandle = (SecHandle)credentials;
						SecHandle contextHandle = (SecHandle)context;
						nsoftware.Sys.Internal.Public.SystemNTLM.FreeHandles(ref credHandle, ref contextHandle);
						credentials = credHandle;
						context = contextHandle;
				}



            public static string GetUserName(object context, object credentials) {
                string name = GetContextAttributes(context);
                string result;
                // The credential query is made only when ByteUtils.wk returns true for the name
                // from the context.
                bool hasName = !ByteUtils.wk(name);
                if (!hasName) {
                    name = GetCredentialAttributes(credentials);
                }
                result = name;
                return result;
            }

				public static byte[] AcquireToken (string auth, string remoteHost, string user, string domain, string password, byte[] inputToken, bool serverSide, ref object credentials, ref object securityContext, object schannelContext, bool extendedProtection, int flags, SpecWriter log) {
						log.wb("Getting authentication token (System SSPI).").wb("\r\n");
						SecHandle credHandle;
						SecHandle contextHandle;
						SecHandle schannelHandle;
						byte[] token;
						string systemUser;
						byte[] result;
						try {
								log.wb("Parameters:").wb("\r\n");
								log.wb("\tauth=\"").wb(auth).wb("\", remote host=\"").wb(remoteHost).wb("\"");
								log.wb(", user=\"").wb(user).wb("\", domain=\"").wb(domain).wb("\"");
								// Only the password length is logged, or null, never its text.
								log.wb(", password(len)=\"").wb(password == null?"null":(""+password.Length)).wb("\"");
								log.wb(", server side=\"").wb(serverSide).wb("\", credentials=\"").wb(credentials == null?"null":credentials.ToString()).wb("\"");
								log.wb(", security context=\"").wb(securityContext == null?"null":securityContext.ToString()).wb("\", schannel context=\"").wb(schannelContext == null?"null":schannelContext.ToString()).wb("\"");
								log.wb(", extended protection=\"").wb(extendedProtection).wb("\", flags=\"").wb(flags).wb("\"").wb("\r\n");
								bool isEmpty = inputToken == null || !(inputToken.Length > 0);
								if (!isEmpty) {
										log.wb("Input token - ");
										NtlmAuthenticator.LogNtlmToken(inputToken, log);
								}
								// The casts unbox the caller's objects into the SecHandle values
								// that GetAuthenticationToken updates in place.
								credHandle = (SecHandle)credentials;
								contextHandle = (SecHandle)securityContext;
								schannelHandle = (SecHandle)schannelContext;
								token = nsoftware.Sys.Internal.Public.SystemNTLM.GetAuthenticationToken(auth, remoteHost, user, domain, password, inputToken, serverSide, ref credHandle, ref contextHandle, ref schannelHandle, extendedProtection, flags);
								isEmpty = token == null || !(token.Length > 0);
								if (!isEmpty) {
										log.wb("Generated token - ");
										NtlmAuthenticator.LogNtlmToken(token, log);
								}
								systemUser = GetUserName(contextHandle, credHandle);
								isEmpty = ByteUtils.wk(systemUser);
								if (!isEmpty) {
										log.wb("\tSystem User: ").wb(systemUser).wb("\r\n");
								}
								// Reassigning the ref parameters is what lets the caller see the
								// handles produced by this round.
								credentials = credHandle;
								securityContext = contextHandle;
								result = token;
						}
						finally 
						{
								// The closing log line is written even when a call above throws,
								// so each start line in the log has a matching end.
								log.wb("Finished getting authentication token (System SSPI).").wb("\r\n");
						}
						return result;
				}

				/// <summary>
				/// flag is passed through by reference, so whatever DecryptMessage sets in it
				/// reaches the caller.
				/// </summary>
				public static byte[] DecryptMessage(object context, byte[] data, int length, ref bool flag) {
						SecHandle contextHandle = (SecHandle) context;
						byte[] decrypted = nsoftware.Sys.Internal.Public.SystemNTLM.DecryptMessage(contextHandle, data, length, ref flag);
						return decrypted;
				}

				public static string GetContextAttributes(object context) {
						SecHandle contextHandle = (SecHandle) context;
						string names = nsoftware.Sys.Internal.Public.SystemNTLM.QueryContextAttrNames(contextHandle);
						return names;
				}

				public static string GetCredentialAttributes(object credentials) {
						SecHandle credHandle = (SecHandle) credentials;
						string names = nsoftware.Sys.Internal.Public.SystemNTLM.QueryCredentialsAttrNames(credHandle);
						return names;
				}
		}
}
