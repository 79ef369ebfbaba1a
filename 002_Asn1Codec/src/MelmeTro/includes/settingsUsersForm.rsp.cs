/*
 * Serves a settings page for user accounts and their API permissions, and handles a settings post
 * for that page. On each request, Exec may add a framing header, runs the shared config include,
 * and registers a "post" keyword bound to the static OnPost handler. It then writes the page in
 * three pieces: the table and two modal forms with most of their script, an optional page-length
 * entry, and the rest of the table setup. The emitted client script loads rows from
 * src/usersRequest.rsd and sends add, edit and delete requests to src/users.rsd. OnPost runs only
 * when the request carries "server-settings", copying the posted form fields into "tmp" and then
 * into "_settings".
 */
using System;
using Asn1Codec;

namespace MelmeTro.includes {
  internal sealed partial class settingsUsersForm_rst : KeywordBase, IMirorelPage {
    
    /// <summary>
    /// Shared by every instance of the page. It is created on the first Exec that finds it null and
    /// then reused, so each request binds the same delegate to OnPost instead of allocating a new
    /// one.
    /// </summary>
    private static ContextAction postAction;

    /// <summary>
    /// Passes null for the first three base arguments and "*" for the fourth, the same pattern that
    /// Exec uses for the nested "post" keyword.
    /// </summary>
    public settingsUsersForm_rst()
      : base(null, null, null, "*") {
    }

