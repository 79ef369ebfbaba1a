/*
 * Renders the keyword reference introduction, which explains keyword syntax and the scope rules
 * for nested keywords, in a fixed HTML body. Exec sets an X-Frame-Options header when a response
 * writer can be reached. It then writes the body literal and the BEGIN and END markers, in that
 * order, through PrintTagHandler.WriteOutput. The text is static and independent of the request.
 * ExecMIROREL sends the page through KeywordBase.B, and GetRootKeyWord returns the page as its own
 * root.
 */
using System.Security.Cryptography;
using System.Data.Common;
using Asn1Codec;

namespace MelmeTro.help.odata
{
   /// <summary>
   /// Serves as both a KeywordBase that can be executed and an IMirorelPage exposing the page entry
   /// methods. It keeps no fields.
   /// </summary>
   sealed class pg_rsbscriptintro_rst : KeywordBase, IMirorelPage
   {
      /// <summary>
      /// The base gets three nulls and "*". There is nothing else to initialise.
      /// </summary>
      public pg_rsbscriptintro_rst() : base(null,null,null,"*") {}
      protected internal override void Exec(RequestContext ctx)
      {
         // Null is a valid result here. The following line checks for it before calling
         // GetResponse.
         WebContext _rres = ContextHolder.GetResponseStream();
         // Precedence groups the || before the ?:, so a null _rres or ctx.output.V.E() above 1
         // both give null. Short-circuiting skips E() when _rres is null. For example, a response
         // with E() returning 1 keeps the writer, while a return of 4 skips the header.
         ResponseWriter _rresp = _rres == null || ctx.output.V.E() > 1 ? null : _rres.GetResponse();
         if(_rresp!=null) {
            // SAMEORIGIN restricts framing to same-origin pages. It is added before the body so
            // the header is set before any output is written.
            _rresp.AddHeader("X-Frame-Options","SAMEORIGIN");
         }
         // The body links to pg_RSBcall.rst, pg_RSBenum.rst, pg_RSBset.rst, pg_RSBelse.rst,
         // pg_RSBequals.rst and pg_RSBcheck.rst by relative href, so those page names must stay in
         // step with this text. The ../ asset paths depend on this page's URL depth.
         PrintTagHandler.WriteOutput(new PrintTagHandler(
"\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">キーワードリファレンス</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>MIRORELScript の構文は、\"mirorel:\" を接頭辞に取るXML エレメントであるキーワードを使って定義されます。キーワードは、プログラミングもしくはスクリプト言語の一般的な機能である、条件分岐、ループ、およびフロー制御を含みます。ただし、MIRORELScript は、フィード操作や生成に特化した専用のキーワードも含みます。例えば、<a href=\"pg_RSBcall.rst\">mirorel:call</a>、<a href=\"pg_RSBenum.rst\">mirorel:enum</a>、および<a href=\"pg_RSBset.rst\">mirorel:set</a> があります。\r\n</p>\r\r\n\r\r\n<p>キーワードの多くは、その動作を定義もしくは変化させるパラメータを取ります。パラメータは、キーワードエレメントのXML アトリビュートとして定義されます。このセクションでは、それぞれにキーワードについて、必須およびオプションのパラメータ、コードサンプルが記載されています。\r\n</p>\r\r\n\r\r\n<p>\r\n\r\r\n<h2>キーワードスコープ</h2>\r\r\n</p>\r\r\n\r\r\n<p>MIRORELScript では、キーワードでスコープを持つものがあります。つまり、他のキーワードのボディの内部にネストされるキーワードがあり、ネストされ方はRSBScript 言語において重要な意味を持ちます。</p>\r\r\n\r\r\n<p><ul><li>キーワードのスコープ内で反復の指示を定義することが可能です。例えば、<a href=\"pg_RSBcall.rst\">mirorel:call</a> キーワードのボディは、<a href=\"pg_RSBcall.rst\">mirorel:call</a> により起動したオペレーションにより生成されたフィード内のそれぞれのアイテムに対して実行されます。このため、<a href=\"pg_RSBcall.rst\">mirorel:call</a> の内部にネストされたキーワードは、それぞれの反復において実行され、フィード内にそれぞれのアイテムを作成します。\r\n  </li><li>スコープは、キーワードのマッチングペアと関連付けられます。例えば、<a href=\"pg_RSBelse.rst\">mirorel:else</a> キーワード、<a href=\"pg_RSBequals.rst\">mirorel:equals</a>、もしくは<a href=\"pg_RSBcheck.rst\">mirorel:check</a> のような条件分岐キーワードのそれぞれの実行パスを定義します。MIRORELScript では、特定の<a href=\"pg_RSBelse.rst\">mirorel:else</a> キーワードは、条件ステートメントの直接の子としてネストされている場合には、条件ステートメントに関連付けられます。このため、<a href=\"pg_RSBelse.rst\">mirorel:else</a> キーワードは、条件分岐キーワードによるスコープの外部に定義されなければなりません。\r\n  </li><li>キーワードは、スコープ内で新しいアイテム（変数）を持ち込むことができます。例えば、<a href=\"pg_RSBcall.rst\">mirorel:call</a> キーワードは、生成されているフィード内での反復されているアイテムを表すデフォルトアウトプットアイテムを出します。\r\n  </li><li>キーワードは、スコープ内でより多くの情報を提供する追加アトリビュートをデフォルトアイテムに追加することができます。これらのアトリビュートは、本ドキュメントで説明される際にはコントロールアトリビュートと呼ばれます。これらは、通常、_文字から始まるため、簡単に判別できます。例えば、_attr、_index、_value などです。\r\n  </li></ul> \r\n\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n",false,false), ctx);
         // The markers follow the body as two separate outputs, BEGIN first and END second, with
         // nothing written between them.
         PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->",false,false), ctx);
         PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->",false,false), ctx);

      }

      /// <summary>
      /// Returns this instance, so the page itself serves as the root keyword.
      /// </summary>
      public KeywordBase GetRootKeyWord()
      {
        return this;
      }
      /// <summary>
      /// Routes through KeywordBase.B so base handling wraps this page's Exec.
      /// </summary>
      public void ExecMIROREL(RequestContext ctx) {
         KeywordBase.B(this, ctx);
      }
   }
}
