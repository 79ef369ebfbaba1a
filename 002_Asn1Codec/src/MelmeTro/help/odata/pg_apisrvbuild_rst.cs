/*
 * Renders a fixed Japanese help page on building a first API. It covers deciding how database
 * tables become resources through the admin console wizard, what a generated schema contains, and
 * where to read about custom schemas for other data sources. Exec may add an X-Frame-Options
 * header, then writes literal HTML chunks in order. The first chunk opens the layout and the last
 * closes it and loads the scripts. The class is its own root keyword and hands execution to
 * KeywordBase.B.
 */
using System.Data.SqlClient;
using System.Web;
using MelmeTro;

namespace MelmeTro.help.odata {
internal sealed class pg_apisrvbuild_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
{
  public pg_apisrvbuild_rst() : base(null, null, null, "*")
  {
  }

  protected internal override void Exec(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.WebContext webContext;
    // Adds SAMEORIGIN framing only when ContextHolder.J() gives a web context and ctx.output.V.E()
    // is 1 or less, and does so before any chunk is written.
    if ((webContext = Asn1Codec.ContextHolder.J()) != null && ctx.output.V.E() <= 1) webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");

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
            <h1 id=""default""> はじめてのAPI 作成</h1>






", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
<p>データソースへの接続を定義した後に、API のリソースの公開方法を決定します。管理コンソールのウィザードを使って、データベースに読み書きを行うスキーマを作成することができます。 </p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>
<h2>データベースリソースの公開方法の決定</h2>
</p>

", false, false), ctx);
    // The wizard steps are a literal ordered list; their numbering comes from the ol element, not
    // from the text.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>下記の手順に従って、ウィザードを使ってデータベースをAPI にモデル化します。 <ol><li>［設定］→［リソース］→［リソースの追加］の順にクリックします。 </li><li>データ接続を選択し、API としてモデル化するテーブルを選択します。 </li><li>リソースの中からAPI として公開するカラムを選択します。 </li></ol>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>リソースはスキーマにて定義されており、データベースから再作成することなく簡単に拡張することができます。リソース入力の際に［編集］ボタンをクリックして簡単にスキーマを変更できます。作成されたスキーマは、3つの必要不可欠な要素を含みます。 <ul><li>リソースのカラム定義を含む情報ブロック </li><li>データ接続 </li><li>HTTP メソッドに対応するメソッド、およびデータプロセスオペレーションを呼び出すメソッド</li></ul>


", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<h2>他のデータストアからのリソースの公開</h2>
</p>

", false, false), ctx);
    // The Advanced link is relative, so it resolves to a page in the same folder as this one.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>XML のようなローカルおよびリモートのデータソースを処理する機能を活かし、カスタムスキーマを作成することができます。スキーマの作成と拡張のガイドについては、<a href=""pg_rsbadv.rst"">Advanced</a>を参照してください。 
</p>



", false, false), ctx);
    // Closes the table and divs opened by the first chunk and loads the help scripts; both chunks
    // must change together.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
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
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
  }
  /// <summary>
  /// Returns this instance as the root keyword.
  /// </summary>
  public Asn1Codec.KeywordBase GetRootKeyWord()
  {
    return this;
  }

  /// <summary>
  /// Forwards this page and the context unchanged to KeywordBase.B.
  /// </summary>
  public void ExecMIROREL(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.KeywordBase.B(this, ctx);
  }
}

}
