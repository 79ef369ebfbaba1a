/*
 * Serves three static help pages as HTML: setting up TLS/SSL bindings for an IIS-hosted web
 * application, running the Java edition in a servlet container, and installing that edition under
 * JBoss. Each page class derives from KeywordBase and implements IMirorelPage. Its Exec method may
 * add an X-Frame-Options header, then writes one fixed HTML block and a begin and an end content
 * marker through PrintTagHandler.WriteOutput. ExecMIROREL hands the page itself to KeywordBase.B.
 * The classes share no state, and each also holds static helpers that forward to a platform or
 * library call.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;

namespace MelmeTro.help.odata {
	internal sealed partial class pg_serveriistls_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage  {

		/// <summary>
		/// The page takes no arguments of its own; everything it needs is fixed in the base
		/// constructor call.
		/// </summary>
		public pg_serveriistls_rst() : base(null, null, null, "*") {}

		/// <summary>
		/// Renders the whole IIS TLS/SSL page on every call; the output depends on the request
		/// context only through the header check below.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx) {
			Asn1Codec.WebContext RScriptContext = Asn1Codec.ContextHolder.J();
			// The header is added only when a web context is available and ctx.output.V.E() is at
			// most 1. For example, it is skipped when J() returns null or when E() returns 2. It
			// is set before any body text is written.
			if (RScriptContext != null && ctx.output.V.E() <= 1) {
				Asn1Codec.ResponseWriter RScriptHeader = RScriptContext.GetResponse();
				// SAMEORIGIN tells browsers to show this page inside a frame only when the framing
				// page has the same origin.
				RScriptHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The verbatim literal holds the full page layout: stylesheets, a two-column table,
			// the heading and step list, and the script includes. Doubled quotes inside it are
			// single quotes in the output.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"


<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shCore.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../../ui/common/css/help.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/tree.css"" />

<table border=""0"" cellpadding=""0"" cellspacing=""0"" id=""whlayout"">
  <tr id=""whcontent""> 
        <td height=""100%"" id=whleftcol width=""1%"" style=""min-width:290px;"">        
      <div id='whsizer' style='width:280px;'>
            
      </div>
    </td>
        
    <td > 
      <div id=whiframe>        
                <div id=""wrapper"">
          <div id=""content"">
            <h1 id=""default""> TLS/SSL 接続のホスト</h1>




<p>TLS/TSS は、取引先とあなたのビジネスクリティカル・ミッションクリティカルな通信の機密を保持するために使われます。この記事では、API Server がIIS のWeb アプリケーションとして実行されている場合に、TLS/SSL 接続をホストする方法を説明します。次の手順では、すでにお客様のサーバーにTLS/SSL を有効化させるための証明書を持っている前提となっています。 <ol><li>IIS マネージャーで、［接続］ペインでウェブサイトのノードをクリックし、［操作］ペインで［バインド］をクリックします。 </li><li>［追加］をクリックして""HTTP""を選択します。サーバー証明書を選択します。 </li><li>TLS/SSL を要求したい場合には、ウェブサイトのノードが選択されている状態で、ワークスペースで［SSL 設定アイコン］をダブルクリックします。［SSL が必要］を選択して、［操作］ペインで［適用］をクリックします。</li></ol> 
</p>




              </p>
              <table style=""width:450px;""><tbody><tr><td>&nbsp;</td></tr></tbody></table>
            </div>
          </div>
                  <table style=""width:450px;""><tr><td>&nbsp;</td></tr></table>
      </div>
    </td>
  </tr></table>

<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js""></script> 
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shCore.js""></script>
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js""></script>
<script type=""text/javascript"" src=""../lib/help.js""></script>
  






", false, false), ctx);
			// The begin and end markers come after the page body and are written in this order, so
			// each appears once per call.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
		}

		/// <summary>
		/// Returns the page object itself, so for the IMirorelPage interface the page is its own
		/// root keyword.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}

		/// <summary>
		/// Delegates to the static KeywordBase.B and passes this page as the keyword, so interface
		/// callers reach the same base handling.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
			Asn1Codec.KeywordBase.B(this, ctx);
		}



		/// <summary>
		/// Returns the URL-encoded text of the input bytes from HttpUtility.UrlEncode. For example,
		/// the bytes of "a b" become "a+b", because this encoder writes a space as a plus sign.
		/// </summary>
		internal static string EncodeBytes(byte[] input, char key1, char key2) {
			return System.Web.HttpUtility.UrlEncode(input);
		}

		/// <summary>
		/// Passes the handle and the info struct by reference to
		/// SSLSockFilter.QueryContextAttributes. It returns that call's int result, and the call
		/// fills info in place.
		/// </summary>
		internal static int QueryConnectionInfo<T0>(T0 handle, ref nsoftware.Sys.Internal.Public.SecPkgContext_ConnectionInfo info, int key1, char key2) where T0 : nsoftware.Sys.Internal.Public.SecHandle {
			return nsoftware.Sys.Internal.Public.SSLSockFilter.QueryContextAttributes(handle, ref info);
		}
	} // MelmeTro.help.odata.pg_serveriistls_rst


	internal sealed partial class pg_serverjavamft_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage  {

		/// <summary>
		/// Like the other pages, this one passes the same fixed arguments to KeywordBase and has no
		/// fields.
		/// </summary>
		public pg_serverjavamft_rst() : base(null, null, null, "*") {}

		/// <summary>
		/// Follows the same order as the IIS page: optional header, main HTML block, then the two
		/// content markers. Only the literal text differs.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx) {
			Asn1Codec.WebContext RScriptContext = Asn1Codec.ContextHolder.J();
			if (RScriptContext != null && ctx.output.V.E() <= 1) {
				Asn1Codec.ResponseWriter RScriptHeader = RScriptContext.GetResponse();
				RScriptHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The literal states that the Java edition ships as a WAR file for any servlet
			// container, and it suggests Tomcat to first-time users.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"


<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shCore.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../../ui/common/css/help.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/tree.css"" />

<table border=""0"" cellpadding=""0"" cellspacing=""0"" id=""whlayout"">
  <tr id=""whcontent""> 
        <td height=""100%"" id=whleftcol width=""1%"" style=""min-width:290px;"">        
      <div id='whsizer' style='width:280px;'>
            
      </div>
    </td>
        
    <td > 
      <div id=whiframe>        
                <div id=""wrapper"">
          <div id=""content"">
            <h1 id=""default""> Java 版</h1>




<p>EvdeFen API Server Web アプリケーションのJava エディションを、Tomcat、JBoss、WebLogic、WebSphere、またはJetty のような、あらゆるJava servlet container で実行することができます。Java インストールパッケージは、WAR ファイルを同梱しており、どんなJava Web サーバーにも配布ができます。 </p>

<p>もしJava サーバーの設定が初めてであれば、一般的にインストールと設定が容易なTomcat で始めることを推奨します。
</p>




              </p>
              <table style=""width:450px;""><tbody><tr><td>&nbsp;</td></tr></tbody></table>
            </div>
          </div>
                  <table style=""width:450px;""><tr><td>&nbsp;</td></tr></table>
      </div>
    </td>
  </tr></table>

<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js""></script> 
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shCore.js""></script>
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js""></script>
<script type=""text/javascript"" src=""../lib/help.js""></script>
  






", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
		}

		/// <summary>
		/// Makes the page its own root keyword, as with the other page classes.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}

		/// <summary>
		/// Calls the same KeywordBase.B entry point with this page.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
			Asn1Codec.KeywordBase.B(this, ctx);
		}



		/// <summary>
		/// Forwards the first three arguments and the struct reference to
		/// CertMgrLib.CryptExportPublicKeyInfo, which writes its output into info. The method
		/// returns nothing.
		/// </summary>
		internal static void ExportPublicKeyInfo(int first, nint pointer, int second, ref nsoftware.Sys.Internal.Public.CERT_PUBLIC_KEY_INFO info, short key1, short key2) {
			nsoftware.Sys.Internal.Public.CertMgrLib.CryptExportPublicKeyInfo(first, pointer, second, ref info);
		}

	} // MelmeTro.help.odata.pg_serverjavamft_rst


	internal sealed partial class pg_serverjbossmft_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage  {

		public pg_serverjbossmft_rst() : base(null, null, null, "*") {}

		/// <summary>
		/// Uses the same header condition and write sequence as the other two pages.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx) {
			Asn1Codec.WebContext RScriptContext = Asn1Codec.ContextHolder.J();
			if (RScriptContext != null && ctx.output.V.E() <= 1) {
				Asn1Codec.ResponseWriter RScriptHeader = RScriptContext.GetResponse();
				RScriptHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The literal covers three steps: deploying the WAR by copying or through the admin
			// console, granting the admin role to JBoss users, and giving the container's process
			// user read and write access to the data directory.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"


<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shCore.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../../ui/common/css/help.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/tree.css"" />

<table border=""0"" cellpadding=""0"" cellspacing=""0"" id=""whlayout"">
  <tr id=""whcontent""> 
        <td height=""100%"" id=whleftcol width=""1%"" style=""min-width:290px;"">        
      <div id='whsizer' style='width:280px;'>
            
      </div>
    </td>
        
    <td > 
      <div id=whiframe>        
                <div id=""wrapper"">
          <div id=""content"">
            <h1 id=""default""> JBoss での設定</h1>




<p>次の手順で、JBoss にWeb アプリケーションをインストールできます。 
<h2>WAR の配布</h2>
</p>

<p>.war をJBoss に配布するにはいくつか方法があります。 <ul><li>JBOSS_HOME/standalone/deployments サブフォルダに.war をコピーすることができます。</li><li>JBoss の管理コンソールを使って.war をインストールすることもできます。</li></ul>




<h2>JBoss ユーザーにアクセスを許可する</h2>
</p>

<p>JBoss ユーザーにAPI Server へのアクセスを許容するためには、""evdefen_admin"" ロールをアサインします。JBoss のデフォルトのユーザレルムを使用している場合は、JBoss サーバーに同梱されているadd-user.bat ファイルを編集することで、このロールを追加することができます。 
<h2>データディレクトリ権限の設定</h2>
</p>

<p>Java servlet container を実行するプロセスのユーザーに、データディレクトリへの読み/書きのアクセス権限を許可： <ul><li>Windows:C:\ProgramData\EvdeFen\apiserver\ </li><li>Unix or Mac OS X: ~/evdefen/apiserver/</li></ul> サーバーを再起動して、API Server にログインします。 
</p>




              </p>
              <table style=""width:450px;""><tbody><tr><td>&nbsp;</td></tr></tbody></table>
            </div>
          </div>
                  <table style=""width:450px;""><tr><td>&nbsp;</td></tr></table>
      </div>
    </td>
  </tr></table>

<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js""></script> 
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shCore.js""></script>
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js""></script>
<script type=""text/javascript"" src=""../lib/help.js""></script>
  






", false, false), ctx);
			// The markers are written after the main block, as on the other pages.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
		}

		/// <summary>
		/// Returns this page as its root keyword.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}

		/// <summary>
		/// Hands this page to KeywordBase.B.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
			Asn1Codec.KeywordBase.B(this, ctx);
		}



		/// <summary>
		/// Returns the certificate's FriendlyName property as it is. The generic constraint means
		/// only X509Certificate2 or a subclass can be passed.
		/// </summary>
		internal static string GetCertificateFriendlyName<T0>(T0 certificate, int key1, int key2) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate2 {
			return certificate.FriendlyName;
		}

		/// <summary>
		/// Casts value to string through object, so any T0 other than string throws
		/// InvalidCastException. Convert.ToUInt32 accepts fromBase 2, 8, 10 or 16 and throws on
		/// other bases. For example, "ff" with base 16 gives 255, and a null string gives 0.
		/// </summary>
		internal static uint ParseUInt32<T0>(T0 value, int fromBase, int key1, short key2) where T0 : class {
			return System.Convert.ToUInt32((string)(object)value, fromBase);
		}
	} // MelmeTro.help.odata.pg_serverjbossmft_rst




}
