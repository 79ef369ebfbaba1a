/*
 * Renders a fixed help page on requesting RSS output, with a sample request URL and an escaped
 * sample RSS response. Exec may first add a frame-restricting header, then writes literal HTML
 * chunks through PrintTagHandler.WriteOutput in call order: stylesheet links and the opening
 * layout, the text and examples, the closing layout with scripts, and two content markers.
 * GetRootKeyWord reports the page as its own root keyword.
 */
using System.Data.Sql;
using System.Data.SqlClient;
using System.Web;

using Asn1Codec;

namespace MelmeTro.help.odata
{
	sealed partial class pg_apiformatrss_rst : KeywordBase, IMirorelPage
	{
		public pg_apiformatrss_rst() : base(null, null, null, "*"){}
		
		protected internal override void Exec(RequestContext ctx)
		{
            // With no current WebContext the header step is skipped and the page HTML is still
            // written.
            WebContext web = ContextHolder.GetCurrent();
            // The header also needs ctx.output.V.E() to be 1 or less; for a value of 2 only the
            // HTML goes out.
            if(web != null && ctx.output.V.E() <= 1)
            {
                // SAMEORIGIN tells browsers to show the page in a frame only from the same origin;
                // it is set before any chunk is written.
                web.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
            }

			// The stylesheet paths resolve against the page's own URL. This chunk opens the layout
			// table and content divs that the closing chunk ends.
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
            <h1 id=""default"">RSS</h1>




", false, false), ctx);
// The paragraph opened here stays open across the request and response examples; the RSS sample
// chunk closes it.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"

<p>リクエストに""@rss"" のクエリパラメータを加えることによって、RSS 形式をリクエストすることができます。次のリクエストとレスポンスの例を見てください。 

<h3>リクエスト</h3>


", false, false), ctx);
// The example appends ?@rss to a resource URL.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<br/><pre lang="""">http://localhost:8001/api.rsc/Cars?@rss</pre>

", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler(@"

<h3>レスポンス</h3>


", false, false), ctx);
// The RSS sample is HTML-escaped (&lt; and &gt;) so the browser shows it as text. The string is
// split only to keep lines short; the pieces join with no added characters.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<br/><pre lang="""">&lt;rss xmlns:mirorel=""http://www.melmetro.example/ns?BeldeVio/v2/"" xmlns:ls=""http://www.microsoft.com/schemas/rss/core/2005"" xmlns:dc=""http://purl.org/dc/elements/1.1/"" xml" +
@"ns:x=""http://www.melmetro.example/ns?BeldeVio/v2/anonymous/"" xmlns:odata=""http://www.melmetro.example/ns?BeldeVio/v2/anonymous/"" xmlns:info=""http://www.melmetro.example/ns?BeldeVio/v2/anonymous/"" " +
@"xmlns:data=""http://www.melmetro.example/ns?BeldeVio/v2/anonymous/"" version=""2.0""&gt;
  &lt;channel&gt;
    &lt;description&gt;Retrieves and updates Cars information&lt;/description&gt;
    &lt;generator&gt;MelmeTro - http://www.melmetro.example&lt;/generator&gt;
    &lt;link&gt;http://localhost:8032/api.rsc/Cars?@html&lt;/link&gt;
    &lt;title&gt;Cars&lt;/title&gt;
    &lt;item xmlns:x=""http://www.melmetro.example/ns?BeldeVio/v2/anonymous/""&gt;
      &lt;x:Id&gt;1000&lt;/x:Id&gt;
      &lt;x:Model&gt;Accord&lt;/x:Model&gt;
    &lt;/item&gt;
  &lt;/channel&gt;
&lt;/rss&gt;</pre> 
</p>




", false, false), ctx);
// Closes the layout opened by the first chunk, then loads the SyntaxHighlighter scripts and
// help.js after the markup, in the order listed.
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
// The two markers come after all page markup, back to back.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
		}
		
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		
		/// <summary>
		/// Runs the page through KeywordBase.B, which reaches this override, so the frame header and
		/// page HTML above are written on this path.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}

	}
} // MelmeTro.help.odata
