/*
 * Renders a static help page for the Verbosity option. It may first add a same-origin framing
 * header. It then writes one HTML block with stylesheet links, a two-column layout table, the
 * option's description in Japanese, its default value "1", a table of levels 1 to 5, and the
 * script includes. Two content marker strings follow that block.
 */
namespace MelmeTro.help.odata {
    sealed class CalviLia_p_Verbosity_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    public CalviLia_p_Verbosity_rst() : base(null, null, null, "*") {}
    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
    Asn1Codec.WebContext session = Asn1Codec.ContextHolder.J();
    Asn1Codec.ResponseWriter response;
    // The header is added only when a WebContext exists and ctx.output.V.E() is at most 1.
    if (session != null && ctx.output.V.E() <= 1)
    {
      response = session.GetResponse();
      response.AddHeader("X-Frame-Options", "SAMEORIGIN");
    }
    // At level 1 the log records queries, returned row counts, execution start and elapsed time,
    // and errors. Each higher level adds to the one below. Level 2 adds cache queries and request
    // details such as HTTP headers, and level 3 adds request and response bodies. Level 4 adds
    // transport-level traffic with the data source, including SSL negotiation, and level 5 adds
    // troubleshooting detail such as interface commands. The text advises staying at 2 or below in
    // normal runs because of log volume and slowdown.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Verbosity Option</h1>\r\n\r\n\r\n\r\n\r\n<p>ログファイルに含まれる詳細の量を決定するメッセージレベル。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"1\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>このプロパティは、API Server が<a href=\"CalviLia_p_Logfile.rst\">Logfile</a> に報告する詳細レベルを決定します。1 から5 までの<u>Verbosity</u> レベルがサポートされています。以下で、これらについて説明します。\r\n<p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=\"white-space:nowrap\">1</td><td><u>Verbosity</u> を1に設定すると、クエリ、返された行数、実行開始とかかった時間、エラーが記録されます。</td></tr><tr><td style=\"white-space:nowrap\">2</td><td><u>Verbosity</u> を2に設定すると、<u>Verbosity</u> 1に含まれるすべて、キャッシュクエリ、 および, HTTP ヘッダーなどリクエストに関する追加の情報が記録されます（該当する場合）。</td></tr><tr><td style=\"white-space:nowrap\">3</td><td><u>Verbosity</u> を3に設定すると、2 に加えてリクエストとレスポンスの本文が記録されます。</td></tr><tr><td style=\"white-space:nowrap\">4</td><td><u>Verbosity</u> を4に設定すると、3 に加えてデータソースとのトランスポートレベルの通信が記録されます。これには、SSL ネゴシエーションが含まれます。</td></tr><tr><td style=\"white-space:nowrap\">5</td><td><u>Verbosity</u> を5に設定すると、データソースとのやり取りおよび問題のトラブルシューティングに役立つ追加情報も記録されます。これには、インターフェースコマンドが含まれます。</td></tr></table></center><p />\r\n\r\n\r\n通常の実行では、<u>Verbosity</u> を2以上に設定しないでください。高い詳細レベルでは、大量のデータが記録されて、実行に遅れが生じる恐れがあります。\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
    // The begin and end markers are written back to back after the page body, so no output falls
    // between them.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
  }
  /// <summary>
  /// The page itself serves as its root keyword.
  /// </summary>
  public Asn1Codec.KeywordBase GetRootKeyWord()
  {
    Asn1Codec.KeywordBase schema;
    schema = this;
    return schema;
  }
  
      
  /// <summary>
  /// Passes this page and the context to KeywordBase.B.
  /// </summary>
  public void  ExecMIROREL(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.KeywordBase.B(this, ctx);
          
  } 
}
}
