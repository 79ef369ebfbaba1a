/*
 * Writes a fixed 401 Unauthorized panel. Exec adds an X-Frame-Options: SAMEORIGIN header under the
 * usual guard. It then writes a static HTML panel whose Japanese text says the user lacks
 * permission for the page and should contact the administrator or log in as another user. The 401
 * appears only in that text; no status code is set.
 */
using Asn1Codec;

namespace MelmeTro
{
    internal sealed partial class unauth_rst : KeywordBase, IMirorelPage
    {
        public unauth_rst() : base((string)null, (string)null, (string)null, "*") {
        }

        protected internal override void Exec(RequestContext ctx)
        {
            // 0 HTTP Headersresponse_create
            WebContext webCtx = ContextHolder.GetCurrent();
            // Skipped when no web context is current or ctx.output.V.E() returns more than 1; the
            // panel is written either way.
            if (webCtx != null && ctx.output.V.E() <= 1)
            {
                ResponseWriter restHeader = webCtx.GetResponse();
                restHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // 3 embeddedText
            PrintTagHandler.WriteOutput(new PrintTagHandler("<div class=\"panel panel-danger\">\r\n  <div class=\"panel-heading\">\r\n    <h3 class=\"panel-title\">401 Unauthorized</h3>\r\n  </div>\r\n  <div class=\"panel-body\">\r\n    リクエストされたページを参照する権限を認められていません。アプリケーションの管理者に連絡するか、別のユーザーとしてログインしてください。\r\n  </div>\r\n</div>\r\n", false, false), ctx);
        }

        public KeywordBase GetRootKeyWord()
        {
            return this;
        }

        /// <summary>
        /// Passes the page and the context to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
