/*
 * Writes a fixed Japanese help page for the xmlGet operation, which the page text describes as
 * getting, putting or posting an XML file by URI. Exec decides on a framing header first. It then
 * writes one large HTML block, followed by a begin and an end marker, through
 * PrintTagHandler.WriteOutput, so the output order is header, page, markers. The body never
 * depends on request data; only the header decision reads ctx. GetRootKeyWord and ExecMIROREL make
 * the page usable as an IMirorelPage whose root keyword is itself.
 */
using Asn1Codec;
namespace MelmeTro.help.odata
{
/// <summary>
/// Sealed and adds no fields, so everything it writes comes from literals in Exec.
/// </summary>
internal sealed class pg_op_xmlget_rst:KeywordBase,IMirorelPage
{
/// <summary>
/// The base constructor gets three nulls and "*", the same values the other help pages in this
/// folder pass.
/// </summary>
public pg_op_xmlget_rst():base(null,null,null,"*")
{
}
protected internal override void Exec(RequestContext ctx)
{
// J() can return null, which the check below treats as having no response to add a header to.
WebContext responseStream=ContextHolder.J();
// Both tests must pass: a non-null web context and ctx.output.V.E() no greater than 1. A value of
// 0 or 1 adds the header, while 2 or more leaves it out. The page below is written either way.
if(responseStream != null&&ctx.output.V.E() <= 1)
{
// The response comes from the same context that passed the null check, so it is never fetched when
// J() returned null.
ResponseWriter httpResp=responseStream.GetResponse();
// X-Frame-Options SAMEORIGIN lets browsers show the page in a frame only when the framing page
// shares its origin. It goes before the body text because headers are sent ahead of it.
httpResp.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// The block links stylesheets and scripts with paths relative to the page URL, so moving the page
// changes what loads. Its content cell lists only optional inputs: timeout (default 60, 0 meaning
// none), proxy and firewall settings, custom headers, OAuth version, token and signing options,
// uri or text, authentication, request parameters, cookies, method (default GET), data and content
// type, and the XPath mapping, aggregate and delimited-list options, plus the * output. Defaults
// quoted in the text, such as repeatelement# "/" and fielddelimiter ",", are only documentation;
// this method applies none of them.
PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">xmlGet</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>指定されたURI を使ってXML ファイルをGET、PUT、もしくはPOST。</p>\r\r\n\r\r\n<p>          \r\r\n<h2>オプションパラメータ</h2>\r\r\n\r\n          <ul><li><b>timeout</b>:オペレーションの完了の秒単位のタイムアウト。ゼロ（0）はタイムアウト無しを意味します。\r\n        デフォルト値は60です。\r\n      </li><li><b>proxy_server</b>:リクエストで使われるプロキシサーバーのIP アドレスもしくはホスト名。\r\n      </li><li><b>proxy_auto</b>:Windows システム設定からプロキシが検出されるかどうか。これは他のプロキシ設定より優先され、Java では使用できません。\r\n   \r\n              TRUE またはFALSE が使用可能です。\r\n        デフォルト値はFALSE です。\r\n      </li><li><b>proxy_port</b>:プロキシサーバーのポート番号。\r\n      </li><li><b>proxy_user</b>:プロキシサーバーに認証するためのユーザーId。\r\n      </li><li><b>proxy_password</b>:プロキシサーバーに認証するためのパスワード。\r\n      </li><li><b>proxy_authscheme</b>:プロキシサーバーの認証スキーム。\r\n   \r\n              BASIC、DIGEST、PROPRIETARY、None、またはNTLM が使用可能です。\r\n        デフォルト値はBASIC です。\r\n      </li><li><b>proxy_authtoken</b>:プロキシ認証トークン。\r\n      </li><li><b>proxy_ssltype</b>:プロキシサーバーのSSL タイプ。\r\n   \r\n              AUTO、ALWAYS、NEVER、またはTUNNEL が使用可能です。\r\n        デフォルト値はAUTO です。\r\n      </li><li><b>firewall_server</b>:ファイアーウォールのIP アドレスとホスト名。\r\n      </li><li><b>firewall_port</b>:ファイアーウォールのポート番号。\r\n      </li><li><b>firewall_user</b>:ファイアーウォールに認証するためのユーザーId。\r\n      </li><li><b>firewall_password</b>:ファイアーウォールに認証するためのパスワード。\r\n      </li><li><b>firewall_type</b>:ファイアーウォールのタイプ。\r\n   \r\n              NONE、TUNNEL、SOCKS4、またはSOCKS5 が使用可能です。\r\n        デフォルト値はNONE です。\r\n      </li><li><b>header:name#</b>:リクエストのそれぞれのカスタムヘッダーのパスの名前。\r\n      </li><li><b>header:value#</b>:リクエストのそれぞれのカスタムヘッダーのパスの値。\r\n      </li><li><b>logfile</b>:Exchanged/transferred データがログに記録されたファイル。\r\n      </li><li><b>internalconfig#</b>:内部コンフィギュレーション設定の設定。\r\n      </li><li><b>kerberoskdc</b>:Kerberos のKDC 設定で、auth スキームがNegotiate の場合に使用可能。 \r\n      </li><li><b>kerberosrealm</b>:Kerberos のRealm 設定で、auth スキームがNegotiate の場合に使用可能。 \r\n      </li><li><b>version</b>:OAuth のバージョン。リクエストを認証するためにOAuth を使用。\r\n   \r\n              Disabled、1.0、または2.0の値が使用可能です。\r\n        デフォルト値はDisabled です。\r\n      </li><li><b>token</b>:OAuth のアクセストークン。\r\n      </li><li><b>token_secret</b>:アクセストークンシークレット。OAuth 1.0 でのみ利用可能です。\r\n      </li><li><b>sign_method</b>:OAuth 1.0 で署名を計算する際の署名メソッド。\r\n   \r\n              HMAC-SHA1 またはPLAINTEXT が使用可能です。\r\n        デフォルト値はHMAC-SHA1 です。\r\n      </li><li><b>client_id</b>:クライアントId。OAuth 1.0 のみ。\r\n      </li><li><b>client_secret</b>:クライアントシークレット。OAuth 1.0 でのみ利用可能です。\r\n      </li><li><b>other_options</b>:Oauth の管理動作の他のオプション。\r\n      </li><li><b>uri</b>:取得してパースするXML リソースのURI。\r\n      </li><li><b>text</b>:XML テキスト。\r\n      </li><li><b>charset</b>:データ読み出し時に使用する文字セット。\r\n      </li><li><b>user</b>:認証で使用されるユーザー名。\r\n      </li><li><b>password</b>:認証で使用されるパスワード。\r\n      </li><li><b>authscheme</b>:使用する認証メソッド。ユーザーとパスワードが提供された場合のみ適用されます。\r\n   \r\n              BASIC、DIGEST、NONE、NTLM、またはNEGOTIATE が使用可能です。\r\n        デフォルト値はBASIC です。\r\n      </li><li><b>kerberostoken</b>:認証で使われるkerberos トークン。\r\n      </li><li><b>paramname#</b>:リクエストでパスするそれぞれのパラメータの名前。\r\n      </li><li><b>paramvalue#</b>:リクエストでパスするそれぞれのパラメータの値。\r\n      </li><li><b>cookie:*</b>:リクエストに追加されるべきcookie。\r\n      </li><li><b>method</b>:使用するHTTP メソッド。\r\n   \r\n              GET、PUT、DELETE、またはMERGE が使用可能です。\r\n        デフォルト値はGET です。\r\n      </li><li><b>data</b>:PUT もしくはPOST に含まれるデータ。ファイルをPost するには、:// URI ファイルを使用します。\r\n      </li><li><b>contenttype</b>:POST のコンテンツタイプ。データが指定されている場合のみ適用可能。\r\n      </li><li><b>repeatelement#</b>:エレメントへのXPath でドキュメントで繰り返されるもの（例えば、/rss/channel/item）。\r\n        デフォルト値は\"/\" です。\r\n      </li><li><b>subrepeatelement#</b>:サブリピートエレメントのXPath。\r\n      </li><li><b>indexparentnodes</b>:これがtrue に設定されている場合、同一エレメントのマルチ発生はインデックスされます。これがfalese に設定されている場合、マルチ発生は一つの配列にまとめられます。\r\n   \r\n              TRUE またはFALSE が使用可能です。\r\n        デフォルト値はTRUE です。\r\n      </li><li><b>getallrepeatelementtags</b>:エレメントマップやエレメントアレーマップにおいて特定されているかにかかわらず、リピートエレメント下のすべてのエレメントを取得するかどうか。\r\n   \r\n              TRUE またはFALSE が使用可能です。\r\n        デフォルト値はTRUE です。\r\n      </li><li><b>elementmappath#</b>:選択した行の中のカラムとして指定したいサブエレメントのXPath。これは、アイテム（例えばタイトル）およびabsolute （例えば、/rss/@version）に対して相対的です。\r\n      </li><li><b>elementmapname#</b>:選択されたエレメントパスの名前。Elementpathname のインプットは、elementmappath において選択されたXPath に名前を付けることに使われます。\r\n      </li><li><b>elementarraymappath#</b>:配列として指定したいエレメントのXPath。\r\n      </li><li><b>elementarraymapname#</b>:選択されたelementarraymappath の名前。Elementarraymapname インプットはelementarraymappath において選択されたXPath に名前を付けることに使われます。\r\n      </li><li><b>aggregateformat</b>:集計値において使用する形式。\r\n   \r\n              json またはxml が使用可能です。\r\n        デフォルト値はxml です。\r\n      </li><li><b>aggregatepath#</b>:集計として返したいエレメントのXPath。\r\n      </li><li><b>aggregatename#</b>:選択された集計の名前。Aggregatename インプットは、aggregatexpath において選択された集計XPath に名前を付けることに使われます。\r\n      </li><li><b>delimitedpath#</b>:区切られたリストとして返したいエレメントのXPath。\r\n      </li><li><b>delimitedname#</b>:選択された区切られたリストの名前。delimitedname インプットはdelimitedpath において選択された区切られたリストXPath に名前を付けることに使われます。\r\n      </li><li><b>fielddelimiter</b>:区切られたリストを作成する際に使う、フィールド区切り文字。\r\n        デフォルト値は\",\" です。\r\n      </li><li><b>pushprefix</b>:プッシュされるそれぞれのアイテムattr につけられる接頭辞。\r\n      </li><li><b>outputprefix</b>:接頭辞が、それぞれのプッシュされるアイテムアトリビュートのアウトプットに付けられるかどうか？\r\n   \r\n              TRUE またはFALSE が使用可能です。\r\n        デフォルト値はFALSE です。\r\n      </li><li><b>resultcodexpath</b>:レスポンスの結果コードエレメントのXPath。\r\n      </li><li><b>resultsuccesscode</b>:resultcodexpath に位置するsuccess コードの値でリクエストがsuccess かどうかを検証し、確認するために使用。\r\n      </li><li><b>errormsgxpath</b>:レスポンスの返されるエラーメッセージのXPath。\r\n      </li><li><b>usevectoritems</b>:ハッシュアイテムの代わりにベクトルアイテムを使うかどうか？\r\n   \r\n              TRUE またはFALSE が使用可能です。\r\n        デフォルト値はFALSE です。\r\n      </li></ul>\r\n    \r\r\n<h2>アウトプットアトリビュート</h2>\r\r\n\r\n    <ul><li><b>*</b>:それぞれのアイテムエレメント内で見つけられるレメントおよびアトリビュート。\r\n    </li></ul> </p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The begin and end markers come after the closing script tags and enclose nothing.
PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
}
public KeywordBase GetRootKeyWord()
{
// The page is its own root keyword.
return this;
}
public void ExecMIROREL(RequestContext ctx)
{
// No work is done here beyond passing this page and ctx to KeywordBase.B.
KeywordBase.B(this, ctx);
}
}
}
