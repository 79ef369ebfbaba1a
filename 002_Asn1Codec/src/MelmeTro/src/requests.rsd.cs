/*
 * Serves the requests.rsd resource for the GET method only, as set by SetMethods("get"). The
 * resource exposes request log records whose attributes are URL, Timestamp, Method, User, RemoteIP
 * and Bytes. Exec applies the shared referer check and frame header. It then builds a child
 * KeywordBase named get whose action calls the appGetRequestLogs operation, and runs that child
 * through KeywordBase.B. The operation's items go to the static WriteOutput callback, which pushes
 * each one as an element named out.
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
    internal sealed class requests_rsd : KeywordBase, IMirorelPage {
        /// <summary>
        /// Shared across instances. The lambda inside Exec creates it on first use.
        /// </summary>
        private static ContextAction outputAction;
        public requests_rsd() : 
                base(null, null, null, "*") {
            OperationInfo info = new OperationInfo("requests.rsd");
            info.SetDefaultRequired(true);
            // Each attr declares a typed column of the resource. All six are optional, and
            // Timestamp and Bytes are typed datetime and long.
            info.LoadFromString(@"<mirorel:info title=""Request Logs"" description=""Retrieves request logs for the application."" treatas=""list"" >
<attr name=""URL"" description=""The URL of the request."" xs:type=""string"" required=""False"" />
<attr name=""Timestamp"" description=""The time when the request was handled."" xs:type=""datetime"" required=""False"" />
<attr name=""Method"" description=""The HTTP method."" xs:type=""string"" required=""False"" />
<attr name=""User"" description=""The user."" xs:type=""string"" required=""False"" />
<attr name=""RemoteIP"" description=""The remote IP address from the request."" xs:type=""string"" required=""False"" />
<attr name=""Bytes"" description=""The size of the request."" xs:type=""long"" required=""False"" />
</mirorel:info>");
            info.SetMethods("get");
            SetInfo(info);
        }
        protected internal override void Exec(RequestContext ctx) {
        WebContext webContext = ContextHolder.GetCurrent();
        // The referer check is skipped when there is no web context or when ctx.output.V.E() is
        // above 1.
        if (((webContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            HttpRequestWrapper request = webContext.GetRequest();
            if ((request != null)) {
                string referer = request.GetHeader("referer");
                string host = request.GetHeader("host");
                // Same rule as the other scripts: the request gets 403 when the referer is empty
                // or its authority is not the host header, with a null host treated as empty.
                if (((Utilities2.IsEmpty(referer) == true) 
                            || (Asn1Codec.Utilities2.RefererMatchesHost(referer, ((host == null) 
                                    ? "" : host)) != true))) {
                    ResponseWriter response = webContext.GetResponse();
                    if ((response != null)) {
                        response.SetStatusCode(403);
                    }
                    // Returning before the get keyword is built means a refused request never
                    // reaches appGetRequestLogs.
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
        // The child keyword wraps the operation call in a lambda. The lambda runs with the ctx1 it
        // receives, not the outer ctx, and it captures this so it can read the script's path and
        // name.
        KeywordBase getMethod = new KeywordBase("get", null, null, "*", new ContextAction((RequestContext ctx1) => {
            string operationName = "appGetRequestLogs";
            string outputName = "out";
            string metaName = "_meta";
            string ns = GetScriptPath();
            string id = GetScriptName();
            bool flag = false;
            // Lazily creates the shared callback the first time the get action actually runs.
            if ((outputAction == null)) {
                outputAction = new ContextAction(WriteOutput);
            }
            // Output name out and meta name _meta, with flag false. The other slots are null.
            MirorelCallKeyword.Run(
                        new MirorelCallKeyword(operationName, null, outputName, metaName, null, null, null, null, null, null, null, null, null, null, null, null, null, ns, id, null, null, null, null, null, null, flag, null, outputAction, null, null, null), ctx1);
        }), null, null);
        // Gives the child keyword the script's name and directory, because it is a separate
        // KeywordBase rather than this instance.
        getMethod.SetPath(GetScriptName());
        getMethod.SetDirectory(GetScriptPath());
            // Runs the child with the outer ctx. The lambda then receives a context from
            // KeywordBase.B.
            KeywordBase.B(
                        getMethod, ctx);
        }
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
        /// <summary>
        /// Writes an element named out into the callback's context.
        /// </summary>
        private static void WriteOutput(RequestContext ctx2) {
            PushElement.WriteItem(
                        new PushElement("out", null, null, null, null, null), ctx2);
        }
    }
}
