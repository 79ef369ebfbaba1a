/*
 * Wraps a MailerCore object behind an int and string property API for building and sending mail.
 * Every getter and setter forwards to the core, to its attachment and recipient lists, to its
 * firewall settings object, or to one of three certificate objects. Setters and operations catch
 * CoreException from the core and rethrow it as MailerException, while plain getters and the list
 * add, count and resize calls let exceptions through unchanged. Enumerated properties come in
 * pairs: an int form that the core stores, and a ...List string form that maps upper-cased names
 * to the int constants and back, throwing on any value outside its table. The instance also serves
 * as the core's event sink, relaying each Fire call to an optional MailSenderEvents listener.
 */
using System;
using System.Collections;
using System.IO;

namespace APIServer.Mail {
	/// <summary>
	/// Acts as MailerBase, as the core's IMailerEventSink and as IDisposable. One instance owns one
	/// MailerCore from construction until Dispose.
	/// </summary>
	internal class MailSender : MailerBase, IMailerEventSink, IDisposable {
		/// <summary>
		/// Auth mechanism codes stored by the core. The numbering has gaps at 3 and 5.
		/// SetAuthMechanism passes those values to the core without checking them here, but they
		/// have no name, so GetAuthMechanismList throws on them.
		/// </summary>
		public const int AuthMechanismUserPassword	 = 0;
		public const int AuthMechanismCramMD5	 = 1;
		public const int AuthMechanismNTLM	 = 2;
		public const int AuthMechanismSASLPlain	 = 4;
		public const int AuthMechanismKerberos	 = 6;
		public const int AuthMechanismXOAuth2	 = 7;
		/// <summary>
		/// Importance codes 0 to 3. The name tables in GetImportanceList and SetImportanceList must
		/// stay in step with these values.
		/// </summary>
		public const int ImportanceUnspecified	 = 0;
		public const int ImportanceHigh	 = 1;
		public const int ImportanceNormal	 = 2;
		public const int ImportanceLow	 = 3;
		/// <summary>
		/// Priority codes 0 to 3, mapped to names by GetPriorityList and SetPriorityList.
		/// </summary>
		public const int PriorityUnspecified	 = 0;
		public const int PriorityNormal	 = 1;
		public const int PriorityUrgent	 = 2;
		public const int PriorityNonUrgent	 = 3;
		/// <summary>
		/// Sensitivity codes 0 to 3, mapped to names by GetSensitivityList and SetSensitivityList.
		/// </summary>
		public const int SensitivityUnspecified	 = 0;
		public const int SensitivityPersonal	 = 1;
		public const int SensitivityPrivate	 = 2;
		public const int SensitivityCompanyConfidential	 = 3;
		/// <summary>
		/// SSL start mode codes. The constructor sets 3, which is SSLStartModeNone, not 0. A new
		/// sender therefore starts with no SSL start mode rather than automatic.
		/// </summary>
		public const int SSLStartModeAutomatic	 = 0;
		public const int SSLStartModeImplicit	 = 1;
		public const int SSLStartModeExplicit	 = 2;
		public const int SSLStartModeNone	 = 3;
		/// <summary>
		/// Chains to the listener constructor with null. Until SetEventListener is called, every
		/// Fire method returns without doing anything.
		/// </summary>
		public MailSender() : this(null) {}
		/// <summary>
		/// The core that holds all state. Every member except the Fire methods and SetEventListener
		/// reads or writes through it. Dispose sets it back to null.
		/// </summary>
		private MailerCore beanImpl = null;
		/// <summary>
		/// Optional listener. Null is allowed, and each Fire method checks for it before use.
		/// </summary>
		private MailSenderEvents externalEvents = null;
		/// <summary>
		/// Stores the listener before the core is built. Any event the core raises during its own
		/// setup can therefore already reach it.
		/// </summary>
		public MailSender(MailSenderEvents events) {
			externalEvents = events;
			try {
				// The sender passes itself for both constructor arguments. One of those roles is
				// the IMailerEventSink, which this class implements through the Fire methods that
				// relay to externalEvents.
				beanImpl = new MailerCore(this, this);
				// Defaults are applied in a fixed order. The auth mechanism is 0
				// (AuthMechanismUserPassword). The address, server, text and subject fields get
				// empty strings. Importance, priority and sensitivity get 0, the unspecified code
				// of each.
				beanImpl.SetAuthMechanism(0);
				beanImpl.SetBCc("");
				beanImpl.SetCc("");
				beanImpl.SetDeliveryNotificationTo("");
				beanImpl.SetFrom("");
				beanImpl.SetImportance(0);
				beanImpl.SetMailServer("");
				beanImpl.SetMessageText("");
				beanImpl.SetPriority(0);
				beanImpl.SetReadReceiptTo("");
				beanImpl.SetReplyTo("");
				beanImpl.SetReturnPath("");
				beanImpl.SetSensitivity(0);
				// 3 is SSLStartModeNone, so GetSSLStartModeList on a fresh sender returns "NONE".
				beanImpl.SetSSLStartMode(3);
				beanImpl.SetSubject("");
				// Timeout starts at 60. GetTimeout reads it back through ITimeoutHolder.
				beanImpl.SetTimeout(60);
			} catch (CoreException) {
			}
		}
		/// <summary>
		/// Disposes the core and clears the field. A second Dispose call finds null and does
		/// nothing.
		/// </summary>
		public void Dispose() {
			if (beanImpl != null) {
				beanImpl.Dispose();
				beanImpl = null;
			}
		}
		/// <summary>
		/// Replaces the listener at any time. Passing null silences all events from then on,
		/// because each Fire method checks the field at the moment it runs.
		/// </summary>
		public void SetEventListener(MailSenderEvents events) {
			externalEvents = events;
		}
		/// <summary>
		/// Resizes the core's attachment list through ListSizer. There is no try block here, so a
		/// failure surfaces with its own exception type rather than as MailerException.
		/// </summary>
		public void SetAttachmentCount(int count) {
			ListSizer.SetCount<ArrayList>(beanImpl.GetAttachments(), count, 170, '£');
		}
		/// <summary>
		/// Acts on the list returned by GetAttachments. Every attachment member fetches that list
		/// again on each call, so they all see the core's current list rather than a cached one.
		/// </summary>
		public void ClearAttachments() {
			ListClearer.Clear<ArrayList>(beanImpl.GetAttachments(), 160, 220);
		}
		/// <summary>
		/// Each AddAttachmentEntry overload builds one Attachment from its arguments and hands it
		/// to ListAdder with the core's attachment list. This overload leaves every field to the
		/// Attachment default constructor.
		/// </summary>
		public void AddAttachmentEntry() {
			ListAdder.Add<object, ArrayList>(beanImpl.GetAttachments(), new Attachment(), 111, 12);
		}
		public void AddAttachmentEntry(string file) {
			ListAdder.Add<object, ArrayList>(beanImpl.GetAttachments(), new Attachment(file), 596, 567);
		}
		public void AddAttachmentEntry(string file, string name) {
			ListAdder.Add<object, ArrayList>(beanImpl.GetAttachments(), new Attachment(file, name), 24, 123);
		}
		/// <summary>
		/// The stream is cast to DataStream before it reaches Attachment. The caller must supply a
		/// stream that this cast accepts; otherwise the cast fails here, before anything is added.
		/// </summary>
		public void AddAttachmentEntry(string name, Stream inputStream) {
			ListAdder.Add<object, ArrayList>(beanImpl.GetAttachments(), new Attachment(name, (DataStream)inputStream), 18, 113);
		}
		/// <summary>
		/// The argument order here is name, stream, file. The two-string overload takes file first
		/// and name second.
		/// </summary>
		public void AddAttachmentEntry(string name, Stream inputStream, string file) {
			ListAdder.Add<object, ArrayList>(beanImpl.GetAttachments(), new Attachment(name, (DataStream)inputStream, file), 213, 182);
		}
		/// <summary>
		/// Counts through ListCounter over the current attachment list. The result is the upper
		/// bound for the index arguments of the indexed members below.
		/// </summary>
		public int GetAttachmentCount() {
			int retVal = ListCounter.Count<ArrayList>(beanImpl.GetAttachments(), '*', 'O');
			return retVal;
		}
		/// <summary>
		/// Indexed getters fetch the item through ListReader.ItemAt and cast it to Attachment. The
		/// list must hold only Attachment objects for these casts to succeed. Exceptions are not
		/// wrapped here.
		/// </summary>
		public string GetAttachmentFile(int index) {
			string retVal = ((Attachment)ListReader.ItemAt<ArrayList>(beanImpl.GetAttachments(), index, 218, 212)).GetFile();
			return retVal;
		}
		/// <summary>
		/// Indexed setters convert a CoreException from either the lookup or the SetFile call into
		/// MailerException. The matching getter does not do this.
		/// </summary>
		public void SetAttachmentFile(int index, string propValue) {
			try {
				((Attachment)ListReader.ItemAt<ArrayList>(beanImpl.GetAttachments(), index, 996, 1002)).SetFile(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Returns the stored stream cast to Stream. It is the reverse of the DataStream cast used
		/// when the attachment was added.
		/// </summary>
		public Stream GetAttachmentInputStream(int index) {
			Stream retVal = (Stream)((Attachment)ListReader.ItemAt<ArrayList>(beanImpl.GetAttachments(), index, 914, 924)).GetInputStream();
			return retVal;
		}
		/// <summary>
		/// Uses the same DataStream cast as AddAttachmentEntry. The cast runs inside the try, but
		/// only CoreException is converted, so a failed cast keeps its own type.
		/// </summary>
		public void SetAttachmentInputStream(int index, Stream propValue) {
			try {
				((Attachment)ListReader.ItemAt<ArrayList>(beanImpl.GetAttachments(), index, 43, 37)).SetInputStream((DataStream)propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Reads the attachment name through the same ItemAt lookup and Attachment cast as
		/// GetAttachmentFile.
		/// </summary>
		public string GetAttachmentName(int index) {
			string retVal = ((Attachment)ListReader.ItemAt<ArrayList>(beanImpl.GetAttachments(), index, 97, 111)).GetName();
			return retVal;
		}
		public void SetAttachmentName(int index, string propValue) {
			try {
				((Attachment)ListReader.ItemAt<ArrayList>(beanImpl.GetAttachments(), index, 922, 916)).SetName(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Reads the raw int through IMailClient rather than through MailerCore's own members. No
		/// name check is made on the value.
		/// </summary>
		public int GetAuthMechanism() {
			int retVal = ((IMailClient)beanImpl).GetAuthMechanism();
			return retVal;
		}
		/// <summary>
		/// Maps the stored int to its name. For example, 4 gives "SASLPLAIN". The value 3 matches
		/// no case, so the default branch throws CoreException and the catch below turns it into
		/// MailerException. A CoreException from the read itself is wrapped the same way.
		/// </summary>
		public string GetAuthMechanismList() {
			int value;
			string retVal;
			try {
				value = GetAuthMechanism();
				switch (value) {
				case AuthMechanismUserPassword:
					retVal = "USER_PASSWORD";
					break;
				case AuthMechanismCramMD5:
					retVal = "CRAMMD5";
					break;
				case AuthMechanismNTLM:
					retVal = "NTLM";
					break;
				case AuthMechanismSASLPlain:
					retVal = "SASLPLAIN";
					break;
				case AuthMechanismKerberos:
					retVal = "KERBEROS";
					break;
				case AuthMechanismXOAuth2:
					retVal = "XOAUTH2";
					break;
				default:
					// The message is built from three parts around the offending int value.
					// Callers see it inside the MailerException.
					throw new CoreException(TextJoin.Concat<object, object, object>("The Enum value '", value, "' is invalid.", 'χ', 919));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Passes any int to the core with no range check at this level. Any rejection comes from
		/// the core as CoreException and is rethrown as MailerException.
		/// </summary>
		public void SetAuthMechanism(int propValue) {
			try {
				beanImpl.SetAuthMechanism(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Parses a name case-insensitively by upper-casing it first. For example, "ntlm" becomes
		/// "NTLM" and calls SetAuthMechanism(2). Null is rejected before the upper-casing.
		/// </summary>
		public void SetAuthMechanismList(string propValue) {
			try {
				if (propValue == null)
					throw new CoreException("The Enum string value can't be null.");
				// The as-cast yields null if ToUpper returns something that is not a string. A
				// null then matches no case label and falls to default, which throws.
				string upperValue = TextCase.ToUpper<string>(propValue, 968, 'ϵ') as string;
				switch (upperValue) {
				case "USER_PASSWORD":
					SetAuthMechanism(AuthMechanismUserPassword);
					break;
				case "CRAMMD5":
					SetAuthMechanism(AuthMechanismCramMD5);
					break;
				case "NTLM":
					SetAuthMechanism(AuthMechanismNTLM);
					break;
				case "SASLPLAIN":
					SetAuthMechanism(AuthMechanismSASLPlain);
					break;
				case "KERBEROS":
					SetAuthMechanism(AuthMechanismKerberos);
					break;
				case "XOAUTH2":
					SetAuthMechanism(AuthMechanismXOAuth2);
					break;
				default:
					// The message quotes propValue as the caller passed it, not the upper-cased
					// copy. An input of "ntlmx" is reported in its original case.
					throw new CoreException(TextConcat.Concat<string, string, string>("The Enum string value '", propValue, "' is invalid.", '\u0011', 39));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Pass-through getters like this one return the core's value unchanged and let any
		/// exception through unwrapped.
		/// </summary>
		public string GetBCc() {
			string retVal = beanImpl.GetBCc();
			return retVal;
		}
		/// <summary>
		/// Pass-through setters like this one add only the conversion from CoreException to
		/// MailerException.
		/// </summary>
		public void SetBCc(string propValue) {
			try {
				beanImpl.SetBCc(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetCc() {
			string retVal = beanImpl.GetCc();
			return retVal;
		}
		public void SetCc(string propValue) {
			try {
				beanImpl.SetCc(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// This property is write-only: the class has no GetCommand.
		/// </summary>
		public void SetCommand(string propValue) {
			try {
				beanImpl.SetCommand(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public bool GetConnected() {
			bool retVal = beanImpl.GetConnected();
			return retVal;
		}
		/// <summary>
		/// Setting this flag is a separate path into the core from Connect and Disconnect below.
		/// </summary>
		public void SetConnected(bool propValue) {
			try {
				beanImpl.SetConnected(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Starts as an empty string set by the constructor.
		/// </summary>
		public string GetDeliveryNotificationTo() {
			string retVal = beanImpl.GetDeliveryNotificationTo();
			return retVal;
		}
		public void SetDeliveryNotificationTo(string propValue) {
			try {
				beanImpl.SetDeliveryNotificationTo(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Stores null as the core's firewall. ResetFirewall instead installs a freshly built
		/// FirewallSettings.
		/// </summary>
		public void ClearFirewall() {
			try {
				beanImpl.SetFirewall(null);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void ResetFirewall() {
			try {
				beanImpl.SetFirewall(new FirewallSettings());
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The firewall members act on whatever object GetFirewall returns at call time. After
		/// ResetFirewall they therefore see the new settings object, not the earlier one.
		/// </summary>
		public bool GetFirewallAutoDetect() {
			bool retVal = beanImpl.GetFirewall().GetAutoDetect();
			return retVal;
		}
		/// <summary>
		/// The firewall setters call GetFirewall inside the try. A CoreException from that lookup,
		/// as well as from the setter itself, is converted.
		/// </summary>
		public void SetFirewallAutoDetect(bool propValue) {
			try {
				beanImpl.GetFirewall().SetAutoDetect(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetFirewallType() {
			int retVal = beanImpl.GetFirewall().GetFirewallType();
			return retVal;
		}
		/// <summary>
		/// Codes 0 to 3 are the only named firewall types. For example, 2 gives "SOCKS4"; any other
		/// stored value throws and is wrapped.
		/// </summary>
		public string GetFirewallTypeList() {
			int value;
			string retVal;
			try {
				value = GetFirewallType();
				switch (value) {
				case 0:
					retVal = "NONE";
					break;
				case 1:
					retVal = "TUNNEL";
					break;
				case 2:
					retVal = "SOCKS4";
					break;
				case 3:
					retVal = "SOCKS5";
					break;
				default:
					throw new CoreException(TextJoin.Concat<object, object, object>("The Enum value '", value, "' is invalid.", 'ͩ', 825));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Any int passes through to the firewall object. A stored 4, for example, would later make
		/// GetFirewallTypeList throw.
		/// </summary>
		public void SetFirewallType(int propValue) {
			try {
				beanImpl.GetFirewall().SetFirewallType(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Unlike SetAuthMechanismList, this parser checks for a null upper-cased result explicitly
		/// and then tests names with TextCompare.AreEqual in an if chain. A name still maps to 0
		/// through 3 or the call throws. For example, "Tunnel" becomes "TUNNEL" and sets 1.
		/// </summary>
		public void SetFirewallTypeList(string propValue) {
			try {
				if (propValue == null)
					throw new CoreException("The Enum string value can't be null.");
				string upperValue = TextCase.ToUpper<string>(propValue, 557, 'Ȑ') as string;
				if (upperValue == null) {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
				if (TextCompare.AreEqual<string, string>(upperValue, "NONE", 144, 169)) {
					SetFirewallType(0);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "TUNNEL", 812, 789)) {
					SetFirewallType(1);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "SOCKS4", 491, 466)) {
					SetFirewallType(2);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "SOCKS5", 347, 354)) {
					SetFirewallType(3);
				}
				else {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Host, password, port and user all belong to the same firewall object. They are lost
		/// together when ClearFirewall or ResetFirewall replaces it.
		/// </summary>
		public string GetFirewallHost() {
			string retVal = beanImpl.GetFirewall().GetHost();
			return retVal;
		}
		public void SetFirewallHost(string propValue) {
			try {
				beanImpl.GetFirewall().SetHost(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetFirewallPassword() {
			string retVal = beanImpl.GetFirewall().GetPassword();
			return retVal;
		}
		public void SetFirewallPassword(string propValue) {
			try {
				beanImpl.GetFirewall().SetPassword(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetFirewallPort() {
			int retVal = beanImpl.GetFirewall().GetPort();
			return retVal;
		}
		public void SetFirewallPort(int propValue) {
			try {
				beanImpl.GetFirewall().SetPort(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetFirewallUser() {
			string retVal = beanImpl.GetFirewall().GetUser();
			return retVal;
		}
		public void SetFirewallUser(string propValue) {
			try {
				beanImpl.GetFirewall().SetUser(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Starts empty from the constructor. Nothing in this class checks it before Send.
		/// </summary>
		public string GetFrom() {
			string retVal = beanImpl.GetFrom();
			return retVal;
		}
		public void SetFrom(string propValue) {
			try {
				beanImpl.SetFrom(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Read-only: the class has no SetIdle.
		/// </summary>
		public bool GetIdle() {
			bool retVal = beanImpl.GetIdle();
			return retVal;
		}
		public int GetImportance() {
			int retVal = beanImpl.GetImportance();
			return retVal;
		}
		/// <summary>
		/// For example, 1 gives "HIGH". Note that 2 is NORMAL and 3 is LOW, so a higher number does
		/// not mean higher importance.
		/// </summary>
		public string GetImportanceList() {
			int value;
			string retVal;
			try {
				value = GetImportance();
				switch (value) {
				case ImportanceUnspecified:
					retVal = "UNSPECIFIED";
					break;
				case ImportanceHigh:
					retVal = "HIGH";
					break;
				case ImportanceNormal:
					retVal = "NORMAL";
					break;
				case ImportanceLow:
					retVal = "LOW";
					break;
				default:
					throw new CoreException(TextJoin.Concat<object, object, object>("The Enum value '", value, "' is invalid.", 'ǈ', 408));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Any int reaches the core unchecked here. A value the core accepts outside 0 to 3 would
		/// make GetImportanceList throw.
		/// </summary>
		public void SetImportance(int propValue) {
			try {
				beanImpl.SetImportance(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// For example, "low" becomes "LOW" and sets 3. Null input is rejected before upper-casing,
		/// and a null upper-cased result is rejected right after, so TextCompare never receives
		/// null.
		/// </summary>
		public void SetImportanceList(string propValue) {
			try {
				if (propValue == null)
					throw new CoreException("The Enum string value can't be null.");
				string upperValue = TextCase.ToUpper<string>(propValue, 240, 'Í') as string;
				if (upperValue == null) {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
				if (TextCompare.AreEqual<string, string>(upperValue, "UNSPECIFIED", 289, 280)) {
					SetImportance(ImportanceUnspecified);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "HIGH", 80, 105)) {
					SetImportance(ImportanceHigh);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "NORMAL", 750, 727)) {
					SetImportance(ImportanceNormal);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "LOW", 626, 587)) {
					SetImportance(ImportanceLow);
				}
				else {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Read through IMailClient. The class has no setter for the last reply.
		/// </summary>
		public string GetLastReply() {
			string retVal = ((IMailClient)beanImpl).GetLastReply();
			return retVal;
		}
		/// <summary>
		/// The constructor sets no default for LocalHost, so its starting value comes from the
		/// core.
		/// </summary>
		public string GetLocalHost() {
			string retVal = beanImpl.GetLocalHost();
			return retVal;
		}
		public void SetLocalHost(string propValue) {
			try {
				beanImpl.SetLocalHost(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The constructor sets no default for MailPort, unlike MailServer, so its starting value
		/// comes from the core.
		/// </summary>
		public int GetMailPort() {
			int retVal = beanImpl.GetMailPort();
			return retVal;
		}
		public void SetMailPort(int propValue) {
			try {
				beanImpl.SetMailPort(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Starts as an empty string set by the constructor.
		/// </summary>
		public string GetMailServer() {
			string retVal = beanImpl.GetMailServer();
			return retVal;
		}
		public void SetMailServer(string propValue) {
			try {
				beanImpl.SetMailServer(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The message date is held as a string. No parsing or format check is done at this level.
		/// </summary>
		public string GetMessageDate() {
			string retVal = beanImpl.GetMessageDate();
			return retVal;
		}
		public void SetMessageDate(string propValue) {
			try {
				beanImpl.SetMessageDate(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetMessageId() {
			string retVal = beanImpl.GetMessageId();
			return retVal;
		}
		public void SetMessageId(string propValue) {
			try {
				beanImpl.SetMessageId(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The recipient list members mirror the attachment ones. Each call fetches the core's list
		/// again through GetMessageRecipients and resizes it through ListSizer, without wrapping
		/// exceptions.
		/// </summary>
		public void SetMessageRecipientCount(int count) {
			ListSizer.SetCount<ArrayList>(beanImpl.GetMessageRecipients(), count, 162, '«');
		}
		public void ClearMessageRecipients() {
			ListClearer.Clear<ArrayList>(beanImpl.GetMessageRecipients(), 99, 31);
		}
		/// <summary>
		/// These three overloads build a Recipient from nothing, from an address, or from an
		/// address plus a recipient type code, and hand it to ListAdder.
		/// </summary>
		public void AddMessageRecipient() {
			ListAdder.Add<object, ArrayList>(beanImpl.GetMessageRecipients(), new Recipient(), 892, 799);
		}
		public void AddMessageRecipient(string address) {
			ListAdder.Add<object, ArrayList>(beanImpl.GetMessageRecipients(), new Recipient(address), 429, 462);
		}
		public void AddMessageRecipient(string address, int recipientType) {
			ListAdder.Add<object, ArrayList>(beanImpl.GetMessageRecipients(), new Recipient(address, recipientType), 618, 521);
		}
		/// <summary>
		/// Counts through ListCounter over the current recipient list, which bounds the index
		/// arguments below.
		/// </summary>
		public int GetMessageRecipientCount() {
			int retVal = ListCounter.Count<ArrayList>(beanImpl.GetMessageRecipients(), 'Ð', 'µ');
			return retVal;
		}
		/// <summary>
		/// Indexed getters cast items to Recipient, so the recipient list must hold only Recipient
		/// objects.
		/// </summary>
		public string GetMessageRecipientAddress(int index) {
			string retVal = ((Recipient)ListReader.ItemAt<ArrayList>(beanImpl.GetMessageRecipients(), index, 434, 444)).GetAddress();
			return retVal;
		}
		/// <summary>
		/// Converts a CoreException from the lookup or from SetAddress into MailerException. The
		/// getter above does not.
		/// </summary>
		public void SetMessageRecipientAddress(int index, string propValue) {
			try {
				((Recipient)ListReader.ItemAt<ArrayList>(beanImpl.GetMessageRecipients(), index, 852, 858)).SetAddress(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetMessageRecipientName(int index) {
			string retVal = ((Recipient)ListReader.ItemAt<ArrayList>(beanImpl.GetMessageRecipients(), index, 551, 553)).GetName();
			return retVal;
		}
		public void SetMessageRecipientName(int index, string propValue) {
			try {
				((Recipient)ListReader.ItemAt<ArrayList>(beanImpl.GetMessageRecipients(), index, 799, 785)).SetName(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Options are passed to and from the Recipient as a plain string. Nothing is parsed here.
		/// </summary>
		public string GetMessageRecipientOptions(int index) {
			string retVal = ((Recipient)ListReader.ItemAt<ArrayList>(beanImpl.GetMessageRecipients(), index, 301, 291)).GetOptions();
			return retVal;
		}
		public void SetMessageRecipientOptions(int index, string propValue) {
			try {
				((Recipient)ListReader.ItemAt<ArrayList>(beanImpl.GetMessageRecipients(), index, 730, 724)).SetOptions(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The recipient type is an int code. Unlike importance or priority, no name mapping is
		/// offered for it in this class.
		/// </summary>
		public int GetMessageRecipientType(int index) {
			int retVal = ((Recipient)ListReader.ItemAt<ArrayList>(beanImpl.GetMessageRecipients(), index, 972, 962)).GetRecipientType();
			return retVal;
		}
		public void SetMessageRecipientType(int index, int propValue) {
			try {
				((Recipient)ListReader.ItemAt<ArrayList>(beanImpl.GetMessageRecipients(), index, 524, 514)).SetRecipientType(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetMessageText() {
			string retVal = beanImpl.GetMessageText();
			return retVal;
		}
		public void SetMessageText(string propValue) {
			try {
				beanImpl.SetMessageText(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetOtherHeaders() {
			string retVal = beanImpl.GetOtherHeaders();
			return retVal;
		}
		public void SetOtherHeaders(string propValue) {
			try {
				beanImpl.SetOtherHeaders(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The constructor sets no default for the password, so its starting value comes from the
		/// core.
		/// </summary>
		public string GetPassword() {
			string retVal = beanImpl.GetPassword();
			return retVal;
		}
		public void SetPassword(string propValue) {
			try {
				beanImpl.SetPassword(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetPriority() {
			int retVal = beanImpl.GetPriority();
			return retVal;
		}
		/// <summary>
		/// For example, 3 gives "NON_URGENT", spelled with an underscore.
		/// </summary>
		public string GetPriorityList() {
			int value;
			string retVal;
			try {
				value = GetPriority();
				switch (value) {
				case PriorityUnspecified:
					retVal = "UNSPECIFIED";
					break;
				case PriorityNormal:
					retVal = "NORMAL";
					break;
				case PriorityUrgent:
					retVal = "URGENT";
					break;
				case PriorityNonUrgent:
					retVal = "NON_URGENT";
					break;
				default:
					throw new CoreException(TextJoin.Concat<object, object, object>("The Enum value '", value, "' is invalid.", 'Ɍ', 540));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Any int reaches the core unchecked here. GetPriorityList names only 0 to 3.
		/// </summary>
		public void SetPriority(int propValue) {
			try {
				beanImpl.SetPriority(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// For example, "non_urgent" becomes "NON_URGENT" and sets 3. "NONURGENT" without the
		/// underscore matches nothing and throws.
		/// </summary>
		public void SetPriorityList(string propValue) {
			try {
				if (propValue == null)
					throw new CoreException("The Enum string value can't be null.");
				string upperValue = TextCase.ToUpper<string>(propValue, 59, '\u0006') as string;
				if (upperValue == null) {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
				if (TextCompare.AreEqual<string, string>(upperValue, "UNSPECIFIED", 518, 575)) {
					SetPriority(PriorityUnspecified);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "NORMAL", 791, 814)) {
					SetPriority(PriorityNormal);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "URGENT", 427, 402)) {
					SetPriority(PriorityUrgent);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "NON_URGENT", 93, 100)) {
					SetPriority(PriorityNonUrgent);
				}
				else {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetReadReceiptTo() {
			string retVal = beanImpl.GetReadReceiptTo();
			return retVal;
		}
		public void SetReadReceiptTo(string propValue) {
			try {
				beanImpl.SetReadReceiptTo(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetReplyTo() {
			string retVal = beanImpl.GetReplyTo();
			return retVal;
		}
		public void SetReplyTo(string propValue) {
			try {
				beanImpl.SetReplyTo(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetReturnPath() {
			string retVal = beanImpl.GetReturnPath();
			return retVal;
		}
		public void SetReturnPath(string propValue) {
			try {
				beanImpl.SetReturnPath(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetSensitivity() {
			int retVal = beanImpl.GetSensitivity();
			return retVal;
		}
		/// <summary>
		/// For example, 3 gives "COMPANY_CONFIDENTIAL", and 0, the constructor default, gives
		/// "UNSPECIFIED".
		/// </summary>
		public string GetSensitivityList() {
			int value;
			string retVal;
			try {
				value = GetSensitivity();
				switch (value) {
				case SensitivityUnspecified:
					retVal = "UNSPECIFIED";
					break;
				case SensitivityPersonal:
					retVal = "PERSONAL";
					break;
				case SensitivityPrivate:
					retVal = "PRIVATE";
					break;
				case SensitivityCompanyConfidential:
					retVal = "COMPANY_CONFIDENTIAL";
					break;
				default:
					throw new CoreException(TextJoin.Concat<object, object, object>("The Enum value '", value, "' is invalid.", 'N', 30));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Any int reaches the core unchecked here. GetSensitivityList names only 0 to 3.
		/// </summary>
		public void SetSensitivity(int propValue) {
			try {
				beanImpl.SetSensitivity(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// For example, "Private" becomes "PRIVATE" and sets 2. The null input and null result
		/// checks follow the same pattern as SetImportanceList.
		/// </summary>
		public void SetSensitivityList(string propValue) {
			try {
				if (propValue == null)
					throw new CoreException("The Enum string value can't be null.");
				string upperValue = TextCase.ToUpper<string>(propValue, 171, '\u0096') as string;
				if (upperValue == null) {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
				if (TextCompare.AreEqual<string, string>(upperValue, "UNSPECIFIED", 296, 273)) {
					SetSensitivity(SensitivityUnspecified);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "PERSONAL", 115, 74)) {
					SetSensitivity(SensitivityPersonal);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "PRIVATE", 544, 537)) {
					SetSensitivity(SensitivityPrivate);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "COMPANY_CONFIDENTIAL", 917, 940)) {
					SetSensitivity(SensitivityCompanyConfidential);
				}
				else {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// In the SSLAcceptServerCert group, Clear stores null and Reset stores a
		/// default-constructed Certificate. Each overloaded setter builds a new Certificate from
		/// its arguments and replaces the core's current one.
		/// </summary>
		public void ClearSSLAcceptServerCert() {
			try {
				beanImpl.SetSSLAcceptServerCert(null);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void ResetSSLAcceptServerCert() {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate());
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Builds the Certificate from a single bool. What that flag selects is decided by the
		/// Certificate constructor.
		/// </summary>
		public void SetSSLAcceptServerCert(bool value) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(value));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Builds the Certificate from an encoded string, passed as-is. The bool overload below
		/// also forwards a flag.
		/// </summary>
		public void SetSSLAcceptServerCert(string encoded) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(encoded));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLAcceptServerCert(string encoded, bool option) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(encoded, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// A non-null array goes through ArrayCloner.Clone, and the result is cast back to byte[]
		/// before construction. Null skips that call and reaches Certificate as null.
		/// </summary>
		public void SetSSLAcceptServerCert(byte[] encoded) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(encoded != null ? (byte[])ArrayCloner.Clone<Array>(encoded, '˫', 'ˑ') : null));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLAcceptServerCert(byte[] encoded, bool option) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(encoded != null ? (byte[])ArrayCloner.Clone<Array>(encoded, '̇', '̽') : null, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Store overloads take storeType first. Its int codes are those named in
		/// GetSSLAcceptServerCertStoreTypeList, for example 2 for PFXFILE. Here the store is a
		/// string and the certificate is chosen by subject.
		/// </summary>
		public void SetSSLAcceptServerCert(int storeType, string store, string storePassword, string subject) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(storeType, store, storePassword, subject));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLAcceptServerCert(int storeType, string store, string storePassword, string subject, bool option) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(storeType, store, storePassword, subject, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Uses the same store form, but the certificate is given as bytes instead of a subject.
		/// Only the byte array goes through ArrayCloner.
		/// </summary>
		public void SetSSLAcceptServerCert(int storeType, string store, string storePassword, byte[] certData) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(storeType, store, storePassword, certData != null ? (byte[])ArrayCloner.Clone<Array>(certData, 'ɹ', 'Ƀ') : null));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLAcceptServerCert(int storeType, string store, string storePassword, byte[] certData, bool option) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(storeType, store, storePassword, certData != null ? (byte[])ArrayCloner.Clone<Array>(certData, 'Ő', 'Ū') : null, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The store is given as bytes. The store array, and in the overloads below also certData,
		/// passes through ArrayCloner when it is not null. Each array is checked for null
		/// separately.
		/// </summary>
		public void SetSSLAcceptServerCert(int storeType, byte[] store, string storePassword, string subject) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(storeType, store != null ? (byte[])ArrayCloner.Clone<Array>(store, '͘', '͢') : null, storePassword, subject));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLAcceptServerCert(int storeType, byte[] store, string storePassword, string subject, bool option) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(storeType, store != null ? (byte[])ArrayCloner.Clone<Array>(store, '=', '\u0007') : null, storePassword, subject, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLAcceptServerCert(int storeType, byte[] store, string storePassword, byte[] certData) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(storeType, store != null ? (byte[])ArrayCloner.Clone<Array>(store, 'Ǥ', 'Ǟ') : null, storePassword, certData != null ? (byte[])ArrayCloner.Clone<Array>(certData, 'ȹ', 'ȃ') : null));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLAcceptServerCert(int storeType, byte[] store, string storePassword, byte[] certData, bool option) {
			try {
				beanImpl.SetSSLAcceptServerCert(new Certificate(storeType, store != null ? (byte[])ArrayCloner.Clone<Array>(store, '\u0015', '/') : null, storePassword, certData != null ? (byte[])ArrayCloner.Clone<Array>(certData, 'λ', '\u0381') : null, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The property accessors read or change the Certificate the core currently holds. A
		/// Set*Encoded or Set*Store call acts on that object instead of constructing a new
		/// Certificate as the SetSSLAcceptServerCert overloads do.
		/// </summary>
		public string GetSSLAcceptServerCertEffectiveDate() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetEffectiveDate();
			return retVal;
		}
		/// <summary>
		/// Returns whatever GetEncoded yields, cast to byte[]. No ArrayCloner step runs on the way
		/// out, unlike on the way in.
		/// </summary>
		public byte[] GetSSLAcceptServerCertEncoded() {
			byte[] retVal = (byte[])beanImpl.GetSSLAcceptServerCert().GetEncoded();
			return retVal;
		}
		public void SetSSLAcceptServerCertEncoded(byte[] propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetEncoded(propValue != null ? (byte[])ArrayCloner.Clone<Array>(propValue, 'H', 'r') : null);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Hands the array with its offset and length to ByteData.Slice. This method checks no
		/// bounds itself.
		/// </summary>
		public void SetSSLAcceptServerCertEncoded(byte[] propValue, int offset, int length) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetEncoded(ByteData.Slice(propValue, offset, length));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The string form goes through ByteData.FromEncoded before SetEncoded.
		/// </summary>
		public void SetSSLAcceptServerCertEncoded(string propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetEncoded(ByteData.FromEncoded(propValue));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLAcceptServerCertExpirationDate() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetExpirationDate();
			return retVal;
		}
		public string GetSSLAcceptServerCertExtendedKeyUsage() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetExtendedKeyUsage();
			return retVal;
		}
		public void SetSSLAcceptServerCertExtendedKeyUsage(string propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetExtendedKeyUsage(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLAcceptServerCertFingerprint() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetFingerprint();
			return retVal;
		}
		public string GetSSLAcceptServerCertFingerprintSHA1() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetFingerprintSHA1();
			return retVal;
		}
		public string GetSSLAcceptServerCertIssuer() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetIssuer();
			return retVal;
		}
		public bool GetSSLAcceptServerCertPrivateKeyAvailable() {
			bool retVal = beanImpl.GetSSLAcceptServerCert().GetPrivateKeyAvailable();
			return retVal;
		}
		public string GetSSLAcceptServerCertPrivateKeyContainer() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetPrivateKeyContainer();
			return retVal;
		}
		public string GetSSLAcceptServerCertPublicKey() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetPublicKey();
			return retVal;
		}
		public string GetSSLAcceptServerCertPublicKeyAlgorithm() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetPublicKeyAlgorithm();
			return retVal;
		}
		public void SetSSLAcceptServerCertPublicKeyAlgorithm(string propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetPublicKeyAlgorithm(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Reports the public key length as an int taken from the current accept certificate.
		/// </summary>
		public int GetSSLAcceptServerCertPublicKeyLength() {
			int retVal = beanImpl.GetSSLAcceptServerCert().GetPublicKeyLength();
			return retVal;
		}
		public string GetSSLAcceptServerCertSerialNumber() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetSerialNumber();
			return retVal;
		}
		public string GetSSLAcceptServerCertSignatureAlgorithm() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetSignatureAlgorithm();
			return retVal;
		}
		public byte[] GetSSLAcceptServerCertStore() {
			byte[] retVal = (byte[])beanImpl.GetSSLAcceptServerCert().GetStore();
			return retVal;
		}
		/// <summary>
		/// Uses the same null check and ArrayCloner step as SetSSLAcceptServerCertEncoded, applied
		/// to the store bytes.
		/// </summary>
		public void SetSSLAcceptServerCertStore(byte[] propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetStore(propValue != null ? (byte[])ArrayCloner.Clone<Array>(propValue, 'ɦ', 'ɜ') : null);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLAcceptServerCertStore(byte[] propValue, int offset, int length) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetStore(ByteData.Slice(propValue, offset, length));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLAcceptServerCertStore(string propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetStore(ByteData.FromEncoded(propValue));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLAcceptServerCertStorePassword() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetStorePassword();
			return retVal;
		}
		public void SetSSLAcceptServerCertStorePassword(string propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetStorePassword(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetSSLAcceptServerCertStoreType() {
			int retVal = beanImpl.GetSSLAcceptServerCert().GetStoreType();
			return retVal;
		}
		/// <summary>
		/// Names 18 store types, numbered 0 to 17. The table is not grouped in pairs:
		/// SSHPUBLIC_KEY_BLOB is 10 but SSHPUBLIC_KEY_FILE is 13. The same table appears in the
		/// SSLCert and SSLServerCert groups, so any change must be made in all six store-type name
		/// methods.
		/// </summary>
		public string GetSSLAcceptServerCertStoreTypeList() {
			int value;
			string retVal;
			try {
				value = GetSSLAcceptServerCertStoreType();
				switch (value) {
				case 0:
					retVal = "USER";
					break;
				case 1:
					retVal = "MACHINE";
					break;
				case 2:
					retVal = "PFXFILE";
					break;
				case 3:
					retVal = "PFXBLOB";
					break;
				case 4:
					retVal = "JKSFILE";
					break;
				case 5:
					retVal = "JKSBLOB";
					break;
				case 6:
					retVal = "PEMKEY_FILE";
					break;
				case 7:
					retVal = "PEMKEY_BLOB";
					break;
				case 8:
					retVal = "PUBLIC_KEY_FILE";
					break;
				case 9:
					retVal = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					retVal = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					retVal = "P7BFILE";
					break;
				case 12:
					retVal = "P7BBLOB";
					break;
				case 13:
					retVal = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					retVal = "PPKFILE";
					break;
				case 15:
					retVal = "PPKBLOB";
					break;
				case 16:
					retVal = "XMLFILE";
					break;
				case 17:
					retVal = "XMLBLOB";
					break;
				default:
					throw new CoreException(TextJoin.Concat<object, object, object>("The Enum value '", value, "' is invalid.", 'ɗ', 519));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Stores any int without a range check here. A value above 17 read back makes
		/// GetSSLAcceptServerCertStoreTypeList throw.
		/// </summary>
		public void SetSSLAcceptServerCertStoreType(int propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetStoreType(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// For example, "pemkey_blob" becomes "PEMKEY_BLOB" and sets 7. A null from ToUpper falls
		/// to default through the switch, so no separate null check is needed here.
		/// </summary>
		public void SetSSLAcceptServerCertStoreTypeList(string propValue) {
			try {
				if (propValue == null)
					throw new CoreException("The Enum string value can't be null.");
				string upperValue = TextCase.ToUpper<string>(propValue, 728, '˥') as string;
				switch (upperValue) {
				case "USER":
					SetSSLAcceptServerCertStoreType(0);
					break;
				case "MACHINE":
					SetSSLAcceptServerCertStoreType(1);
					break;
				case "PFXFILE":
					SetSSLAcceptServerCertStoreType(2);
					break;
				case "PFXBLOB":
					SetSSLAcceptServerCertStoreType(3);
					break;
				case "JKSFILE":
					SetSSLAcceptServerCertStoreType(4);
					break;
				case "JKSBLOB":
					SetSSLAcceptServerCertStoreType(5);
					break;
				case "PEMKEY_FILE":
					SetSSLAcceptServerCertStoreType(6);
					break;
				case "PEMKEY_BLOB":
					SetSSLAcceptServerCertStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSSLAcceptServerCertStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSSLAcceptServerCertStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSSLAcceptServerCertStoreType(10);
					break;
				case "P7BFILE":
					SetSSLAcceptServerCertStoreType(11);
					break;
				case "P7BBLOB":
					SetSSLAcceptServerCertStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSSLAcceptServerCertStoreType(13);
					break;
				case "PPKFILE":
					SetSSLAcceptServerCertStoreType(14);
					break;
				case "PPKBLOB":
					SetSSLAcceptServerCertStoreType(15);
					break;
				case "XMLFILE":
					SetSSLAcceptServerCertStoreType(16);
					break;
				case "XMLBLOB":
					SetSSLAcceptServerCertStoreType(17);
					break;
				default:
					throw new CoreException(TextConcat.Concat<string, string, string>("The Enum string value '", propValue, "' is invalid.", 'ȣ', 533));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLAcceptServerCertSubject() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetSubject();
			return retVal;
		}
		public void SetSSLAcceptServerCertSubject(string propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetSubject(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLAcceptServerCertSubjectAltNames() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetSubjectAltNames();
			return retVal;
		}
		public string GetSSLAcceptServerCertThumbprintMD5() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetThumbprintMD5();
			return retVal;
		}
		public string GetSSLAcceptServerCertThumbprintSHA1() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetThumbprintSHA1();
			return retVal;
		}
		public string GetSSLAcceptServerCertThumbprintSHA256() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetThumbprintSHA256();
			return retVal;
		}
		public string GetSSLAcceptServerCertUsage() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetUsage();
			return retVal;
		}
		public void SetSSLAcceptServerCertUsage(string propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetUsage(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Usage flags are handled as a raw int, separate from the string returned by
		/// GetSSLAcceptServerCertUsage.
		/// </summary>
		public int GetSSLAcceptServerCertUsageFlags() {
			int retVal = beanImpl.GetSSLAcceptServerCert().GetUsageFlags();
			return retVal;
		}
		public void SetSSLAcceptServerCertUsageFlags(int propValue) {
			try {
				beanImpl.GetSSLAcceptServerCert().SetUsageFlags(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLAcceptServerCertVersion() {
			string retVal = beanImpl.GetSSLAcceptServerCert().GetVersion();
			return retVal;
		}
		/// <summary>
		/// The SSLCert group repeats the Clear, Reset and overloaded-set pattern of
		/// SSLAcceptServerCert, but acts on the core's SSLCert property.
		/// </summary>
		public void ClearSSLCert() {
			try {
				beanImpl.SetSSLCert(null);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void ResetSSLCert() {
			try {
				beanImpl.SetSSLCert(new Certificate());
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(bool value) {
			try {
				beanImpl.SetSSLCert(new Certificate(value));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(string encoded) {
			try {
				beanImpl.SetSSLCert(new Certificate(encoded));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(string encoded, bool option) {
			try {
				beanImpl.SetSSLCert(new Certificate(encoded, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Applies the same null check and ArrayCloner step as the matching SSLAcceptServerCert
		/// overload.
		/// </summary>
		public void SetSSLCert(byte[] encoded) {
			try {
				beanImpl.SetSSLCert(new Certificate(encoded != null ? (byte[])ArrayCloner.Clone<Array>(encoded, '\u009A', '\u00A0') : null));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(byte[] encoded, bool option) {
			try {
				beanImpl.SetSSLCert(new Certificate(encoded != null ? (byte[])ArrayCloner.Clone<Array>(encoded, 'ǅ', 'ǿ') : null, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(int storeType, string store, string storePassword, string subject) {
			try {
				beanImpl.SetSSLCert(new Certificate(storeType, store, storePassword, subject));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(int storeType, string store, string storePassword, string subject, bool option) {
			try {
				beanImpl.SetSSLCert(new Certificate(storeType, store, storePassword, subject, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(int storeType, string store, string storePassword, byte[] certData) {
			try {
				beanImpl.SetSSLCert(new Certificate(storeType, store, storePassword, certData != null ? (byte[])ArrayCloner.Clone<Array>(certData, 's', 'I') : null));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(int storeType, string store, string storePassword, byte[] certData, bool option) {
			try {
				beanImpl.SetSSLCert(new Certificate(storeType, store, storePassword, certData != null ? (byte[])ArrayCloner.Clone<Array>(certData, 'Ø', 'â') : null, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(int storeType, byte[] store, string storePassword, string subject) {
			try {
				beanImpl.SetSSLCert(new Certificate(storeType, store != null ? (byte[])ArrayCloner.Clone<Array>(store, 'ǵ', 'Ǐ') : null, storePassword, subject));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(int storeType, byte[] store, string storePassword, string subject, bool option) {
			try {
				beanImpl.SetSSLCert(new Certificate(storeType, store != null ? (byte[])ArrayCloner.Clone<Array>(store, 'Ͳ', '͈') : null, storePassword, subject, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCert(int storeType, byte[] store, string storePassword, byte[] certData) {
			try {
				beanImpl.SetSSLCert(new Certificate(storeType, store != null ? (byte[])ArrayCloner.Clone<Array>(store, 'Ͽ', 'υ') : null, storePassword, certData != null ? (byte[])ArrayCloner.Clone<Array>(certData, '̬', '̖') : null));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Both byte arrays are handled independently, so one may be null while the other is passed
		/// through ArrayCloner.
		/// </summary>
		public void SetSSLCert(int storeType, byte[] store, string storePassword, byte[] certData, bool option) {
			try {
				beanImpl.SetSSLCert(new Certificate(storeType, store != null ? (byte[])ArrayCloner.Clone<Array>(store, 'ǻ', 'ǁ') : null, storePassword, certData != null ? (byte[])ArrayCloner.Clone<Array>(certData, 'ʴ', 'ʎ') : null, option));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The SSLCert property accessors act on the Certificate the core currently holds. After
		/// ClearSSLCert or ResetSSLCert they see whatever object was stored.
		/// </summary>
		public string GetSSLCertEffectiveDate() {
			string retVal = beanImpl.GetSSLCert().GetEffectiveDate();
			return retVal;
		}
		public byte[] GetSSLCertEncoded() {
			byte[] retVal = (byte[])beanImpl.GetSSLCert().GetEncoded();
			return retVal;
		}
		public void SetSSLCertEncoded(byte[] propValue) {
			try {
				beanImpl.GetSSLCert().SetEncoded(propValue != null ? (byte[])ArrayCloner.Clone<Array>(propValue, 'Ǔ', 'ǩ') : null);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCertEncoded(byte[] propValue, int offset, int length) {
			try {
				beanImpl.GetSSLCert().SetEncoded(ByteData.Slice(propValue, offset, length));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCertEncoded(string propValue) {
			try {
				beanImpl.GetSSLCert().SetEncoded(ByteData.FromEncoded(propValue));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLCertExpirationDate() {
			string retVal = beanImpl.GetSSLCert().GetExpirationDate();
			return retVal;
		}
		public string GetSSLCertExtendedKeyUsage() {
			string retVal = beanImpl.GetSSLCert().GetExtendedKeyUsage();
			return retVal;
		}
		public void SetSSLCertExtendedKeyUsage(string propValue) {
			try {
				beanImpl.GetSSLCert().SetExtendedKeyUsage(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLCertFingerprint() {
			string retVal = beanImpl.GetSSLCert().GetFingerprint();
			return retVal;
		}
		public string GetSSLCertFingerprintSHA1() {
			string retVal = beanImpl.GetSSLCert().GetFingerprintSHA1();
			return retVal;
		}
		public string GetSSLCertIssuer() {
			string retVal = beanImpl.GetSSLCert().GetIssuer();
			return retVal;
		}
		public bool GetSSLCertPrivateKeyAvailable() {
			bool retVal = beanImpl.GetSSLCert().GetPrivateKeyAvailable();
			return retVal;
		}
		public string GetSSLCertPrivateKeyContainer() {
			string retVal = beanImpl.GetSSLCert().GetPrivateKeyContainer();
			return retVal;
		}
		public string GetSSLCertPublicKey() {
			string retVal = beanImpl.GetSSLCert().GetPublicKey();
			return retVal;
		}
		public string GetSSLCertPublicKeyAlgorithm() {
			string retVal = beanImpl.GetSSLCert().GetPublicKeyAlgorithm();
			return retVal;
		}
		public void SetSSLCertPublicKeyAlgorithm(string propValue) {
			try {
				beanImpl.GetSSLCert().SetPublicKeyAlgorithm(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetSSLCertPublicKeyLength() {
			int retVal = beanImpl.GetSSLCert().GetPublicKeyLength();
			return retVal;
		}
		public string GetSSLCertSerialNumber() {
			string retVal = beanImpl.GetSSLCert().GetSerialNumber();
			return retVal;
		}
		public string GetSSLCertSignatureAlgorithm() {
			string retVal = beanImpl.GetSSLCert().GetSignatureAlgorithm();
			return retVal;
		}
		public byte[] GetSSLCertStore() {
			byte[] retVal = (byte[])beanImpl.GetSSLCert().GetStore();
			return retVal;
		}
		public void SetSSLCertStore(byte[] propValue) {
			try {
				beanImpl.GetSSLCert().SetStore(propValue != null ? (byte[])ArrayCloner.Clone<Array>(propValue, 'ˬ', '˖') : null);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCertStore(byte[] propValue, int offset, int length) {
			try {
				beanImpl.GetSSLCert().SetStore(ByteData.Slice(propValue, offset, length));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLCertStore(string propValue) {
			try {
				beanImpl.GetSSLCert().SetStore(ByteData.FromEncoded(propValue));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLCertStorePassword() {
			string retVal = beanImpl.GetSSLCert().GetStorePassword();
			return retVal;
		}
		public void SetSSLCertStorePassword(string propValue) {
			try {
				beanImpl.GetSSLCert().SetStorePassword(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetSSLCertStoreType() {
			int retVal = beanImpl.GetSSLCert().GetStoreType();
			return retVal;
		}
		/// <summary>
		/// Uses the same 0 to 17 table as GetSSLAcceptServerCertStoreTypeList. For example, 16
		/// gives "XMLFILE".
		/// </summary>
		public string GetSSLCertStoreTypeList() {
			int value;
			string retVal;
			try {
				value = GetSSLCertStoreType();
				switch (value) {
				case 0:
					retVal = "USER";
					break;
				case 1:
					retVal = "MACHINE";
					break;
				case 2:
					retVal = "PFXFILE";
					break;
				case 3:
					retVal = "PFXBLOB";
					break;
				case 4:
					retVal = "JKSFILE";
					break;
				case 5:
					retVal = "JKSBLOB";
					break;
				case 6:
					retVal = "PEMKEY_FILE";
					break;
				case 7:
					retVal = "PEMKEY_BLOB";
					break;
				case 8:
					retVal = "PUBLIC_KEY_FILE";
					break;
				case 9:
					retVal = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					retVal = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					retVal = "P7BFILE";
					break;
				case 12:
					retVal = "P7BBLOB";
					break;
				case 13:
					retVal = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					retVal = "PPKFILE";
					break;
				case 15:
					retVal = "PPKBLOB";
					break;
				case 16:
					retVal = "XMLFILE";
					break;
				case 17:
					retVal = "XMLBLOB";
					break;
				default:
					throw new CoreException(TextJoin.Concat<object, object, object>("The Enum value '", value, "' is invalid.", 'ɳ', 547));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Any int passes through. A value outside 0 to 17 later makes GetSSLCertStoreTypeList
		/// throw.
		/// </summary>
		public void SetSSLCertStoreType(int propValue) {
			try {
				beanImpl.GetSSLCert().SetStoreType(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// For example, "MACHINE" or "machine" sets 1.
		/// </summary>
		public void SetSSLCertStoreTypeList(string propValue) {
			try {
				if (propValue == null)
					throw new CoreException("The Enum string value can't be null.");
				string upperValue = TextCase.ToUpper<string>(propValue, 449, 'Ǽ') as string;
				switch (upperValue) {
				case "USER":
					SetSSLCertStoreType(0);
					break;
				case "MACHINE":
					SetSSLCertStoreType(1);
					break;
				case "PFXFILE":
					SetSSLCertStoreType(2);
					break;
				case "PFXBLOB":
					SetSSLCertStoreType(3);
					break;
				case "JKSFILE":
					SetSSLCertStoreType(4);
					break;
				case "JKSBLOB":
					SetSSLCertStoreType(5);
					break;
				case "PEMKEY_FILE":
					SetSSLCertStoreType(6);
					break;
				case "PEMKEY_BLOB":
					SetSSLCertStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSSLCertStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSSLCertStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSSLCertStoreType(10);
					break;
				case "P7BFILE":
					SetSSLCertStoreType(11);
					break;
				case "P7BBLOB":
					SetSSLCertStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSSLCertStoreType(13);
					break;
				case "PPKFILE":
					SetSSLCertStoreType(14);
					break;
				case "PPKBLOB":
					SetSSLCertStoreType(15);
					break;
				case "XMLFILE":
					SetSSLCertStoreType(16);
					break;
				case "XMLBLOB":
					SetSSLCertStoreType(17);
					break;
				default:
					throw new CoreException(TextConcat.Concat<string, string, string>("The Enum string value '", propValue, "' is invalid.", '"', 20));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLCertSubject() {
			string retVal = beanImpl.GetSSLCert().GetSubject();
			return retVal;
		}
		public void SetSSLCertSubject(string propValue) {
			try {
				beanImpl.GetSSLCert().SetSubject(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLCertSubjectAltNames() {
			string retVal = beanImpl.GetSSLCert().GetSubjectAltNames();
			return retVal;
		}
		public string GetSSLCertThumbprintMD5() {
			string retVal = beanImpl.GetSSLCert().GetThumbprintMD5();
			return retVal;
		}
		public string GetSSLCertThumbprintSHA1() {
			string retVal = beanImpl.GetSSLCert().GetThumbprintSHA1();
			return retVal;
		}
		public string GetSSLCertThumbprintSHA256() {
			string retVal = beanImpl.GetSSLCert().GetThumbprintSHA256();
			return retVal;
		}
		public string GetSSLCertUsage() {
			string retVal = beanImpl.GetSSLCert().GetUsage();
			return retVal;
		}
		public void SetSSLCertUsage(string propValue) {
			try {
				beanImpl.GetSSLCert().SetUsage(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetSSLCertUsageFlags() {
			int retVal = beanImpl.GetSSLCert().GetUsageFlags();
			return retVal;
		}
		public void SetSSLCertUsageFlags(int propValue) {
			try {
				beanImpl.GetSSLCert().SetUsageFlags(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLCertVersion() {
			string retVal = beanImpl.GetSSLCert().GetVersion();
			return retVal;
		}
		/// <summary>
		/// SSLEnabled is a bool separate from SSLStartMode. This class does not tie the two
		/// together.
		/// </summary>
		public bool GetSSLEnabled() {
			bool retVal = beanImpl.GetSSLEnabled();
			return retVal;
		}
		public void SetSSLEnabled(bool propValue) {
			try {
				beanImpl.SetSSLEnabled(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// The SSLServerCert group has no Clear, Reset or whole-certificate setters. It only
		/// exposes fields of the Certificate returned by GetSSLServerCert, so every change goes to
		/// that existing object.
		/// </summary>
		public string GetSSLServerCertEffectiveDate() {
			string retVal = beanImpl.GetSSLServerCert().GetEffectiveDate();
			return retVal;
		}
		public byte[] GetSSLServerCertEncoded() {
			byte[] retVal = (byte[])beanImpl.GetSSLServerCert().GetEncoded();
			return retVal;
		}
		/// <summary>
		/// Applies the same null check and ArrayCloner step as the other Encoded setters.
		/// </summary>
		public void SetSSLServerCertEncoded(byte[] propValue) {
			try {
				beanImpl.GetSSLServerCert().SetEncoded(propValue != null ? (byte[])ArrayCloner.Clone<Array>(propValue, 'ͫ', '͑') : null);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLServerCertEncoded(byte[] propValue, int offset, int length) {
			try {
				beanImpl.GetSSLServerCert().SetEncoded(ByteData.Slice(propValue, offset, length));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLServerCertEncoded(string propValue) {
			try {
				beanImpl.GetSSLServerCert().SetEncoded(ByteData.FromEncoded(propValue));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLServerCertExpirationDate() {
			string retVal = beanImpl.GetSSLServerCert().GetExpirationDate();
			return retVal;
		}
		public string GetSSLServerCertExtendedKeyUsage() {
			string retVal = beanImpl.GetSSLServerCert().GetExtendedKeyUsage();
			return retVal;
		}
		public void SetSSLServerCertExtendedKeyUsage(string propValue) {
			try {
				beanImpl.GetSSLServerCert().SetExtendedKeyUsage(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLServerCertFingerprint() {
			string retVal = beanImpl.GetSSLServerCert().GetFingerprint();
			return retVal;
		}
		public string GetSSLServerCertFingerprintSHA1() {
			string retVal = beanImpl.GetSSLServerCert().GetFingerprintSHA1();
			return retVal;
		}
		public string GetSSLServerCertIssuer() {
			string retVal = beanImpl.GetSSLServerCert().GetIssuer();
			return retVal;
		}
		public bool GetSSLServerCertPrivateKeyAvailable() {
			bool retVal = beanImpl.GetSSLServerCert().GetPrivateKeyAvailable();
			return retVal;
		}
		public string GetSSLServerCertPrivateKeyContainer() {
			string retVal = beanImpl.GetSSLServerCert().GetPrivateKeyContainer();
			return retVal;
		}
		public string GetSSLServerCertPublicKey() {
			string retVal = beanImpl.GetSSLServerCert().GetPublicKey();
			return retVal;
		}
		public string GetSSLServerCertPublicKeyAlgorithm() {
			string retVal = beanImpl.GetSSLServerCert().GetPublicKeyAlgorithm();
			return retVal;
		}
		public void SetSSLServerCertPublicKeyAlgorithm(string propValue) {
			try {
				beanImpl.GetSSLServerCert().SetPublicKeyAlgorithm(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetSSLServerCertPublicKeyLength() {
			int retVal = beanImpl.GetSSLServerCert().GetPublicKeyLength();
			return retVal;
		}
		public string GetSSLServerCertSerialNumber() {
			string retVal = beanImpl.GetSSLServerCert().GetSerialNumber();
			return retVal;
		}
		public string GetSSLServerCertSignatureAlgorithm() {
			string retVal = beanImpl.GetSSLServerCert().GetSignatureAlgorithm();
			return retVal;
		}
		public byte[] GetSSLServerCertStore() {
			byte[] retVal = (byte[])beanImpl.GetSSLServerCert().GetStore();
			return retVal;
		}
		public void SetSSLServerCertStore(byte[] propValue) {
			try {
				beanImpl.GetSSLServerCert().SetStore(propValue != null ? (byte[])ArrayCloner.Clone<Array>(propValue, '˯', '˕') : null);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLServerCertStore(byte[] propValue, int offset, int length) {
			try {
				beanImpl.GetSSLServerCert().SetStore(ByteData.Slice(propValue, offset, length));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void SetSSLServerCertStore(string propValue) {
			try {
				beanImpl.GetSSLServerCert().SetStore(ByteData.FromEncoded(propValue));
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLServerCertStorePassword() {
			string retVal = beanImpl.GetSSLServerCert().GetStorePassword();
			return retVal;
		}
		public void SetSSLServerCertStorePassword(string propValue) {
			try {
				beanImpl.GetSSLServerCert().SetStorePassword(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetSSLServerCertStoreType() {
			int retVal = beanImpl.GetSSLServerCert().GetStoreType();
			return retVal;
		}
		/// <summary>
		/// This is the third copy of the store-type table. For example, 0 gives "USER".
		/// </summary>
		public string GetSSLServerCertStoreTypeList() {
			int value;
			string retVal;
			try {
				value = GetSSLServerCertStoreType();
				switch (value) {
				case 0:
					retVal = "USER";
					break;
				case 1:
					retVal = "MACHINE";
					break;
				case 2:
					retVal = "PFXFILE";
					break;
				case 3:
					retVal = "PFXBLOB";
					break;
				case 4:
					retVal = "JKSFILE";
					break;
				case 5:
					retVal = "JKSBLOB";
					break;
				case 6:
					retVal = "PEMKEY_FILE";
					break;
				case 7:
					retVal = "PEMKEY_BLOB";
					break;
				case 8:
					retVal = "PUBLIC_KEY_FILE";
					break;
				case 9:
					retVal = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					retVal = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					retVal = "P7BFILE";
					break;
				case 12:
					retVal = "P7BBLOB";
					break;
				case 13:
					retVal = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					retVal = "PPKFILE";
					break;
				case 15:
					retVal = "PPKBLOB";
					break;
				case 16:
					retVal = "XMLFILE";
					break;
				case 17:
					retVal = "XMLBLOB";
					break;
				default:
					throw new CoreException(TextJoin.Concat<object, object, object>("The Enum value '", value, "' is invalid.", 'ε', 997));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Any int passes through. GetSSLServerCertStoreTypeList names only 0 to 17.
		/// </summary>
		public void SetSSLServerCertStoreType(int propValue) {
			try {
				beanImpl.GetSSLServerCert().SetStoreType(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// For example, "P7BFILE" sets 11.
		/// </summary>
		public void SetSSLServerCertStoreTypeList(string propValue) {
			try {
				if (propValue == null)
					throw new CoreException("The Enum string value can't be null.");
				string upperValue = TextCase.ToUpper<string>(propValue, 609, 'ɜ') as string;
				switch (upperValue) {
				case "USER":
					SetSSLServerCertStoreType(0);
					break;
				case "MACHINE":
					SetSSLServerCertStoreType(1);
					break;
				case "PFXFILE":
					SetSSLServerCertStoreType(2);
					break;
				case "PFXBLOB":
					SetSSLServerCertStoreType(3);
					break;
				case "JKSFILE":
					SetSSLServerCertStoreType(4);
					break;
				case "JKSBLOB":
					SetSSLServerCertStoreType(5);
					break;
				case "PEMKEY_FILE":
					SetSSLServerCertStoreType(6);
					break;
				case "PEMKEY_BLOB":
					SetSSLServerCertStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSSLServerCertStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSSLServerCertStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSSLServerCertStoreType(10);
					break;
				case "P7BFILE":
					SetSSLServerCertStoreType(11);
					break;
				case "P7BBLOB":
					SetSSLServerCertStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSSLServerCertStoreType(13);
					break;
				case "PPKFILE":
					SetSSLServerCertStoreType(14);
					break;
				case "PPKBLOB":
					SetSSLServerCertStoreType(15);
					break;
				case "XMLFILE":
					SetSSLServerCertStoreType(16);
					break;
				case "XMLBLOB":
					SetSSLServerCertStoreType(17);
					break;
				default:
					throw new CoreException(TextConcat.Concat<string, string, string>("The Enum string value '", propValue, "' is invalid.", 'Ǖ', 483));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLServerCertSubject() {
			string retVal = beanImpl.GetSSLServerCert().GetSubject();
			return retVal;
		}
		public void SetSSLServerCertSubject(string propValue) {
			try {
				beanImpl.GetSSLServerCert().SetSubject(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLServerCertSubjectAltNames() {
			string retVal = beanImpl.GetSSLServerCert().GetSubjectAltNames();
			return retVal;
		}
		public string GetSSLServerCertThumbprintMD5() {
			string retVal = beanImpl.GetSSLServerCert().GetThumbprintMD5();
			return retVal;
		}
		public string GetSSLServerCertThumbprintSHA1() {
			string retVal = beanImpl.GetSSLServerCert().GetThumbprintSHA1();
			return retVal;
		}
		public string GetSSLServerCertThumbprintSHA256() {
			string retVal = beanImpl.GetSSLServerCert().GetThumbprintSHA256();
			return retVal;
		}
		public string GetSSLServerCertUsage() {
			string retVal = beanImpl.GetSSLServerCert().GetUsage();
			return retVal;
		}
		public void SetSSLServerCertUsage(string propValue) {
			try {
				beanImpl.GetSSLServerCert().SetUsage(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public int GetSSLServerCertUsageFlags() {
			int retVal = beanImpl.GetSSLServerCert().GetUsageFlags();
			return retVal;
		}
		public void SetSSLServerCertUsageFlags(int propValue) {
			try {
				beanImpl.GetSSLServerCert().SetUsageFlags(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSSLServerCertVersion() {
			string retVal = beanImpl.GetSSLServerCert().GetVersion();
			return retVal;
		}
		public int GetSSLStartMode() {
			int retVal = beanImpl.GetSSLStartMode();
			return retVal;
		}
		/// <summary>
		/// The constructor default of 3 reads back as "NONE".
		/// </summary>
		public string GetSSLStartModeList() {
			int value;
			string retVal;
			try {
				value = GetSSLStartMode();
				switch (value) {
				case SSLStartModeAutomatic:
					retVal = "AUTOMATIC";
					break;
				case SSLStartModeImplicit:
					retVal = "IMPLICIT";
					break;
				case SSLStartModeExplicit:
					retVal = "EXPLICIT";
					break;
				case SSLStartModeNone:
					retVal = "NONE";
					break;
				default:
					throw new CoreException(TextJoin.Concat<object, object, object>("The Enum value '", value, "' is invalid.", 'ɴ', 548));
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Any int reaches the core unchecked here. GetSSLStartModeList names only 0 to 3.
		/// </summary>
		public void SetSSLStartMode(int propValue) {
			try {
				beanImpl.SetSSLStartMode(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// For example, "Explicit" becomes "EXPLICIT" and sets 2.
		/// </summary>
		public void SetSSLStartModeList(string propValue) {
			try {
				if (propValue == null)
					throw new CoreException("The Enum string value can't be null.");
				string upperValue = TextCase.ToUpper<string>(propValue, 300, 'đ') as string;
				if (upperValue == null) {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
				if (TextCompare.AreEqual<string, string>(upperValue, "AUTOMATIC", 132, 189)) {
					SetSSLStartMode(SSLStartModeAutomatic);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "IMPLICIT", 901, 956)) {
					SetSSLStartMode(SSLStartModeImplicit);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "EXPLICIT", 287, 294)) {
					SetSSLStartMode(SSLStartModeExplicit);
				}
				else if (TextCompare.AreEqual<string, string>(upperValue, "NONE", 194, 251)) {
					SetSSLStartMode(SSLStartModeNone);
				}
				else {
					throw new CoreException("The Enum string value '" + propValue + "' is invalid.");
				}
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetSubject() {
			string retVal = beanImpl.GetSubject();
			return retVal;
		}
		public void SetSubject(string propValue) {
			try {
				beanImpl.SetSubject(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Reads through ITimeoutHolder, while SetTimeout goes to MailerCore directly. Both reach
		/// the same core object.
		/// </summary>
		public int GetTimeout() {
			int retVal = ((ITimeoutHolder)beanImpl).GetTimeout();
			return retVal;
		}
		public void SetTimeout(int propValue) {
			try {
				beanImpl.SetTimeout(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string GetUser() {
			string retVal = beanImpl.GetUser();
			return retVal;
		}
		public void SetUser(string propValue) {
			try {
				beanImpl.SetUser(propValue);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Goes through the core's AddAttachment with a file name. This is a different path from
		/// AddAttachmentEntry, which builds Attachment objects and appends them to the list itself.
		/// </summary>
		public void AddAttachment(string fileName) {
			try {
				beanImpl.AddAttachment(fileName);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Passes a configuration string to the core through IConfigurable and returns the core's
		/// reply string unchanged.
		/// </summary>
		public string Config(string configurationString) {
			string retVal;
			try {
				retVal = ((IConfigurable)beanImpl).Config(configurationString);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Called through IConnectable. The Connected setter and Disconnect are separate entry
		/// points into the core.
		/// </summary>
		public void Connect() {
			try {
				((IConnectable)beanImpl).Connect();
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void Disconnect() {
			try {
				beanImpl.Disconnect();
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void DoEvents() {
			try {
				beanImpl.DoEvents();
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void Interrupt() {
			try {
				beanImpl.Interrupt();
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Takes a directory argument like Queue, but returns nothing. Queue returns the core's
		/// string result.
		/// </summary>
		public void ProcessQueue(string queueDir) {
			try {
				beanImpl.ProcessQueue(queueDir);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public string Queue(string queueDir) {
			string retVal;
			try {
				retVal = beanImpl.Queue(queueDir);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
			return retVal;
		}
		/// <summary>
		/// Reset and ResetHeaders both go to the core, and which properties each one clears is
		/// decided there. Listener and constructor state held in this class is left as it is.
		/// </summary>
		public void Reset() {
			try {
				beanImpl.Reset();
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		public void ResetHeaders() {
			try {
				beanImpl.ResetHeaders();
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Sends with whatever the properties above hold at call time. A CoreException from the
		/// core arrives here as MailerException.
		/// </summary>
		public void Send() {
			try {
				beanImpl.Send();
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Casts the stream to DataStream like the attachment overloads. Only CoreException from
		/// the core is converted.
		/// </summary>
		public void SetMessageStream(Stream messageStream) {
			try {
				beanImpl.SetMessageStream((DataStream)messageStream);
			} catch (CoreException ex) {
				throw new MailerException(ex);
			}
		}
		/// <summary>
		/// Fire methods run the listener synchronously on the calling thread and do nothing when no
		/// listener is set. They are virtual, so a subclass can handle events by overriding them
		/// instead of setting a listener.
		/// </summary>
		public virtual void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (externalEvents != null) {
				externalEvents.OnConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		public virtual void FireEndTransfer(int direction) {
			if (externalEvents != null) {
				externalEvents.OnEndTransfer(direction);
			}
		}
		public virtual void FireError(int errorCode, string description) {
			if (externalEvents != null) {
				externalEvents.OnError(errorCode, description);
			}
		}
		public virtual void FirePITrail(int direction, string message) {
			if (externalEvents != null) {
				externalEvents.OnPITrail(direction, message);
			}
		}
		/// <summary>
		/// The accept array is passed as the same instance. A value the listener stores in it is
		/// therefore visible to the caller of this method once it returns.
		/// </summary>
		public virtual void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (externalEvents != null) {
				externalEvents.OnSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		public virtual void FireSSLStatus(string message) {
			if (externalEvents != null) {
				externalEvents.OnSSLStatus(message);
			}
		}
		public virtual void FireStartTransfer(int direction) {
			if (externalEvents != null) {
				externalEvents.OnStartTransfer(direction);
			}
		}
		/// <summary>
		/// The long byte count and the int percentage are passed on unchanged.
		/// </summary>
		public virtual void FireTransfer(int direction, long bytesTransferred, int percentDone) {
			if (externalEvents != null) {
				externalEvents.OnTransfer(direction, bytesTransferred, percentDone);
			}
		}
		/// <summary>
		/// Groups a DataStream, an ICryptoTransform and an offset and length pair. The constructor
		/// sets nothing, so the fields start as null and 0 until assigned.
		/// </summary>
		internal sealed class CryptoState {
			internal DataStream InputStream;
			internal System.Security.Cryptography.ICryptoTransform Transform;
			internal int Offset;
			internal int Length;
			internal CryptoState() {
			}
		}
	}
}
