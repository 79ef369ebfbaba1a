/*
 * Renders a fixed help page on rate limits: server-wide defaults set under Settings then Server,
 * and per-user limits set in the user edit dialog. The text says 0 means unlimited for hourly and
 * concurrent requests, that user limits override server defaults, and that a blank user value
 * falls back to the default. Exec may first add a frame header, then writes the layout, text and
 * closing scripts in order.
 */
using System.Drawing;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Web;

using Asn1Codec;

using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using System.Drawing.Text;

namespace MelmeTro.help.odata
{
	/// <summary>
	/// Not partial, so this declaration holds all of the class's own members.
	/// </summary>
	sealed class pg_apilimits_rst : KeywordBase, IMirorelPage
	{
		public pg_apilimits_rst() : base(null, null, null, "*"){}
		
		protected internal override void Exec(RequestContext ctx)
		{
            WebContext web = ContextHolder.GetCurrent();
            // Both must hold for the header: a current WebContext and ctx.output.V.E() no higher
            // than 1, so a value of 2 gives HTML only.
            if(web != null && ctx.output.V.E() <= 1)
            {
                web.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
            }

			// Relative stylesheet paths resolve against the page URL; the table and divs opened
			// here are closed by the later closing chunk.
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
            <h1 id=""default""> レート制限</h1>




", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler(@"

<p>ユーザーごとの制限、およびサーバー全体のデフォルト制限の両方を設定することができます。 

<h2>サーバーのデフォルト</h2>

</p>

", false, false), ctx);
// The + operators only join literal pieces, so the text runs on unbroken; it maps the GET, POST,
// PUT/PATCH/MERGE and DELETE permissions to SELECT, INSERT, UPDATE and DELETE.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"

<p>すべてのユーザーに適用されるデフォルト制限レートを設定するには、［設定］→［サーバー］をクリックします。このページで、次のオプションが設定できます。 <ul><li>Max.時間ごとのリクエスト数時間ごと、ユーザーごとに許可" +
@"されるデフォルトの最大のリクエスト数。0 の値は時間ごとのリクエスト数がデフォルトで無制限となります。 </li><li>Max.コンカーレントリクエスト：ユーザーごとに許可されるデフォルトの同時リクエス" +
@"ト数。0 の値は同時に出せるリクエスト数がデフォルトで無制限となります。</li></ul>

<h2>ユーザー特有の制限</h2>

</p>

<p>個別のユーザーにレート制限を設定する場合には、［設定］→［ユーザー］をクリックし、ユーザーを選択し、［編集］をクリックします。このダイアログ" +
@"で、次のオプションが設定できます。 <ul><li>権限：GET、POST、PUT/PATCH/MERGE、もしくはDELETE からユーザーがアクセスを認められているHTTP メソッドを選択します。これ" +
@"らは、SELECT、INSERT、UPDATE、およびDELETE にそれぞれ対応します。 </li><li>Max.リクエスト（hr）このユーザーの一時間毎の最大リクエスト数を入力。0 の値は、そのユーザーの" +
@"時間ごとのリクエスト数が無制限となります。 </li><li>Max.コンカーレントこのユーザーに許容された同時リクエスト数を入力。0 の値は、そのユーザーの同時リクエスト数が無制限となります。</li></ul> ユーザー固有" +
@"のレート制限はサーバーのデフォルト制限に優先します。ユーザー固有の設定に、空白がある場合にはサーバーのデフォルト制限が適用されます。 
</p>




", false, false), ctx);
// Written after the content so the open divs and table close before the scripts load.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"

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
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
		}
		
		/// <summary>
		/// Returns the page itself as its root keyword.
		/// </summary>
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		
		/// <summary>
		/// Runs the page through KeywordBase.B, which reaches this page's Exec, so the markup above
		/// is produced on this path.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}

	}
} // MelmeTro.help.odata
