using System;
using System.Collections;

namespace Asn1Codec
{
  public class ConnectionSettings6 : ConnectionListener, IBaseSink, IDisposable
  {
	public const int Unset = 0;
	public const int Basic = 1;
	public const int Digest = 2;
	public const int Proprietary = 3;
	public const int Ntlm = 4;
	public const int Negotiate = 5;
	public const int OAuth = 6;
	public const int Never = 0;
	public const int Always = 1;
	public const int SameScheme = 2;
	public const int Ping = 9;
	public const int Pong = 10;
	public const int Automatic = 0;
	public const int Text = 1;
	public const int Binary = 2;

	private IEventListener2 listener = null;
	private MelmeTro.SchedulerOps.Get.Holder holder = new MelmeTro.SchedulerOps.Get.Holder();

    public ConnectionSettings6() : this((IEventListener2)null) {}

    public ConnectionSettings6(IEventListener2 eventListener) {
      holder.data = null;
      listener = eventListener;

      try {
        holder.data = new WebSocketClient(this, this);
        holder.data.SetAuthorization("");
        holder.data.SetAuthScheme(0);
        holder.data.SetMode(0);
        holder.data.SetFollowRedirects(0);
        holder.data.SetPassword("");
        holder.data.SetTimeoutValue(60);
        holder.data.SetUser("");
      } catch(OpmlException) { }
    }

    public void Dispose() {
      if (holder.data != null) {
        holder.data.Dispose();
        holder.data = null;
      }
    }

    public void SetListener(IEventListener2 eventListener) { listener = eventListener; }

    public bool IsAcceptingData() {
      bool result;
      result = holder.data.IsAcceptingData();
      return result;
    }

