/*
 * Renders a fixed help page for the mirorel:script keyword. Exec looks up the current response,
 * adds an X-Frame-Options header when a writer is available, and then writes one HTML literal
 * followed by two marker strings through PrintTagHandler.WriteOutput. The output does not depend
 * on fields or request values, so every run writes the same body. ExecMIROREL is the entry point:
 * it hands the page to KeywordBase.B. GetRootKeyWord reports the page as its own root keyword.
 */
using System.Security.Cryptography;
using System.Data.Common;
using Asn1Codec;

namespace MelmeTro.help.odata
{
   /// <summary>
   /// Help page for the mirorel:script keyword; the body is static text plus escaped script samples.
   /// </summary>
   sealed class pg_RSBscript_rst : KeywordBase, IMirorelPage
   {
      /// <summary>
      /// The base constructor receives three nulls and "*". The class holds no state of its own, so
      /// nothing else happens at construction.
      /// </summary>
      public pg_RSBscript_rst() : base(null,null,null,"*") {}
      protected internal override void Exec(RequestContext ctx)
      {
         // The result can be null. The next line handles that case before any member of it is
         // used.
         WebContext _rres = ContextHolder.GetResponseStream();
         // Because || binds tighter than ?:, _rresp is null when _rres is null or when
         // ctx.output.V.E() returns more than 1. Short-circuiting means E() is not called at all
         // when _rres is null. For example, with a response present, E() returning 1 gives a
         // writer and the header is set, while a return of 2 leaves _rresp null and skips the
         // header.
         ResponseWriter _rresp = _rres == null || ctx.output.V.E() > 1 ? null : _rres.GetResponse();
         if(_rresp!=null) {
            // SAMEORIGIN tells browsers to display this page inside a frame only when the framing
            // page has the same origin. The header is added before any WriteOutput call, so it is
            // in place before the body is written.
            _rresp.AddHeader("X-Frame-Options","SAMEORIGIN");
         }
         // Sample script inside the pre blocks is HTML-escaped with &lt; and &gt;, so it shows as
         // text and is never run as keywords; unescaping it would change the page.
         PrintTagHandler.WriteOutput(new PrintTagHandler(
"\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:script</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBscript.rst\">mirorel:script</a> キーワードは、スクリプトブロックを作成するために使われます REST メソッドに対応する. </p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>method:HTTP メソッド（GET、POST、PUT/PATCH/MERGE、やDELETE）はスクリプトを呼び出すために使われます。カンマ区切りのリストで複数のメソッドを指定します。これは、MIRORELScript でREST-like なサービスを作成するために使うことができます。  これらの\r\nメソッドは、SELECT、INSERT、UPDATE、およびDELETE の各クエリに対応します。</li><li>language:スクリプトをプログラムするために使われたプログラミング言語。例えば、python または js。</li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>Invoke an insert to a database when an HTTP POST is received; execute a select to the database when an HTTP GET is received. </p>\r\r\n\r\r\n<p>次の説明で、初めのブロックはスクリプトがPOST メソッドでアクセスされた場合のみ実行され、二つ目のブロックはスクリプトがGET メソッドでアクセスされた場合のみ実行されます（ブラウザ、もしくは他のHTTP クライアントから）。\r\n<br/><pre lang=\"xml\">&lt;mirorel:script method=\"POST\"&gt;\r\n  &lt;mirorel:call op=\"apiInsert\" out=\"toout\"&gt;\r\n    &lt;mirorel:push item=\"toout\"/&gt;\r\n  &lt;/mirorel:call&gt;\r\n&lt;/mirorel:script&gt;\r\n\r\n&lt;mirorel:script method=\"GET\"&gt;\r\n  &lt;mirorel:call op=\"apiSelect\" out=\"toout\"&gt;\r\n    &lt;mirorel:push item=\"toout\"/&gt;\r\n  &lt;/mirorel:call&gt;\r\n&lt;/mirorel:script&gt;</pre>\r\n\t</p>\r\r\n\r\r\n<p>\t\t\t次の例は、元々RSBScript で書かれたスクリプトを他の言語（この例ではPython）に変換する言語パラメータの使い方を説明します。こちらが、*.rst ファイルをリストする短いスクリプトです。\r\n<br/><pre lang=\"xml\">&lt;mirorel:set attr=\"mask\" value=\"*.rst\"/&gt;\r\n&lt;mirorel:call op=\"fileListDir\"&gt;\r\n    &lt;mirorel:push/&gt;\r\n&lt;/mirorel:call&gt;</pre>\r\n\t\t\tこちらが、Python で書かれた同じスクリプトで、言語は言語パラメータで作成されています：\r\n<br/><pre lang=\"xml\">&lt;mirorel:script language=\"python\"&gt;\r\n  input = {\"mask\":\"*.rst\"}\r\n  mirorel.call(\"fileListDir\",input)\r\n&lt;/mirorel:script&gt;</pre>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n",false,false), ctx);
         // The two markers are written after the body as separate outputs, BEGIN before END, with
         // nothing between them.
         PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->",false,false), ctx);
         PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->",false,false), ctx);

      }

      /// <summary>
      /// Returns this instance, so the page itself is the root keyword that callers get back.
      /// </summary>
      public KeywordBase GetRootKeyWord()
      {
        return this;
      }
      /// <summary>
      /// Passes this page and the context to KeywordBase.B rather than invoking Exec here.
      /// </summary>
      public void ExecMIROREL(RequestContext ctx) {
         KeywordBase.B(this, ctx);
      }
   }
}
