/*
 * Wraps a MailboxSession behind a flat get/set API: each accessor and each operation forwards to
 * one session call, or to an object the session returns such as the firewall settings, the three
 * certificate holders, or the header, mailbox, message, recipient and flag lists. Enumerated
 * settings are exposed twice, as integer codes and as upper-case names, with switch tables
 * converting between the two. Most setters and operations catch OpmlException and rethrow it
 * wrapped in AgentWrapperException, while plain pass-through getters let session exceptions
 * through unchanged. The constructor creates the session with this object as its event sink, and
 * the Write* methods at the end relay the events they receive to the optional handler kept in the
 * shared ClientState. Dispose releases the session, after which the accessors and operations can
 * no longer reach it.
 */
namespace Asn1Codec {
	using System;
	using System.Collections;
	using System.Data;
	using System.ComponentModel.Design.Serialization;
	using MelmeTro;

	/// <summary>
	/// Implements IEventSink and IBaseSink so it can be handed to MailboxSession as its own sink,
	/// and IDisposable so the session it owns is released through Dispose. All per-instance state
	/// lives in the single ClientState field.
	/// </summary>
	public class ImapClient : IEventSink, IBaseSink, System.IDisposable {
		/// <summary>
		/// Authentication codes as returned by GetAuthMethodIndex and accepted by
		/// SetAuthMethodIndex. 3 is not assigned, so GetAuthMethod treats a stored 3 as invalid and
		/// throws, wrapped in AgentWrapperException.
		/// </summary>
		public const int AuthUserPassword = 0;
		public const int AuthCramMd5 = 1;
		public const int AuthNtlm = 2;
		public const int AuthSaslPlain = 4;
		public const int AuthSaslDigestMd5 = 5;
		public const int AuthKerberos = 6;
		public const int AuthXOAuth2 = 7;
		/// <summary>
		/// Codes for GetSslStartMode and SetSslStartMode, consecutive from 0 to 3; the constructor
		/// starts the session at 3, which is SslNone.
		/// </summary>
		public const int SslAutomatic = 0;
		public const int SslImplicit = 1;
		public const int SslExplicit = 2;
		public const int SslNone = 3;

		/// <summary>
		/// Holds the session and the user event handler; every accessor and operation reaches the
		/// session through this field, and Dispose clears the session reference inside it.
		/// </summary>
		private AsnIntegerEncoder.ClientState state;

		/// <summary>
		/// Chains to the handler constructor with null, so the client starts without a handler and
		/// events are dropped until SetHandler supplies one.
		/// </summary>
		public ImapClient() : this((IEventSink)null) {
		}

		/// <summary>
		/// Stores the handler before the session is built, then creates the session and applies
		/// fixed defaults through the same session setters the public setters use, so these are the
		/// values in place before any user change.
		/// </summary>
		public ImapClient(IEventSink handler) {
			state = new AsnIntegerEncoder.ClientState();
			state.Handler = handler;
			// An OpmlException from any step below ends the sequence at that step: the remaining
			// defaults are not applied and the constructor still returns normally. If the
			// MailboxSession constructor itself throws, Session is not assigned here.
			try {
				// This object is passed for both sink parameters because it implements IEventSink
				// and IBaseSink; events the session delivers to it reach the Write* methods at the
				// end of the class.
				state.Session = new MailboxSession(this, this);
				// 0 goes to SetStage, the setter behind SetAuthMethodIndex, which is the value of
				// AuthUserPassword.
				state.Session.SetStage(0);
				// false goes to SetAppendMode, the same setter SetUseSsl writes through.
				state.Session.SetAppendMode(false);
				// An empty string goes to SetLocalFileName, the setter behind SetPassword.
				state.Session.SetLocalFileName("");
				// "Inbox" is written with SetBodyText, which SetMailbox, DeleteFolder, Subscribe
				// and Examine also write.
				state.Session.SetBodyText("Inbox");
				// SetSearchResults is the setter behind SetMessageSet, so the message set starts
				// empty.
				state.Session.SetSearchResults("");
				// Nothing else in this class calls SetRawCommand; SendCommand goes through SetText
				// instead.
				state.Session.SetRawCommand("");
				// SendAndAwaitResponse is also the member behind SetPeekMode; false is its
				// starting argument here.
				state.Session.SendAndAwaitResponse(false);
				// SetPartId is the setter behind SetUser, so the user starts empty.
				state.Session.SetPartId("");
				// SetSearchText is the setter behind SetMailboxPath, so the mailbox path starts
				// empty.
				state.Session.SetSearchText("");
				// 3 equals SslNone, so GetSslStartModeName reports "NONE" until SetSslStartMode or
				// SetSslStartModeName changes it.
				state.Session.SetConnectionMode(3);
				// 60 is the starting value for SetTimeoutValue, the setter behind SetTimeout.
				state.Session.SetTimeoutValue(60);
				// SetLocalHost is shared by SetSubject and SetLocalAddress, so both start empty.
				state.Session.SetLocalHost("");
			} catch (OpmlException) {
			}
		}

		/// <summary>
		/// Disposes the session and clears the reference, so a second call finds null and does
		/// nothing. The accessors and operations dereference state.Session, so after Dispose they
		/// throw NullReferenceException instead of reaching a session.
		/// </summary>
		public void Dispose() {
			if (state.Session != null) {
				state.Session.Dispose();
				state.Session = null;
			}
		}

		/// <summary>
		/// Replaces the handler; null is allowed. The Write* methods read the handler on each
		/// event, so the change applies from the next event on.
		/// </summary>
		public void SetHandler(IEventSink handler) {
			state.Handler = handler;
		}

		/// <summary>
		/// Reads the code from the session's GetTls13KeyShareGroups, while SetAuthMethodIndex
		/// writes through SetStage. There is no try block, so a session OpmlException reaches the
		/// caller unwrapped.
		/// </summary>
		public int GetAuthMethodIndex() {
			return state.Session.GetTls13KeyShareGroups();
		}

