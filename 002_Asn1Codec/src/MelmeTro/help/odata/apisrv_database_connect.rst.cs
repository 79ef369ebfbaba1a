/*
 * Serves four fixed help pages as HTML, one sealed KeywordBase subclass per page, each also
 * implementing IMirorelPage. Every page follows the same path in Exec. It reads the value of
 * ContextHolder.J() and adds an X-Frame-Options: SAMEORIGIN header only when that value is
 * non-null and ctx.output.V.E() is at most 1. It then writes one literal HTML block followed by a
 * BEGIN and an END CONTENT marker through PrintTagHandler.WriteOutput. The pages share no state,
 * and the text they write is the same on every request; only the header decision varies.
 */
using System;
using Asn1Codec;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Security.Cryptography;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Management;
using System.Media;
using MelmeTro;
using System.Web;
namespace MelmeTro.help.odata
{
	/// <summary>
	/// Help page on connecting to data stores. The body lists the connection fields for MySQL, SQL
	/// Server, Oracle and SQLite, and sends readers to the Advanced page for stores such as XML
	/// that also need schema values. The class declares no fields of its own.
	/// </summary>
	internal sealed class pg_apisrvdbconnect_rst : KeywordBase, IMirorelPage
	{
		// Methods
		public pg_apisrvdbconnect_rst() : base(null, null, null, "*")
		{
		}

		/// <summary>
		/// Renders the page into the output carried by ctx in a fixed sequence: the optional header
		/// first, then the page body, then the BEGIN marker, then the END marker.
		/// </summary>
		protected internal override void Exec(RequestContext ctx)
		{
			// Nothing else in this method reads httpContext; it only feeds the header decision
			// below.
			WebContext httpContext = ContextHolder.J();
			// flag2 is true when the header is to be skipped. The || short-circuits, so
			// ctx.output.V.E() is evaluated only when httpContext is non-null. For example, E()
			// returning 0 or 1 leaves flag2 false and the header is added; returning 2 sets flag2
			// true and the header is skipped.
			bool flag2 = (((httpContext == null) || ctx.output.V.E() > 1));
			if (!flag2)
			{
				// The response is fetched only inside this branch, so a null httpContext never
				// reaches GetResponse.
				ResponseWriter response = httpContext.GetResponse();
				// SAMEORIGIN tells browsers to show this page inside a frame only when the framing
				// page has the same origin. This is the only header the method sets.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// Writes the whole page as one literal: stylesheet links, a two-column layout table
			// whose left column is empty, the Japanese help text, and script tags at the end.
			// Every href and src is relative, so it resolves against the URL this page is served
			// under; serving the page from another folder changes what the links point at.
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> データストアへの接続</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>配布後に、API Server 管理コンソールからデータストアへの接続を定義しましょう。API Server はリレーショナルデータベース、ファイルストア、他のAPI などのバックエンドサービスへの接続をサポートします。 \r\r\n<h2>データベースへの接続</h2>\r\r\n</p>\r\r\n\r\r\n<p>下記の手順に従って、データベースに接続します。 <ol><li>［設定］→［接続］をクリックして、［接続の追加］をクリックします。 </li><li>コネクションの名前を入力して、データベースタイプを選択します。 </li><li>認証の値および他の接続プロパティを入力します。</li></ol>\r\n\r\n\r\r\n<h2>MySQL</h2>\r\r\n \r\n<ul><li><b>Server</b>:接続しようとするサーバーのIP アドレス、もしくはドメイン名。</li><li><b>Port</b>:サーバーが起動しているポート名。</li><li><b>User</b>:データベースへの読み/書きのアクセス権を持つユーザーのユーザー名。</li><li><b>Password</b>:データベースへの読み/書きのアクセス権を持つユーザーのパスワード。</li><li><b>Database</b>:データベース名。</li><li><b>Other</b>:データベースへの接続に必要なその他のプロパティ。</li></ul>\r\n\r\r\n<h2>SQL Server</h2>\r\r\n \r\n<ul><li><b>Server</b>:SQL Server を起動しているコンピューターのネットワークアドレス名。</li><li><b>Port</b>:SQL Server が起動しているポート。</li><li><b>Use Windows Authentication</b>: Windows 認証を使用する場合にはこのオプションをtrue に設定。forms-base 認証を使用する場合にはこのオプションをfalse に設定。</li><li><b>User</b>:forms 認証を使う場合に、SQL Server との認証に使われるユーザー名。</li><li><b>Password</b>:forms 認証を使う場合に、SQL Server との認証に使われるパスワード。</li><li><b>Database</b>:SQL Server データベース名。 </li><li><b>Other</b>:データベースへの接続に必要なその他のプロパティ。</li></ul>\r\n\r\r\n<h2>Oracle</h2>\r\r\n \r\n<ul><li><b>Server</b>:Oracle データベースをホスティングしているサーバーのホスト名またはIP アドレス。</li><li><b>Port</b>:Oracle データベースをホスティングしているサーバーに接続する際のポート。</li><li><b>User</b>:Oracle データベースへの認証のためのユーザーID。</li><li><b>Password</b>:Oracle データベースへの認証のためのパスワード。</li><li><b>Service Name</b>: Oracle データベースのサービス名。</li><li><b>Other</b>:データベースへの接続に必要なその他のプロパティ。</li></ul>\r\n\r\r\n<h2>SQLite</h2>\r\r\n \r\n<ul><li><b>Database File</b>: データベースへのパス。既存のデータベースもしくは新しいデータベースへレプリケートできます。API Server はデータベースへアクセスする許可を持っている必要があります。</li></ul>\r\n\r\r\n<h2>他のデータストアへの接続</h2>\r\r\n</p>\r\r\n\r\r\n<p>XML のようなデータストアは認証の値に加えて、リソースとエレメントのXPath マッピングやヒエラルキー型のデータのノードなどの、追加の値を要求します。これらの値をリソースのスキーマにて入力することができます。 </p>\r\r\n\r\r\n<p>スキーマはシンプルなテキストファイルで定義されます。詳しくは、<a href=\"pg_rsbadv.rst\">Advanced</a> を参照してください。 \r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
			// The two markers are written after the body and back to back, so nothing appears
			// between them in the output.
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}

		/// <summary>
		/// Returns the page itself as its root keyword, so a caller working through IMirorelPage
		/// gets the same object whose Exec renders the page.
		/// </summary>
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}

