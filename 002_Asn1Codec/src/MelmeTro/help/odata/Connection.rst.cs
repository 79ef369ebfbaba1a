/*
 * Renders a static HTML help page that lists connection-string options, for a request handled
 * through the KeywordBase pipeline. Exec first looks up the current web context and, only when one
 * exists and the output value from ctx.output.V.E() is at most 1, adds a framing header to the
 * response. It then writes one fixed markup block and two marker strings, in that order, through
 * PrintTagHandler.WriteOutput into the same RequestContext. GetRootKeyWord and ExecMIROREL let
 * callers treat the page as its own root keyword, and two static helpers forward to Enum.IsDefined
 * and Socket.Poll.
 */
using System;
using System.Net.Sockets;
using Asn1Codec;

namespace MelmeTro.help.odata {
  /// <summary>
  /// Page class that is both a KeywordBase and an IMirorelPage; it keeps no state of its own, so
  /// each call to Exec produces the same markup.
  /// </summary>
  internal sealed class Connection_rst : KeywordBase, IMirorelPage {
    /// <summary>
    /// Hands the base constructor three nulls and "*" as its fourth argument; what these select is
    /// decided by KeywordBase, not here.
    /// </summary>
    public Connection_rst() : base(null, null, null, "*") {
    }
    /// <summary>
    /// Writes the whole page into ctx on every call; header handling depends on the web context,
    /// but the body is written even when no context is found.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {
      WebContext webContext = ContextHolder.J();
      ResponseWriter response;
      // Headers are skipped when there is no web context, which avoids a null dereference below,
      // or when ctx.output.V.E() returns more than 1. For example, a value of 2 skips the header
      // but the body is still written.
      bool skipHeaders = webContext == null || ctx.output.V.E() > 1;
      if (!skipHeaders) {
        // Only reached when webContext is non-null, so GetResponse is never called on a missing
        // context.
        response = webContext.GetResponse();
        // SAMEORIGIN asks browsers to show this page inside a frame only when the framing page
        // comes from the same origin.
        response.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The stylesheet, link and script paths are relative, so they resolve against the URL the
      // page is served from. The script tags come after the layout markup, so the elements they
      // refer to already exist when they load. The two false arguments are passed unchanged to
      // PrintTagHandler.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">APIServer OData Connector 2017J</h1>\r\n\r\n\r\n\r\n\r\n<p>\r\n<a href=\"#Options\">Connection Options</a> \u00A0 </p>\r\n\r\n<p>接続文字列プロパティでは、接続を確立する際に使用できるさまざまなオプションを指定します。</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>接続文字列は、一連の「オプション=値」の文字列をセミコロンで区切って設定できます。接続文字列プロパティの値にセミコロン、一重引用符、スペースなどの特殊文字が含まれている場合は、一重引用符または二重引用符を使用して値を囲む必要があります。 </p>\r\r\n\r\r\n<p></p>\r\r\n\r\r\n<p>接続オプションでは、大文字・小文字の区別はありません。 </p>\r\r\n\r\r\n<p></p>\r\r\n\r\r\n<p>\r\n </p>\r\r\n\r\n\r\n<div id=\"Options\"></div>\r\n<h2>Connection String Options</h2>\r\n<hr/>\r\n<p><i>The following is the full list of the options you can configure in the connection \r\n   string for this provider.  Click on the links for further details.</i></p>\r\n<center>\r\n<table><tr><td></td><td></td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_AutoCache.rst\">Auto Cache</a></td><td>SELECT クエリの結果を、 CacheLocation 、または&rpCacheConnection と CacheProvider の両方で指定されたキャッシュデータベースに自動的にキャッシュします。 CacheQueryResult で設定します。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_CacheConnection.rst\">Cache Connection</a></td><td>キャッシュデータベースの接続文字列。常に CacheProvider と一緒に使用します。両プロパティを設定すると、データをキャッシュするための CacheLocation のバリューセットがオーバーライドされます。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_CacheLocation.rst\">Cache Location</a></td><td>キャッシュデータベースへのパスとファイル名を指定します。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_CacheMetadata.rst\">Cache Metadata</a></td><td>テーブルメタデータをファイルストアにキャッシュするかどうか。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_CacheProvider.rst\">Cache Provider</a></td><td>データのキャッシュに使用されるプロバイダーの名前。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_CacheQueryResult.rst\">Cache Query Result</a></td><td>AutoCache を設定すると、SELECT クエリの結果の各行をキャッシュすることができます。この設定をしない場合、provider は、レプリケーションデータベースに対して実際のクエリを実行する前にテーブルを完全に複製しようとします。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_FirewallPassword.rst\">Firewall Password</a></td><td>プロキシベースのファイアウォールへの認証に使われるパスワード。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_FirewallPort.rst\">Firewall Port</a></td><td>プロキシベースのファイアウォールのTCP ポート。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_FirewallServer.rst\">Firewall Server</a></td><td>プロキシベースのファイアウォールの名前もしくはIP アドレス。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_FirewallType.rst\">Firewall Type</a></td><td>プロキシベースのファイアウォールで使われるプロトコル。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_FirewallUser.rst\">Firewall User</a></td><td>プロキシベースのファイアウォールに認証するために使うユーザー名。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_Location.rst\">Location</a></td><td>テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_Logfile.rst\">Logfile</a></td><td>ログファイルへのパス。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_MaxLogFileSize.rst\">Max Log File Size</a></td><td>ログファイルの最大バイトサイズ（例：10MB）を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成されます。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_Offline.rst\">Offline</a></td><td>オフラインモードを使用して、ライブソースではなくキャッシュからデータを取得します。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_Other.rst\">Other</a></td><td>ユーザー名やパスワードなど、データソースへの接続に必要なその他のパラメータ（該当する場合）。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_ProxyAuthScheme.rst\">Proxy Auth Scheme</a></td><td>ProxyServer プロキシへの認証で使われる認証タイプ。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_ProxyAutoDetect.rst\">Proxy Auto Detect</a></td><td>これは、システムプロキシ設定を使用するかどうかを示します。カスタムプロキシ設定を使用するには、ProxyAutoDetect をFALSE に設定します。これは他のプロキシ設定より優先されます。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_ProxyExceptions.rst\">Proxy Exceptions</a></td><td>ProxyServer 経由での接続が免除されるホストまたはIP のセミコロン区切りのリスト。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_ProxyPassword.rst\">Proxy Password</a></td><td>ProxyServer プロキシへの認証に使われるパスワード。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_ProxyPort.rst\">Proxy Port</a></td><td>ProxyServer プロキシが起動しているTCP ポート。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_ProxyServer.rst\">Proxy Server</a></td><td>HTTP トラフィックをルートするためのプロキシのホストネームもしくはIP アドレス。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_ProxySSLType.rst\">Proxy SSL Type</a></td><td>ProxyServer プロキシへの接続時に使用するSSL タイプ。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_ProxyUser.rst\">Proxy User</a></td><td>ProxyServer プロキシへの認証に使われるユーザー名。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_PseudoColumns.rst\">Pseudo Columns</a></td><td>テーブルのカラムとして疑似カラムが含まれているかどうかを示します。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_Readonly.rst\">Readonly</a></td><td>このプロパティを使用して、provider からAPIs へのアクセスを読み取り専用に設定できます。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_RTK.rst\">RTK</a></td><td>ライセンス供与で使用されるruntime key。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_SSLServerCert.rst\">SSL Server Cert</a></td><td>TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_Tables.rst\">Tables</a></td><td>レポートされたテーブルを使用可能なテーブルのサブセットに制限します。例：Tables=TableA,TableB,TableC</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_Timeout.rst\">Timeout</a></td><td>タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_Verbosity.rst\">Verbosity</a></td><td>ログファイルに含まれる詳細の量を決定するメッセージレベル。</td></tr>\r\n<tr valign=\"top\"><td><a href=\"CalviLia_p_Views.rst\">Views</a></td><td>レポートされたビューを使用可能なテーブルのサブセットに制限します。次に例を示します。Views=ViewsA,ViewsB,ViewsC</td></tr>\r\n</table></center>\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
      // Written after the main block, so the begin marker follows the page markup in the output.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
      // Follows the begin marker directly, with nothing written between the two.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
    }
    /// <summary>
    /// Returns the page instance itself, so the root keyword of this page is the page.
    /// </summary>
    public KeywordBase GetRootKeyWord() {
      KeywordBase rval = this;
      return rval;
    }
    /// <summary>
    /// Forwards to the static KeywordBase.B with this page and the same context; what B does is
    /// defined in KeywordBase.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx) { KeywordBase.B(this, ctx); }
    /// <summary>
    /// Returns Enum.IsDefined for the given type and value, so the result depends only on enumType
    /// and value. Enum.IsDefined throws if enumType is null or is not an enum type.
    /// </summary>
    internal static bool IsEnumDefined<T0, T1>(T1 enumType, T0 value, char l, char u) where T1 : System.Type {
      return System.Enum.IsDefined(enumType, value);
    }
    /// <summary>
    /// Returns Socket.Poll with the given timeout and mode. A negative microSeconds value waits
    /// without a time limit, and 0 checks the current state without waiting. The other arguments do
    /// not affect the result.
    /// </summary>
    internal static bool PollSocket<T0>(T0 socket, int microSeconds, SelectMode mode, char i, short g) where T0 : Socket {
      return socket.Poll(microSeconds, mode);
    }
  }
}