		/// <summary>
		/// Maps the stored code to its name. Example: a stored 5 returns "SASLDIGEST_MD5"; a stored
		/// 3, or any code not among the constants, reaches the default branch and throws.
		/// </summary>
		public string GetAuthMethod() {
			try {
				int method = GetAuthMethodIndex();
				switch (method) {
					case AuthUserPassword: return "USER_PASSWORD";
					case AuthCramMd5: return "CRAMMD5";
					case AuthNtlm: return "NTLM";
					case AuthSaslPlain: return "SASLPLAIN";
					case AuthSaslDigestMd5: return "SASLDIGEST_MD5";
					case AuthKerberos: return "KERBEROS";
					case AuthXOAuth2: return "XOAUTH2";
					default: throw new OpmlException("The Enum value '" + method + "' is invalid.");
				}
			} catch (OpmlException e) {
				// This catch also covers the default branch above, so callers see an
				// AgentWrapperException carrying the OpmlException, never the OpmlException
				// itself.
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Writes the code to SetStage with no range check here; any check belongs to the session,
		/// and its OpmlException is rethrown as AgentWrapperException.
		/// </summary>
		public void SetAuthMethodIndex(int value) {
			try { state.Session.SetStage(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Converts a name into a code and stores it through SetAuthMethodIndex, so GetAuthMethod
		/// reads the same name back only if the session returns the code from GetAuthMethodIndex.
		/// </summary>
		public void SetAuthMethod(string value) {
			try {
				if (value == null) {
					// Null is rejected before normalisation and inside the try, so it also
					// surfaces as AgentWrapperException.
					throw new OpmlException("The Enum string value can't be null.");
				}
				// The switch compares the result of NormalizeName against upper-case names; the
				// two numeric arguments are passed as they stand. The error message below quotes
				// the caller's original text, not this normalised form.
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 953, 1007);
				switch (name) {
					// SetAuthMethodIndex already wraps session failures in AgentWrapperException,
					// which is not an OpmlException, so the outer catch lets it pass unchanged
					// instead of wrapping it a second time.
					case "USER_PASSWORD": SetAuthMethodIndex(AuthUserPassword); break;
					case "CRAMMD5": SetAuthMethodIndex(AuthCramMd5); break;
					case "NTLM": SetAuthMethodIndex(AuthNtlm); break;
					case "SASLPLAIN": SetAuthMethodIndex(AuthSaslPlain); break;
					case "SASLDIGEST_MD5": SetAuthMethodIndex(AuthSaslDigestMd5); break;
					case "KERBEROS": SetAuthMethodIndex(AuthKerberos); break;
					case "XOAUTH2": SetAuthMethodIndex(AuthXOAuth2); break;
					// Example: "PLAIN" matches no case and produces the message with 'PLAIN'
					// quoted, which the catch below wraps.
					default: throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Returns the session's append-mode flag, the same flag SetUseSsl writes and the
		/// constructor sets to false.
		/// </summary>
		public bool GetUseSsl() {
			return state.Session.IsAppendMode();
		}

		/// <summary>
		/// Sets whether fetched message parts are decoded. TLS is governed by the SSL start mode.
		/// </summary>
		public void SetUseSsl(bool value) {
			try { state.Session.SetAppendMode(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Writes the same session member as SetRemoteHost, so GetRemoteHost returns whichever of
		/// the two setters stored a value last.
		/// </summary>
		public void SetHost(string value) {
			try { state.Session.SetRemoteHost(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads IsConnected; the paired setter calls StartConnection with the flag, so the two go
		/// through different session members.
		/// </summary>
		public bool GetAllowLogin() {
			return state.Session.IsConnected();
		}

		public void SetAllowLogin(bool value) {
			try { state.Session.StartConnection(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Returns the session's remote port widened to long.
		/// </summary>
		public long GetPort() {
			return state.Session.GetRemotePort();
		}

		/// <summary>
		/// The long is narrowed with an int cast, unchecked in the default context: 65679 stays
		/// 65679, but 4294967439 (2^32 + 143) becomes 143 before the session sees it.
		/// </summary>
		public void SetPort(long value) {
			try { state.Session.SetRemotePort((int)value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Passes null to SetFirewallSettings. The proxy accessors below call members on the
		/// GetFirewallSettings result without any null check of their own.
		/// </summary>
		public void ClearProxyAddress() {
			try { state.Session.SetFirewallSettings((FirewallSettings)null); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Installs a new FirewallSettings object, which the proxy setters then change in place
		/// through GetFirewallSettings.
		/// </summary>
		public void SetProxyAddressDefault() {
			try { state.Session.SetFirewallSettings(new FirewallSettings()); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads the auto-detect flag of the current firewall settings object.
		/// </summary>
		public bool GetProxyAutoDetect() {
			return state.Session.GetFirewallSettings().GetAutoDetect();
		}

		public void SetProxyAutoDetect(bool value) {
			try { state.Session.GetFirewallSettings().SetAutoDetect(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Returns the raw firewall type code; GetProxyType turns 0 to 3 into names and GetUseProxy
		/// compares it with 0.
		/// </summary>
		public int GetProxyTypeIndex() {
			return state.Session.GetFirewallSettings().GetFirewallType();
		}

		/// <summary>
		/// Example: code 2 returns "SOCKS4"; any code outside 0 to 3 throws, and the catch wraps it
		/// as AgentWrapperException.
		/// </summary>
		public string GetProxyType() {
			try {
				int proxyType = GetProxyTypeIndex();
				switch (proxyType) {
					case 0: return "NONE";
					case 1: return "TUNNEL";
					case 2: return "SOCKS4";
					case 3: return "SOCKS5";
					default: throw new OpmlException("The Enum value '" + proxyType + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Stores the code as given; unlike SetProxyTypeByName, nothing here limits it to 0 to 3.
		/// </summary>
		public void SetProxyType(int value) {
			try { state.Session.GetFirewallSettings().SetFirewallType(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Name-to-code counterpart of GetProxyType: "TUNNEL" becomes 1. Null and unknown names
		/// throw OpmlException, and the AgentWrapperException from SetProxyType passes through the
		/// outer catch unchanged.
		/// </summary>
		public void SetProxyTypeByName(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 801, 887);
				switch (name) {
					case "NONE": SetProxyType(0); break;
					case "TUNNEL": SetProxyType(1); break;
					case "SOCKS4": SetProxyType(2); break;
					case "SOCKS5": SetProxyType(3); break;
					default: throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Reads GetHost of the firewall settings; SetProxyUser writes SetHost, so the two form a
		/// pair.
		/// </summary>
		public string GetProxyUser() {
			return state.Session.GetFirewallSettings().GetHost();
		}

		public void SetProxyUser(string value) {
			try { state.Session.GetFirewallSettings().SetHost(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetPassword2 while SetProxyPassword writes SetPassword on the same settings
		/// object.
		/// </summary>
		public string GetProxyPassword() {
			return state.Session.GetFirewallSettings().GetPassword2();
		}

		public void SetProxyPassword(string value) {
			try { state.Session.GetFirewallSettings().SetPassword(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetRoot while SetProxyPort writes SetPort on the same settings object.
		/// </summary>
		public int GetProxyPort() {
			return state.Session.GetFirewallSettings().GetRoot();
		}

		public void SetProxyPort(int value) {
			try { state.Session.GetFirewallSettings().SetPort(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetUser of the firewall settings; SetProxyHost writes SetUser, so the two form a
		/// pair.
		/// </summary>
		public string GetProxyHost() {
			return state.Session.GetFirewallSettings().GetUser();
		}

		public void SetProxyHost(string value) {
			try { state.Session.GetFirewallSettings().SetUser(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// True for any type code other than 0 ("NONE"); example: TUNNEL, code 1, gives true. There
		/// is no setter, so the value follows SetProxyType and SetProxyTypeByName.
		/// </summary>
		public bool GetUseProxy() {
			return state.Session.GetFirewallSettings().GetFirewallType() != 0;
		}

		/// <summary>
		/// Casts the session to FileTransferClient, so an InvalidCastException results if the
		/// session object is not of that type; the string returned comes from IsSecurityBypassed.
		/// </summary>
		public string GetLogin() {
			return ((FileTransferClient)state.Session).IsSecurityBypassed();
		}

		/// <summary>
		/// Reads GetSearchCharsetText, while SetPassword writes SetLocalFileName, which the
		/// constructor set to empty.
		/// </summary>
		public string GetPassword() {
			return state.Session.GetSearchCharsetText();
		}

		public void SetPassword(string value) {
			try { state.Session.SetLocalFileName(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Shares GetLocalHost and SetLocalHost with GetLocalAddress and SetLocalAddress, so
		/// setting the subject also changes the local address and the reverse.
		/// </summary>
		public string GetSubject() {
			return state.Session.GetLocalHost();
		}

		public void SetSubject(string value) {
			try { state.Session.SetLocalHost(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetDisplayName; there is no matching setter in this class.
		/// </summary>
		public string GetSignature() {
			return state.Session.GetDisplayName();
		}

		/// <summary>
		/// Writes SetBodyText; DeleteFolder, Subscribe and Examine overwrite the same member with
		/// their name argument.
		/// </summary>
		public void SetMailbox(string value) {
			try { state.Session.SetBodyText(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Returns GetLength; SetMailbox writes through SetBodyText, a different session member.
		/// </summary>
		public string GetMailboxName() {
			return state.Session.GetLength();
		}

		/// <summary>
		/// Count of the session's mailbox list; valid indexes for the three attachment getters run
		/// from 0 to this count minus one at the time of the call.
		/// </summary>
		public int GetAttachmentCount() {
			return state.Session.GetMailboxList().Count;
		}

		/// <summary>
		/// Each entry of the mailbox list is cast to NamedPair, so an entry of another type throws
		/// InvalidCastException; the index is not checked here.
		/// </summary>
		public string GetAttachmentTertiary(int index) {
			return ((NamedPair)state.Session.GetMailboxList()[index]).GetTertiary();
		}

		public string GetAttachmentPrimary(int index) {
			return ((NamedPair)state.Session.GetMailboxList()[index]).GetPrimary();
		}

		public string GetAttachmentSecondary(int index) {
			return ((NamedPair)state.Session.GetMailboxList()[index]).GetSecondary();
		}

		/// <summary>
		/// Reads GetPendingState; SetMessageIndex writes through ResizeRecipients, a different
		/// session member.
		/// </summary>
		public int GetMessageCount() {
			return state.Session.GetPendingState();
		}

		public void SetMessageIndex(int value) {
			try { state.Session.ResizeRecipients(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetThreadRoot; there is no matching setter.
		/// </summary>
		public string GetMessageDate() {
			return state.Session.GetThreadRoot();
		}

		/// <summary>
		/// Stores the text with SetSearchResults, which the constructor set to empty.
		/// </summary>
		public void SetMessageSet(string value) {
			try { state.Session.SetSearchResults(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Returns the array from GetDataBytes as the session hands it out.
		/// </summary>
		public byte[] GetMessageBytes() {
			return state.Session.GetDataBytes();
		}

		/// <summary>
		/// Hands the caller's array to WriteBytes directly, whereas the certificate byte setters
		/// pass non-null arrays through EncryptingStream.CloneValue first.
		/// </summary>
		public void SetMessageBytes(byte[] value) {
			try { state.Session.WriteBytes(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The range arguments go to BufferHelper.CopyRange and its result to WriteBytes, so any
		/// check on offset and length happens in that helper.
		/// </summary>
		public void SetMessageBytes(byte[] value, int offset, int length) {
			try { state.Session.WriteBytes(BufferHelper.CopyRange(value, offset, length)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The string becomes bytes through TextBytes.Encode with the charset from the session's
		/// SessionBase view; the cast throws InvalidCastException if the session is not a
		/// SessionBase.
		/// </summary>
		public void SetMessageBytes(string value) {
			try { state.Session.WriteBytes(TextBytes.Encode(value, ((SessionBase)state.Session).GetCharset())); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetMimeType; there is no matching setter.
		/// </summary>
		public string GetMessageFrom() {
			return state.Session.GetMimeType();
		}

		public string GetMessageHeaderText() {
			return state.Session.GetHeaderText();
		}

		/// <summary>
		/// When the session value is a long above int.MaxValue, the unchecked cast wraps:
		/// 2147483648 becomes -2147483648.
		/// </summary>
		public int GetMessageSize() {
			return (int)state.Session.GetMessageSize();
		}

		/// <summary>
		/// Reads GetMessageBody; there is no matching setter.
		/// </summary>
		public string GetMessageId() {
			return state.Session.GetMessageBody();
		}

		public string GetMessageInReplyTo() {
			return state.Session.GetBodyLiteral();
		}

		/// <summary>
		/// Reads GetUid; there is no matching setter.
		/// </summary>
		public string GetMessageNetId() {
			return state.Session.GetUid();
		}

		/// <summary>
		/// Writes SetMessageSet on the session, whereas SetMessageSet in this class writes
		/// SetSearchResults.
		/// </summary>
		public void SetMessageFlags(string value) {
			try { state.Session.SetMessageSet(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetMessageReplyTo() {
			return state.Session.GetBodyText();
		}

		/// <summary>
		/// Removes through the signup_rst helper; the character and number after the index are
		/// passed as they stand. There is no try block, so any exception from the helper reaches
		/// the caller unwrapped.
		/// </summary>
		public void RemoveHeaderAt(int index) {
			MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(state.Session.GetHeaderList(), index, '\u01B0', 415);
		}

		/// <summary>
		/// Empties the header list through TableInfoCollection.ClearList with fixed extra
		/// arguments; exceptions are not wrapped.
		/// </summary>
		public void ClearHeaders() {
			TableInfoCollection.ClearList<System.Collections.ArrayList>(state.Session.GetHeaderList(), 327, 352);
		}

		/// <summary>
		/// Adds a TextAccumulator built without arguments, meant to be filled through SetHeaderName
		/// and SetHeaderValue.
		/// </summary>
		public void AddHeader() {
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.Session.GetHeaderList(), new TextAccumulator(), 103, 'q');
		}

		/// <summary>
		/// Adds a TextAccumulator holding the name and value. Entries added by either AddHeader
		/// overload are TextAccumulator, the type the header getters and setters cast to.
		/// </summary>
		public void AddHeader(string name, string value) {
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.Session.GetHeaderList(), new TextAccumulator(name, value), 464, '\u01C6');
		}

		/// <summary>
		/// Count of the header list; valid indexes for the header accessors run from 0 to this
		/// count minus one.
		/// </summary>
		public int GetHeaderCount() {
			return state.Session.GetHeaderList().Count;
		}

		/// <summary>
		/// An index outside 0 to GetHeaderCount() - 1 throws from the list indexer, and that
		/// exception is not wrapped.
		/// </summary>
		public string GetHeaderName(int index) {
			return ((TextAccumulator)state.Session.GetHeaderList()[index]).GetName();
		}

		/// <summary>
		/// Changes the entry object in the list in place; only OpmlException is wrapped, so a bad
		/// index or a failed cast still throws its own exception.
		/// </summary>
		public void SetHeaderName(int index, string value) {
			try { ((TextAccumulator)state.Session.GetHeaderList()[index]).SetName(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetHeaderValue(int index) {
			return ((TextAccumulator)state.Session.GetHeaderList()[index]).GetValue();
		}

		public void SetHeaderValue(int index, string value) {
			try { ((TextAccumulator)state.Session.GetHeaderList()[index]).SetValue(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetDataText, the text counterpart of GetMessageBytes; SetMessageText writes
		/// SetDataText.
		/// </summary>
		public string GetMessageText() {
			return state.Session.GetDataText();
		}

		public void SetMessageText(string value) {
			try { state.Session.SetDataText(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetUserLabel; there is no matching setter.
		/// </summary>
		public string GetMessageSender() {
			return state.Session.GetUserLabel();
		}

		/// <summary>
		/// Count of the session's message list, whose entries the recipient getters cast to
		/// RecordEntry; indexes run from 0 to this count minus one.
		/// </summary>
		public int GetRecipientCount() {
			return state.Session.GetMessageList().Count;
		}

		public string GetRecipientSource(int index) {
			return ((RecordEntry)state.Session.GetMessageList()[index]).GetSource();
		}

		/// <summary>
		/// Reads GetPassword of the RecordEntry at the index; like the other recipient getters it
		/// has no try block.
		/// </summary>
		public string GetRecipientPassword(int index) {
			return ((RecordEntry)state.Session.GetMessageList()[index]).GetPassword();
		}

		public string GetRecipientTarget(int index) {
			return ((RecordEntry)state.Session.GetMessageList()[index]).GetTarget();
		}

		public string GetRecipientLabel(int index) {
			return ((RecordEntry)state.Session.GetMessageList()[index]).GetLabel();
		}

		/// <summary>
		/// Returns the entry's version as a long.
		/// </summary>
		public long GetRecipientVersion(int index) {
			return ((RecordEntry)state.Session.GetMessageList()[index]).GetVersion();
		}

		public string GetRecipientTitle(int index) {
			return ((RecordEntry)state.Session.GetMessageList()[index]).GetTitle();
		}

		/// <summary>
		/// Reads GetPartIdentifier; there is no matching setter.
		/// </summary>
		public string GetMessageDeliveryTime() {
			return state.Session.GetPartIdentifier();
		}

		/// <summary>
		/// Returns GetCharset called on the session as MailboxSession, while
		/// SetMessageBytes(string) calls GetCharset through a SessionBase cast.
		/// </summary>
		public string GetMessageContentEncoding() {
			return state.Session.GetCharset();
		}

		/// <summary>
		/// Count of GetRecipientList, whose entries the Cc getters cast to ServiceRecord; indexes
		/// run from 0 to this count minus one.
		/// </summary>
		public int GetCcCount() {
			return state.Session.GetRecipientList().Count;
		}

		public string GetCcApiSecret(int index) {
			return ((ServiceRecord)state.Session.GetRecipientList()[index]).GetApiSecret();
		}

		public string GetCcPrimaryName(int index) {
			return ((ServiceRecord)state.Session.GetRecipientList()[index]).GetPrimaryName();
		}

		public string GetCcApiToken(int index) {
			return ((ServiceRecord)state.Session.GetRecipientList()[index]).GetApiToken();
		}

		public string GetCcSecondaryName(int index) {
			return ((ServiceRecord)state.Session.GetRecipientList()[index]).GetSecondaryName();
		}

		public string GetCcApiCategory(int index) {
			return ((ServiceRecord)state.Session.GetRecipientList()[index]).GetApiCategory();
		}

		public string GetCcApiLabel(int index) {
			return ((ServiceRecord)state.Session.GetRecipientList()[index]).GetApiLabel();
		}

		public string GetCcApiKey(int index) {
			return ((ServiceRecord)state.Session.GetRecipientList()[index]).GetApiKey();
		}

		public string GetCcTertiaryName(int index) {
			return ((ServiceRecord)state.Session.GetRecipientList()[index]).GetTertiaryName();
		}

		/// <summary>
		/// Returns the entry's duration as a long.
		/// </summary>
		public long GetCcDuration(int index) {
			return ((ServiceRecord)state.Session.GetRecipientList()[index]).GetDuration();
		}

		/// <summary>
		/// Count of GetRecipientsGroup; the flag accessors cast its entries to FilterCondition2 and
		/// change them in place.
		/// </summary>
		public int GetFlagCount() {
			return state.Session.GetRecipientsGroup().Count;
		}

		public string GetFlagOperator(int index) {
			return ((FilterCondition2)state.Session.GetRecipientsGroup()[index]).GetOperator();
		}

		public void SetFlagOperator(int index, string value) {
			try { ((FilterCondition2)state.Session.GetRecipientsGroup()[index]).SetOperator(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetText4 while SetFlagText writes SetText on the same entry.
		/// </summary>
		public string GetFlagText(int index) {
			return ((FilterCondition2)state.Session.GetRecipientsGroup()[index]).GetText4();
		}

		public void SetFlagText(int index, string value) {
			try { ((FilterCondition2)state.Session.GetRecipientsGroup()[index]).SetText(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetFlagValueText(int index) {
			return ((FilterCondition2)state.Session.GetRecipientsGroup()[index]).GetValueText();
		}

		public void SetFlagValueText(int index, string value) {
			try { ((FilterCondition2)state.Session.GetRecipientsGroup()[index]).SetValueText(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads the entry's GetPassword as an int, while SetFlagMask writes SetFlags.
		/// </summary>
		public int GetFlagMask(int index) {
			return ((FilterCondition2)state.Session.GetRecipientsGroup()[index]).GetPassword();
		}

		public void SetFlagMask(int index, int value) {
			try { ((FilterCondition2)state.Session.GetRecipientsGroup()[index]).SetFlags(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetMessageSubject() {
			return state.Session.GetMessageSubject();
		}

		/// <summary>
		/// Reads GetFirstHeader; there is no matching setter.
		/// </summary>
		public string GetMessageTo() {
			return state.Session.GetFirstHeader();
		}

		/// <summary>
		/// Returns the host written by either SetHost or SetRemoteHost.
		/// </summary>
		public string GetRemoteHost() {
			return state.Session.GetRemoteHost();
		}

		public void SetRemoteHost(string value) {
			try { state.Session.SetRemoteHost(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Parses the string from GetNamedItem with MailboxSession.ParseLong; how empty or
		/// non-numeric text is treated is left to that method.
		/// </summary>
		public long GetUidValidity() {
			return MailboxSession.ParseLong(state.Session.GetNamedItem());
		}

		/// <summary>
		/// Reads GetSubject of the session; there is no matching setter.
		/// </summary>
		public string GetMailboxFlags() {
			return state.Session.GetSubject();
		}

		/// <summary>
		/// Reads GetSortCriteria while SetSortCriteria writes SetSearchCharset.
		/// </summary>
		public string GetSortCriteria() {
			return state.Session.GetSortCriteria();
		}

		public void SetSortCriteria(string value) {
			try { state.Session.SetSearchCharset(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads IsAutoExpunge while SetPeekMode calls SendAndAwaitResponse, the member the
		/// constructor calls with false.
		/// </summary>
		public bool GetPeekMode() {
			return state.Session.IsAutoExpunge();
		}

		public void SetPeekMode(bool value) {
			try { state.Session.SendAndAwaitResponse(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetFlagList while SetUser writes SetPartId, which the constructor set to empty.
		/// </summary>
		public string GetUser() {
			return state.Session.GetFlagList();
		}

		public void SetUser(string value) {
			try { state.Session.SetPartId(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads IsIdleMode while SetUidMode writes SetUseUid.
		/// </summary>
		public bool GetUidMode() {
			return state.Session.IsIdleMode();
		}

		public void SetUidMode(bool value) {
			try { state.Session.SetUseUid(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetExistsCount; there is no matching setter.
		/// </summary>
		public int GetRecentMessageCount() {
			return state.Session.GetExistsCount();
		}

		/// <summary>
		/// Reads GetSearchCharsetValue while SetMailboxPath writes SetSearchText, which the
		/// constructor set to empty.
		/// </summary>
		public string GetMailboxPath() {
			return state.Session.GetSearchCharsetValue();
		}

		public void SetMailboxPath(string value) {
			try { state.Session.SetSearchText(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Passes null to SetClientCertificate. The GetClientCert* accessors below call members on
		/// the GetClientCertificate result without a null check.
		/// </summary>
		public void ClearClientCertificate() {
			try { state.Session.SetClientCertificate((CertificateHolder)null); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Each SetClientCertificate overload builds a new CertificateHolder from its arguments and
		/// replaces the session's client certificate with it; they differ only in how the
		/// certificate or store is given and in the optional trailing flag.
		/// </summary>
		public void SetClientCertificate() {
			try { state.Session.SetClientCertificate(new CertificateHolder()); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertificate(bool option) {
			try { state.Session.SetClientCertificate(new CertificateHolder(option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertificate(string encoded) {
			try { state.Session.SetClientCertificate(new CertificateHolder(encoded)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertificate(string encoded, bool option) {
			try { state.Session.SetClientCertificate(new CertificateHolder(encoded, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// A non-null array goes through EncryptingStream.CloneValue and the result is cast back to
		/// byte[]; null skips that call and reaches the holder as null. The two numbers are passed
		/// as they stand and differ between overloads.
		/// </summary>
		public void SetClientCertificate(byte[] encoded) {
			try { state.Session.SetClientCertificate(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 414, 473) : null)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertificate(byte[] encoded, bool option) {
			try { state.Session.SetClientCertificate(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 406, 465) : null, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// storeType uses the codes listed in GetClientCertStoreTypeName, 0 for USER through 17 for
		/// XMLBLOB; it is passed on without a check here.
		/// </summary>
		public void SetClientCertificate(int storeType, string store, string storePassword, string subject) {
			try { state.Session.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertificate(int storeType, string store, string storePassword, string subject, bool option) {
			try { state.Session.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Only the encoded array goes through CloneValue; the string store, password and flag-free
		/// arguments are passed as given.
		/// </summary>
		public void SetClientCertificate(int storeType, string store, string storePassword, byte[] encoded) {
			try { state.Session.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 331, 268) : null)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertificate(int storeType, string store, string storePassword, byte[] encoded, bool option) {
			try { state.Session.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 42, 109) : null, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Here the store array goes through CloneValue when non-null; storePassword and subject
		/// are passed as given.
		/// </summary>
		public void SetClientCertificate(int storeType, byte[] store, string storePassword, string subject) {
			try { state.Session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 319, 376) : null, storePassword, subject)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertificate(int storeType, byte[] store, string storePassword, string subject, bool option) {
			try { state.Session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 874, 813) : null, storePassword, subject, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Both arrays go through CloneValue independently, each only when non-null, so either one
		/// may be null.
		/// </summary>
		public void SetClientCertificate(int storeType, byte[] store, string storePassword, byte[] encoded) {
			try { state.Session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 29, 90) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 639, 568) : null)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertificate(int storeType, byte[] store, string storePassword, byte[] encoded, bool option) {
			try { state.Session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 975, 904) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 169, 238) : null, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The client certificate accessors act on the holder GetClientCertificate returns; the
		/// setters change that holder in place and do not call SetClientCertificate.
		/// </summary>
		public string GetClientCertEffectiveDate() {
			return state.Session.GetClientCertificate().GetEffectiveDate();
		}

		public byte[] GetClientCertEncoded() {
			return state.Session.GetClientCertificate().GetEncoded();
		}

		public void SetClientCertEncoded(byte[] value) {
			// Same null handling as the SetClientCertificate byte overloads: only a non-null array
			// goes through CloneValue.
			try { state.Session.GetClientCertificate().SetEncoded(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 367, 296) : null); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// No null check here; value, offset and length go straight to BufferHelper.CopyRange.
		/// </summary>
		public void SetClientCertEncoded(byte[] value, int offset, int length) {
			try { state.Session.GetClientCertificate().SetEncoded(BufferHelper.CopyRange(value, offset, length)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The text is converted with BufferHelper.FromString before it is stored.
		/// </summary>
		public void SetClientCertEncoded(string value) {
			try { state.Session.GetClientCertificate().SetEncoded(BufferHelper.FromString(value)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetClientCertExpirationDate() {
			return state.Session.GetClientCertificate().GetExpirationDate();
		}

		public string GetClientCertExtendedKeyUsage() {
			return state.Session.GetClientCertificate().GetExtendedKeyUsage();
		}

		public void SetClientCertExtendedKeyUsage(string value) {
			try { state.Session.GetClientCertificate().SetExtendedKeyUsage(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetClientCertFingerprint() {
			return state.Session.GetClientCertificate().GetFingerprint();
		}

		public string GetClientCertFingerprintSha1() {
			return state.Session.GetClientCertificate().GetFingerprintSha1();
		}

		public string GetClientCertFingerprintSha256() {
			return state.Session.GetClientCertificate().GetFingerprintSha256();
		}

		public bool HasClientCertPrivateKey() {
			return state.Session.GetClientCertificate().HasPrivateKey();
		}

		public string GetClientCertPrivateKeyContainer() {
			return state.Session.GetClientCertificate().GetPrivateKeyContainer();
		}

		public string GetClientCertPublicKey() {
			return state.Session.GetClientCertificate().GetPublicKey();
		}

		public string GetClientCertPublicKeyAlgorithm() {
			return state.Session.GetClientCertificate().GetPublicKeyAlgorithm();
		}

		public void SetClientCertPublicKeyAlgorithm(string value) {
			try { state.Session.GetClientCertificate().SetPublicKeyAlgorithm(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Returns the public key length as an int; there is no setter.
		/// </summary>
		public int GetClientCertPublicKeyLength() {
			return state.Session.GetClientCertificate().GetPublicKeyLength();
		}

		public string GetClientCertSerialNumber() {
			return state.Session.GetClientCertificate().GetSerialNumber();
		}

		public string GetClientCertSignatureAlgorithm() {
			return state.Session.GetClientCertificate().GetSignatureAlgorithm();
		}

		public byte[] GetClientCertStore() {
			return state.Session.GetClientCertificate().GetStore();
		}

		/// <summary>
		/// A non-null store array goes through CloneValue before SetStore; null is stored as null.
		/// </summary>
		public void SetClientCertStore(byte[] value) {
			try { state.Session.GetClientCertificate().SetStore(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 22, 81) : null); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertStore(byte[] value, int offset, int length) {
			try { state.Session.GetClientCertificate().SetStore(BufferHelper.CopyRange(value, offset, length)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetClientCertStore(string value) {
			try { state.Session.GetClientCertificate().SetStore(BufferHelper.FromString(value)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetClientCertStorePassword() {
			return state.Session.GetClientCertificate().GetStorePassword();
		}

		public void SetClientCertStorePassword(string value) {
			try { state.Session.GetClientCertificate().SetStorePassword(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Raw store type code; GetClientCertStoreTypeName maps 0 to 17 to names.
		/// </summary>
		public int GetClientCertStoreType() {
			return state.Session.GetClientCertificate().GetStoreType();
		}

		/// <summary>
		/// Example: a stored 11 returns "P7BFILE"; 18 or a negative code throws, wrapped as
		/// AgentWrapperException.
		/// </summary>
		public string GetClientCertStoreTypeName() {
			try {
				int storeType = GetClientCertStoreType();
				switch (storeType) {
					case 0: return "USER";
					case 1: return "MACHINE";
					case 2: return "PFXFILE";
					case 3: return "PFXBLOB";
					case 4: return "JKSFILE";
					case 5: return "JKSBLOB";
					case 6: return "PEMKEY_FILE";
					case 7: return "PEMKEY_BLOB";
					case 8: return "PUBLIC_KEY_FILE";
					case 9: return "PUBLIC_KEY_BLOB";
					case 10: return "SSHPUBLIC_KEY_BLOB";
					case 11: return "P7BFILE";
					case 12: return "P7BBLOB";
					case 13: return "SSHPUBLIC_KEY_FILE";
					case 14: return "PPKFILE";
					case 15: return "PPKBLOB";
					case 16: return "XMLFILE";
					case 17: return "XMLBLOB";
					default: throw new OpmlException("The Enum value '" + storeType + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public void SetClientCertStoreType(int value) {
			try { state.Session.GetClientCertificate().SetStoreType(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Inverse of the table above: "JKSBLOB" stores 5. The owner and server certificate
		/// versions use the same names and codes.
		/// </summary>
		public void SetClientCertStoreTypeName(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				// Normalised as in SetAuthMethod, with a different pair of fixed numbers.
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 659, 709);
				switch (name) {
					case "USER": SetClientCertStoreType(0); break;
					case "MACHINE": SetClientCertStoreType(1); break;
					case "PFXFILE": SetClientCertStoreType(2); break;
					case "PFXBLOB": SetClientCertStoreType(3); break;
					case "JKSFILE": SetClientCertStoreType(4); break;
					case "JKSBLOB": SetClientCertStoreType(5); break;
					case "PEMKEY_FILE": SetClientCertStoreType(6); break;
					case "PEMKEY_BLOB": SetClientCertStoreType(7); break;
					case "PUBLIC_KEY_FILE": SetClientCertStoreType(8); break;
					case "PUBLIC_KEY_BLOB": SetClientCertStoreType(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetClientCertStoreType(10); break;
					case "P7BFILE": SetClientCertStoreType(11); break;
					case "P7BBLOB": SetClientCertStoreType(12); break;
					case "SSHPUBLIC_KEY_FILE": SetClientCertStoreType(13); break;
					case "PPKFILE": SetClientCertStoreType(14); break;
					case "PPKBLOB": SetClientCertStoreType(15); break;
					case "XMLFILE": SetClientCertStoreType(16); break;
					case "XMLBLOB": SetClientCertStoreType(17); break;
					default: throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public string GetClientCertSubject() {
			return state.Session.GetClientCertificate().GetSubject();
		}

		public void SetClientCertSubject(string value) {
			try { state.Session.GetClientCertificate().SetSubject(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetClientCertSubjectAltNames() {
			return state.Session.GetClientCertificate().GetSubjectAltNames();
		}

		public string GetClientCertThumbprintMd5() {
			return state.Session.GetClientCertificate().GetThumbprintMd5();
		}

		public string GetClientCertThumbprintSha1() {
			return state.Session.GetClientCertificate().GetThumbprintSha1();
		}

		public string GetClientCertThumbprintSha256() {
			return state.Session.GetClientCertificate().GetThumbprintSha256();
		}

		public string GetClientCertUsage() {
			return state.Session.GetClientCertificate().GetUsage();
		}

		public void SetClientCertUsage(string value) {
			try { state.Session.GetClientCertificate().SetUsage(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetClientCertUsageFlags() {
			return state.Session.GetClientCertificate().GetUsageFlags();
		}

		public void SetClientCertUsageFlags(int value) {
			try { state.Session.GetClientCertificate().SetUsageFlags(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetClientCertVersion() {
			return state.Session.GetClientCertificate().GetVersion();
		}

		/// <summary>
		/// Owner counterpart of ClearClientCertificate: passes null to SetOwner, and the
		/// GetOwnerCert* accessors dereference the GetOwner result without a null check.
		/// </summary>
		public void ClearOwnerCertificate() {
			try { state.Session.SetOwner((CertificateHolder)null); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Each SetOwnerCertificate overload builds a new CertificateHolder and hands it to
		/// SetOwner, with the same argument forms and the same CloneValue handling of non-null
		/// arrays as the SetClientCertificate overloads.
		/// </summary>
		public void SetOwnerCertificate() {
			try { state.Session.SetOwner(new CertificateHolder()); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(bool option) {
			try { state.Session.SetOwner(new CertificateHolder(option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(string encoded) {
			try { state.Session.SetOwner(new CertificateHolder(encoded)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(string encoded, bool option) {
			try { state.Session.SetOwner(new CertificateHolder(encoded, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(byte[] encoded) {
			try { state.Session.SetOwner(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 756, 691) : null)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(byte[] encoded, bool option) {
			try { state.Session.SetOwner(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 71, 0) : null, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(int storeType, string store, string storePassword, string subject) {
			try { state.Session.SetOwner(new CertificateHolder(storeType, store, storePassword, subject)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(int storeType, string store, string storePassword, string subject, bool option) {
			try { state.Session.SetOwner(new CertificateHolder(storeType, store, storePassword, subject, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(int storeType, string store, string storePassword, byte[] encoded) {
			try { state.Session.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 344, 287) : null)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(int storeType, string store, string storePassword, byte[] encoded, bool option) {
			try { state.Session.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 430, 489) : null, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(int storeType, byte[] store, string storePassword, string subject) {
			try { state.Session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 580, 515) : null, storePassword, subject)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(int storeType, byte[] store, string storePassword, string subject, bool option) {
			try { state.Session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 154, 221) : null, storePassword, subject, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(int storeType, byte[] store, string storePassword, byte[] encoded) {
			try { state.Session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 132, 195) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 1, 70) : null)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertificate(int storeType, byte[] store, string storePassword, byte[] encoded, bool option) {
			try { state.Session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 578, 517) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 801, 870) : null, option)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The owner certificate accessors read and change the holder returned by GetOwner in
		/// place.
		/// </summary>
		public string GetOwnerCertEffectiveDate() {
			return state.Session.GetOwner().GetEffectiveDate();
		}

		public byte[] GetOwnerCertEncoded() {
			return state.Session.GetOwner().GetEncoded();
		}

		/// <summary>
		/// A non-null array goes through CloneValue before SetEncoded; null is stored as null.
		/// </summary>
		public void SetOwnerCertEncoded(byte[] value) {
			try { state.Session.GetOwner().SetEncoded(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 195, 132) : null); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertEncoded(byte[] value, int offset, int length) {
			try { state.Session.GetOwner().SetEncoded(BufferHelper.CopyRange(value, offset, length)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertEncoded(string value) {
			try { state.Session.GetOwner().SetEncoded(BufferHelper.FromString(value)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetOwnerCertExpirationDate() {
			return state.Session.GetOwner().GetExpirationDate();
		}

		public string GetOwnerCertExtendedKeyUsage() {
			return state.Session.GetOwner().GetExtendedKeyUsage();
		}

		public void SetOwnerCertExtendedKeyUsage(string value) {
			try { state.Session.GetOwner().SetExtendedKeyUsage(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetOwnerCertFingerprint() {
			return state.Session.GetOwner().GetFingerprint();
		}

		public string GetOwnerCertFingerprintSha1() {
			return state.Session.GetOwner().GetFingerprintSha1();
		}

		public string GetOwnerCertFingerprintSha256() {
			return state.Session.GetOwner().GetFingerprintSha256();
		}

		public bool HasOwnerCertPrivateKey() {
			return state.Session.GetOwner().HasPrivateKey();
		}

		public string GetOwnerCertPrivateKeyContainer() {
			return state.Session.GetOwner().GetPrivateKeyContainer();
		}

		public string GetOwnerCertPublicKey() {
			return state.Session.GetOwner().GetPublicKey();
		}

		public string GetOwnerCertPublicKeyAlgorithm() {
			return state.Session.GetOwner().GetPublicKeyAlgorithm();
		}

		public void SetOwnerCertPublicKeyAlgorithm(string value) {
			try { state.Session.GetOwner().SetPublicKeyAlgorithm(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetOwnerCertPublicKeyLength() {
			return state.Session.GetOwner().GetPublicKeyLength();
		}

		public string GetOwnerCertSerialNumber() {
			return state.Session.GetOwner().GetSerialNumber();
		}

		public string GetOwnerCertSignatureAlgorithm() {
			return state.Session.GetOwner().GetSignatureAlgorithm();
		}

		public byte[] GetOwnerCertStore() {
			return state.Session.GetOwner().GetStore();
		}

		public void SetOwnerCertStore(byte[] value) {
			try { state.Session.GetOwner().SetStore(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 4, 67) : null); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertStore(byte[] value, int offset, int length) {
			try { state.Session.GetOwner().SetStore(BufferHelper.CopyRange(value, offset, length)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetOwnerCertStore(string value) {
			try { state.Session.GetOwner().SetStore(BufferHelper.FromString(value)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetOwnerCertStorePassword() {
			return state.Session.GetOwner().GetStorePassword();
		}

		public void SetOwnerCertStorePassword(string value) {
			try { state.Session.GetOwner().SetStorePassword(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetOwnerCertStoreType() {
			return state.Session.GetOwner().GetStoreType();
		}

		/// <summary>
		/// Same code-to-name table as GetClientCertStoreTypeName; example: 7 returns "PEMKEY_BLOB".
		/// </summary>
		public string GetOwnerCertStoreTypeName() {
			try {
				int storeType = this.GetOwnerCertStoreType();
				switch (storeType) {
					case 0: return "USER";
					case 1: return "MACHINE";
					case 2: return "PFXFILE";
					case 3: return "PFXBLOB";
					case 4: return "JKSFILE";
					case 5: return "JKSBLOB";
					case 6: return "PEMKEY_FILE";
					case 7: return "PEMKEY_BLOB";
					case 8: return "PUBLIC_KEY_FILE";
					case 9: return "PUBLIC_KEY_BLOB";
					case 10: return "SSHPUBLIC_KEY_BLOB";
					case 11: return "P7BFILE";
					case 12: return "P7BBLOB";
					case 13: return "SSHPUBLIC_KEY_FILE";
					case 14: return "PPKFILE";
					case 15: return "PPKBLOB";
					case 16: return "XMLFILE";
					case 17: return "XMLBLOB";
					default: throw new OpmlException("The Enum value '" + storeType + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public void SetOwnerCertStoreType(int value) {
			try { state.Session.GetOwner().SetStoreType(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Same name-to-code table as SetClientCertStoreTypeName, writing through
		/// SetOwnerCertStoreType: "PPKFILE" stores 14.
		/// </summary>
		public void SetOwnerCertStoreTypeName(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 968, 926);
				switch (name) {
					case "USER": this.SetOwnerCertStoreType(0); break;
					case "MACHINE": this.SetOwnerCertStoreType(1); break;
					case "PFXFILE": this.SetOwnerCertStoreType(2); break;
					case "PFXBLOB": this.SetOwnerCertStoreType(3); break;
					case "JKSFILE": this.SetOwnerCertStoreType(4); break;
					case "JKSBLOB": this.SetOwnerCertStoreType(5); break;
					case "PEMKEY_FILE": this.SetOwnerCertStoreType(6); break;
					case "PEMKEY_BLOB": this.SetOwnerCertStoreType(7); break;
					case "PUBLIC_KEY_FILE": this.SetOwnerCertStoreType(8); break;
					case "PUBLIC_KEY_BLOB": this.SetOwnerCertStoreType(9); break;
					case "SSHPUBLIC_KEY_BLOB": this.SetOwnerCertStoreType(10); break;
					case "P7BFILE": this.SetOwnerCertStoreType(11); break;
					case "P7BBLOB": this.SetOwnerCertStoreType(12); break;
					case "SSHPUBLIC_KEY_FILE": this.SetOwnerCertStoreType(13); break;
					case "PPKFILE": this.SetOwnerCertStoreType(14); break;
					case "PPKBLOB": this.SetOwnerCertStoreType(15); break;
					case "XMLFILE": this.SetOwnerCertStoreType(16); break;
					case "XMLBLOB": this.SetOwnerCertStoreType(17); break;
					default: throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public string GetOwnerCertSubject() {
			return state.Session.GetOwner().GetSubject();
		}

		public void SetOwnerCertSubject(string value) {
			try { state.Session.GetOwner().SetSubject(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetOwnerCertSubjectAltNames() {
			return state.Session.GetOwner().GetSubjectAltNames();
		}

		public string GetOwnerCertThumbprintMd5() {
			return state.Session.GetOwner().GetThumbprintMd5();
		}

		public string GetOwnerCertThumbprintSha1() {
			return state.Session.GetOwner().GetThumbprintSha1();
		}

		public string GetOwnerCertThumbprintSha256() {
			return state.Session.GetOwner().GetThumbprintSha256();
		}

		public string GetOwnerCertUsage() {
			return state.Session.GetOwner().GetUsage();
		}

		public void SetOwnerCertUsage(string value) {
			try { state.Session.GetOwner().SetUsage(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetOwnerCertUsageFlags() {
			return state.Session.GetOwner().GetUsageFlags();
		}

		public void SetOwnerCertUsageFlags(int value) {
			try { state.Session.GetOwner().SetUsageFlags(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetOwnerCertVersion() {
			return state.Session.GetOwner().GetVersion();
		}

		/// <summary>
		/// Reads the session's active-mode flag; SetModeActive below writes it through the session
		/// member of the same name.
		/// </summary>
		public bool IsModeActive() {
			return state.Session.IsModeActive();
		}

		public void SetModeActive(bool value) {
			try { state.Session.SetModeActive(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The server certificate accessors act on the holder GetCachedSslCertificate returns;
		/// nothing in this class replaces that holder, so the SetServerCert* members change it in
		/// place.
		/// </summary>
		public string GetServerCertEffectiveDate() {
			return state.Session.GetCachedSslCertificate().GetEffectiveDate();
		}

		public byte[] GetServerCertEncoded() {
			return state.Session.GetCachedSslCertificate().GetEncoded();
		}

		public void SetServerCertEncoded(byte[] value) {
			// Same null handling as the other byte setters: only a non-null array goes through
			// CloneValue.
			try { state.Session.GetCachedSslCertificate().SetEncoded(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 336, 279) : null); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetServerCertEncoded(byte[] value, int offset, int length) {
			try { state.Session.GetCachedSslCertificate().SetEncoded(BufferHelper.CopyRange(value, offset, length)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetServerCertEncoded(string value) {
			try { state.Session.GetCachedSslCertificate().SetEncoded(BufferHelper.FromString(value)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetServerCertExpirationDate() {
			return state.Session.GetCachedSslCertificate().GetExpirationDate();
		}

		public string GetServerCertExtendedKeyUsage() {
			return state.Session.GetCachedSslCertificate().GetExtendedKeyUsage();
		}

		public void SetServerCertExtendedKeyUsage(string value) {
			try { state.Session.GetCachedSslCertificate().SetExtendedKeyUsage(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetServerCertFingerprint() {
			return state.Session.GetCachedSslCertificate().GetFingerprint();
		}

		public string GetServerCertFingerprintSha1() {
			return state.Session.GetCachedSslCertificate().GetFingerprintSha1();
		}

		public string GetServerCertFingerprintSha256() {
			return state.Session.GetCachedSslCertificate().GetFingerprintSha256();
		}

		public bool HasServerCertPrivateKey() {
			return state.Session.GetCachedSslCertificate().HasPrivateKey();
		}

		public string GetServerCertPrivateKeyContainer() {
			return state.Session.GetCachedSslCertificate().GetPrivateKeyContainer();
		}

		public string GetServerCertPublicKey() {
			return state.Session.GetCachedSslCertificate().GetPublicKey();
		}

		public string GetServerCertPublicKeyAlgorithm() {
			return state.Session.GetCachedSslCertificate().GetPublicKeyAlgorithm();
		}

		public void SetServerCertPublicKeyAlgorithm(string value) {
			try { state.Session.GetCachedSslCertificate().SetPublicKeyAlgorithm(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetServerCertPublicKeyLength() {
			return state.Session.GetCachedSslCertificate().GetPublicKeyLength();
		}

		public string GetServerCertSerialNumber() {
			return state.Session.GetCachedSslCertificate().GetSerialNumber();
		}

		public string GetServerCertSignatureAlgorithm() {
			return state.Session.GetCachedSslCertificate().GetSignatureAlgorithm();
		}

		public byte[] GetServerCertStore() {
			return state.Session.GetCachedSslCertificate().GetStore();
		}

		public void SetServerCertStore(byte[] value) {
			try { state.Session.GetCachedSslCertificate().SetStore(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 287, 344) : null); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetServerCertStore(byte[] value, int offset, int length) {
			try { state.Session.GetCachedSslCertificate().SetStore(BufferHelper.CopyRange(value, offset, length)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SetServerCertStore(string value) {
			try { state.Session.GetCachedSslCertificate().SetStore(BufferHelper.FromString(value)); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetServerCertStorePassword() {
			return state.Session.GetCachedSslCertificate().GetStorePassword();
		}

		public void SetServerCertStorePassword(string value) {
			try { state.Session.GetCachedSslCertificate().SetStorePassword(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetServerCertStoreType() {
			return state.Session.GetCachedSslCertificate().GetStoreType();
		}

		/// <summary>
		/// Same table again: 16 returns "XMLFILE", and a code outside 0 to 17 throws wrapped.
		/// </summary>
		public string GetServerCertStoreTypeName() {
			try {
				int storeType = this.GetServerCertStoreType();
				switch (storeType) {
					case 0: return "USER";
					case 1: return "MACHINE";
					case 2: return "PFXFILE";
					case 3: return "PFXBLOB";
					case 4: return "JKSFILE";
					case 5: return "JKSBLOB";
					case 6: return "PEMKEY_FILE";
					case 7: return "PEMKEY_BLOB";
					case 8: return "PUBLIC_KEY_FILE";
					case 9: return "PUBLIC_KEY_BLOB";
					case 10: return "SSHPUBLIC_KEY_BLOB";
					case 11: return "P7BFILE";
					case 12: return "P7BBLOB";
					case 13: return "SSHPUBLIC_KEY_FILE";
					case 14: return "PPKFILE";
					case 15: return "PPKBLOB";
					case 16: return "XMLFILE";
					case 17: return "XMLBLOB";
					default: throw new OpmlException("The Enum value '" + storeType + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public void SetServerCertStoreType(int value) {
			try { state.Session.GetCachedSslCertificate().SetStoreType(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Same names and codes as the client version: "MACHINE" stores 1 through
		/// SetServerCertStoreType.
		/// </summary>
		public void SetServerCertStoreTypeName(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 258, 340);
				switch (name) {
					case "USER": SetServerCertStoreType(0); break;
					case "MACHINE": SetServerCertStoreType(1); break;
					case "PFXFILE": SetServerCertStoreType(2); break;
					case "PFXBLOB": SetServerCertStoreType(3); break;
					case "JKSFILE": SetServerCertStoreType(4); break;
					case "JKSBLOB": SetServerCertStoreType(5); break;
					case "PEMKEY_FILE": SetServerCertStoreType(6); break;
					case "PEMKEY_BLOB": SetServerCertStoreType(7); break;
					case "PUBLIC_KEY_FILE": SetServerCertStoreType(8); break;
					case "PUBLIC_KEY_BLOB": SetServerCertStoreType(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetServerCertStoreType(10); break;
					case "P7BFILE": SetServerCertStoreType(11); break;
					case "P7BBLOB": SetServerCertStoreType(12); break;
					case "SSHPUBLIC_KEY_FILE": SetServerCertStoreType(13); break;
					case "PPKFILE": SetServerCertStoreType(14); break;
					case "PPKBLOB": SetServerCertStoreType(15); break;
					case "XMLFILE": SetServerCertStoreType(16); break;
					case "XMLBLOB": SetServerCertStoreType(17); break;
					default: throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public string GetServerCertSubject() {
			return state.Session.GetCachedSslCertificate().GetSubject();
		}

		public void SetServerCertSubject(string value) {
			try { state.Session.GetCachedSslCertificate().SetSubject(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetServerCertSubjectAltNames() {
			return state.Session.GetCachedSslCertificate().GetSubjectAltNames();
		}

		public string GetServerCertThumbprintMd5() {
			return state.Session.GetCachedSslCertificate().GetThumbprintMd5();
		}

		public string GetServerCertThumbprintSha1() {
			return state.Session.GetCachedSslCertificate().GetThumbprintSha1();
		}

		public string GetServerCertThumbprintSha256() {
			return state.Session.GetCachedSslCertificate().GetThumbprintSha256();
		}

		public string GetServerCertUsage() {
			return state.Session.GetCachedSslCertificate().GetUsage();
		}

		public void SetServerCertUsage(string value) {
			try { state.Session.GetCachedSslCertificate().SetUsage(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetServerCertUsageFlags() {
			return state.Session.GetCachedSslCertificate().GetUsageFlags();
		}

		public void SetServerCertUsageFlags(int value) {
			try { state.Session.GetCachedSslCertificate().SetUsageFlags(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetServerCertVersion() {
			return state.Session.GetCachedSslCertificate().GetVersion();
		}

		/// <summary>
		/// Reads GetConnectionMode, the member the constructor set to 3 (SslNone).
		/// </summary>
		public int GetSslStartMode() {
			return state.Session.GetConnectionMode();
		}

		/// <summary>
		/// Example: after construction this returns "NONE"; after SetSslStartMode(SslExplicit) it
		/// returns "EXPLICIT", provided the session reports the stored code back.
		/// </summary>
		public string GetSslStartModeName() {
			try {
				int mode = this.GetSslStartMode();
				switch (mode) {
					case SslAutomatic: return "AUTOMATIC";
					case SslImplicit: return "IMPLICIT";
					case SslExplicit: return "EXPLICIT";
					case SslNone: return "NONE";
					default: throw new OpmlException("The Enum value '" + mode + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Stores the code without a range check here, so a value outside 0 to 3 shows up as an
		/// error only when GetSslStartModeName runs, unless the session rejects it first.
		/// </summary>
		public void SetSslStartMode(int value) {
			try { state.Session.SetConnectionMode(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// "IMPLICIT" stores SslImplicit, which is 1.
		/// </summary>
		public void SetSslStartModeName(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 256, 342);
				switch (name) {
					case "AUTOMATIC": SetSslStartMode(SslAutomatic); break;
					case "IMPLICIT": SetSslStartMode(SslImplicit); break;
					case "EXPLICIT": SetSslStartMode(SslExplicit); break;
					case "NONE": SetSslStartMode(SslNone); break;
					default: throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Reads GetMessageSizeValue while SetSizeLimit writes SetStartPosition.
		/// </summary>
		public long GetSizeLimit() {
			return state.Session.GetMessageSizeValue();
		}

		public void SetSizeLimit(long value) {
			try { state.Session.SetStartPosition(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Casts the session to ScriptSession and returns the int from IsRunningOnMono; the cast
		/// throws InvalidCastException if the session is not a ScriptSession. SetTimeout writes
		/// SetTimeoutValue, which the constructor set to 60.
		/// </summary>
		public int GetTimeout() {
			return ((ScriptSession)state.Session).IsRunningOnMono();
		}

		public void SetTimeout(int value) {
			try { state.Session.SetTimeoutValue(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads the TCP keep-alive flag; SetKeepAlive writes it through SetTcpKeepAlive.
		/// </summary>
		public bool GetKeepAlive() {
			return state.Session.IsTcpKeepAlive();
		}

		public void SetKeepAlive(bool value) {
			try { state.Session.SetTcpKeepAlive(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Reads GetKerberosSpn; there is no matching setter.
		/// </summary>
		public string GetCertificateName() {
			return state.Session.GetKerberosSpn();
		}

		/// <summary>
		/// Same session member as GetSubject and SetSubject, so the two pairs always report the
		/// same value.
		/// </summary>
		public string GetLocalAddress() {
			return state.Session.GetLocalHost();
		}

		public void SetLocalAddress(string value) {
			try { state.Session.SetLocalHost(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Passes the text to SetTls12SupportedGroups.
		/// </summary>
		public void SetDestination(string value) {
			try { state.Session.SetTls12SupportedGroups(value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Each operation from here to Expunge makes one session call, or two for DeleteFolder,
		/// Subscribe and Examine, and rethrows OpmlException as AgentWrapperException. Connect
		/// calls GetConnectionTimeout and discards any result.
		/// </summary>
		public void Connect() {
			try { state.Session.GetConnectionTimeout(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Disconnect and Logout both call EndAllElements, so they have the same effect.
		/// </summary>
		public void Disconnect() {
			try { state.Session.EndAllElements(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls ResetState on the session.
		/// </summary>
		public void Reset() {
			try { state.Session.ResetState(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Returns what QueryProperty gives for the text, called through a SessionBase cast; a
		/// session that is not a SessionBase throws InvalidCastException, which is not wrapped.
		/// </summary>
		public string Encode(string value) {
			try {
				return ((SessionBase)state.Session).QueryProperty(value);
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Calls GetPollInterval and ignores its result.
		/// </summary>
		public void Flush() {
			try { state.Session.GetPollInterval(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls Interrupt on the session.
		/// </summary>
		public void Abort() {
			try { state.Session.Interrupt(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls NoopCommand on the session.
		/// </summary>
		public void Noop() {
			try { state.Session.NoopCommand(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls GetThreadUICulture and ignores its result.
		/// </summary>
		public void Authenticate() {
			try { state.Session.GetThreadUICulture(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void Logout() {
			try { state.Session.EndAllElements(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The command text goes to SetText; SetRawCommand, used in the constructor, is not
		/// involved.
		/// </summary>
		public void SendCommand(string command) {
			try { state.Session.SetText(command); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls GetAlpnExtension and ignores its result.
		/// </summary>
		public void StartTls() {
			try { state.Session.GetAlpnExtension(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// OpenMailbox and SelectFolder both call FetchHeaders, so they have the same effect.
		/// </summary>
		public void OpenMailbox() {
			try { state.Session.FetchHeaders(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// CloseMailbox, Close and Unselect all call Verify.
		/// </summary>
		public void CloseMailbox() {
			try { state.Session.Verify(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SelectFolder() {
			try { state.Session.FetchHeaders(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// ExpungeFolder and Expunge both call CloseStreams.
		/// </summary>
		public void ExpungeFolder() {
			try { state.Session.CloseStreams(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls IsFlagSet and ignores its result.
		/// </summary>
		public void CreateFolder() {
			try { state.Session.IsFlagSet(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The name is stored with SetBodyText, the setter behind SetMailbox, before
		/// GetSignerCertificate is called; the stored name stays afterwards, replacing any earlier
		/// SetMailbox value. If SetBodyText throws, the second call does not run.
		/// </summary>
		public void DeleteFolder(string name) {
			try { state.Session.SetBodyText(name); state.Session.GetSignerCertificate(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Passes the name to SetFileHashAlgorithm; unlike DeleteFolder it does not touch
		/// SetBodyText.
		/// </summary>
		public void RenameFolder(string name) {
			try { state.Session.SetFileHashAlgorithm(name); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Passes 9 to RunAction; Rename passes 8 to the same member.
		/// </summary>
		public void SearchMessages() {
			try { state.Session.RunAction(9); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls AppendCommand on the session.
		/// </summary>
		public void FetchMessage() {
			try { state.Session.AppendCommand(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls ExpungeAllCommand on the session.
		/// </summary>
		public void StoreFlags() {
			try { state.Session.ExpungeAllCommand(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls GetQuoteChar and ignores its result.
		/// </summary>
		public void CopyMessage() {
			try { state.Session.GetQuoteChar(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls DeleteMessages on the session.
		/// </summary>
		public void MoveMessage() {
			try { state.Session.DeleteMessages(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Returns the result of ParseDateText for the given name.
		/// </summary>
		public string ResolveName(string name) {
			try {
				return state.Session.ParseDateText(name);
			} catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Calls ListMailboxes; the mailbox list read by GetAttachmentCount comes from
		/// GetMailboxList.
		/// </summary>
		public void ListFolders() {
			try { state.Session.ListMailboxes(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls LsubCommand on the session.
		/// </summary>
		public void ListSubscriptions() {
			try { state.Session.LsubCommand(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Same two-step pattern as DeleteFolder: the name goes to SetBodyText, then
		/// UnsubscribeCommand runs.
		/// </summary>
		public void Subscribe(string name) {
			try { state.Session.SetBodyText(name); state.Session.UnsubscribeCommand(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls SetAutoExpunge on the session with no argument.
		/// </summary>
		public void Unsubscribe() {
			try { state.Session.SetAutoExpunge(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls ListCommand on the session.
		/// </summary>
		public void Status() {
			try { state.Session.ListCommand(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Stores the name with SetBodyText and then calls CheckCommand, like DeleteFolder and
		/// Subscribe.
		/// </summary>
		public void Examine(string name) {
			try { state.Session.SetBodyText(name); state.Session.CheckCommand(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls GetPasswordString and ignores its result.
		/// </summary>
		public void Idle() {
			try { state.Session.GetPasswordString(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Both strings go to SetAclRights in the same order.
		/// </summary>
		public void SetCredentials(string name, string value) {
			try { state.Session.SetAclRights(name, value); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The explicit cast to StreamAdapter throws InvalidCastException for any other Stream
		/// type, and that exception is not wrapped; a null stream passes the cast as null.
		/// </summary>
		public void SetStream(System.IO.Stream stream) {
			try { state.Session.RetrieveTo((StreamAdapter)stream); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Calls ThrowPendingErrors; an OpmlException it raises comes out as AgentWrapperException.
		/// </summary>
		public void Check() {
			try { state.Session.ThrowPendingErrors(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void Close() {
			try { state.Session.Verify(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// Passes 8 to RunAction, the member SearchMessages calls with 9.
		/// </summary>
		public void Rename() {
			try { state.Session.RunAction(8); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void Unselect() {
			try { state.Session.Verify(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void Expunge() {
			try { state.Session.CloseStreams(); } catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		/// <summary>
		/// The Write* methods implement IEventSink and IBaseSink. Each checks the handler at call
		/// time and forwards its arguments unchanged, dropping the event when no handler is set;
		/// they are virtual so a subclass can handle events itself.
		/// </summary>
		public virtual void WriteEventNamed(string name, int code, string text) {
			if (state.Handler != null) {
				state.Handler.WriteEventNamed(name, code, text);
			}
		}

		public virtual void WriteEventNumber(int value) {
			if (state.Handler != null) {
				state.Handler.WriteEventNumber(value);
			}
		}

		public virtual void WriteEventKey(int code, string text) {
			if (state.Handler != null) {
				state.Handler.WriteEventKey(code, text);
			}
		}

		public virtual void WriteEventPair(string name, string value) {
			if (state.Handler != null) {
				state.Handler.WriteEventPair(name, value);
			}
		}

		/// <summary>
		/// The flags array is forwarded as the same reference, so a handler that writes into it
		/// changes the array the caller passed.
		/// </summary>
		public virtual void WriteEventFlags(string text, bool[] flags) {
			if (state.Handler != null) {
				state.Handler.WriteEventFlags(text, flags);
			}
		}

		public virtual void WriteEventTriple(string first, string second, string third) {
			if (state.Handler != null) {
				state.Handler.WriteEventTriple(first, second, third);
			}
		}

		public virtual void WriteEventRecord(string first, string second, string third) {
			if (state.Handler != null) {
				state.Handler.WriteEventRecord(first, second, third);
			}
		}

		/// <summary>
		/// Forwards all six arguments in order, including the long size, with no conversion.
		/// </summary>
		public virtual void WriteEventTimed(string first, string second, string third, string fourth, string fifth, long size) {
			if (state.Handler != null) {
				state.Handler.WriteEventTimed(first, second, third, fourth, fifth, size);
			}
		}

		/// <summary>
		/// Forwards the name, the long size and the seven text fields in their original order.
		/// </summary>
		public virtual void WriteEventFull(string name, long size, string field1, string field2, string field3, string field4, string field5, string field6, string field7) {
			if (state.Handler != null) {
				state.Handler.WriteEventFull(name, size, field1, field2, field3, field4, field5, field6, field7);
			}
		}

		public virtual void WriteEventTag(int code, string text) {
			if (state.Handler != null) {
				state.Handler.WriteEventTag(code, text);
			}
		}

		/// <summary>
		/// data and flags are forwarded as the same array references, so changes a handler makes to
		/// them are visible to the caller.
		/// </summary>
		public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags) {
			if (state.Handler != null) {
				state.Handler.WriteBaseBinary(data, first, second, third, flags);
			}
		}

		public virtual void WriteBase(string text) {
			if (state.Handler != null) {
				state.Handler.WriteBase(text);
			}
		}

		public virtual void WriteEventCount(int count) {
			if (state.Handler != null) {
				state.Handler.WriteEventCount(count);
			}
		}

		/// <summary>
		/// Forwards code, size, count and text unchanged; without a handler the event is dropped.
		/// </summary>
		public virtual void WriteEventLarge(int code, long size, int count, string text) {
			if (state.Handler != null) {
				state.Handler.WriteEventLarge(code, size, count, text);
			}
		}
	}
}
