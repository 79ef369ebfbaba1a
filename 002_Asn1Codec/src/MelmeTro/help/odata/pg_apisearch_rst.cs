/*
 * Renders a fixed English help page on the $search query option: standard search over string
 * columns, logical operators, exact phrases, and full-text search for some databases. The page
 * includes schema, URL and SQL samples. Exec may add an X-Frame-Options header, then writes
 * literal HTML chunks in page order. The first chunk opens the layout table and content divs; the
 * closing chunk shuts them and loads the help scripts. The SQL shown is static text that nothing
 * here builds or runs. Two static generic helpers read a value from a data reader and a name from
 * a data column, ignoring their key and seed arguments.
 */
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using MelmeTro;

namespace MelmeTro.help.odata {
internal sealed class pg_apisearch_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
{
  /// <summary>
  /// All instances render the same output; the constructor only passes three nulls and "*" to the
  /// base.
  /// </summary>
  public pg_apisearch_rst() : base(null, null, null, "*")
  {
  }

  protected internal override void Exec(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.WebContext webContext;
    // The header is added only when ContextHolder.J() returns a web context and ctx.output.V.E()
    // is at most 1; without a web context the page renders with no header. It comes before every
    // chunk, so the header is set before any body text goes out.
    if ((webContext = Asn1Codec.ContextHolder.J()) != null && ctx.output.V.E() <= 1) webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");

    // The stylesheet and script paths resolve against the page URL, so the page's folder depth
    // must stay the same for them to load.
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
            <h1 id=""default""> 検索</h1>






", false, false), ctx);
    // Doubled quotes inside these verbatim strings come out as single quote characters, so
    // attributes and search samples print with ordinary quotes.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
<p>The EvdeFen API Server supports the OData $search functionality. In addition to standard search, MySQL, SQL Server, and MongoDB support full-text search functionality.
<br/><pre lang=""plain"">http://MyServer:MyPort/api.rsc/Cars?$search='Peugeot'</pre>


<h2>Standard Search</h2>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>Search, or Standard Search, is supported with all EvdeFen data providers. 


<h3>Enabling Standard Search for Specific Columns</h3>
</p>

", false, false), ctx);
    // The schema example is written as HTML entities (&lt;, &gt;) so the browser shows the XML as
    // text instead of reading it as tags.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>Search is enabled by default for all string columns. It can be restricted to specific columns if necessary. In the schema for a resource, add <var>other:search=""true""</var> for each column definition to include the column in searches. Other string columns will be assumed to be non-searchable.

<br/><pre lang=""xml"">&lt;mirorel:info title=""Cars"" desc=""Access the Cars database through REST APIs."" connection=""SQLiteCars""&gt;
  &lt;attr name=""ID""           key=""true"" xs:type=""int""      /&gt;
  &lt;attr name=""Make""                    xs:type=""string""   other:search=""true"" /&gt;
  &lt;attr name=""Model""                   xs:type=""string""   other:search=""true"" /&gt;
  &lt;attr name=""Trim""                    xs:type=""string""   /&gt;
  &lt;attr name=""Color""                   xs:type=""string""   /&gt;
  &lt;attr name=""Cost""                    xs:type=""double""   /&gt;
  &lt;attr name=""CreatedDate""             xs:type=""datetime"" /&gt;
  &lt;attr name=""InStock""                 xs:type=""boolean""  /&gt;
&lt;/mirorel:info&gt; </pre>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>Use the keyword <i>$search</i> to make an OData search request:
<br/><pre lang=""plain"">http://MyServer:MyPort/api.rsc/Cars?$search='Peugeot'</pre></p>

", false, false), ctx);
    // Example: with Make and Model marked searchable in the schema above, the term Peugeot is
    // shown expanding into one LIKE clause per searchable column, joined by OR.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>
This request generates the following SQL query, which is passed to the database provider:
<br/><pre lang="""">SELECT Make,Model,Trim,Color FROM Cars WHERE (Make LIKE ""%Peugeot%"") OR (Model LIKE ""%Peugeot%"")</pre></p>

", false, false), ctx);
    // This lone paragraph opener, and the one before the Full-Text Search heading, open a p
    // element that the following heading chunk closes. They must stay in order with their
    // neighbours for the markup to pair up.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<h3>Using Logical Operators</h3>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>The $search functionality of the EvdeFen API Server supports the following operators:</p>

", false, false), ctx);
    // The operator table shows three columns, although its hidden first row has two cells. Rows
    // are literal markup, so listing another operator means adding another row.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p><p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=""white-space:nowrap""><b>Operator</b></td><td><b>Description</b></td><td><b>Sample Odata</b></td></tr><tr><td style=""white-space:nowrap"">NOT</td><td>Returns records that do not match the term</td><td>api.rsc/Cars?$search=NOT Peugeot</td></tr><tr><td style=""white-space:nowrap"">AND</td><td>Returns records that match both terms</td><td>api.rsc/Cars?$search=Peugeot AND Renault</td></tr><tr><td style=""white-space:nowrap"">OR</td><td>Returns records that match either term</td><td>api.rsc/Cars?$search=Peugeot OR Renault</td></tr></table></center><p />
Logical operators with multiple search expressions can be combined and ordered using parentheses. Note that in accordance with OData standards, specifying two search terms separated by a space and not surrounded by quotes is equivalent to using the AND operator.</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>To search for an exact expression that includes spaces, enclose the expression with quotes. The following expression will search for records that match the exact phrase ""Mini Cooper"":</p>

", false, false), ctx);
    // The quotes around Mini Cooper are part of the sample URL text shown to the reader.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>http://MyServer:MyPort/api.rsc/Cars?$search=""Mini Cooper""
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<h2>Full-Text Search</h2>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>Full-text search is currently supported in SQL Server, MySQL, and MongoDB. 


<h3>Enabling Full-Text Search</h3>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>Full-text search must be enabled on the database side. To do so, please refer to the documentation for your database. Note that the configuration of the full-text search on the database server may affect what results are returned.</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>To enable full-text search in a resource, add the following to the <var>title</var> line in the resource schema: <var>other:fulltextsearch=""true""</var>.

<br/><pre lang=""xml"">&lt;mirorel:info title=""Cars"" desc=""Access the Cars database through REST APIs."" connection=""MySQLCars"" other:fulltextsearch=""true"" &gt;
  &lt;attr name=""ID""           key=""true"" xs:type=""int""      /&gt;
  &lt;attr name=""Make""                    xs:type=""string""   /&gt;
  &lt;attr name=""Model""                   xs:type=""string""   /&gt;
  &lt;attr name=""Trim""                    xs:type=""string""   /&gt;
  &lt;attr name=""Color""                   xs:type=""string""   /&gt;
  &lt;attr name=""Cost""                    xs:type=""double""   /&gt;
  &lt;attr name=""CreatedDate""             xs:type=""datetime"" /&gt;
  &lt;attr name=""InStock""                 xs:type=""boolean""  /&gt;
&lt;/mirorel:info&gt; </pre>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>Calling the search from OData is done similarly as the standard search:
<br/><pre lang=""plain"">http://MyServer:MyPort/api.rsc/Cars?$search='Volkswagen'</pre></p>

", false, false), ctx);
    // Unlike the standard-search sample, the full-text sample shows a single SEARCH call over the
    // column list rather than one LIKE per column.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>
This request generates in the following SQL query, which is then passed to the database provider:
<br/><pre lang="""">SELECT Make,Model,Trim,Color FROM Cars WHERE SEARCH('Make,Model,Trim,Color', 'Volkswagen') IS TRUE </pre>


", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<h3>Specifying Search Columns</h3>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>By default, the API Server will build a query using all the strings columns in the table. You can restrict which fields to include in the query by setting each individual columns as searchable in their column definition, similarly to standard search. Note that in some databases, such as in MongoDB, the search columns are predefined server-side. In this case, manually specifying search columns may not affect the results returned from the search.


", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<h3>Specifying Multiple Search Terms</h3>
</p>

", false, false), ctx);
    // The term Volkswagen Golf is shown passed whole into SEARCH. This contrasts with standard
    // search, where the page says a space between terms acts as AND.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>In full-text search, the search parameter is passed in its entirety to the search query. For example, the OData call
<br/><pre lang=""plain"">http://MyServer:MyPort/api.rsc/Cars?$search=Volkswagen Golf</pre>
will result in the following query being passed to the database provider:
<br/><pre lang="""">SELECT Make,Model,Trim,Color FROM Cars WHERE SEARCH('Make,Model,Trim,Color', 'Volkswagen Golf') IS TRUE </pre>

  </p>



", false, false), ctx);
    // Closes the table and divs opened by the first chunk and loads the help scripts; the two
    // chunks must change together.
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
    // The marker strings come last, after the scripts, with nothing written between them.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
  }
  /// <summary>
  /// Returns this page as its own root keyword.
  /// </summary>
  public Asn1Codec.KeywordBase GetRootKeyWord()
  {
    return this;
  }

  /// <summary>
  /// Passes this page and the context straight to KeywordBase.B.
  /// </summary>
  public void ExecMIROREL(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.KeywordBase.B(this, ctx);
  }

  /// <summary>
  /// Returns reader.GetValue(column) for the current row; key and seed do not affect the result.
  /// The constraint accepts any DbDataReader subtype. A database null comes back as DBNull.Value
  /// rather than null, and the reader must already sit on a row after a successful Read.
  /// </summary>
  internal static object ReadValue<T0>(T0 reader, int column, short key, int seed) where T0 : System.Data.Common.DbDataReader
  {
    return reader.GetValue(column);
  }

  /// <summary>
  /// Returns column.ColumnName; key and seed are ignored, so any values give the same name. A null
  /// column throws NullReferenceException when the property is read.
  /// </summary>
  internal static string GetColumnName<T0>(T0 column, short key, int seed) where T0 : System.Data.DataColumn
  {
    return column.ColumnName;
  }
}

}
