/*
 * Serves a list operation that forwards to the odataListSPsParameters target. The constructor
 * registers metadata: a title, list treatment, an optional spname input and an empty method list.
 * On each request, Exec first compares the Referer with the Host and sets 403 on a mismatch. It
 * then adds a frame header and runs MirorelCallKeyword, with "out" as the output name and "_meta"
 * for metadata. Options and selects are restricted to this script's path and name, and each result
 * is written through PushOutput. The static outputAction delegate is shared by every instance.
 */
namespace MelmeTro.src
{
    using MelmeTro;
    
    using System.Data.Common;
    using System.Web;

    internal sealed class listSPsParameters_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        
        /// <summary>
        /// Created on the first Exec and reused by every later call, since the null check at 172
        /// creates it only once it is found unset.
        /// </summary>
        private static Asn1Codec.ContextAction outputAction;
        
        public listSPsParameters_mirorel() : 
                base(null, null, null, "*") {
            Asn1Codec.OperationInfo file = new Asn1Codec.OperationInfo("listSPsParameters.mirorel");
            // The default is required, but the spname input itself is declared with
            // required="False".
            file.SetDefaultRequired(true);
            file.LoadFromString("<mirorel:info title=\"listProcedureParameters\" description=\"List store procedure parameters.\" treatas=\"list\" >\n<input name=\"spname\" description=\"The StoredProcedure name to retrieve.\" required=\"False\" />\n</mirorel:info>");
            file.SetMethods("");
            this.SetInfo(file);
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext httpResponse;
            httpResponse = Asn1Codec.ContextHolder.J();
            // The referrer check runs only under the same context condition used for the header
            // below. When J() returns null, the request goes straight to the call without a 403
            // test.
            if ((((httpResponse == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.HttpRequestWrapper httpRequest;
                httpRequest = httpResponse.GetRequest();
                if ((httpRequest != null)) {
                    string httpReferrer;
                    string httpHost;
                    httpReferrer = httpRequest.GetHeader("referer");
                    httpHost = httpRequest.GetHeader("host");
                    // A null Host header becomes "" before the fragment is built from "://" and
                    // the host.
                    string text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("://", (httpHost == null) ? "" : httpHost, 240, 'É');
                    // An empty referrer is rejected as well as a foreign one. A referrer's
                    // authority must be the host to pass.
                    if ((((Asn1Codec.Utilities2.IsEmpty(httpReferrer) == false) 
                                && (System.Uri.TryCreate(httpReferrer, System.UriKind.Absolute, out System.Uri refererUri) && string.Equals("://" + refererUri.Authority, text, System.StringComparison.OrdinalIgnoreCase))) 
                                == false)) {
                        // On rejection, Exec returns before the frame header and the call. A null
                        // response writer still returns, just without the status code.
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
            string target = "odataListSPsParameters";
            string output = "out";
            string meta = "_meta";
            string restrictoptionsfrom = this.GetScriptPath();
            string restrictselectsfrom = this.GetScriptName();
            bool defaultnow = false;
            // The delegate is built lazily here rather than in the constructor.
            if ((listSPsParameters_mirorel.outputAction == null)) {
                listSPsParameters_mirorel.outputAction = new Asn1Codec.ContextAction(listSPsParameters_mirorel.PushOutput);
            }
            // The output name "out" given here matches the item name that PushOutput writes.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(target, null, output, meta, null, null, null, null, null, null, null, null, null, null, null, null, null, restrictoptionsfrom, restrictselectsfrom, null, null, null, null, null, null, defaultnow, null, listSPsParameters_mirorel.outputAction, null, null, null), ctx);
        }
        
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return (this);
        }
        
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
        
        /// <summary>
        /// Writes one item named "out" into the context for each row produced by the call.
        /// </summary>
        private static void PushOutput(Asn1Codec.RequestContext ctx1) {
            Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("out", null, null, null, null, null), ctx1);
        }
    }
}
