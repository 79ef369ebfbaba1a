/*
 * Serves the help page for the mirorel:case keyword. Exec adds X-Frame-Options: SAMEORIGIN to the
 * current response when a web context exists and ctx.output.V.E() is at most 1. It then writes the
 * page literal followed by two marker strings through PrintTagHandler.WriteOutput. GetRootKeyWord
 * and ExecMIROREL expose the instance through IMirorelPage, the latter by passing it to
 * KeywordBase.B.
 */
using MelmeTro;
using Asn1Codec;
namespace MelmeTro.help.odata
{
  /// <summary>
  /// Help page for mirorel:case. It emits static HTML only and reads nothing from the request.
  /// </summary>
  internal sealed class pg_RSBcase_rst : KeywordBase, IMirorelPage
  {
    /// <summary>
    /// The constructor only forwards fixed arguments to KeywordBase. The class has no fields, so
    /// every instance writes the same page.
    /// </summary>
    public pg_RSBcase_rst() : base(null, null, null, "*")
    {
    }
    
    protected internal override void Exec(RequestContext ctx)
    {
      WebContext webContext = ContextHolder.GetCurrent();
      // The && short-circuits, so with no current context V.E() is never called and only the body
      // is written.
      if (webContext != null && ctx.output.V.E() <= 1)
      {
        ResponseWriter response = webContext.GetResponse();
        // GetResponse is reached only after the context has been checked for null, so the header
        // is added only to a response that exists.
        response.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The literal documents the value and match parameters, with exact as the default match and
      // regex and glob as the others. It ends with a select sample holding two case blocks and a
      // default block. In the sample, C# "\\[company_name\\]" emits "\[company_name\]", and &lt;
      // and &gt; keep the mirorel tags as visible text inside the pre block. The links to
      // pg_RSBselect.rst and pg_RSBdefault.rst are relative, so they resolve only if those pages
      // are served from the same folder.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter" +
            "-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../l" +
            "ib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\"" +
            " type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet" +
            "\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=" +
            "\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=" +
            "\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id=\'" +
            "whsizer\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n " +
            "   <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n     " +
            "     <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:case</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><" +
            "a href=\"pg_RSBcase.rst\">mirorel:case</a> キーワードは、<a href=\"pg_RSBselect.rst\"" +
            ">mirorel:select</a> とともに使われます。<a href=\"pg_RSBcase.rst\">mirorel:case<" +
            "/a> キーワードは、<a href=\"pg_RSBselect.rst\">mirorel:select</a> の値が<a h" +
            "ref=\"pg_RSBcase.rst\">mirorel:case</a>に合致する場合に実行されるRSBScript のブ" +
            "ロックからなります。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>valu" +
            "e:<a href=\"pg_RSBselect.rst\">mirorel:select</a> で指定された値に対して比較するパタ" +
            "ーン、もしくは値。\r\n  </li><li>match:Case 構文が実行されるかどうかを決定するマッチタイプ" +
            "。デフォルト値は\"exact\" で、値のexact match を必要とします。他のサポートされるタイプは" +
            "、正規表現マッチングの\"regex\"、ファイル名パターン（e.g., *.txt）に使われるのと類似したシ" +
            "ンプルなexpression モデルをサポートする\"glob\"。API Server の.NET 版は、.NET Frame" +
            "work 版の正規表現マッチングを使います。Java 版は、Java 正規表現構造を使います。</li></ul>" +
            "\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n\r\r\n<h2>サンプル</h2>" +
            "\r\r\n</p>\r\r\n\r\r\n<p>条件によりアイコンを表示する。<a href=\"pg_RSBcase.rst" +
            "\">mirorel:case</a> エレメントは、company_name アトリビュートの\"CompanyA\"および" +
            "\"CompanyB\" に合致します。そしてケースに関連するアクションがとられます。\r\n<br/><pre lan" +
            "g=\"xml\">&lt;mirorel:select value=\"\\[company_name\\]\"&gt;\r\n  &lt;mirorel:case value=\"CompanyA\"" +
            "&gt;\r\n    &lt;img src=\"http://www.companya.com/favicon.ico\" /&gt;\r\n  &lt;/mirorel:case&gt;" +
            "\r\n  &lt;mirorel:case value=\"CompanyB\"&gt;\r\n    &lt;img src=\"http://www.companyb.com/favi" +
            "con.ico\" /&gt;\r\n  &lt;/mirorel:case&gt;\r\n  &lt;mirorel:default&gt;\r\n    &lt;img src=\"http://w" +
            "ww.myhosting.com/generic.ico\"/&gt;\r\n  &lt;/mirorel:default&gt;\r\n&lt;/mirorel:select&gt;</pre>" +
            "\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>参照</h2>\r\r\n</p>\r\r\n\r\r\n<p><ul><li><a href=\"pg_RSBsele" +
            "ct.rst\">mirorel:select</a>:マルチセレクトRSBScript ブロックを書く。</li><li><a h" +
            "ref=\"pg_RSBdefault.rst\">mirorel:default</a>:<a href=\"pg_RSBselect.rst" +
            "\">mirorel:select</a> のデフォルトケースを書く。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              " +
            "</p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tb" +
            "ody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=" +
            "\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></ta" +
            "ble>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/" +
            "XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter" +
            "-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/" +
            "syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javas" +
            "cript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
      // Both markers are written after the closing script tags and next to each other, so no page
      // content lies between them.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
    }
    
    public KeywordBase GetRootKeyWord()
    {
      // The page is its own root keyword, so this returns the same instance that runs Exec.
      return this;
    }
    
    /// <summary>
    /// ExecMIROREL delegates to Run in the base class.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx)
    {
      // ExecMIROREL emits nothing itself. Any output from this entry point comes from
      // KeywordBase.B acting on this instance and ctx.
      KeywordBase.B(this, ctx);
    }
  }
}
