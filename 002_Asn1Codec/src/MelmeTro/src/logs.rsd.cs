/*
 * Exposes application log entries as a list operation that declares the "get" method. The
 * constructor registers the Type, Script, Message and Timestamp attributes. Exec checks the
 * Referer against the Host with ReferrerMatchesHost, a string check that does not parse a Uri, and
 * sets 403 on a mismatch. It then adds a frame header and wraps the appGetAppLogs call in a
 * closure. That closure goes into a "get" KeywordBase, which receives this script's path and
 * directory and is run by KeywordBase.B.
 */
namespace MelmeTro.src
{
    using MelmeTro;
    using System;
    
    using System.Data.Common;
    using System.Web;

    internal sealed partial class logs_rsd : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        
        /// <summary>
        /// The delegate is shared by every instance and set inside the closure the first time the
        /// closure runs.
        /// </summary>
        private static Asn1Codec.ContextAction outputAction;
        
        public logs_rsd() : 
                base(null, null, null, "*") {
            Asn1Codec.OperationInfo file = new Asn1Codec.OperationInfo("logs.rsd");
            file.SetDefaultRequired(true);
            file.LoadFromString("<mirorel:info title=\"Application Logs\" description=\"Retrieves application logs for the application.\" treatas=\"list\" >\n<attr name=\"Type\" description=\"The type of log message.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"Script\" description=\"The app causing the error.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"Message\" description=\"The message.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"Timestamp\" description=\"The time when the event occured.\" xs:type=\"datetime\" required=\"False\" />\n</mirorel:info>");
            // "get" is the only method listed, and Exec builds a KeywordBase for that name to hold
            // the call.
            file.SetMethods("get");
            this.SetInfo(file);
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext httpResponse;
            httpResponse = Asn1Codec.ContextHolder.J();
            // As in the sibling files, the referrer test is skipped entirely when the context
            // condition fails.
            if ((((httpResponse == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.HttpRequestWrapper httpRequest;
                httpRequest = httpResponse.GetRequest();
                if ((httpRequest != null)) {
                    string httpReferrer;
                    string httpHost;
                    httpReferrer = httpRequest.GetHeader("referer");
                    httpHost = httpRequest.GetHeader("host");
                    string text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("://", (httpHost == null) ? "" : httpHost, 351, 'Ŧ');
                    // Rejects a missing or empty referrer, and any referrer whose authority is not
                    // exactly that fragment.
                    if ((((Asn1Codec.Utilities2.IsEmpty(httpReferrer) == false) 
                                && logs_rsd.ReferrerMatchesHost(httpReferrer, text)) 
                                == false)) {
                        // A rejected request ends here; the frame header, the closure and the
                        // "get" keyword are never created.
                        Asn1Codec.ResponseWriter httpResp;
                        httpResp = httpResponse.GetResponse();
                        if ((httpResp != null)) {
                            httpResp.SetStatusCode(403);
                        }
                        return;
                    }
                }
            }
            Asn1Codec.WebContext httpResponse1;
            httpResponse1 = Asn1Codec.ContextHolder.J();
            if ((((httpResponse1 == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.ResponseWriter httpResp1;
                httpResp1 = httpResponse1.GetResponse();
                httpResp1.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            Asn1Codec.KeywordBase pMethod;
            // The closure captures this, so GetScriptPath and GetScriptName are read when the
            // keyword runs it, not when it is built.
            Asn1Codec.ContextAction pf = (Asn1Codec.RequestContext ctx1) => {
                string target = "appGetAppLogs";
                string output = "out";
                string meta = "_meta";
                string restrictoptionsfrom = this.GetScriptPath();
                string restrictselectsfrom = this.GetScriptName();
                bool defaultnow = false;
                if ((logs_rsd.outputAction == null)) {
                    logs_rsd.outputAction = new Asn1Codec.ContextAction(logs_rsd.PushOutput);
                }
                Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(target, null, output, meta, null, null, null, null, null, null, null, null, null, null, null, null, null, restrictoptionsfrom, restrictselectsfrom, null, null, null, null, null, null, defaultnow, null, logs_rsd.outputAction, null, null, null), ctx1);
            };
            // The closure pf is handed to the new keyword. Path and directory are copied from this
            // page before KeywordBase.B runs it.
            pMethod = new Asn1Codec.KeywordBase("get", null, null, "*", pf, null, null);
            pMethod.SetPath(this.GetScriptName());
            pMethod.SetDirectory(this.GetScriptPath());
            Asn1Codec.KeywordBase.B(pMethod, ctx);
        }
        
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return (this);
        }
        
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
        
        private static bool ReferrerMatchesHost(string referrer, string fragment) {
            int at = referrer.IndexOf("://", StringComparison.Ordinal);
            // The length test ensures end is no greater than referrer.Length before referrer[end]
            // is read on the next line.
            if ((at <= 0) || (string.Compare(referrer, at, fragment, 0, fragment.Length, StringComparison.OrdinalIgnoreCase) != 0) || (referrer.Length < at + fragment.Length)) {
                return false;
            }
            int end = at + fragment.Length;
            return (end == referrer.Length) || (referrer[end] == '/') || (referrer[end] == '?') || (referrer[end] == '#');
        }
        
        /// <summary>
        /// Writes each row as an item named "out", the same name passed as output inside the
        /// closure.
        /// </summary>
        private static void PushOutput(Asn1Codec.RequestContext ctx2) {
            Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("out", null, null, null, null, null), ctx2);
        }
    }
}
