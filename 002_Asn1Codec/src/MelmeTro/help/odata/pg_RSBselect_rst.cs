/*
 * Renders the fixed help page for mirorel:select, which explains how a select value is matched
 * against case and default blocks. Exec adds an X-Frame-Options header only when a response writer
 * can be obtained. It then emits the page body and two marker strings, in that order, through
 * PrintTagHandler.WriteOutput. Nothing read from the request changes the text. ExecMIROREL reaches
 * Exec by way of KeywordBase.B, and GetRootKeyWord returns the page itself.
 */
using System.Security.Cryptography;
using System.Data.Common;
using Asn1Codec;

namespace MelmeTro.help.odata
{
   /// <summary>
   /// Help page for mirorel:select; same rendering as the others, with its own HTML body.
   /// </summary>
   sealed class pg_RSBselect_rst : KeywordBase, IMirorelPage
   {
      /// <summary>
      /// The base receives three nulls and "*". No other setup is done, and the page keeps no
      /// per-request state.
      /// </summary>
      public pg_RSBselect_rst() : base(null,null,null,"*") {}
      protected internal override void Exec(RequestContext ctx)
      {
         // A null result here is allowed. It only means the header step below is skipped.
         WebContext _rres = ContextHolder.GetResponseStream();
         // The || is evaluated first, so either a missing response or ctx.output.V.E() above 1
         // yields null. E() is only called when _rres is not null. For example, E() returning 0 or
         // 1 keeps the writer, and 3 drops it.
         ResponseWriter _rresp = _rres == null || ctx.output.V.E() > 1 ? null : _rres.GetResponse();
         if(_rresp!=null) {
            // Sent before any body output. SAMEORIGIN limits framing of this page to pages from
            // the same origin.
            _rresp.AddHeader("X-Frame-Options","SAMEORIGIN");
         }
         // The links to pg_RSBselect.rst, pg_RSBcase.rst and pg_RSBdefault.rst are relative hrefs,
         // so renaming those pages breaks them. The stylesheet and script paths start with ../ and
         // resolve against this page's URL, so they load only while the page stays at that depth.
         // The script tags come at the end of the literal, after the pre block they apply to.
         PrintTagHandler.WriteOutput(new PrintTagHandler(
"\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:select</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBselect.rst\">mirorel:select</a> キーワードは、他のプログラミング言語のswitch-case ブロックに類似しており、複雑な条件分を作成するために使われます。<a href=\"pg_RSBselect.rst\">mirorel:select</a> のボディは、一つかそれ以上の<a href=\"pg_RSBcase.rst\">mirorel:case</a> キーワードおよび一つの<a href=\"pg_RSBdefault.rst\">mirorel:default</a> キーワードを有します。 </p>\r\r\n\r\r\n<p><a href=\"pg_RSBselect.rst\">mirorel:select</a> の値は、<a href=\"pg_RSBcase.rst\">mirorel:case</a> で指定された値にマッチします。<a href=\"pg_RSBcase.rst\">mirorel:case</a> 構文のボディは、キーワードおよび、指定された値が<a href=\"pg_RSBselect.rst\">mirorel:select</a> キーワードの値に合致する場合に実行される構文を有します。</p>\r\r\n\r\r\n<p><a href=\"pg_RSBdefault.rst\">mirorel:default</a> 構文のボディは、<a href=\"pg_RSBcase.rst\">mirorel:case</a> 構文の結果のどれもがマッチしない場合のみ実行されます。<a href=\"pg_RSBdefault.rst\">mirorel:default</a> キーワードは、パラメータを持たず、<a href=\"pg_RSBselect.rst\">mirorel:select</a> の中で一度のみ出現します。 </p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>value:<a href=\"pg_RSBcase.rst\">mirorel:case</a> 構文で指定された値と比較する値。\r\n  </li><li>attr:<a href=\"pg_RSBcase.rst\">mirorel:case</a> 構文で指定された値と比較される値のアトリビュート。</li></ul>\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>会社名に応じてアイコンを設定。<a href=\"pg_RSBcase.rst\">mirorel:case</a> エレメントは、company_name アトリビュートの\"CompanyA\"および\"CompanyB\"に合致します。そしてケースに関連するアクションがとられます。\r\n<br/><pre lang=\"xml\">&lt;mirorel:select value=\"\\[company_name\\]\"&gt;\r\n  &lt;mirorel:case value=\"CompanyA\"&gt;\r\n    &lt;img src=\"http://www.companya.com/favicon.ico\" /&gt;\r\n  &lt;/mirorel:case&gt;\r\n  &lt;mirorel:case value=\"CompanyB\"&gt;\r\n    &lt;img src=\"http://www.companyb.com/favicon.ico\" /&gt;\r\n  &lt;/mirorel:case&gt;\r\n  &lt;mirorel:default&gt;\r\n    &lt;img src=\"http://www.myhosting.com/generic.ico\"/&gt;\r\n  &lt;/mirorel:default&gt;\r\n&lt;/mirorel:select&gt;\r\n\r\n&lt;p&gt;</pre>\r\n\r\r\n<h2>参照</h2>\r\r\n</p>\r\r\n\r\r\n<p><ul><li><a href=\"pg_RSBcase.rst\">mirorel:case</a>:<a href=\"pg_RSBselect.rst\">mirorel:select</a> のケースを書く。</li><li><a href=\"pg_RSBdefault.rst\">mirorel:default</a>:<a href=\"pg_RSBselect.rst\">mirorel:select</a> のデフォルトケースを書く。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n",false,false), ctx);
         // The markers follow the body as their own outputs, BEGIN then END, with no content
         // written between them.
         PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->",false,false), ctx);
         PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->",false,false), ctx);

      }

      /// <summary>
      /// The page is returned as its own root keyword, and no separate root object exists.
      /// </summary>
      public KeywordBase GetRootKeyWord()
      {
        return this;
      }
      /// <summary>
      /// Goes through KeywordBase.B rather than calling Exec itself.
      /// </summary>
      public void ExecMIROREL(RequestContext ctx) {
         KeywordBase.B(this, ctx);
      }
   }
}
