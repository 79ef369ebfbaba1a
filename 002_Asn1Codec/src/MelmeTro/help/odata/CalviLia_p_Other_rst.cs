/*
 * Produces the help page for the Other option with the same flow as the sibling option pages: an
 * optional X-Frame-Options header, then a single constant HTML block, then two marker strings, all
 * written through PrintTagHandler.WriteOutput in that order. Only the header check depends on the
 * request, so every call emits identical markup.
 */
namespace MelmeTro.help.odata {
    using System;
    using MelmeTro;
    using Asn1Codec;

    internal sealed partial class CalviLia_p_Other_rst : KeywordBase, IMirorelPage {
        public CalviLia_p_Other_rst() : base(null, null, null, "*") {}
        protected internal override void Exec(RequestContext ctx) {
            WebContext webContext = ContextHolder.GetCurrent();
            // When no web context is current, or ctx.output.V.E() exceeds 1, nothing is added to
            // any response and only the markup below is emitted.
            if ((webContext != null) && ctx.output.V.E() <= 1)
                webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");

            // The page describes Other as a semicolon-separated list of name/value pairs and
            // groups sample pairs into two tables, one for caching and one for formatting. Each
            // table opens with a hidden row of two empty cells. DefaultColumnSize is stated to
            // default to 2000 when the source gives no column length. Changing an entry means
            // editing this literal, including its \r\n escapes.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Other Option</h1>\r\n\r\n\r\n\r\n\r\n<p>ユーザー名やパスワードなど、データソースへの接続に必要なその他のパラメータ（該当する場合）。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p><u>Other</u> プロパティは、データソース固有の接続パラメータで使用される名前と値のペアのセミコロン区切りリストです。\r\n\r\n\r\n\r\r\n<h2>キャッシュの設定</h2>\r\r\n\r\n<p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=\"white-space:nowrap\">CachePartial=True</td><td>クエリで指定可能な一部のカラムのみをキャッシュします。  \r\n</td></tr><tr><td style=\"white-space:nowrap\">QueryPassthrough=True</td><td>API Server のSQL パーサーを使用する代わりに、指定のクエリをキャッシュデータベースに渡します。</td></tr></table></center><p />\r\n\r\n\r\r\n<h2>統合およびフォーマット</h2>\r\r\n\r\n<p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=\"white-space:nowrap\">DefaultColumnSize</td><td>データソースがメタデータにカラムの長さを提供しない場合に、文字列フィールドのデフォルトの長さを設定します。デフォルト値は2000です。\r\n</td></tr><tr><td style=\"white-space:nowrap\">ConvertDateTimeToGMT</td><td>日時の値を、マシンのローカルタイムではなくGMT グリニッジ標準時に変換するかどうか。\r\n</td></tr><tr><td style=\"white-space:nowrap\">RecordToFile=filename</td><td>基底のソケットデータ転送を指定のファイルに記録します。\r\n</td></tr></table></center><p />\r\n\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The begin and end markers come after the full page and sit next to each other, so
            // they bracket no content.
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        public KeywordBase GetRootKeyWord() {
            // Returns the page instance itself rather than a separate keyword object.
            return this;
        }

        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this,ctx);
        }

    }
}
