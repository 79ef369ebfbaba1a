/*
 * Writes the mirorel:enum help page as static HTML in the same three steps as the other pages.
 * First comes an optional X-Frame-Options header, then one long markup literal with the parameter
 * list, the attribute list and four samples, then two marker strings. The header depends on a web
 * context being current and on the value from ctx.output.V.E(); the markup is written regardless.
 * The class is declared partial, so its members may be split across declarations, but Exec uses
 * only ctx and the current web context. Calls through ExecMIROREL pass the instance to
 * KeywordBase.B, and GetRootKeyWord returns it.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.CompilerServices;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Web;

using MelmeTro;
namespace MelmeTro.help.odata {
 /// <summary>
 /// Serves the help page for mirorel:enum, the longest of these pages, covering the item, attr, prefix,
 /// expand, separator, list, range and recurse parameters and the _attr, _index, _value, _count and
 /// _separator attributes the loop sets.
 /// </summary>
 internal sealed partial class pg_RSBenum_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

 /// <summary>
 /// Three nulls and "*" go to KeywordBase exactly as in the other pages; no field is set, so
 /// sharing one instance across requests carries no state.
 /// </summary>
 public  pg_RSBenum_rst() : base(null, null, null, "*") { }
 /// <summary>
 /// Runs top to bottom with no branch beyond the header check, so it writes the same literal and
 /// markers on every call; only whether the header is sent can vary.
 /// </summary>
 protected internal override void Exec (Asn1Codec.RequestContext ctx) {

// A null context, as when no web request is current, skips just the header step.
Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.GetCurrent();
// Traced: with a context present and E() returning 0 or 1, the header is added; with a context
// present and E() returning 3, it is skipped. With no context, E() is never evaluated, because &&
// stops at the first false operand.
if (webContext != null && ctx.output.V.E() <= 1) {
// The response comes from the web context, not from ctx, so the header reaches the HTTP response
// while the markup below is written through ctx.
Asn1Codec.ResponseWriter response = webContext.GetResponse();
// The header tells browsers to allow framing of this page only by pages of the same origin.
response.AddHeader("X-Frame-Options","SAMEORIGIN");
}
// Sample outputs in this text, such as the alphabetical order of the listed attributes and the
// numbered email#1 and email#2 lines, describe mirorel:enum behaviour; they must change along with the
// keyword if its order or naming changes. Square brackets are escaped so the samples show
// literally.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:enum</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBenum.rst\">mirorel:enum</a> キーワードは、アイテム内のアトリビュート、制限のないリスト、与えられた値の範囲、および複数の値を持つアトリビュートの値を列挙することに使われます。<a href=\"pg_RSBenum.rst\">mirorel:enum</a> のボディは、反復されるセットのエレメントごとに実行されます。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>    item:反復するアトリビュートのアイテム名。 \r\n  </li><li>    attr:どのアトリビュートが反復されるかを指定する、マッチするエクスプレッション。例、\"mirorel.:*\"。複数の値を持つアトリビュートの値を反復するパラメータを提供することもできます。\r\n  </li><li>    prefix:その上にアイテムが列挙される接頭辞。\r\n  </li><li>    expand:複数の値を持つアトリビュートが検出された場合に、どのように<a href=\"pg_RSBenum.rst\">mirorel:enum</a> が挙動するかを指定するboolean 値。Expand がtrue に設定されている場合、<a href=\"pg_RSBenum.rst\">mirorel:enum</a> のボディはアトリビュートのそれぞれの値につき一度づつ実行されます。False の場合、すべての値は、１つの文字列値として結合され、一度の反復のみが実行されます。デフォルトで、<a href=\"pg_RSBenum.rst\">mirorel:enum</a> はすべての値をexpand しません。\r\n  </li><li>    sep\\[arator\\]:セパレータは、expand パラメータがfalse の場合、複数の値を持つアトリビュートの値を結合させるために使われます。追加で、セパレータはlistseparator が定義されていないリストの値をトークンとすることに使われます。デフォルト値は、new-line charactor \"\\n\" です。\r\n  </li><li>    list:列挙される区切られた値のリスト。例えば、値のリストが\"violet, indigo, blue, green, yellow, orange, red\" で、セパレータが',' の場合、<a href=\"pg_RSBenum.rst\">mirorel:enum</a> のスコープは虹のそれぞれの色ごとに実行されます。\r\n  </li><li>    range:昇順、降順で列挙される数字もしくは文字のレンジは、例えば、\"a..z\"、\"Z..A\" です。\r\n  </li><li>    recurse:ネストされたアトリビュートを列挙されるかどうか。デフォルトはtrue です。</li></ul>\r\n\r\n<i>Note</i>：アトリビュートのレンジ、もしくはアイテムアトリビュートを指定できますが、両方同時にはできません。さらに、アトリビュートは、アルファベット順で列挙されます。</p>\r\r\n\r\r\n<p>\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\n<ul><li>    _attr:反復されるアトリビュートの名前。複数の値を持つアトリビュートの値を反復している場合、アトリビュート名は、名前の一部としてindex を持つ以外はアトリビュート名は同じです。Index は、ハッシュ記号（#）で名前と区別されます。例えば、name#1、name#2、etc.\r\n  </li><li>    _index:アイテム内でアトリビュートが出現するindex、もしくはリストエレメントが現在列挙されている位置。 \r\n  </li><li>    _value:反復されるアトリビュートの値。複数の値を持つアトリビュートでは、expand およびセパレータパラメータ設定は、_value が１つのアトリビュート値の参照なのか、すべてのアトリビュート値の参照なのかを決定します。\r\n  </li><li>    _count:アトリビュート内またはリスト内の値の数。\r\n  </li><li>    _separator:リスト内の値を区切るセパレータ。</li></ul>\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>アトリビュート名、および\"input\" と名付けられたアイテムのアトリビュート値を表示：\r\n<br/><pre lang=\"xml\">&lt;mirorel:set item=\"input\" attr=\"Greeting\" value=\"Hello\" /&gt;\r\n&lt;mirorel:set item=\"input\" attr=\"Goodbye\" value=\"See ya\" /&gt;\r\n&lt;mirorel:enum item=\"input\"&gt;\r\n  \\[_attr\\] is \\[_value\\]\r\n  &lt;br/&gt;\r\n&lt;/mirorel:enum&gt; \r\n\r\ngoodbye is See ya greeting is Hello</pre>\r\n\r\n値のリストを列挙するには、<a href=\"pg_RSBenum.rst\">mirorel:enum</a> のリストおよびセパレータパラメータを使います。例えば、次のコードはcolors アットリビュートで指定された色をリストします。\r\n<br/><pre lang=\"xml\">&lt;mirorel:set attr=\"colors\" value=\"violet, indigo, blue, green, yellow, orange, red\"/&gt;\r\n&lt;mirorel:enum list=\"\\[colors\\]\" separator=\",\"&gt;\r\n  \\[_value\\] \r\n&lt;/mirorel:enum&gt;</pre>\r\n\r\n値のレンジを列挙するには、レンジアトリビュートを使います。例えば、次のコードはa からz の文字セット、および1 から25 の数字をリストします：\r\n<br/><pre lang=\"xml\">&lt;mirorel:enum range=\"a..z\"&gt;\r\n  \\[_value\\] \r\n&lt;/mirorel:enum&gt;\r\n&lt;mirorel:enum range=\"Z..A\"&gt;\r\n  \\[_value\\] \r\n&lt;/mirorel:enum&gt;\r\n&lt;mirorel:enum range=\"1..25\"&gt;\r\n  \\[_value\\] \r\n&lt;/mirorel:enum&gt;</pre>\r\n\r\n複数の値を持つアトリビュートの値すべてを列挙するには、複数の値を持つアトリビュートを指定するためにattr アーギュメントを使い、expand をtrue に設定します。\r\n<br/><pre lang=\"xml\">&lt;mirorel:set attr=\"foo.email#1\" value=\"user1@sample-firm.example\"/&gt;\r\n&lt;mirorel:set attr=\"foo.email#2\" value=\"user2@sample-firm.example\"/&gt;\r\n&lt;mirorel:enum attr=\"foo.email\" expand=\"true\"&gt;\r\n    (\\[_index\\]) \\[_attr\\] -&gt; \\[_value\\]\r\n&lt;/mirorel:enum&gt;</pre>\r\n上記の例は次のアウトプットが結果となります：\r\n<br/><pre lang=\"\">(1) email#1 -&gt; user1@sample-firm.example (2) email#2 -&gt; user2@sample-firm.example</pre>\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBbreak.rst\">mirorel:break</a>:<a href=\"pg_RSBcall.rst\">mirorel:call</a>、もしくは<a href=\"pg_RSBenum.rst\">mirorel:enum</a> の反復から出る。</li><li><a href=\"pg_RSBcontinue.rst\">mirorel:continue</a>:<a href=\"pg_RSBcall.rst\">mirorel:call</a> もしくは、<a href=\"pg_RSBenum.rst\">mirorel:enum</a> の反復をスキップする。</li><li><a href=\"pg_RSBfirst.rst\">mirorel:first</a>:初めの反復で特別な処理を行う。</li><li><a href=\"pg_RSBlast.rst\">mirorel:last</a>:最後の反復で特別な処理を行う。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false,false),ctx);
// BEGIN and END are two separate writes after the body, so anything meant to sit between them
// needs its own write inserted between these two calls.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false,false),ctx);
// Written last, END closes the output of Exec; nothing follows it from this class.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false,false),ctx);
 }

 /// <summary>
 /// The page is its own root keyword; the same instance is returned on every call.
 /// </summary>
 public Asn1Codec.KeywordBase GetRootKeyWord() { return this; }
 /// <summary>
 /// This is the interface entry point; all handling is delegated to KeywordBase.B with this and the
 /// unchanged ctx.
 /// </summary>
 public void ExecMIROREL (Asn1Codec.RequestContext ctx) {
  Asn1Codec.KeywordBase.B(this, ctx); } }
}
