/*
 * Exposes an XmppConnection held in a shared state object as flat get, set and action methods.
 * Setters and actions forward to the connection inside a try block that turns OpmlException into
 * AgentWrapperException. Most plain getters call straight through, so their OpmlExceptions reach
 * the caller unwrapped. Integer codes for message type, presence, proxy type, TLS mode and store
 * format have paired name accessors that map codes to upper-case names and back, and throw on
 * unknown values. The connection receives this agent for both constructor arguments, and the sink
 * methods at the end pass each event on to an optional IRecordCodec handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Asn1Codec {

/// <summary>
/// Keeps no state of its own beyond the state object. Every member except Dispose, SetEventHandler
/// and the sink methods dereferences state.Q. Those members need a connection: construction must
/// have created it, and Dispose must not yet have run.
/// </summary>
public class XmppAgent :
  IFullSink,
  IBaseSink,
  IDisposable {

  /// <summary>
  /// Codes 0 to 4 decoded by GetMessageTypeName and produced by SetMessageTypeName. For example, 2
  /// is GROUP_CHAT and 4 is ERROR.
  /// </summary>
  public const int MessageTypeNormal = 0;
  public const int MessageTypeChat = 1;
  public const int MessageTypeGroupChat = 2;
  public const int MessageTypeHeadline = 3;
  public const int MessageTypeError = 4;

  /// <summary>
  /// Codes 0 to 4 used by the presence name accessors. PresenceExtendedAway (3) is the code that
  /// the name XA maps to, and PresenceDoNotDisturb (4) is the code for DND.
  /// </summary>
  public const int PresenceOffline = 0;
  public const int PresenceChat = 1;
  public const int PresenceAway = 2;
  public const int PresenceExtendedAway = 3;
  public const int PresenceDoNotDisturb = 4;

  /// <summary>
  /// Same numbering as GetProxyTypeName and SetProxyTypeName: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5.
  /// </summary>
  public const int ProxyNone = 0;
  public const int ProxyTunnel = 1;
  public const int ProxySocks4 = 2;
  public const int ProxySocks5 = 3;

  /// <summary>
  /// Shared state for the whole agent. Q holds the connection, which the constructor creates and
  /// Dispose clears. U holds the handler the sink methods forward to. Because both live on this one
  /// object, every member sees the same connection and handler.
  /// </summary>
  private MaskGeneratorBase.O state = new MaskGeneratorBase.O();

  /// <summary>
  /// Builds an agent with no handler. Sink events are dropped until SetEventHandler supplies one.
  /// </summary>
  public XmppAgent() : this((IRecordCodec)null) {
  }

  /// <summary>
  /// U is assigned before the connection is built, so the handler is already in place when the
  /// connection first receives a reference to this agent.
  /// </summary>
  public XmppAgent(IRecordCodec handler) {
    // Q starts null. If the XmppConnection constructor throws OpmlException, the field stays null
    // and Dispose finds nothing to release.
    state.Q = null;
    state.U = handler;
    // An OpmlException from any step below ends the remaining defaults and is swallowed, so
    // construction still returns an agent. Steps that ran before the failure keep their values,
    // and later ones keep whatever the connection itself starts with.
    try {
      // This agent is passed for both arguments. It implements the two sink interfaces whose
      // methods forward to the handler.
      state.Q = new XmppConnection(this, this);
      // Most defaults are empty strings. Each later public setter that touches the same connection
      // member overwrites the value seeded here.
      state.Q.SetHost("");
      // SetResource writes this same member, so the "*" default lasts until the caller replaces
      // it.
      state.Q.SetAuthMethods("*");
      // 5222 is the usual XMPP client port. SetLocalPort writes the same member.
      state.Q.SetPortNumber(5222);
      state.Q.SetServerDomain("");
      state.Q.SetSaveDirectory("");
      state.Q.SetLocalFilePath("");
      state.Q.SetRawXml("");
      state.Q.SetPassword("");
      state.Q.SetTls13SupportedGroups("IP*Works! XMPP Agent");
      state.Q.SetServer("");
      // Mode 3 is the code GetTlsModeName reports as NONE, so a new agent starts in that mode
      // until SetTlsMode or SetTlsModeName changes it.
      state.Q.SetConnectionMode(3);
      // SetKeepAliveInterval writes this same timeout member, replacing the 60 set here.
      state.Q.SetTimeoutValue(60);
      state.Q.SetAuthHeader("");
      state.Q.SetResource("");
    }
    catch (OpmlException) {
    }
  }

  /// <summary>
  /// Disposes the connection once and nulls the field, so a second call does nothing. After this,
  /// any member that dereferences state.Q throws NullReferenceException. The sink methods keep
  /// working because they only read state.U.
  /// </summary>
  public void Dispose() {
    if (state.Q != null) {
      state.Q.Dispose();
      state.Q = null;
    }
  }

  /// <summary>
  /// Can be called at any time, and sink events after it go to the new handler. Passing null turns
  /// every sink method into a no-op. There is no try block because an assignment cannot raise
  /// OpmlException.
  /// </summary>
  public void SetEventHandler(IRecordCodec handler) {
    state.U = handler;
  }

  /// <summary>
  /// Plain getter with no try block, like most getters here, so an OpmlException from the
  /// connection reaches the caller as is, not as AgentWrapperException.
  /// </summary>
  public string GetStatusText() {
    return state.Q.IsAbsoluteTimeout();
  }

  /// <summary>
  /// Typical setter pattern: one connection call inside try, with any OpmlException rethrown as
  /// AgentWrapperException carrying the original as its argument. Other exception types pass
  /// through unchanged. The host member written here is the one the constructor seeded with an
  /// empty string.
  /// </summary>
  public void SetServerHost(string value) {
    try {
      state.Q.SetHost(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetAuthMethodsText. In this class the write side of that connection member is
  /// SetResource.
  /// </summary>
  public string GetDomain() {
    return state.Q.GetAuthMethodsText();
  }

  /// <summary>
  /// Replaces the "*" the constructor stored through the same SetAuthMethods call.
  /// </summary>
  public void SetResource(string value) {
    try {
      state.Q.SetAuthMethods(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Counts the buddy list returned by the connection on each call; the agent caches no copy of it.
  /// </summary>
  public int GetContactCount() {
    return ColumnVisitor.CountItems<ArrayList>(state.Q.GetBuddyList(), 'ę', 'Ŷ');
  }

  /// <summary>
  /// The index goes unchanged to FileAttachment.GetListItem on the buddy list. The item is cast to
  /// ConnectionSettings, so an item of another type throws InvalidCastException. This getter is not
  /// wrapped.
  /// </summary>
  public string GetContactJid(int index) {
    return ((ConnectionSettings)FileAttachment.GetListItem<ArrayList>(state.Q.GetBuddyList(), index, 'S', 54)).GetToken();
  }

  /// <summary>
  /// Fetches the contact item and mutates it in place rather than replacing the list entry. The
  /// cast to ConnectionSettings happens inside the try, but an InvalidCastException is not an
  /// OpmlException and so escapes unwrapped.
  /// </summary>
  public void SetContactJid(int index, string value) {
    try {
      ((ConnectionSettings)FileAttachment.GetListItem<ArrayList>(state.Q.GetBuddyList(), index, '͛', 830)).SetToken(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Same index lookup and cast as GetContactJid, reading GetAddressText instead of the token.
  /// </summary>
  public string GetContactName(int index) {
    return ((ConnectionSettings)FileAttachment.GetListItem<ArrayList>(state.Q.GetBuddyList(), index, '̠', 837)).GetAddressText();
  }

  /// <summary>
  /// Reads GetIdentifier, which is the member SetContactName writes.
  /// </summary>
  public string GetContactGroup(int index) {
    return ((ConnectionSettings)FileAttachment.GetListItem<ArrayList>(state.Q.GetBuddyList(), index, 'ȃ', 614)).GetIdentifier();
  }

  /// <summary>
  /// Writes the identifier that GetContactGroup reads back.
  /// </summary>
  public void SetContactName(int index, string value) {
    try {
      ((ConnectionSettings)FileAttachment.GetListItem<ArrayList>(state.Q.GetBuddyList(), index, '¢', 199)).SetIdentifier(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Same lookup pattern, returning GetDivFlag of the item.
  /// </summary>
  public string GetContactSubscription(int index) {
    return ((ConnectionSettings)FileAttachment.GetListItem<ArrayList>(state.Q.GetBuddyList(), index, '̌', 873)).GetDivFlag();
  }

  /// <summary>
  /// Same lookup pattern, returning the item's GetOrdinal as an int.
  /// </summary>
  public int GetContactStatus(int index) {
    return ((ConnectionSettings)FileAttachment.GetListItem<ArrayList>(state.Q.GetBuddyList(), index, '\u038B', 1006)).GetOrdinal();
  }

  public bool IsConnected() {
    return state.Q.IsConnected();
  }

  /// <summary>
  /// The flag goes unchanged to ToggleConnection.
  /// </summary>
  public void SetUseSsl(bool value) {
    try {
      state.Q.ToggleConnection(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Passes null to SetFirewallSettings. The proxy accessors below all go through
  /// GetFirewallSettings on the connection.
  /// </summary>
  public void ClearPresence() {
    try {
      state.Q.SetFirewallSettings(null);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Installs a freshly constructed FirewallSettings, replacing the previous settings object rather
  /// than editing it.
  /// </summary>
  public void SetPresence() {
    try {
      state.Q.SetFirewallSettings(new FirewallSettings());
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetAutoDetect from the firewall settings the connection returns.
  /// </summary>
  public bool GetProxyEnabled() {
    return state.Q.GetFirewallSettings().GetAutoDetect();
  }

  public void SetProxyEnabled(bool value) {
    try {
      state.Q.GetFirewallSettings().SetAutoDetect(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Raw code for the proxy type. The range check exists only in the name accessors.
  /// </summary>
  public int GetProxyType() {
    return state.Q.GetFirewallSettings().GetFirewallType();
  }

  /// <summary>
  /// Unlike the plain getter, this one sits inside the try, so an OpmlException from GetProxyType
  /// is also wrapped. An out-of-range code, say 7, hits the default branch, and its OpmlException
  /// is caught by the same catch and becomes AgentWrapperException.
  /// </summary>
  public string GetProxyTypeName() {
    try {
      int value = GetProxyType();
      switch (value) {
        case 0:
          return "NONE";
        case 1:
          return "TUNNEL";
        case 2:
          return "SOCKS4";
        case 3:
          return "SOCKS5";
        default:
          throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ǃ', 'Ǌ'));
      }
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// The value is not range-checked here. Only SetProxyTypeName limits input to the four names.
  /// </summary>
  public void SetProxyType(int value) {
    try {
      state.Q.GetFirewallSettings().SetFirewallType(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Rejects null at once, then normalizes the text and compares the result with the four names in
  /// order, the first match choosing the code. For example, if normalization yields SOCKS4,
  /// SetProxyType(2) runs.
  /// </summary>
  public void SetProxyTypeName(string value) {
    try {
      if (value == null) {
        throw new OpmlException("The Enum string value can't be null.");
      }
      // Comparisons use this normalized string, not the caller's text, so whatever NormalizeName
      // changes decides which inputs match.
      string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 678, 752);
      // A null result from normalization skips every comparison and ends at the invalid-value
      // exception.
      if (name != null) {
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NONE", 477, 419)) {
          // SetProxyType has its own try block, so a failure in the connection call is already
          // wrapped by that inner method.
          SetProxyType(0);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "TUNNEL", 575, 577)) {
          SetProxyType(1);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SOCKS4", 73, 55)) {
          SetProxyType(2);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SOCKS5", 726, 680)) {
          SetProxyType(3);
          return;
        }
      }
      // Reached when no name matches. The message quotes the caller's original text.
      throw new OpmlException("The Enum string value '" + value + "' is invalid.");
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetHost on the firewall settings returned by the connection.
  /// </summary>
  public string GetProxyServer() {
    return state.Q.GetFirewallSettings().GetHost();
  }

  public void SetProxyServer(string value) {
    try {
      state.Q.GetFirewallSettings().SetHost(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// The proxy user pair goes through GetPassword2 and SetPassword on the firewall settings, and
  /// the proxy password pair through GetUser and SetUser. Keep each getter and setter pair together
  /// when changing them.
  /// </summary>
  public string GetProxyUser() {
    return state.Q.GetFirewallSettings().GetPassword2();
  }

  public void SetProxyUser(string value) {
    try {
      state.Q.GetFirewallSettings().SetPassword(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetRoot on the firewall settings; SetProxyPort writes through SetPort.
  /// </summary>
  public int GetProxyPort() {
    return state.Q.GetFirewallSettings().GetRoot();
  }

  public void SetProxyPort(int value) {
    try {
      state.Q.GetFirewallSettings().SetPort(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetProxyPassword() {
    return state.Q.GetFirewallSettings().GetUser();
  }

  public void SetProxyPassword(string value) {
    try {
      state.Q.GetFirewallSettings().SetUser(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetPortNumber, the member the constructor seeded with 5222.
  /// </summary>
  public int GetLocalPort() {
    return state.Q.GetPortNumber();
  }

  /// <summary>
  /// The port is passed unchecked to SetPortNumber, so range handling, if any, is the connection's.
  /// </summary>
  public void SetLocalPort(int value) {
    try {
      state.Q.SetPortNumber(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetDefaultDomain; the setter below writes through SetServerDomain.
  /// </summary>
  public string GetLocalAddress() {
    return state.Q.GetDefaultDomain();
  }

  /// <summary>
  /// Overwrites the empty server domain set by the constructor.
  /// </summary>
  public void SetLocalAddress(string value) {
    try {
      state.Q.SetServerDomain(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetSaveDirectory, the member the constructor seeded with an empty string.
  /// </summary>
  public string GetUserName() {
    return state.Q.GetSaveDirectory();
  }

  public void SetUserName(string value) {
    try {
      state.Q.SetSaveDirectory(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetLocalFilePath; SetPassword below writes the same member.
  /// </summary>
  public string GetPassword() {
    return state.Q.GetLocalFilePath();
  }

  /// <summary>
  /// Overwrites the empty local file path set by the constructor.
  /// </summary>
  public void SetPassword(string value) {
    try {
      state.Q.SetLocalFilePath(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetLocalHost; the constructor seeds no default for this member.
  /// </summary>
  public string GetServiceName() {
    return state.Q.GetLocalHost();
  }

  public void SetServiceName(string value) {
    try {
      state.Q.SetLocalHost(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetRawBody; SetConnectionId writes through SetBody.
  /// </summary>
  public string GetConnectionId() {
    return state.Q.GetRawBody();
  }

  public void SetConnectionId(string value) {
    try {
      state.Q.SetBody(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetRawXml, seeded empty by the constructor.
  /// </summary>
  public string GetLocalName() {
    return state.Q.GetRawXml();
  }

  public void SetLocalName(string value) {
    try {
      state.Q.SetRawXml(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetSubject; SetNickname writes the same member.
  /// </summary>
  public string GetNickname() {
    return state.Q.GetSubject();
  }

  public void SetNickname(string value) {
    try {
      state.Q.SetSubject(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetMessageBody; SetSubjectText writes through SetMessageBodyText.
  /// </summary>
  public string GetSubjectText() {
    return state.Q.GetMessageBody();
  }

  public void SetSubjectText(string value) {
    try {
      state.Q.SetMessageBodyText(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetThreadId of the connection; SetStatusMessage writes the same member.
  /// </summary>
  public string GetStatusMessage() {
    return state.Q.GetThreadId();
  }

  public void SetStatusMessage(string value) {
    try {
      state.Q.SetThreadId(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Raw code. See the message type constants for the numbering.
  /// </summary>
  public int GetMessageType() {
    return state.Q.GetMessageType();
  }

  /// <summary>
  /// Decodes the current code with the message type constants' numbering. For example, 3 gives
  /// HEADLINE. Any code outside 0 to 4, and any OpmlException from the read, leaves as
  /// AgentWrapperException.
  /// </summary>
  public string GetMessageTypeName() {
    try {
      int value = GetMessageType();
      switch (value) {
        case 0:
          return "NORMAL";
        case 1:
          return "CHAT";
        case 2:
          return "GROUP_CHAT";
        case 3:
          return "HEADLINE";
        case 4:
          return "ERROR";
        default:
          throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ʭ', 'ʤ'));
      }
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// No range check. Only SetMessageTypeName limits input to the five names.
  /// </summary>
  public void SetMessageType(int value) {
    try {
      state.Q.SetMessageType(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Same null check, normalization and ordered comparison as the other name setters. For example,
  /// a normalized GROUP_CHAT runs SetMessageType(2). A null normalized name or no match throws with
  /// the original text quoted.
  /// </summary>
  public void SetMessageTypeName(string value) {
    try {
      if (value == null) {
        throw new OpmlException("The Enum string value can't be null.");
      }
      string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 414, 456);
      if (name != null) {
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NORMAL", 745, 663)) {
          SetMessageType(0);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "CHAT", 547, 605)) {
          SetMessageType(1);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "GROUP_CHAT", 1012, 906)) {
          SetMessageType(2);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "HEADLINE", 996, 922)) {
          SetMessageType(3);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "ERROR", 8, 118)) {
          SetMessageType(4);
          return;
        }
      }
      throw new OpmlException("The Enum string value '" + value + "' is invalid.");
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetRecordFile; SetThreadId writes through the connection's SetPassword.
  /// </summary>
  public string GetThreadId() {
    return state.Q.GetRecordFile();
  }

  /// <summary>
  /// Overwrites the empty password the constructor set through the same SetPassword call.
  /// </summary>
  public void SetThreadId(string value) {
    try {
      state.Q.SetPassword(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetTls13KeyShareGroups; SetPresenceStatus writes through SetPresenceCode.
  /// </summary>
  public int GetPresenceStatus() {
    return state.Q.GetTls13KeyShareGroups();
  }

  /// <summary>
  /// Codes follow the presence constants. For example, 3 gives XA and 4 gives DND. An out-of-range
  /// code becomes AgentWrapperException.
  /// </summary>
  public string GetPresenceStatusName() {
    try {
      int value = GetPresenceStatus();
      switch (value) {
        case 0:
          return "OFFLINE";
        case 1:
          return "CHAT";
        case 2:
          return "AWAY";
        case 3:
          return "XA";
        case 4:
          return "DND";
        default:
          throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ò', 'û'));
      }
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetPresenceStatus(int value) {
    try {
      state.Q.SetPresenceCode(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// For example, a normalized XA runs SetPresenceStatus(3). The names are tested in order, and a
  /// null normalized name or no match throws with the original text.
  /// </summary>
  public void SetPresenceStatusName(string value) {
    try {
      if (value == null) {
        throw new OpmlException("The Enum string value can't be null.");
      }
      string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 913, 967);
      if (name != null) {
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "OFFLINE", 544, 606)) {
          SetPresenceStatus(0);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "CHAT", 518, 632)) {
          SetPresenceStatus(1);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "AWAY", 125, 3)) {
          SetPresenceStatus(2);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "XA", 97, 31)) {
          SetPresenceStatus(3);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "DND", 372, 266)) {
          SetPresenceStatus(4);
          return;
        }
      }
      throw new OpmlException("The Enum string value '" + value + "' is invalid.");
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetSyncRoot; SetRecipient writes through SetTls13SupportedGroups.
  /// </summary>
  public string GetRecipient() {
    return state.Q.GetSyncRoot();
  }

  /// <summary>
  /// Replaces the fixed label the constructor stored through the same SetTls13SupportedGroups call.
  /// </summary>
  public void SetRecipient(string value) {
    try {
      state.Q.SetTls13SupportedGroups(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetServer, seeded empty by the constructor.
  /// </summary>
  public string GetBody() {
    return state.Q.GetServer();
  }

  public void SetBody(string value) {
    try {
      state.Q.SetServer(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Client attachment family: every setter here replaces the holder through SetClientCertificate.
  /// This one passes null, ResetAttachment passes a default CertificateHolder, and the rest build a
  /// holder from their arguments with the matching constructor overload.
  /// </summary>
  public void ClearAttachment() {
    try {
      state.Q.SetClientCertificate(null);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void ResetAttachment() {
    try {
      state.Q.SetClientCertificate(new CertificateHolder());
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Builds the holder from the flag alone.
  /// </summary>
  public void SetAttachmentFlag(bool value) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Builds the holder from the string alone.
  /// </summary>
  public void SetAttachmentName(string value) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetAttachment(string value, bool flag) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(value, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// A null array is passed on as null. A non-null one goes through EncryptingStream.CloneValue and
  /// is cast back to byte[] before the holder is built.
  /// </summary>
  public void SetAttachmentData(byte[] data) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 180, 243) : null));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetAttachmentDataFlagged(byte[] data, bool flag) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 983, 912) : null, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// The kind code and three strings go unchanged to the CertificateHolder constructor.
  /// </summary>
  public void SetAttachmentRecord(int kind, string first, string second, string third) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(kind, first, second, third));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetAttachmentRecordFlagged(int kind, string first, string second, string third, bool flag) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(kind, first, second, third, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Only the array argument goes through CloneValue. The strings and kind pass as given.
  /// </summary>
  public void SetAttachmentBlob(int kind, string first, string second, byte[] data) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(kind, first, second, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 124, 59) : null));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetAttachmentBlobFlagged(int kind, string first, string second, byte[] data, bool flag) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(kind, first, second, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 955, 1020) : null, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Same as SetAttachmentBlob but with the array placed before the strings, which selects a
  /// different CertificateHolder overload.
  /// </summary>
  public void SetAttachmentBlobFirst(int kind, byte[] data, string first, string second) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(kind, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 579, 516) : null, first, second));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetAttachmentBlobFirstFlagged(int kind, byte[] data, string first, string second, bool flag) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(kind, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 188, 251) : null, first, second, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Each array is checked for null on its own, so one may pass as null while the other goes
  /// through CloneValue.
  /// </summary>
  public void SetAttachmentBlobPair(int kind, byte[] data, string first, byte[] extra) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(kind, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 281, 350) : null, first, extra != null ? (byte[])EncryptingStream.CloneValue<Array>(extra, 714, 653) : null));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Same as SetAttachmentBlobPair with the flag appended, selecting the overload that takes it.
  /// </summary>
  public void SetAttachmentBlobPairFlagged(int kind, byte[] data, string first, byte[] extra, bool flag) {
    try {
      state.Q.SetClientCertificate(new CertificateHolder(kind, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 864, 807) : null, first, extra != null ? (byte[])EncryptingStream.CloneValue<Array>(extra, 310, 369) : null, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Buffer accessors act on the holder GetClientCertificate returns, fetched afresh on every call,
  /// so nothing is cached in the agent. This getter, like its siblings, is not wrapped.
  /// </summary>
  public string GetBufferText() {
    return state.Q.GetClientCertificate().Wc();
  }

  public byte[] GetBufferBytes() {
    return state.Q.GetClientCertificate().P();
  }

  /// <summary>
  /// A null array passes as null, and otherwise the CloneValue result goes to K.
  /// </summary>
  public void SetBufferBytes(byte[] data) {
    try {
      state.Q.GetClientCertificate().K(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 718, 649) : null);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// The array, offset and count go to BufferHelper.F, whose result feeds the same K member
  /// SetBufferBytes uses. No range check happens in the agent.
  /// </summary>
  public void AppendBufferBytes(byte[] data, int offset, int count) {
    try {
      state.Q.GetClientCertificate().K(BufferHelper.F(data, offset, count));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Converts the string with BufferHelper.Ux and passes the result to K.
  /// </summary>
  public void AppendBufferText(string value) {
    try {
      state.Q.GetClientCertificate().K(BufferHelper.Ux(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetBufferLine() {
    return state.Q.GetClientCertificate().Wo();
  }

  public string GetBufferContents() {
    return state.Q.GetClientCertificate().WB();
  }

  /// <summary>
  /// The string goes unchanged to l on the holder.
  /// </summary>
  public void SetBufferText(string value) {
    try {
      state.Q.GetClientCertificate().l(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetBufferName() {
    return state.Q.GetClientCertificate().Tg();
  }

  public string GetBufferHash() {
    return state.Q.GetClientCertificate().WP();
  }

  public string GetBufferLabel() {
    return state.Q.GetClientCertificate().TQ();
  }

  /// <summary>
  /// Returns Wz of the holder as a bool.
  /// </summary>
  public bool IsBufferEmpty() {
    return state.Q.GetClientCertificate().Wz();
  }

  public string GetBufferTag() {
    return state.Q.GetClientCertificate().WF();
  }

  public string GetBufferChars() {
    return state.Q.GetClientCertificate().TW();
  }

  public string GetBufferKey() {
    return state.Q.GetClientCertificate().TB();
  }

  /// <summary>
  /// The string goes unchanged to J on the holder.
  /// </summary>
  public void SetBufferKey(string value) {
    try {
      state.Q.GetClientCertificate().J(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Returns Tm of the holder as an int.
  /// </summary>
  public int GetBufferLength() {
    return state.Q.GetClientCertificate().Tm();
  }

  public string GetBufferSource() {
    return state.Q.GetClientCertificate().Ta();
  }

  public string GetBufferOwner() {
    return state.Q.GetClientCertificate().Tc();
  }

  public byte[] GetBufferData() {
    return state.Q.GetClientCertificate().c();
  }

  /// <summary>
  /// Same null and CloneValue handling as SetBufferBytes, but the value goes to the c overload
  /// taking an array.
  /// </summary>
  public void SetBufferData(byte[] data) {
    try {
      state.Q.GetClientCertificate().c(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 461, 394) : null);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// BufferHelper.F packs the array slice, and the result goes to c.
  /// </summary>
  public void AppendBufferData(byte[] data, int offset, int count) {
    try {
      state.Q.GetClientCertificate().c(BufferHelper.F(data, offset, count));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// BufferHelper.Ux converts the string, and the result goes to c.
  /// </summary>
  public void AppendBufferDataText(string value) {
    try {
      state.Q.GetClientCertificate().c(BufferHelper.Ux(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetBufferFormat() {
    return state.Q.GetClientCertificate().o();
  }

  /// <summary>
  /// The string goes to F on the holder; the integer code has its own accessors below.
  /// </summary>
  public void SetBufferFormat(string value) {
    try {
      state.Q.GetClientCertificate().F(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Raw store format code from r on the holder, numbered as in CreateStoreTypeMap.
  /// </summary>
  public int GetBufferFormatCode() {
    return state.Q.GetClientCertificate().r();
  }

  /// <summary>
  /// Decodes 0 to 17 with the same numbering as CreateStoreTypeMap. For example, 6 gives
  /// PEMKEY_FILE and 13 gives SSHPUBLIC_KEY_FILE. Any other code becomes AgentWrapperException.
  /// </summary>
  public string GetBufferFormatName() {
    try {
      int value = GetBufferFormatCode();
      switch (value) {
        case 0:
          return "USER";
        case 1:
          return "MACHINE";
        case 2:
          return "PFXFILE";
        case 3:
          return "PFXBLOB";
        case 4:
          return "JKSFILE";
        case 5:
          return "JKSBLOB";
        case 6:
          return "PEMKEY_FILE";
        case 7:
          return "PEMKEY_BLOB";
        case 8:
          return "PUBLIC_KEY_FILE";
        case 9:
          return "PUBLIC_KEY_BLOB";
        case 10:
          return "SSHPUBLIC_KEY_BLOB";
        case 11:
          return "P7BFILE";
        case 12:
          return "P7BBLOB";
        case 13:
          return "SSHPUBLIC_KEY_FILE";
        case 14:
          return "PPKFILE";
        case 15:
          return "PPKBLOB";
        case 16:
          return "XMLFILE";
        case 17:
          return "XMLBLOB";
        default:
          throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ʎ', 'ʇ'));
      }
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// No range check here; SetBufferFormatByName only produces codes 0 to 17.
  /// </summary>
  public void SetBufferFormatCode(int value) {
    try {
      state.Q.GetClientCertificate().a(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Looks up the normalized name in a dictionary rather than a comparison chain. For example,
  /// PFXBLOB finds 3 and SetBufferFormatCode(3) runs. The map uses the default string comparer, so
  /// the match is ordinal and case-sensitive.
  /// </summary>
  public void SetBufferFormatByName(string value) {
    try {
      if (value == null) {
        throw new OpmlException("The Enum string value can't be null.");
      }
      string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 765, 683);
      if (name != null) {
        // Built on first use and stored in a static slot, so all agents share one map after that.
        // The server and local families keep identical maps in their own slots, TY and TX.
        if (EnumCache.Ti == null) {
          EnumCache.Ti = CreateStoreTypeMap();
        }
        int code;
        // A name that is not a key leaves the if, falling through to the invalid-value exception
        // with the original text.
        if (EnumCache.Ti.TryGetValue(name, out code)) {
          SetBufferFormatCode(code);
          return;
        }
      }
      throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'ˁ', 749));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetBufferTrace() {
    return state.Q.GetClientCertificate().Wx();
  }

  /// <summary>
  /// The string goes unchanged to Y on the holder.
  /// </summary>
  public void SetBufferTrace(string value) {
    try {
      state.Q.GetClientCertificate().Y(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetBufferSummary() {
    return state.Q.GetClientCertificate().WT();
  }

  public string GetBufferMarker() {
    return state.Q.GetClientCertificate().TE();
  }

  public string GetBufferRemark() {
    return state.Q.GetClientCertificate().TD();
  }

  public string GetBufferNote() {
    return state.Q.GetClientCertificate().To();
  }

  public string GetBufferStamp() {
    return state.Q.GetClientCertificate().Tr();
  }

  /// <summary>
  /// The string goes to o, the overload that takes a value.
  /// </summary>
  public void SetBufferNote(string value) {
    try {
      state.Q.GetClientCertificate().o(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public int GetBufferOffset() {
    return state.Q.GetClientCertificate().TH();
  }

  /// <summary>
  /// The int goes to P, the overload that takes an int.
  /// </summary>
  public void SetBufferOffset(int value) {
    try {
      state.Q.GetClientCertificate().P(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetBufferAlias() {
    return state.Q.GetClientCertificate().Tu();
  }

  /// <summary>
  /// Server attachment family: it mirrors the client family member for member but installs holders
  /// through SetOwner and reads them through GetOwner. Keep the client, server and local families
  /// in step when editing, since they call the same holder members the same way.
  /// </summary>
  public void ClearServerAttachment() {
    try {
      state.Q.SetOwner(null);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void ResetServerAttachment() {
    try {
      state.Q.SetOwner(new CertificateHolder());
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentFlag(bool value) {
    try {
      state.Q.SetOwner(new CertificateHolder(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentName(string value) {
    try {
      state.Q.SetOwner(new CertificateHolder(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachment(string value, bool flag) {
    try {
      state.Q.SetOwner(new CertificateHolder(value, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Same null check and CloneValue handling as SetAttachmentData.
  /// </summary>
  public void SetServerAttachmentData(byte[] data) {
    try {
      state.Q.SetOwner(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 339, 276) : null));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentDataFlagged(byte[] data, bool flag) {
    try {
      state.Q.SetOwner(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 876, 811) : null, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentRecord(int kind, string first, string second, string third) {
    try {
      state.Q.SetOwner(new CertificateHolder(kind, first, second, third));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentRecordFlagged(int kind, string first, string second, string third, bool flag) {
    try {
      state.Q.SetOwner(new CertificateHolder(kind, first, second, third, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentBlob(int kind, string first, string second, byte[] data) {
    try {
      state.Q.SetOwner(new CertificateHolder(kind, first, second, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 767, 696) : null));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentBlobFlagged(int kind, string first, string second, byte[] data, bool flag) {
    try {
      state.Q.SetOwner(new CertificateHolder(kind, first, second, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 822, 881) : null, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentBlobFirst(int kind, byte[] data, string first, string second) {
    try {
      state.Q.SetOwner(new CertificateHolder(kind, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 771, 836) : null, first, second));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentBlobFirstFlagged(int kind, byte[] data, string first, string second, bool flag) {
    try {
      state.Q.SetOwner(new CertificateHolder(kind, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 728, 671) : null, first, second, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Both arrays are checked for null separately, as in SetAttachmentBlobPair.
  /// </summary>
  public void SetServerAttachmentBlobPair(int kind, byte[] data, string first, byte[] extra) {
    try {
      state.Q.SetOwner(new CertificateHolder(kind, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 895, 824) : null, first, extra != null ? (byte[])EncryptingStream.CloneValue<Array>(extra, 757, 690) : null));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerAttachmentBlobPairFlagged(int kind, byte[] data, string first, byte[] extra, bool flag) {
    try {
      state.Q.SetOwner(new CertificateHolder(kind, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 894, 825) : null, first, extra != null ? (byte[])EncryptingStream.CloneValue<Array>(extra, 273, 342) : null, flag));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads Wc on the holder GetOwner returns, fetched on each call and not wrapped.
  /// </summary>
  public string GetServerBufferText() {
    return state.Q.GetOwner().Wc();
  }

  public byte[] GetServerBufferBytes() {
    return state.Q.GetOwner().P();
  }

  public void SetServerBufferBytes(byte[] data) {
    try {
      state.Q.GetOwner().K(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 630, 561) : null);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// The slice goes through BufferHelper.F to K on the owner holder.
  /// </summary>
  public void AppendServerBufferBytes(byte[] data, int offset, int count) {
    try {
      state.Q.GetOwner().K(BufferHelper.F(data, offset, count));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void AppendServerBufferText(string value) {
    try {
      state.Q.GetOwner().K(BufferHelper.Ux(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetServerBufferLine() {
    return state.Q.GetOwner().Wo();
  }

  public string GetServerBufferContents() {
    return state.Q.GetOwner().WB();
  }

  public void SetServerBufferText(string value) {
    try {
      state.Q.GetOwner().l(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetServerBufferName() {
    return state.Q.GetOwner().Tg();
  }

  public string GetServerBufferHash() {
    return state.Q.GetOwner().WP();
  }

  public string GetServerBufferLabel() {
    return state.Q.GetOwner().TQ();
  }

  public bool IsServerBufferEmpty() {
    return state.Q.GetOwner().Wz();
  }

  public string GetServerBufferTag() {
    return state.Q.GetOwner().WF();
  }

  public string GetServerBufferChars() {
    return state.Q.GetOwner().TW();
  }

  public string GetServerBufferKey() {
    return state.Q.GetOwner().TB();
  }

  public void SetServerBufferKey(string value) {
    try {
      state.Q.GetOwner().J(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public int GetServerBufferLength() {
    return state.Q.GetOwner().Tm();
  }

  public string GetServerBufferSource() {
    return state.Q.GetOwner().Ta();
  }

  public string GetServerBufferOwner() {
    return state.Q.GetOwner().Tc();
  }

  public byte[] GetServerBufferData() {
    return state.Q.GetOwner().c();
  }

  /// <summary>
  /// Same null and CloneValue handling as the client SetBufferData.
  /// </summary>
  public void SetServerBufferData(byte[] data) {
    try {
      state.Q.GetOwner().c(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 358, 289) : null);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void AppendServerBufferData(byte[] data, int offset, int count) {
    try {
      state.Q.GetOwner().c(BufferHelper.F(data, offset, count));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void AppendServerBufferDataText(string value) {
    try {
      state.Q.GetOwner().c(BufferHelper.Ux(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetServerBufferFormat() {
    return state.Q.GetOwner().o();
  }

  public void SetServerBufferFormat(string value) {
    try {
      state.Q.GetOwner().F(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public int GetServerBufferFormatCode() {
    return state.Q.GetOwner().r();
  }

  /// <summary>
  /// Same 0 to 17 decoding as GetBufferFormatName, read from the owner holder.
  /// </summary>
  public string GetServerBufferFormatName() {
    try {
      int value = GetServerBufferFormatCode();
      switch (value) {
        case 0:
          return "USER";
        case 1:
          return "MACHINE";
        case 2:
          return "PFXFILE";
        case 3:
          return "PFXBLOB";
        case 4:
          return "JKSFILE";
        case 5:
          return "JKSBLOB";
        case 6:
          return "PEMKEY_FILE";
        case 7:
          return "PEMKEY_BLOB";
        case 8:
          return "PUBLIC_KEY_FILE";
        case 9:
          return "PUBLIC_KEY_BLOB";
        case 10:
          return "SSHPUBLIC_KEY_BLOB";
        case 11:
          return "P7BFILE";
        case 12:
          return "P7BBLOB";
        case 13:
          return "SSHPUBLIC_KEY_FILE";
        case 14:
          return "PPKFILE";
        case 15:
          return "PPKBLOB";
        case 16:
          return "XMLFILE";
        case 17:
          return "XMLBLOB";
        default:
          throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 's', 'z'));
      }
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetServerBufferFormatCode(int value) {
    try {
      state.Q.GetOwner().a(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Uses its own cached map slot, TY, built lazily by CreateStoreTypeMap. The lookup and failure
  /// path are the same as SetBufferFormatByName.
  /// </summary>
  public void SetServerBufferFormatByName(string value) {
    try {
      if (value == null) {
        throw new OpmlException("The Enum string value can't be null.");
      }
      string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 164, 242);
      if (name != null) {
        if (EnumCache.TY == null) {
          EnumCache.TY = CreateStoreTypeMap();
        }
        int code;
        if (EnumCache.TY.TryGetValue(name, out code)) {
          SetServerBufferFormatCode(code);
          return;
        }
      }
      throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'ĝ', 305));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetServerBufferTrace() {
    return state.Q.GetOwner().Wx();
  }

  public void SetServerBufferTrace(string value) {
    try {
      state.Q.GetOwner().Y(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetServerBufferSummary() {
    return state.Q.GetOwner().WT();
  }

  public string GetServerBufferMarker() {
    return state.Q.GetOwner().TE();
  }

  public string GetServerBufferRemark() {
    return state.Q.GetOwner().TD();
  }

  public string GetServerBufferNote() {
    return state.Q.GetOwner().To();
  }

  public string GetServerBufferStamp() {
    return state.Q.GetOwner().Tr();
  }

  public void SetServerBufferNote(string value) {
    try {
      state.Q.GetOwner().o(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public int GetServerBufferOffset() {
    return state.Q.GetOwner().TH();
  }

  public void SetServerBufferOffset(int value) {
    try {
      state.Q.GetOwner().P(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetServerBufferAlias() {
    return state.Q.GetOwner().Tu();
  }

  /// <summary>
  /// Local family: the getters cast the connection to ProxySocket, which throws
  /// InvalidCastException if it is not one. This member reads IsModeActive.
  /// </summary>
  public bool IsLocalBufferEmpty() {
    return ((ProxySocket)state.Q).IsModeActive();
  }

  /// <summary>
  /// Calls SetModeActive on the connection directly, with no cast.
  /// </summary>
  public void SetLocalBufferFlag(bool value) {
    try {
      state.Q.SetModeActive(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetLocalBufferText() {
    // The result is held as object and then cast to string, so a non-string value throws
    // InvalidCastException and null comes back as null.
    object value = ((ProxySocket)state.Q).GetCachedSslCertificate().Wc();
    return (string)value;
  }

  public byte[] GetLocalBufferBytes() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().P();
  }

  /// <summary>
  /// Same null and CloneValue handling as SetBufferBytes, applied to the holder from
  /// GetCachedSslCertificate.
  /// </summary>
  public void SetLocalBufferBytes(byte[] data) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().K(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 318, 377) : null);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void AppendLocalBufferBytes(byte[] data, int offset, int count) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().K(BufferHelper.F(data, offset, count));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void AppendLocalBufferText(string value) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().K(BufferHelper.Ux(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetLocalBufferLine() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().Wo();
  }

  public string GetLocalBufferContents() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().WB();
  }

  public void SetLocalBufferText(string value) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().l(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetLocalBufferName() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().Tg();
  }

  public string GetLocalBufferHash() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().WP();
  }

  public string GetLocalBufferLabel() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().TQ();
  }

  public bool IsLocalBufferEmptyFlag() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().Wz();
  }

  public string GetLocalBufferTag() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().WF();
  }

  public string GetLocalBufferChars() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().TW();
  }

  public string GetLocalBufferKey() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().TB();
  }

  public void SetLocalBufferKey(string value) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().J(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public int GetLocalBufferLength() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().Tm();
  }

  public string GetLocalBufferSource() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().Ta();
  }

  public string GetLocalBufferOwner() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().Tc();
  }

  public byte[] GetLocalBufferData() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().c();
  }

  public void SetLocalBufferData(byte[] data) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().c(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 488, 431) : null);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void AppendLocalBufferData(byte[] data, int offset, int count) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().c(BufferHelper.F(data, offset, count));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void AppendLocalBufferDataText(string value) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().c(BufferHelper.Ux(value));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetLocalBufferFormat() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().o();
  }

  public void SetLocalBufferFormat(string value) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().F(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public int GetLocalBufferFormatCode() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().r();
  }

  /// <summary>
  /// Same 0 to 17 decoding as the other format name getters, read from the cached holder.
  /// </summary>
  public string GetLocalBufferFormatName() {
    try {
      int value = GetLocalBufferFormatCode();
      switch (value) {
        case 0:
          return "USER";
        case 1:
          return "MACHINE";
        case 2:
          return "PFXFILE";
        case 3:
          return "PFXBLOB";
        case 4:
          return "JKSFILE";
        case 5:
          return "JKSBLOB";
        case 6:
          return "PEMKEY_FILE";
        case 7:
          return "PEMKEY_BLOB";
        case 8:
          return "PUBLIC_KEY_FILE";
        case 9:
          return "PUBLIC_KEY_BLOB";
        case 10:
          return "SSHPUBLIC_KEY_BLOB";
        case 11:
          return "P7BFILE";
        case 12:
          return "P7BBLOB";
        case 13:
          return "SSHPUBLIC_KEY_FILE";
        case 14:
          return "PPKFILE";
        case 15:
          return "PPKBLOB";
        case 16:
          return "XMLFILE";
        case 17:
          return "XMLBLOB";
        default:
          throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'l', 'e'));
      }
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetLocalBufferFormatCode(int value) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().a(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Uses the third cached map slot, TX. The lookup and failure path are the same as the other
  /// ByName setters.
  /// </summary>
  public void SetLocalBufferFormatByName(string value) {
    try {
      if (value == null) {
        throw new OpmlException("The Enum string value can't be null.");
      }
      string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 500, 418);
      if (name != null) {
        if (EnumCache.TX == null) {
          EnumCache.TX = CreateStoreTypeMap();
        }
        int code;
        if (EnumCache.TX.TryGetValue(name, out code)) {
          SetLocalBufferFormatCode(code);
          return;
        }
      }
      throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", '̺', 790));
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetLocalBufferTrace() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().Wx();
  }

  public void SetLocalBufferTrace(string value) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().Y(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetLocalBufferSummary() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().WT();
  }

  public string GetLocalBufferMarker() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().TE();
  }

  public string GetLocalBufferRemark() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().TD();
  }

  public string GetLocalBufferNote() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().To();
  }

  public string GetLocalBufferStamp() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().Tr();
  }

  public void SetLocalBufferNote(string value) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().o(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public int GetLocalBufferOffset() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().TH();
  }

  public void SetLocalBufferOffset(int value) {
    try {
      ((ProxySocket)state.Q).GetCachedSslCertificate().P(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetLocalBufferAlias() {
    return ((ProxySocket)state.Q).GetCachedSslCertificate().Tu();
  }

  /// <summary>
  /// Reads GetConnectionMode, which the constructor set to 3.
  /// </summary>
  public int GetTlsMode() {
    return state.Q.GetConnectionMode();
  }

  /// <summary>
  /// For example, 3 gives NONE and 1 gives IMPLICIT. Any other code becomes AgentWrapperException.
  /// </summary>
  public string GetTlsModeName() {
    try {
      int value = GetTlsMode();
      switch (value) {
        case 0:
          return "AUTOMATIC";
        case 1:
          return "IMPLICIT";
        case 2:
          return "EXPLICIT";
        case 3:
          return "NONE";
        default:
          throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ǻ', 'ǲ'));
      }
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetTlsMode(int value) {
    try {
      state.Q.SetConnectionMode(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// For example, a normalized EXPLICIT runs SetTlsMode(2). A null normalized name or no match
  /// throws with the original text.
  /// </summary>
  public void SetTlsModeName(string value) {
    try {
      if (value == null) {
        throw new OpmlException("The Enum string value can't be null.");
      }
      string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 554, 636);
      if (name != null) {
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "AUTOMATIC", 546, 604)) {
          SetTlsMode(0);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "IMPLICIT", 1019, 901)) {
          SetTlsMode(1);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "EXPLICIT", 908, 1010)) {
          SetTlsMode(2);
          return;
        }
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NONE", 445, 451)) {
          SetTlsMode(3);
          return;
        }
      }
      throw new OpmlException("The Enum string value '" + value + "' is invalid.");
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Reads GetStatusText; the setter writes through SetStatusText.
  /// </summary>
  public string GetCertificateName() {
    return state.Q.GetStatusText();
  }

  public void SetCertificateName(string value) {
    try {
      state.Q.SetStatusText(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Casts the connection to ScriptSession, which throws InvalidCastException if it is not one, and
  /// returns IsRunningOnMono as an int.
  /// </summary>
  public int GetCertificateCount() {
    return ((ScriptSession)state.Q).IsRunningOnMono();
  }

  /// <summary>
  /// Overwrites the timeout of 60 set by the constructor through the same SetTimeoutValue call.
  /// </summary>
  public void SetKeepAliveInterval(int value) {
    try {
      state.Q.SetTimeoutValue(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetSessionId() {
    return state.Q.AcquireMasterThread();
  }

  /// <summary>
  /// Writes SetAuthHeader, seeded empty by the constructor.
  /// </summary>
  public void SendRawCommand(string value) {
    try {
      state.Q.SetAuthHeader(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetLocalHostName() {
    return state.Q.IsWindowsPlatform();
  }

  /// <summary>
  /// Writes SetResource, seeded empty by the constructor.
  /// </summary>
  public void SendText(string value) {
    try {
      state.Q.SetResource(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Table family: every member works on the Hashtable returned by IsSecurityBypassed, fetched on
  /// each call. Only SetTableText and SetTableValue wrap OpmlException; the others let exceptions
  /// through as is.
  /// </summary>
  public void AddTableEntry(object key) {
    ParsedTable.RemoveEntry<object, Hashtable>(state.Q.IsSecurityBypassed(), key, 642, 692);
  }

  public void ClearTable() {
    ConnectionObserver.ResetTable<Hashtable>(state.Q.IsSecurityBypassed(), 858, 774);
  }

  /// <summary>
  /// Stores a new, empty NamedValue2 under the key.
  /// </summary>
  public void SetTableEntry(object key) {
    EvdeFen.Functions.SYSDATETIME.SetTableEntry<Hashtable, object, object>(state.Q.IsSecurityBypassed(), key, new NamedValue2(), 326, 'Ő');
  }

  /// <summary>
  /// Stores a NamedValue2 built from the two strings. The text and value accessors below cast
  /// stored values back to NamedValue2, so a value of another type throws InvalidCastException
  /// there.
  /// </summary>
  public void SetTableEntryValues(object key, string first, string second) {
    EvdeFen.Functions.SYSDATETIME.SetTableEntry<Hashtable, object, object>(state.Q.IsSecurityBypassed(), key, new NamedValue2(first, second), 350, 'ň');
  }

  public object[] GetTableValues() {
    // The array length comes from this first read, and the copy below reads the table again, so
    // both reads must see the same count.
    object[] keys = new object[TableAccessor.K<Hashtable>(state.Q.IsSecurityBypassed(), 667, '˗').Count];
    // Copies into the array starting at index 0.
    TableAccessor.K<Hashtable>(state.Q.IsSecurityBypassed(), 308, 'Ÿ').CopyTo((Array)keys, 0);
    return keys;
  }

  public string GetTableText(object key) {
    // Looks up the key and returns GetKey of the stored NamedValue2.
    return ((NamedValue2)MelmeTro.DbOps.EndTransaction.GetHashtableValue<object, Hashtable>(state.Q.IsSecurityBypassed(), key, 226, 175)).GetKey();
  }

  public void SetTableText(object key, string value) {
    // Mutates the stored object in place; the table entry itself is not replaced.
    try {
      ((NamedValue2)MelmeTro.DbOps.EndTransaction.GetHashtableValue<object, Hashtable>(state.Q.IsSecurityBypassed(), key, 254, 179)).SetKey(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public string GetTableValue(object key) {
    // Returns ContributorUri of the stored NamedValue2.
    return ((NamedValue2)MelmeTro.DbOps.EndTransaction.GetHashtableValue<object, Hashtable>(state.Q.IsSecurityBypassed(), key, 681, 740)).ContributorUri();
  }

  public void SetTableValue(object key, string value) {
    try {
      ((NamedValue2)MelmeTro.DbOps.EndTransaction.GetHashtableValue<object, Hashtable>(state.Q.IsSecurityBypassed(), key, 972, 897)).SetValue(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// The action methods from here through Refresh each make one connection call with their
  /// arguments unchanged and wrap OpmlException. Their behaviour is entirely that of the connection
  /// call each one makes.
  /// </summary>
  public void SendCommand(string first, string second, string third) {
    try {
      state.Q.UpdateBuddy(first, second, third);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void ConnectTo(string value) {
    try {
      state.Q.RejectSubscription(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void DisconnectFrom(string value) {
    try {
      state.Q.ChangePassword(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void SetOptionValue(int code, string value) {
    try {
      state.Q.SetPresence(code, value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// The result is converted after the try, because the as-cast cannot throw. A null result, or one
  /// that is not a string, comes back as null.
  /// </summary>
  public string GetOptionValue(string name) {
    object value;
    try {
      value = state.Q.QueryProperty(name);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
    return value as string;
  }

  public void AddOption(string first, string second) {
    try {
      state.Q.LoginWithCredentials(first, second);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Open() {
    try {
      state.Q.DisconnectFromServer();
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Close() {
    try {
      state.Q.WaitBriefly();
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Flush() {
    try {
      state.Q.Interrupt();
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Delete(string value) {
    try {
      state.Q.SendPresenceProbe(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Move(string value) {
    try {
      state.Q.SendRegisterRequest(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Upload(string value) {
    try {
      state.Q.UpdateRegistration(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void AppendRecord(string first, string second, string third) {
    try {
      state.Q.RemoveBuddy(first, second, third);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Start() {
    try {
      state.Q.ResetState();
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// The returned value is discarded; only an OpmlException from the call has an effect, surfacing
  /// wrapped.
  /// </summary>
  public void Stop() {
    try {
      state.Q.GetCachedSslCertificate();
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Subscribe(string value) {
    try {
      state.Q.SendRawXml(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Unsubscribe(string value) {
    try {
      state.Q.SendFile2(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// As in GetOptionValue, a result that is not a string, or is null, becomes null.
  /// </summary>
  public string GetRecordValue(string name) {
    object value;
    try {
      value = state.Q.SendMessage(name);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
    return value as string;
  }

  /// <summary>
  /// The Stream is cast to StreamAdapter, so any other Stream type throws InvalidCastException,
  /// which is not wrapped.
  /// </summary>
  public void LoadFromStream(Stream stream) {
    try {
      state.Q.SetReceiveStream((StreamAdapter)stream);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Same StreamAdapter cast as LoadFromStream; the name goes along unchanged.
  /// </summary>
  public void SaveToStream(Stream stream, string name) {
    try {
      state.Q.SetSendStream((StreamAdapter)stream, name);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void WriteFile(string first, string second) {
    try {
      state.Q.AddRosterEntry(first, second);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void ReadFile(string value) {
    try {
      state.Q.RequestSubscription(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Abort() {
    try {
      state.Q.RemoveRegistration();
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  public void Refresh(string value) {
    try {
      state.Q.CancelSubscription(value);
    }
    catch (OpmlException ex) {
      throw new AgentWrapperException(ex);
    }
  }

  /// <summary>
  /// Sink callbacks: each forwards its arguments unchanged to the matching handler method when
  /// state.U is set, and does nothing otherwise. There is no try, so exceptions from the handler
  /// reach whoever raised the event. They are virtual; an override that skips the base call cuts
  /// the handler off.
  /// </summary>
  public virtual void WriteFullCount(int count) {
    if (state.U != null) {
      state.U.EncodeCount(count);
    }
  }

  public virtual void WriteFullTag(int code, string text) {
    if (state.U != null) {
      state.U.EncodeTag(code, text);
    }
  }

  public virtual void WriteFullNamed(string name, int code, string text) {
    if (state.U != null) {
      state.U.EncodeNamedValue(name, code, text);
    }
  }

  public virtual void WriteFullKey(int code, string text) {
    if (state.U != null) {
      state.U.EncodeKey(code, text);
    }
  }

  public virtual void WriteFullFlagged(int code, string first, string second, bool flag) {
    if (state.U != null) {
      state.U.EncodeFlaggedRecord(code, first, second, flag);
    }
  }

  public virtual void WriteFullValue(int code, string text) {
    if (state.U != null) {
      state.U.EncodeValue(code, text);
    }
  }

  /// <summary>
  /// The flags array is passed as the same reference, so the handler sees, and can change, the
  /// caller's array.
  /// </summary>
  public virtual void WriteFullBinary(string first, string second, string third, string fourth, bool[] flags) {
    if (state.U != null) {
      state.U.EncodeFlags(first, second, third, fourth, flags);
    }
  }

  /// <summary>
  /// The ten arguments go through in the same order.
  /// </summary>
  public virtual void WriteFullRecord(string first, string second, string third, string fourth, int code, string fifth, string sixth, string seventh, string eighth, string ninth) {
    if (state.U != null) {
      state.U.EncodeFullRecord(first, second, third, fourth, code, fifth, sixth, seventh, eighth, ninth);
    }
  }

  public virtual void WriteFullEntry(int code, string text) {
    if (state.U != null) {
      state.U.EncodeLabel(code, text);
    }
  }

  public virtual void WriteFullShort(string first, string second, string third, int code, string fourth) {
    if (state.U != null) {
      state.U.EncodeSourceRecord(first, second, third, code, fourth);
    }
  }

  /// <summary>
  /// Forwards to the handler's Flush with no arguments.
  /// </summary>
  public virtual void FlushFull() {
    if (state.U != null) {
      state.U.Flush();
    }
  }

  /// <summary>
  /// The byte array goes to the handler as the same reference, without the CloneValue step the
  /// attachment setters apply.
  /// </summary>
  public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags) {
    if (state.U != null) {
      state.U.EncodeBinaryRecord(data, first, second, third, flags);
    }
  }

  public virtual void WriteBase(string text) {
    if (state.U != null) {
      state.U.EncodeText(text);
    }
  }

  /// <summary>
  /// The items and flags arrays are handed over by reference, and size keeps its long type.
  /// </summary>
  public virtual void WriteFullLongRecord(int code, string first, string second, string third, string fourth, string[] items, string fifth, long size, bool[] flags) {
    if (state.U != null) {
      state.U.EncodeLongRecord(code, first, second, third, fourth, items, fifth, size, flags);
    }
  }

  public virtual void WriteFullFlags(string first, string second, bool[] flags) {
    if (state.U != null) {
      state.U.EncodeOptions(first, second, flags);
    }
  }

  public virtual void ResetFull() {
    if (state.U != null) {
      state.U.Reset();
    }
  }

  /// <summary>
  /// position stays a long while length is an int, matching the handler's EncodeBlockRecord
  /// signature.
  /// </summary>
  public virtual void WriteFullBlockRecord(int code, string first, string second, long position, int length, byte[] data, bool[] flags) {
    if (state.U != null) {
      state.U.EncodeBlockRecord(code, first, second, position, length, data, flags);
    }
  }

  /// <summary>
  /// Builds a fresh map with capacity 18, its exact entry count. Codes 0 to 17 match the switches
  /// in the three format name getters, so a name read back from those getters feeds a ByName setter
  /// and yields the same code. Adding a format means updating this map and all three switches. A
  /// duplicate key would make Add throw ArgumentException the first time the map is built.
  /// </summary>
  private static Dictionary<string, int> CreateStoreTypeMap() {
    Dictionary<string, int> map = new Dictionary<string, int>(18);
    map.Add("USER", 0);
    map.Add("MACHINE", 1);
    map.Add("PFXFILE", 2);
    map.Add("PFXBLOB", 3);
    map.Add("JKSFILE", 4);
    map.Add("JKSBLOB", 5);
    map.Add("PEMKEY_FILE", 6);
    map.Add("PEMKEY_BLOB", 7);
    map.Add("PUBLIC_KEY_FILE", 8);
    map.Add("PUBLIC_KEY_BLOB", 9);
    map.Add("SSHPUBLIC_KEY_BLOB", 10);
    map.Add("P7BFILE", 11);
    map.Add("P7BBLOB", 12);
    map.Add("SSHPUBLIC_KEY_FILE", 13);
    map.Add("PPKFILE", 14);
    map.Add("PPKBLOB", 15);
    map.Add("XMLFILE", 16);
    map.Add("XMLBLOB", 17);
    return map;
  }
}}
