/*
 * Fetches a remote feed over HTTP. lM joins the connection name with the query set by IM into a
 * URL and looks up a host entry for it. It then configures a TS client from that entry and from
 * the context's proxy or firewall settings, and sends either a GET or a form POST of the context's
 * input item. The response body is handed to an @in object kept in includeState, and any error
 * that object reports is raised as a ua. The object passes itself to TS as both listener
 * arguments, and every callback has an empty body. IF always throws.
 */
using System;
using System.Globalization;

namespace kwo170n
{
    internal sealed class nEa : uX, wC, pw
    {
        /// <summary>
        /// A new client is created on each lM call, and SetPostData relies on lM having set it
        /// first.
        /// </summary>
        private TS httpClient;
        /// <summary>
        /// Base part of the URL; lM appends the query in includeState.j to it.
        /// </summary>
        private string connectionName;
        private nnn.aby includeState;

        public nEa(string name) : base()
        {
            this.includeState = new nnn.aby();
            string query = "";
            this.includeState.j = query;
            this.includeState.t = null;
            this.connectionName = "";
            this.connectionName = name;
        }

        private void SetPostData(IFeedElement item)
        {
            // Serialises the item with CO.Fh and Su.hd and sets the result as the request body
            // through Qp. lM calls this only for methods other than get.
            this.httpClient.Qp(Su.hd(CO.Fh(item)));
        }

