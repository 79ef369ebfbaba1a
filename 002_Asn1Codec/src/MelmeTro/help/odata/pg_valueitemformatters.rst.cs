/*
 * Writes an HTML page into the request output that explains value formatters and their piped
 * item.attribute | formatter(parameters) syntax, with two XML examples. Exec adds an
 * X-Frame-Options header when ContextHolder.J() yields a context and ctx.output.V.E() is 1 or
 * less. It then writes the body, a begin marker and an end marker through
 * PrintTagHandler.WriteOutput, in that order. GetRootKeyWord and ExecMIROREL tie the object to the
 * IMirorelPage contract, the latter through KeywordBase.B.
 */
using MelmeTro;

namespace MelmeTro.help.odata
{
	sealed internal class pg_valueitemformatters_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
	{
		
		/// <summary>
		/// No parameters, so all instances pass identical base arguments.
		/// </summary>
		public pg_valueitemformatters_rst() : base(null, null, null, @"*")
		{
		}
		
		protected internal override void Exec(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.WebContext _activeProtocolDirectiveElement;
			// A null result is allowed: the header is then skipped, while the body below is still
			// written.
			_activeProtocolDirectiveElement = Asn1Codec.ContextHolder.J();
			// Short-circuit order keeps ctx.output.V.E() from running when no context exists; a
			// result above 1 leaves out the header.
			if (_activeProtocolDirectiveElement != null && ctx.output.V.E() <= 1)
			{
				// SAMEORIGIN limits framing of this response by browsers to pages of the same
				// origin.
				_activeProtocolDirectiveElement.GetResponse().AddHeader(@"X-Frame-Options", @"SAMEORIGIN");
			}
			// The XML examples are escaped with &lt; and &gt; so that browsers display them as
			// text. Doubled quotes in this verbatim string become single ones, and the \[
			// sequences keep their backslash.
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
            <h1 id=""default"">Value Formatters</h1>





<p>Value formatters enable you to generate new values with specific formatting. You can use value formatters to perform string, date, and math operations on values.</p>

<p></p>

<p>The general format for invoking formatters is
<br/><pre lang="""">\[ item.attribute | <i>formatter</i>(<i>parameters</i>) | <i>formatter</i> (<i>parameters</i>) | ...\]</pre>
where <i>formatter</i> is the name of the formatter and <i>parameters</i> is an optional set of parameters to control formatter output. Formatter output can be provided as input to another formatter with the pipe character (""|"").

<h2>Examples</h2>

<ul><li>In the following snippet any ""*"" character in the myid attribute's value is replaced by ""-"", and the resulting value is assigned to input1.id. 
<br/><pre lang=""xml"">&lt;mirorel:set attr=""input1.id"" value=""\[myid | replace('*', '-')\]""/&gt;</pre></li><li>Below, two value formatters are chained with the pipe (""|"") character. In the example, only .log files are pushed from the operation.
<br/><pre lang=""xml"">&lt;mirorel:call op=""fileListDir""&gt;
  &lt;mirorel:check attr=""name"" value=""\[filename|tolower | endswith('.log')\]""&gt;
    &lt;mirorel:push/&gt;
  &lt;/mirorel:check&gt;
&lt;/mirorel:call&gt;</pre>
</li></ul>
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
  





", false, false), ctx
);

			// Both markers come after the body, with nothing written between them.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx
);

			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx
);

		}
		
		/// <summary>
		/// Returns this object, so the page is always its own root keyword.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord()
		{
			Asn1Codec.KeywordBase _rootKeyWord;
			_rootKeyWord = this;
			return _rootKeyWord;
		}

		/// <summary>
		/// IMirorelPage entry point. It hands the page to the static KeywordBase.B together with the
		/// request context and adds no logic of its own.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.KeywordBase.B(this, ctx);
		}

	}
	
}
