/*
 * Renders the sign-in page into the request context. Exec first sets headers and context values:
 * the return URL, the action, a redirect for signed-in users, a user name and whether a signup
 * form is shown. It then prints HTML templates whose bracketed expressions read those values back,
 * so the setting steps must stay ahead of the printing that uses them. One of two blocks is
 * printed: the signup include or the login form. A second row may then carry a plain-HTTP warning.
 * ExecMIROREL hands the page object to KeywordBase.B, and GetRootKeyWord returns that same object.
 */
namespace MelmeTro
{
    using MelmeTro;
    
    using System.Data.Common;
    using System.Web;

    internal sealed class login_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        
        public login_rst() : 
                base(null, null, null, "*") {
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext httpResponse;
            httpResponse = Asn1Codec.ContextHolder.J();
            // The frame header is added only when ContextHolder.J() returns a context and
            // ctx.output.V.E() is not above 1. Otherwise the header step is skipped and rendering
            // goes on as usual.
            if ((((httpResponse == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.ResponseWriter httpResp;
                httpResp = httpResponse.GetResponse();
                httpResp.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // _session.returl is written only when returl passes the hasvalue check. A request
            // without it leaves any earlier session value in place.
            if ((Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "returl", "hasvalue", null, null, null, null), ctx))) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "_session.returl", "[returl]", null, null), ctx);
            }
            // action is set again from its own value through def(''), so it is present before the
            // later comparison with "error".
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "action", "[action | def('')]", null, null), ctx);
            // Both checks must pass before a redirect is set, and a missing flag skips the whole
            // block. Setting _response.redirect does not end Exec; the rest of the page still
            // runs. For example, a flag of "TRUE" and no returnurl query value gives a length of
            // 0, which picks default.rst. Any non-empty returnurl picks unauth.rst.
            if ((Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_request.auth:isauthenticated", "hasvalue", null, null, null, null), ctx))) {
                if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "_request.auth:isauthenticated", "equalsignorecase", "true", null, null), ctx))) {
                    if ((Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, null, "hasvalue", null, null, null, "[_request.querystring:returnurl | def() | getlength() | equals(\'0\')]"), ctx))) {
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "_response.redirect", "default.rst", null, null), ctx);
                    }
                    else {
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "_response.redirect", "unauth.rst", null, null), ctx);
                    }
                }
            }
            // The context buffer is swapped for a fresh ContextState while the user value is read
            // and copied into pg.user. The finally block puts the previous buffer back even if the
            // read or the copy throws, so later output still reaches it.
            Asn1Codec.ContextState writer = default(Asn1Codec.ContextState);
            Asn1Codec.OutputStream __iter_resource = null;
            try {
                writer = new Asn1Codec.ContextState();
                __iter_resource = ctx.GetBuffer();
                ctx.SetBuffer(writer);
                string user;
                user = Asn1Codec.StringUtil.cH(writer.O());
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement("pg", "user", user, null, null), ctx);
            }
            finally {
                ctx.SetBuffer(__iter_resource);
            }
            if ((Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_request.server:LOCAL_ADDR", "hasvalue", null, null, null, null), ctx))) {
                if ((Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_request.server:REMOTE_ADDR", "hasvalue", null, null, null, null), ctx))) {
                    if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "_request.server:LOCAL_ADDR", "notequals", "", null, null), ctx))) {
                        if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "_request.server:LOCAL_ADDR", "equals", "[_request.server:REMOTE_ADDR]", null, null), ctx))) {
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement("pg", "user", "admin", null, null), ctx);
                        }
                    }
                }
            }
            // This header is set on every request that reaches this point, whichever block is
            // shown below.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "_response.header:x-evdefen-login", "true", null, null), ctx);
            // The default is "false", so only the realm-file branch below can switch the page to
            // the signup include.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "pg.showcreateuser", "false", null, null), ctx);
            // This branch runs only when _about.env, lowercased, equals "java". The realm path is
            // resolved three directory levels above the application root.
            if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "\'[_about.env | tolower]\' == \'java\'", null), ctx))) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "ami.realm", "[_about.approot | pathcombine(\'../../../etc/melmetro.ami.realm\') | getfullpath()]", null, null), ctx);
                // pg.showcreateuser becomes "true" only when the realm file exists and its size is
                // 0.
                if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[ami.realm | fileexists] && [ami.realm | filesize] == 0", null), ctx))) {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "pg.showcreateuser", "true", null, null), ctx);
                }
            }
            // The hidden ReturnUrl field is printed only when ReturnUrl has a value. That value is
            // URL-encoded and then HTML-encoded before it goes into the attribute.
            if ((Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "ReturnUrl", "hasvalue", null, null, null, null), ctx))) {
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  <input name=\"ReturnUrl\" type=\"hidden\" value=\"[ReturnUrl | urlencode | htmlencode]\"/>", false, false), ctx);
            }
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<div class=\"row\">\r\n  <div class=\"col-sm-8 col-sm-offset-2 col-md-6 col-md-offset-3\">", false, false), ctx);
            // This branch prints either the signup include or the whole login form, never both.
            if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[pg.showcreateuser]", null), ctx))) {
                Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("~/includes/signup.rst", null, this.GetScriptPath()), ctx);
            }
            else {
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n        <div id=\"loginform\" class=\"panel panel-default\">\r\n          <div class=\"panel-heading\">\r\n            <strong>ログイン</strong>\r\n          </div>\r\n          <div class=\"panel-body\">\r\n", false, false), ctx);
                // The red error alert appears only when action equals "error" exactly.
                if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "action", "equals", "error", null, null), ctx))) {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n              <div class=\"alert alert-danger\" role=\"alert\">認証に失敗しました。ユーザー名とパスワードを再入力してください。</div>", false, false), ctx);
                }
                // The equals formatter picks the form target. When _about.env is 'net' it is
                // Login.aspx with ReturnUrl, which falls back to /default.rst before URL encoding.
                // Otherwise it is j_security_check.
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n            <form class=\"form-horizontal\" role=\"form\" method=\"POST\" action=\"[_about.env | equals(\'net\',\'Login.aspx?ReturnUrl=[ReturnUrl | def(/default.rst) | urlencode]\',\'j_security_check\')]\">", false, false), ctx);
                // The setting is lowercased so that the 'false' tests in the next template also
                // match values such as "False".
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement("pg", "allowautocomplete", "[_settings.allowautocomplete | def | tolower]", null, null), ctx);
                // When pg.allowautocomplete is 'false', the template adds a hidden no-password
                // input and autocomplete="new-password" on the password field. The username input
                // gets value='admin' only when pg.user equals "admin".
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n              [pg.allowautocomplete | equals(\'false\', \'<input type=\"password\" name=\"no-password\" class=\"mirorel-form-nosubmit\" value=\"\" style=\"display:none\"/>\', \'\')]\r\n              <div class=\"form-group\">\r\n                <label for=\"user\" class=\"col-sm-3 control-label\">\r\n                  ユーザー\r\n                </label>\r\n                <div class=\"col-sm-9\">\r\n                  <input class=\"form-control\" name=\"j_username\" id=\"j_username\" placeholder=\"ユーザー\" required=\"true\" type=\"user\" [pg.user | equals(\"admin\", \"value=\'admin\'\", \"\") | def()]  tabindex=\"1\"/>\r\n                </div>\r\n              </div>\r\n              <div class=\"form-group\">\r\n                <label for=\"password\" class=\"col-sm-3 control-label\">\r\n                  パスワード\r\n                </label>\r\n                <div class=\"col-sm-9\">\r\n                  <input class=\"form-control\" name=\"j_password\" id=\"j_password\" placeholder=\"パスワード\" required=\"true\" type=\"password\"  tabindex=\"2\" [pg.allowautocomplete | equals(\'false\', \'autocomplete=\"new-password\"\', \'\')]/>\r\n                </div>\r\n              </div>\r\n              <div class=\"form-group last\">\r\n                <div class=\"col-sm-offset-3 col-sm-9 btn-toolbar pull-right\">\r\n                  <button type=\"submit\" class=\"btn btn-primary\">\r\n                    サインイン\r\n                  </button>\r\n                  <button type=\"reset\" class=\"btn btn-default\">\r\n                    リセット\r\n                  </button>\r\n                </div>\r\n              </div>\r\n            </form>\r\n          </div>\r\n        </div>", false, false), ctx);
            }
            // Closes the form column and starts a second row. The script sets focus to j_username
            // when the document is ready.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n</div>\r\n\r\n<script language=\"javascript\">\r\n  $(function() {\r\n    $(\"#j_username\").focus();\r\n  });\r\n</script>\r\n    \r\n\r\n<div class=\"row\">\r\n  <div class=\"col-sm-8 col-sm-offset-2 col-md-6 col-md-offset-3\">", false, false), ctx);
            // The warning requires LOCAL_ADDR to differ from REMOTE_ADDR, which is the reverse of
            // the admin condition above, and HTTPS to equal OFF ignoring case. A same-address
            // request therefore never sees it.
            if ((Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_request.server:LOCAL_ADDR", "hasvalue", null, null, null, null), ctx))) {
                if ((Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_request.server:REMOTE_ADDR", "hasvalue", null, null, null, null), ctx))) {
                    if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "_request.server:LOCAL_ADDR", "notequals", "", null, null), ctx))) {
                        if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "_request.server:LOCAL_ADDR", "notequals", "[_request.server:REMOTE_ADDR]", null, null), ctx))) {
                            if ((Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_request.server:HTTPS", "hasvalue", null, null, null, null), ctx))) {
                                if ((Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "_request.server:HTTPS", "equalsignorecase", "OFF", null, null), ctx))) {
                                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n                <div class=\"alert alert-warning\" role=\"alert\">\r\n                  Note：この接続は安全ではありません。セキュアな接続を通じてログインするには、あなたのサーバーのSSL を有効化してください。\r\n                </div>", false, false), ctx);
                                }
                            }
                        }
                    }
                }
            }
            // Closes the second row opened by the earlier template, whether or not the warning was
            // printed.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n</div>\r\n", false, false), ctx);
        }

        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return (this);
        }
        
        /// <summary>
        /// Runs this page through KeywordBase.B with the given context.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
