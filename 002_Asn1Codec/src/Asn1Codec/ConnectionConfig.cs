using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Security;

using MelmeTro;


namespace Asn1Codec
{
  public class ConnectionConfig: IIndexedSink, IBaseSink, IDisposable
  {
    # region Constants and Attributes

    public const int AuthSchemeBasic = 0;
    public const int AuthSchemeDigest = 1;
    public const int AuthSchemeProprietary = 2;
    public const int AuthSchemeNone = 3;
    public const int AuthSchemeNtlm = 4;
    public const int AuthSchemeNegotiate = 5;
    public const int AuthSchemeOAuth = 6;
    public const int ProxyAutoNever = 0;
    public const int ProxyAutoAlways = 1;
    public const int ProxyAutoSameScheme = 2;

    # endregion

    # region Constructors and Destructor

  public ConnectionConfig() : this(null) {}

  public ConnectionConfig(IFieldSink messageHandler)
  {
        this.messageHandler = messageHandler;

        try
        {
          td = new ClientBase(this, this);
          td.@in("");
          td.hZ(false);
          td.iJ("");
          td.@if(0);
          td.ic(0);
          td.ParseInteger("");
          td.iL("");
          td.i("");
          td.SetTimeoutValue(60);
          td.iT(0);
          td.hR("");
          td.iV("");
        }
        catch (OpmlException)
        {
        }
  }

  public void Dispose() {
    if (td != null) { td.Dispose(); td = null; }
  }

    # endregion

    # region Pass through methods for accessing internal connection

  public void InitializeMessageHandler(IFieldSink handler)
  {
    messageHandler = handler;
  }

    public string GetAccept() {
      return td.fE();
    }

