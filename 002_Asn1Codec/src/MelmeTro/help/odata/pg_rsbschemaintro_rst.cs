/*
 * Renders the introductory help page for the scripting language, covering attributes, items,
 * feeds, operations and keywords. Exec first sets an X-Frame-Options header when a response writer
 * is available and the ctx.output check passes. It then writes the HTML literal and the BEGIN/END
 * marker strings in sequence through PrintTagHandler.WriteOutput. The content is static, so
 * repeated calls produce identical output. ExecMIROREL forwards to KeywordBase.B, and
 * GetRootKeyWord returns this instance.
 */
using System;
using System.Security.Cryptography;
using System.Data.Common;
using Asn1Codec;

namespace MelmeTro.help.odata
{
   /// <summary>
   /// A page that is also a keyword: it derives from KeywordBase for execution and implements
   /// IMirorelPage for the two page entry methods below.
   /// </summary>
   sealed class pg_rsbschemaintro_rst : KeywordBase, IMirorelPage
   {
      /// <summary>
      /// Passes three nulls and "*" to the base. The page adds no fields.
      /// </summary>
      public pg_rsbschemaintro_rst() : base(null,null,null,"*") {}
      protected internal override void Exec(RequestContext ctx)
      {
         // May come back null. That case must be checked before GetResponse is called, as the next
         // line does.
         WebContext _rres = ContextHolder.GetResponseStream();
         // The condition reads as (_rres == null || E() > 1). When _rres is null, E() is not
         // evaluated. For example, a present response with E() returning 2 still gives null, so no
         // header is sent.
         ResponseWriter _rresp = _rres == null || ctx.output.V.E() > 1 ? null : _rres.GetResponse();
         if(_rresp!=null) {
            // Set ahead of the body writes. SAMEORIGIN allows browsers to frame the page only from
            // its own origin.
            _rresp.AddHeader("X-Frame-Options","SAMEORIGIN");
         }
         // The ../ and ../../ paths in the link and script tags are relative to this page's
         // location, so they stop resolving if the page moves to a different depth.
         PrintTagHandler.WriteOutput(new PrintTagHandler(
"\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> MIRORELScript</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>EvdeFen は、MIRORELScript と呼ばれる独自のコンフィギュレーション言語を持ち、お客様のAPI のリソースのためのスキーマをマークアップするために使うことができます。MIRORELScript はREST API 経由で元となるデータソースとのデータ連携を容易にします。管理コンソールのウィザードを使って、REST API を通じてデータベースに接続を行うスキーマを作成することができます。</p>\r\r\n\r\r\n<p>MIRORELScript は、データアクセスおよびプロセッシングのあらゆる側面の管理を可能にするハイレベルなプログラミング言語です。スキーマはRSBScript エンジンにより変換されたスクリプトです。 </p>\r\r\n\r\r\n<p> \r\n\r\nスクリプトを書く際には、キーワード、アトリビュート、アイテム、オペレーション、およびフィードを使います。\r\n<ul><li><b>Attribute</b>：name-value ペアのname 部分で、attribute=\"address\", value=\"123 Pleasant Lane\" のように使われます。</li><li><b>Item</b>：Attribute-value ペアの関連するグループで、インプットとアウトプットを説明します。次に例を示します。\r\n<br/><pre lang=\"\">Attribute=\"name\" value=\"Bob\"\r\nAttribute=\"address\" value=\"123 Pleasant Lane\"\r\nAttribute=\"phone\" value=\"123-4567\"</pre></li><li><b>Feed</b>：アイテムのリスト。例えば、アドレスと電話番号を含む顧客のリストなど</li><li><b>Operation</b>：アイテムをインプットとして受け、フィードをアウトプットとして生成するメソッドの一般名。 </li><li><b>Keyword</b>：MIRORELScript の構文で、<a href=\"pg_RSBset.rst\">mirorel:set</a> のようなもの。</li></ul>\r\nMIRORELScript は多様なキーワードを持ち、次のようなことが可能です：\r\n<ul><li>API リソースの動きを説明し、確認する。</li><li>実行フローを管理するためにIf/else 構文やcase 構文などのハイレベルなプログラミング構成を使う。</li><li>オペレーションを呼び出し、カスタムオペレーションを定義する。 </li><li>アイテム、オペレーションのインプット、フィード、オペレーションの結果を作成し、変更する。</li><li>アイテムの反復によりオペレーション呼び出しからの結果フィードを処理する。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n",false,false), ctx);
         // Written after the body, first BEGIN and then END, each as a separate output with
         // nothing between.
         PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->",false,false), ctx);
         PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->",false,false), ctx);

      }

      /// <summary>
      /// The page itself is reported as the root keyword.
      /// </summary>
      public KeywordBase GetRootKeyWord()
      {
        return this;
      }
      /// <summary>
      /// Hands this page and the context to KeywordBase.B rather than calling Exec directly.
      /// </summary>
      public void ExecMIROREL(RequestContext ctx) {
         KeywordBase.B(this, ctx);
      }
   }
}