    /// <summary>
    /// Order matters here. The header is added first, then the config include runs, then the post
    /// handler is registered, and only then is the page body written. Writing happens in three
    /// PrintTagHandler calls so that the optional pageLength line can sit inside the DataTables
    /// options object.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {
      // This may return null, for example when there is no web request behind the context. In that
      // case the header step below is skipped and the rest of the page is still rendered.
      WebContext webContext = ContextHolder.J();
      // The header is added only when a web context exists and ctx.output.V.E() returns 1 or less.
      // If either condition fails, the page renders without the header.
      if(!(webContext == null || ctx.output.V.E() > 1L)) {
        // The response comes from the web context, not from ctx, so the header goes onto the HTTP
        // response rather than into the page text.
        ResponseWriter response = webContext.GetResponse();
        // SAMEORIGIN lets browsers show this page in a frame only when the framing page has the
        // same origin.
        response.AddHeader(
        "X-Frame-Options", 
        "SAMEORIGIN");
      }
      // Runs ~/includes/config.rst before anything else on the page, passing this script's path so
      // the include is resolved from the page's own directory.
      IncludeTag.ExecuteScript(new IncludeTag(
      "~/includes/config.rst", 
      null, 
      GetScriptPath()), ctx);
      // This is a lazy, one-time creation. Without the null check, each request would wrap OnPost
      // in a new ContextAction.
      if(postAction == null) {
        // OnPost is static, so the delegate holds no reference to a page instance and can safely
        // be kept in the static field.
        postAction = new ContextAction(OnPost);
      }
      // Builds a keyword named "post" whose action is postAction. The "*" in the fourth position
      // matches what the page's own constructor passes to its base.
      KeywordBase postKeyword = new KeywordBase("post", null, null, "*", postAction, null, null);
      // The path and directory are copied from this page, so the nested keyword is tied to the
      // same script location as the page that created it.
      postKeyword.SetPath(GetScriptName());
      postKeyword.SetDirectory(GetScriptPath());
      // The nested keyword is handed to KeywordBase.B with the current context before any page
      // text is written.
      KeywordBase.B(postKeyword, ctx);
      // The first block holds the users table and the add and edit modals. Add posts with POST and
      // edit uses PUT, both to src/users.rsd. The edit form keeps the old name in a hidden User
      // field and the new name in NewUser. load_EditUserModal reads the row cells td:eq(1) to
      // td:eq(6) as username, authtoken, method, maxrequest, maxconcurrent and active, so these
      // must stay in the same order as the columns list. It only ever checks boxes and never
      // unchecks them, so the hidden.bs.modal handler that calls mirorel.clearForm is what stops
      // one edit's state from carrying over to the next.
      PrintTagHandler.WriteOutput(new PrintTagHandler(
      "\r\n\r\n<h4 class=\"page-header\">ユーザー</h4>\r\n\r\n<p>\r\n  " +
      "このテーブルはユーザーのリストと対応するAPI エンドポイントの権限のリストを保有し" +
      "ます。\r\n</p>\r\n<div class=\"table-container\" id=\"accessUsersContainer\"" +
      ">\r\n  <table id=\"usersTable\" class=\"table table-hover table-bordered tabl" +
      "e-striped table-condensed dataTable\" width=\"100%\">\r\n    <thead>\r\n     " +
      " <tr>\r\n        <th><input class=\"checkbox-toggle-all pointercursor\" id=" +
      "\"userToggleAll\" type=\"checkbox\"></th>\r\n        <th>ユーザー</th>\r\n        <" +
      "th>Auth トークン</th>\r\n        <th>権限</th>\r\n        <th>Max.Requests P" +
      "er Hour</th>\r\n        <th>Max.Concurrent Requests</th>\r\n        <th>アク" +
      "ティブ</th>\r\n      </tr>\r\n    </thead>\r\n    <tbody id=\"users-tbody\"" +
      ">\r\n    </tbody>\r\n  </table>\r\n</div>\r\n\r\n<div class=\"modal fade\" id=\"" +
      "addUserModal\" tabindex=\"-1\" role=\"dialog\" aria-labelledby=\"addUserModalL" +
      "abel\" aria-hidden=\"true\" data-backdrop=\"static\" data-keyboard=\"false\">\r" +
      "\n  <div class=\"modal-dialog\">\r\n    <div class=\"modal-content\">\r\n     " +
      " <div class=\"modal-header\">\r\n        <button type=\"button\" class=\"clos" +
      "e\" data-dismiss=\"modal\"><span aria-hidden=\"true\">&times;</span><span cla" +
      "ss=\"sr-only\">閉じる</span></button>\r\n        <h4 class=\"modal-title\" id=" +
      "\"addUserModalLabel\">ユーザーを追加</h4>\r\n      </div>\r\n      <div class=\"m" +
      "odal-body\">\r\n        <form class=\"form-horizontal form-settings\" id=\"ad" +
      "dUserForm\" name=\"addUserForm\" action=\"src/users.rsd\" role=\"form\" method" +
      "=\"POST\" autocomplete=\"off\" novalidate=\"novalidate\" data-success-message=" +
      "'ユーザーが作成されました。'>\r\n          <div class=\"form-result-static alert al" +
      "ert-dismissible fade in hidden\"><button type=\"button\" class=\"close\" onc" +
      "lick=\"$(this).parent().hide();\"><span aria-hidden=\"true\">&times;</span><s" +
      "pan class=\"sr-only\">閉じる</span></button><content></content></div>\r\n        " +
      "  <div class=\"form-group\">\r\n            <label for=\"User\" class=\"col" +
      "-sm-4 control-label\">ユーザー:</label>\r\n            <div class=\"col-sm-8\">" +
      "\r\n              <input type=\"text\" onkeyup=\"this.value=this.value.repla" +
      "ce(/\\[, \\]/g,'')\" class=\"form-control\" name=\"User\" id=\"User\" required" +
      "=\"\" aria-required=\"true\"/>\r\n            </div>\r\n          </div>\r\n    " +
      "      <div class=\"form-group\">\r\n            <label for=\"Privileges\" cl" +
      "ass=\"col-sm-4 control-label\">権限:</label>\r\n            <div class=\"col-s" +
      "m-8\">\r\n              <div class=\"checkbox\">\r\n                <label>\r\n  " +
      "                <input type=\"checkbox\" name=\"Privileges\" value=\"GET\" " +
      "checked> GET\r\n                </label>\r\n              </div>\r\n             " +
      " <div class=\"checkbox\">\r\n                <label>\r\n                  <inp" +
      "ut type=\"checkbox\" name=\"Privileges\" value=\"POST\"> POST\r\n                " +
      "</label>\r\n              </div>\r\n              <div class=\"checkbox\">\r\n       " +
      "         <label>\r\n                  <input type=\"checkbox\" name=\"Privileg" +
      "es\" value=\"PUT,MERGE,PATCH\"> PUT, MERGE, PATCH\r\n                </label>\r\n   " +
      "           </div>\r\n              <div class=\"checkbox\">\r\n                <label" +
      ">\r\n                  <input type=\"checkbox\" name=\"Privileges\" value=\"DELE" +
      "TE\"> DELETE\r\n                </label>\r\n              </div>\r\n            <" +
      "/div>\r\n          </div>\r\n          <div class=\"form-group\">\r\n            <l" +
      "abel for=\"maxrequest\" class=\"col-sm-4 control-label\">Max.リクエスト（hr）:<" +
      "/label>\r\n            <div class=\"col-sm-2\">\r\n              <input type=\"tex" +
      "t\" class=\"form-control\" name=\"maxrequest\" data-toggle=\"popover\" data-" +
      "html=\"true\" data-trigger=\"hover\" data-placement=\"top\"\r\n          data-cont" +
      "ent=\"<p>このユーザーの一時間毎の最大リクエスト数。空白の場合、デフォルト値が適用されます。" +
      "</p>\" value=\"\"/>\r\n            </div>\r\n            <div class=\"col-sm-6 con" +
      "trol-label\">\r\n              <i class=\"pull-left\">* Default ([_settings.defau" +
      "ltmaxrequest | def('1000')])</i>\r\n            </div>\r\n          </div>\r\n    " +
      "      <div class=\"form-group\">\r\n            <label for=\"maxconcurrent\" " +
      "class=\"col-sm-4 control-label\">Max.Concurrent:</label>\r\n            <div cla" +
      "ss=\"col-sm-2\">\r\n              <input type=\"text\" class=\"form-control\" name=" +
      "\"maxconcurrent\" data-toggle=\"popover\" data-html=\"true\" data-trigger=\"ho" +
      "ver\" data-placement=\"top\"\r\n          data-content=\"<p>このユーザーの最大同時リクエス" +
      "ト数。空白の場合、デフォルト値が適用されます。</p>\" value=\"\"/>\r\n            </div>\r" +
      "\n            <div class=\"col-sm-6 control-label\">\r\n              <i class=\"" +
      "pull-left\">* Default ([_settings.defaultmaxconcurrent | def('100')])</i>\r\n " +
      "           </div>\r\n          </div>\r\n          <div class=\"form-group\">\r\n  " +
      "          <label for=\"active\" class=\"col-sm-4 control-label\">アクティブ:</" +
      "label>\r\n            <div class=\"col-sm-8\">\r\n              <div class=\"ch" +
      "eckbox\">\r\n                <label>\r\n                  <input type=\"checkbox" +
      "\" class=\"" +
      "isactive\" name=\"isActive\" checked>&nbsp;</input>\r\n" +
      "                  <input type=\"hidden\" class=\"active\" name=\"Active\" value=\"True\"></input>\r\n" +
      "                </label>\r\n              </div>\r\n            </div>\r\n          </div>\r\n" +
      "        </form>\r\n      </div>\r\n      <div class=\"modal-footer\">\r\n" +
      "        <button type=\"button\" class=\"btn btn-default\" data-dismiss=\"modal\">閉じる</button>\r\n" +
      "        <button type=\"button\" class=\"btn btn-primary\" onclick=\"mirorel.cd.users.add_user();\">変更を保存</button>\r\n" +
      "      </div>\r\n    </div>\r\n  </div>\r\n</div>\r\n\r\n\r\n" +
      "<div class=\"modal fade\" id=\"editUserModal\" tabindex=\"-1\" role=\"dialog\" aria-labelledby=\"editUserModalLabel\" aria-hidden=\"true\" data-backdrop=\"static\" data-keyboard=\"false\">\r\n" +
      "  <div class=\"modal-dialog\">\r\n    <div class=\"modal-content\">\r\n      <div class=\"modal-header\">\r\n" +
      "        <button type=\"button\" class=\"close\" data-dismiss=\"modal\"><span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">閉じる</span></button>\r\n" +
      "        <h4 class=\"modal-title\" id=\"editUserModalLabel\">ユーザーを編集</h4>\r\n      </div>\r\n      <div class=\"modal-body\">\r\n" +
      "        <form class=\"form-horizontal form-settings\" id=\"editUserForm\" name=\"editUserForm\" action=\"src/users.rsd\" role=\"form\" method=\"PUT\" autocomplete=\"off\" novalidate=\"novalidate\" data-success-message='ユーザーが作成されました。'>\r\n" +
      "          <div class=\"form-result-static alert alert-dismissible fade in hidden\"><button type=\"button\" class=\"close\" onclick=\"$(this).parent().hide();\"><span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">閉じる</span></button><content></content></div>\r\n" +
      "          <div class=\"form-group\">\r\n            <label for=\"User\" class=\"col-sm-4 control-label\">ユーザー:</label>\r\n            <div class=\"col-sm-8\">\r\n" +
      "              <input type=\"text\" onkeyup=\"this.value=this.value.replace(/\\[, \\]/g,'')\" class=\"form-control\" name=\"NewUser\" id=\"NewUser\" required=\"\" aria-required=\"true\" />\r\n" +
      "              <input type=\"hidden\" name=\"User\" />\r\n            </div>\r\n          </div>\r\n" +
      "          <div class=\"form-group\">\r\n            <label for=\"User\" class=\"col-sm-4 control-label\">Auth トークン:</label>\r\n            <div class=\"col-sm-8\">\r\n              <div class=\"input-group\">\r\n" +
      "                <input type=\"text\" id=\"editToken\" class=\"form-control\" name=\"Authtoken\" id=\"Authtoken\" readonly=\"true\"/>\r\n" +
      "                <span class=\"input-group-btn\">\r\n" +
      "                  <button class=\"btn btn-default\" type=\"button\" onclick=\"mirorel.generateNewToken($('#editToken'));\"><i class=\"fa fa-refresh\"></i>&nbsp;</button>\r\n" +
      "                </span>\r\n              </div>\r\n            </div>\r\n          </div>\r\n" +
      "          <div class=\"form-group\">\r\n            <label for=\"Privileges\" class=\"col-sm-4 control-label\">権限:</label>\r\n            <div class=\"col-sm-8\">\r\n" +
      "              <div class=\"checkbox\">\r\n                <label>\r\n                  <input type=\"checkbox\" id=\"GET\" name=\"Privileges\" value=\"GET\"> GET\r\n                </label>\r\n              </div>\r\n" +
      "              <div class=\"checkbox\">\r\n                <label>\r\n                  <input type=\"checkbox\" id=\"POST\" name=\"Privileges\" value=\"POST\"> POST\r\n                </label>\r\n              </div>\r\n" +
      "              <div class=\"checkbox\">\r\n                <label>\r\n                  <input type=\"checkbox\" id=\"PUT\" name=\"Privileges\" value=\"PUT,MERGE,PATCH\"> PUT, MERGE, PATCH\r\n                </label>\r\n              </div>\r\n" +
      "              <div class=\"checkbox\">\r\n                <label>\r\n                  <input type=\"checkbox\" id=\"DELETE\" name=\"Privileges\" value=\"DELETE\"> DELETE\r\n                </label>\r\n              </div>\r\n" +
      "            </div>\r\n          </div>\r\n" +
      "          <div class=\"form-group\">\r\n            <label for=\"maxrequest\" class=\"col-sm-4 control-label\">Max.リクエスト（hr）:</label>\r\n            <div class=\"col-sm-2\">\r\n" +
      "            <input type=\"text\" class=\"form-control\" name=\"maxrequest\" data-toggle=\"popover\" data-html=\"true\" data-trigger=\"hover\" data-placement=\"top\"\r\n" +
      "        data-content=\"<p>このユーザーの一時間毎の最大リクエスト数。空白の場合、デフォルト値が適用されます。</p>\" value=\"0\"/>\r\n" +
      "            </div>\r\n            <div class=\"col-sm-6 control-label\">\r\n              <i class=\"pull-left\">* Default ([_settings.defaultmaxrequest | def('1000')])</i>\r\n            </div>\r\n          </div>\r\n" +
      "          <div class=\"form-group\">\r\n            <label for=\"maxconcurrent\" class=\"col-sm-4 control-label\">Max.Concurrent:</label>\r\n            <div class=\"col-sm-2\">\r\n" +
      "            <input type=\"text\" class=\"form-control\" name=\"maxconcurrent\" data-toggle=\"popover\" data-html=\"true\" data-trigger=\"hover\" data-placement=\"top\"\r\n" +
      "        data-content=\"<p>このユーザーの最大同時リクエスト数。空白の場合、デフォルト値が適用されます。</p>\" value=\"0\"/>\r\n" +
      "            </div>\r\n            <div class=\"col-sm-6 control-label\">\r\n              <i class=\"pull-left\">* Default ([_settings.defaultmaxconcurrent | def('100')])</i>\r\n            </div>\r\n          </div>\r\n" +
      "          <div class=\"form-group\">\r\n            <label for=\"active\" class=\"col-sm-4 control-label\">アクティブ:</label>\r\n            <div class=\"col-sm-8\">\r\n              <div class=\"checkbox\">\r\n                <label>\r\n" +
      "                  <input type=\"checkbox\" class=\"isactive\" name=\"isActive\">&nbsp;</input>\r\n                  <input type=\"hidden\" class=\"active\" name=\"Active\"></input>\r\n" +
      "                </label>\r\n              </div>\r\n            </div>\r\n          </div>\r\n        </form>\r\n      </div>\r\n      <div class=\"modal-footer\">\r\n" +
      "        <button type=\"button\" class=\"btn btn-default\" data-dismiss=\"modal\">閉じる</button>\r\n" +
      "        <button type=\"button\" class=\"btn btn-primary\" onclick=\"mirorel.cd.users.edit_user();\">変更を保存</button>\r\n" +
      "      </div>\r\n    </div>\r\n  </div>\r\n</div>\r\n\r\n" +
      "<script id=\"scriptInit\" type=\"text/javascript\">\r\n  mirorel.cd.users = mirorel.cd.users || {};\r\n" +
      "  var defaultMaxRequest = \"Default ([_settings.defaultmaxrequest | def('1000')])\";\r\n" +
      "  var defaultMaxConcurrent = \"Default ([_settings.defaultmaxconcurrent | def('100')])\";\r\n\r\n" +
      "  mirorel.cd.users.onUsersSelected = function(event) {\r\n" +
      "    var selectedCount = $(\"#usersTable .userCheckBox:checked\").size();\r\n    var elem = $(this);\r\n" +
      "    if($(event.target).is(\"input.userCheckBox\")) {\r\n      $(\"#usersTable #userToggleAll\").removeAttr(\"checked\");\r\n" +
      "      if (elem.hasClass(\"user-selected-row\")) {\r\n        elem.removeClass(\"user-selected-row\");\r\n" +
      "        elem.find(\"input\\[type=checkbox\\]\").removeAttr(\"checked\");\r\n      } else {\r\n" +
      "        elem.addClass(\"user-selected-row\");\r\n        elem.find(\"input\\[type=checkbox\\]\").prop(\"checked\", \"checked\");\r\n      }\r\n    } else {\r\n" +
      "      $(\"#usersTable\").find(\"input\\[type='checkbox'\\]\").removeAttr(\"checked\");\r\n" +
      "      $(\"#users-tbody tr.user-selected-row\").each(function(){\r\n        $(this).removeClass(\"user-selected-row\");\r\n      });\r\n" +
      "      elem.addClass(\"user-selected-row\");\r\n      elem.find(\"input\\[type=checkbox\\]\").prop(\"checked\", \"checked\");\r\n      selectedCount = 1;\r\n    }\r\n" +
      "    if(selectedCount == $(\"#users-tbody tr\").size()) {\r\n      $(\"#usersTable #userToggleAll\").prop(\"checked\", \"checked\");\r\n    }\r\n" +
      "    if(selectedCount == 0) {\r\n      $(\"#edit-btn\").addClass(\"disabled\");\r\n      $(\"#del-btn\").addClass(\"disabled\");\r\n" +
      "    } else if(selectedCount == 1) {\r\n      $(\"#edit-btn\").removeClass(\"disabled\");\r\n      $(\"#del-btn\").removeClass(\"disabled\");\r\n" +
      "    } else {\r\n      $(\"#edit-btn\").addClass(\"disabled\");\r\n      $(\"#del-btn\").removeClass(\"disabled\");\r\n    }\r\n  }\r\n\r\n" +
      "  mirorel.cd.users.add_user = function(elem) {\r\n    var form = $('#addUserForm');\r\n" +
      "    form.find(\".active\").val(form.find(\".isactive\").prop('checked') ? \"True\" : \"False\");\r\n" +
      "    form.one(\"success\", function (e, result) {\r\n      $(\"#usersTable\").DataTable().ajax.reload();\r\n      $(\"#addUserModal\").modal('hide');\r\n" +
      "    });\r\n    form.submit();\r\n  }\r\n\r\n" +
      "  mirorel.cd.users.edit_user = function() {\r\n    var form = $('#editUserForm');\r\n" +
      "    form.find(\".active\").val(form.find(\".isactive\").prop('checked') ? \"True\" : \"False\");\r\n" +
      "    form.one(\"success\", function (e, result) {\r\n      $(\"#usersTable\").DataTable().ajax.reload();\r\n      $(\"#editUserModal\").modal('hide');\r\n" +
      "    });\r\n    form.submit();\r\n  }\r\n\r\n" +
      "  mirorel.cd.users.delete_user = function() {\r\n    var users = null;\r\n" +
      "    $(\"#users-tbody tr.user-selected-row\").each(function(){\r\n      var tmp = $(this).find(\"td:eq(1)\").text();\r\n" +
      "      if(users == null) {\r\n        users = tmp;\r\n      } else {\r\n        users += \", \" + tmp;\r\n      }\r\n    });\r\n\r\n" +
      "    if (confirm(mirorel.evalTemplate('本当に次のユーザー$user$ を削除しますか？', {\"user\": \"\\\\r\\\\n\" + users}))) {\r\n" +
      "      $.ajax({\r\n        type: \"DELETE\",\r\n        url: \"src/users.rsd?@json\",\r\n        data: { \"user\": users },\r\n        traditional: true,\r\n" +
      "        success: function (data, textStatus, jqXHR) {\r\n" +
      "          if (data.items && data.items.length > 0 && data.items\\[0\\]\\[\"mirorel:emessage\"\\]) {\r\n" +
      "            alert('ユーザー削除時のエラー'+ data.items\\[0\\]\\[\"mirorel:emessage\"\\]);\r\n          } else {\r\n" +
      "            $(\"#usersTable\").DataTable().ajax.reload();\r\n            $(\"#edit-btn\").addClass(\"disabled\");\r\n            $(\"#del-btn\").addClass(\"disabled\");\r\n" +
      "          }\r\n        }\r\n      });\r\n    }\r\n  }\r\n\r\n" +
      "  mirorel.cd.users.load_EditUserModal = function() {\r\n   var selectedRow = $(\"#users-tbody tr.user-selected-row\");\r\n" +
      "   if (!selectedRow\\[0\\]) {\r\n     alert('編集するにはユーザーを選択する必要があります。');\r\n   } else {\r\n" +
      "     $(\"#editUserForm :input\\[name='User'\\], #editUserForm :input\\[name='NewUser'\\]\").val(selectedRow.find(\"td:eq(1)\").text());\r\n" +
      "     $(\"#editUserForm :input\\[name='Authtoken'\\]\").val(selectedRow.find(\"td:eq(2)\").text());\r\n" +
      "     var privileges = selectedRow.find(\"td:eq(3)\").text().split(\",\");\r\n     for (i = 0; i < privileges.length; i++) {\r\n" +
      "       if (privileges\\[i\\] == \"*\") {\r\n         $(\"#editUserForm :input\\[name='Privileges'\\]\").prop(\"checked\", \"checked\");\r\n       } else {\r\n" +
      "         $(\"#editUserForm :input\\[id='\" + privileges\\[i\\] + \"']\").prop(\"checked\", \"checked\");\r\n       }\r\n     }\r\n" +
      "     var maxrequest = selectedRow.find(\"td:eq(4)\").text();\r\n     var maxconcurrent = selectedRow.find(\"td:eq(5)\").text();\r\n\r\n" +
      "     if(maxrequest == defaultMaxRequest) {\r\n       maxrequest = \"\";\r\n     }\r\n\r\n" +
      "     if(maxconcurrent == defaultMaxConcurrent) {\r\n       maxconcurrent = \"\";\r\n     }\r\n\r\n" +
      "     if( maxrequest == \"Unlimited (0)\") {\r\n       maxrequest = \"0\";\r\n     }\r\n\r\n" +
      "     if(maxconcurrent == \"Unlimited (0)\") {\r\n       maxconcurrent = \"0\";\r\n     }\r\n\r\n" +
      "     $(\"#editUserForm :input\\[name='maxrequest'\\]\").val(maxrequest);\r\n     $(\"#editUserForm :input\\[name='maxconcurrent'\\]\").val(maxconcurrent);\r\n" +
      "     if(selectedRow.find(\"td:eq(6)\").text() == \"True\") {\r\n" +
      "       $(\"#editUserForm :input\\[name='isActive'\\]\").prop(\"checked\", \"checked\");\r\n       $(\"#editUserForm :input\\[name='Active'\\]\").val(\"True\");\r\n     }\r\n" +
      "     $('#editUserModal').modal('show');\r\n   }\r\n  }\r\n\r\n" +
      "  $(\"#addUserModal\").on('hidden.bs.modal', function (e) {\r\n    mirorel.clearForm($(\"#addUserForm\"));\r\n  });\r\n\r\n" +
      "  $(\"#editUserModal\").on('hidden.bs.modal', function (e) {\r\n    mirorel.clearForm($(\"#editUserForm\"));\r\n  });\r\n" +
      "  mirorel.cd.users.inToggleALLSelected = function(event) {\r\n    mirorel.toggleSelected(event);\r\n" +
      "    var selectedCount = $(\"#usersTable .userCheckBox:checked\").size();\r\n    if (selectedCount > 0) {\r\n" +
      "      $(\"#users-tbody .userCheckBox:checked\").each(function(){\r\n        $(this).parent().parent().addClass(\"user-selected-row\")\r\n      });\r\n" +
      "      if(selectedCount == 1) {\r\n        $(\"#edit-btn\").removeClass(\"disabled\");\r\n      } else {\r\n        $(\"#edit-btn\").addClass(\"disabled\");\r\n      }\r\n" +
      "      $(\"#del-btn\").removeClass(\"disabled\");\r\n    } else {\r\n" +
      "      $(\"#users-tbody tr.user-selected-row\").each(function(){\r\n        $(this).removeClass(\"user-selected-row\")\r\n      });\r\n" +
      "      $(\"#edit-btn\").addClass(\"disabled\");\r\n      $(\"#del-btn\").addClass(\"disabled\");\r\n    }\r\n  }\r\n" +
      "  $(document).ready( function () {\r\n    var options = {\r\n      serverSide: true,\r\n      searching: false,\r\n      autoWidth: false,\r\n" +
      "      sDom: \"<'row'<'col-md-4 edit-bar'><'col-md-3 search-bar pull-right'>r>t<'row'<'col-md-4'i><'col-md-3'l><'col-md-5 pull-right'p>>\",\r\n" +
      "      lengthMenu: \\[10, 20, 50\\],",
      false, false), ctx);
      // Tests whether _settings.recordsperpage has a value before writing the pageLength option.
      // The first block ends right after "lengthMenu: [10, 20, 50]," so the options object stays
      // valid whether or not this entry is inserted.
      if(CheckStatement.EvaluateCheck(new CheckStatement(null, 
      "_settings.recordsperpage", 
      "hasvalue", null, null, null, null), ctx)) {
        // This entry, like every segment of the options object, ends with a comma, so the
        // rowCallback entry written next can follow it directly. When the check fails, DataTables
        // uses its own default page length.
        PrintTagHandler.WriteOutput(new PrintTagHandler(
        "\r\n        pageLength: [_settings.recordsperpage],",
        false, false), ctx);
      }
      // rowCallback adds a row checkbox and turns the limit cells into text. A limit above 0 is
      // shown as the number, 0 is shown as "Unlimited (0)", and below 0 shows the Default text.
      // For example, maxrequest -1 shows defaultMaxRequest, and 500 shows 500. load_EditUserModal
      // reverses this mapping: "Unlimited (0)" becomes "0" and the Default text becomes an empty
      // field. preAjax sends $filter as an empty string when the search box is blank. Typing "ad"
      // sends "substringof('ad', username) eq True" instead.
      PrintTagHandler.WriteOutput(new PrintTagHandler(
      "\r\n      rowCallback: function (row, data) {\r\n        $(row).click(mirorel" +
      ".cd.users.onUsersSelected);\r\n        $(row).children(\"td:eq(0)\").html('<" +
      "input type=\"checkbox\" class=\"pointercursor userCheckBox\">');\r\n        va" +
      "r maxrequest = data\\[\"maxrequest\"\\];\r\n        var maxconcurrent = data\\[\"" +
      "maxconcurrent\"\\];\r\n        if(maxrequest > -1) {\r\n          $(row).childre" +
      "n(\"td:eq(4)\").text(maxrequest > 0 ? maxrequest : \"Unlimited (0)\");\r\n     " +
      "   } else {\r\n          $(row).children(\"td:eq(4)\").text(defaultMaxRequest);" +
      "\r\n        }\r\n        if(maxconcurrent > -1) {\r\n          $(row).children(" +
      "\"td:eq(5)\").text(maxconcurrent > 0 ? maxconcurrent : \"Unlimited (0)\");\r\n  " +
      "      } else {\r\n          $(row).children(\"td:eq(5)\").text(defaultMaxConcur" +
      "rent);\r\n        }\r\n      },\r\n      order: \\[ 1, \"asc\" \\],\r\n      columns: " +
      "\\[\r\n        {\r\n          orderable: false,\r\n          width: \"5px\",\r\n   " +
      "       data: null,\r\n          className: \"details-control center\"\r\n     " +
      "   },\r\n        {\r\n          data: \"username\",\r\n          width: \"120px\"\r" +
      "\n        },\r\n        {\r\n          data: \"authtoken\",\r\n          width: \"" +
      "140px\",\r\n          class: \"hidden-sm hidden-xs\"\r\n        },\r\n        {" +
      "\r\n          data: \"method\",\r\n          width: \"200px\"\r\n        },\r\n      " +
      "  {\r\n          data: \"maxrequest\",\r\n          width: \"160px\",\r\n         " +
      " class: \"hidden-sm hidden-xs\"\r\n\r\n        },\r\n        {\r\n          data: \"m" +
      "axconcurrent\",\r\n          width: \"160px\",\r\n          class: \"hidden-sm hi" +
      "dden-xs\"\r\n        },\r\n        {\r\n          data: \"active\",\r\n          w" +
      "idth: \"50px\"\r\n        }\r\n      \\],\r\n      preAjax: function(opt)  {\r\n    " +
      "    var filter = \"\";\r\n        if ($('.search-bar input').length > 0 && $('" +
      ".search-bar input').val().length > 0) {\r\n          filter = \"substringof(" +
      "'\" + $('.search-bar input').val() + \"', username) eq True\";\r\n        }\r\n" +
      "        opt\\[\"requestData\"\\] = { \"$filter\": filter };\r\n      }\r\n    };\r\n    r" +
      "sb.initTable($(\"#usersTable\"), \"src/usersRequest.rsd\", $(\"#usersTableErro" +
      "r\"), options);\r\n    $(\"#usersTable #userToggleAll\").change(mirorel.cd.users.inT" +
      "oggleALLSelected);\r\n    $(\".search-bar\").html('<div class=\"input-group\"><i" +
      "nput type=\"text\" class=\"form-control\" placeholder=\"' + '検索...'+ '\" onkeyup=" +
      "\"$(\\'#usersTable\\').DataTable().ajax.reload()\"><span class=\"input-group-bt" +
      "n\"><button class=\"btn btn-default\" type=\"button\" onclick=\"$(\\'#usersTab" +
      "le\\').DataTable().ajax.reload()\">&nbsp;<i class=\"fa fa-search fa-3\"></i></" +
      "button></span></div>');\r\n    $(\".edit-bar\").html('<div class=\"btn-group\">" +
      "<button id=\"add-btn\" type=\"button\" class=\"btn btn-primary btn-sm\" data-" +
      "toggle=\"modal\" data-target=\"#addUserModal\"><i class=\"icon fa fa-plus\"></" +
      "i> ' + '追加'+ '</button><button id=\"edit-btn\" type=\"button\" class=\"btn btn" +
      "-default btn-sm disabled\" onclick=\"mirorel.cd.users.load_EditUserModal();\"><i " +
      "class=\"icon fa fa-edit\"></i> ' + '編集'+ '</button><button id=\"del-btn\" type" +
      "=\"button\" class=\"btn btn-default btn-sm disabled\" onclick=\"mirorel.cd.users.de" +
      "lete_user();\"><i class=\"icon fa fa-minus\"></i> ' + '削除'+ '</button><div class" +
      "=\"form-result-static alert alert-dismissible fade in hidden\" id=\"usersTab" +
      "leError\"><button type=\"button\" class=\"close\" onclick=\"$(this).parent()" +
      ".hide();\"><span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">' + '閉じ" +
      "る'+ '</span></button><content></content></div>');\r\n  });\r\n</script>\r\n",
      false, false), ctx);
    }
    
