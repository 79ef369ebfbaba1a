/*
 * Serves the help page for the mirorel:call keyword as a fixed HTML body. Exec first checks for a
 * current web context and, when ctx.output.V.E() is at most 1, adds X-Frame-Options: SAMEORIGIN to
 * that response. It then writes the page literal and two marker strings, in that order, through
 * PrintTagHandler.WriteOutput into ctx. The class keeps no fields, so repeated calls emit
 * identical text. Through IMirorelPage, GetRootKeyWord returns the instance, and ExecMIROREL
 * passes it with ctx to KeywordBase.B.
 */
using MelmeTro;
using Asn1Codec;
namespace MelmeTro.help.odata
{
  /// <summary>
  /// Help page for the mirorel:call keyword. It has the same structure as the other help pages and
  /// differs only in the HTML text.
  /// </summary>
  internal sealed partial class pg_RSBcall_rst : KeywordBase, IMirorelPage
  {
    /// <summary>
    /// The arguments are handed unchanged to KeywordBase. The class adds no construction logic, so
    /// any page behaviour beyond the header step and the HTML text comes from the base class.
    /// </summary>
    public pg_RSBcall_rst() : base(null, null, null, "*")
    {
    }
    
    /// <summary>
    /// Exec makes three writes into the output held by ctx and returns nothing. The first literal
    /// carries the whole page, including the parameter list from op through proxyssltype (with AUTO
    /// stated as the proxyssltype default) and the control attributes _index, _op and _separator.
    /// The header is added before any of these writes, and this method does not undo it if a later
    /// write throws.
    /// </summary>
    protected internal override void Exec(RequestContext ctx)
    {
      // When GetCurrent yields null, the short-circuit && below skips both the V.E() call and the
      // header, and the HTML is still written.
      WebContext webContext = ContextHolder.GetCurrent();
      // The header is added only when ctx.output.V.E() returns 1 or less. For a larger value the
      // header is skipped but the written body is identical.
      if (webContext != null && ctx.output.V.E() <= 1)
      {
        // GetResponse is called only inside this guarded branch, so it runs only when a current
        // context exists.
        ResponseWriter response = webContext.GetResponse();
        // X-Frame-Options set to SAMEORIGIN asks browsers to refuse to show this page in a frame
        // whose parent comes from another origin.
        response.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // This is one long literal, so edits must keep the C# escaping intact. Backslashes in the
      // examples are doubled once for C# (for example "C:\\\\" emits "C:\\" in the HTML), and
      // markup inside the examples is written as &lt; and &gt; so the browser shows it as text
      // rather than parsing it. The page-range text describes page 2 with pagesize 5 as items 6 to
      // 10, which follows from (2-1)*5+1 = 6 through 2*5 = 10. The syntaxhighlighter paths name
      // version 3.0.83 in every stylesheet and script tag, so moving that library means editing
      // each help page. The scripts load at the end so the pre lang="xml" blocks already exist in
      // the page when highlighting starts.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter" +
            "-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../l" +
            "ib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet" +
            "\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"styleshee" +
            "t\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0" +
            "\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100" +
            "%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id=\'whsizer" +
            "\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td" +
            " > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <d" +
            "iv id=\"content\">\r\n            <h1 id=\"default\">mirorel:call</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=" +
            "\"pg_RSBcall.rst\">mirorel:call</a> キーワードは、オペレーションを呼び出すことに使われます" +
            "。有効なオペレーションは次のとおり：\r\n<ul><li>アプリケーションのbin サブフォルダに位置す" +
            "る、API Server アセンブリとともにインストールされているビルトインオペレーション</li><li>.NE" +
            "T、またはJava で独自に書き、アプリケーションのbin サブフォルダに置かれたオペレーション</li" +
            "></ul></p>\r\r\n\r\r\n<p>オペレーションは、アイテムをインプットに取り、フィードをアウトプットしま" +
            "す。<a href=\"pg_RSBcall.rst\">mirorel:call</a> のスコープは、呼び出しから返された" +
            "フィード内のすべてのアイテムに対し実行されます。<a href=\"pg_RSBcall.rst\">mirorel:cal" +
            "l</a> のスコープ内では、返されたアイテムのアトリビュートを調べ、変更することができます。そして" +
            "、それらのアトリビュートを他のオペレーションのインプットとして提供することができます。このように" +
            "オペレーションパイプラインが形成されます。もしくは、アイテムをアウトプットに追加することもできま" +
            "す。\r\n\r\n\r\r\n<h2>Output Item Stack およびDefault Item</h2>\r\r\n</p>\r\r\n\r" +
            "\r\n<p><a href=\"pg_RSBcall.rst\">mirorel:call</a> が起こるたびに、内部のアイ" +
            "テムスタックに新しいアイテムが追加されます。スタックの一番上のアイテムがデフォルトアイテムです" +
            "。アイテム名が呼び出しのインプットで明示的に指定されていない場合には、このアイテムが<a hr" +
            "ef=\"pg_RSBcall.rst\">mirorel:call</a> にインプットを提供します。 </p>\r" +
            "\r\n\r\r\n<p>呼び出されたオペレーションはアトリビュートにデフォルトアイテムを書き込み、<a h" +
            "ref=\"pg_RSBpush.rst\">mirorel:push</a> がデフォルトアイテムをアウトプットに追加しま" +
            "す。アイテムを追加する際に、スタックの一番上のデフォルトアイテムからのアトリビュートだけが追加され" +
            "ます。</p>\r\r\n\r\r\n<p>デフォルトアイテムは、アイテムが反復されると消され、<a href=\"pg_" +
            "RSBcall.rst\">mirorel:call</a> は次のアイテムに働きます。つまり、次の反復では、<a hre" +
            "f=\"pg_RSBcall.rst\">mirorel:call</a>の前の反復のvalue セットを読むことはできません。反" +
            "復に渡って値を残すには、<a href=\"pg_RSBset.rst\">mirorel:set</a> を使って、名前を明示した" +
            "アイテムにコピーします。</p>\r\r\n\r\r\n<p>デフォルトのアイテムは_ もしくは明示的に_out1、_out2、_" +
            "out\\[n\\]、（N はスタック の深さです）と示すことができます。これにより、実行処理におけるすべて" +
            "の有効な値を読むことができます。ルックアップ処理はデフォルトアイテムからはじまり、値が見つかるまで" +
            "スタック内を読みます。</p>\r\r\n\r\r\n<p>下の例では、それぞれの呼び出しでアイテムがスタックの一番" +
            "上に追加されること、およびデフォルトアイテムがそれぞれの呼び出しスコープ内で変化することを確認で" +
            "きます。 \r\n<br/><pre lang=\"xml\">&lt;mirorel:call op=\"operation1\"&gt; \r\nThe default item h" +
            "ere is _out1 \r\nA push here would push the attributes from _out1 \r\nThe input item used" +
            " to call operation2 is also _out1 \r\n&lt;mirorel:call op=\"operation2\"&gt; \r\nThe default item " +
            "here is _out2 \r\nA push here will push the attributes from _out2 \r\nIf there was another" +
            " mirorel:call here the input item used would be _out2 \r\n_out2 is swept clean here for the ne" +
            "xt iteration \r\n&lt;/mirorel:call&gt; \r\nThe default item here is again _out1 \r\nA push here" +
            " would again push the attributes from _out1 \r\nThe input item at this level is again _o" +
            "ut1 \r\n_out1 is swept clean here for the next iteration \r\n&lt;/mirorel:call&gt; </pre>\r\n</p>\r\r" +
            "\n\r\r\n<p>\r\r\n<h2>オペレーションにインプットを指定する</h2>\r\r\n</p>\r\r\n\r\r\n<p>インプットを呼" +
            "び出しに提供する3つの方法があります：\r\n<ul><li>    デフォルトアイテム：インプットアイテ" +
            "ムが指定されない場合には、呼び出されたオペレーションはデフォルトアイテムのインプット値を読みます。" +
            "呼び出された処理で使われるように、デフォルトアイテムの値の設定には<a href=\"pg_RSBset.rs" +
            "t\">mirorel:set</a> キーワードを使うことができます。\r\n<br/><pre lang=\"xml\">&lt;mirorel:set " +
            "attr=\"mask\" value=\"*.txt\"/&gt;\r\n&lt;mirorel:set attr=\"path\" value=\"C:\\\\\"/&gt;\r\n" +
            "&lt;mirorel:call op=\"fileListDir\"&gt;\r\n... \r\n&lt;/mirorel:call&gt;</pre>\r\n  </li><li>    明" +
            "示的なインプットアイテム：デフォルトアイテムを使う代わりに、オペレーションのインプットアイテムとし" +
            "て使いたいアイテムを明示的にパラメータ内で指定することができます。そうすると、デフォルトアイテムは使" +
            "われず、次のように、指定されたインプットアイテムからインプット値が読まれ、オペレーションにクエリ文" +
            "字列が渡されます。 \r\n<br/><pre lang=\"xml\">&lt;mirorel:set attr=\"mask\" value=\"*.* -- Will " +
            "be ignored --\"/&gt;\r\n&lt;mirorel:set attr=\"myinput.mask\" value=\"*.txt\"/&gt;\r\n&lt;mirorel:se" +
            "t attr=\"myinput.path\" value=\"C:\\\\\"/&gt;\r\n&lt;mirorel:call op=\"fileListDir\" in=" +
            "\"myinput\"&gt;\r\n... \r\n&lt;/mirorel:call&gt;</pre>\r\n  </li><li>    クエリ文字列パラメータ" +
            "：クエリ文字列表記を使って、オペレーションのインプットを特定することができます。クエリ文字列の一" +
            "部として指定されたアトリビュートが優先されます。つまり、クエリ文字列で指定されたアトリビュートとイ" +
            "ンプットアイテムで指定されたアトリビュート名に差異がある場合、クエリ文字列のほうが優先されます。た" +
            "だし、インプットアイテムの他のアトリビュートは、引き続きアクセス可能です。次の例では、クエリ文字列" +
            "においてインプットを指定するシンタックスが説明されています：\r\n<br/><pre lang=\"xml\">&lt;mirorel" +
            ":set attr=\"myinput.mask\" value=\"*.txt -- will be overridden --\"/&gt; \r\n&lt;mirorel:set " +
            "attr=\"myinput.path\" value=\"C:\\\\\"/&gt; \r\n&lt;mirorel:call op=\"fileListDir?mask=*.mirorel\" in" +
            "=\"myinput\"&gt;\r\n...\r\n&lt;/mirorel:call&gt;</pre>\r\n  </li></ul>\r\n</p>\r\r\n\r\r\n<p>" +
            "\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>    op:呼び出されるオペレーションの名前。 </l" +
            "i><li>    in\\[put\\]:オペレーションを起こす際にインプットとして使われるアイテムのリスト。指定されたイ" +
            "ンプットアイテムの中でアトリビュートは左から右へルックアップされます。\r\n  </li><li>  \r\r" +
            "\n<p>  out\\[put\\]:アウトプットアトリビュートが位置するアイテム。<a href=\"pg_RSBcal" +
            "l.rst\">mirorel:call</a> のスコープで、指定されたアイテム名を使って、現在のアウトプットアイテム" +
            "を取得することができます。_out\\[n\\]、または _pipe を使って、呼び出し結果を参照する" +
            "ことができます。\r\n  </p>\r\r\n\r\n  \r\r\n<p>  <i>Note</i>：呼び出しのスコープ外では" +
            "、呼び出し内のアトリビュートセットは使用できません。これは、呼び出しのそれぞれの反復は、前の反復の" +
            "アトリビュートを削除するためで、呼び出しの最後にはなにも残りません。呼び出しのスコープ外のアトリビ" +
            "ュートにアクセスするためには、<a href=\"pg_RSBset.rst\">mirorel:set</a> を使って呼び" +
            "出しの外で使いたいアイテムにアトリビュートを明示的にコピーします。 \r\n  </p>\r\r\n</li>" +
            "<li>  item:インプットとアウトプット双方で使われるアイテムの名前。\r\n  </li><l" +
            "i>  sep\\[arator\\]:マルチインプットアイテムを区切るためのセパレータ。デフォルトはカンマです。" +
            "\r\n  </li><li>    ignoreprefix:見つけられたときに無視される接頭辞のカンマ区切りのリスト。" +
            "いくつかのオペレーションでは、\"prefix:name\" （例えば、mirorel:operation and sql:" +
            "company）のような名前のアトリビュートを返します。いくつかのシチュエーションでは、prefix:nam" +
            "e および name を同じアトリビュートとして扱います。 \r\n  </li><li>    page およびpagesize" +
            "：反復されるアイテムのサブセット。オペレーション、もしくはフィード結果のページングを有効化する" +
            "ために使われます。例えば、page-\"2\"、およびpagesize=\"5\" を指定した場合に、<a hr" +
            "ef=\"pg_RSBcall.rst\">mirorel:call</a> キーワードは結果フィードの6から10 のみを反復し" +
            "ます。\r\n  </li><li>  httpmethod:処理が使うHTTP メソッド。\r\n  </li><li>  authtype" +
            ":HTTP 経由でアクセスされたフィードにより要求される認証タイプ。例えば \"basic\" もしくは \"d" +
            "igest\"。\r\n  </li><li>    authtoken:HTTP 経由でアクセスされるフィードに認証するために使" +
            "われるauth トークン。\r\n    </li><li>   user:HTTP 経由でアクセスされるフィードに認証する" +
            "ために使われるユーザー名。\r\n   </li><li>   password:HTTP 経由でアクセスされるフィードに認証する" +
            "ために使われるパスワード。\r\n  </li><li>  http_headers:HTTP 経由でアクセスされたフィードにより要" +
            "求される他のHTTP ヘッダー。\r\n  </li><li> proxyhost:HTTP リクエストが送信されるプロキシのアドレス。\r" +
            "\n </li><li> proxyport:HTTP プロキシが起動しているTCP ポート。\r\n </li><li>proxyuser:HTTP プロキ" +
            "シへの認証に使われるユーザー名。\r\n </li><li>proxypassword:HTTP プロキシへの認証に使われるパスワード。" +
            "\r\n </li><li>proxyauthtype:プロキシから要求されるHTTP 認証タイプ。例えば \"basic\" もしくは \"digest" +
            "\"。\r\n </li><li>proxyssltype:プロキシサーバーへの接続時に使用するSSL タイプ。'AUTO またはALWAYS," +
            " NEVER, TUNNEL' が使用可能です。デフォルトはAUTOです。</li></ul>\r\n\r\n\r\r\n<h2>アトリビ" +
            "ュートの制御</h2>\r\r\n\r\n<ul><li>    _index:<a href=\"pg_RSBcall.rst\">mirorel" +
            ":call</a> によって現在反復されているアイテムのインデックス。\r\n  </li><li>    _op:呼び出され" +
            "ているオペレーションの名前。実行までオペレーション名が知られていない場合に役立ちます。\r\n  </li><li>" +
            "    _separator:マルチインプットアイテムを区切るための区切り。\r\n    </li></ul>" +
            "\r\n\r\n\r\n\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\nデフォルトアイテムをインプットと" +
            "してオペレーションを呼び出します：\r\n<br/><pre lang=\"xml\">&lt;mirorel:set attr=\"path\" " +
            "value=\"C:\\myfiles\"/&gt;\r\n&lt;mirorel:call op=\"fileListDir\"&gt;\r\n  &lt;mirorel:push/&gt;\r\n&" +
            "lt;/mirorel:call&gt;</pre>\r\n\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBfir" +
            "st.rst\">mirorel:first</a>:反復の一番はじめだけに実行されるエレメントを書く。</li><li><a href" +
            "=\"pg_RSBcatch.rst\">mirorel:catch</a>:呼び出し内でエラーをキャッチする。</li><li><a href" +
            "=\"pg_RSBcontinue.rst\">mirorel:continue</a>:次の反復に続く。</li></ul>\r\n</p>" +
            "\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;" +
            "\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>" +
            "\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      <" +
            "/div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/sy" +
            "ntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"" +
            "../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javas" +
            "cript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<scri" +
            "pt type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// These markers follow the closing script tags, so they sit at the very end of the response with
// nothing written between them. The help text itself lies entirely in the literal above.
PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
    }
    
    /// <summary>
    /// Returning this makes the page its own root keyword for callers working through IMirorelPage.
    /// </summary>
    public KeywordBase GetRootKeyWord()
    {
      return this;
    }
    
    /// <summary>
    /// The IMirorelPage entry point defers to the base Run rather than calling Exec directly.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx)
    {
      // Nothing is written here directly. Output for this entry point depends on what
      // KeywordBase.B does with this instance and ctx, so changes to the page text belong in Exec.
      KeywordBase.B(this, ctx);
    }
  }
}