		public void ExecMIROREL(RequestContext ctx)
		{
			// Passes this page and the request context to KeywordBase.B; the page adds no work of
			// its own before or after that call.
			KeywordBase.B(this, ctx);
		}
	}

	internal sealed partial class pg_apisrvexcustomschemas_rst : KeywordBase, IMirorelPage
	{
		// Methods
		public pg_apisrvexcustomschemas_rst() : base(null, null, null, "*")
		{
		}

		/// <summary>
		/// Renders the help page on common schema customizations: removing a column, changing its
		/// xs:type to one of six listed types, adding an alias to rename a column, renaming the
		/// resource file, and switching a resource's connection attribute. The header step and the
		/// write sequence are the same as on the data-store page.
		/// </summary>
		protected internal override void Exec(RequestContext ctx)
		{
			// As on the other pages, a null value here is enough to skip the header.
			WebContext httpContext = ContextHolder.J();
			// The test is strictly greater than 1, so with E() equal to 1 the header is still
			// added; only 2 and above skip it.
			bool flag2 = (((httpContext == null) || ctx.output.V.E() > 1));
			if (!flag2)
			{
				ResponseWriter response = httpContext.GetResponse();
				// Added before any page text is written by this method.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The XML examples inside are HTML-escaped (&lt; and &gt;) so they display as text
			// rather than being parsed as tags. Keep this escaping when editing them.
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> 一般的なカスタマイズ</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>あなたのデータソースのリソースは、シンプルかつ拡張が容易なテキストベースのスキーマで定義されています。このセクションでは、頻繁に使われる変更について説明します。スキーマを編集するには、［設定］-&gt;［リソース］をクリックし、変更を行いたいリソースの編集ボタンをクリックします。 </p>\r\r\n\r\r\n<p>\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>カラムの削除</h2>\r\r\n</p>\r\r\n\r\r\n<p><a href=\"pg_RSBinfo.rst\">mirorel:info</a> からattr 項目を削除することで、リソースからカラムを削除することができます。これにより、APIs では、このカラムはリストされなくなり、キャッシュではこのカラムは含まれなくなります。カラムの削除では、そのカラムのXML エレメント全体を削除する必要があります。\r\n  \r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>カラムのデータ型の変更</h2>\r\r\n</p>\r\r\n\r\r\n<p>カラムのデータ型を変更するには、<i>xs:type </i> 属性を以下のサポートされているデータ型のいずれかに変更します。\r\n\r\n<ul><li>string</li><li>datetime</li><li>boolean</li><li>int</li><li>long</li><li>double</li></ul> \r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>リソースカラム名の変更</h2>\r\r\n</p>\r\r\n\r\r\n<p>リソースカラムの名前を変更するには、新しいカラム名を含む\"alias\" という名前の属性を追加します。name 属性を変更することはできないことに注意してください。この値は、元となるデータソース内の正しいカラムへのマッピングを維持するために、API Server との整合性が必要です。\r\n\r\n</p>\r\r\n\r\r\n<p>以下の例は、Type カラムの名前をAPIsType に変更しています。\r\n\r\n<br/><pre lang=\"xml\">&lt;mirorel:info&gt;\r\n&lt;attr name=\"Type\" alias=\"APIsType\" xs:type=\"string\" columnsize=\"40\" readonly=\"True\" key=\"False\" /&gt;\r\n...\r\n&lt;/mirorel:info&gt; </pre>\r\n\r\n\r\r\n<h2>リソース名の変更</h2>\r\r\n</p>\r\r\n\r\r\n<p>リソース名を変更するには、アプリケーションのルートのapi サブフォルダ内にあるスキーマの.rsd ファイルの名前を変更します。<a href=\"pg_RSBinfo.rst\">mirorel:info</a> のタイトル属性は、元となるデータソースのテーブル名との整合性が必要です。\r\n\r\n\r\r\n<h2>データソース接続の変更</h2>\r\r\n </p>\r\r\n\r\r\n<p><a href=\"pg_RSBinfo.rst\">mirorel:info</a> における接続アトリビュートを使って、あらゆるリソースの接続の変更を行うことができます。これにより、Sandbox から運用インスタンスへのスイッチが簡単に行えます。 </p>\r\r\n\r\r\n<p>管理コンソールにおける接続の変更は、<a href=\"pg_RSBinfo.rst\">mirorel:info</a> の同じ接続を参照するすべてのリソースによって拾われます。\r\n<br/><pre lang=\"xml\">&lt;mirorel:info title=\"case\" description=\"Create, Update, Query, and Delete the SQLite Cars database.\" connection=\"SQLiteCars\"&gt;\r\n... \r\n&lt;/mirorel:info&gt;</pre>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
			// The markers come after the body, which already ends with its script tags, so they
			// are the last text this method writes.
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}

		public KeywordBase GetRootKeyWord()
		{
			// Like the other pages, returns itself rather than a separate root object.
			return this;
		}

		public void ExecMIROREL(RequestContext ctx)
		{
			// Same delegation as on the other pages, with this page as the argument.
			KeywordBase.B(this, ctx);
		}
	}

