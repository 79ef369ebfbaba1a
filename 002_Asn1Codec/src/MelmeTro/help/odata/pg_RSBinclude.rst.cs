/*
 * Four sealed help-page classes each render one fixed Japanese-language HTML reference page for a
 * script keyword: include, info, last or map. Every Exec runs the same three steps in order. First
 * it may add an X-Frame-Options: SAMEORIGIN header to the current web response. Then it writes the
 * whole page body as one string literal through PrintTagHandler.WriteOutput, and finally it writes
 * two marker strings. The classes keep no state of their own: GetRootKeyWord returns the instance
 * itself, and ExecMIROREL passes that instance and the request context to KeywordBase.B.
 */
using System;

namespace MelmeTro.help.odata 
{
  using MelmeTro;
  using Asn1Codec;

  /// <summary>
  /// Help page for the include keyword. Implementing IMirorelPage lets callers get the root keyword
  /// and run the page through ExecMIROREL without knowing the concrete class.
  /// </summary>
  sealed class pg_RSBinclude_rst : KeywordBase, IMirorelPage
  {
    /// <summary>
    /// Passes three nulls and "*" to KeywordBase and does nothing else, so all setup comes from the
    /// base constructor; the other three pages use the same arguments.
    /// </summary>
    public pg_RSBinclude_rst() : base(null, null, null, "*") {}
    /// <summary>
    /// The unnumbered block first reads the execution context from ContextHolder. The header is
    /// added only when that context is non-null and ctx.output.V.E() returns 1 or less. Because
    /// &amp;&amp; short-circuits, E() is never called when the context is null, and _r2 stays null.
    /// For example, if E() returns 2, no header is set and the page text is still written. The
    /// header is set before any body text, since HTTP headers come before the body.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {

