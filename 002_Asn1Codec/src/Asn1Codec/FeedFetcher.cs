/*
 * Fetches a remote feed over HTTP and hands the response to a FeedParser, acting as a store that
 * is first loaded with source text and then executed. Load keeps the text in a scratch holder.
 * Execute joins the constructor's prefix with that text to form the URL, reads per-host connection
 * settings from the request context and applies them to a new ObjectPair client. It also applies
 * proxy or firewall settings taken from the context's output options, then sends either a form
 * POST or a plain request. The response is parsed as text or bytes, and parse errors and most
 * transport failures surface as MIRORELException. All HTTP event callbacks are empty.
 */
using System;
using MelmeTro;
using MelmeTro.Formatters;
using MelmeTro.help.odata;
using MelmeTro.includes;

// mirorel:feed

namespace Asn1Codec
{
  /// <summary>
  /// Load and Execute are implemented explicitly and forward to SetSourceText and Fetch. The
  /// instance also passes itself to each ObjectPair client it creates.
  /// </summary>
  internal sealed class FeedFetcher : StoreBase, IHttpEventSink, AlertSinkBase
  {
    void StoreBase.Load(string text) { this.SetSourceText(text); }
    void StoreBase.Execute(RequestContext context, bool flag) { this.Fetch(context, flag); }
    /// <summary>
    /// The source holder starts with an empty payload, so Fetch can run before Load. The prefix is
    /// later joined in front of whatever text Load stored.
    /// </summary>
    public FeedFetcher(string prefix)
    {
      this.source = new FtpSession.ScratchHolder { Payload = "" };

      parser = null;
      this.prefix = "";
      this.prefix = prefix;
    }