        /// <summary>
        /// Copies the context's proxy settings into a jg and installs it on the client. lM calls
        /// this only when the firewall path is not taken and the host entry has no proxy of its
        /// own.
        /// </summary>
        private void ApplyProxySettings(ik settings, TS client)
        {
            jg proxy = new jg();
            // A g value other than exactly "false" sets only K(true), and every other field below
            // is ignored. A null g, or "false", takes the detailed path.
            if (!(settings.g == null || StringEqualsProxy.Q<string, string>(settings.g, "false", 33, 27)))
            {
                proxy.K(true);
            }
            else
            {
                if (settings.w != null)
                {
                    proxy.N(settings.w);
                }
                if (settings.u != null)
                {
                    proxy.a(settings.u);
                }
                if (settings.Q != null)
                {
                    proxy.S(settings.Q);
                }
                if (settings.v != null)
                {
                    // A port of 0 from CO.bs is not applied, so the client keeps its own port
                    // setting.
                    int port = CO.bs(settings.v);
                    if (port != 0)
                    {
                        proxy.E(port);
                    }
                }
                if (settings.c != null)
                {
                    // The scheme accepts a word or a code: basic or 0 gives 0, digest or 1 gives
                    // 1, and ntlm or 4 gives 4. Any other value sets no scheme.
                    if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(settings.c, 1007, 'ψ'), "basic", 705, 763) || StringEqualsProxy.Q<string, string>(settings.c, "0", 762, 704))
                    {
                        proxy.g(0);
                    }
                    else
                    {
                        if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(settings.c, 770, '̥'), "digest", 507, 449) || StringEqualsProxy.Q<string, string>(settings.c, "1", 286, 292))
                        {
                            proxy.g(1);
                        }
                        else
                        {
                            if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(settings.c, 360, 'ŏ'), "ntlm", 330, 368) || StringEqualsProxy.Q<string, string>(settings.c, "4", 687, 661))
                            {
                                proxy.g(4);
                            }
                        }
                    }
                }
                if (settings.d != null)
                {
                    // The mode accepts auto or 0 for 0, always or 1 for 1, never or 2 for 2, and
                    // tunnel or 3 for 3. The last two words are compared after ToLower, and an
                    // unknown value leaves the mode unset.
                    if (Fwa.K<string, string>(Http2ConnectionState.T<string>(settings.d, 611, 'Ʉ'), "auto", 'Ő', 275) || StringEqualsProxy.Q<string, string>(settings.d, "0", 481, 475))
                    {
                        proxy.i(0);
                    }
                    else
                    {
                        if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(settings.d, 46, '\t'), "always", 628, 590) || StringEqualsProxy.Q<string, string>(settings.d, "1", 757, 719))
                        {
                            proxy.i(1);
                        }
                        else
                        {
                            if (settings.d.ToLower().Equals("never") || settings.d.Equals("2"))
                            {
                                proxy.i(2);
                            }
                            else
                            {
                                if (settings.d.ToLower().Equals("tunnel") || settings.d.Equals("3"))
                                {
                                    proxy.i(3);
                                }
                            }
                        }
                    }
                }
            }
            client.Qi(proxy);
        }

        /// <summary>
        /// Follows ApplyProxySettings but builds a pH firewall. It shares the g gate, the w, u and
        /// Q fields and the port rule. x picks the type: tunnel or 1 gives 1, socks4 or 2 gives 2,
        /// socks5 or 3 gives 3, and any other value gives none. The result reaches the client
        /// through pY.Qp.
        /// </summary>
        private void ApplyFirewallSettings(ik settings, TS client)
        {
            pH firewall = new pH();
            if (!(settings.g == null || StringEqualsProxy.Q<string, string>(settings.g, "false", 3, 57)))
            {
                firewall.w(true);
            }
            else
            {
                if (settings.w != null)
                {
                    firewall.H(settings.w);
                }
                if (settings.u != null)
                {
                    firewall.J(settings.u);
                }
                if (settings.Q != null)
                {
                    firewall.u(settings.Q);
                }
                if (settings.v != null)
                {
                    int port = CO.bs(settings.v);
                    if (port != 0)
                    {
                        firewall.T(port);
                    }
                }
                if (settings.x != null)
                {
                    if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(settings.x, 328, 'ů'), "tunnel", 720, 746) || StringEqualsProxy.Q<string, string>(settings.x, "1", 685, 663))
                    {
                        firewall.r(1);
                    }
                    else
                    {
                        if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(settings.x, 188, '\u009B'), "socks4", 72, 114) || StringEqualsProxy.Q<string, string>(settings.x, "2", 64, 122))
                        {
                            firewall.r(2);
                        }
                        else
                        {
                            if (Http2ConnectionState.T<string>(settings.x, 278, 'ı').Equals("socks5") || settings.x.Equals("3"))
                            {
                                firewall.r(3);
                            }
                        }
                    }
                }
            }
            ((pY)client).Qp(firewall);
        }

        /// <summary>
        /// Sets the query appended on the next lM. Until this is called the query is empty, so the
        /// URL is the connection name alone.
        /// </summary>
        public void IM(string query)
        {
            this.includeState.j = query;
        }

        public void lM(nnH context, bool flag)
        {
            // Each call builds a new client, so settings from one request do not carry over to the
            // next.
            string url = TwoPartConcatProxy.B<string, string>(this.connectionName, this.includeState.j, 'ʾ', 686);
            iL host = null;
            try
            {
                // The host entry is looked up by CO.bt of the URL, with the entry under the empty
                // key as a fallback. If neither exists, no host settings apply and the request is
                // a GET.
                host = (iL)context.b.K(CO.bt(url));
                if (host == null)
                {
                    host = (iL)context.b.K("");
                }
                // The client receives this object for both listener arguments, so its callbacks
                // land in the empty methods below.
                this.httpClient = new TS(this, this);
                this.httpClient.Qd(-1L);
                if (host != null)
                {
                    string header = "";
                    if (host.u != null)
                    {
                        header = RvB.J<string, string, string>(CQ.P, ": ", host.u, 'ɐ', 614);
                    }
                    if (host.u != null)
                    {
                        header = RvB.J<string, string, string>(CQ.n, ": ", host.u, '\u034F', 889);
                    }
                    if (host.P != null)
                    {
                        this.httpClient.QW(host.P);
                    }
                    if (host.t != null)
                    {
                        this.httpClient.QN(host.t);
                    }
                    if (host.Y != -1)
                    {
                        this.httpClient.QB(host.Y);
                    }
                    if (host.M != null)
                    {
                        this.httpClient.uQ(host.M);
                    }
                    if (host.coi != null)
                    {
                        // Extra header text from coi is appended to the header string before Qo
                        // sets it.
                        header = TwoPartConcatProxy.B<string, string>(header, host.coi, 'Ǧ', 502);
                    }
                    this.httpClient.Qo(header);
                    if (host.N > -1)
                    {
                        this.httpClient.ll(host.N);
                    }
                    // A proxy named on the host entry is applied here, and the context-wide
                    // proxy settings below are then skipped so it is kept.
                    if (host.c != null)
                    {
                        jg proxy = new jg();
                        proxy.N(host.c);
                        proxy.E(host.coj);
                        // A cok of -1 sets scheme 3 and skips the host's L and i credentials. Any
                        // other cok is used as the scheme, together with those credentials.
                        if (host.cok == -1)
                        {
                            proxy.g(3);
                        }
                        else
                        {
                            proxy.g(host.cok);
                            proxy.a(host.L);
                            proxy.S(host.i);
                        }
                        proxy.i(host.K);
                        this.httpClient.Qi(proxy);
                    }
                }
                this.httpClient.w("useragent=MelmeTro - http://www.melmetro.com");
                this.httpClient.QS(1);
                this.httpClient.ls(4032);
                // cty.x selects the network path. Any string other than "http" applies the
                // firewall settings, even when the host set its own proxy. Otherwise the context's
                // proxy settings apply only when the host has none.
                object firewallType = context.cty.x;
                if (firewallType is string && !Ek.p(firewallType as string, "http"))
                {
                    this.ApplyFirewallSettings(context.cty, this.httpClient);
                }
                else if (host == null || host.c == null)
                {
                    this.ApplyProxySettings(context.cty, this.httpClient);
                }
                this.includeState.t = new @in(context);
                object input = context.bA();
                // A host method other than get, compared after T, turns the request into a form
                // POST of the context's bA input item. A null host or a null method sends a GET
                // through J.
                if (host != null && host.M != null && !StringEqualsProxy.Q<string, string>("get", Http2ConnectionState.T<string>(host.M, 303, 'Ĉ'), 974, 1012))
                {
                    this.SetPostData((IFeedElement)input);
                    this.httpClient.uQ(host.M);
                    this.httpClient.QQ("application/x-www-form-urlencoded");
                    this.httpClient.a(url);
                }
                else
                {
                    this.httpClient.J(url);
                }
                // UTF-8 is set on ayz before the body is read. When ayz.L() is non-empty, the body
                // is passed through ayz.r and handed to Q; otherwise the raw Vb() result goes to
                // f.
                this.httpClient.ayz.T("UTF-8");
                if (!StringEqualsProxy.Q<string, string>(this.httpClient.ayz.L(), "", 401, 427))
                {
                    this.includeState.t.Q(this.httpClient.ayz.r(this.httpClient.Vb()));
                }
                else
                {
                    this.includeState.t.f(this.httpClient.Vb());
                }
                // An error that the @in object recorded while taking the body is raised as a ua
                // built from r() and D().
                if (this.includeState.t.r() != null)
                {
                    throw new ua(this.includeState.t.r(), this.includeState.t.D());
                }
            }
            catch (vk ex)
            {
                // A vk failure is dropped only when all of these hold: a host entry exists with
                // col set, CO.m does not hold for Vy(), and CO.m matches "304" against pJ of Vy().
                // In every other case it becomes a ua naming the URL and carrying the text from
                // f().
                if (host == null || !host.col || CO.m(this.httpClient.Vy()) || !CO.m("304", this.httpClient.pJ(this.httpClient.Vy())))
                {
                    throw new ua("mirorel:remote_feed_call", "Failed to get the feed '" + url + "' because of the following error. " + ex.f());
                }
            }
        }

        /// <summary>
        /// These listener methods have empty bodies, so every status, header, cookie, certificate,
        /// redirect and progress event reported through them is ignored.
        /// </summary>
        public void lA(int statusCode, string description) { }

        public void j(string httpVersion, int statusCode, string description) { }

        public void ll(int statusCode, string description) { }

        public void cG(int direction) { }

        public void lx(int errorCode, string description) { }

        public void le(string field, string value) { }

        public void b(int logLevel, string message, string logType) { }

        public void lc(string location, bool[] accept) { }

        public void l(string name, string value, string expires, string domain, string path, bool secure) { }

        public void Y(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
        }

        public void lV(string message) { }

        public void cd(int direction) { }

        public void s(string httpVersion, int statusCode, string description) { }

        public void W(int direction, long bytesTransferred, int percentDone, byte[] text) { }

        public nnS IF(nnH context)
        {
            // Remote feeds expose no info, so this always throws a ua with the code
            // info_not_available.
            throw new ua("info_not_available", "Info is not available for remote calls.");
        }

        internal static CompareInfo i<T0>(T0 culture, char key, int seed) where T0 : CultureInfo
        {
            CompareInfo result = null;
            int count = 0;
            int step = 0;
            byte[] bytes = Mj.Du;
            int[] ints = SaslPlainMechanism.S;
            char[] chars = FYH.A;
            char[] keys = nBY.o;
            int state = 2;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 7:
                        step++;
                        count = key * key;
                        count = key + count;
                        state = keys[195] - 35099;
                        break;
                    case 1:
                    case 4:
                        state = 0;
                        break;
                    case 2:
                        step = 0;
                        state = 6;
                        break;
                    case 3:
                        return result;
                    case 5:
                        int parity = count % 2;
                        Mj.Du[349] = (byte)(((uint)Mj.Du[349] | (uint)execmodel.SourcePath.Q[79]) & 50u);
                        state = parity != 0 ? 6 : 3;
                        break;
                    case 6:
                        int next;
                        switch ((seed ^ key) - 98 ^ step)
                        {
                            case 0:
                                next = ints[49] - 43107;
                                break;
                            default:
                                next = bytes[285] - 66;
                                break;
                        }
                        state = next;
                        break;
                    case 8:
                        result = culture.CompareInfo;
                        state = chars[14] - 29805;
                        break;
                    case 10:
                        result = null;
                        state = 0;
                        break;
                    case 11:
                        state = 6;
                        break;
                    default:
                        state = bytes[384] - 157;
                        break;
                }
            }
        }
    }
}
