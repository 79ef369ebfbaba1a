/*
 * Writes a hidden Bootstrap modal skeleton, with an empty title, a hidden striped progress bar and
 * an empty body element, each reachable by its id. When a web context is present, it first adds
 * the same X-Frame-Options header as the page header does.
 */
namespace MelmeTro.includes
{
    using System.Net.Sockets;
    using System.Web;
    using MelmeTro;

    using Asn1Codec;

    internal sealed partial class infoModal_rst : KeywordBase, IMirorelPage
    {
        public infoModal_rst() : base(null, null, null, "*")
        {
        }

        protected internal override void Exec(RequestContext ctx)
        {
            WebContext webContext = ContextHolder.J();
            ResponseWriter response;
            // The frame header is added only when a web context exists and ctx.output.V.E()
            // returns at most 1, matching the page header's rule.
            if(((webContext != null) && (ctx.output.V.E() <= 1)))
            {
                response = webContext.GetResponse();
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The progress bar's aria value range is 0 to 100, but no current value or width is
            // set. The title and body elements are written empty.
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"<div class=""modal fade"" id=""infoModal"" tabindex=""-1"" role=""dialog"" aria-labelledby=""infoModalLabel"" aria-hidden=""true"">
  <div class=""modal-dialog"">
    <div class=""modal-content"">
      <div class=""modal-header"">
        <button type=""button"" class=""close"" data-dismiss=""modal""><span aria-hidden=""true"">&times;</span><span class=""sr-only"">閉じる</span></button>
        <h4 class=""modal-title"" id=""infoModalLabel""></h4>
      </div>
      <div class=""modal-body"">
        <div class=""progress hide"">
          <div id=""infoModalProgress"" class=""progress-bar progress-bar-striped active"" role=""progressbar"" aria-valuemin=""0"" aria-valuemax=""100"">
          </div>
        </div>
        <div id=""infoModalBody""></div>
      </div>
    </div>
  </div>
</div>
", false, false), ctx);
        }

        public KeywordBase GetRootKeyWord()
        {
            return this;
        }

        /// <summary>
        /// Hands this page and the context to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
