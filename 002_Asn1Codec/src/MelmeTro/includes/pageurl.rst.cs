/*
 * Computes the public base URL of the application and stores it in page.puburl, along with the
 * parts it is built from: page.protocol, page.publicdomain, page.port and page.virtualdir. The
 * values start from the server variables of the current request. If no settings object exists yet,
 * a profile is loaded through portGetProfile into settings, and a non-empty settings.PublicDomain
 * then replaces the host name. A port attached to the domain is split off, and it is left out of
 * the URL when it is the default for the protocol. Later expressions read earlier page.* values,
 * so the order of the assignments matters.
 */
namespace MelmeTro.includes {
  using System;
  using System.Data.SqlClient;
  using System.Data.Common;
  using System.Net.Mail;
  using System.Net.Security;
  using System.Xml.Schema;
  using System.Security;
  using System.Security.Principal;
  using System.Security.Cryptography.X509Certificates;
  using System.Security.Cryptography;
  using System.Runtime.CompilerServices;
  using System.Web;
  using MIRORELException = MelmeTro.MIRORELException;
  using execmodel;
  using MelmeTro;
  using MelmeTro.AppOps;
  using MelmeTro.Formatters;
  using MelmeTro.BeldeVio;
    internal sealed class pageurl_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        public pageurl_rst() : 
                base(null, null, null, "*") {
        }
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext res = Asn1Codec.ContextHolder.GetCurrent();
            // The frame header is added only when a web context is current and ctx.output.V.E() is
            // at most 1; otherwise the page runs without touching the response.
            if ((((res == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.ResponseWriter @out = res.GetResponse();
                @out.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The port comes from SERVER_PORT, with 8001 when the variable is absent. It has to be
            // set before page.localhost, because that expression removes ':' plus this port from
            // the host.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.port", "[_request.server:SERVER_PORT | def('8001') | tolower]", null, null), ctx);
            // Example: HTTP_HOST 'Example.com:8001' with port 8001 becomes 'example.com'; a host
            // without that port suffix passes through in lower case.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.localhost", "[_request.server:HTTP_HOST | def('localhost') | tolower | regexreplace('(:[page.port])','')]", null, null), ctx);
            // HTTPS equal to OFF in any case gives an empty suffix and so 'http'; by the equals
            // arguments, any other value appends 's' and gives 'https'.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.protocol", "http[_request.server:HTTPS | toupper | equals('OFF', '', 's')]", null, null), ctx);
            // Resolves the application root '~/' to a URL and removes the leading protocol and
            // '://', which leaves host, optional port and path, for example 'localhost:8001/app/'.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.virtualdir", "[null | def('~/') | tourl(false) | replace('[page.protocol]://','')]", null, null), ctx);
            // tmp.idx is the position just after the first '/', where the path starts; for
            // 'localhost:8001/app/' find gives 14, so tmp.idx is 15.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.idx", "[page.virtualdir | find('/') | add('1')]", null, null), ctx);
            // A path is kept only when the text is longer than tmp.idx: length 19 > 15 keeps
            // 'app/', while 'localhost:8001/' (length 15) takes the else branch and the virtual
            // directory is empty.
            if (Asn1Codec.MatchDirective.IsMatch(new Asn1Codec.MatchDirective("true", 0, "[page.virtualdir | getlength() | greaterthan('[tmp.idx]') | tolower()]"), ctx)) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.virtualdir", "[page.virtualdir | substring('[tmp.idx]')]", null, null), ctx);
            }
            else {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.virtualdir", "", null, null), ctx);
            }
            // Starts from the request host; settings.PublicDomain may replace it below.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.publicdomain", "[page.localhost]", null, null), ctx);
            // A settings object already in the context is reused, and a profile is fetched only
            // when settings is null.
            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement("settings", null, "notnull", null, null, null), ctx)) {
            }
            else {
                try {
                    try {
                        // portGetProfile receives input with type AS2 and returns its result in
                        // profile.
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "input.type", "AS2", null, null), ctx);
                        Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("portGetProfile", "input", "profile", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false
                                    , null, ctx1 => {
                                        Asn1Codec.OutputStream oldOut = null;
                                        try {
                                            Asn1Codec.ContextState content = new Asn1Codec.ContextState();
                                            // The callback swaps in a fresh buffer and copies
                                            // profile into settings against it. The finally block
                                            // restores the previous buffer even if the copy
                                            // throws, so later output goes back to the page's own
                                            // buffer.
                                            oldOut = ctx1.GetBuffer();
                                            ctx1.SetBuffer(content);
                                            string currentLevel = Asn1Codec.StringUtil.cH(content.O());
                                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement("settings", null, currentLevel, null, "profile"), ctx1);
                                        }
                                        finally {
                                            ctx1.SetBuffer(oldOut);
                                        }
                                    }, null, null, null), ctx);
                    }
                    catch (System.Exception ex) {
                        // Any exception that is not a MIROREL one is wrapped as a 'system'
                        // MIRORELException that carries its text, so the handler always receives
                        // one type.
                        MIRORELException rootEx = null;
                        if ((ex is MIRORELException)) {
                            rootEx = ((MIRORELException)(ex));
                        }
                        else {
                            rootEx = new MIRORELException("system", Asn1Codec.MimeCodecException.GetExceptionText(ex));
                        }
                        bool errorHandled = false;
                        Asn1Codec.CatchStatement errhandler = new Asn1Codec.CatchStatement("*");
                        // The catch-all handler sees the error first. If it accepts the error, the
                        // empty body runs and FinishCatch closes it, so a failed lookup leaves
                        // settings unset and the host-derived domain stands. An error it does not
                        // accept is rethrown.
                        if ((!errorHandled && Asn1Codec.CatchStatement.HandleException(errhandler, rootEx, ctx))) {
                            errorHandled = true;
                            try {
                            }
                            finally {
                                Asn1Codec.CatchStatement.FinishCatch(errhandler, ctx);
                            }
                        }
                        bool errorHandled_local = errorHandled;
                        if ((errorHandled_local == false)) {
                            throw rootEx;
                        }
                    }
                }
                finally {
                }
            }
            // A non-empty configured PublicDomain takes priority over the request host.
            if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "settings.PublicDomain", "hasvalue", null, null, null, null), ctx)) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.publicdomain", "[settings.PublicDomain]", null, null), ctx);
            }
            // When the domain carries a port suffix that matches the pattern, the text after the
            // colon becomes page.port and the text before it stays as the domain, so
            // 'example.com:8443' gives port 8443 and domain example.com.
            if (Asn1Codec.MatchDirective.IsMatch(new Asn1Codec.MatchDirective("\\[:]\\d{2,4}", 2, "[page.publicdomain]"), ctx)) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.port", "[page.publicdomain | rsplit(':',1)]", null, null), ctx);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.publicdomain", "[page.publicdomain | split(':',1)]", null, null), ctx);
            }
            // defaultport becomes true only for http on 80 or https on 443; any other pairing, the
            // 8001 fallback included, keeps the port in the URL.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.defaultport", "false", null, null), ctx);
            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "page.protocol", "equalsignorecase", "http", null, null), ctx)) {
                if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "page.port", "equals", "80", null, null), ctx)) {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.defaultport", "true", null, null), ctx);
                }
            }
            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "page.protocol", "equalsignorecase", "https", null, null), ctx)) {
                if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "page.port", "equals", "443", null, null), ctx)) {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.defaultport", "true", null, null), ctx);
                }
            }
            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "page.defaultport", "equals", "false", null, null), ctx)) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.puburl", "[page.protocol]://[page.publicdomain]:[page.port]/[page.virtualdir]", null, null), ctx);
            }
            else {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.puburl", "[page.protocol]://[page.publicdomain]/[page.virtualdir]", null, null), ctx);
            }
        }
        /// <summary>
        /// Returns this page as its own root keyword.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            Asn1Codec.KeywordBase rOp = this;
            return rOp;
        }
        /// <summary>
        /// Entry point that passes this page and the context to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