	internal sealed partial class pg_apisrvquery_rst : KeywordBase, IMirorelPage
	{
		// Methods
		public pg_apisrvquery_rst() : base(null, null, null, "*")
		{
		}

		/// <summary>
		/// Renders the help page on querying the API. It says where users, tokens and allowed IP
		/// addresses are managed, then shows a sample request and a sample JSON response inside pre
		/// blocks.
		/// </summary>
		protected internal override void Exec(RequestContext ctx)
		{
			WebContext httpContext = ContextHolder.J();
			// Same skip rule as above: a null context or E() above 1 means no header.
			bool flag2 = (((httpContext == null) || ctx.output.V.E() > 1));
			if (!flag2)
			{
				ResponseWriter response = httpContext.GetResponse();
				// Identical header value on all four pages, so framing behaviour is the same
				// across the help set.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The sample request and response are plain text inside the literal. They are not
			// produced by calling the server, so they stay the same when the API's real output
			// changes.
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> API へのクエリ</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>API のリソースを作成後、API を権限を持つユーザーおよびIP アドレスに対して公開できます。EvdeFen API Server は、auth トークンベースの認証、および主要な認証スキームをサポートします。ユーザーのauth トークン、および権限を管理するには、［設定］→［ユーザー］をクリックします。API Server にアクセスを認められたIP アドレスを定義するには、［設定］→［サーバー］をクリックします。 </p>\r\r\n\r\r\n<p>これで、ブラウザからAPIs にクエリができます。次に、サンプルクエリとレスポンスを示します： </p>\r\r\n\r\r\n<p><b>リクエスト</b>\r\n\r\n<br/><pre lang=\"\">http://localhost:8153/api.rsc/Cars</pre>\r\n\r\n<b>レスポンス</b>\r\n\r\n<br/><pre lang=\"\">{ \r\n  \"@odata.context\":\"http://MyServer:MyPort/api.rsc/$metadata#Cars\",\r\n  \"value\":\\[\r\n    { \"Id\": \"10001\", \"Model\": \"MyModel1\", \"Color\": \"MyColor1\" },\r\n    { \"Id\": \"10002\", \"Model2\": \"MyModel2\", \"Color2\": \"MyColor2\" },\r\n  \\]\r\n}</pre>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			// END follows BEGIN with no write in between, matching the other pages.
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}

		public KeywordBase GetRootKeyWord()
		{
			// Returns this page, keeping the IMirorelPage contract the same across all four
			// classes.
			return this;
		}

		public void ExecMIROREL(RequestContext ctx)
		{
			// Hands this page and ctx to KeywordBase.B unchanged.
			KeywordBase.B(this, ctx);
		}
	}

