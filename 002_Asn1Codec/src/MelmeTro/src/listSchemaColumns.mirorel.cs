/*
 * Forwards a list request to the odataListSchemaColumns target, guarded by a Referer-to-Host
 * check. The constructor records metadata with an optional tablename input and no methods. Exec
 * tests the referrer, sets a 403 status and returns on a mismatch, and otherwise adds a frame
 * header. It then runs MirorelCallKeyword with output "out", meta "_meta", and this script's path
 * and name as the option and select limits. The lazily created static outputAction pushes the
 * results.
 */
namespace MelmeTro.src
{
    using MelmeTro;
    
    using System.Data.Common;
    using System.Web;

    internal sealed partial class listSchemaColumns_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        
        /// <summary>
        /// A single delegate shared across instances and filled in at the first Exec.
        /// </summary>
        private static Asn1Codec.ContextAction outputAction;
        
        public listSchemaColumns_mirorel() : 
                base(null, null, null, "*") {
            Asn1Codec.OperationInfo file = new Asn1Codec.OperationInfo("listSchemaColumns.mirorel");
            file.SetDefaultRequired(true);
            // The tablename input is optional even though SetDefaultRequired(true) is set just
            // before.
            file.LoadFromString("<mirorel:info title=\"listSchemaColumns\" description=\"List table columns.\" treatas=\"list\" >\n<input name=\"tablename\" description=\"The table name to retrieve.\" required=\"False\" />\n</mirorel:info>");
            file.SetMethods("");
            this.SetInfo(file);
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext httpResponse;
            httpResponse = Asn1Codec.ContextHolder.J();
            // When no context is available, or ctx.output.V.E() is above 1, the referrer test is
            // skipped and the call still runs.
            if ((((httpResponse == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.HttpRequestWrapper httpRequest;
                httpRequest = httpResponse.GetRequest();
                if ((httpRequest != null)) {
                    string httpReferrer;
                    string httpHost;
                    httpReferrer = httpRequest.GetHeader("referer");
                    httpHost = httpRequest.GetHeader("host");
                    string text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("://", (httpHost == null) ? "" : httpHost, 643, 'ʺ');
                    // The check passes only for an absolute referrer URI whose "://" plus
                    // Authority equals text, ignoring case. Uri.Authority drops a default port, so
                    // a referrer written with ":443" over https is compared without the port.
                    if ((((Asn1Codec.Utilities2.IsEmpty(httpReferrer) == false) 
                                && (System.Uri.TryCreate(httpReferrer, System.UriKind.Absolute, out System.Uri refererUri) && string.Equals("://" + refererUri.Authority, text, System.StringComparison.OrdinalIgnoreCase))) 
                                == false)) {
                        // The 403 status is set only when a response writer exists, but the method
                        // returns either way.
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
            // The call itself runs in MirorelCallKeyword.Run, which gets target, output and meta
            // as the first, third and fourth arguments.
            string target = "odataListSchemaColumns";
            string output = "out";
            string meta = "_meta";
            string restrictoptionsfrom = this.GetScriptPath();
            string restrictselectsfrom = this.GetScriptName();
            bool defaultnow = false;
            // This branch runs only on the first Exec after the type loads; every later call
            // reuses the stored delegate.
            if ((listSchemaColumns_mirorel.outputAction == null)) {
                listSchemaColumns_mirorel.outputAction = new Asn1Codec.ContextAction(listSchemaColumns_mirorel.PushOutput);
            }
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(target, null, output, meta, null, null, null, null, null, null, null, null, null, null, null, null, null, restrictoptionsfrom, restrictselectsfrom, null, null, null, null, null, null, defaultnow, null, listSchemaColumns_mirorel.outputAction, null, null, null), ctx);
        }
        
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return (this);
        }
        
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
        
        /// <summary>
        /// Each result row is written as an item named "out", matching the output name passed to
        /// Run.
        /// </summary>
        private static void PushOutput(Asn1Codec.RequestContext ctx1) {
            Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("out", null, null, null, null, null), ctx1);
        }
    }
}