    /// <summary>
    /// Builds query text from the item, encodes it with PemEncodingHelper's default and passes the
    /// result to the client's hQ. Fetch calls it only on the non-GET path, after the client exists.
    /// </summary>
    private void PostQuery(FeedElement item)
    {
      this.client.hQ(PemEncodingHelper.EncodeDefault(Utilities2.BuildQueryText(item)));
    }
    /// <summary>
    /// When Scope is set to anything but "false", only the SSL preference is turned on and every
    /// other option is ignored. Otherwise each non-null field is copied: Origin to host, TimeZone
    /// to username, ApiVersion to password and Culture to port. The finished settings go to the
    /// target's hO.
    /// </summary>
    private void ApplyProxy(SessionOptions options, ObjectPair target)
    {
      HttpAuthSettings proxy = new HttpAuthSettings();
      if (options.Scope != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(options.Scope, "false", 970, 951))
      {
        proxy.SetPreferSsl(true);
      }
      else
      {
        if (options.Origin != null)
        {
          proxy.SetHost(options.Origin);
        }
        if (options.TimeZone != null)
        {
          proxy.SetUsername(options.TimeZone);
        }
        if (options.ApiVersion != null)
        {
          proxy.SetPassword(options.ApiVersion);
        }
        if (options.Culture != null)
        {
          // A parsed port of zero is treated as absent and leaves the port unset.
          int port = Utilities2.ParseIntOrZero(options.Culture);
          if (port != 0)
          {
            proxy.SetPort(port);
          }
        }
        if (options.Realm != null)
        {
          // Realm accepts a keyword or its number. For example, "digest" or "1" both give auth
          // type 1, while a value matching neither basic, digest nor ntlm leaves the auth type
          // untouched.
          if ((MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(options.Realm, 384, 439), "basic", 959, 962)) || (MelmeTro.unauth_rst.StringsEqual<string, string>(options.Realm, "0", 874, 791)))
          {
            proxy.SetAuthType(0);
          }
          else if ((MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(options.Realm, 746, 733), "digest", 805, 856)) || (MelmeTro.unauth_rst.StringsEqual<string, string>(options.Realm, "1", 740, 665)))
          {
            proxy.SetAuthType(1);
          }
          else if ((MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(options.Realm, 919, 928), "ntlm", 876, 785)) || (MelmeTro.unauth_rst.StringsEqual<string, string>(options.Realm, "4", 686, 723)))
          {
            proxy.SetAuthType(4);
          }
        }
        if (options.Region != null)
        {
          // Region maps auto, always, never and tunnel, or "0" to "3", onto auth flags 0 to 3.
          // Unmatched text sets no flags.
          if ((MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(options.Region, 378, 333), "auto", 251, 211)) || (MelmeTro.unauth_rst.StringsEqual<string, string>(options.Region, "0", 248, 133)))
          {
            proxy.SetAuthFlags(0);
          }
          else if ((MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(options.Region, 440, 399), "always", 786, 879)) || (MelmeTro.unauth_rst.StringsEqual<string, string>(options.Region, "1", 541, 608)))
          {
            proxy.SetAuthFlags(1);
          }
          else if ((options.Region.ToLower().Equals("never")) || (options.Region.Equals("2")))
          {
            proxy.SetAuthFlags(2);
          }
          else if ((options.Region.ToLower().Equals("tunnel")) || (options.Region.Equals("3")))
          {
            proxy.SetAuthFlags(3);
          }
        }
      }
      target.hO(proxy);
    }
    /// <summary>
    /// Mirrors ApplyProxy but fills FirewallSettings2. A Scope other than "false" turns on
    /// auto-detect only; otherwise host, user, password and port come from the same option fields.
    /// The result is attached by casting the target to TcpProxyControl.
    /// </summary>
    private void ApplyFirewall(SessionOptions options, ObjectPair target)
    {
      FirewallSettings2 firewall = new FirewallSettings2();
      if (options.Scope != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(options.Scope, "false", 545, 604))
      {
        firewall.SetAutoDetect(true);
      }
      else
      {
        if (options.Origin != null)
        {
          firewall.SetHost(options.Origin);
        }
        if (options.TimeZone != null)
        {
          firewall.SetUser(options.TimeZone);
        }
        if (options.ApiVersion != null)
        {
          firewall.SetPassword(options.ApiVersion);
        }
        if (options.Culture != null)
        {
          int port = Utilities2.ParseIntOrZero(options.Culture);
          if (port != 0)
          {
            firewall.SetPort(port);
          }
        }
        if (options.Referer != null)
        {
          // Referer chooses the firewall type: tunnel or "1" gives 1, socks4 or "2" gives 2,
          // socks5 or "3" gives 3. Any other value leaves the type unset.
          if ((MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(options.Referer, 192, 247), "tunnel", 388, 505)) || (MelmeTro.unauth_rst.StringsEqual<string, string>(options.Referer, "1", 231, 154)))
          {
            firewall.SetFirewallType(1);
          }
          else if ((MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(options.Referer, 629, 578), "socks4", 130, 255)) || (MelmeTro.unauth_rst.StringsEqual<string, string>(options.Referer, "2", 454, 443)))
          {
            firewall.SetFirewallType(2);
          }
          else if ((MelmeTro.includes.infoModal_rst.GetPathPart<string>(options.Referer, 227, 212).Equals("socks5")) || (options.Referer.Equals("3")))
          {
            firewall.SetFirewallType(3);
          }
        }
      }
      ((TcpProxyControl)target).SetFirewallSettings(firewall);
    }

    public void SetSourceText(string text)
    {
      this.source.Payload = text;
    }

    /// <summary>
    /// Everything from settings lookup to parsing runs inside one try, so a MimeCodecException from
    /// any step reaches the catch below with the URL for its message.
    /// </summary>
    public void Fetch(RequestContext context, bool flag)
    {
      string url = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, this.source.Payload, 429, '\u0194');
      ConnectionSettings7 settings = null;
      try
      {
        // The URL with the part after a question mark removed goes to context.handlers.J. When
        // that gives null, J is tried again with an empty string.
        settings = (ConnectionSettings7)context.handlers.J(Utilities2.TrimAfterQuestion(url));
        if (settings == null)
        {
          settings = (ConnectionSettings7)context.handlers.J("");
        }
        // A fresh client is built on every fetch, replacing the field, so nothing configured by an
        // earlier fetch carries over.
        client = new ObjectPair(this, this);
        client.iE(-1L);
        if (settings != null)
        {
          // The header text starts empty and is passed to iT even when no settings field adds to
          // it.
          string headers = "";
          if ((settings.ProxyServer != null))
          {
            headers = MessageFormatter.FormatMessage<string, string, string>(AuthFieldNames.EvdeFenAuthToken, ": ", settings.ProxyServer, '\u00BE', 146);
          }
          if ((settings.ProxyServer != null))
          {
            headers = MessageFormatter.FormatMessage<string, string, string>(AuthFieldNames.MelmeTroAuthToken, ": ", settings.ProxyServer, '\u011A', 310);
          }
          if ((settings.Domain != null))
          {
            client.id(settings.Domain);
          }
          if ((settings.ContentType != null))
          {
            client.ig(settings.ContentType);
          }
          if ((settings.SocketHandle != -1))
          {
            client.ik(settings.SocketHandle);
          }
          if ((settings.Host != null))
          {
            client.ic(settings.Host);
          }
          // UserName is appended to the header text assembled so far.
          if ((settings.UserName != null))
          {
            headers = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(headers, settings.UserName, 815, '\u0316');
          }

          client.iT(headers);
          // Only a negative TimeoutSeconds skips nn. A value of zero is still passed on.
          if ((settings.TimeoutSeconds > -1))
          {
            client.nn(settings.TimeoutSeconds);
          }
          // A CustomHeader value becomes the proxy host, with RetryCount as its port. A ProxyPort
          // of -1 selects auth type 3 without credentials; any other ProxyPort is used as the auth
          // type, with Url and Referer as username and password. LocalPort always becomes the auth
          // flags.
          if ((settings.CustomHeader != null))
          {
            HttpAuthSettings proxy = new HttpAuthSettings();
            proxy.SetHost(settings.CustomHeader);
            proxy.SetPort(settings.RetryCount);
            if ((settings.ProxyPort == -1))
            {
              proxy.SetAuthType(3);
            }
            else
            {
              proxy.SetAuthType(settings.ProxyPort);
              proxy.SetUsername(settings.Url);
              proxy.SetPassword(settings.Referer);
            }
            proxy.SetAuthFlags(settings.LocalPort);
            client.hO(proxy);
          }
        }
        ((EmptyByteArrays)client).ReadProperty("useragent=MelmeTro - http://www.feedserver.example");
        client.iw(1);
        client.nk(4032);
        var type = context.output.Referer;
        // A non-"http" string in the output's Referer selects firewall settings. Anything else,
        // including null, goes through the proxy settings, unless the host entry named its own proxy.
        if (((type is string) && !ByteConverter.EqualsOrdinalIgnoreCase(type as string, "http")))
        {
          ApplyFirewall(context.output, client);
        }
        else if (settings == null || settings.CustomHeader == null)
        {
          ApplyProxy(context.output, client);
        }
        // The parser is created per fetch from the same request context, after the client is fully
        // configured.
        parser = new FeedParser(context);
        // The peeked item is used only on the POST path, as the source of the query text.
        object resultItem = context.PeekResultItem();

        // When settings carry a Host whose GetPathPart result is not "get", the request is sent as
        // a form. The item is encoded through PostQuery, Host is passed to ic again, the form
        // content type string goes to hc and the URL goes to x. Otherwise the URL goes to U.
        if ((settings != null && settings.Host != null && !MelmeTro.unauth_rst.StringsEqual<string, string>("get", MelmeTro.includes.infoModal_rst.GetPathPart<string>(settings.Host, 463, 504), 477, 416)))
        {
          PostQuery(resultItem as FeedElement);
          client.ic(settings.Host);
          client.hc("application/x-www-form-urlencoded");
          client.x(url);
        }
        else
        {
          client.U(url);
        }
        client.SetCharset("UTF-8");
        // A non-empty charset means the response is decoded to text before parsing.
        // Otherwise the raw bytes are parsed.
        if (!MelmeTro.unauth_rst.StringsEqual<string, string>(client.GetCharset(), "", 147, 238))
        {
          parser.ParseText(client.Buffer.GetChars(client.Yp()));
        }
        else
        {
          parser.ParseBytes(client.Yp());
        }
        // A parse error is raised as an MIRORELException rather than leaving a partial feed
        // unreported.
        if (parser.GetErrorCode() != null)
        {
          throw new MIRORELException(parser.GetErrorCode(), parser.GetErrorMessage());
        }
      }
      catch (MimeCodecException ex)
      {
        // A failure is swallowed only when settings exist with UseSsl set, the client's Yk value
        // is non-empty and hB of it starts with "304". Every other MimeCodecException is rethrown
        // with the URL and the original error message.
        if ((settings != null &&
            settings.UseSsl &&
            !Utilities2.IsEmpty(client.Yk()) &&
            Utilities2.StartsWithText("304", client.hB(client.Yk()))
            ))
        {
          return;
        }
        throw new MIRORELException("mirorel:remote_feed_call", "Failed to get the feed '" + url + "' because of the following error. " + ex.GetErrorMessage());
      }
    }

    /// <summary>
    /// This and the other event callbacks below do nothing, so client notifications are accepted
    /// and dropped.
    /// </summary>
    public void OnConnected(int code, string text)
    {
    }

    public void OnConnectionStatus(string text, int code, string value)
    {
    }

    public void OnDisconnected(int code, string text)
    {
    }

    public void OnEndTransfer(int code)
    {
    }

    public void OnError(int code, string text)
    {
    }

    public void OnHeader(string name, string value)
    {
    }

    public void OnLog(int code, string text, string value)
    {
    }

    public void OnRedirect(string text, bool[] result)
    {
    }

    public void OnSetCookie(string first, string second, string third, string fourth, string fifth, bool flag)
    {
    }

    /// <summary>
    /// The accept array is left as the caller passed it.
    /// </summary>
    public void Authorize(byte[] data, string first, string second, string third, bool[] accept)
    {
    }

    public void AddCookies(string cookies)
    {
    }

    public void OnStartTransfer(int code)
    {
    }

    public void OnStatus(string text, int code, string value)
    {
    }

    public void OnTransfer(int code, long position, int length, byte[] data)
    {
    }

    /// <summary>
    /// Always throws, because a remote fetch has no operation info to report.
    /// </summary>
    public OperationInfo GetInfo(RequestContext context)
    {
      throw new MIRORELException("info_not_available", "Info is not available for remote calls.");
    }

    /// <summary>
    /// Replaced on each Fetch. PostQuery reads it, so it is only valid after Fetch has created the
    /// client.
    /// </summary>
    private ObjectPair client;
    private FeedParser parser;
    private string prefix;
    /// <summary>
    /// Written by Load through SetSourceText and read by Fetch, so Load must run before Execute for
    /// the URL to include the text.
    /// </summary>
    private FtpSession.ScratchHolder source;
  }
}
