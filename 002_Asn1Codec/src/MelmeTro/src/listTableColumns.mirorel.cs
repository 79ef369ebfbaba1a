/*
 * Lists the columns of a table through the apiGetProviderTableColumns target. The constructor
 * registers metadata: required ConnectionName and Table inputs, and the Columnname, Datatype,
 * ColumnSize and IsKey outputs. Exec applies the same Referer and Host guard, setting 403 and
 * returning on a mismatch, and then adds a frame header. Unlike its sibling list files, it passes
 * no output name to MirorelCallKeyword. Its PushOutput writes items with a null name.
 */
namespace MelmeTro.src
{
    using MelmeTro;
    
    using System.Data.Common;
    using System.Web;

    internal sealed class listTableColumns_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        
        /// <summary>
        /// A shared static delegate, created on the first Exec and kept for all later ones.
        /// </summary>
        private static Asn1Codec.ContextAction outputAction;
        
        public listTableColumns_mirorel() : 
                base(null, null, null, "*") {
            Asn1Codec.OperationInfo file = new Asn1Codec.OperationInfo("listTableColumns.mirorel");
            file.SetDefaultRequired(true);
            // Both inputs are declared required="True", which agrees with SetDefaultRequired(true)
            // above.
            file.LoadFromString("<mirorel:info title=\"ListTableColumns\" description=\"List the column.\" treatas=\"list\" >\n<input name=\"ConnectionName\" description=\"The name of the data connection\" required=\"True\" />\n<input name=\"Table\" description=\"Table (or view) to delete the record from.\" required=\"True\" />\n<output name=\"Columnname\" description=\"The name of the column.\"/>\n<output name=\"Datatype\" description=\"The data type of the column.\"/>\n<output name=\"ColumnSize\" description=\"The size of the column.\"/>\n<output name=\"IsKey\" description=\"Whether the column is key or not.\"/>\n</mirorel:info>");
            file.SetMethods("");
            this.SetInfo(file);
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext httpResponse;
            httpResponse = Asn1Codec.ContextHolder.J();
            // The guard only applies when ContextHolder.J() returns a context and ctx.output.V.E()
            // is not above 1.
            if ((((httpResponse == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.HttpRequestWrapper httpRequest;
                httpRequest = httpResponse.GetRequest();
                if ((httpRequest != null)) {
                    string httpReferrer;
                    string httpHost;
                    httpReferrer = httpRequest.GetHeader("referer");
                    httpHost = httpRequest.GetHeader("host");
                    // A missing Host header gives "" here, so the fragment holds only what
                    // ConcatPair builds from "://".
                    string text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("://", (httpHost == null) ? "" : httpHost, 477, 'Ǥ');
                    // Rejects the request when the referrer is empty or its "://" plus authority
                    // is not that fragment.
                    if ((((Asn1Codec.Utilities2.IsEmpty(httpReferrer) == false) 
                                && (System.Uri.TryCreate(httpReferrer, System.UriKind.Absolute, out System.Uri refererUri) && string.Equals("://" + refererUri.Authority, text, System.StringComparison.OrdinalIgnoreCase))) 
                                == false)) {
                        // After a rejection, nothing else runs: the frame header is not added and
                        // the call never starts.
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
            // No output variable is declared in this method, so the output argument of Run below
            // is null.
            string target = "apiGetProviderTableColumns";
            string meta = "_meta";
            string restrictoptionsfrom = this.GetScriptPath();
            string restrictselectsfrom = this.GetScriptName();
            bool defaultnow = false;
            // The check and the assignment are not synchronized; the delegate is simply stored
            // once it is found null.
            if ((listTableColumns_mirorel.outputAction == null)) {
                listTableColumns_mirorel.outputAction = new Asn1Codec.ContextAction(listTableColumns_mirorel.PushOutput);
            }
            // The output argument is null while meta, the restriction values and outputAction are
            // passed just as in the sibling list files.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(target, null, null, meta, null, null, null, null, null, null, null, null, null, null, null, null, null, restrictoptionsfrom, restrictselectsfrom, null, null, null, null, null, null, defaultnow, null, listTableColumns_mirorel.outputAction, null, null, null), ctx);
        }
        
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return (this);
        }
        
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
        
        /// <summary>
        /// The PushElement name is null, which matches the null output name passed to Run.
        /// </summary>
        private static void PushOutput(Asn1Codec.RequestContext ctx1) {
            Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement(null, null, null, null, null, null), ctx1);
        }
    }
}
