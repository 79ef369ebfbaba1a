/*
 * Writes the license-install dialog into the response, choosing one of two variants after
 * config.rst has run. When the bracketed [lic.isbeta]==True expression holds, it emits a dialog
 * that only shows a notice. Otherwise it emits the install form in three ordered writes, with the
 * manual-copy instruction chosen by _about.env. The form ends with a script that fetches the
 * manual activation link and submits the form to src/installLicense.mirorel. Both variants use the
 * element id installLicenseModal, so anything that opens the dialog works with either one.
 */
using Asn1Codec;
namespace MelmeTro.includes
{
    /// <summary>
    /// Renders the license dialog. Beta builds get a notice with no form; other builds get the
    /// install form that posts to installLicense.mirorel.
    /// </summary>
    internal sealed class installLicenseModal_rst : KeywordBase, IMirorelPage
    {
        
        /// <summary>
        /// Needs no per-instance setup; the base constructor gets the same arguments as the other
        /// pages in this document, ending in "*".
        /// </summary>
        public installLicenseModal_rst() : 
                base(null, null, null, "*")
        {
        }
        
        /// <summary>
        /// Renders the dialog into ctx. The optional response-header step comes first, then
        /// config.rst, then one of the two markup variants.
        /// </summary>
        protected internal override void Exec(RequestContext ctx)
        {
            WebContext _curpage0;
            ResponseWriter headers;
            bool _g0 = false;
            _curpage0 = ContextHolder.J();
            // _g0 is true, and the header is skipped, when there is no current web context or
            // ctx.output.V.E() is above 1. For example, with a web context and a value of 1, the
            // header is added.
            _g0 = _curpage0 == null || ctx.output.V.E() > 1;
            if (!_g0)
            {
                headers = _curpage0.GetResponse();
                // SAMEORIGIN tells browsers to show this response inside a frame only when the
                // framing page has the same origin.
                headers.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The include runs before the beta test and before any markup is written, so any
            // values it sets are already in place when the condition and the writes below run.
            IncludeTag.ExecuteScript(new IncludeTag("config.rst", null, this.GetScriptPath()), ctx);
            // _g0 holds the negated result: the first branch, the beta notice, runs when the
            // expression is true, and the else branch, the install form, runs otherwise.
            _g0 = !IfStatement.EvaluateCondition(new IfStatement(null, null, "notnull", null, "[lic.isbeta]==True", null), ctx);
            if (!_g0)
            {
                // The beta variant is a closable dialog with an info alert naming
                // [app.namewiththe] and a pointer to the vendor site. It has no form and no footer
                // button, so nothing is posted from it.
                PrintTagHandler.WriteOutput(new PrintTagHandler(
"\r\n  <div class=\"modal fade\" id=\"installLicenseModal\" tabindex=\"-1\" role=\"dialog\" aria-labelledby=\"installLicenseModalLabel\" aria-hidden=\"true\">\r\n    <div class=\"modal-dialog\">\r\n      <div class=\"modal-content\">\r\n        <div class=\"modal-header\">\r\n          <button type=\"button\" class=\"close\" data-dismiss=\"modal\"><span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">閉じる</span></button>\r\n          <h4 class=\"modal-title\" id=\"installLicenseModalLabel\">ライセンスをインストール</h4>\r\n        </div>\r\n        <div class=\"modal-body\">\r\n          <div class=\"alert alert-info\" role=\"alert\">\r\n            [app.namewiththe] のバージョンは現在ベータです。\r\n          </div>\r\n          <h5>\r\n            最新のバージョンについては<a href=\"http://www.vendor.example/\" target=\"_blank\">www.vendor.example</a> を参照してください。\r\n          </h5>\r\n        </div>\r\n      </div>\r\n    </div>\r\n  </div>\r\n  ", false, false), ctx);
            }
            else
            {
                // This is the first of three writes that must stay in this order. It opens the
                // form, the hidden result alert and the numbered manual-install steps, then stops
                // inside the third list item; the next write fills that item and the write after
                // closes it.
                PrintTagHandler.WriteOutput(new PrintTagHandler(
"\r\n    <div class=\"modal fade\" id=\"installLicenseModal\" tabindex=\"-1\" role=\"dialog\" aria-labelledby=\"installLicenseModalLabel\" aria-hidden=\"true\">\r\n      <div class=\"modal-dialog\">\r\n        <div class=\"modal-content\">\r\n          <div class=\"modal-header\">\r\n            <button type=\"button\" class=\"close\" data-dismiss=\"modal\"><span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">閉じる</span></button>\r\n            <h4 class=\"modal-title\" id=\"installLicenseModalLabel\">新しいライセンスをインストール</h4>\r\n          </div>\r\n          <div class=\"modal-body\">\r\n            <p>\r\n              このアプリケーションの利用には有効なライセンスが必要です。以下の情報を入力してライセンスをインストールしてください。\r\n            </p>\r\n            <br/>\r\n            <form id=\"installLicenseForm\" name=\"installLicenseForm\" class=\"form-horizontal form-settings\" action=\"src/installLicense.mirorel\" role=\"form\" method=\"POST\" autocomplete=\"off\" data-success-message='ライセンスのインストールは成功しました。' novalidate=\"novalidate\">\r\n              <div class=\"form-result-static alert alert-dismissible fade in hidden\">\r\n                <button type=\"button\" class=\"close\" onclick=\"$(this).parent().hide();\">\r\n                  <span aria-hidden=\"true\">x</span><span class=\"sr-only\">閉じる</span>\r\n                </button>\r\n                <content></content>\r\n                次の手順で、このアプリケーションのライセンスを手動でインストールできます。:\r\n                \r\n                <ol>\r\n                  <li>\r\n                    リンクのとおりに \r\n                    <a id=\"install-link\" href=\"\" target=\"_blank\">製品ライセンスを手動でアクティベートする</a>\r\n                  </li>\r\n                  <li>\r\n                    ここにE メールを入力して、［キーのダウンロード］をクリックしてください。\r\n                  </li>\r\n                  <li>", false, false), ctx);
                // Chooses the folder named in the third step. When _about.env equals "net", the
                // text points to the app_data folder under the install directory; otherwise it
                // points to a folder under the home directory.
                _g0 = !IfStatement.EvaluateCondition(new IfStatement(null, "_about.env", "equals", "net", null, null), ctx);
                if (!_g0)
                {
                    PrintTagHandler.WriteOutput(new PrintTagHandler(
"\r\n                      ダウンロードされたファイルを\"%INSTALL_DIR%\\www\\app_data\\\" フォルダにコピーします。", false, false), ctx);
                }
                else
                {
                    PrintTagHandler.WriteOutput(new PrintTagHandler(
"\r\n                        ダウンロードされたファイルを\"~/EvdeFen/\" フォルダにコピーします。", false, false), ctx);
                }
                // Closes the open item and the alert, then adds the name, email and key fields,
                // prefilled through [x | def | htmlencode], plus a required terms checkbox, the
                // install button and the script. The button calls updateActivationLink, which
                // posts the fields with urlonly=True to installLicense.mirorel and copies
                // items[0].url into the install-link href, then submits the form. On success, the
                // script shows productkey and passes issub and expiredays to showSubValidUtil.
                // Backslashes before the script's square brackets set them apart from the
                // bracketed placeholders.
                PrintTagHandler.WriteOutput(new PrintTagHandler(
"\r\n                  </li>\r\n                </ol>\r\n                <p>\r\n                  ライセンスのインストールの問題が解決しない場合には、弊社サポートまでご連絡ください <a href='mailto:support@vendor.example'>support@vendor.example</a>。\r\n                </p>\r\n              </div>\r\n              <div class=\"form-group\">\r\n                <label for=\"name\" class=\"col-md-3 control-label\">名前:</label>\r\n                <div class=\"col-md-8\">\r\n                  <input id=\"activation_name\" type=\"text\" class=\"form-control\" name=\"name\" placeholder='名前' value=\"[name | def | htmlencode]\" required=\"\" aria-required=\"true\" />\r\n                </div>\r\n              </div>\r\n              \r\n              <div class=\"form-group\">\r\n                <label for=\"email\" class=\"col-md-3 control-label\">E メール:</label>\r\n                <div class=\"col-md-8\">\r\n                  <input id=\"activation_email\" type=\"email\" class=\"form-control\" name=\"email\" placeholder='E メール' value=\"[email | def | htmlencode]\" required=\"\" aria-required=\"true\" />\r\n                </div>\r\n              </div>\r\n              \r\n              <div class=\"form-group\">\r\n                <label for=\"key\" class=\"col-md-3 control-label\">プロダクトキー:</label>\r\n                <div class=\"col-md-8\">\r\n                  <input id=\"activation_key\" type=\"text\" class=\"form-control\" name=\"key\" placeholder=\"XXXX-XXXX-XXXX-XXXX-XXXX\" value=\"[key | def | htmlencode]\" required=\"\" aria-required=\"true\" />\r\n                </div>\r\n              </div>\r\n              <div class=\"form-group\">\r\n                <div class=\"col-sm-12\">\r\n                  <div class=\"checkbox\">\r\n                    <label for=\"full_termsbox\">\r\n                      <input type=\"checkbox\"\r\n                              id=\"full_termsbox\"\r\n                              name=\"full_termsbox\"\r\n                              required=\"true\"></input>\r\n                      <span>I agree to the <a href=\"help/[app.target]/copyright.rst\" target=\"_blank\">Terms and Conditions</a>.</span>\r\n                    </label>\r\n                  </div>\r\n                </div>\r\n              </div>\r\n            </form>\r\n          </div>\r\n          <div class=\"modal-footer\">\r\n            <button id=\"install-lic-btn\" type=\"button\" class=\"btn btn-primary\" onclick=\"updateActivationLink(); $('#installLicenseForm').submit();\" data-loading-text='インストール中...'>ライセンスをインストール</button>\r\n          </div>\r\n          <script type=\"text/javascript\">\r\n            $(document).ready(function() {\r\n              $(\"#installLicenseForm\").on(\"success\", function(event, result) {\r\n                $(\"#productkey\").text(result.productkey);\r\n                mirorel.about.showSubValidUtil(result.issub, result.expiredays);\r\n              });\r\n            });\r\n            function updateActivationLink() {\r\n              var args = {};\r\n              args\\[\"name\"\\] = $(\"#activation_name\").val();\r\n              args\\[\"email\"\\] = $(\"#activation_email\").val();\r\n              args\\[\"key\"\\] = $(\"#activation_key\").val();\r\n              args\\[\"urlonly\"\\] = \"True\";\r\n              $.post(\"src/installLicense.mirorel?@json&@fmtoptions=exparen\", args, function($data) {\r\n                var result = $data.items\\[0\\];\r\n                $(\"#install-link\").attr(\"href\", result.url);\r\n              });\r\n            }\r\n          </script>\r\n        </div>\r\n      </div>\r\n    </div>", false, false), ctx);
            }
        }
        
        /// <summary>
        /// The page is its own root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord()
        {
            return this;
        }
        
        /// <summary>
        /// This is the IMirorelPage entry point; it passes this page and the context to
        /// KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
