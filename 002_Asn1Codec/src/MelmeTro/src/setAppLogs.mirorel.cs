/*
 * Serves the setAppLogs script by passing the request to the appSetAppLogs operation through
 * MirorelCallKeyword. The constructor declares four optional inputs: type# (default Info),
 * script#, message# and timestamp#. Exec applies the shared referer check and the frame header
 * before the call. It passes no output name and no callback, so nothing is pushed to the client
 * from here.
 */
namespace MelmeTro.src {
    using System;
    using System.Data.Common;
    using System.Web.UI;
    using System.Security.Cryptography;
    using System.Net.Mail;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using MelmeTro;
    using MelmeTro.Formatters;
    using Asn1Codec;
    internal sealed class setAppLogs_mirorel : KeywordBase, IMirorelPage {
        public setAppLogs_mirorel() : 
                base(null, null, null, "*") {
            OperationInfo info = new OperationInfo("setAppLogs.mirorel");
            info.SetDefaultRequired(true);
            // The names end in "#". The metadata string keeps that form, and only type# has a
            // default value.
            info.LoadFromString(@"<mirorel:info title=""SetAppLogs"" description=""Sets the app log."" treatas=""list"" >
<input name=""type#"" description=""The type of log message."" default=""Info"" required=""False"" />
<input name=""script#"" description=""The app causing the error."" required=""False"" />
<input name=""message#"" description=""The message."" required=""False"" />
<input name=""timestamp#"" description=""The time when the event occurred."" required=""False"" />
</mirorel:info>");
            info.SetMethods("");
            SetInfo(info);
        }
        protected internal override void Exec(RequestContext ctx) {
        WebContext webContext = ContextHolder.GetCurrent();
        // The check only runs with a web context and ctx.output.V.E() at 1 or less.
        if (((webContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            HttpRequestWrapper request = webContext.GetRequest();
            if ((request != null)) {
                string referer = request.GetHeader("referer");
                string host = request.GetHeader("host");
                // A request with an empty referer, or one whose authority is not the host header, is
                // refused with 403.
                if (((Utilities2.IsEmpty(referer) == true) 
                            || (Asn1Codec.Utilities2.RefererMatchesHost(referer, ((host == null) 
                                    ? "" : host)) != true))) {
                    ResponseWriter response = webContext.GetResponse();
                    if ((response != null)) {
                        response.SetStatusCode(403);
                    }
                    // A refused request returns before the operation runs, so nothing reaches
                    // appSetAppLogs.
                    return;
                }
            }
        }
        WebContext frameContext = ContextHolder.GetCurrent();
        // Adds X-Frame-Options SAMEORIGIN under the same guard as the referer check.
        if (((frameContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            ResponseWriter frameResponse = frameContext.GetResponse();
            frameResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
        }
        string operationName = "appSetAppLogs";
        string metaName = "_meta";
        string ns = GetScriptPath();
        string id = GetScriptName();
        // true here, while every other MirorelCallKeyword call in this document passes false.
        bool flag = true;
        // Only the operation name, meta name, ns, id and flag are set. Every other slot is null.
        MirorelCallKeyword.Run(
                    new MirorelCallKeyword(operationName, null, null, metaName, null, null, null, null, null, null, null, null, null, null, null, null, null, ns, id, null, null, null, null, null, null, flag, null, null, null, null, null), ctx);
        }
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
    }
}
