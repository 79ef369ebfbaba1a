/*
 * Finishes an OAuth sign-in in a popup window. It reads the verifier sent back by the provider,
 * exchanges it through GetOAuthAccessToken, and writes the results as hidden input elements before
 * the window closes. The request values are gathered into input, together with a callback URL
 * rebuilt from the server variables and any session entries under oauthparam. The page then emits
 * the fields of the call's out record, any access_token in the request and every non-empty query
 * value, with realmid, refresh_token and expires_in renamed. Any error from this work is kept in
 * error and shown in place of 'Success!'. A closing script then calls
 * window.opener.onOAuthCallbackDone.
 */
namespace MelmeTro.src {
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
    internal sealed class oauthCallback_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        public oauthCallback_rst() : 
                base(null, null, null, "*") {
        }
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext res = Asn1Codec.ContextHolder.GetCurrent();
            if ((((res == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.ResponseWriter @out = res.GetResponse();
                @out.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Runs ../includes/config.rst, resolved against this script's path, before any request
            // value is read.
            Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("../includes/config.rst", null, GetScriptPath()), ctx);
            Asn1Codec.OutputStream oldOut = null;
            try {
                Asn1Codec.ContextState content = new Asn1Codec.ContextState();
                // input is created against a fresh buffer swapped in here. The finally block puts
                // the previous buffer back even if the copy fails, so the hidden inputs written
                // later reach the page's own output.
                oldOut = ctx.GetBuffer();
                ctx.SetBuffer(content);
                string currentLevel = Asn1Codec.StringUtil.cH(content.O());
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement("input", null, currentLevel, null, null), ctx);
            }
            finally {
                ctx.SetBuffer(oldOut);
            }
            // The 'code' parameter is preferred, and 'oauth_verifier' is used only when code is
            // absent; with neither, input.Verifier stays unset.
            if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_request.code", "hasvalue", null, null, null, null), ctx)) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "input.Verifier", "[_request.code]", null, null), ctx);
            }
            else {
                if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_request.oauth_verifier", "hasvalue", null, null, null, null), ctx)) {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "input.Verifier", "[_request.oauth_verifier]", null, null), ctx);
                }
            }
            // Without a non-empty verifier, the token exchange and every hidden input are skipped,
            // and the page only reports success and closes.
            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[input.Verifier | def | getlength] > 0", null), ctx)) {
                try {
                    try {
                        // When the melmetro request flag is true, the verifier arrives
                        // base64-encoded and is decoded here; the same flag controls the
                        // access_token and the query values below.
                        if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[_request.melmetro | def(false) | iftrue]", null), ctx)) {
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "input.Verifier", "[input.Verifier | base64decode]", null, null), ctx);
                        }
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "input.AuthMode", "WEB", null, null), ctx);
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "input.AccessType", "OFFLINE", null, null), ctx);
                        // Same derivation as page.puburl in pageurl_rst: port from SERVER_PORT or
                        // 8001, host without ':' plus the port, protocol from HTTPS, and the
                        // virtual directory after the first '/'.
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "callbackurl.port", "[_request.server:SERVER_PORT | def('8001') | tolower]", null, null), ctx);
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "callbackurl.publicdomain", "[_request.server:HTTP_HOST | def('localhost') | tolower | regexreplace('(:[callbackurl.port])','')]", null, null), ctx);
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "callbackurl.protocol", "http[_request.server:HTTPS | toupper | equals('OFF', '', 's')]", null, null), ctx);
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "callbackurl.virtualdir", "[null | def('~/') | tourl(false) | replace('[callbackurl.protocol]://','')]", null, null), ctx);
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.idx", "[callbackurl.virtualdir | find('/') | add('1')]", null, null), ctx);
                        // Example: 'localhost:8001/app/' gives tmp.idx 15 and virtual directory
                        // 'app/'; 'localhost:8001/' leaves it empty.
                        if (Asn1Codec.MatchDirective.IsMatch(new Asn1Codec.MatchDirective("true", 0, "[callbackurl.virtualdir | getlength() | greaterthan('[tmp.idx]') | tolower()]"), ctx)) {
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "callbackurl.virtualdir", "[callbackurl.virtualdir | substring('[tmp.idx]')]", null, null), ctx);
                        }
                        else {
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "callbackurl.virtualdir", "", null, null), ctx);
                        }
                        // The port is left out only for http on 80 or https on 443.
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "callbackurl.defaultport", "false", null, null), ctx);
                        if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "callbackurl.protocol", "equalsignorecase", "http", null, null), ctx)) {
                            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "callbackurl.port", "equals", "80", null, null), ctx)) {
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "callbackurl.defaultport", "true", null, null), ctx);
                            }
                        }
                        if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "callbackurl.protocol", "equalsignorecase", "https", null, null), ctx)) {
                            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "callbackurl.port", "equals", "443", null, null), ctx)) {
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "callbackurl.defaultport", "true", null, null), ctx);
                            }
                        }
                        if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "callbackurl.defaultport", "equals", "false", null, null), ctx)) {
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "input.CallbackURL", "[callbackurl.protocol]://[callbackurl.publicdomain]:[callbackurl.port]/[callbackurl.virtualdir]src/oauthCallback.rst", null, null), ctx);
                        }
                        else {
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "input.CallbackURL", "[callbackurl.protocol]://[callbackurl.publicdomain]/[callbackurl.virtualdir]src/oauthCallback.rst", null, null), ctx);
                        }
                        // Each session entry under oauthparam: is copied into input under its name
                        // with the first 11 characters dropped, so an attribute named
                        // 'oauthparam:state' would land in input.state.
                        Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword(null, "_session.oauthparam:*", null, null, null, null, null, null, false, null, ctx1 => {
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "input.[_attr | substring(11)]", "[_value]", null, null), ctx1);
                        }, null), ctx);
                        // input goes to the GetOAuthAccessToken operation chosen by the AppOps
                        // prefix, and the result comes back as out.
                        Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("[AppOps()]GetOAuthAccessToken", "input", "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false
                                    , ctx1 => {
                                        // Each non-empty field of out is written as a hidden input
                                        // whose id is the field name; empty fields produce
                                        // nothing.
                                        Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword("out", null, null, null, null, null, null, null, false, null, ctx2 => {
                                            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[_value | getlength] > 0", null), ctx2)) {
                                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            <input type=\"hidden\" id=\"" + EncodedValue("[_attr]", ctx2) + "\" value=\"" + EncodedValue("[_value]", ctx2) + "\"/>", false, false), ctx2);
                                            }
                                        }, null), ctx1);
                                    }, null, null, null, null), ctx);
                        // An access_token passed directly in the request is written as
                        // oauthaccesstoken, base64-decoded first when melmetro is true.
                        if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_request.access_token", "hasvalue", null, null, null, null), ctx)) {
                            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[_request.melmetro | def(false) | iftrue]", null), ctx)) {
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n        <input type=\"hidden\" id=\"oauthaccesstoken\" value=\"" + EncodedValue("[_request.access_token | base64decode]", ctx) + "\"/>", false, false), ctx);
                            }
                            else {
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n          <input type=\"hidden\" id=\"oauthaccesstoken\" value=\"" + EncodedValue("[_request.access_token]", ctx) + "\"/>", false, false), ctx);
                            }
                        }
                        // Every non-empty query value is echoed as a hidden input. key is the
                        // attribute name with its first 8 characters dropped, so 'qstring:code'
                        // would give 'code'.
                        Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword(null, "_request.qstring:*", null, null, null, null, null, null, false, null, ctx1 => {
                            if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[_value | getlength] > 0", null), ctx1)) {
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "key", "[_attr | substring(8)]", null, null), ctx1);
                                // The name is matched in lower case. Only realmid, refresh_token
                                // and expires_in get replacement ids; any other name keeps key as
                                // set above, in its original case.
                                string currentLevel = Asn1Codec.SelectElement.ResolveValue(new Asn1Codec.SelectElement("[key | tolower]", null), ctx1);
                                if ((currentLevel != null)) {
                                    if (new Asn1Codec.CaseKeyword(0, "realmid").Matches(currentLevel, ctx1)) {
                                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "key", "companyid", null, null), ctx1);
                                    }
                                    if (new Asn1Codec.CaseKeyword(0, "refresh_token").Matches(currentLevel, ctx1)) {
                                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "key", "oauthrefreshtoken", null, null), ctx1);
                                    }
                                    if (new Asn1Codec.CaseKeyword(0, "expires_in").Matches(currentLevel, ctx1)) {
                                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "key", "expiresin", null, null), ctx1);
                                    }
                                }
                                if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[_request.melmetro | def(false) | iftrue]", null), ctx1)) {
                                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n          <input type=\"hidden\" id=\"" + EncodedValue("[key]", ctx1) + "\" value=\"" + EncodedValue("[_value | base64decode]", ctx1) + "\"/>", false, false), ctx1);
                                }
                                else {
                                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            <input type=\"hidden\" id=\"" + EncodedValue("[key]", ctx1) + "\" value=\"" + EncodedValue("[_value]", ctx1) + "\"/>", false, false), ctx1);
                                }
                            }
                        }, null), ctx);
                    }
                    catch (System.Exception ex) {
                        // Any exception that is not a MIROREL one is wrapped as a 'system'
                        // MIRORELException, so the handler sees one type.
                        MIRORELException rootEx = null;
                        if ((ex is MIRORELException)) {
                            rootEx = ((MIRORELException)(ex));
                        }
                        else {
                            rootEx = new MIRORELException("system", Asn1Codec.MimeCodecException.GetExceptionText(ex));
                        }
                        bool errorHandled = false;
                        Asn1Codec.CatchStatement errhandler = new Asn1Codec.CatchStatement("*");
                        // If the catch-all handler accepts the error, its description is stored in
                        // error and FinishCatch closes the handler. Otherwise the error is
                        // rethrown, and the page stops before the status output and the closing
                        // script.
                        if ((!errorHandled && Asn1Codec.CatchStatement.HandleException(errhandler, rootEx, ctx))) {
                            errorHandled = true;
                            try {
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "error", "[_description]", null, null), ctx);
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
            // A value in error is written both into the hidden errormessage input and as visible
            // text, encoded the same way in both places.
            if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "error", "hasvalue", null, null, null, null), ctx)) {
                string errorText = EncodedValue("[error]", ctx);
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  <input type=\"hidden\" id=\"errormessage\" value=\"" + errorText + "\"/>\r\n  Error! " + errorText, false, false), ctx);
            }
            else {
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    Success!", false, false), ctx);
            }
            // The script is written for every outcome that reaches this point. Closing the window
            // fires onbeforeunload, which hands the popup's document, with its hidden inputs, to
            // the opener's onOAuthCallbackDone.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<script>\r\n  window.onbeforeunload = function () {\r\n    window.opener.onOAuthCallbackDone(window.document);\r\n  }\r\n  window.close(); // or self.close();\r\n</script>", false, false), ctx);
        }
        /// <summary>
        /// Resolves an expression and prepares it for a double-quoted HTML attribute. A null value
        /// becomes empty, HtmlAttributeEncode escapes quote and markup characters, and backslashes
        /// and square brackets become numeric character references. Square brackets delimit
        /// expressions in the strings this page passes to the engine, so resolved values carry none
        /// of them literally.
        /// </summary>
        private static string EncodedValue(string expression, Asn1Codec.RequestContext ctx) {
            string value = Asn1Codec.SelectElement.ResolveValue(new Asn1Codec.SelectElement(expression, null), ctx);
            return HttpUtility.HtmlAttributeEncode(value ?? "").Replace("\\", "&#92;").Replace("[", "&#91;").Replace("]", "&#93;");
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
