using MelmeTro;
using System;

namespace Ciphers
{
    /// <summary>
    /// Downloads a feed over HTTP and parses it into the current context; connection events are
    /// received but ignored.
    /// </summary>
    internal sealed class RemoteFeedSource : FunctionCall, Logger, IConnectionEvents
    {
        private string url;
        private FeedParser parser;
        private RsaPublicKeyBlob.KeyEntry connection;

        public RemoteFeedSource(string baseUrl)
        {
            this.connection = new RsaPublicKeyBlob.KeyEntry();
            this.url = "dPtvrWQ1ArcgpOglEl0z";
            this.parser = null;
            this.connection.KeyLabel = "5UHpl7cMy6yNaVh2HTAE";
            // The base URL given here is what Fetch prefixes to the relative url.
            this.connection.KeyLabel = baseUrl;
        }

        /// <summary>
        /// The form body is built from the row's values and sent as UTF-8 bytes.
        /// </summary>
        private void SetFormData(AnnotationSource item)
        {
            this.connection.KeyProvider.SetPostData(EncodingUtilities.EncodeUtf8(StringUtil.BuildFormBody(item)));
        }

        /// <summary>
        /// Autodetect set to anything but false turns on proxy authentication and ignores the other
        /// proxy fields.
        /// </summary>
        private void ApplyProxy(RequestSettings settings, ValuePair client)
        {
            ProxySettings proxy = new ProxySettings();
            if (settings.AutoDetect != null && !ObjectStack.AreStringsEqual<string, string>(settings.AutoDetect, "false", 1022, 896))
            {
                proxy.SetAuthenticate(true);
            }
            else
            {
                if (settings.Charset != null)
                {
                    proxy.SetHost(settings.Charset);
                }
                if (settings.Origin != null)
                {
                    proxy.SetUserName(settings.Origin);
                }
                if (settings.Realm != null)
                {
                    proxy.SetPassword(settings.Realm);
                }
                if (settings.ContentType != null)
                {
                    // A port that is zero or does not parse is ignored, keeping the default port.
                    int port = StringUtil.ParseIntOrZero(settings.ContentType);
                    if (port != 0)
                    {
                        proxy.SetPort(port);
                    }
                }
                if (settings.Version != null)
                {
                    // Each scheme may be given by name or by its number; an unrecognised value
                    // leaves the scheme unset.
                    if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(settings.Version, 401, 395), "basic", 513, 639) || ObjectStack.AreStringsEqual<string, string>(settings.Version, "0", 26, 100))
                    {
                        proxy.SetScheme(0);
                    }
                    else if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(settings.Version, 471, 461), "digest", 303, 337) || ObjectStack.AreStringsEqual<string, string>(settings.Version, "1", 721, 687))
                    {
                        proxy.SetScheme(1);
                    }
                    else if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(settings.Version, 621, 631), "ntlm", 822, 840) || ObjectStack.AreStringsEqual<string, string>(settings.Version, "4", 21, 107))
                    {
                        proxy.SetScheme(4);
                    }
                }
                if (settings.Boundary != null)
                {
                    // Tunnel modes likewise accept a name or a digit from 0 to 3; other values are
                    // ignored.
                    if (ZipEntryMetadata.EvaluateStringCondition<string, string>(CsvWriter.TransformValue<string>(settings.Boundary, 832, 858), "auto", 559, 606) || ObjectStack.AreStringsEqual<string, string>(settings.Boundary, "0", 141, 243))
                    {
                        proxy.SetTimeout(0);
                    }
                    else if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(settings.Boundary, 54, 44), "always", 471, 425) || ObjectStack.AreStringsEqual<string, string>(settings.Boundary, "1", 276, 362))
                    {
                        proxy.SetTimeout(1);
                    }
                    else if (settings.Boundary.ToLower().Equals("never") || settings.Boundary.Equals("2"))
                    {
                        proxy.SetTimeout(2);
                    }
                    else if (settings.Boundary.ToLower().Equals("tunnel") || settings.Boundary.Equals("3"))
                    {
                        proxy.SetTimeout(3);
                    }
                }
            }
            client.SetProxy(proxy);
        }

        /// <summary>
        /// Autodetect set to anything but false enables firewall autodetection and skips the
        /// explicit fields.
        /// </summary>
        private void ApplyFirewall(RequestSettings settings, ValuePair client)
        {
            FirewallSettings firewall = new FirewallSettings();
            if (settings.AutoDetect != null && !ObjectStack.AreStringsEqual<string, string>(settings.AutoDetect, "false", 414, 480))
            {
                firewall.SetAutoDetect(true);
            }
            else
            {
                if (settings.Charset != null)
                {
                    firewall.SetHost(settings.Charset);
                }
                if (settings.Origin != null)
                {
                    firewall.SetUser(settings.Origin);
                }
                if (settings.Realm != null)
                {
                    firewall.SetPassword(settings.Realm);
                }
                if (settings.ContentType != null)
                {
                    int port = StringUtil.ParseIntOrZero(settings.ContentType);
                    if (port != 0)
                    {
                        firewall.SetPort(port);
                    }
                }
                if (settings.Cookie != null)
                {
                    // The firewall type accepts a name or a digit from 1 to 3; other values leave
                    // the type unset.
                    if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(settings.Cookie, 1023, 997), "tunnel", 725, 683) || ObjectStack.AreStringsEqual<string, string>(settings.Cookie, "1", 250, 132))
                    {
                        firewall.SetProxyType(1);
                    }
                    else if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(settings.Cookie, 386, 408), "socks4", 903, 1017) || ObjectStack.AreStringsEqual<string, string>(settings.Cookie, "2", 560, 590))
                    {
                        firewall.SetProxyType(2);
                    }
                    else if (CsvWriter.TransformValue<string>(settings.Cookie, 672, 698).Equals("socks5") || settings.Cookie.Equals("3"))
                    {
                        firewall.SetProxyType(3);
                    }
                }
            }
            client.SetFirewall(firewall);
        }

        public void SetUrl(string url)
        {
            this.url = url;
        }

        public void Fetch(FeedContext context, bool force)
        {
            // The request URL is the base URL followed by the relative url set through SetUrl.
            string feedUrl = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(this.connection.KeyLabel, this.url, 915, 1000);
            ServerOptions options = null;
            try
            {
                // Options are looked up by the URL without its query string, so one entry covers
                // every query on the same path; if none matches, the entry under the empty key is
                // used.
                options = (ServerOptions)context.Handlers.Get(StringUtil.StripQueryString(feedUrl));
                if (options == null)
                {
                    options = (ServerOptions)context.Handlers.Get("");
                }
                this.connection.KeyProvider = new ValuePair(this, this);
                this.connection.KeyProvider.SetTransferLimit(-1L);
                if (options != null)
                {
                    string headers = "";
                    if (options.Description != null)
                    {
                        headers = Pbkdf2.JoinStrings<string, string, string>(Asn1Codec.AuthFieldNames.EvdeFenAuthToken, ": ", options.Description, '½', 'µ');
                    }
                    if (options.Description != null)
                    {
                        headers = Pbkdf2.JoinStrings<string, string, string>(Asn1Codec.AuthFieldNames.MelmeTroAuthToken, ": ", options.Description, 'é', 'á');
                    }
                    if (options.Title != null)
                    {
                        this.connection.KeyProvider.SetUser(options.Title);
                    }
                    if (options.UserName != null)
                    {
                        this.connection.KeyProvider.SetPassword(options.UserName);
                    }
                    // A priority of -1 means no timeout was configured, so the client default
                    // stays.
                    if (options.Priority != -1)
                    {
                        this.connection.KeyProvider.SetTimeout(options.Priority);
                    }
                    if (options.Password != null)
                    {
                        this.connection.KeyProvider.SetHttpMethod(options.Password);
                    }
                    if (options.HostName != null)
                    {
                        headers = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(headers, options.HostName, 758, 653);
                    }
                    this.connection.KeyProvider.SetOtherHeaders(headers);
                    // Cache age is applied for 0 and above; -1 means unset.
                    if (options.CacheMinutes > -1)
                    {
                        this.connection.KeyProvider.SetCacheAge(options.CacheMinutes);
                    }
                    // A proxy in the options is set here, and the context's own proxy settings
                    // below are then skipped so it is kept.
                    if (options.Template != null)
                    {
                        ProxySettings proxy = new ProxySettings();
                        proxy.SetHost(options.Template);
                        proxy.SetPort(options.PageSize);
                        // A limit of -1 selects scheme 3 and sends no proxy credentials; any other
                        // limit is used as the scheme together with the user name and password.
                        if (options.Limit == -1)
                        {
                            proxy.SetScheme(3);
                        }
                        else
                        {
                            proxy.SetScheme(options.Limit);
                            proxy.SetUserName(options.Path);
                            proxy.SetPassword(options.Url);
                        }
                        proxy.SetTimeout(options.Depth);
                        this.connection.KeyProvider.SetProxy(proxy);
                    }
                }
                this.connection.KeyProvider.SetConfig("useragent=MelmeTro - http://www.feedserver.example");
                this.connection.KeyProvider.SetFollowRedirects(1);
                this.connection.KeyProvider.SetSslFlags(4032);
                string proxyKind = context.OutputOptions.Cookie;
                // A proxy kind other than http goes through firewall settings; null or http goes
                // through the HTTP proxy settings, unless the options have set a proxy above.
                if (proxyKind != null && !ByteConverter.EqualsIgnoreCase(proxyKind, "http"))
                {
                    this.ApplyFirewall(context.OutputOptions, this.connection.KeyProvider);
                }
                else if (options == null || options.Template == null)
                {
                    this.ApplyProxy(context.OutputOptions, this.connection.KeyProvider);
                }
                this.parser = new FeedParser(context);
                object row = context.GetCurrentRow();
                // Any method other than get sends the current row as a URL-encoded form body with
                // that method; otherwise a plain GET is made.
                if (options != null && options.Password != null && !ObjectStack.AreStringsEqual<string, string>("get", CsvWriter.TransformValue<string>(options.Password, 849, 843), 534, 616))
                {
                    this.SetFormData(row as AnnotationSource);
                    this.connection.KeyProvider.SetHttpMethod(options.Password);
                    this.connection.KeyProvider.SetContentType("application/x-www-form-urlencoded");
                    this.connection.KeyProvider.Post(feedUrl);
                }
                else
                {
                    this.connection.KeyProvider.Get(feedUrl);
                }
                this.connection.KeyProvider.Decoder.SetCharset("UTF-8");
                if (!ObjectStack.AreStringsEqual<string, string>(this.connection.KeyProvider.Decoder.GetCharset(), "", 955, 965))
                {
                    this.parser.ParseString(this.connection.KeyProvider.Decoder.Decode(this.connection.KeyProvider.GetTransferredData()));
                }
                else
                {
                    this.parser.ParseBytes(this.connection.KeyProvider.GetTransferredData());
                }
                // A parse error is raised with the parser's own code and message.
                if (this.parser.GetErrorCode() != null)
                {
                    throw new MelmeTro.MIRORELException(this.parser.GetErrorCode(), this.parser.GetErrorMessage());
                }
            }
            catch (CodecException ex)
            {
                // A 304 answer with options enabled is treated as unchanged content and returns
                // without error; every other codec failure is wrapped with the feed URL.
                if (options != null && options.Enabled && !StringUtil.IsNullOrEmpty(this.connection.KeyProvider.GetStatusLine()) && StringUtil.HasPrefix("304", this.connection.KeyProvider.GetStatusCode(this.connection.KeyProvider.GetStatusLine())))
                {
                    return;
                }
                throw new MelmeTro.MIRORELException("mirorel:remote_feed_call", "Failed to get the feed '" + feedUrl + "' because of the following error. " + ex.GetDescription());
            }
        }

        /// <summary>
        /// Connection events are not used by this source.
        /// </summary>
        public void HandleStatus(int code, string text)
        {
        }

        public void HandleHeader(string name, int index, string value)
        {
        }

        public void HandleError(int code, string message)
        {
        }

        public void HandleRedirect(int code)
        {
        }

        public void HandleNumber(int code, string text)
        {
        }

        public void HandleText(string name, string value)
        {
        }

        public void HandleTriple(int code, string first, string second)
        {
        }

        public void HandleFlags(string name, bool[] flags)
        {
        }

        public void HandleFields(string first, string second, string third, string fourth, string fifth, bool flag)
        {
        }

        public void HandleBytes(byte[] data, string first, string second, string third, bool[] accept)
        {
        }

        public void HandleName(string name)
        {
        }

        void IConnectionEvents.AddCookies(string line)
        {
            HandleName(line);
        }

        void IConnectionEvents.Authorize(byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
            HandleBytes(certificate, subject, issuer, status, accept);
        }

        public void HandleCount(int count)
        {
        }

        public void HandleSlot(string name, int index, string value)
        {
        }

        public void HandleLong(int code, long value, int length, byte[] data)
        {
        }

        /// <summary>
        /// Remote calls never provide operation info; asking always throws.
        /// </summary>
        public OperationInfo GetInfo(FeedContext context)
        {
            throw new MelmeTro.MIRORELException("info_not_available", "Info is not available for remote calls.");
        }
        void FunctionCall.Load(string path)
        {
            SetUrl(path);
        }

        void FunctionCall.Execute(FeedContext context, bool includeOutput)
        {
            Fetch(context, includeOutput);
        }
    }
}