    public void SetAcceptData(bool value) {
      try {
        holder.data.SetAcceptData(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetAuthorization() {
      object result;
      result = holder.data.GetAuthorization();
      return result as string;
    }

    public void SetAuthorization(string value) {
      try {
        holder.data.SetAuthorization(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetAuthScheme() {
      int result;
      result = holder.data.GetAuthScheme();
      return result;
    }

    public string GetAuthSchemeName() {
      string name;
      int scheme;
      try {
        scheme = GetAuthScheme();
        switch (scheme) {
          case 0: {
            name = "BASIC"; break;
          }
          case 1: {
            name = "DIGEST"; break;
          }
          case 2: {
            name = "PROPRIETARY"; break;
          }
          case 3: {
            name = "NONE"; break;
          }
          case 4: {
            name = "NTLM"; break;
          }
          case 5: {
            name = "NEGOTIATE"; break;
          }
          case 6: {
            name = "OAUTH"; break;
          }

          default: {
            throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)scheme, "' is invalid.", 'W', '^'));
          }
        }
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
      return name;
    }

    public void SetAuthScheme(int value) {
      try {
        holder.data.SetAuthScheme(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAuthSchemeName(string name) {
      try {
        if (name == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 229, 179);
        if (normalized is string) {
          if (EnumCache.AuthSchemes == null) {
            System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(7);
            names.Add("BASIC", 0);
            names.Add("DIGEST", 1);
            names.Add("PROPRIETARY", 2);
            names.Add("NONE", 3);
            names.Add("NTLM", 4);
            names.Add("NEGOTIATE", 5);
            names.Add("OAUTH", 6);
            EnumCache.AuthSchemes = names;
          }
          int index;
          if (EnumCache.AuthSchemes.TryGetValue(normalized as string, out index)) {
            switch (index) {
              case 0: {
                this.SetAuthScheme(0); return;
              }
              case 1: {
                this.SetAuthScheme(1); return;
              }
              case 2: {
                this.SetAuthScheme(2); return;
              }
              case 3: {
                this.SetAuthScheme(3); return;
              }
              case 4: {
                this.SetAuthScheme(4); return;
              }
              case 5: {
                this.SetAuthScheme(5); return;
              }
              case 6: {
                this.SetAuthScheme(6); return;
              }
            }
          }
        }
        throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", name, "' is invalid.", 'y', 85));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetBytesSent() {
      int result;
      result = holder.data.GetBytesSent();
      return result;
    }

    public bool IsConnected() {
      bool result;
      result = holder.data.IsConnected();
      return result;
    }

    public void SetConnected(bool value) {
      try {
        holder.data.Open(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void RemoveCookie(int index) {
      MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(holder.data.GetCookies(), index, 'Ƒ', 446);
    }

    public void ClearCookies() {
      TableInfoCollection.ClearList<ArrayList>(holder.data.GetCookies(), 920, 959);
    }

    public void AddCookie() {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(holder.data.GetCookies(), new Cookie(), 219, 'Í');
    }

    public void AddCookie(string name, string value) {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(holder.data.GetCookies(), new Cookie(name, value), 888, 'ͮ');
    }

    public int GetCookieCount() {
      int result;
      result = ColumnVisitor.CountItems<ArrayList>(holder.data.GetCookies(), '̙', 'Ͷ');
      return result;
    }

    public string GetCookieDomain(int index) {
      object cookie, result;
      cookie = FileAttachment.GetListItem<ArrayList> (holder.data.GetCookies(), index,'Ǉ', 418);
      result = ((Cookie)cookie).GetDomain ();

      return result as string;
    }

    public string GetCookieExpires(int index) {
      object cookie = FileAttachment.GetListItem<ArrayList>(holder.data.GetCookies(), index, '̲', 855);
      object result = ((Cookie)cookie).GetExpires();

      return (string)result;
    }

    public string GetCookieName(int index) {
      object cookie = FileAttachment.GetListItem<ArrayList>(holder.data.GetCookies(), index, '\u0004', 97);
      return ((Cookie)cookie).GetDivFlag();
    }

    public void SetCookieName(int index, string name) {
      try {
        object cookie = FileAttachment.GetListItem<ArrayList>(holder.data.GetCookies(), index, 'ɣ', 518);
        ((Cookie)cookie).SetName(name);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetCookiePath(int index) {
      object cookie = FileAttachment.GetListItem<ArrayList>(holder.data.GetCookies(), index, 'ʚ', 767);
      return ((Cookie)cookie).GetPath();
    }

    public bool IsCookieSecure(int index) {
      object cookie = FileAttachment.GetListItem<ArrayList>(holder.data.GetCookies(), index, 'ĸ', 349);
      return ((Cookie)cookie).IsSecure();
    }

    public string GetCookieValue(int index) {
      object cookie = FileAttachment.GetListItem<ArrayList>(holder.data.GetCookies(), index, 'ª', 207);
      return ((Cookie)cookie).GetValue();
    }

    public void SetCookieValue(int index, string value) {
      try {
        object cookie = FileAttachment.GetListItem<ArrayList>(holder.data.GetCookies(), index, 'F', 35);
        ((Cookie)cookie).SetValue(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetDataFormat() {
      int result;
      result = holder.data.GetMode();
      return result;
    }

    public string GetDataFormatName() {
      string name;
      int format;
      try {
        format = this.GetDataFormat();
        switch (format) {
          case 0: {
            name = "AUTOMATIC"; break;
          }
          case 1: {
            name = "TEXT"; break;
          }

          case 2: {
            name = "BINARY"; break;
          }

          case 9: {
            name = "PING"; break;
          }

          case 10: {
            name = "PONG"; break;
          }

          default: {
            throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)format, "' is invalid.", 'Ŏ', 'Ň'));
          }
        }
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
      return name;
    }

    public void SetDataFormat(int value) {
      try {
        holder.data.SetMode(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetDataFormatName(string name) {
      try {
        if (name == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 119, 33);
        if (normalized is string) {
          if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "AUTOMATIC", 605, 547)) {
            this.SetDataFormat(0);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "TEXT", 752, 654)) {
            this.SetDataFormat(1);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "BINARY", 109, 19)) {
            this.SetDataFormat(2);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "PING", 966, 952)) {
            this.SetDataFormat(9);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "PONG", 534, 616)) {
            this.SetDataFormat(ConnectionSettings6.Pong);
            return;
          }
        }
        throw new OpmlException("The Enum string value '" + name + "' is invalid.");
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetDataToSend(byte[] data) {
      try {
        holder.data.SetDataToSend(data);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetDataToSend(byte[] data, int offset, int length) {
      try {
        holder.data.SetDataToSend(BufferHelper.CopyRange(data, offset, length));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetDataToSendText(string text) {
      try {
        holder.data.SetDataToSend(TextBytes.GetBytes(text, holder.data.GetCharset()));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void ClearFirewall() {
      try {
        holder.data.SetFirewall(null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void ResetFirewall() {
      try {
        holder.data.SetFirewall(new FirewallSettings());
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public bool GetFirewallAutoDetect() {
      bool result;
      result = holder.data.GetFirewall().GetAutoDetect();
      return result;
    }

    public void SetFirewallAutoDetect(bool value) {
      try {
        holder.data.GetFirewall().SetAutoDetect(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetFirewallType() {
      int result;
      result = holder.data.GetFirewall().GetFirewallType();
      return result;
    }

    public string GetFirewallTypeName() {
      string name;
      int type;
      try {
        type = GetFirewallType();
        switch (type) {
          case 0: {
            name = "NONE"; break;
          }

          case 1: {
            name = "TUNNEL"; break;
          }

          case 2: {
            name = "SOCKS4"; break;
          }

          case 3: {
            name = "SOCKS5"; break;
          }

          default: {
            throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)type, "' is invalid.", 'ƍ', 'Ƅ'));
          }
        }
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
      return name;
    }

    public void SetFirewallType(int value) {
      try {
        holder.data.GetFirewall().SetFirewallType(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetFirewallTypeName(string name) {
      try {
        if (name == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 624, 550);
        if (normalized is string) {
          if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "NONE", 631, 521)) {
            this.SetFirewallType(0);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "TUNNEL", 397, 499)) {
            this.SetFirewallType(1);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "SOCKS4", 601, 551)) {
            this.SetFirewallType(2);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "SOCKS5", 535, 617)) {
            this.SetFirewallType(3);
            return;
          }
        }
        throw new OpmlException("The Enum string value '" + name + "' is invalid.");
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetFirewallHost() {
      object result;
      result = holder.data.GetFirewall().GetHost();
      return result as string;
    }

    public void SetFirewallHost(string value) {
      try {
        holder.data.GetFirewall().SetHost(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetFirewallPassword() {
      object result;
      result = holder.data.GetFirewall().GetPassword2();
      return result as string;
    }

    public void SetFirewallPassword(string value) {
      try {
        holder.data.GetFirewall().SetPassword(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetFirewallPort() {
      int result;
      result = holder.data.GetFirewall().GetRoot();
      return result;
    }

    public void SetFirewallPort(int value) {
      try {
        holder.data.GetFirewall().SetPort(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetFirewallUser() {
      object result;
      result = holder.data.GetFirewall().GetUser();
      return result as string;
    }

    public void SetFirewallUser(string value) {
      try {
        holder.data.GetFirewall().SetUser(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetFollowRedirects() {
      int result;
      result = holder.data.GetFollowRedirects();
      return result;
    }

    public string GetFollowRedirectsName() {
      string name;
      int mode;
      try {
        mode = this.GetFollowRedirects();
        switch (mode) {
          case 0: {
            name = "NEVER"; break;
          }

          case 1: {
            name = "ALWAYS"; break;
          }

          case 2: {
            name = "SAME_SCHEME"; break;
          }

          default: {
            throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)mode, "' is invalid.", 'Î', 'Ç'));
          }
        }
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
      return name;
    }

    public void SetFollowRedirects(int value) {
      try {
        holder.data.SetFollowRedirects(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetFollowRedirectsName(string name) {
      try {
        object normalized;
        if (name == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 266, 348);
        if (normalized as string != null) {
          if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "NEVER", 419, 477)) {
            this.SetFollowRedirects(0);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "ALWAYS", 589, 563)) {
            this.SetFollowRedirects(1);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "SAME_SCHEME", 385, 511)) {
            this.SetFollowRedirects(2);
            return;
          }
        }
        throw new OpmlException("The Enum string value '" + name + "' is invalid.");

      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetLocalHost() {
      object result;
      result = holder.data.GetLocalHost();
      return result as string;
    }

    public void SetLocalHost(string value) {
      try {
        holder.data.SetLocalHost(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetUrl() {
      object result;
      result = holder.data.GetUrl();
      return result as string;
    }

    public void SetUrl(string value) {
      try {
        holder.data.SetUrl(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetOtherHeaders() {
      object result;
      result = holder.data.GetOtherHeaders();
      return result as string;
    }

    public void SetOtherHeaders(string value) {
      try {
        holder.data.SetOtherHeaders(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetParsedHeaderCount() {
      int result;
      result = ColumnVisitor.CountItems<ArrayList>(holder.data.GetParsedHeaders(), '\u0015', 'z');
      return result;
    }

    public string GetParsedHeaderField(int index) {
      object header, result;
      header = FileAttachment.GetListItem<ArrayList>(holder.data.GetParsedHeaders(), index, '͕', 816);
      result = ((TextAccumulator)header).GetName();

      return result as string;
    }

    public void SetParsedHeaderField(int index, string field) {
      try {
        object header = FileAttachment.GetListItem<ArrayList>(holder.data.GetParsedHeaders(), index, 'ʹ', 732);
        ((TextAccumulator)header).SetName(field);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetParsedHeaderValue(int index) {
      object header = FileAttachment.GetListItem<ArrayList>(holder.data.GetParsedHeaders(), index, 'ƀ', 485);
      return ((TextAccumulator)header).GetValue();
    }

    public void SetParsedHeaderValue(int index, string value) {
      try {
        object header = FileAttachment.GetListItem<ArrayList>(holder.data.GetParsedHeaders(), index, 'Ɵ', 506);
        ((TextAccumulator)header).SetValue(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetPassword() {
      object result;
      result = holder.data.GetPassword();
      return result as string;
    }

    public void SetPassword(string value) {
      try {
        holder.data.SetPassword(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void ClearProxy() {
      try {
        holder.data.SetProxy(null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void ResetProxy() {
      try {
        holder.data.SetProxy(new AuthSettings());
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetProxy(string server, int port) {
      try {
        holder.data.SetProxy(new AuthSettings(server, port));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetProxy(string server, int port, string user, string password) {
      try {
        holder.data.SetProxy(new AuthSettings(server, port, user, password));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetProxyAuthScheme() {
      int result;
      result = holder.data.GetProxy().GetScheme();
      return result;
    }

    public string GetProxyAuthSchemeName() {
      string name;
      int scheme;
      try {
        scheme = GetProxyAuthScheme();
        switch (scheme) {
          case 0: {
            name = "BASIC"; break;
          }

          case 1: {
            name = "DIGEST"; break;
          }

          case 2: {
            name = "PROPRIETARY"; break;
          }

          case 3: {
            name = "NONE"; break;
          }

          case 4: {
            name = "NTLM"; break;
          }

          case 5: {
            name = "NEGOTIATE"; break;
          }

          default: {
            throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)scheme, "' is invalid.", 'ϕ', 'Ϝ'));
          }
        }
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
      return name;
    }

    public void SetProxyAuthScheme(int value) {
      try {
        holder.data.GetProxy().SetScheme(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetProxyAuthSchemeName(string name) {
      try {
        if (name == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 656, 710);
        if (normalized is string) {
          if (EnumCache.ProxyAuthSchemes == null) {
            System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(6);
            names.Add("BASIC", 0);
            names.Add("DIGEST", 1);
            names.Add("PROPRIETARY", 2);
            names.Add("NONE", 3);
            names.Add("NTLM", 4);
            names.Add("NEGOTIATE", 5);
            EnumCache.ProxyAuthSchemes = names;
          }
          int index;
          if (EnumCache.ProxyAuthSchemes.TryGetValue(normalized as string, out index)) {
            switch (index) {
              case 0: {
                this.SetProxyAuthScheme(0);
                return;
              }

              case 1: {
                this.SetProxyAuthScheme(1);
                return;
              }

              case 2: {
                this.SetProxyAuthScheme(2);
                return;
              }

              case 3: {
                this.SetProxyAuthScheme(3);
                return;
              }

              case 4: {
                this.SetProxyAuthScheme(4);
                return;
              }

              case 5: {
                this.SetProxyAuthScheme(5);
                return;
              }
            }
          }
        }
        throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", name, "' is invalid.", 'Ο', 947));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public bool GetProxyAutoDetect() {
      bool result;
      result = holder.data.GetProxy().IsOptionsFlagSet();
      return result;
    }

    public void SetProxyAutoDetect(bool value) {
      try {
        holder.data.GetProxy().SetOptionsFlag(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetProxyPassword() {
      object result;
      result = holder.data.GetProxy().GetPassword3();
      return result as string;
    }

    public void SetProxyPassword(string value) {
      try {
        holder.data.GetProxy().SetPassword(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetProxyPort() {
      int result;
      result = holder.data.GetProxy().GetPassword();
      return result;
    }

    public void SetProxyPort(int value) {
      try {
        holder.data.GetProxy().SetPort(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetProxyServer() {
      object result;
      result = holder.data.GetProxy().GetHostName();
      return result as string;
    }

    public void SetProxyServer(string value) {
      try {
        holder.data.GetProxy().SetHostName(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetProxySsl() {
      int result;
      result = holder.data.GetProxy().GetOptionsMode();
      return result;
    }

    public string GetProxySslName() {
      string name;
      int mode;
      try {
        mode = GetProxySsl();
        switch (mode) {
          case 0: {
            name = "AUTOMATIC"; break;
          }

          case 1: {
            name = "ALWAYS"; break;
          }

          case 2: {
            name = "NEVER"; break;
          }

          case 3: {
            name = "TUNNEL"; break;
          }

          default: {
            throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)mode, "' is invalid.", 'ʑ', 'ʘ'));
          }
        }
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
      return name;
    }

    public void SetProxySsl(int value) {
      try {
        holder.data.GetProxy().SetOptionsMode(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetProxySslName(string name) {
      try {
        if (name == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 643, 725);
        if (normalized is string) {
          if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "AUTOMATIC", 351, 289)) {
            this.SetProxySsl(0);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "ALWAYS", 417, 479)) {
            this.SetProxySsl(1);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "NEVER", 772, 890)) {
            this.SetProxySsl(2);
            return;
          } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "TUNNEL", 63, 65)) {
            this.SetProxySsl(3);
            return;
          }
        }
        throw new OpmlException("The Enum string value '" + name + "' is invalid.");
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetProxyUser() {
      object result;
      result = holder.data.GetProxy().GetUserName();
      return result as string;
    }

    public void SetProxyUser(string value) {
      try {
        holder.data.GetProxy().SetUserName(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void ClearAcceptServerCert() {
      try {
        holder.data.SetAcceptServerCert(null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void ResetAcceptServerCert() {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder());
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(bool flag) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(string encoded) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(encoded));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(string encoded, bool flag) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(encoded, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(byte[] encoded) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder((encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 794, 861) : null));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(byte[] encoded, bool flag) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder((encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 96, 39) : null, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(int storeType, string store, string storePassword, string subject) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(storeType, store, storePassword, subject));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(int storeType, string store, string storePassword, string subject, bool flag) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(storeType, store, storePassword, subject, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(int storeType, string store, string storePassword, byte[] encoded) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(storeType, store, storePassword, (encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 402, 469) : null));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(int storeType, string store, string storePassword, byte[] encoded, bool flag) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(storeType, store, storePassword, (encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 938, 1005) : null, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(int storeType, byte[] store, string storePassword, string subject) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(storeType, (store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 984, 927) : null, storePassword, subject));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(int storeType, byte[] store, string storePassword, string subject, bool flag) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(storeType, (store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 527, 584) : null, storePassword, subject, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(storeType, (store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 177, 246) : null, storePassword, (encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 152, 223) : null));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag) {
      try {
        holder.data.SetAcceptServerCert(new CertificateHolder(storeType, (store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 718, 649) : null, storePassword, (encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 757, 690) : null, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetAcceptServerCertEffectiveDate() {
      object result;
      result = holder.data.GetAcceptServerCert().GetEffectiveDate();
      return result as string;
    }

    public byte[] GetAcceptServerCertEncoded() {
      object result;
      result = holder.data.GetAcceptServerCert().GetEncoded();
      return result as byte[];
    }

    public void SetAcceptServerCertEncoded(byte[] encoded) {
      try {
        holder.data.GetAcceptServerCert().SetEncoded((encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 845, 778) : null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCertEncoded(byte[] encoded, int offset, int length) {
      try {
        holder.data.GetAcceptServerCert().SetEncoded(BufferHelper.CopyRange(encoded, offset, length));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCertEncodedText(string encoded) {
      try {
        holder.data.GetAcceptServerCert().SetEncoded(BufferHelper.ToBytes(encoded));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetAcceptServerCertExpirationDate() {
      object result;
      result = holder.data.GetAcceptServerCert().GetExpirationDate();
      return result as string;
    }

    public string GetAcceptServerCertExtendedKeyUsage() {
      object result;
      result = holder.data.GetAcceptServerCert().GetExtendedKeyUsage();
      return result as string;
    }

    public void SetAcceptServerCertExtendedKeyUsage(string value) {
      try {
        holder.data.GetAcceptServerCert().SetExtendedKeyUsage(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetAcceptServerCertFingerprint() {
      object result;
      result = holder.data.GetAcceptServerCert().GetFingerprint();
      return result as string;
    }

    public string GetAcceptServerCertIssuer() {
      object result;
      result = holder.data.GetAcceptServerCert().GetIssuer();
      return result as string;
    }

    public string GetAcceptServerCertPrivateKey() {
      object result;
      result = holder.data.GetAcceptServerCert().GetPrivateKey();
      return result as string;
    }

    public bool IsAcceptServerCertPrivateKeyAvailable() {
      bool result;
      result = holder.data.GetAcceptServerCert().HasPrivateKey();
      return result;
    }

    public string GetAcceptServerCertPrivateKeyContainer() {
      object result;
      result = holder.data.GetAcceptServerCert().GetPrivateKeyContainer();
      return result as string;
    }

    public string GetAcceptServerCertPublicKey() {
      object result;
      result = holder.data.GetAcceptServerCert().GetPublicKey();
      return result as string;
    }

    public string GetAcceptServerCertPublicKeyAlgorithm() {
      object result;
      result = holder.data.GetAcceptServerCert().GetPublicKeyAlgorithm();
      return result as string;
    }

    public void SetAcceptServerCertPublicKeyAlgorithm(string value) {
      try {
        holder.data.GetAcceptServerCert().SetPublicKeyAlgorithm(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetAcceptServerCertPublicKeyLength() {
      int result;
      result = holder.data.GetAcceptServerCert().GetPublicKeyLength();
      return result;
    }

    public string GetAcceptServerCertSerialNumber() {
      object result;
      result = holder.data.GetAcceptServerCert().GetSerialNumber();
      return result as string;
    }

    public string GetAcceptServerCertSignatureAlgorithm() {
      object result;
      result = holder.data.GetAcceptServerCert().GetSignatureAlgorithm();
      return result as string;
    }

    public byte[] GetAcceptServerCertStore() {
      object result;
      result = holder.data.GetAcceptServerCert().GetStore();
      return (byte[]) result;
    }

    public void SetAcceptServerCertStore(byte[] store) {
      try {
        holder.data.GetAcceptServerCert().SetStore((store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 327, 256) : null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCertStore(byte[] store, int offset, int length) {
      try {
        holder.data.GetAcceptServerCert().SetStore(BufferHelper.CopyRange(store, offset, length));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCertStoreText(string store) {
      try {
        holder.data.GetAcceptServerCert().SetStore(BufferHelper.ToBytes(store));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetAcceptServerCertStorePassword() {
      object result;
      result = holder.data.GetAcceptServerCert().GetStorePassword();
      return result as string;
    }

    public void SetAcceptServerCertStorePassword(string value) {
      try {
        holder.data.GetAcceptServerCert().SetStorePassword(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetAcceptServerCertStoreType() {
      int result;
      result = holder.data.GetAcceptServerCert().GetStoreType();
      return result;
    }

    public string GetAcceptServerCertStoreTypeName() {
      string name;
      int type;
      try {
        type = GetAcceptServerCertStoreType();
        switch (type) {
          case 0: {
            name = "USER"; break;
          }

          case 1: {
            name = "MACHINE"; break;
          }

          case 2: {
            name = "PFXFILE"; break;
          }

          case 3: {
            name = "PFXBLOB"; break;
          }

          case 4: {
            name = "JKSFILE"; break;
          }

          case 5: {
            name = "JKSBLOB"; break;
          }

          case 6: {
            name = "PEMKEY_FILE"; break;
          }

          case 7: {
            name = "PEMKEY_BLOB"; break;
          }

          case 8: {
            name = "PUBLIC_KEY_FILE"; break;
          }

          case 9: {
            name = "PUBLIC_KEY_BLOB"; break;
          }

          case 10: {
            name = "SSHPUBLIC_KEY_BLOB"; break;
          }

          case 11: {
            name = "P7BFILE"; break;
          }

          case 12: {
            name = "P7BBLOB"; break;
          }

          case 13: {
            name = "SSHPUBLIC_KEY_FILE"; break;
          }

          case 14: {
            name = "PPKFILE"; break;
          }

          case 15: {
            name = "PPKBLOB"; break;
          }

          case 16: {
            name = "XMLFILE"; break;
          }

          case 17: {
            name = "XMLBLOB"; break;
          }

          default: {
            throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)type, "' is invalid.", '\u0344', '͍'));
          }
        }
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
      return name;
    }

    public void SetAcceptServerCertStoreType(int value) {
      try {
        holder.data.GetAcceptServerCert().SetStoreType(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetAcceptServerCertStoreTypeName(string name) {
      try {
        if (name == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 286, 328);
        if (normalized as string != null) {
          if (EnumCache.AcceptServerCertStoreTypes == null) {
            System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(18);
            names.Add("USER", 0);
            names.Add("MACHINE", 1);
            names.Add("PFXFILE", 2);
            names.Add("PFXBLOB", 3);
            names.Add("JKSFILE", 4);
            names.Add("JKSBLOB", 5);
            names.Add("PEMKEY_FILE", 6);
            names.Add("PEMKEY_BLOB", 7);
            names.Add("PUBLIC_KEY_FILE", 8);
            names.Add("PUBLIC_KEY_BLOB", 9);
            names.Add("SSHPUBLIC_KEY_BLOB", ConnectionSettings6.Pong);
            names.Add("P7BFILE", 11);
            names.Add("P7BBLOB", 12);
            names.Add("SSHPUBLIC_KEY_FILE", 13);
            names.Add("PPKFILE", 14);
            names.Add("PPKBLOB", 15);
            names.Add("XMLFILE", 16);
            names.Add("XMLBLOB", 17);
            EnumCache.AcceptServerCertStoreTypes = names;
          }
          int index;
          if (EnumCache.AcceptServerCertStoreTypes.TryGetValue(normalized as string, out index)) {
            switch (index) {
              case 0: {
                this.SetAcceptServerCertStoreType(0);
                return;
              }
              case 1: {
                this.SetAcceptServerCertStoreType(1);
                return;
              }
              case 2: {
                this.SetAcceptServerCertStoreType(2);
                return;
              }
              case 3: {
                this.SetAcceptServerCertStoreType(3);
                return;
              }
              case 4: {
                this.SetAcceptServerCertStoreType(4);
                return;
              }
              case 5: {
                this.SetAcceptServerCertStoreType(5);
                return;
              }
              case 6: {
                this.SetAcceptServerCertStoreType(6);
                return;
              }
              case 7: {
                this.SetAcceptServerCertStoreType(7);
                return;
              }
              case 8: {
                this.SetAcceptServerCertStoreType(8);
                return;
              }
              case 9: {
                this.SetAcceptServerCertStoreType(9);
                return;
              }
              case 10: {
                this.SetAcceptServerCertStoreType(ConnectionSettings6.Pong);
                return;
              }
              case 11: {
                this.SetAcceptServerCertStoreType(11);
                return;
              }
              case 12: {
                this.SetAcceptServerCertStoreType(12);
                return;
              }
              case 13: {
                this.SetAcceptServerCertStoreType(13);
                return;
              }
              case 14: {
                this.SetAcceptServerCertStoreType(14);
                return;
              }
              case 15: {
                this.SetAcceptServerCertStoreType(15);
                return;
              }
              case 16: {
                this.SetAcceptServerCertStoreType(16);
                return;
              }
              case 17: {
                this.SetAcceptServerCertStoreType(17);
                return;
              }
            }
          }
        }
        throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", name, "' is invalid.", 'Ş', 370));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetAcceptServerCertSubject() {
      object result;
      result = holder.data.GetAcceptServerCert().GetSubject();
      return result as string;
    }

    public void SetAcceptServerCertSubject(string value) {
      try {
        holder.data.GetAcceptServerCert().SetSubject(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetAcceptServerCertSubjectAltNames() {
      object result;
      result = holder.data.GetAcceptServerCert().GetSubjectAltNames();
      return result as string;
    }

    public string GetAcceptServerCertThumbprintMd5() {
      object result;
      result = holder.data.GetAcceptServerCert().GetThumbprintMd5();
      return result as string;
    }

    public string GetAcceptServerCertThumbprintSha1() {
      object result;
      result = holder.data.GetAcceptServerCert().GetThumbprintSha1();
      return result as string;
    }

    public string GetAcceptServerCertThumbprintSha256() {
      object result;
      result = holder.data.GetAcceptServerCert().GetThumbprintSha256();
      return result as string;
    }

    public string GetAcceptServerCertUsage() {
      object result;
      result = holder.data.GetAcceptServerCert().GetUsage();
      return result as string;
    }

    public void SetAcceptServerCertUsage(string value) {
      try {
        holder.data.GetAcceptServerCert().SetUsage(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetAcceptServerCertUsageFlags() {
      int result;
      result = holder.data.GetAcceptServerCert().GetUsageFlags();
      return result;
    }

    public void SetAcceptServerCertUsageFlags(int value) {
      try {
        holder.data.GetAcceptServerCert().SetUsageFlags(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetAcceptServerCertVersion() {
      object result;
      result = holder.data.GetAcceptServerCert().GetVersion();
      return result as string;
    }

    public void ClearClientCert() {
      try {
        holder.data.SetClientCert(null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void ResetClientCert() {
      try {
        holder.data.SetClientCert(new CertificateHolder());
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(bool flag) {
      try {
        holder.data.SetClientCert(new CertificateHolder(flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(string encoded) {
      try {
        holder.data.SetClientCert(new CertificateHolder(encoded));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(string encoded, bool flag) {
      try {
        holder.data.SetClientCert(new CertificateHolder(encoded, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(byte[] encoded) {
      try {
        holder.data.SetClientCert(new CertificateHolder((encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 219, 156) : null));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(byte[] encoded, bool flag) {
      try {
        holder.data.SetClientCert(new CertificateHolder((encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 588, 523) : null, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(int storeType, string store, string storePassword, string subject) {
      try {
        holder.data.SetClientCert(new CertificateHolder(storeType, store, storePassword, subject));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(int storeType, string store, string storePassword, string subject, bool flag) {
      try {
        holder.data.SetClientCert(new CertificateHolder(storeType, store, storePassword, subject, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(int storeType, string store, string storePassword, byte[] encoded) {
      try {
        holder.data.SetClientCert(new CertificateHolder(storeType, store, storePassword, (encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 701, 762) : null));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(int storeType, string store, string storePassword, byte[] encoded, bool flag) {
      try {
        holder.data.SetClientCert(new CertificateHolder(storeType, store, storePassword, (encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 952, 1023) : null, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(int storeType, byte[] store, string storePassword, string subject) {
      try {
        holder.data.SetClientCert(new CertificateHolder(storeType, (store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 381, 314) : null, storePassword, subject));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(int storeType, byte[] store, string storePassword, string subject, bool flag) {
      try {
        holder.data.SetClientCert(new CertificateHolder(storeType, (store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 227, 164) : null, storePassword, subject, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
      try {
        holder.data.SetClientCert(new CertificateHolder(storeType, (store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 415, 472) : null, storePassword, (encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 327, 256) : null));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag) {
      try {
        holder.data.SetClientCert(new CertificateHolder(storeType, (store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 866, 805) : null, storePassword, (encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 637, 570) : null, flag));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetClientCertEffectiveDate() {
      object result;
      result = holder.data.GetClientCert().GetEffectiveDate();
      return result as string;
    }

    public byte[] GetClientCertEncoded() {
      object result;
      result = holder.data.GetClientCert().GetEncoded();
      return (byte[]) result;
    }

    public void SetClientCertEncoded(byte[] encoded) {
      try {
        holder.data.GetClientCert().SetEncoded((encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 640, 711) : null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCertEncoded(byte[] encoded, int offset, int length) {
      try {
        holder.data.GetClientCert().SetEncoded(BufferHelper.CopyRange(encoded, offset, length));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCertEncodedText(string encoded) {
      try {
        holder.data.GetClientCert().SetEncoded(BufferHelper.ToBytes(encoded));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetClientCertExpirationDate() {
      object result;
      result = holder.data.GetClientCert().GetExpirationDate();
      return result as string;
    }

    public string GetClientCertExtendedKeyUsage() {
      object result;
      result = holder.data.GetClientCert().GetExtendedKeyUsage();
      return result as string;
    }

    public void SetClientCertExtendedKeyUsage(string value) {
      try {
        holder.data.GetClientCert().SetExtendedKeyUsage(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetClientCertFingerprint() {
      object result;
      result = holder.data.GetClientCert().GetFingerprint();
      return result as string;
    }

    public string GetClientCertIssuer() {
      object result;
      result = holder.data.GetClientCert().GetIssuer();
      return result as string;
    }

    public string GetClientCertPrivateKey() {
      object result;
      result = holder.data.GetClientCert().GetPrivateKey();
      return result as string;
    }

    public bool IsClientCertPrivateKeyAvailable() {
      bool result;
      result = holder.data.GetClientCert().HasPrivateKey();
      return result;
    }

    public string GetClientCertPrivateKeyContainer() {
      object result;
      result = holder.data.GetClientCert().GetPrivateKeyContainer();
      return result as string;
    }

    public string GetClientCertPublicKey() {
      object result;
      result = holder.data.GetClientCert().GetPublicKey();
      return result as string;
    }

    public string GetClientCertPublicKeyAlgorithm() {
      object result;
      result = holder.data.GetClientCert().GetPublicKeyAlgorithm();
      return result as string;
    }

    public void SetClientCertPublicKeyAlgorithm(string value) {
      try {
        holder.data.GetClientCert().SetPublicKeyAlgorithm(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetClientCertPublicKeyLength() {
      int result;
      result = holder.data.GetClientCert().GetPublicKeyLength();
      return result;
    }

    public string GetClientCertSerialNumber() {
      object result;
      result = holder.data.GetClientCert().GetSerialNumber();
      return result as string;
    }

    public string GetClientCertSignatureAlgorithm() {
      object result;
      result = holder.data.GetClientCert().GetSignatureAlgorithm();
      return result as string;
    }

    public byte[] GetClientCertStore() {
      object result;
      result = holder.data.GetClientCert().GetStore();
      return result as byte[];
    }

    public void SetClientCertStore(byte[] store) {
      try {
        holder.data.GetClientCert().SetStore((store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 96, 39) : null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCertStore(byte[] store, int offset, int length) {
      try {
        holder.data.GetClientCert().SetStore(BufferHelper.CopyRange(store, offset, length));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCertStoreText(string store) {
      try {
        holder.data.GetClientCert().SetStore(BufferHelper.ToBytes(store));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetClientCertStorePassword() {
      object result;
      result = holder.data.GetClientCert().GetStorePassword();
      return result as string;
    }

    public void SetClientCertStorePassword(string value) {
      try {
        holder.data.GetClientCert().SetStorePassword(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetClientCertStoreType() {
      int result;
      result = holder.data.GetClientCert().GetStoreType();
      return result;
    }

    public string GetClientCertStoreTypeName() {
      string name;
      int type;
      try {
        type = GetClientCertStoreType();
        switch (type) {
          case 0: {
            name = "USER"; break;
          }

          case 1: {
            name = "MACHINE"; break;
          }

          case 2: {
            name = "PFXFILE"; break;
          }

          case 3: {
            name = "PFXBLOB"; break;
          }

          case 4: {
            name = "JKSFILE"; break;
          }

          case 5: {
            name = "JKSBLOB"; break;
          }

          case 6: {
            name = "PEMKEY_FILE"; break;
          }

          case 7: {
            name = "PEMKEY_BLOB"; break;
          }

          case 8: {
            name = "PUBLIC_KEY_FILE"; break;
          }

          case 9: {
            name = "PUBLIC_KEY_BLOB"; break;
          }

          case 10: {
            name = "SSHPUBLIC_KEY_BLOB"; break;
          }

          case 11: {
            name = "P7BFILE"; break;
          }

          case 12: {
            name = "P7BBLOB"; break;
          }

          case 13: {
            name = "SSHPUBLIC_KEY_FILE"; break;
          }

          case 14: {
            name = "PPKFILE"; break;
          }

          case 15: {
            name = "PPKBLOB"; break;
          }

          case 16: {
            name = "XMLFILE"; break;
          }

          case 17: {
            name = "XMLBLOB"; break;
          }

          default: {
            throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)type, "' is invalid.", 'Ç', 'Î'));
          }
        }
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
      return name;
    }

    public void SetClientCertStoreType(int value) {
      try {
        holder.data.GetClientCert().SetStoreType(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetClientCertStoreTypeName(string name) {
      try {
        if (name == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 301, 379);
        if (normalized as string != null) {
          if (EnumCache.ClientCertStoreTypes == null) {
            System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(18);
            names.Add("USER", 0);
            names.Add("MACHINE", 1);
            names.Add("PFXFILE", 2);
            names.Add("PFXBLOB", 3);
            names.Add("JKSFILE", 4);
            names.Add("JKSBLOB", 5);
            names.Add("PEMKEY_FILE", 6);
            names.Add("PEMKEY_BLOB", 7);
            names.Add("PUBLIC_KEY_FILE", 8);
            names.Add("PUBLIC_KEY_BLOB", 9);
            names.Add("SSHPUBLIC_KEY_BLOB", ConnectionSettings6.Pong);
            names.Add("P7BFILE", 11);
            names.Add("P7BBLOB", 12);
            names.Add("SSHPUBLIC_KEY_FILE", 13);
            names.Add("PPKFILE", 14);
            names.Add("PPKBLOB", 15);
            names.Add("XMLFILE", 16);
            names.Add("XMLBLOB", 17);
            EnumCache.ClientCertStoreTypes = names;
          }
          int index;
          if (EnumCache.ClientCertStoreTypes.TryGetValue(normalized as string, out index)) {
            switch (index) {
              case 0: {
                this.SetClientCertStoreType(0);
                return;
              }
              case 1: {
                this.SetClientCertStoreType(1);
                return;
              }
              case 2: {
                this.SetClientCertStoreType(2);
                return;
              }
              case 3: {
                this.SetClientCertStoreType(3);
                return;
              }
              case 4: {
                this.SetClientCertStoreType(4);
                return;
              }
              case 5: {
                this.SetClientCertStoreType(5);
                return;
              }
              case 6: {
                this.SetClientCertStoreType(6);
                return;
              }
              case 7: {
                this.SetClientCertStoreType(7);
                return;
              }
              case 8: {
                this.SetClientCertStoreType(8);
                return;
              }
              case 9: {
                this.SetClientCertStoreType(9);
                return;
              }
              case 10: {
                this.SetClientCertStoreType(ConnectionSettings6.Pong);
                return;
              }
              case 11: {
                this.SetClientCertStoreType(11);
                return;
              }
              case 12: {
                this.SetClientCertStoreType(12);
                return;
              }
              case 13: {
                this.SetClientCertStoreType(13);
                return;
              }
              case 14: {
                this.SetClientCertStoreType(14);
                return;
              }
              case 15: {
                this.SetClientCertStoreType(15);
                return;
              }
              case 16: {
                this.SetClientCertStoreType(16);
                return;
              }
              case 17: {
                this.SetClientCertStoreType(17);
                return;
              }
            }
          }
        }
        throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", name, "' is invalid.", 'Β', 958));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetClientCertSubject() {
      object result;
      result = holder.data.GetClientCert().GetSubject();
      return result as string;
    }

    public void SetClientCertSubject(string value) {
      try {
        holder.data.GetClientCert().SetSubject(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetClientCertSubjectAltNames() {
      object result;
      result = holder.data.GetClientCert().GetSubjectAltNames();
      return result as string;
    }

    public string GetClientCertThumbprintMd5() {
      object result;
      result = holder.data.GetClientCert().GetThumbprintMd5();
      return result as string;
    }

    public string GetClientCertThumbprintSha1() {
      object result;
      result = holder.data.GetClientCert().GetThumbprintSha1();
      return result as string;
    }

    public string GetClientCertThumbprintSha256() {
      object result;
      result = holder.data.GetClientCert().GetThumbprintSha256();
      return result as string;
    }

    public string GetClientCertUsage() {
      object result;
      result = holder.data.GetClientCert().GetUsage();
      return result as string;
    }

    public void SetClientCertUsage(string value) {
      try {
        holder.data.GetClientCert().SetUsage(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetClientCertUsageFlags() {
      int result;
      result = holder.data.GetClientCert().GetUsageFlags();
      return result;
    }

    public void SetClientCertUsageFlags(int value) {
      try {
        holder.data.GetClientCert().SetUsageFlags(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetClientCertVersion() {
      object result;
      result = holder.data.GetClientCert().GetVersion();
      return result as string;
    }

    public string GetServerCertEffectiveDate() {
      object result;
      result = holder.data.GetServerCert().GetEffectiveDate();
      return result as string;
    }

    public byte[] GetServerCertEncoded() {
      object result;
      result = holder.data.GetServerCert().GetEncoded();
      return (byte[]) result;
    }

    public void SetServerCertEncoded(byte[] encoded) {
      try {
        holder.data.GetServerCert().SetEncoded((encoded != null)? (byte[])EncryptingStream.CloneValue<Array> (encoded, 36, 99) : null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetServerCertEncoded(byte[] encoded, int offset, int length) {
      try {
        holder.data.GetServerCert().SetEncoded(BufferHelper.CopyRange(encoded, offset, length));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetServerCertEncodedText(string encoded) {
      try {
        holder.data.GetServerCert().SetEncoded(BufferHelper.ToBytes(encoded));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetServerCertExpirationDate() {
      object result;
      result = holder.data.GetServerCert().GetExpirationDate();
      return result as string;
    }

    public string GetServerCertExtendedKeyUsage() {
      object result;
      result = holder.data.GetServerCert().GetExtendedKeyUsage();
      return result as string;
    }

    public void SetServerCertExtendedKeyUsage(string value) {
      try {
        holder.data.GetServerCert().SetExtendedKeyUsage(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetServerCertFingerprint() {
      object result;
      result = holder.data.GetServerCert().GetFingerprint();
      return result as string;
    }

    public string GetServerCertIssuer() {
      object result;
      result = holder.data.GetServerCert().GetIssuer();
      return result as string;
    }

    public string GetServerCertPrivateKey() {
      object result;
      result = holder.data.GetServerCert().GetPrivateKey();
      return result as string;
    }

    public bool IsServerCertPrivateKeyAvailable() {
      bool result;
      result = holder.data.GetServerCert().HasPrivateKey();
      return result;
    }

    public string GetServerCertPrivateKeyContainer() {
      object result;
      result = holder.data.GetServerCert().GetPrivateKeyContainer();
      return result as string;
    }

    public string GetServerCertPublicKey() {
      object result;
      result = holder.data.GetServerCert().GetPublicKey();
      return result as string;
    }

    public string GetServerCertPublicKeyAlgorithm() {
      object result;
      result = holder.data.GetServerCert().GetPublicKeyAlgorithm();
      return result as string;
    }

    public void SetServerCertPublicKeyAlgorithm(string value) {
      try {
        holder.data.GetServerCert().SetPublicKeyAlgorithm(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetServerCertPublicKeyLength() {
      int result;
      result = holder.data.GetServerCert().GetPublicKeyLength();
      return result;
    }

    public string GetServerCertSerialNumber() {
      object result;
      result = holder.data.GetServerCert().GetSerialNumber();
      return result as string;
    }

    public string GetServerCertSignatureAlgorithm() {
      object result;
      result = holder.data.GetServerCert().GetSignatureAlgorithm();
      return result as string;
    }

    public byte[] GetServerCertStore() {
      object result;
      result = holder.data.GetServerCert().GetStore();
      return (byte[]) result;
    }

    public void SetServerCertStore(byte[] store) {
      try {
        holder.data.GetServerCert().SetStore((store != null)? (byte[])EncryptingStream.CloneValue<Array> (store, 206, 137) : null);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetServerCertStore(byte[] store, int offset, int length) {
      try {
        holder.data.GetServerCert().SetStore(BufferHelper.CopyRange(store, offset, length));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetServerCertStoreText(string store) {
      try {
        holder.data.GetServerCert().SetStore(BufferHelper.ToBytes(store));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetServerCertStorePassword() {
      object result;
      result = holder.data.GetServerCert().GetStorePassword();
      return result as string;
    }

    public void SetServerCertStorePassword(string value) {
      try {
        holder.data.GetServerCert().SetStorePassword(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetServerCertStoreType() {
      int result;
      result = holder.data.GetServerCert().GetStoreType();
      return result;
    }

    public string GetServerCertStoreTypeName() {
      string name;
      int type;
      try {
        type = GetServerCertStoreType();
        switch (type) {
          case 0: {
            name = "USER"; break;
          }

          case 1: {
            name = "MACHINE"; break;
          }

          case 2: {
            name = "PFXFILE"; break;
          }

          case 3: {
            name = "PFXBLOB"; break;
          }

          case 4: {
            name = "JKSFILE"; break;
          }

          case 5: {
            name = "JKSBLOB"; break;
          }

          case 6: {
            name = "PEMKEY_FILE"; break;
          }

          case 7: {
            name = "PEMKEY_BLOB"; break;
          }

          case 8: {
            name = "PUBLIC_KEY_FILE"; break;
          }

          case 9: {
            name = "PUBLIC_KEY_BLOB"; break;
          }

          case 10: {
            name = "SSHPUBLIC_KEY_BLOB"; break;
          }

          case 11: {
            name = "P7BFILE"; break;
          }

          case 12: {
            name = "P7BBLOB"; break;
          }

          case 13: {
            name = "SSHPUBLIC_KEY_FILE"; break;
          }

          case 14: {
            name = "PPKFILE"; break;
          }

          case 15: {
            name = "PPKBLOB"; break;
          }

          case 16: {
            name = "XMLFILE"; break;
          }

          case 17: {
            name = "XMLBLOB"; break;
          }

          default: {
            throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", (object)type, "' is invalid.", 'ͻ', 'Ͳ'));
          }
        }
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
      return name;
    }

    public void SetServerCertStoreType(int value) {
      try {
        holder.data.GetServerCert().SetStoreType(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetServerCertStoreTypeName(string name) {
      try {
        if (name == null) {
          throw new OpmlException("The Enum string value can't be null.");
        }
        object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 333, 283);
        if (normalized as string != null) {
          if (EnumCache.ServerCertStoreTypes == null) {
            System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(18);
            names.Add("USER", 0);
            names.Add("MACHINE", 1);
            names.Add("PFXFILE", 2);
            names.Add("PFXBLOB", 3);
            names.Add("JKSFILE", 4);
            names.Add("JKSBLOB", 5);
            names.Add("PEMKEY_FILE", 6);
            names.Add("PEMKEY_BLOB", 7);
            names.Add("PUBLIC_KEY_FILE", 8);
            names.Add("PUBLIC_KEY_BLOB", 9);
            names.Add("SSHPUBLIC_KEY_BLOB", ConnectionSettings6.Pong);
            names.Add("P7BFILE", 11);
            names.Add("P7BBLOB", 12);
            names.Add("SSHPUBLIC_KEY_FILE", 13);
            names.Add("PPKFILE", 14);
            names.Add("PPKBLOB", 15);
            names.Add("XMLFILE", 16);
            names.Add("XMLBLOB", 17);
            EnumCache.ServerCertStoreTypes = names;
          }
          int index;
          if (EnumCache.ServerCertStoreTypes.TryGetValue(normalized as string, out index)) {
            switch (index) {
              case 0: {
                this.SetServerCertStoreType(0);
                return;
              }
              case 1: {
                this.SetServerCertStoreType(1);
                return;
              }
              case 2: {
                this.SetServerCertStoreType(2);
                return;
              }
              case 3: {
                this.SetServerCertStoreType(3);
                return;
              }
              case 4: {
                this.SetServerCertStoreType(4);
                return;
              }
              case 5: {
                this.SetServerCertStoreType(5);
                return;
              }
              case 6: {
                this.SetServerCertStoreType(6);
                return;
              }
              case 7: {
                this.SetServerCertStoreType(7);
                return;
              }
              case 8: {
                this.SetServerCertStoreType(8);
                return;
              }
              case 9: {
                this.SetServerCertStoreType(9);
                return;
              }
              case 10: {
                this.SetServerCertStoreType(ConnectionSettings6.Pong);
                return;
              }
              case 11: {
                this.SetServerCertStoreType(11);
                return;
              }
              case 12: {
                this.SetServerCertStoreType(12);
                return;
              }
              case 13: {
                this.SetServerCertStoreType(13);
                return;
              }
              case 14: {
                this.SetServerCertStoreType(14);
                return;
              }
              case 15: {
                this.SetServerCertStoreType(15);
                return;
              }
              case 16: {
                this.SetServerCertStoreType(16);
                return;
              }
              case 17: {
                this.SetServerCertStoreType(17);
                return;
              }
            }
          }
        }
        throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", name, "' is invalid.", '̿', 787));
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetServerCertSubject() {
      object result;
      result = holder.data.GetServerCert().GetSubject();
      return result as string;
    }

    public void SetServerCertSubject(string value) {
      try {
        holder.data.GetServerCert().SetSubject(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetServerCertSubjectAltNames() {
      object result;
      result = holder.data.GetServerCert().GetSubjectAltNames();
      return result as string;
    }

    public string GetServerCertThumbprintMd5() {
      object result;
      result = holder.data.GetServerCert().GetThumbprintMd5();
      return result as string;
    }

    public string GetServerCertThumbprintSha1() {
      object result;
      result = holder.data.GetServerCert().GetThumbprintSha1();
      return result as string;
    }

    public string GetServerCertThumbprintSha256() {
      object result;
      result = holder.data.GetServerCert().GetThumbprintSha256();
      return result as string;
    }

    public string GetServerCertUsage() {
      object result;
      result = holder.data.GetServerCert().GetUsage();
      return result as string;
    }

    public void SetServerCertUsage(string value) {
      try {
        holder.data.GetServerCert().SetUsage(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetServerCertUsageFlags() {
      int result;
      result = holder.data.GetServerCert().GetUsageFlags();
      return result;
    }

    public void SetServerCertUsageFlags(int value) {
      try {
        holder.data.GetServerCert().SetUsageFlags(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetServerCertVersion() {
      object result;
      result = holder.data.GetServerCert().GetVersion();
      return result as string;
    }

    public string GetSubprotocol() {
      object result;
      result = holder.data.GetSubprotocol();
      return result as string;
    }

    public void SetSubprotocol(string value) {
      try {
        holder.data.SetSubprotocol(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public int GetTimeout() {
      int result;
      result = ((ScriptSession)holder.data).IsRunningOnMono();
      return result;
    }

    public void SetTimeout(int value) {
      try {
        holder.data.SetTimeoutValue(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string GetTransferredHeaders() {
      object result;
      result = holder.data.GetTransferredHeaders();
      return result as string;
    }

    public string GetUser() {
      object result;
      result = holder.data.GetUser();
      return result as string;
    }

    public void SetUser(string value) {
      try {
        holder.data.SetUser(value);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void ConnectTo(string host, string url) {
      try {
        holder.data.ConnectTo(host, url);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public string Config(string configurationString) {
      object result;
      try {
        result = holder.data.QueryProperty(configurationString);

        return result as string;
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void Connect(string url) {
      try {
        holder.data.ConnectUrl(url);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void Disconnect() {
      try {
        holder.data.Close();
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void DoEvents() {
      try {
        holder.data.WaitBriefly();
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void Interrupt() {
      try {
        holder.data.Interrupt();
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void Reset() {
      try {
        holder.data.ResetConnection();
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void Poll() {
      try {
        holder.data.GetPollInterval();
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SendBytes(byte[] data) {
      try {
        holder.data.SendData(data);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SendFile(string fileName) {
      try {
        holder.data.SendFile(fileName);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SendText(string text) {
      try {
        holder.data.SendText(text);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SetMessageSink(System.IO.Stream stream) {
      try {
        holder.data.SetMessageSink((StreamAdapter)stream);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public void SendStream(System.IO.Stream stream) {
      try {
        holder.data.SendStream((StreamAdapter)stream);
      } catch(OpmlException ex) {
        throw new AgentWrapperException(ex);
      }
    }

    public virtual void OnConnected(int statusCode, string description) {
      if (listener != null) {
        listener.OnConnected(statusCode, description);
      }
    }

    public virtual void OnConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (listener != null) {
        listener.OnConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public virtual void OnDataIn(int dataFormat, byte[] text, bool endOfMessage) {
      if (listener != null) {
        listener.OnData(dataFormat, text, endOfMessage);
      }
    }

    public virtual void OnDisconnected(int statusCode, string description) {
      if (listener != null) {
        listener.OnDisconnected(statusCode, description);
      }
    }

    public virtual void OnError(int errorCode, string description) {
      if (listener != null) {
        listener.OnError(errorCode, description);
      }
    }

    public virtual void OnHeader(string field, string value) {
      if (listener != null) {
        listener.OnHeader(field, value);
      }
    }

    public virtual void OnReadyToSend() {
      if (listener != null) {
        listener.OnReadyToSend();
      }
    }

    public virtual void OnRedirect(string location, bool[] accept) {
      if (listener != null) {
        listener.OnRedirect(location, accept);
      }
    }

    public virtual void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (listener != null) {
        listener.OnSetCookie(name, value, expires, domain, path, secure);
      }
    }

    public virtual void WriteBaseBinary(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (listener != null) {
        listener.OnSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
      }
    }

    public virtual void WriteBase(string message) {
      if (listener != null) {
        listener.OnSSLStatus(message);
      }
    }
  }
}
