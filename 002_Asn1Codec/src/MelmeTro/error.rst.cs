/*
 * Renders the generic error page for an internal server error. It sets the error code and
 * description in the context, then runs the shared error include.
 */
using System.Data.Common;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Asn1Codec;
using MelmeTro;

namespace MelmeTro
{
internal sealed class error_rst : KeywordBase, IMirorelPage
{
  public error_rst() : base(null, null, null, "*")
  {
  }
  protected internal override void Exec(RequestContext ctx)
  {
    WebContext app_instance = ContextHolder.J();
    ResponseWriter httpResponse;
    // The frame header is skipped when there is no web context or when ctx.output.V.E() exceeds 1.
    bool flag = app_instance == null || ctx.output.V.E() > 1;
    if (!flag)
    {
      httpResponse = app_instance.GetResponse();
      httpResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
    }

    // Both values are set before the include runs, so they are already in the context when
    // genericError.rst executes.
    SetElement.ApplyTo(new SetElement(null, "_code", "500", null, null), ctx);
    SetElement.ApplyTo(new SetElement(null, "_description", "Internal Server Error", null, null), ctx);
    IncludeTag.ExecuteScript(new IncludeTag("includes/genericError.rst", null, GetScriptPath()), ctx);
  }

  public KeywordBase GetRootKeyWord()
  {
    KeywordBase result = this;
    return result;
  }

  public void ExecMIROREL(RequestContext ctx)
  {
    KeywordBase.B(this, ctx);
  }
}
}
