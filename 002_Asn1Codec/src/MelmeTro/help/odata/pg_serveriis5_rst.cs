/*
 * Renders a fixed Japanese setup guide for hosting the server under IIS 5 on Windows XP; it is a
 * setup guide, not a keyword reference, but is built like the keyword help pages. The guide covers
 * creating a virtual directory under the default web site and mapping the .rst and .mirorel
 * extensions to the ASP.NET ISAPI handler. It also covers keeping the application pool alive with
 * a script that sends repeated requests, and checking the result. Exec sets the framing header
 * conditionally, then writes the HTML followed by the content markers.
 */
using Asn1Codec;

namespace MelmeTro.help.odata {
  
  /// <summary>
  /// Derives from KeywordBase and implements IMirorelPage, so the guide is run through the same
  /// Exec, GetRootKeyWord and ExecMIROREL members as a keyword page.
  /// </summary>
  sealed class pg_serveriis5_rst : KeywordBase, IMirorelPage {
    
    /// <summary>
    /// Same base arguments as the keyword help pages: three nulls and "*".
    /// </summary>
    public pg_serveriis5_rst() : base(null, null, null, "*") {}
    
    protected override internal void Exec(RequestContext ctx) {
      WebContext webContext = ContextHolder.GetWebContext();
      ResponseWriter response;
      // The header is skipped if there is no web context or if ctx.output.V.E() is above 1. The
      // guide is written in both cases.
      if (webContext != null && ctx.output.V.E() <= 1) {
        response = webContext.GetResponse();
        // SAMEORIGIN lets only pages from the same origin frame this response.
        response.AddHeader("X-Frame-Options", "SAMEORIGIN");      
      }
      // The guide's text explains that this IIS version cannot be set to keep the application
      // always running, which is why it includes the keep-alive section. Its extension-mapping
      // step names ASP.NET 2.0 as the minimum and says to use the Framework64 folder on 64-bit
      // systems.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"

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
            <h1 id=""default""> IIS 5</h1>






<p>このセクションでは、API Server をIIS 5 （Windows XP）で設定する方法を説明します。 </p>

<p>
<h2>仮想ディレクトリの作成</h2>
</p>

<p>ウェブサイトでAPI Server をホストこのチュートリアルでは、デフォルトウェブサイトを使用します。 <ol><li>IIS マネージャーで、［接続］パネルで、コンソールルート→［ローカルコンピューター］→［Default Web Site］に進みます。 </li><li>［Default Web Site］を右クリックして、仮想ディレクトリの追加をクリックします。仮想ディレクトリ追加ウィザードが開きます。以下の必須項目の値を入力します。 <p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=""white-space:nowrap"">エイリアス</td><td>アプリケーション名。例、""evdefen"" </td></tr><tr><td style=""white-space:nowrap"">ディレクトリ</td><td>API Server のwww ディレクトリは、インストールディレクトリに位置します。このディレクトリのデフォルトの位置は、C:\Program Files\EvdeFen\EvdeFen API Server\www です。 </td></tr><tr><td style=""white-space:nowrap"">アクセス認証</td><td>次の認証を入力します： <ul><li>Read </li><li>Run </li><li>Execute
        </li></ul>
    </td></tr></table></center><p /></li></ol>

<h2>ファイル型をIIS に合わせる</h2>
</p>

<p>API Server で使われるASP.NET が実行できるファイル型をアサインします。 <ol><li>もし、ASP.NET のどのバージョンを使っているかが不明な場合には、API Server の仮想ディレクトリを右クリックして、［プロパティ］→［ASP.NET］をクリックしてください。EvdeFen API Server はASP.NET version 2.0 以上が必要です。 </li><li>API Server の仮想ディレクトリをクリックして、［プロパティ］→［仮想ディレクトリ］→［設定］をクリックします。 </li><li>アプリケーション拡張マッピング.rst と.mirorel を追加して、これらのファイルを実行するパスを指定します。ご利用のASP.NET バージョンのパスに調整します。バージョン2.0 の一般的なパスは、C:\WINDOWS\Microsoft.NET\Framework\v2.0\aspnet_isapi.dll です。もしシステムが64-bit CPU で動いている場合には、Framework64 フォルダにFramework を変えてください。
  </li></ol>

<h2>アプリケーションプロセスのアンローディングの防止</h2>
</p>

<p>IIS は、アイドルタイムアウト超過、アプリケーションプールのリソース使用が高すぎる場合など、Web アプリケーションをいくつかの理由でシャットダウンすることがあります。これにより、バックグラウンドタスクを止めてしまうことがあります。 </p>

<p>このバージョンのIIS はWeb アプリケーションを常時実行しておく設定をサポートしていません。アプリケーションプールが常時実行していて、バックグラウンドタスクが発生できる状態を保つことを保証するためには、繰り返しアプリケーションにHTTP リクエストを発行するスクリプトを設定しなければなりません。 
<h2>設定の確認</h2>
</p>

<p>これで、http://localhost/evdefen を開くことができます。エラーが出ている場合には、<a href=""pg_iistrouble.rst"">トラブルシューティング</a> を参照してください。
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
      // The begin and end markers follow the body, with nothing written between them.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
    }
    
    /// <summary>
    /// Returns this instance, so the guide is its own root keyword.
    /// </summary>
    public KeywordBase GetRootKeyWord() {
      return this;
    }

    public void ExecMIROREL(RequestContext ctx) {
      // Delegates execution to KeywordBase.B with this page.
      KeywordBase.B(this, ctx);
    }
  }
}
