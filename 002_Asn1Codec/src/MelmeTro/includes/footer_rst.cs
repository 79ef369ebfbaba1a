/*
 * Writes the closing markup of an HTML page into the request's output. Exec adds an
 * X-Frame-Options header, may copy _input into app, and stores a captured buffer text as the page
 * item. It then fills in page.linkbase and writes, in a fixed order, the wrapper-closing divs, the
 * footer block, two optional modal includes and the script tags. The bracketed expressions in the
 * printed markup read items set earlier, so each setting must stay ahead of the write that uses
 * it.
 */
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using nsoftware.Sys.Internal.Public;

namespace MelmeTro.includes{
  internal sealed partial class footer_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage{
    public footer_rst() : base(((string)(null)), ((string)(null)), ((string)(null)), "*") {
    }
    protected internal override void Exec(Asn1Codec.RequestContext ctx){
      Asn1Codec.WebContext oHTTP =
      Asn1Codec.ContextHolder.J();
      if ((oHTTP != null) && (ctx.output.V.E() <= (1))){
        Asn1Codec.ResponseWriter oHTTPResponse =
        oHTTP.GetResponse();
        oHTTPResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The isolateHelpPage expression falls back to 'false' through def. When the check reports a
      // value, the "*=*" map copies from _input into app, and the footer text later reads
      // app.company.
      if (Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement(((string)(null)), ((string)(null)), "hasvalue", ((string)(null)), ((string)(null))
      , ((string)(null)), "[isolateHelpPage | def('false')]")), ctx)){
        Asn1Codec.MapDirective.ApplyMapping((new Asn1Codec.MapDirective("_input", "app", "*=*")), ctx);
      }
      Asn1Codec.ContextState state ;
      Asn1Codec.OutputStream savedBuffer ;
      string data;
      // Starts as null because the finally block reads it even when an exception comes before
      // GetBuffer returns.
      savedBuffer = (( null)) ;
      try{
        // A fresh ContextState becomes the output buffer and is read back at once, with nothing
        // written between, and its text is stored as the page item. The finally puts the previous
        // buffer back, so later writes reach the caller's output even if this step throws.
        state = new Asn1Codec.ContextState();
        savedBuffer = ctx.GetBuffer();
        ctx.SetBuffer(state);
        data = Asn1Codec.StringUtil.cH(state.O());
        Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetCopyElement("page", ((string)(null)), (data), ((string)(null)), ((string)(null)))), ctx);
      }

      finally{
        ctx.SetBuffer(savedBuffer);
      }

      // page.linkbase gets its def value here so that the script src attributes at the end, which
      // all start with [page.linkbase], resolve against it.
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "page.linkbase", "[page.linkbase | def]", ((string)(null)), ((string)(null))))
      , ctx);
      // The two closing divs are written only when page.nowrap has no value, so a caller that sets
      // page.nowrap suppresses them.
      if (!Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement(((string)(null)), "page.nowrap", "hasvalue", ((string)(null))
      , ((string)(null)), ((string)(null)), ((string)(null)))), ctx)){
        Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler("\r\n      </div> \r\n    </div> ", false, false)), ctx);
      }
      Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler("\r\n    <div id=\"ifooter\">\r\n      <div id=\"richfooter\">\r" +
      "\n        <div class=\"content\">\r\n          <div id=\"copyri" +
      "ght\"><span style=\"white-space: nowrap;\">&copy;&nbsp;[null " +
      "| now(\'yyyy\')]&nbsp;[app.company] - All Rights Reserved.</spa" +
      "n></div>\r\n          <span style=\"white-space: nowrap;\">[Pr" +
      "odName()]&trade; 20[Version()|split(\".\",1)] - [Version()]</sp" +
      "an>\r\n        </div>\r\n      </div>\r\n    </div>", false, false)), ctx);
      if (Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement(((string)(null)), "app.name", "equals", "MelmeTro Connect", ((string)(null)), ((string)(null))
      )), ctx)){
        // The two modals are included only for one fixed app name and only when the REMOTE_USER
        // server variable has a value, that is, for an authenticated user. Both paths are resolved
        // relative to GetScriptPath().
        if (Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement(((string)(null)), "_request.server:REMOTE_USER", "hasvalue", ((string)(null))
        , ((string)(null)), ((string)(null)), ((string)(null)))), ctx)){
          Asn1Codec.IncludeTag.ExecuteScript(
          (new Asn1Codec.IncludeTag("~/includes/registerModal.rst", ((string)(null)), GetScriptPath()))
          , ctx);
          Asn1Codec.IncludeTag.ExecuteScript(
          (new Asn1Codec.IncludeTag("~/includes/licenseWarningModal.rst", ((string)(null)), GetScriptPath()))
          , ctx);
        }
      }
      Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler("\r\n\r\n  </body>\r\n\r\n  \r\n  <script src=\"[page.linkbase]ui/bootstrap" +
      "/js/bootstrap.min.js\"></script>\r\n  <script src=\"[page.link" +
      "base]ui/bootstrap/js/respond.min.js\"></script>\r\n\r\n  \r\n" +
      "  <script src=\"[page.linkbase]ui/datatables/js/jquery.dataTables.m" +
      "in.js\"></script>\r\n  <script src=\"[page.linkbase]ui/datatables" +
      "/js/dataTables.bootstrap.js\"></script>\r\n\r\n  \r\n  <script " +
      "src=\"[page.linkbase]ui/timepicker/js/bootstrap-timepicker.min.js" +
      "\"></script>\r\n\r\n  \r\n  <script src=\"[page.linkbase]ui/valida" +
      "tion/js/jquery.validate.min.js\"></script>\r\n\r\n  \r\n  <script src=" +
      "\"[page.linkbase]ui/fileupload/js/ajaxfileupload.js\"></script>\r\n" +
      "</html>\r\n\r\n", false, false)), ctx);
    }
    public Asn1Codec.KeywordBase GetRootKeyWord(){
      return this;
    }
    public void ExecMIROREL(Asn1Codec.RequestContext ctx){
      Asn1Codec.KeywordBase.B(this, ctx);
    }
  }
}