      { WebContext _e2 = ContextHolder.GetExecContext(); ResponseWriter _r2 = _e2 != null && ctx.output.V.E() <= 1 ? _e2.GetResponse() : null; if (_r2 != null) _r2.AddHeader("X-Frame-Options", "SAMEORIGIN"); }
      // The literal holds the whole page. It links four stylesheets by relative path, then builds
      // a two-column layout table with an empty left column (280px sizer, 290px minimum width).
      // The right column holds the heading, the parameter list and a sample, and four script tags
      // close the page. The XML samples are escaped with &lt; and &gt; so a browser shows them as
      // text instead of parsing them as tags. A C# "\\[" in the literal becomes "\[" in the
      // output.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:include</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBinclude.rst\">mirorel:include</a> キーワードは、他のファイルからのRSBScript を含むことに使われます。他のプログラミング言語においてtraditional が含まれているように、<a href=\"pg_RSBinclude.rst\">mirorel:include</a> はファイルパラメータで指定されるファイルの内容にリプレースされます。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>file | document:ファイル名が含まれるようになります。 </li><li>language:ファイルの書かれている言語。\r\n  </li></ul>\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>重複なしにそれぞれのスクリプトのアトリビュート（会社名、著作権）をインポートする：\r\n<br/><pre lang=\"xml\">&lt;mirorel:include file=\"globals.mirorel\"/&gt; \r\n\\[companyname\\] \r\n\\[copyright\\] \r\n&lt;mirorel:call ...&gt;</pre>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx) ;
      // Both marker strings are written after the body, in separate WriteOutput calls with the
      // same two false flags. Nothing is written between them, so the markers are adjacent in the
      // output.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx) ;
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx) ;
    }

    /// <summary>
    /// Returns the page itself, so the page is its own root keyword and no separate parent object
    /// exists.
    /// </summary>
    public KeywordBase GetRootKeyWord()
    {
      return this;
    }

    /// <summary>
    /// Passes this instance and the request context to the static KeywordBase.B. The method adds no
    /// logic of its own, so any change to how a page runs belongs in B or in Exec.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx)
    {
      KeywordBase.B(this, ctx);
    }

    internal sealed class RenderState
    {
      internal FormatParser Source;
      internal FormatParser Target;
      internal ObjectStack2 Formatter;
      internal string Label;
      internal FeedElement Options;
      internal string Text;
      internal bool IsEnabled;
      internal ContextAction Mode;

      internal RenderState()
      {
      }
    }
  }

  /// <summary>
  /// Help page for the info keyword. It has the same constructor, header step, marker writes and
  /// IMirorelPage members as the include page; only the body literal differs.
  /// </summary>
  sealed class pg_RSBinfo_rst : KeywordBase, IMirorelPage
  {
    /// <summary>
    /// Uses the same base arguments as the other pages: three nulls and "*".
    /// </summary>
    public pg_RSBinfo_rst() : base(null, null, null, "*") {}
    /// <summary>
    /// The header condition is repeated inline in each class rather than shared, so a change to the
    /// rule, such as the E() threshold of 1, must be made in all four Exec methods.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {

      { WebContext _e2 = ContextHolder.GetExecContext(); ResponseWriter _r2 = _e2 != null && ctx.output.V.E() <= 1 ? _e2.GetResponse() : null; if (_r2 != null) _r2.AddHeader("X-Frame-Options", "SAMEORIGIN"); }
      // This body covers resource parameters, the attr, input and output elements with their
      // attributes, and a sample with six attr rows of types int, string, double and datetime. The
      // layout markup, stylesheet links and script tags are copied verbatim in each literal, so a
      // change to the shared frame must be made in all four strings.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:info</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBinfo.rst\">mirorel:info</a> キーワードは、スクリプトのメタデータを説明するために使われます。この情報は、API Server でユーザーインプットベーシックなエラーチェックおよびデフォルト値の設定に使われます。<a href=\"pg_RSBinfo.rst\">mirorel:info</a> キーワードには、次のような情報が含まれます。\r\n<ul><li>カラム定義</li><li>スクリプトが受け入れるインプットパラメータ</li><li>スクリプトが生成するアウトプット</li></ul>\r\n\r\n\r\n\r\n\r\r\n<h2>Resource パラメータ</h2>\r\r\n</p>\r\r\n\r\r\n<p>次のパラメータはresource 自体を定義します：\r\n  <ul><li>      desc\\[ription\\]:resourceの説明。もし説明がない場合には、スクリプトの名前が使われます。\r\n    </li><li>      title:スクリプトのタイトル。もしタイトルがない場合には、スクリプトの名前が使われます。\r\n    </li><li>      connection:元となるデータソースの接続名。\r\n    </li><li>methods:スクリプトに対して実行できるHTTP メソッド。SELECT、INSERT、UPDATE、およびDELETE はHTTP GET、POST、PUT/PATCH/MERGE、およびDELETE にそれぞれ対応します。\r\n    </li><li>      url:スクリプトauther のURL。\r\n    </li><li>     keywords:スクリプトを説明するキーワード。\r\n  </li></ul>\r\n\r\n\r\r\n<h2>インプット、アウトプット、およびカラム パラメータ</h2>\r\r\n</p>\r\r\n\r\r\n<p><a href=\"pg_RSBinfo.rst\">mirorel:info</a> キーワードは、スクリプトインプット、およびアウトプットに加えて、カラムを定義するスコープに含まれる追加パラメータを持ちます。これらのパラメータはRSBScript キーワードではなく、<a href=\"pg_RSBinfo.rst\">mirorel:info</a> の追加情報であることに注意してください。\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h3>attr</h3>\r\r\n\r\n\r\nattr パラメータは、resource カラムを説明し、最低でもname およびdata type の二つのアトリビュートを含みます。name はアルファベット文字列でなければなりません。 </p>\r\r\n\r\r\n<p>他のオプションアトリビュートは、カラムについてより多くの情報を提供し、API Server がさまざまなツールにおいてこれらのカラムを正しく表示することを実現します。 \r\n<br/><pre lang=\"xml\">&lt;attr \r\n  name=\"Name\"\r\n  xs:type=\"string\"\r\n  other:xPath=\"name/full\"\r\n  readonly=\"true\"    \r\n  columnsize=\"100\"\r\n  desc=\"The name of the person.\" \r\n/&gt; \r\n\r\n</pre>\r\n<ul><li>name:カラムの名前を定義するアルファベット文字列。 \r\n  </li><li>xs:type:カラムのデータ型。String、int、double、datetime、およびboolean 型がサポートされています。</li><li>other:'other:' で始まるアトリビュートで追加の情報を提供します。これらの other プロパティは、処理に固有とすることができます。例えば、other:xPath はXPath をローカル、もしくはリモートリソースのノードに指定します。XPath はRepeatElement に相対的とすることができます。 \r\n  </li><li>desc\\[ription\\]:カラムの短い説明。\r\n  </li><li>key:カラムがresource の主キーの一部であるかどうか。</li><li>readonly:カラムが更新できるかどうか。'TRUE またはFALSE' が使用可能です。</li><li>req\\[uired\\]:挿入において、カラムが指定される必要があるかどうか。'TRUE またはFALSE' が使用可能です。\r\n  </li><li>def\\[ault\\]:指定がない場合のカラムのデフォルト値。\r\n  </li><li>values:カンマ区切りのカラムの有効な値。指定されている場合、指定されたカラム値が許容された値のどれかと合致しない場合には、エンジンはエラーを出します。</li><li>reference\\[s\\]:別のresource の主キーの外部キー。外部キーは、次のシンタックスで指定できます。 <i>resource</i>.<i>key</i>.例：\"Employees.EmployeeId\".\r\n  </li><li>columnsize:文字列の最大文字数、もしくは数値カラムの桁精度。数値カラムの桁制度とは、桁数です。</li><li>scale | decimaldigits:小数点以下のスケール。小数点以下のスケールとは、小数点の右側の桁数です。</li><li>isnullable:カラムがnull 値を受け入れるかどうか。これは、null 値を送受信することを阻害することではありません。\r\n  </li></ul>\r\n\r\r\n<h3>input</h3>\r\r\n\r\n\r\nインプットパラメータは、スクリプトへのインプットを説明するために使われます。 </p>\r\r\n\r\r\n<p>インプットエレメントは、resources、およびactions の双方のスキーマに使うことができます。 </p>\r\r\n\r\r\n<p>パラメータのアトリビュートは、ユーザーに対してインプットの追加情報を提供し、エンジンが基礎チェックを行うことを許可します。 </p>\r\r\n\r\r\n<p>action スキーマでは、一つもしくは複数のエレメントがaction のインプットを説明するために使われます。resource スキーマでは、インプットエレメントは、WHERE 句でのみ使うことできる、疑似カラムを定義します。 </p>\r\r\n\r\r\n<p>XML データソースでは、疑似カラムはXPath を含むことができません。\r\n<br/><pre lang=\"xml\">&lt;input\r\n  name=\"name\"\r\n  desc=\"Example of an input parameter\"\r\n  default=\"defValue\"\r\n  req=\"true\"\r\n  values=\"value1, value2, value3\"\r\n  xs:type=\"string\" \r\n/&gt;</pre>\r\n<ul><li>name:インプット名。英数字で、以下を追加で含むことができる：\"#\" はインプットが複数の値を持つことができることを意味し、\"myprefix:*\" は同一の接頭辞や値を含むインプットのセットを意味し、\"*\" は、任意のインプットパラメータを意味します。\r\n  </li><li>desc\\[ription\\]:インプットの短い説明。\r\n  </li><li>xs:type:インプットのデータ型。String、int、double、datetime、およびboolean 型がサポートされています。\r\n  </li><li>def\\[ault\\]:スクリプトコールでインプット値が提供されていない場合に使われるデフォルト値。</li><li>key:インプットが主キーかどうか。\r\n  </li><li>req\\[uired\\]:インプットが必要かどうか。要求されたインプットが提供されず、デフォルト値が定義されていない場合にはエンジンはエラーを出します。'TRUE またはFALSE' が使用可能です。</li><li>values:カンマ区切りのインプットの有効な値。指定されている場合、指定されたインプットが許容された値のどれかと合致しない場合には、エンジンはエラーを出します。</li><li>alias:インプットのエイリアス。\r\n  </li><li>other:'other:' で始まるアトリビュートで追加の情報を提供します。これらの other プロパティは、処理に固有とすることができます。</li></ul>\r\n\r\n\r\r\n<h3>output</h3>\r\r\n</p>\r\r\n\r\r\n<p>オペレーションのアウトプットを説明するアウトプットパラメータ。ただし、これらはAPI Server には無視されます。よって、オペレーションのアウトプットは、情報ブロックでの定義から独立しています。\r\n<br/><pre lang=\"xml\">&lt;output  name=\"Id\" \r\n         desc=\"The unique identifier of the record.\"\r\n         xs:type=\"string\"\r\n         other:xPath=\"content/properties/Id\" \r\n/&gt;</pre>\r\n<ul><li>name:アウトプットの名前で、\"myprefix:*\" はどいういつの接頭辞や値を含むインプットのセットを意味し、\"*\" は、任意のアウトプットパラメータを意味します。</li><li>xs:type:アウトプットのデータ型。String、int、double、datetime、およびboolean 型がサポートされています。 </li><li>desc\\[ription\\]:アウトプットの短い説明。</li><li>columnsize:文字列の最大文字数、もしくは数値アウトプットの桁精度。カラムの桁制度とは、桁数です。</li><li>other:'other:' で始まるアトリビュートでアウトプットについて追加の情報を提供します。例えば、other:xPath はXPath をローカル、もしくはリモートリソースのノードに指定します。XPath はRepeatElement に相対的とすることができます。</li></ul>\r\n\r\r\n<h2>サンプル</h2>\r\r\n\r\n\r\n\r\n以下は、異なるデータ型のカラムを含むデータベーステーブルを表すリソースのメタデータについて説明します：\r\n<br/><pre lang=\"xml\">&lt;mirorel:info title=\"NorthwindOData\" desc=\"Parse an XML document (NorthwindOdata.xml) into rows.\"&gt;\r\n  &lt;attr name=\"ID\"           xs:type=\"int\" key=\"true\" other:xPath=\"content/properties/ID\" /&gt;\r\n  &lt;attr name=\"EmployeeID\"   xs:type=\"int\"            other:xPath=\"content/properties/EmployeeID\" /&gt;\r\n  &lt;attr name=\"Name\"         xs:type=\"string\"         other:xPath=\"content/properties/Name\" /&gt;\r\n  &lt;attr name=\"TotalExpense\" xs:type=\"double\"         other:xPath=\"content/properties/TotalExpense\" /&gt;\r\n  &lt;attr name=\"HireDate\"     xs:type=\"datetime\"       other:xPath=\"content/properties/HireDate\" /&gt;\r\n  &lt;attr name=\"Salary\"       xs:type=\"int\"            other:xPath=\"content/properties/Salary\" /&gt;\r\n&lt;/mirorel:info&gt; </pre></p>\r\r\n\r\r\n<p>\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBscript.rst\">mirorel:script</a>:スクリプトブロックの作成。</li><li><a href=\"pg_RSBcall.rst\">mirorel:call</a>:スクリプトおよびオペレーションの呼び出し。</li><li><a href=\"pg_RSBset.rst\">mirorel:set</a>:アイテムでアトリビュートを設定。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx) ;
      // Same marker pair as the other pages, written after the body and in this order.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx) ;
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx) ;
    }

    /// <summary>
    /// Returns the instance itself as the root keyword, the same as the other pages.
    /// </summary>
    public KeywordBase GetRootKeyWord()
    {
      return this;
    }

    /// <summary>
    /// Forwards this page and the context to KeywordBase.B without adding anything.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx)
    {
      KeywordBase.B(this, ctx);
    }

  
  }

  /// <summary>
  /// Help page for the last keyword. Its structure matches the other three classes, and only the
  /// body text differs.
  /// </summary>
  sealed class pg_RSBlast_rst : KeywordBase, IMirorelPage
  {
    /// <summary>
    /// Same base constructor call as the other pages: three nulls and "*".
    /// </summary>
    public pg_RSBlast_rst() : base(null, null, null, "*") {}
    /// <summary>
    /// Adds the frame header under the same context and E() condition, then writes the body and the
    /// two markers in that fixed order.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {

      { WebContext _e2 = ContextHolder.GetExecContext(); ResponseWriter _r2 = _e2 != null && ctx.output.V.E() <= 1 ? _e2.GetResponse() : null; if (_r2 != null) _r2.AddHeader("X-Frame-Options", "SAMEORIGIN"); }
      // This body explains when the last keyword's block runs. Its sample nests call, first, enum
      // and last to build an HTML table. The placeholders \\[_attr\\] and \\[_value\\] come out as
      // \[_attr\] and \[_value\], so the brackets keep a backslash in the page text.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:last</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBlast.rst\">mirorel:last</a> キーワードのスコープ内のRSBScript キーワードは、最後のアイテムの出現後のみ、かつアイテムが<a href=\"pg_RSBcall.rst\">mirorel:call</a>、もしくは<a href=\"pg_RSBenum.rst\">mirorel:enum</a> で返された場合のみ、実行されます。</p>\r\r\n\r\r\n<p><a href=\"pg_RSBlast.rst\">mirorel:last</a> 構文は、最後のアイテムが処理された後に実行されます。これはフィードの最後のアイテムとのアクセスを保持します。スコープにアイテムがない場合、<a href=\"pg_RSBfirst.rst\">mirorel:first</a>、および<a href=\"pg_RSBlast.rst\">mirorel:last</a> はどちらも実行されません。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>それぞれのアイテムが行として表示されているHTML テーブルを作成する：\r\n<br/><pre lang=\"xml\">&lt;mirorel:call op=\"listCustomers\"&gt;\r\n  &lt;mirorel:first&gt;\r\n    &lt;table&gt;\r\n    &lt;thead&gt;\r\n      &lt;mirorel:enum item=\"customer\"&gt;\r\n        &lt;td&gt;\\[_attr\\]&lt;/td&gt;\r\n      &lt;/mirorel:enum&gt;\r\n    &lt;/thead&gt;\r\n  &lt;/mirorel:first&gt;\r\n  &lt;tr&gt;\r\n    &lt;mirorel:enum item=\"customer\"&gt;\r\n      &lt;td&gt;\\[_value\\]&lt;/td&gt;\r\n    &lt;/mirorel:enum&gt;\r\n  &lt;/tr&gt;\r\n  &lt;mirorel:last&gt;\r\n    &lt;/table&gt;\r\n  &lt;/mirorel:last&gt;\r\n&lt;/mirorel:call&gt;</pre>\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBfirst.rst\">mirorel:first</a>:反復の最初のみコードブロックを実行する。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx) ;
      // Marker strings follow the body, so they appear after the closing script tags in the
      // output.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx) ;
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx) ;
    }

    /// <summary>
    /// Returns the instance itself, so the page acts as its own root keyword.
    /// </summary>
    public KeywordBase GetRootKeyWord()
    {
      return this;
    }

    /// <summary>
    /// Forwards to KeywordBase.B with this instance and the request context.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx)
    {
      KeywordBase.B(this, ctx);
    }

  
  }

  /// <summary>
  /// Help page for the map keyword. Like the others, it is a fixed page whose only per-class
  /// content is the body literal.
  /// </summary>
  sealed class pg_RSBmap_rst : KeywordBase, IMirorelPage
  {
    /// <summary>
    /// Same base constructor arguments as the other pages: three nulls and "*".
    /// </summary>
    public pg_RSBmap_rst() : base(null, null, null, "*") {}
    /// <summary>
    /// The header step is the same inline block as in the other classes. If the execution context
    /// is null, the page is still written, just without the header.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {

      { WebContext _e2 = ContextHolder.GetExecContext(); ResponseWriter _r2 = _e2 != null && ctx.output.V.E() <= 1 ? _e2.GetResponse() : null; if (_r2 != null) _r2.AddHeader("X-Frame-Options", "SAMEORIGIN"); }
      // This body documents the to, from and map parameters. Its samples map attr1 and attr2 from
      // var1 and var2, map "customer:* = soap:*", and map "* = *". Each sample appears as escaped
      // text inside pre blocks.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:map</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBmap.rst\">mirorel:map</a> キーワードは、あるアイテムのアトリビュートを別のアイテムのアトリビュートにマップするために使われます。アトリビュートは、あるアイテムから参照され、マップ文字列で指定された新しい名前で別のアイテムに書かれます。<a href=\"pg_RSBmap.rst\">mirorel:map</a> キーワードは、destination アイテムを削除しません：これは、単に新しいアトリビュートを追加するだけです。もしくは、destination アイテムにアトリビュートが存在する場合には、それは上書きされ、他のアトリビュートはそのまま残ります。 </p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>to:アトリビュートが書き込まれるアイテムの名前。</li><li>from:アトリビュートが読まれるアイテムの名前。</li><li>map:destination アイテムの中でアトリビュート名を指定するアトリビュート名のリスト、そしてソースアイテムのアトリビュート名。例えば、次のシンタックスを使って、ある接頭辞のアトリビュートを別の接頭辞にマップすることができます。\r\n<br/><pre lang=\"\">customer:* = soap:*</pre>\r\n有効なアトリビュート名ではない文字は無視され、名前の終わりの境界を示します。 </li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\n<ul><li>このキーワードはコントロールアトリビュートを持ちません。</li></ul>\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>3個のアトリビュートをマップ：マップは、\"to\" アトリビュート名と、それに続く\"from\" アトリビュート名です。 \r\n<br/><pre lang=\"xml\">&lt;mirorel:set item=\"item1\" attr=\"var1\" value=\"x\"/&gt;\r\n&lt;mirorel:set item=\"item1\" attr=\"var2\" value=\"y\"/&gt;\r\n&lt;mirorel:set item=\"item2\" attr=\"attr1\" value=\"z\"/&gt;\r\n&lt;mirorel:map to=\"item2\" from=\"item1\" map=\"attr1=var1, attr2=var2\"/&gt;</pre>\r\nこのサンプルでは、item1 のvar1 およびvar2 アトリビュートは、item2 のattr1 、attr2、アトリビュートにそれぞれマップされます。item2 でvalue z に設定されているattr1 アトリビュートは、item1 のvar1 の値x に上書きされます。item2 に存在しないattr2 アトリビュートは、新たに作成され、item1 のvar2 の値y に設定されます。</p>\r\r\n\r\r\n<p>ある接頭辞のアイテムからの複数のアトリビュートを別の接頭辞のアイテムにマップすることができます。API Server 接頭辞（例えば soap:*）からビジネスドメインの接頭辞（例えば customer:*）に接頭辞を変更する際に便利です。次の例は、soapout アイテムのすべてのsoap:* アトリビュートからcustomer アイテムのcustomer:* 接頭辞を持つアトリビュートへのマッピングを作成します。 \r\n<br/><pre lang=\"xml\">&lt;mirorel:map from=\"soapout\" to=\"customer\" map=\"customer:* = soap:*\"/&gt;</pre>\r\nすべてのアイテムから別のアイテムにすべてのアトリビュートをコピーする：\r\n<br/><pre lang=\"xml\">&lt;mirorel:map from=\"copyfrom\" to=\"copyto\" map=\"* = *\"/&gt;</pre>\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBset.rst\">mirorel:set</a>:アイテムのアトリビュートを設定する。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx) ;
      // Writes the same marker pair after the body as every other page.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx) ;
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx) ;
    }

    /// <summary>
    /// Returns the instance itself as the root keyword.
    /// </summary>
    public KeywordBase GetRootKeyWord()
    {
      return this;
    }

    /// <summary>
    /// Forwards this page and the context to KeywordBase.B; the method adds nothing of its own.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx)
    {
      KeywordBase.B(this, ctx);
    }
  }
}
