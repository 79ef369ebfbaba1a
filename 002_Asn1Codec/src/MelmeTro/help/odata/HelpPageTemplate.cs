/*
 * Renders a help page shell against one RequestContext, so output appears in call order. It may
 * add a framing header, then sets page variables and runs the config and header includes. Next it
 * writes a wrapper around a template rendered from _master.content, followed by a resize script
 * and the footer include. Any error while rendering that template is caught and replaced with the
 * generic error include.
 */
namespace MelmeTro.help.odata {
    sealed class _rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    public _rst() : base(null, null, null, "*") {}
    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
    Asn1Codec.WebContext session = Asn1Codec.ContextHolder.J();
    Asn1Codec.ResponseWriter response;
    // X-Frame-Options SAMEORIGIN is added only when a WebContext exists and ctx.output.V.E() is at
    // most 1.
    if (session != null && ctx.output.V.E() <= 1)
    {
      response = session.GetResponse();
      response.AddHeader("X-Frame-Options", "SAMEORIGIN");
    }
    // Both page variables are already set when the includes below run.
    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.linkbase", "../../", null, null), ctx);
    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.nowrap", "true", null, null), ctx);
    Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("../../includes/config.rst", null, GetScriptPath()), ctx);
    Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("../../includes/header.rst", null, GetScriptPath()), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<div id=\"wrap\">\r\n  <div id=\"wrap-inside\" class=\"container\">", false, false), ctx);
    // The "*" filter is offered each exception. The handler returns true only when HandleException
    // takes it, and FinishCatch runs in finally even if genericError.rst throws.
    Asn1Codec.RenderKeyWord.RenderTemplate(new Asn1Codec.RenderKeyWord("[_master.content | filename]", null, "_input", null, null, null, "clear", true, GetScriptPath(), new Asn1Codec.ErrorHandler((exr, ctx1) =>{
      bool hasfilter = false;
      Asn1Codec.CatchStatement filter = new Asn1Codec.CatchStatement("*");
      if (!hasfilter && Asn1Codec.CatchStatement.HandleException(filter, exr, ctx1))
      {
        hasfilter = true;
        try
        {
          Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("../../includes/genericError.rst", null, GetScriptPath()), ctx1);
        }
        finally
        {
          Asn1Codec.CatchStatement.FinishCatch(filter, ctx1);
        }
      }
      return hasfilter;
    }), null), ctx);
    // The script clears both wrapper heights, then sets them to the document height minus the
    // .navbar-header height. It runs on load, on resize, and when the help tree expands or
    // collapses.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div></div>\r\n\r\n<script>\r\n$(window).load(updateHeight);\r\n$(window).resize(updateHeight);\r\nfunction onHelpTreeCollapsed(){\r\n  updateHeight();\r\n}\r\nfunction onHelpTreeExpanded(){\r\n  updateHeight();\r\n}\r\n\r\nfunction updateHeight() {\r\n  $(\"#wrap-inside\").css(\"height\", \"\");\r\n  $(\"#wrap\").css(\"height\", \"\");\r\n  columnHeight();\r\n}\r\nfunction columnHeight() {\r\n  var newHeight = $(document).height() - $(\".navbar-header\").height() + \"px\";\r\n  $(\"#wrap-inside\").css(\"height\", newHeight);\r\n  $(\"#wrap\").css(\"height\", newHeight);\r\n}</script>\r\n", false, false), ctx);
    Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("../../includes/footer.rst", null, GetScriptPath()), ctx);
  }
  /// <summary>
  /// The page itself serves as its root keyword.
  /// </summary>
  public Asn1Codec.KeywordBase GetRootKeyWord()
  {
    Asn1Codec.KeywordBase schema;
    schema = this;
    return schema;
  }
  
      
  public void  ExecMIROREL(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.KeywordBase.B(this, ctx);
          
  } 
}
}
