/*
 * Serves the readSPsSchema script by passing the request to the odataReadSPSchema operation
 * through MirorelCallKeyword. The constructor registers the script's metadata: one required
 * schemaname input and a data output. Exec runs three steps in order: a referer check that can end
 * the request with 403, then the X-Frame-Options header, then the operation call. The call's
 * callback is the shared static outputAction, which pushes an element named out. ExecMIROREL
 * reaches the same Exec through KeywordBase.B, with this instance as the root keyword.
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
    internal sealed class readSPsSchema_mirorel : KeywordBase, IMirorelPage {
        /// <summary>
        /// Static, so every instance shares one delegate. It is null only until the first Exec
        /// creates it, and later calls reuse it.
        /// </summary>
        private static ContextAction outputAction;
        public readSPsSchema_mirorel() : 
                base(null, null, null, "*") {
            OperationInfo info = new OperationInfo("readSPsSchema.mirorel");
            info.SetDefaultRequired(true);
            info.LoadFromString(@"<mirorel:info title=""ReadSPsSchema"" description=""Read the table schema."" treatas=""list"" >
<input name=""schemaname"" description="""" required=""True"" />
<output name=""data"" description=""""/>
</mirorel:info>");
            // An empty method list. requests.rsd in this document passes "get" instead.
            info.SetMethods("");
            SetInfo(info);
        }
        protected internal override void Exec(RequestContext ctx) {
        WebContext webContext = ContextHolder.GetCurrent();
        // The referer check applies only when a web context exists and ctx.output.V.E() returns 1
        // or less. Otherwise Exec goes straight to the frame header step.
        if (((webContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            HttpRequestWrapper request = webContext.GetRequest();
            if ((request != null)) {
                string referer = request.GetHeader("referer");
                string host = request.GetHeader("host");
                // Same referer rule as the other scripts: the request is refused with 403 when the
                // referer is empty or its authority is not the host header.
                if (((Utilities2.IsEmpty(referer) == true) 
                            || (Asn1Codec.Utilities2.RefererMatchesHost(referer, ((host == null) 
                                    ? "" : host)) != true))) {
                    ResponseWriter response = webContext.GetResponse();
                    if ((response != null)) {
                        response.SetStatusCode(403);
                    }
                    // Returning here skips the frame header and the operation call, so a refused
                    // request carries only the status. If the response is null, no status is set,
                    // but Exec still returns.
                    return;
                }
            }
        }
        WebContext frameContext = ContextHolder.GetCurrent();
        // The same guard as above, applied to a context read again from ContextHolder. The header
        // is added only under this guard.
        if (((frameContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            ResponseWriter frameResponse = frameContext.GetResponse();
            frameResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
        }
        string operationName = "odataReadSPSchema";
        string outputName = "out";
        string metaName = "_meta";
        string ns = GetScriptPath();
        string id = GetScriptName();
        bool flag = false;
        if ((outputAction == null)) {
            outputAction = new ContextAction(WriteOutput);
        }
        // Output name out, meta name _meta, and the script's path and name as ns and id. flag
        // false fills the one boolean slot, and every other slot is null.
        MirorelCallKeyword.Run(
                    new MirorelCallKeyword(operationName, null, outputName, metaName, null, null, null, null, null, null, null, null, null, null, null, null, null, ns, id, null, null, null, null, null, null, flag, null, outputAction, null, null, null), ctx);
        }
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
        /// <summary>
        /// The callback handed to MirorelCallKeyword. It writes an element named out into the
        /// context it is given (ctx1), not into the outer ctx.
        /// </summary>
        private static void WriteOutput(RequestContext ctx1) {
            PushElement.WriteItem(
                        new PushElement("out", null, null, null, null, null), ctx1);
        }
    }
}
