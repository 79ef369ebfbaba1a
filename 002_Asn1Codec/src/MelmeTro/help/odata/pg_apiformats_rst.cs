/*
 * Writes a short fixed help page listing the formats the API supports besides its default JSON:
 * XML, JSONP, SOAP, RSS, HTML, CSV and TSV. Exec may add a frame header first, then emits the
 * opening layout, the one paragraph, the closing layout with scripts and two content markers in
 * that order. ExecMIROREL reaches Exec through KeywordBase.B.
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
	sealed partial class pg_apiformats_rst : KeywordBase, IMirorelPage
	{
		public pg_apiformats_rst() : base(null, null, null, "*"){}
		
		/// <summary>
		/// Each call writes the full page again; nothing is stored between calls.
		/// </summary>
		protected internal override void Exec(RequestContext ctx)
		{
            WebContext web = ContextHolder.GetCurrent();
            // The header is added only when a current WebContext exists and ctx.output.V.E() is at
            // most 1; otherwise only the HTML is written.
            if(web != null && ctx.output.V.E() <= 1)
            {
                web.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
            }

			// Opens the layout table and divs that the final layout chunk closes, so the chunks
			// must stay in this order.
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
            <h1 id=""default"">追加フォーマット</h1>




", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler(@"

<p>デフォルトですべてのリソースおよびアクションがサポートするJSON 形式に加えて、API は次の形式をサポートします：XML、JSONP、SOAP、RSS、HTML、CSV、およびTSV。 
</p>




", false, false), ctx);
// Ends the layout, then loads the script files after all page content.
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
// Markers follow everything else, with nothing between them.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
		}
		
		/// <summary>
		/// Returns this instance, so the page is its own root keyword.
		/// </summary>
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		
		/// <summary>
		/// Runs the page through KeywordBase.B, which reaches this page's Exec and its header and
		/// content output.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}

	}
} // MelmeTro.help.odata
