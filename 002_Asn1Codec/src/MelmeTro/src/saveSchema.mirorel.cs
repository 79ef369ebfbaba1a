/*
 * Saves a table schema through the odataSaveSchema operation and reports the result in an element
 * named out. The constructor declares the required inputs table and data, an optional isnew
 * (default false, true or false) and an optional newtable. After the referer check and the frame
 * header, Exec sets out.result to true and calls the operation. A catch-all handler turns any
 * exception into result false plus an error message. The final PushElement writes out after
 * success or a handled failure. An unhandled error is rethrown as a MIROREL exception before that
 * point.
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
    internal sealed class saveSchema_mirorel : KeywordBase, IMirorelPage {
        public saveSchema_mirorel() : 
                base(null, null, null, "*") {
            OperationInfo info = new OperationInfo("saveSchema.mirorel");
            info.SetDefaultRequired(true);
            info.LoadFromString(@"<mirorel:info title=""save schema"" description=""write file"" treatas=""list"" >
<input name=""table"" description="""" required=""True"" />
<input name=""data"" description="""" required=""True"" />
<input name=""isnew"" description="""" default=""false"" values=""true,false"" required=""False"" />
<input name=""newtable"" description="""" required=""False"" />
<output name=""result"" description=""""/>
</mirorel:info>");
            info.SetMethods("");
            SetInfo(info);
        }
        protected internal override void Exec(RequestContext ctx) {
        WebContext webContext = ContextHolder.GetCurrent();
        // The check is skipped without a web context or when ctx.output.V.E() exceeds 1.
        if (((webContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            HttpRequestWrapper request = webContext.GetRequest();
            if ((request != null)) {
                string referer = request.GetHeader("referer");
                string host = request.GetHeader("host");
                // Refuses with 403 when the referer is empty or its authority is not the host header.
                // A null host is treated as empty.
                if (((Utilities2.IsEmpty(referer) == true) 
                            || (Asn1Codec.Utilities2.RefererMatchesHost(referer, ((host == null) 
                                    ? "" : host)) != true))) {
                    ResponseWriter response = webContext.GetResponse();
                    if ((response != null)) {
                        response.SetStatusCode(403);
                    }
                    // Returning here leaves out unwritten and the operation uncalled.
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
        try {
            // Success is recorded first. Only the catch branch below changes it to false.
            SetElement.ApplyTo(
                        new SetElement("out", "result", "true", null, null), ctx);
            string operationName = "odataSaveSchema";
            string metaName = "_meta";
            string ns = GetScriptPath();
            string id = GetScriptName();
            bool flag = false;
            // No output name or callback is passed, so the operation's result reaches the client
            // only through out.
            MirorelCallKeyword.Run(
                        new MirorelCallKeyword(operationName, null, null, metaName, null, null, null, null, null, null, null, null, null, null, null, null, null, ns, id, null, null, null, null, null, null, flag, null, null, null, null, null), ctx);
        }
        catch (System.Exception ex) {
            MIRORELException error = null;
            // MIROREL errors are kept as they are. Anything else is wrapped under the "system" code
            // with the exception's text, so the handler always sees one type.
            if ((ex is MIRORELException)) {
                error = ((MIRORELException)(ex));
            }
            else {
                error = new MIRORELException("system", MimeCodecException.GetExceptionText(ex));
            }
            // handled is still false at the test, so the branch depends only on HandleException.
            bool handled = false;
            CatchStatement handler = new CatchStatement("*");
            if (((handled != true) 
                        && (CatchStatement.HandleException(handler, error, ctx) == true))) {
                handled = true;
                try {
                // Replaces the earlier true, so a failed save reports false.
                SetElement.ApplyTo(
                            new SetElement(null, "out.result", "false", null, null), ctx);
                // The message puts the [table] name first and appends [_description].
                SetElement.ApplyTo(
                            new SetElement(null, "out.error", "[table] のスキーマ保存が失敗しました。 [_description]", null, null), ctx);
                }
                finally {
                    // Always closes the catch, even if one of the two set steps throws.
                    CatchStatement.FinishCatch(handler, ctx);
                }
            }
            if ((handled != true)) {
                // An error that HandleException did not accept leaves Exec here, and out is never
                // written.
                throw error;
            }
        }
            // Reached after success or a handled failure. out then holds result true, or result
            // false with error.
            PushElement.WriteItem(
                        new PushElement("out", null, null, null, null, null), ctx);
        }
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
    }
}