    /// <summary>
    /// Returns the page itself, so the page object also serves as the root keyword.
    /// </summary>
    public KeywordBase GetRootKeyWord() {
      return this;
    }
    
    /// <summary>
    /// Runs the page as a whole by passing this instance to KeywordBase.B with the given context.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx) {
      KeywordBase.B(this, ctx);
    }

    /// <summary>
    /// This is the action behind the "post" keyword that Exec registers. It is static and works
    /// only through ctx1. If "server-settings" has no value, it does nothing.
    /// </summary>
    private static void OnPost(RequestContext ctx1) {
      // The check is on "server-settings", so a post without that field leaves tmp and _settings
      // untouched.
      if(CheckStatement.EvaluateCheck(new CheckStatement(null, 
      "server-settings", 
      "hasvalue", null, null, null, null), ctx1)) {
        // Clears any existing tmp first, so fields from an earlier use of tmp cannot be mixed into
        // this post's copy.
        UnsetElement.ApplyUnset(new UnsetElement("tmp", null, null), ctx1);
        // Maps every form field of _request into tmp using the "* = form:*" rule. For example, a
        // post with User=a and server-settings=1 places both fields in tmp.
        MapDirective.ApplyMapping(new MapDirective("_request", "tmp", 
        "* = form:*"), ctx1);
        // Removes the server-settings marker from tmp, so the field that triggered this handler is
        // not carried into _settings.
        UnsetElement.ApplyUnset(new UnsetElement(null, 
        "tmp.server-settings", null), ctx1);
        // Drops tmp.@json as well, leaving only the posted settings fields in tmp.
        UnsetElement.ApplyUnset(new UnsetElement(null, "tmp.@json", null), ctx1);
        OutputStream previousBuffer;
        ContextState state;
        String json;
        // previousBuffer starts as null, so the finally block has a defined value to restore even
        // if GetBuffer throws.
        previousBuffer = null;
        try {
          state = new ContextState();
          // Saves the context's current buffer before replacing it, so the page's normal output
          // can be put back afterwards.
          previousBuffer = ctx1.GetBuffer();
          // From here until the finally block, output written through ctx1 goes to the new
          // ContextState instead of the saved buffer.
          ctx1.SetBuffer(state);
          // The value from state.O() goes through StringUtil.cH, and the resulting string is
          // passed to the copy of tmp into _settings on the next line.
          json = StringUtil.cH(state.O());
          // Copies tmp into _settings, with the string from the step above as the third argument.
          SetElement.ApplyTo(new SetCopyElement("_settings", null, 
          json, null, "tmp"), ctx1);
        }
        finally {
          // Restores the saved buffer whether or not the copy throws. Without this, later output
          // in the same request would keep going to the temporary ContextState.
          ctx1.SetBuffer(previousBuffer);
        }
      }
    }
  }
}