	internal sealed partial class pg_apiusers_rst : KeywordBase, IMirorelPage
	{
		// Methods
		public pg_apiusers_rst() : base(null, null, null, "*")
		{
		}

		/// <summary>
		/// Renders the help page on users. It covers token-based authentication and the fields of
		/// the add-user dialog: the name, the allowed HTTP methods mapped to SELECT, INSERT, UPDATE
		/// and DELETE, and hourly and concurrent request limits where 0 means unlimited. It ends
		/// with where user data is stored.
		/// </summary>
		protected internal override void Exec(RequestContext ctx)
		{
			WebContext httpContext = ContextHolder.J();
			// If httpContext is null, E() is never called and the page still renders, just without
			// the header.
			bool flag2 = (((httpContext == null) || ctx.output.V.E() > 1));
			if (!flag2)
			{
				ResponseWriter response = httpContext.GetResponse();
				// Set only on the branch where a response object was obtained.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// This literal links to the authentication and rate-limit pages by bare relative file
			// names, so those links resolve only when the pages are served from the same folder as
			// this one.
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> ユーザー</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>EvdeFen API Server では、ユーザーごとのAPI へのアクセスを管理するためにauth トークンベースの認証を使います。authtoken は、ユーザーがAPI に認証をするためのランダムに生成されたユニークな認識子です。auth トークンはユーザーの現在の権限を表します。 </p>\r\r\n\r\r\n<p>auth トークンは、主要な認証スキームを使って接続することを可能にします。HTTP ベース認証を使う例を示すと、ユーザーヘッダーにユーザー名を、そしてパスワードヘッダーにユーザーの対応するauth トークンを設定します。APIs への認証についての詳細は、<a href=\"pg_apiauthentication.rst\">認証</a>を参照してください。 \r\r\n<h2>ユーザーの追加</h2>\r\r\n</p>\r\r\n\r\r\n<p>ユーザーを追加するには、［設定］→［ユーザー］→［追加］をクリックします。ダイアログが表示されたら、以下の情報を入力します： <ul><li>名前：HTTP 認証で使われるユーザー名を入力します。 </li><li>権限：GET、POST、PUT/PATCH/MERGE、もしくはDELETE からユーザーがアクセスを認められているHTTP メソッドを選択します。これらは、SELECT、INSERT、UPDATE、およびDELETE にそれぞれ対応します。 </li><li>Max.リクエストこのユーザーの一時間毎の最大リクエスト数を入力します。0 の値は、そのユーザーの時間ごとのアクセス数が無制限となります。 </li><li>Max.コンカーレントリクエスト：同時に送信可能なリクエストの最大数を入力。0 の値は、そのユーザーの同時リクエスト数が無制限となります。</li></ul></p>\r\r\n\r\r\n<p>ユーザー固有の設定は、サーバー全体に対する<a href=\"pg_apilimits.rst\">レート制限</a> 設定に優先します。ユーザー固有の設定に、空白がある場合にはサーバーのデフォルト制限が適用されます。 \r\r\n<h2>ユーザーデータベースの接続設定</h2>\r\r\n</p>\r\r\n\r\r\n<p>EvdeFen API Server は、ユーザー情報をデフォルトでSQLite に保存します。ユーザー情報を保存するデータベースを自分で選択することもできます。組み込みサーバーを使っている場合には、Web コンフィギュレーションの接続文字列エレメントでキャッシュデータベースの接続文字列を指定します。それ以外の場合には、API Server をホストしているサーバーのドキュメントを参照してください。 \r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			// Last write of the page; nothing follows the END marker.
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}

		public KeywordBase GetRootKeyWord()
		{
			// Returns the page itself, as every page in this namespace does.
			return this;
		}

		public void ExecMIROREL(RequestContext ctx)
		{
			// Final step for the IMirorelPage entry point: delegates to KeywordBase.B with this
			// page and the request context.
			KeywordBase.B(this, ctx);
		}
	}
}
