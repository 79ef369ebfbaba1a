/*
 * Renders a fixed Japanese setup guide for hosting the server under IIS 6 on Windows Server 2003.
 * Besides the virtual directory, extension mapping and keep-alive steps shared with the IIS 5
 * guide, it adds a permissions section. That section has the reader find the application pool
 * identity through the virtual directory's properties. It then has them grant that identity
 * Modify, Read & Execute, List Folder Contents, Read and Write on the www folder through Explorer.
 * Exec adds the conditional framing header and then writes the HTML and the two markers in order.
 */
using Asn1Codec;

namespace MelmeTro.help.odata {
  
  sealed partial class pg_serveriis6_rst : KeywordBase, IMirorelPage {
    
    /// <summary>
    /// Base arguments match the other help pages: three nulls and "*".
    /// </summary>
    public pg_serveriis6_rst() : base(null, null, null, "*") {}
    
    protected override internal void Exec(RequestContext ctx) {
      // A null web context skips only the header; the HTML is still written to ctx.
      WebContext webContext = ContextHolder.GetWebContext();
      ResponseWriter response;
      // Both checks must pass before GetResponse is called, because the response is obtained from
      // webContext.
      if (webContext != null && ctx.output.V.E() <= 1) {
        response = webContext.GetResponse();
        // SAMEORIGIN restricts framing of this response to pages from the same origin.
        response.AddHeader("X-Frame-Options", "SAMEORIGIN");      
      }
      // Doubled quotes in this verbatim literal become single quotes in the output. The
      // extension-mapping text names ASP.NET 2.0 as the minimum and says to replace Framework with
      // Framework64 on 64-bit systems. The troubleshooting link is relative to the page's
      // location.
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
            <h1 id=""default""> IIS 6</h1>






<p>このセクションでは、API Server をIIS 6 （Windows Server 2003）で設定する方法を説明します。 </p>

<p>

<h2>仮想ディレクトリの作成</h2>
</p>

<p>ウェブサイトでAPI Server をホストこのチュートリアルでは、デフォルトウェブサイトを使用します。 <ol><li>IIS マネージャーで、コンソールルート→［ローカルコンピューター］→［Default Web Site］に進みます。 </li><li>［Default Web Site］を右クリックして、［追加］をクリックして仮想ディレクトリの作成ウィザードを開きます。以下の必須項目の値を入力します。 <p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=""white-space:nowrap"">エイリアス</td><td>アプリケーションの名前、例""evdefen""。 </td></tr><tr><td style=""white-space:nowrap"">ディレクトリ</td><td>API Server がインストールされているディレクトリ。このディレクトリのデフォルトの位置は、C:\Program Files\EvdeFen\EvdeFen API Server\www です。 </td></tr><tr><td style=""white-space:nowrap"">アクセス認証</td><td>必要なアクセス認証； <ul><li>Read </li><li>Run </li><li>Execute
        </li></ul>
    </td></tr></table></center><p /></li></ol>

<h2>EvdeFen API Server ファイル型をIIS に合わせる</h2>
</p>

<p>API Server で使われるASP.NET が実行できるファイル型をアサインします。 <ol><li>もし、ASP.NET のどのバージョンを使っているかが不明な場合には、API Server の仮想ディレクトリを右クリックして、［プロパティ］→［ASP.NET］をクリックして確認ができます。表示されたダイアログにバージョンが記載されています。 </li><li>API Server の仮想ディレクトリをクリックして、［プロパティ］→［仮想ディレクトリ］→［設定］をクリックします。 </li><li>二つのアプリケーション拡張マッピング.rst と.mirorel を追加します。 </li><li>これらのファイルを実行するパスを指定します。ご利用のASP.NET バージョンに応じてパスを調整します。API Server はASP.NET version 2.0 以上が必要です。バージョン2.0 の一般的なパスは、C:\WINDOWS\Microsoft.NET\Framework\v2.0\aspnet_isapi.dll です。もしシステムが64-bit CPU で動いている場合には、Framework64 フォルダにFramework を変えてください。</li></ol>

<h2>権限の設定</h2>
</p>

<p> 
API Server は、インストールディレクトリに位置する、www フォルダにアクセスできる必要があります。アプリケーションプールプロセスが実行されているサービスアカウントへのアクセスを許容します。サービスアカウントの名前はアプリケーションプールのアイデンティティと同一です。まず、アプリケーションプールのアイデンティティを決定します。 <ol><li>      API Server の仮想ディレクトリを右クリックして、［プロパティ］をクリックします。
    </li><li>      ［仮想ディレクトリ］タブにおいて、アプリケーションプールの値を記憶します。値は、通常はDefaultAppPool です。
    </li><li>      キャンセルしてダイアログを閉じて、ナビゲーションパネルのアプリケーションプールノードを拡大します。前の手順で確かめたアプリケーションプールを右クリックして、［プロパティ］をクリックします。アプリケーションプールのアイデンティティを記憶します。
    </li></ol>
</p>

<p> Windows ユーザーに権限を付与するのと同じ方法で、Winows Explorer からアプリケーションプールのアイデンティティへのアクセスを許容することができます。 <ol><li>      Windows Explorer で、ディレクトリを右クリックして、［プロパティ］をクリックします。［セキュリティ］タブで［編集］→［追加］をクリックします。［ユーザーまたはグループの選択］ダイアログで、アプリケーションプールのアイデンティティを入力します。 
    </li><li>      フォルダプロパティダイアログで、［編集］をクリックして、アプリケーションプールアイデンティティが、次の権限を持っていることを確認します： 
<p>      <ul><li>Modify </li><li>Read &amp; Execute </li><li>List Folder Contents </li><li>Read </li><li>Write
      </li></ul>
    </p>
</li></ol>
   

<h2>アプリケーションプロセスのアンローディングの防止</h2>
</p>

<p>IIS は、アイドルタイムアウト超過、アプリケーションプールのリソース使用が高すぎる場合など、Web アプリケーションをいくつかの理由でシャットダウンすることがあります。これにより、バックグラウンドタスクを止めてしまうことがあります。 </p>

<p>このバージョンのIIS はWeb アプリケーションを常時実行しておく設定をサポートしていません。アプリケーションプールが常時実行していて、バックグラウンドタスクが発生できる状態を保つことを保証するためには、繰り返しアプリケーションにHTTP リクエストを発行するスクリプトを設定しなければなりません。 
<h2>設定の確認</h2>
</p>

<p>http://localhost/evdefen に設定します。エラーが出ている場合には、<a href=""pg_iistrouble.rst"">トラブルシューティング</a> を参照してください。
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
      // The begin and end markers are written after the body as two separate calls, with nothing
      // between them.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
    }
    
    /// <summary>
    /// Returns this instance as the root keyword.
    /// </summary>
    public KeywordBase GetRootKeyWord() {
      return this;
    }

    public void ExecMIROREL(RequestContext ctx) {
      // Hands execution to KeywordBase.B with this page as the keyword.
      KeywordBase.B(this, ctx);
    }
  }
}
