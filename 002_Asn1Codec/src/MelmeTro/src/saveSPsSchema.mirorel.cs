/*
 * Saves a schema through the odataSaveSPSchema operation and reports the outcome in an element
 * named out. The constructor declares the required inputs sp and data, an optional isnew (default
 * false, values true or false) and an optional newsp. Exec applies the shared referer check and
 * frame header. It then sets out.result to true and calls the operation inside a try block. A
 * catch-all handler turns any failure into result false plus an error message. Either way, the
 * final PushElement writes out, unless the exception was not handled and is rethrown.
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
    internal sealed class saveSPsSchema_mirorel : KeywordBase, IMirorelPage {
        public saveSPsSchema_mirorel() : 
                base(null, null, null, "*") {
            OperationInfo info = new OperationInfo("saveSPsSchema.mirorel");
            info.SetDefaultRequired(true);
            info.LoadFromString(@"<mirorel:info title=""save schema"" description=""write file"" treatas=""list"" >
<input name=""sp"" description="""" required=""True"" />
<input name=""data"" description="""" required=""True"" />
<input name=""isnew"" description="""" default=""false"" values=""true,false"" required=""False"" />
<input name=""newsp"" description="""" required=""False"" />
<output name=""result"" description=""""/>
</mirorel:info>");
            info.SetMethods("");
            SetInfo(info);
        }
        protected internal override void Exec(RequestContext ctx) {
        WebContext webContext = ContextHolder.GetCurrent();
        // The check runs only when a web context exists and ctx.output.V.E() is 1 or less.
        if (((webContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            HttpRequestWrapper request = webContext.GetRequest();
            if ((request != null)) {
                string referer = request.GetHeader("referer");
                string host = request.GetHeader("host");
                // The request gets 403 when the referer is empty or its authority is not the
                // host header, with a null host treated as empty.
                if (((Utilities2.IsEmpty(referer) == true) 
                            || (Asn1Codec.Utilities2.RefererMatchesHost(referer, ((host == null) 
                                    ? "" : host)) != true))) {
                    ResponseWriter response = webContext.GetResponse();
                    if ((response != null)) {
                        response.SetStatusCode(403);
                    }
                    // A refused request returns here, before out is created or written.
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
            // Setting result to true before the call means a call that completes without throwing
            // leaves true in place. Only the catch branch changes it to false.
            SetElement.ApplyTo(
                        new SetElement("out", "result", "true", null, null), ctx);
            string operationName = "odataSaveSPSchema";
            string metaName = "_meta";
            string ns = GetScriptPath();
            string id = GetScriptName();
            bool flag = false;
            // No output name and no item callback are given, unlike the read scripts, so nothing
            // is pushed per item. out is written only once, at the end.
            MirorelCallKeyword.Run(
                        new MirorelCallKeyword(operationName, null, null, metaName, null, null, null, null, null, null, null, null, null, null, null, null, null, ns, id, null, null, null, null, null, null, flag, null, null, null, null, null), ctx);
        }
        catch (System.Exception ex) {
            // A MIROREL exception is used as is. Any other exception becomes a MIROREL exception
            // with the "system" code and the text from GetExceptionText.
            MIRORELException error = null;
            // Non-MIROREL exceptions are wrapped with the "system" code and their text, so the catch
            // handler and the rethrow always deal with an MIRORELException.
            if ((ex is MIRORELException)) {
                error = ((MIRORELException)(ex));
            }
            else {
                error = new MIRORELException("system", MimeCodecException.GetExceptionText(ex));
            }
            // handled is always false when the test below runs, so only HandleException decides
            // the branch.
            bool handled = false;
            // The "*" pattern is passed to HandleException as the handler for this error.
            CatchStatement handler = new CatchStatement("*");
            if (((handled != true) 
                        && (CatchStatement.HandleException(handler, error, ctx) == true))) {
                handled = true;
                try {
                // Overwrites the true set before the call.
                SetElement.ApplyTo(
                            new SetElement(null, "out.result", "false", null, null), ctx);
                // The message names the schema through [sp] and appends [_description].
                SetElement.ApplyTo(
                            new SetElement(null, "out.error", "スキーマ [sp] の保存が失敗しました。 [_description]", null, null), ctx);
                }
                finally {
                    // FinishCatch runs even if setting result or error throws.
                    CatchStatement.FinishCatch(handler, ctx);
                }
            }
            if ((handled != true)) {
                // Rethrows the wrapped error when HandleException returned false. PushElement is
                // then skipped.
                throw error;
            }
        }
            // Runs after success and after a handled failure, so the client gets out with result
            // true, or with result false and error.
            PushElement.WriteItem(
                        new PushElement("out", null, null, null, null, null), ctx);
        }
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
        /// <summary>
        /// The empty constructor sets no fields, so a new instance has null buffers and references,
        /// zero numbers and false flags.
        /// </summary>
        internal sealed class SpsSchemaBuffer {
            internal ByteBuffer3 nameText;
            internal ByteBuffer3 titleText;
            internal ByteBuffer3 pathText;
            internal ByteBuffer3 rootText;
            internal StreamAdapter keyInfo;
            internal long sizeLimit;
            internal bool isEnabled;
            internal bool isNullable;
            internal long createdTicks;
            internal int precision;
            internal int scale;
            internal ByteBuffer3 defaultText;
            internal IBlockCipher2 extraInfo;
            internal bool isPrimary;
            internal bool isUnique;
            internal bool isIndexed;
            internal bool isReadOnly;
            internal ByteBuffer3 commentText;
            internal ByteBuffer3 typeText;
            internal bool isHidden;
            internal int orderIndex;
            internal bool isLocked;
            internal SpsSchemaBuffer() {
            }
        }
    }
}
