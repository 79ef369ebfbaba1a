/*
 * Serves the sendEmail script by passing the request to the appSendEmail operation through
 * MirorelCallKeyword. The constructor declares the optional inputs Subject, Message and Async,
 * plus a wildcard input "*" for further email settings. Exec applies the shared referer check and
 * the frame header, then runs the operation with the static itemAction callback. The callback
 * pushes each item it is called for as an element named from rss:title, with every attribute of
 * the current item copied in.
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
    internal sealed class sendEmail_mirorel : KeywordBase, IMirorelPage {
        /// <summary>
        /// Shared by all instances. It is created on the first Exec and kept afterwards.
        /// </summary>
        private static ContextAction itemAction;
        public sendEmail_mirorel() : 
                base(null, null, null, "*") {
            OperationInfo info = new OperationInfo("sendEmail.mirorel");
            info.SetDefaultRequired(true);
            // The "*" input accepts names beyond the three listed ones.
            info.LoadFromString(@"<mirorel:info title=""sendEmail"" description=""Send an email."" treatas=""list"" >
<input name=""Subject"" description=""The subject part of the message to be sent."" required=""False"" />
<input name=""Message"" description=""The text part of the message to be sent."" required=""False"" />
<input name=""Async"" description=""Is send asynchronously.&quot; values=&quot;true, false&quot; def=&quot;true"" required=""False"" />
<input name=""*"" description=""Email configures."" required=""False"" />
</mirorel:info>");
            info.SetMethods("");
            SetInfo(info);
        }
        protected internal override void Exec(RequestContext ctx) {
        WebContext webContext = ContextHolder.GetCurrent();
        // The referer check applies only with a web context and ctx.output.V.E() at 1 or less.
        if (((webContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            HttpRequestWrapper request = webContext.GetRequest();
            if ((request != null)) {
                string referer = request.GetHeader("referer");
                string host = request.GetHeader("host");
                // Refuses with 403 when the referer is empty or its authority is not the host header;
                // a null host is treated as empty.
                if (((Utilities2.IsEmpty(referer) == true) 
                            || (Asn1Codec.Utilities2.RefererMatchesHost(referer, ((host == null) 
                                    ? "" : host)) != true))) {
                    ResponseWriter response = webContext.GetResponse();
                    if ((response != null)) {
                        response.SetStatusCode(403);
                    }
                    // A refused request returns before the operation is called.
                    return;
                }
            }
        }
        WebContext frameContext = ContextHolder.GetCurrent();
        if (((frameContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            ResponseWriter frameResponse = frameContext.GetResponse();
            frameResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
        }
        string operationName = "appSendEmail";
        string metaName = "_meta";
        string ns = GetScriptPath();
        string id = GetScriptName();
        bool flag = false;
        // Creates the callback once. Later requests reuse it.
        if ((itemAction == null)) {
            itemAction = new ContextAction(WriteItem);
        }
        // The output name slot is null here, while itemAction is still given as the callback. flag
        // is false.
        MirorelCallKeyword.Run(
                    new MirorelCallKeyword(operationName, null, null, metaName, null, null, null, null, null, null, null, null, null, null, null, null, null, ns, id, null, null, null, null, null, null, flag, null, itemAction, null, null, null), ctx);
        }
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
        /// <summary>
        /// The element name comes from rss:title and falls back to 'untitled item' when it has no
        /// value. [_.*] copies all attributes of the current item.
        /// </summary>
        private static void WriteItem(RequestContext ctx1) {
            PushElement.WriteItem(
                        new PushElement(null, "[rss:title | def('untitled item')]", "[_.*]", null, null, null), ctx1);
        }
    }
}
