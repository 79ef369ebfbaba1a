/*
 * Serves a user-creation page. When the post action applies, it checks User, Password and
 * ConfirmPassword, writes one line for the user into a realm file through the fileWrite operation,
 * and redirects to default.rst. It then renders the sign-up form. The post delegate and the page
 * body share pg.signuperror: the delegate sets it on a failed check or a handled error, and the
 * rendering code shows it in an alert and then clears it. Exec hands off the post action before
 * writing any markup, so that message already exists when the form is drawn.
 */
using System;
using MelmeTro;

namespace MelmeTro.includes {
  sealed partial class signup_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    public signup_rst() : base(null, null, null, "*")
    {
    }
    
    /// <summary>
    /// The X-Frame-Options header is added only when a current web context exists and
    /// ctx.output.V.E() returns at most 1; otherwise the page renders without it.
    /// </summary>
    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext _reqctx = Asn1Codec.ContextHolder.GetCurrent();
      if (_reqctx != null && ctx.output.V.E() <= 1) {
        Asn1Codec.ResponseWriter _resp = _reqctx.GetResponse();
        _resp.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }

      // The delegate works on its own context ctx1. A missing User gives "User is required.", and
      // a Password different from ConfirmPassword gives the mismatch message. The realm file is
      // written only when both checks pass.
      Asn1Codec.KeywordBase postAction = new Asn1Codec.KeywordBase("post", null, null, "*", delegate(Asn1Codec.RequestContext ctx1) {
        if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "User", "hasvalue", null, null, null, null), ctx1)) {
          if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "Password", "equals", "[ConfirmPassword]", null, null), ctx1)) {
            try
            {
              try
              {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "fileinput.file", "[_about.approot | pathcombine('../../../etc/melmetro.ami.realm') | getfullpath()]", null, null), ctx1);
                // The line is the user name, a colon and a space, the password, then a fixed
                // comma-separated role list. For User u1 and Password pw1 it becomes "u1:
                // pw1,server-administrator,content-administrator,admin,user,melmetro_admin".
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "fileinput.data", "[User]: [Password],server-administrator,content-administrator,admin,user,melmetro_admin", null, null), ctx1);
                // fileWrite reads the fileinput item built by the two lines above, so both must be
                // set first. The redirect is set only after this call returns without throwing.
                Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("fileWrite", "fileinput", null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, null, null, null, null), ctx1);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "_response.redirect", "default.rst", null, null), ctx1);
              }
              catch (Exception exc)
              {
                // Every exception is turned into a MIRORELException; other types are wrapped with
                // category system and the text from MimeCodecException.GetExceptionText.
                MIRORELException rsbexc = null;
                if (exc is MIRORELException) {
                  rsbexc = (MIRORELException) exc;
                }
                else {
                  rsbexc = new MIRORELException("system", Asn1Codec.MimeCodecException.GetExceptionText(exc));
                }

                // rethrow ends true when the wildcard catch handled the error, and the exception
                // is thrown again only when it stays false.
                bool rethrow = false;
                Asn1Codec.CatchStatement catcherror = new Asn1Codec.CatchStatement("*");
                if (!rethrow && Asn1Codec.CatchStatement.HandleException(catcherror, rsbexc, ctx1)) {
                  rethrow = true;
                  try
                  {
                    // The handled error's _description becomes the alert text. FinishCatch sits in
                    // the finally, so it runs even if this assignment throws.
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "pg.signuperror", "[_description]", null, null), ctx1);
                  }
                  finally
                  {
                    Asn1Codec.CatchStatement.FinishCatch(catcherror, ctx1);
                  }

                }

                if (!rethrow) {
                  throw rsbexc;
                }

              }
            }
            finally
            {
            }

          }
          else {
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "pg.signuperror", "Password and Confirm Password must match.", null, null), ctx1);
          }

        }
        else {
          Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "pg.signuperror", "User is required.", null, null), ctx1);
        }

        return;
      }, null, null);
      postAction.SetPath(GetScriptName());
      postAction.SetDirectory(GetScriptPath());
      // The metadata marks User, Password and ConfirmPassword as required inputs with one Result
      // output; the method list set next is empty.
      Asn1Codec.OperationInfo info = new Asn1Codec.OperationInfo("signup.rst");
      info.SetDefaultRequired(true);
      info.LoadFromString("<mirorel:info title=\"AddJettyUser\" description=\"Add a jetty user to the melmetro.ami.realm file.\" treatas=\"list\" >\n<input name=\"User\" description=\"Username\" required=\"True\" />\n<input name=\"Password\" description=\"Password\" required=\"True\" />\n<input name=\"ConfirmPassword\" description=\"ConfirmPassword\" required=\"True\" />\n<output name=\"Result\" description=\"The result.\"/>\n</mirorel:info>");
      info.SetMethods("");
      postAction.SetInfo(info);
      // The post action goes to KeywordBase.B before any form markup is written, so pg.signuperror
      // set by its delegate is visible to the check below.
      Asn1Codec.KeywordBase.B(postAction, ctx);
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n<div id=\"signupform\" class=\"panel panel-default\">\r\n  <div class=\"panel-heading\">\r\n    <strong>ユーザーを作成</strong>\r\n  </div>\r\n  <div class=\"panel-body\">", false, false), ctx);
      if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "pg.signuperror", "hasvalue", null, null, null, null), ctx)) {
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n      <div class=\"alert alert-danger\" role=\"alert\">[pg.signuperror]</div>", false, false), ctx);
        // The error is cleared right after it is written, so a later check of pg.signuperror in
        // the same context finds no value.
        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "pg.signuperror", "", null, null), ctx);
      }

      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n    <form class=\"form-horizontal\" role=\"form\" method=\"POST\" >", false, false), ctx);
      // The setting passes through def and tolower, so a value of false in any letter case, such
      // as FALSE, turns autocomplete off below.
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement("pg", "allowautocomplete", "[_settings.allowautocomplete | def | tolower]", null, null), ctx);
      // When pg.allowautocomplete is false, the markup adds a hidden no-password input and
      // autocomplete="new-password" on both password fields; any other value adds nothing. The
      // User field is prefilled with admin only when pg.user equals admin.
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n      [pg.allowautocomplete | equals('false', '<input type=\"password\" name=\"no-password\" class=\"mirorel-form-nosubmit\" value=\"\" style=\"display:none\"/>', '')]\r\n      <div class=\"form-group\">\r\n        <label for=\"user\" class=\"col-sm-3 control-label\">\r\n          ユーザー\r\n        </label>\r\n        <div class=\"col-sm-9\">\r\n          <input class=\"form-control\" name=\"User\" id=\"User\" placeholder='ユーザー' required=\"true\" type=\"user\" [pg.user | equals(\"admin\", \"value='admin'\", \"\") | def()]  tabindex=\"1\"/>\r\n        </div>\r\n      </div>\r\n      <div class=\"form-group\">\r\n        <label for=\"password\" class=\"col-sm-3 control-label\">\r\n          パスワード\r\n        </label>\r\n        <div class=\"col-sm-9\">\r\n          <input class=\"form-control\" name=\"Password\" id=\"Password\" placeholder='パスワード' required=\"true\" type=\"password\"  tabindex=\"2\" [pg.allowautocomplete | equals('false', 'autocomplete=\"new-password\"', '')]/>\r\n        </div>\r\n      </div>\r\n      <div class=\"form-group\">\r\n        <label for=\"confirmpassword\" class=\"col-sm-3 control-label\">\r\n          パスワード確認\r\n        </label>\r\n        <div class=\"col-sm-9\">\r\n          <input class=\"form-control\" name=\"ConfirmPassword\" id=\"ConfirmPassword\" placeholder='パスワード確認' required=\"true\" type=\"password\"  tabindex=\"2\" [pg.allowautocomplete | equals('false', 'autocomplete=\"new-password\"', '')]/>\r\n        </div>\r\n      </div>\r\n      <div class=\"form-group last\">\r\n        <div class=\"col-sm-offset-3 col-sm-9 btn-toolbar pull-right\">\r\n          <button type=\"submit\" class=\"btn btn-primary\">\r\n            ユーザーを作成\r\n          </button>\r\n          <button type=\"reset\" class=\"btn btn-default\">\r\n            リセット\r\n          </button>\r\n        </div>\r\n      </div>\r\n    </form>\r\n  </div>\r\n</div>", false, false), ctx);
    }
    
    public Asn1Codec.KeywordBase GetRootKeyWord() {
      return this;
    }

    public void ExecMIROREL(Asn1Codec.RequestContext ctx)
    {
      Asn1Codec.KeywordBase.B(this, ctx);
    }
  }
}