    public void SetAccept(string InValue) {
      try {td.@in(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public bool GetAllowCompression() {
      return td.fK();
    }

    public void SetAllowCompression(bool InValue) {
      try {td.hZ(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetAttachedFile() {
      return td.GetSyncRoot();
    }

    public void SetAttachedFile(string InValue) {
      try {td.SetTls12SignatureAlgorithms(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetAuthorization() {
      return td.fr();
    }

    public void SetAuthorization(string InValue) {
      try {td.iJ(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetAuthSchemeIndex() {
      return td.fh();
    }

    public string GetAuthScheme() {
      try {
        int value = GetAuthSchemeIndex();
        switch (value) {
          case 0: return "BASIC";
          case 1: return "DIGEST";
          case 2: return "PROPRIETARY";
          case 3: return "NONE";
          case 4: return "NTLM";
          case 5: return "NEGOTIATE";
          case 6: return "OAUTH";
          default:
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'Ȑ', 'ș'));
        }
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public void SetAuthSchemeIndex(int InValue) {
      try {td.@if(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetAuthScheme(string InValue) {
      try {
        if (InValue == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        string name = MelmeTro.unauth_rst.NormalizeName<string>(InValue, 540, 586);
        switch (name) {
          case "BASIC": SetAuthSchemeIndex(0); return;
          case "DIGEST": SetAuthSchemeIndex(1); return;
          case "PROPRIETARY": SetAuthSchemeIndex(2); return;
          case "NONE": SetAuthSchemeIndex(3); return;
          case "NTLM": SetAuthSchemeIndex(4); return;
          case "NEGOTIATE": SetAuthSchemeIndex(5); return;
          case "OAUTH": SetAuthSchemeIndex(6); return;
        }
        throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", InValue, "' is invalid.", 'ʛ', 695));
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public bool IsConnected() {
      return td.IsConnected();
    }

    public void SetConnected(bool InValue) {
      try {td.StartConnection(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetContentType() {
      return td.fD();
    }

    public void SetContentType(string InValue) {
      try {td.hs(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    # endregion

    # region Cookies

    public void RemoveCookie(int index) {
      MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(td.QU(), index, 'ȥ', 522);
    }

    public void ClearCookies() {
      TableInfoCollection.ClearList<ArrayList>(td.QU(), 44, 11);
    }

    public void AddCookie() {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(td.QU(), new Cookie(), 36, '2');
    }

    public void AddCookie(string name, string value) {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(td.QU(), new Cookie(name, value), 767, '˩');
    }

    public int GetCookieCount() {
      return ColumnVisitor.CountItems<ArrayList>(td.QU(), 'Õ', 'º');
    }

    public string GetCookieDomain(int index) {
      return ((Cookie)FileAttachment.GetListItem<ArrayList>(td.QU(), index, '\u0084', 225)).GetDomain();
    }

    public string GetCookieExpires(int index) {
      return ((Cookie)FileAttachment.GetListItem<ArrayList>(td.QU(), index, 'ʁ', 740)).GetExpires() as string;
    }

    public string GetCookieName(int index) {
      return ((Cookie)FileAttachment.GetListItem<ArrayList>(td.QU(), index, 'Ľ', 344)).GetDivFlag();
    }

    public void SetCookieName(int index, string InValue) {
      try {((Cookie)FileAttachment.GetListItem<ArrayList>(td.QU(), index, 'ϯ', 906)).SetName(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCookiePath(int index) {
      return ((Cookie)FileAttachment.GetListItem<ArrayList>(td.QU(), index, 'ʗ', 754)).GetPath();
    }

    public bool IsCookieSecure(int index) {
      return ((Cookie)FileAttachment.GetListItem<ArrayList>(td.QU(), index, 'ʾ', 731)).IsSecure();
    }

    public string GetCookieValue(int index) {
      return ((Cookie)FileAttachment.GetListItem<ArrayList>(td.QU(), index, 'ț', 638)).GetValue();
    }

    public void SetCookieValue(int index, string InValue) {
      try {((Cookie)FileAttachment.GetListItem<ArrayList>(td.QU(), index, 'ˋ', 686)).SetValue(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    # endregion

    # region Firewall

    public void ClearFirewall() {
      try {td.SetFirewallSettings(null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void ResetFirewall() {
      try {td.SetFirewallSettings(new FirewallSettings()); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public bool GetFirewallAutoDetect() {
      return td.GetFirewallSettings().GetAutoDetect();
    }

    public void SetFirewallAutoDetect(bool InValue) {
      try {td.GetFirewallSettings().SetAutoDetect(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetProxyTypeIndex() {
      return td.GetFirewallSettings().GetFirewallType();
    }

    public string GetProxyType() {
      try {
        int value = GetProxyTypeIndex();
        switch (value) {
          case 0: return "NONE";
          case 1: return "TUNNEL";
          case 2: return "SOCKS4";
          case 3: return "SOCKS5";
          default:
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ɹ', 'ɰ'));
        }
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public void SetProxyTypeIndex(int InValue) {
      try {td.GetFirewallSettings().SetFirewallType(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetProxyType(string InValue) {
      try {
        if (InValue == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        string name = MelmeTro.unauth_rst.NormalizeName<string>(InValue, 964, 914);
        if (name != null) {
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NONE", 537, 615)) { SetProxyTypeIndex(0); return; }
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "TUNNEL", 936, 982)) { SetProxyTypeIndex(1); return; }
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SOCKS4", 779, 885)) { SetProxyTypeIndex(2); return; }
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SOCKS5", 876, 786)) { SetProxyTypeIndex(3); return; }
        }
        throw new OpmlException("The Enum string value '" + InValue + "' is invalid.");
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public string GetFirewallHost() {
      return td.GetFirewallSettings().GetHost();
    }

    public void SetFirewallHost(string InValue) {
      try {td.GetFirewallSettings().SetHost(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetFirewallPassword() {
      return td.GetFirewallSettings().GetPassword2();
    }

    public void SetFirewallPassword(string InValue) {
      try {td.GetFirewallSettings().SetPassword(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetFirewallPort() {
      return td.GetFirewallSettings().GetRoot();
    }

    public void SetFirewallPort(int InValue) {
      try {td.GetFirewallSettings().SetPort(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetFirewallUser() {
      return td.GetFirewallSettings().GetUser();
    }

    public void SetFirewallUser(string InValue) {
      try {td.GetFirewallSettings().SetUser(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    # endregion

    # region Request settings

    public int GetProxyAutoModeIndex() {
      return td.QJ();
    }

    public string GetProxyAutoMode() {
      try {
        int value = GetProxyAutoModeIndex();
        switch (value) {
          case 0: return "NEVER";
          case 1: return "ALWAYS";
          case 2: return "SAME_SCHEME";
          default:
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ɼ', 'ɵ'));
        }
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public void SetProxyAutoModeIndex(int InValue) {
      try {td.ic(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetProxyAutoMode(string InValue) {
      try {
        if (InValue == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        string name = MelmeTro.unauth_rst.NormalizeName<string>(InValue, 397, 475);
        if (name != null) {
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NEVER", 382, 256)) { SetProxyAutoModeIndex(0); return; }
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "ALWAYS", 568, 582)) { SetProxyAutoModeIndex(1); return; }
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SAME_SCHEME", 717, 691)) { SetProxyAutoModeIndex(2); return; }
        }
        throw new OpmlException("The Enum string value '" + InValue + "' is invalid.");
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public string GetFrom() {
      return td.fl();
    }

    public void SetFrom(string InValue) {
      try {td.iK(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetHttpMethod() {
      return td.Qa();
    }

    public void SetHttpMethod(string InValue) {
      try {td.@is(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetHttpVersion() {
      return td.QN();
    }

    public void SetHttpVersion(string InValue) {
      try {td.iR(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public bool IsIdle() {
      return td.ff();
    }

    public string GetIfModifiedSince() {
      return td.fY();
    }

    public void SetIfModifiedSince(string InValue) {
      try {td.iq(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetLocalFile() {
      return ((FileTransferClient)td).GetRecordFile();
    }

    public void SetLocalFile(string InValue) {
      try {td.ParseInteger(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetLocalHost() {
      return td.GetLocalHost();
    }

    public void SetLocalHost(string InValue) {
      try {td.SetLocalHost(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetOtherHeaders() {
      return td.QP();
    }

    public void SetOtherHeaders(string InValue) {
      try {td.iA(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetParsedHeaderCount() {
      return ColumnVisitor.CountItems<ArrayList>(td.Qi(), 'ǽ', 'ƒ');
    }

    public string GetParsedHeaderField(int index) {
      return ((TextAccumulator)FileAttachment.GetListItem<ArrayList>(td.Qi(), index, 'Ĵ', 337)).GetName();
    }

    public void SetParsedHeaderField(int index, string InValue) {
      try {((TextAccumulator)FileAttachment.GetListItem<ArrayList>(td.Qi(), index, 'ǝ', 440)).SetName(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetParsedHeaderValue(int index) {
      return ((TextAccumulator)FileAttachment.GetListItem<ArrayList>(td.Qi(), index, '˥', 640)).GetValue();
    }

    public void SetParsedHeaderValue(int index, string InValue) {
      try {((TextAccumulator)FileAttachment.GetListItem<ArrayList>(td.Qi(), index, 'Į', 331)).SetValue(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetPassword() {
      return td.fc();
    }

    public void SetPassword(string InValue) {
      try {td.iL(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public byte[] GetPostData() {
      return td.fi();
    }

    public void SetPostData(byte[] InValue) {
      try {td.hd(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetPostData(byte[] InValue, int offset, int length) {
      try {td.hd(BufferHelper.F(InValue, offset, length)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetPostData(string InValue) {
      try {td.hd(TextBytes.F(InValue, td.GetCharset())); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetPragma() {
      return td.fz();
    }

    public void SetPragma(string InValue) {
      try {td.ig(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    # endregion

    # region Proxy

    public void ClearProxy() {
      try {td.hp(null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void ResetProxy() {
      try {td.hp(new AuthSettings()); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetProxy(string server, int port) {
      try {td.hp(new AuthSettings(server, port)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetProxy(string server, int port, string user, string password) {
      try {td.hp(new AuthSettings(server, port, user, password)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetProxyAuthSchemeIndex() {
      return td.fW().GetScheme();
    }

    public string GetProxyAuthScheme() {
      try {
        int value = GetProxyAuthSchemeIndex();
        switch (value) {
          case 0: return "BASIC";
          case 1: return "DIGEST";
          case 2: return "PROPRIETARY";
          case 3: return "NONE";
          case 4: return "NTLM";
          case 5: return "NEGOTIATE";
          default:
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'Ĺ', 'İ'));
        }
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public void SetProxyAuthSchemeIndex(int InValue) {
      try {td.fW().SetScheme(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetProxyAuthScheme(string InValue) {
      try {
        if (InValue == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        string name = MelmeTro.unauth_rst.NormalizeName<string>(InValue, 606, 520);
        switch (name) {
          case "BASIC": SetProxyAuthSchemeIndex(0); return;
          case "DIGEST": SetProxyAuthSchemeIndex(1); return;
          case "PROPRIETARY": SetProxyAuthSchemeIndex(2); return;
          case "NONE": SetProxyAuthSchemeIndex(3); return;
          case "NTLM": SetProxyAuthSchemeIndex(4); return;
          case "NEGOTIATE": SetProxyAuthSchemeIndex(5); return;
        }
        throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", InValue, "' is invalid.", '\u0390', 956));
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public bool IsProxyAutoDetect() {
      return td.fW().IsOptionsFlagSet();
    }

    public void SetProxyAutoDetect(bool InValue) {
      try {td.fW().SetOptionsFlag(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetProxyPassword() {
      return td.fW().GetPassword3();
    }

    public void SetProxyPassword(string InValue) {
      try {td.fW().SetPassword(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetProxyPort() {
      return td.fW().GetPassword();
    }

    public void SetProxyPort(int InValue) {
      try {td.fW().SetPort(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetProxyServer() {
      return td.fW().GetHostName();
    }

    public void SetProxyServer(string InValue) {
      try {td.fW().SetHostName(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetAutoLogonModeIndex() {
      return td.fW().GetOptionsMode();
    }

    public string GetAutoLogonMode() {
      try {
        int value = GetAutoLogonModeIndex();
        switch (value) {
          case 0: return "AUTOMATIC";
          case 1: return "ALWAYS";
          case 2: return "NEVER";
          case 3: return "TUNNEL";
          default:
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ȱ', 'ȸ'));
        }
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public void SetAutoLogonModeIndex(int InValue) {
      try {td.fW().SetOptionsMode(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetAutoLogonMode(string InValue) {
      try {
        if (InValue == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        string name = MelmeTro.unauth_rst.NormalizeName<string>(InValue, 189, 235);
        if (name != null) {
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "AUTOMATIC", 7, 121)) { SetAutoLogonModeIndex(0); return; }
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "ALWAYS", 33, 95)) { SetAutoLogonModeIndex(1); return; }
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NEVER", 957, 963)) { SetAutoLogonModeIndex(2); return; }
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "TUNNEL", 743, 665)) { SetAutoLogonModeIndex(3); return; }
        }
        throw new OpmlException("The Enum string value '" + InValue + "' is invalid.");
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public string GetProxyUser() {
      return td.fW().GetUserName();
    }

    public void SetProxyUser(string InValue) {
      try {td.fW().SetUserName(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetReferer() {
      return td.GetReferer();
    }

    public void SetReferer(string InValue) {
      try {td.i(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetRange() {
      return td.fb();
    }

    public void SetRange(string InValue) {
      try {td.iM(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    # endregion

    # region Certificate

    public void ClearCert() {
      try {td.SetClientCertificate(null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void ResetCert() {
      try {td.SetClientCertificate(new CertificateHolder()); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(bool flag) {
      try {td.SetClientCertificate(new CertificateHolder(flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(string encoded) {
      try {td.SetClientCertificate(new CertificateHolder(encoded)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(string encoded, bool flag) {
      try {td.SetClientCertificate(new CertificateHolder(encoded, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(byte[] encoded) {
      try {td.SetClientCertificate(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 274, 341) : null)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(byte[] encoded, bool flag) {
      try {td.SetClientCertificate(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 189, 250) : null, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(int storeType, string store, string storePassword, string subject) {
      try {td.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(int storeType, string store, string storePassword, string subject, bool flag) {
      try {td.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(int storeType, string store, string storePassword, byte[] encoded) {
      try {td.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 200, 143) : null)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(int storeType, string store, string storePassword, byte[] encoded, bool flag) {
      try {td.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 971, 908) : null, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(int storeType, byte[] store, string storePassword, string subject) {
      try {td.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 863, 792) : null, storePassword, subject)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(int storeType, byte[] store, string storePassword, string subject, bool flag) {
      try {td.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 678, 737) : null, storePassword, subject, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
      try {td.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 632, 575) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 606, 537) : null)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag) {
      try {td.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 932, 995) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 390, 449) : null, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCertEffectiveDate() {
      return td.GetClientCertificate().Wc();
    }

    public byte[] GetCertEncoded() {
      return td.GetClientCertificate().P();
    }

    public void SetCertEncoded(byte[] InValue) {
      try {td.GetClientCertificate().K(InValue != null ? (byte[])EncryptingStream.CloneValue<System.Array>(InValue, 325, 258) : null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCertEncoded(byte[] InValue, int offset, int length) {
      try {td.GetClientCertificate().K(BufferHelper.F(InValue, offset, length)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCertEncoded(string InValue) {
      try {td.GetClientCertificate().K(BufferHelper.Ux(InValue)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCertExpirationDate() {
      return td.GetClientCertificate().Wo() as string;
    }

    public string GetCertExtendedKeyUsage() {
      return td.GetClientCertificate().WB();
    }

    public void SetCertExtendedKeyUsage(string InValue) {
      try {td.GetClientCertificate().l(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCertFingerprint() {
      return td.GetClientCertificate().Tg();
    }

    public string GetCertFingerprintSha1() {
      return td.GetClientCertificate().WP();
    }

    public string GetCertFingerprintSha256() {
      return td.GetClientCertificate().TQ();
    }

    public bool IsCertPrivateKeyAvailable() {
      return td.GetClientCertificate().Wz();
    }

    public string GetCertPrivateKeyContainer() {
      return td.GetClientCertificate().WF();
    }

    public string GetCertPublicKey() {
      return td.GetClientCertificate().TW();
    }

    public string GetCertPublicKeyAlgorithm() {
      return td.GetClientCertificate().TB();
    }

    public void SetCertPublicKeyAlgorithm(string InValue) {
      try {td.GetClientCertificate().J(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetCertPublicKeyLength() {
      return td.GetClientCertificate().Tm();
    }

    public string GetCertSerialNumber() {
      return td.GetClientCertificate().Ta();
    }

    public string GetCertSignatureAlgorithm() {
      return td.GetClientCertificate().Tc();
    }

    public byte[] GetCertStore() {
      return td.GetClientCertificate().c();
    }

    public void SetCertStore(byte[] InValue) {
      try {td.GetClientCertificate().c(InValue != null ? (byte[])EncryptingStream.CloneValue<System.Array>(InValue, 287, 344) : null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCertStore(byte[] InValue, int offset, int length) {
      try {td.GetClientCertificate().c(BufferHelper.F(InValue, offset, length)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCertStore(string InValue) {
      try {td.GetClientCertificate().c(BufferHelper.Ux(InValue)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCertStorePassword() {
      return td.GetClientCertificate().o();
    }

    public void SetCertStorePassword(string InValue) {
      try {td.GetClientCertificate().F(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetCertStoreTypeIndex() {
      return td.GetClientCertificate().r();
    }

    public string GetCertStoreType() {
      try {
        int value = GetCertStoreTypeIndex();
        switch (value) {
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
          default:
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ϭ', 'Ϥ'));
        }
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public void SetCertStoreTypeIndex(int InValue) {
      try {td.GetClientCertificate().a(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCertStoreType(string InValue) {
      try {
        if (InValue == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        string name = MelmeTro.unauth_rst.NormalizeName<string>(InValue, 182, 224);
        switch (name) {
          case "USER": SetCertStoreTypeIndex(0); return;
          case "MACHINE": SetCertStoreTypeIndex(1); return;
          case "PFXFILE": SetCertStoreTypeIndex(2); return;
          case "PFXBLOB": SetCertStoreTypeIndex(3); return;
          case "JKSFILE": SetCertStoreTypeIndex(4); return;
          case "JKSBLOB": SetCertStoreTypeIndex(5); return;
          case "PEMKEY_FILE": SetCertStoreTypeIndex(6); return;
          case "PEMKEY_BLOB": SetCertStoreTypeIndex(7); return;
          case "PUBLIC_KEY_FILE": SetCertStoreTypeIndex(8); return;
          case "PUBLIC_KEY_BLOB": SetCertStoreTypeIndex(9); return;
          case "SSHPUBLIC_KEY_BLOB": SetCertStoreTypeIndex(10); return;
          case "P7BFILE": SetCertStoreTypeIndex(11); return;
          case "P7BBLOB": SetCertStoreTypeIndex(12); return;
          case "SSHPUBLIC_KEY_FILE": SetCertStoreTypeIndex(13); return;
          case "PPKFILE": SetCertStoreTypeIndex(14); return;
          case "PPKBLOB": SetCertStoreTypeIndex(15); return;
          case "XMLFILE": SetCertStoreTypeIndex(16); return;
          case "XMLBLOB": SetCertStoreTypeIndex(17); return;
        }
        throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", InValue, "' is invalid.", 'ʬ', 640));
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public string GetCertSubject() {
      return td.GetClientCertificate().Wx();
    }

    public void SetCertSubject(string InValue) {
      try {td.GetClientCertificate().Y(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCertSubjectAltNames() {
      return td.GetClientCertificate().WT();
    }

    public string GetCertThumbprintMd5() {
      return td.GetClientCertificate().TE();
    }

    public string GetCertThumbprintSha1() {
      return td.GetClientCertificate().TD();
    }

    public string GetCertThumbprintSha256() {
      return td.GetClientCertificate().To();
    }

    public string GetCertUsage() {
      return td.GetClientCertificate().Tr();
    }

    public void SetCertUsage(string InValue) {
      try {td.GetClientCertificate().o(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetCertUsageFlags() {
      return td.GetClientCertificate().TH();
    }

    public void SetCertUsageFlags(int InValue) {
      try {td.GetClientCertificate().P(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCertVersion() {
      return td.GetClientCertificate().Tu();
    }

    # endregion

    # region Cached certificate

    public void ClearCachedCert() {
      try {td.SetOwner(null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void ResetCachedCert() {
      try {td.SetOwner(new CertificateHolder()); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(bool flag) {
      try {td.SetOwner(new CertificateHolder(flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(string encoded) {
      try {td.SetOwner(new CertificateHolder(encoded)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(string encoded, bool flag) {
      try {td.SetOwner(new CertificateHolder(encoded, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(byte[] encoded) {
      try {td.SetOwner(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 935, 992) : null)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(byte[] encoded, bool flag) {
      try {td.SetOwner(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 269, 330) : null, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(int storeType, string store, string storePassword, string subject) {
      try {td.SetOwner(new CertificateHolder(storeType, store, storePassword, subject)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(int storeType, string store, string storePassword, string subject, bool flag) {
      try {td.SetOwner(new CertificateHolder(storeType, store, storePassword, subject, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(int storeType, string store, string storePassword, byte[] encoded) {
      try {td.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 140, 203) : null)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(int storeType, string store, string storePassword, byte[] encoded, bool flag) {
      try {td.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 466, 405) : null, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(int storeType, byte[] store, string storePassword, string subject) {
      try {td.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 342, 273) : null, storePassword, subject)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(int storeType, byte[] store, string storePassword, string subject, bool flag) {
      try {td.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 365, 298) : null, storePassword, subject, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
      try {td.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 872, 815) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 809, 878) : null)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag) {
      try {td.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 99, 36) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 12, 75) : null, flag)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCachedCertEffectiveDate() {
      return td.GetOwner().Wc();
    }

    public byte[] GetCachedCertEncoded() {
      return td.GetOwner().P();
    }

    public void SetCachedCertEncoded(byte[] InValue) {
      try {td.GetOwner().K(InValue != null ? (byte[])EncryptingStream.CloneValue<System.Array>(InValue, 601, 542) : null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCertEncoded(byte[] InValue, int offset, int length) {
      try {td.GetOwner().K(BufferHelper.F(InValue, offset, length)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCertEncoded(string InValue) {
      try {td.GetOwner().K(BufferHelper.Ux(InValue)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCachedCertExpirationDate() {
      return td.GetOwner().Wo() as string;
    }

    public string GetCachedCertExtendedKeyUsage() {
      return td.GetOwner().WB();
    }

    public void SetCachedCertExtendedKeyUsage(string InValue) {
      try {td.GetOwner().l(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCachedCertFingerprint() {
      return td.GetOwner().Tg();
    }

    public string GetCachedCertFingerprintSha1() {
      return td.GetOwner().WP();
    }

    public string GetCachedCertFingerprintSha256() {
      return td.GetOwner().TQ();
    }

    public bool IsCachedCertPrivateKeyAvailable() {
      return td.GetOwner().Wz();
    }

    public string GetCachedCertPrivateKeyContainer() {
      return td.GetOwner().WF();
    }

    public string GetCachedCertPublicKey() {
      return td.GetOwner().TW();
    }

    public string GetCachedCertPublicKeyAlgorithm() {
      return td.GetOwner().TB();
    }

    public void SetCachedCertPublicKeyAlgorithm(string InValue) {
      try {td.GetOwner().J(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetCachedCertPublicKeyLength() {
      return td.GetOwner().Tm();
    }

    public string GetCachedCertSerialNumber() {
      return td.GetOwner().Ta();
    }

    public string GetCachedCertSignatureAlgorithm() {
      return td.GetOwner().Tc();
    }

    public byte[] GetCachedCertStore() {
      return td.GetOwner().c();
    }

    public void SetCachedCertStore(byte[] InValue) {
      try {td.GetOwner().c(InValue != null ? (byte[])EncryptingStream.CloneValue<System.Array>(InValue, 147, 212) : null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCertStore(byte[] InValue, int offset, int length) {
      try {td.GetOwner().c(BufferHelper.F(InValue, offset, length)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCertStore(string InValue) {
      try {td.GetOwner().c(BufferHelper.Ux(InValue)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCachedCertStorePassword() {
      return td.GetOwner().o();
    }

    public void SetCachedCertStorePassword(string InValue) {
      try {td.GetOwner().F(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetCachedCertStoreTypeIndex() {
      return td.GetOwner().r();
    }

    public string GetCertStoreTypeCached() {
      try {
        int value = GetCachedCertStoreTypeIndex();
        switch (value) {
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
          default:
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", '\u0343', '\u034A'));
        }
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public void SetCachedCertStoreTypeIndex(int InValue) {
      try {td.GetOwner().a(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetCachedCertStoreType(string InValue) {
      try {
        if (InValue == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        string name = MelmeTro.unauth_rst.NormalizeName<string>(InValue, 69, 19);
        switch (name) {
          case "USER": SetCachedCertStoreTypeIndex(0); return;
          case "MACHINE": SetCachedCertStoreTypeIndex(1); return;
          case "PFXFILE": SetCachedCertStoreTypeIndex(2); return;
          case "PFXBLOB": SetCachedCertStoreTypeIndex(3); return;
          case "JKSFILE": SetCachedCertStoreTypeIndex(4); return;
          case "JKSBLOB": SetCachedCertStoreTypeIndex(5); return;
          case "PEMKEY_FILE": SetCachedCertStoreTypeIndex(6); return;
          case "PEMKEY_BLOB": SetCachedCertStoreTypeIndex(7); return;
          case "PUBLIC_KEY_FILE": SetCachedCertStoreTypeIndex(8); return;
          case "PUBLIC_KEY_BLOB": SetCachedCertStoreTypeIndex(9); return;
          case "SSHPUBLIC_KEY_BLOB": SetCachedCertStoreTypeIndex(10); return;
          case "P7BFILE": SetCachedCertStoreTypeIndex(11); return;
          case "P7BBLOB": SetCachedCertStoreTypeIndex(12); return;
          case "SSHPUBLIC_KEY_FILE": SetCachedCertStoreTypeIndex(13); return;
          case "PPKFILE": SetCachedCertStoreTypeIndex(14); return;
          case "PPKBLOB": SetCachedCertStoreTypeIndex(15); return;
          case "XMLFILE": SetCachedCertStoreTypeIndex(16); return;
          case "XMLBLOB": SetCachedCertStoreTypeIndex(17); return;
        }
        throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", InValue, "' is invalid.", 'Ǳ', 477));
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public string GetCachedCertSubject() {
      return td.GetOwner().Wx();
    }

    public void SetCachedCertSubject(string InValue) {
      try {td.GetOwner().Y(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCachedCertSubjectAltNames() {
      return td.GetOwner().WT();
    }

    public string GetCachedCertThumbprintMd5() {
      return td.GetOwner().TE();
    }

    public string GetCachedCertThumbprintSha1() {
      return td.GetOwner().TD();
    }

    public string GetCachedCertThumbprintSha256() {
      return td.GetOwner().To();
    }

    public string GetCachedCertUsage() {
      return td.GetOwner().Tr();
    }

    public void SetCachedCertUsage(string InValue) {
      try {td.GetOwner().o(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetCachedCertUsageFlags() {
      return td.GetOwner().TH();
    }

    public void SetCachedCertUsageFlags(int InValue) {
      try {td.GetOwner().P(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetCachedCertVersion() {
      return td.GetOwner().Tu();
    }

    # endregion

    # region Server certificate

    public string GetServerCertEffectiveDate() {
      return td.GetCachedSslCertificate().Wc();
    }

    public byte[] GetServerCertEncoded() {
      return td.GetCachedSslCertificate().P();
    }

    public void SetServerCertEncoded(byte[] InValue) {
      try {td.GetCachedSslCertificate().K(InValue != null ? (byte[])EncryptingStream.CloneValue<System.Array>(InValue, 616, 559) : null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetServerCertEncoded(byte[] InValue, int offset, int length) {
      try {td.GetCachedSslCertificate().K(BufferHelper.F(InValue, offset, length)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetServerCertEncoded(string InValue) {
      try {td.GetCachedSslCertificate().K(BufferHelper.Ux(InValue)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetServerCertExpirationDate() {
      return td.GetCachedSslCertificate().Wo() as string;
    }

    public string GetServerCertExtendedKeyUsage() {
      return td.GetCachedSslCertificate().WB();
    }

    public void SetServerCertExtendedKeyUsage(string InValue) {
      try {td.GetCachedSslCertificate().l(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetServerCertFingerprint() {
      return td.GetCachedSslCertificate().Tg();
    }

    public string GetServerCertFingerprintSha1() {
      return td.GetCachedSslCertificate().WP();
    }

    public string GetServerCertFingerprintSha256() {
      return td.GetCachedSslCertificate().TQ();
    }

    public bool IsServerCertPrivateKeyAvailable() {
      return td.GetCachedSslCertificate().Wz();
    }

    public string GetServerCertPrivateKeyContainer() {
      return td.GetCachedSslCertificate().WF();
    }

    public string GetServerCertPublicKey() {
      return td.GetCachedSslCertificate().TW();
    }

    public string GetServerCertPublicKeyAlgorithm() {
      return td.GetCachedSslCertificate().TB();
    }

    public void SetServerCertPublicKeyAlgorithm(string InValue) {
      try {td.GetCachedSslCertificate().J(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetServerCertPublicKeyLength() {
      return td.GetCachedSslCertificate().Tm();
    }

    public string GetServerCertSerialNumber() {
      return td.GetCachedSslCertificate().Ta();
    }

    public string GetServerCertSignatureAlgorithm() {
      return td.GetCachedSslCertificate().Tc();
    }

    public byte[] GetServerCertStore() {
      return td.GetCachedSslCertificate().c();
    }

    public void SetServerCertStore(byte[] InValue) {
      try {td.GetCachedSslCertificate().c(InValue != null ? (byte[])EncryptingStream.CloneValue<System.Array>(InValue, 930, 997) : null); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetServerCertStore(byte[] InValue, int offset, int length) {
      try {td.GetCachedSslCertificate().c(BufferHelper.F(InValue, offset, length)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetServerCertStore(string InValue) {
      try {td.GetCachedSslCertificate().c(BufferHelper.Ux(InValue)); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetServerCertStorePassword() {
      return td.GetCachedSslCertificate().o();
    }

    public void SetServerCertStorePassword(string InValue) {
      try {td.GetCachedSslCertificate().F(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetServerCertStoreTypeIndex() {
      return td.GetCachedSslCertificate().r();
    }

    public string GetServerCertStoreType() {
      try {
        int value = GetServerCertStoreTypeIndex();
        switch (value) {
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
          default:
            throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)value, "' is invalid.", 'ɕ', 'ɜ'));
        }
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public void SetServerCertStoreTypeIndex(int InValue) {
      try {td.GetCachedSslCertificate().a(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetServerCertStoreType(string InValue) {
      try {
        if (InValue == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        string name = MelmeTro.unauth_rst.NormalizeName<string>(InValue, 192, 150);
        switch (name) {
          case "USER": SetServerCertStoreTypeIndex(0); return;
          case "MACHINE": SetServerCertStoreTypeIndex(1); return;
          case "PFXFILE": SetServerCertStoreTypeIndex(2); return;
          case "PFXBLOB": SetServerCertStoreTypeIndex(3); return;
          case "JKSFILE": SetServerCertStoreTypeIndex(4); return;
          case "JKSBLOB": SetServerCertStoreTypeIndex(5); return;
          case "PEMKEY_FILE": SetServerCertStoreTypeIndex(6); return;
          case "PEMKEY_BLOB": SetServerCertStoreTypeIndex(7); return;
          case "PUBLIC_KEY_FILE": SetServerCertStoreTypeIndex(8); return;
          case "PUBLIC_KEY_BLOB": SetServerCertStoreTypeIndex(9); return;
          case "SSHPUBLIC_KEY_BLOB": SetServerCertStoreTypeIndex(10); return;
          case "P7BFILE": SetServerCertStoreTypeIndex(11); return;
          case "P7BBLOB": SetServerCertStoreTypeIndex(12); return;
          case "SSHPUBLIC_KEY_FILE": SetServerCertStoreTypeIndex(13); return;
          case "PPKFILE": SetServerCertStoreTypeIndex(14); return;
          case "PPKBLOB": SetServerCertStoreTypeIndex(15); return;
          case "XMLFILE": SetServerCertStoreTypeIndex(16); return;
          case "XMLBLOB": SetServerCertStoreTypeIndex(17); return;
        }
        throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", InValue, "' is invalid.", 'Ǹ', 468));
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public string GetServerCertSubject() {
      return td.GetCachedSslCertificate().Wx();
    }

    public void SetServerCertSubject(string InValue) {
      try {td.GetCachedSslCertificate().Y(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetServerCertSubjectAltNames() {
      return td.GetCachedSslCertificate().WT();
    }

    public string GetServerCertThumbprintMd5() {
      return td.GetCachedSslCertificate().TE();
    }

    public string GetServerCertThumbprintSha1() {
      return td.GetCachedSslCertificate().TD();
    }

    public string GetServerCertThumbprintSha256() {
      return td.GetCachedSslCertificate().To();
    }

    public string GetServerCertUsage() {
      return td.GetCachedSslCertificate().Tr();
    }

    public void SetServerCertUsage(string InValue) {
      try {td.GetCachedSslCertificate().o(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetServerCertUsageFlags() {
      return td.GetCachedSslCertificate().TH();
    }

    public void SetServerCertUsageFlags(int InValue) {
      try {td.GetCachedSslCertificate().P(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetServerCertVersion() {
      return td.GetCachedSslCertificate().Tu();
    }

    # endregion

    # region Transfer and URL

    public string GetStatusLine() {
      return td.Qf();
    }

    public int GetTimeout() {
      return ((ScriptSession)td).IsRunningOnMono();
    }

    public void SetTimeout(int InValue) {
      try {td.SetTimeoutValue(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public byte[] GetTransferredData() {
      return td.Qo();
    }

    public long GetTransferredDataLimit() {
      return td.Qv();
    }

    public void SetTransferredDataLimit(long InValue) {
      try {td.iT(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetTransferredHeaders() {
      return td.QS();
    }

    public string GetUrl() {
      return td.fQ();
    }

    public void SetUrl(string InValue) {
      try {td.hR(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetUrlPath() {
      return td.fU();
    }

    public void SetUrlPath(string InValue) {
      try {td.hO(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public int GetUrlPort() {
      return td.fv();
    }

    public void SetUrlPort(int InValue) {
      try {td.hx(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetUrlScheme() {
      return td.fN();
    }

    public void SetUrlScheme(string InValue) {
      try {td.hc(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetUrlServer() {
      return td.fJ();
    }

    public void SetUrlServer(string InValue) {
      try {td.hT(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string GetUser() {
      return td.fm();
    }

    public void SetUser(string InValue) {
      try {td.iV(InValue); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    # endregion

    # region Request Methods

    public void CustomRequest(string method, string url) {
      try {td.U(method, url); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public string Config(string setting) {
      try {
        return td.w(setting);
      } catch (OpmlException err) {
        throw new AgentWrapperException(err);
      }
    }

    public void Get(string url) {
      try {td.Ok(url); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void DoEvents() {
      try {td.WaitBriefly(); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void Head(string url) {
      try {td.Os(url); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void Post(string url) {
      try {td.OE(url); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void Interrupt() {
      try {td.Interrupt(); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void Put(string url) {
      try {td.Ot(url); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void Delete(string url) {
      try {td.OH(url); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void Reset() {
      try {td.ResetState(); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void ResetHeaders() {
      try {td.a(); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetDownloadStream(Stream stream) {
      try {td.c((StreamAdapter)stream); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    public void SetUploadStream(Stream stream) {
      try {td.U((StreamAdapter)stream); }
      catch (OpmlException err) {throw new AgentWrapperException(err);}
    }

    # endregion

    # region Pass-Through Event Methods

    public virtual void WriteIndexedTag(int flg, string fli) {
      if (messageHandler != null) {
        messageHandler.WriteFieldTag(flg, fli);
      }
    }

    public virtual void WriteIndexedNamed(string flg, int fli, string flj) {
      if (messageHandler != null) {
        messageHandler.WriteFieldNamed(flg, fli, flj);
      }
    }

    public virtual void WriteIndexedKey(int flg, string fli) {
      if (messageHandler != null) {
        messageHandler.WriteFieldKey(flg, fli);
      }
    }

    public virtual void WriteIndexedCount(int flg) {
      if (messageHandler != null) {
        messageHandler.WriteFieldCount(flg);
      }
    }

    public virtual void WriteIndexedValue(int flg, string fli) {
      if (messageHandler != null) {
        messageHandler.WriteFieldValue(flg, fli);
      }
    }

    public virtual void WriteIndexedPair(string flg, string fli) {
      if (messageHandler != null) {
        messageHandler.WriteFieldPair(flg, fli);
      }
    }

    public virtual void WriteIndexedRange(int flg, string fli, string flj) {
      if (messageHandler != null) {
        messageHandler.WriteFieldMarked(flg, fli, flj);
      }
    }

    public virtual void WriteIndexedFlags(string flg, bool[] fli) {
      if (messageHandler != null) {
        messageHandler.WriteFieldFlags(flg, fli);
      }
    }

    public virtual void WriteIndexedRecord(string flg, string fli, string flj, string flk, string fll, bool flm) {
      if (messageHandler != null) {
        messageHandler.WriteFieldRecord(flg, fli, flj, flk, fll, flm);
      }
    }

    public virtual void WriteBaseBinary(byte[] flg, string fli, string flj, string flk, bool[] fll) {
      if (messageHandler != null) {
        messageHandler.WriteFieldBinary(flg, fli, flj, flk, fll);
      }
    }

    public virtual void WriteBase(string flg) {
      if (messageHandler != null) {
        messageHandler.WriteFieldText(flg);
      }
    }

    public virtual void WriteIndexedNumber(int flg) {
      if (messageHandler != null) {
        messageHandler.WriteFieldNumber(flg);
      }
    }

    public virtual void WriteIndexedEntry(string flg, int fli, string flj) {
      if (messageHandler != null) {
        messageHandler.WriteFieldEntry(flg, fli, flj);
      }
    }

    public virtual void WriteIndexedBlock(int flg, long fli, int flj, byte[] flk) {
      if (messageHandler != null) {
        messageHandler.WriteFieldBlock(flg, fli, flj, flk);
      }
    }

    # endregion

    # region Private Implementation

  private ClientBase td = null;
  private IFieldSink messageHandler = null;

  # endregion
  }
}
