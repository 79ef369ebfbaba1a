/*
 * Serves the readSchema script: a referer check, then a frame header, then a call to the
 * odataReadSchema operation through MirorelCallKeyword. The constructor registers metadata with a
 * required schemaname input and a data output. Its layout and control flow match readSPsSchema in
 * this document; only the script name and the operation name differ. A static delegate, created on
 * first use, writes each callback item as an element named out.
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
    internal sealed class readSchema_mirorel : KeywordBase, IMirorelPage {
        /// <summary>
        /// One delegate for all instances. It is created lazily in Exec and never reset.
        /// </summary>
        private static ContextAction outputAction;
        public readSchema_mirorel() : 
                base(null, null, null, "*") {
            OperationInfo info = new OperationInfo("readSchema.mirorel");
            info.SetDefaultRequired(true);
            info.LoadFromString(@"<mirorel:info title=""ReadSchema"" description=""Read the table schema."" treatas=""list"" >
<input name=""schemaname"" description="""" required=""True"" />
<output name=""data"" description=""""/>
</mirorel:info>");
            info.SetMethods("");
            SetInfo(info);
        }
        protected internal override void Exec(RequestContext ctx) {
        WebContext webContext = ContextHolder.GetCurrent();
        // The check runs only with a web context present and ctx.output.V.E() at 1 or less.
        if (((webContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            HttpRequestWrapper request = webContext.GetRequest();
            if ((request != null)) {
                string referer = request.GetHeader("referer");
                string host = request.GetHeader("host");
                // An empty or absent referer is refused outright. Otherwise the referer's
                // authority must be the host header, and a missing host header counts as empty.
                if (((Utilities2.IsEmpty(referer) == true) 
                            || (Asn1Codec.Utilities2.RefererMatchesHost(referer, ((host == null) 
                                    ? "" : host)) != true))) {
                    ResponseWriter response = webContext.GetResponse();
                    if ((response != null)) {
                        response.SetStatusCode(403);
                    }
                    // A refused request ends here with no frame header and no operation call. A
                    // null response means no status code is set, but Exec still returns.
                    return;
                }
            }
        }
        WebContext frameContext = ContextHolder.GetCurrent();
        // Adds X-Frame-Options SAMEORIGIN under the same context guard as the referer check.
        if (((frameContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            ResponseWriter frameResponse = frameContext.GetResponse();
            frameResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
        }
        string operationName = "odataReadSchema";
        string outputName = "out";
        string metaName = "_meta";
        string ns = GetScriptPath();
        string id = GetScriptName();
        bool flag = false;
        // Creating the delegate once lets every later Exec reuse the same instance.
        if ((outputAction == null)) {
            outputAction = new ContextAction(WriteOutput);
        }
        // Only the operation name, output name, meta name, ns, id, flag and callback are set. All
        // other arguments are null.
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
        /// Pushes an element named out into the context given to the callback.
        /// </summary>
        private static void WriteOutput(RequestContext ctx1) {
            PushElement.WriteItem(
                        new PushElement("out", null, null, null, null, null), ctx1);
        }
    }
}
