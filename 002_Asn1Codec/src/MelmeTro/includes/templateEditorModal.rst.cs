/*
 * Emits a modal dialog for adding and editing templates, along with its stylesheet and the client
 * script that runs it. Exec may first add an X-Frame-Options header. It then writes fixed markup
 * in order, may run config.rst, and adds a Generate Message checkbox when the app.target test
 * holds. Last, it writes one string holding the remaining markup and script. That script defines
 * mirorel.templateEditorFrom, which clones the dialog and leads the user from a data connection to
 * a table, then to column choice and a CodeMirror editor, calling load, save, list and generate
 * functions the caller supplies in props.
 */
namespace MelmeTro.includes {
    using System;
    using Asn1Codec;
    using System.Web;
    using System.Web.Security;
    using System.Collections.Generic;
    using System.Web.UI.WebControls;
    using System.Web.Configuration;
    using MelmeTro;
    using MelmeTro.AppOps;

    /// <summary>
    /// Takes part in page dispatch through IMirorelPage: ExecMIROREL hands the instance to
    /// KeywordBase.B, and GetRootKeyWord reports the instance itself. The class declares no fields
    /// of its own, so each Exec call rebuilds the whole dialog from constant text plus the two
    /// app.target tests, and nothing in this class carries over from one call to the next.
    /// </summary>
    internal sealed class templateEditorModal_rst : KeywordBase, IMirorelPage {
        
        
        /// <summary>
        /// The page adds no setup of its own beyond these base arguments, three nulls and "*"; what
        /// they mean is settled inside KeywordBase.
        /// </summary>
        public templateEditorModal_rst() : 
                base(null, null, null, "*") {
        }
        
        /// <summary>
        /// The order of the writes is part of correctness, because the pieces split HTML elements
        /// across writes. The operations container opened near the end of the first chunk is closed
        /// only by the first characters of the accumulated string. So the optional Generate Message
        /// block written between them ends up inside that container, where the script looks for it
        /// with _divOperations. Reordering, dropping or merging a write leaves unbalanced markup or
        /// moves the checkbox out of the script's reach.
        /// </summary>
        protected internal override void Exec(RequestContext ctx) {
            // The context returned here can be null; the test below then skips the header step
            // entirely and never asks for a response object.
            Asn1Codec.WebContext ___req___ = ContextHolder.J();
            // Assigned and used only inside the header branch; nothing after that branch reads it,
            // so it stays unassigned when the branch is skipped.
            ResponseWriter ___resp___;
            // Read as: add the header only when a context exists and ctx.output.V.E() returns 1 or
            // less. Trace: a context with E() of 1 gives (false || false) == false, which is true,
            // so the header is set. E() of 2 gives (false || true) == false, which is false, so it
            // is not. A null context makes the || true at once, before E() is called, so the
            // branch is skipped.
            if ((((___req___ == null) 
                        || (ctx.output.V.E() > 1)) 
                        == false)) {
                // Reached only after the null test above, so GetResponse is always called on a
                // non-null context.
                ___resp___ = ___req___.GetResponse();
                // With SAMEORIGIN, browsers render this response inside a frame only when the
                // framing page has the same origin, so pages from other origins cannot show the
                // dialog in a frame.
                ___resp___.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The style rules give the body a 568px minimum height and push the status text down
            // 250px. The messagebox class, added by _showMessageBox and removed on show.bs.modal,
            // shrinks these to 100px and 20px. data-backdrop static and data-keyboard false stop
            // backdrop clicks and Escape from closing the dialog, so closing runs through
            // _closeTemplateModal. During an edit, that handler returns to the editor view instead
            // of closing when another view is showing. When the editor holds undo history, it asks
            // for confirmation first.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n" +
                        "<style>\r\n" +
                        "#templateEditorModal .modal-body {\r\n" +
                        "  min-height: 568px;\r\n" +
                        "}\r\n" +
                        "#templateEditorModal .status-view {\r\n" +
                        "  padding-top: 250px;\r\n" +
                        "}\r\n" +
                        "#templateEditorModal.messagebox .modal-body {\r\n" +
                        "  min-height: 100px;\r\n" +
                        "}\r\n" +
                        "#templateEditorModal.messagebox .status-view {\r\n" +
                        "  padding-top: 20px;\r\n" +
                        "}\r\n" +
                        "</style>\r\n" +
                        "<div class=\"modal fade\" id=\"templateEditorModal\" tabindex=\"-1\" role=\"dialog\"" +
                        " aria-labelledby=\"templateEditorModalLabel\" aria-hidden=\"true\" data-keyboard=\'fals" +
                        "e\' data-backdrop=\'static\'>\r\n" +
                        "  <div class=\"modal-dialog modal-lg\" onclick=\"mirorel.stopPropagation(event)\">\r\n" +
                        "    <div class=\"modal-content\">\r\n" +
                        "      <div class=\"modal-header\">\r\n" +
                        "        <button type=\"button\" class=\"close\"><span aria-hidden=\"true\">&" +
                        "times;</span><span class=\"sr-only\">閉じる</span></button>\r\n" +
                        "        <h4 class=\"modal-title\" id=\"templateeditormodal_templateeditormodall" +
                        "abel\">テンプレートを追加</h4>\r\n" +
                        "      </div>\r\n" +
                        "      <div class=\"modal-body\">\r\n" +
                        "        <div class=\"form-result-static alert alert-dismissible fade in hidden\"" +
                        " id=\"templateeditormodal_templateresult\"><button type=\"button\" class=\"close\" on" +
                        "click=\"$(this).parent().hide();\"><span aria-hidden=\"true\">&times;</span><span" +
                        " class=\"sr-only\">閉じる</span></button><content></content></div>\r\n" +
                        "        \r\n" +
                        "        <div class=\"text-center nowrap status-view\"></div>\r\n" +
                        "        \r\n" +
                        "        <div class=\"connections-view hidden\">\r\n" +
                        "          <p id=\"templateeditormodal_connection_info\">&" +
                        "nbsp;&nbsp;次のリストからデータ接続を選択してください。</p>\r\n" +
                        "          <div class=\"panel panel-default panel-info template-panel\">\r\n" +
                        "            <div class=\"panel-heading\">\r\n" +
                        "              <table width=\"100%\">\r\n" +
                        "                <thead>\r\n" +
                        "                  <tr>\r\n" +
                        "                    <th>データ接続</th>\r\n" +
                        "                  </tr>\r\n" +
                        "                </thead>\r\n" +
                        "              </table>\r\n" +
                        "            </div>\r\n" +
                        "            <div class=\"panel-body\" style=\"height: 470px; max-height: 470p" +
                        "x; overflow-y: auto;\">\r\n" +
                        "              <table id=\"templateeditormodal_connections_table\" class=\"table\"" +
                        " width=\"100%\">\r\n" +
                        "                <tbody class=\'hover pointercursor\'>\r\n" +
                        "                </tbody>\r\n" +
                        "              </table>\r\n" +
                        "            </div>\r\n" +
                        "          </div>\r\n" +
                        "        </div>\r\n" +
                        "        \r\n" +
                        "        <div class=\"tables-view hidden\">\r\n" +
                        "          <p id=\"templateeditormodal_table_info\">&nbsp;&nbsp;次のリストからAPI のリソースを選択してください。</p>\r\n" +
                        "          <div class=\"panel panel-default panel-info template-panel" +
                        "\">\r\n" +
                        "            <div class=\"panel-heading\">\r\n" +
                        "              <table id=\"templateeditormodal_tables_table_header\" w" +
                        "idth=\"100%\">\r\n" +
                        "                <thead>\r\n" +
                        "                  <tr>\r\n" +
                        "                    <th>テーブル名</th>\r\n" +
                        "                  </tr>\r\n" +
                        "                </thead>\r\n" +
                        "              </table>\r\n" +
                        "            </div>\r\n" +
                        "            <div class=\"panel-body\" style=\"height: 470px; max-h" +
                        "eight: 470px; overflow-y: auto;\">\r\n" +
                        "              <table id=\"templateeditormodal_tables_table\" class=\"" +
                        "table\" width=\"100%\">\r\n" +
                        "                <tbody class=\'hover pointercursor\'>\r\n" +
                        "                </tbody>\r\n" +
                        "              </table>\r\n" +
                        "            </div>\r\n" +
                        "          </div>\r\n" +
                        "        </div>\r\n" +
                        "        \r\n" +
                        "        <div class=\"columns-view hidden\">\r\n" +
                        "          <div class=\"template-input-group hidden\">\r\n" +
                        "            <form class=\"form-horizontal\">\r\n" +
                        "              <div class=\"form-group\">\r\n" +
                        "                <label for=\"templateNameCol\" id=\"templateeditormodal_t" +
                        "emplatenamelabelcol\" class=\"col-sm-3 control-label\">テンプレート名:</label>\r\n" +
                        "                <div class=\"col-sm-6\">\r\n" +
                        "                  <input type=\"text\" class=\"form-control templateNameCol\"" +
                        " placeholder=\"テンプレート名\" required=\"\" aria-required=\"true\"/>\r\n" +
                        "                  <input type=\"hidden\" class=\"templateONameCol\" value=" +
                        "\"\" />\r\n" +
                        "                </div>\r\n" +
                        "              </div>\r\n" +
                        "              <div class=\"form-group\">\r\n" +
                        "                <label for=\"templateDescCol\" class=\"col-sm-3 control-" +
                        "label\">説明:</label>\r\n" +
                        "                <div class=\"col-sm-6\">\r\n" +
                        "                  <input type=\"text\" class=\"form-control templateDes" +
                        "cCol\" placeholder=\"説明\"  required=\"\" aria-required=\"true\"/>\r\n" +
                        "                </div>\r\n" +
                        "              </div>\r\n" +
                        "              <div class=\"hidden\" id=\"templateeditormod" +
                        "al_operations_container\">\r\n" +
                        "                <div class=\"form-group\">\r\n" +
                        "                  <label id=\"templateeditormodal_templateo" +
                        "plabelcol\" class=\"col-sm-3 control-label\">操作:</label>\r\n" +
                        "                  <div class=\"col-sm-6\">\r\n" +
                        "                    <div class=\"checkbox checkbox-inline " +
                        "col-sm-3\">\r\n" +
                        "                      <label>\r\n" +
                        "                        <input type=\"checkbox\" class=\"ch" +
                        "eckbox-opGET\">GET\r\n" +
                        "                      </label>\r\n" +
                        "                    </div>\r\n" +
                        "                    <div class=\"checkbox checkbox-inline " +
                        "col-sm-3\">\r\n" +
                        "                      <label>\r\n" +
                        "                        <input type=\"checkbox\" class=\"chec" +
                        "kbox-opPOST\">POST\r\n" +
                        "                      </label>\r\n" +
                        "                    </div>\r\n" +
                        "                    <div class=\"checkbox checkbox-inline " +
                        "col-sm-3\">\r\n" +
                        "                      <label>\r\n" +
                        "                        <input type=\"checkbox\" class=\"chec" +
                        "kbox-opPUT\">PUT\r\n" +
                        "                      </label>\r\n" +
                        "                    </div>\r\n" +
                        "                    <div class=\"checkbox checkbox-inline " +
                        "col-sm-2\">\r\n" +
                        "                      <label>\r\n" +
                        "                        <input type=\"checkbox\" class=\"ch" +
                        "eckbox-opDELETE\">DELETE\r\n" +
                        "                      </label>\r\n" +
                        "                    </div>\r\n" +
                        "                  </div>\r\n" +
                        "                </div>", false, false), ctx);
            // Runs before the Generate Message test below, which also reads app.target. The
            // arguments pair app.target with the "null" test, and when that condition holds,
            // config.rst is included into the same ctx.
            if (IfStatement.EvaluateCondition(new IfStatement(null, "app.target", "null", null, null, null), ctx)) {
                // The include gets the name config.rst and this page's GetScriptPath() value.
                // Anything it writes goes into ctx between the first markup chunk and the rest of
                // the dialog.
                IncludeTag.ExecuteScript(new IncludeTag("config.rst", null, GetScriptPath()), ctx);
            }
            // The expression pipes app.target through equals('mft') and tolower, then compares the
            // text with 'true'. Trace: a target of "mft" yields true, rendered as "true", so the
            // comparison holds and the checkbox block is written. A target of "abc" yields
            // "false", the comparison fails, and the operations container holds only the four
            // method checkboxes.
            if (IfStatement.EvaluateCondition(new IfStatement(null, null, "notnull", null, "'[app.target | equals(\'mft\') | tolower]' == \'true\'", null), ctx)) {
                // Written while the operations container is still open, so the script's
                // _divOperations.find(".checkbox-genmsg") finds it when loading and generating.
                // When this block is skipped, that find matches nothing. Setting checked then has
                // no effect, and reading it for args.genMsg gives undefined rather than false, as
                // jQuery's prop does on an empty set.
                PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n" +
                        "                  <div class=\"form-group\">\r\n" +
                        "                    <div class=\"col-sm-3\">\r\n" +
                        "                      <div class=\"checkbox checkbox-inline\">\r\n" +
                        "                        <label>\r\n" +
                        "                          <input type=\"checkbox\" class=\"checkbox-genmsg\">Generate Message\r\n" +
                        "                        </label>\r\n" +
                        "                      </div>\r\n" +
                        "                    </div>\r\n" +
                        "                  </div>", false, false), ctx);
            }
            // Collects the rest of the dialog, which is the columns, editor and footer markup and
            // nearly all of the script. It is built by two appends and written once after both.
            // The boundary between them falls inside a call in _loadConnectionCookie: the first
            // piece ends just after find("tr" and the second starts with ).eq(i). Neither piece is
            // valid script on its own, so the appends must stay in this order.
            string ___anonymous_variable___0000 = "";
            // The piece closes the operations container, then adds the restrict-user field, the
            // columns tables with their split header, the editor, the footer and the script. Each
            // footer button carries its view's class, so _switchTemplateView shows it with that
            // view. When templateNameEditable is set and the dialog opened with a name, _save
            // stores under that name and passes the typed one as args.new_name. With skipEditor,
            // an empty name is filled from the table name: runs of space, dot, slash, colon and
            // similar become '_', and quotes, brackets and backticks are dropped. So "dbo.My
            // Table" becomes "dbo_My_Table", and "[Orders]" becomes "Orders".
            ___anonymous_variable___0000 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(___anonymous_variable___0000, "\r\n" +
                        "               </div>\r\n" +
                        "               <div class=\"form-group restrict-user-group" +
                        "\">\r\n" +
                        "                <label for=\"restrict-user\" class=\"col-sm-3 control" +
                        "-label\" id=\"templateeditormodal_restrictuser_label\">ユーザーの許可:</label>\r\n" +
                        "                <div class=\"col-sm-6\">\r\n" +
                        "                  <input type=\"text\" class=\"form-control restric" +
                        "t-user\" data-toggle=\"popover\" data-html=\"true\" data-trigger=\"hov" +
                        "er\" data-placement=\"bottom\" data-content=\"" +
                        "この設定では、個々のユーザーのこのリソースへのアクセスを制限できます。グロブマッチングがサポートされています。つまり、\'*\' は任意の文字の任意の数と一致し、" +
                        "\'？\' は任意の1文字に一致します。ユーザー名の前に \' - \' 文字を使用すると、そのユーザーだけがアクセ" +
                        "スできなくなります。例えば、\'-John -Chris\' の設定では、John とChris を除くすべてのユーザーにアクセ" +
                        "スを許可できます。ユーザーの前に \'+\' 文字を使用して、特定のユーザー以外のすべてのユーザーのアクセスを制" +
                        "限することもできます。例えば、\'+John +Chris\' は、John とChris だけがこのデータソースにアクセス" +
                        "できることを意味します。ルールはカンマで区切ることができ、最後のルールに優先順位が与えられます。特定のマッチは、グ" +
                        "ロブマッチよりも優先されます。\"/>\r\n" +
                        "                </div>\r\n" +
                        "              </div>\r\n" +
                        "            </form>\r\n" +
                        "          </div>\r\n" +
                        "          <p id=\"templateeditormodal_column_info\">次のリストからリソースのプロパティを選択してください。</p>\r\n" +
                        "          <div class=\"panel panel-default panel-info template-panel\">\r\n" +
                        "            <div class=\"panel-heading\" style=\"padding-right: 0px;\">\r\n" +
                        "              <table id=\"templateeditormodal_columns_table_header\" width=\"100%\">\r\n" +
                        "                <col width=\"50px\"/>\r\n" +
                        "                <col width=\"190px\"/>\r\n" +
                        "                <col class=\"column-direction\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-alias\" width=\"190px\"/>\r\n" +
                        "                <col class=\"column-datatype\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-size\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-key\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-nullable\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-description\"/>\r\n" +
                        "                <col class=\"column-internalcolumnname\"/>\r\n" +
                        "                <col class=\"column-autoincrement\"/>\r\n" +
                        "                <thead>\r\n" +
                        "                  <tr>\r\n" +
                        "                    <th><input type=\'checkbox\' id=\"templateeditormodal_allcolumnsselected\"/></th>\r\n" +
                        "                    <th class=\"column-name\">カラム名</th>\r\n" +
                        "                    <th class=\"column-direction\">ディレクション</th>\r\n" +
                        "                    <th class=\"column-alias\">エイリアス</th>\r\n" +
                        "                    <th class=\"column-datatype\">データ型</th>\r\n" +
                        "                    <th class=\"column-size\">サイズ</th>\r\n" +
                        "                    <th class=\"column-key\">キー</th>\r\n" +
                        "                    <th class=\"column-nullable\">Nullable</th>\r\n" +
                        "                    <th class=\"column-description\">説明</th>\r\n" +
                        "                    <th class=\"column-internalcolumnname\">InternalColumnName</th>\r\n" +
                        "                    <th class=\"column-autoincrement\">autoincrement</th>\r\n" +
                        "                  </tr>\r\n" +
                        "                </thead>\r\n" +
                        "              </table>\r\n" +
                        "            </div>\r\n" +
                        "            <div class=\"panel-body\" style=\"height: 320px; max-height: 320px; overflow-y: auto;\">\r\n" +
                        "              <table id=\"templateeditormodal_columns_table\" class=\"table table-striped table-hover\" width=\"100%\">\r\n" +
                        "                <col width=\"50x\"/>\r\n" +
                        "                <col width=\"190px\"/>\r\n" +
                        "                <col class=\"column-direction\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-alias\" width=\"190px\"/>\r\n" +
                        "                <col class=\"column-datatype\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-size\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-key\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-nullable\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-internalcolumnname\" width=\"80px\"/>\r\n" +
                        "                <col class=\"column-autoincrement\" width=\"80px\"/>\r\n" +
                        "                <col/>\r\n" +
                        "                <tbody class=\'hover pointercursor\'>\r\n" +
                        "                </tbody>\r\n" +
                        "              </table>\r\n" +
                        "            </div>\r\n" +
                        "          </div>\r\n" +
                        "        </div>\r\n" +
                        "        \r\n" +
                        "        <div class=\"editor-view hidden\">\r\n" +
                        "          <div class=\"template-input-group\">\r\n" +
                        "            <form class=\"form-horizontal\">\r\n" +
                        "              <div class=\"form-group\">\r\n" +
                        "                <label for=\"templateName\" id=\"templateeditormodal_templatenamelabel\" class=\"col-sm-3 control-label\">テンプレート名:</label>\r\n" +
                        "                <div class=\"col-sm-6\">\r\n" +
                        "                  <input type=\"text\" class=\"form-control templateName\" name=\"templatename\" placeholder=\"テンプレート名\"  required=\"\" aria-required=\"true\"/>\r\n" +
                        "                  <input type=\"hidden\" class=\"teamplteOName\" name=\"templateoname\"/>\r\n" +
                        "                </div>\r\n" +
                        "              </div>\r\n" +
                        "            </form>\r\n" +
                        "          </div>\r\n" +
                        "\r\n" +
                        "          <div class=\"well template-well\">\r\n" +
                        "            <button id=\"templateeditormodal_btn_addtable\" class=\"btn btn-default pull-right hidden\" data-loading-text=\"テーブルを追加中...\"><i class=\"fa fa-table\"></i> テーブルを追加</button>\r\n" +
                        "            <div class=\"clearfix\"></div>\r\n" +
                        "            <div class=\"event-editor\">\r\n" +
                        "              <textarea id=\"templateeditormodal_templatecontent\"></textarea>\r\n" +
                        "            </div>\r\n" +
                        "          </div>\r\n" +
                        "        </div>\r\n" +
                        "      </div>\r\n" +
                        "      <div class=\"modal-footer\" style=\"min-height: 62px\">\r\n" +
                        "        <div class=\"row\">\r\n" +
                        "          <div id=\"templateeditormodal_template_status\" class=\"text-left nowrap col-sm-8\"></div>\r\n" +
                        "          <div class=\"pull-right col-sm-6\">\r\n" +
                        "            <button type=\"button\" id=\"templateeditormodal_btn_yes\" class=\"btn btn-primary hidden\"><i class=\"fa fa-check\"></i> はい</button>\r\n" +
                        "            <button type=\"button\" id=\"templateeditormodal_btn_close\" class=\"btn btn-default\"><i class=\"fa fa-close\"></i> キャンセル</button>\r\n" +
                        "            <button type=\"button\" id=\"templateeditormodal_btn_listtables\" class=\"btn btn-default connections-view hidden\" disabled><i class=\"fa fa-arrow-right\"></i> 次</button>\r\n" +
                        "            <button type=\"button\" id=\"templateeditormodal_btn_backconnects\" class=\"btn btn-default hidden\"><i class=\"fa fa-arrow-left\"></i> 戻る</button>\r\n" +
                        "            <button type=\"button\" id=\"templateeditormodal_btn_next\" class=\"btn btn-default tables-view hidden\" disabled><i class=\"fa fa-arrow-right\"></i> 次</button>\r\n" +
                        "            <button type=\"button\" id=\"templateeditormodal_btn_back\" class=\"btn btn-default columns-view hidden\"><i class=\"fa fa-arrow-left\"></i> 戻る</button>\r\n" +
                        "            <button type=\"button\" id=\"templateeditormodal_btn_gene\" class=\"btn btn-default columns-view hidden\" disabled><span class=\"gene-text\"><i class=\"fa fa-magic\"></i> 発行</span><span class=\"save-text hidden\"><i class=\"fa fa-save\"></i> 保存</span></button>\r\n" +
                        "            <button type=\"button\" id=\"templateeditormodal_btn_save\" class=\"btn btn-default editor-view hidden\" disabled><i class=\"fa fa-save\"></i> 保存</button>\r\n" +
                        "          </div>\r\n" +
                        "        </div>\r\n" +
                        "      </div>\r\n" +
                        "    </div>\r\n" +
                        "  </div>\r\n" +
                        "</div>\r\n" +
                        "\r\n" +
                        "<script src=\"ui/codemirror/js/codemirror.js\" type=\"text/javascript\"></script>\r\n" +
                        "<script id=\"scriptInit\" type=\"text/javascript\">\r\n" +
                        "\r\n" +
                        "  mirorel.templateEditorFrom = function(props) {\r\n" +
                        "    var DEFAULTS = {\r\n" +
                        "      hasDataConnections: false,\r\n" +
                        "      hasAddTableBtn: true,\r\n" +
                        "      hasRestrictUsers: false,\r\n" +
                        "      editorTitle: \'テンプレートエディタ\',\r\n" +
                        "      wizardTitle: \'テンプレートを追加\',\r\n" +
                        "      templateNameLabel: \'テンプレート名\',\r\n" +
                        "      connectionInfo: \'&nbsp;&nbsp;\' + \'次のリストからデータ接続を選択してください。\',\r\n" +
                        "      tableInfo: \'&nbsp;&nbsp;\' + \'次のリストからAPI のリソースを選択してください。\',\r\n" +
                        "      columnInfo: \'次のリストからリソースのプロパティを選択してください。\',\r\n" +
                        "      columnName: \'カラム名\',\r\n" +
                        "      retrieveTemplateInfo: \'テンプレートを取得中\',\r\n" +
                        "      retrieveDataConnectInfo: \'データ接続のリストの取得中\',\r\n" +
                        "      retrieveTableInfo: \'テーブルリストの取得中\',\r\n" +
                        "      retrieveColumnInfo: \'テーブル情報の取得中\',\r\n" +
                        "      tableColumnName: \'テーブル名\',\r\n" +
                        "      defaultDescription: \'作成、更新、クエリ、および削除\',\r\n" +
                        "      defaultViewDescription: \'クエリ\',\r\n" +
                        "      visibleColumnColumns: [\"datatype\", \"size\", \"key\", \"nullable\", \"description\"],\r\n" +
                        "      templateNameEditable: false,\r\n" +
                        "      skipEditor: false,\r\n" +
                        "      columnEditable: false,\r\n" +
                        "      useSaveGenerateButton: false,\r\n" +
                        "      load: function(name, args, callback) { throw mirorel.evalTemplate(\'$func$ 関数は実行されませんでした。\', {\"func\": \"load\"}); },\r\n" +
                        "      save: function(connectionname, tablename, name, code, args, callback) { throw mirorel.evalTemplate(\'$func$ 関数は実行されませんでした。\', {\"func\": \"save\"}); },\r\n" +
                        "      listDataConnections: function(args, callback) { throw mirorel.evalTemplate(\'$func$ 関数は実行されませんでした。\', {\"func\": \"listDataConnections\"}); },\r\n" +
                        "      listTables: function(connectionname, args, callback) { throw mirorel.evalTemplate(\'$func$ 関数は実行されませんでした。\', {\"func\": \"listTables\"}); },\r\n" +
                        "      listColumns: function(connectionname, tablename, args, callback) { throw mirorel.evalTemplate(\'$func$ 関数は実行されませんでした。\', {\"func\": \"listColumns\"}); },\r\n" +
                        "      generate: function(connectionname, tablename, desc, columns, args, callback) { throw mirorel.evalTemplate(\'$func$ 関数は実行されませんでした。\', {\"func\": \"generate\"}); }\r\n" +
                        "    };\r\n" +
                        "\r\n" +
                        "    var _props = $.extend(DEFAULTS, props);\r\n" +
                        "    var _args = null;\r\n" +
                        "    var _curView = null;\r\n" +
                        "    var _isEdit = false;\r\n" +
                        "    var _templateEditor = null;\r\n" +
                        "    var _selectedConnection = null;\r\n" +
                        "    var _selectedTable = null;\r\n" +
                        "    var _selectedTableType = null;\r\n" +
                        "\r\n" +
                        "    // elements\r\n" +
                        "    var _editor = $(\"#templateEditorModal\");\r\n" +
                        "    _editor = _editor.clone().appendTo(_editor.parent());\r\n" +
                        "    var _btnListTables = _editor.find(\"#templateeditormodal_btn_listtables\");\r\n" +
                        "    var _restrictUser = _editor.find(\".restrict-user\");\r\n" +
                        "    var _btnBack = _editor.find(\"#templateeditormodal_btn_backconnects\");\r\n" +
                        "    var _btnNext = _editor.find(\"#templateeditormodal_btn_next\");\r\n" +
                        "    var _btnGen = _editor.find(\"#templateeditormodal_btn_gene\");\r\n" +
                        "    var _btnSave = _editor.find(\"#templateeditormodal_btn_save\");\r\n" +
                        "    var _btnYes = _editor.find(\"#templateeditormodal_btn_yes\");\r\n" +
                        "    var _chkAllColumns = _editor.find(\"#templateeditormodal_allcolumnsselected\");\r\n" +
                        "    var _viewStatus = _editor.find(\".status-view\");\r\n" +
                        "    var _barStatus = _editor.find(\"#templateeditormodal_template_status\");\r\n" +
                        "    var _title = _editor.find(\"#templateeditormodal_templateeditormodallabel\");\r\n" +
                        "    var _txtTemplName = _editor.find(\".templateName\");\r\n" +
                        "    var _txtTemplOName = _editor.find(\".teamplteOName\");\r\n" +
                        "    var _txtTemplNameCol = _editor.find(\".templateNameCol\");\r\n" +
                        "    var _txtTemplONameCol = _editor.find(\".templateONameCol\");\r\n" +
                        "    var _txtTemplDescCol = _editor.find(\".templateDescCol\");\r\n" +
                        "    var _tbOperations = _editor.find(\"#operationsTable\");\r\n" +
                        "    var _divOperations = _editor.find(\"#templateeditormodal_operations_container\");\r\n" +
                        "    var _pResult = _editor.find(\"#templateeditormodal_templateresult\");\r\n" +
                        "    var _tbColumnsHeaders = _editor.find(\"#templateeditormodal_columns_table_header\");\r\n" +
                        "    var _tbColumns = _editor.find(\"#templateeditormodal_columns_table tbody\");\r\n" +
                        "    var _tbTablesHeaders = _editor.find(\"#templateeditormodal_tables_table_header\");\r\n" +
                        "    var _tbTables = _editor.find(\"#templateeditormodal_tables_table tbody\");\r\n" +
                        "    var _tbConnections = _editor.find(\"#templateeditormodal_connections_table tbody\");\r\n" +
                        "\r\n" +
                        "    _editor.find(\"#templateeditormodal_connection_info\").html(_props.connectionInfo);\r\n" +
                        "    _editor.find(\"#templateeditormodal_table_info\").html(_props.tableInfo);\r\n" +
                        "    _editor.find(\"#templateeditormodal_column_info\").html(_props.columnInfo);\r\n" +
                        "    _tbColumnsHeaders.find(\".column-name\").html(_props.columnName);\r\n" +
                        "    if (_props.hasDataConnections) {\r\n" +
                        "      _btnBack.addClass(\"tables-view\");\r\n" +
                        "    }\r\n" +
                        "    if (!_props.hasRestrictUsers) {\r\n" +
                        "      _editor.find(\".restrict-user-group\").addClass(\"hidden\");\r\n" +
                        "    }\r\n" +
                        "    if (!_props.skipEditor) {\r\n" +
                        "      _editor.find(\".columns-view .panel-body\").css(\"height\", \"470px\").css(\"max-height\", \"470px\");\r\n" +
                        "    }\r\n" +
                        "    _editor.find(\"#templateeditormodal_templatenamelabel\").html(_props.templateNameLabel + \":\");\r\n" +
                        "    _editor.find(\"#templateeditormodal_templatenamelabelcol\").html(_props.templateNameLabel + \":\");\r\n" +
                        "    _txtTemplName.attr(\"placeholder\", _props.templateNameLabel);\r\n" +
                        "    _txtTemplNameCol.attr(\"placeholder\", _props.templateNameLabel);\r\n" +
                        "    _tbTablesHeaders.find(\"th\").text(_props.tableColumnName);\r\n" +
                        "\r\n" +
                        "    var _templateChanged = function() {\r\n" +
                        "      if (_templateEditor.historySize().undo > 0) {\r\n" +
                        "        mirorel.templateEditorFrom.enableButton(_btnSave);\r\n" +
                        "      } else {\r\n" +
                        "        mirorel.templateEditorFrom.disableButton(_btnSave);\r\n" +
                        "      }\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _templateEditor = CodeMirror.fromTextArea(_editor.find(\"#templateeditormodal_templatecontent\")[0], {\r\n" +
                        "      height: _props.hasAddTableBtn ? \"400px\" : \"430px\",\r\n" +
                        "      parserfile: \"parsexml.js\",\r\n" +
                        "      stylesheet: \"ui/codemirror/css/xmlcolors.css\",\r\n" +
                        "      path: \"ui/codemirror/js/\",\r\n" +
                        "      lineNumbers: true,\r\n" +
                        "      textWrapping: false,\r\n" +
                        "      onChange: _templateChanged\r\n" +
                        "    });\r\n" +
                        "\r\n" +
                        "    _txtTemplName.on(\"change\", function() {\r\n" +
                        "      if (_txtTemplName.val() != _txtTemplOName.val()) {\r\n" +
                        "        mirorel.templateEditorFrom.enableButton(_btnSave);\r\n" +
                        "      }\r\n" +
                        "    });\r\n" +
                        "\r\n" +
                        "    _editor.on(\'show.bs.modal\', function (e) {\r\n" +
                        "      _editor.removeClass(\"messagebox\");\r\n" +
                        "      _editor.find(\".modal-dialog\").addClass(\"modal-lg\");\r\n" +
                        "      _editor.find(\"#templateeditormodal_templateresult, .connections-view, .tables-view, .columns-view, .editor-view, #templateeditormodal_btn_yes\").each(function () {\r\n" +
                        "        $(this).addClass(\"hidden\");\r\n" +
                        "      });\r\n" +
                        "      _editor.find(\'input\').val(\"\").removeAttr(\"disabled\");\r\n" +
                        "      _tbColumns.off(\"click\", \"td,tr,input\");\r\n" +
                        "      _tbColumns.empty();\r\n" +
                        "      _tbTables.off(\"click\", \"tr\");\r\n" +
                        "      _tbTables.empty();\r\n" +
                        "      mirorel.templateEditorFrom.disableButton(_btnNext);\r\n" +
                        "      mirorel.templateEditorFrom.disableButton(_btnGen);\r\n" +
                        "      mirorel.templateEditorFrom.disableButton(_btnSave);\r\n" +
                        "      _chkAllColumns.attr(\"checked\");\r\n" +
                        "      _viewStatus.empty();\r\n" +
                        "      _barStatus.empty();\r\n" +
                        "      _title.html(_props.wizardTitle);\r\n" +
                        "      _templateEditor.editor.setCode(\"\");\r\n" +
                        "      _templateEditor.clearHistory();\r\n" +
                        "      _templateChanged();\r\n" +
                        "      _curView = \".status-view\";\r\n" +
                        "      _isEdit = false;\r\n" +
                        "      _setSelectedConnection($.cookie(\"selectedConnectionName\"));\r\n" +
                        "      _selectedTable = null;\r\n" +
                        "    });\r\n" +
                        "\r\n" +
                        "    _editor.modalFirstElementFocus();\r\n" +
                        "\r\n" +
                        "    _editor.on(\'hidden.bs.modal\', function (e) {\r\n" +
                        "      _args = null;\r\n" +
                        "      _curView = null;\r\n" +
                        "      _isEdit = false;\r\n" +
                        "      _selectedTable = null;\r\n" +
                        "    });\r\n" +
                        "\r\n" +
                        "    var _save = function (errorCB) {\r\n" +
                        "      if (_txtTemplName.val().length > 0) {\r\n" +
                        "        var templName = _txtTemplName.val();\r\n" +
                        "        if (_props.templateNameEditable && (_txtTemplONameCol.val()||_txtTemplOName.val())) {\r\n" +
                        "          templName = _txtTemplONameCol.val() || _txtTemplOName.val();\r\n" +
                        "          _args.new_name = _txtTemplName.val() || _txtTemplNameCol.val();\r\n" +
                        "        }\r\n" +
                        "        _props.save(_selectedConnection, _selectedTable, templName, _templateEditor.editor.getCode(), _args, function(result) {\r\n" +
                        "          _barStatus.empty();\r\n" +
                        "          if (result && result.length  && result[0][\"mirorel:emessage\"]) {\r\n" +
                        "            if ($.isFunction(errorCB)) errorCB();\r\n" +
                        "            var errorMsg = result[0][\"mirorel:emessage\"];\r\n" +
                        "            mirorel.showResult(_pResult, errorMsg, false);\r\n" +
                        "          } else {\r\n" +
                        "            _pResult.addClass(\'hidden\');\r\n" +
                        "            _templateEditor.clearHistory();\r\n" +
                        "            _templateChanged();\r\n" +
                        "            if (result && result.length && result[0][\"result\"]) {\r\n" +
                        "              var tmp = result[0][\"result\"].toLowerCase();\r\n" +
                        "              if(tmp == \'true\' || tmp == \'success\') {\r\n" +
                        "                _editor.modal(\'hide\');\r\n" +
                        "              } else {\r\n" +
                        "                if ($.isFunction(errorCB)) errorCB();\r\n" +
                        "                _txtTemplName.attr(\"disabled\", \"disabled\");\r\n" +
                        "                _txtTemplNameCol.attr(\"disabled\", \"disabled\");\r\n" +
                        "                mirorel.showResult(_pResult, result[0][\"message\"], result[0][\"result\"]);\r\n" +
                        "              }\r\n" +
                        "            } else {\r\n" +
                        "              _editor.modal(\'hide\');\r\n" +
                        "            }\r\n" +
                        "          }\r\n" +
                        "        });\r\n" +
                        "      } else {\r\n" +
                        "        mirorel.showResult(_pResult, \"Entity name can not be empty\", \"error\");\r\n" +
                        "      }\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    // Save\r\n" +
                        "    _btnSave.click(_save);\r\n" +
                        "\r\n" +
                        "    // List Tables\r\n" +
                        "    _btnListTables.click(function () {\r\n" +
                        "      _barStatus.html(_props.retrieveTableInfo + \"...&nbsp;<i class=\'fa fa-spinner fa-pulse\'/>\");\r\n" +
                        "      _props.listTables(_selectedConnection, _args, function(result) {\r\n" +
                        "        _barStatus.empty();\r\n" +
                        "        if (_baseCallback(result, _tbTables, _selectTableRow, 1, \"tablename\")) {\r\n" +
                        "          _switchTemplateView(\'.tables-view\');\r\n" +
                        "        }\r\n" +
                        "      });\r\n" +
                        "    });\r\n" +
                        "\r\n" +
                        "    var _initColumnsView = function(connection, name, table, desc, args, columns) {\r\n" +
                        "      _restrictUser.val(\"*\");\r\n" +
                        "      var user = _args[\"restrictUser\"];\r\n" +
                        "      if (user && user.length > 0) {\r\n" +
                        "        _restrictUser.val(user);\r\n" +
                        "      }\r\n" +
                        "      _barStatus.html(_props.retrieveColumnInfo + \"...&nbsp;<i class=\'fa fa-spinner fa-pulse\'/>\");\r\n" +
                        "      _props.listColumns(connection, table, args, function(result) {\r\n" +
                        "        _barStatus.empty();\r\n" +
                        "        if (result && result.length  && result[0][\"mirorel:emessage\"]) {\r\n" +
                        "          var errorMsg = result[0][\"mirorel:emessage\"];\r\n" +
                        "          mirorel.showResult(_pResult, errorMsg, false);\r\n" +
                        "        } else if (result && result.length) {\r\n" +
                        "          _pResult.addClass(\'hidden\');\r\n" +
                        "          _tbColumns.off(\"click\", \"td,tr,input\");\r\n" +
                        "          _tbColumns.empty();\r\n" +
                        "          var editable = _props.columnEditable ? \"editable\" : \"\";\r\n" +
                        "          var checkAll = result.length > 0 || (columns && columns.length);\r\n" +
                        "          var colnames = [];\r\n" +
                        "          var cols = [];\r\n" +
                        "          if (columns) {\r\n" +
                        "            for (var i = 0; i < columns.length; i++) {\r\n" +
                        "              colnames[columns[i].name.toUpperCase()] = columns[i].name;\r\n" +
                        "              cols.push({name: columns[i].name, direction: (columns[i].direction || \"\"), alias: columns[i].alias, datatype: columns[i].datatype, columnsize: columns[i].columnsize, iskey: columns[i].iskey.toLowerCase(), isnullable: columns[i].isnullable.toLowerCase(), description: columns[i].description, checked: \" checked\", internalColumnName: (columns[i].internalcolumnname || \"\"), autoincrement: (columns[i].isautoincrement || \"\"), isreadonly: (columns[i].isreadonly || \"\").toLowerCase(), search: (columns[i].search || \"\")});\r\n" +
                        "            }\r\n" +
                        "          }\r\n" +
                        "          var tmpChecked = columns ? \"\" : \" checked\";\r\n" +
                        "          for (var i = 0; i < result.length; i++) {\r\n" +
                        "            if (columns) {\r\n" +
                        "              if (colnames[result[i].columnname.toUpperCase()]) continue;\r\n" +
                        "              checkAll = false;\r\n" +
                        "            }\r\n" +
                        "            colnames[result[i].columnname.toUpperCase()] = result[i].columnname;\r\n" +
                        "            cols.push({name: result[i].columnname, direction: (result[i].direction || \"\"), alias: \"\", datatype: result[i].datatype, columnsize: result[i].columnsize, iskey: result[i].iskey.toLowerCase(), isnullable: result[i].isnullable.toLowerCase(), description: \"\", checked: tmpChecked, internalColumnName: (result[i].internalcolumnname || \"\"), autoincrement: (result[i].isautoincrement || \"\"), isreadonly: (result[i].isreadonly || \"\").toLowerCase(), search: (result[i].search || \"\")});\r\n" +
                        "          }\r\n" +
                        "          cols.sort(function(a, b) {\r\n" +
                        "            if (a.direction != b.direction) {\r\n" +
                        "              if (a.direction == \"INPUT\") return -1;\r\n" +
                        "              if (a.direction == \"OUTPUT\") return 1;\r\n" +
                        "              return b.direction == \"INPUT\" ? 1 : -1;\r\n" +
                        "            }\r\n" +
                        "            if (a.iskey != b.iskey) return a.iskey == \"true\" ? -1 : 1;\r\n" +
                        "            return a.name <= b.name ? -1 : 1;\r\n" +
                        "          });\r\n" +
                        "          for (var i = 0; i < cols.length; i++) {\r\n" +
                        "            _tbColumns.append(\"<tr><td><input type=\'checkbox\'\" + cols[i].checked + \"/></td><td>\" + mirorel.htmlEncode(cols[i].name) + \"</td><td class=\'column-direction\'>\" + mirorel.htmlEncode(cols[i].direction) + \"</td><td class=\'column-alias \" + editable + \"\'>\" + mirorel.htmlEncode(cols[i].alias) + \"</td><td class=\'column-datatype \" + editable + \"\'>\" + mirorel.htmlEncode(cols[i].datatype) + \"</td><td class=\'column-size \" + editable + \"\'>\" + mirorel.htmlEncode(cols[i].columnsize) + \"</td><td class=\'column-key \" + editable + \"\'>\" + mirorel.htmlEncode(cols[i].iskey) + \"</td><td class=\'column-nullable \" + editable + \"\'>\" + mirorel.htmlEncode(cols[i].isnullable) + \"</td><td class=\'column-description \" + editable + \"\'>\" + mirorel.htmlEncode(cols[i].description) + \"</td><td class=\'column-internalcolumnname\'>\" + mirorel.htmlEncode(cols[i].internalColumnName) + \"</td><td class=\'column-autoincrement\'>\" + mirorel.htmlEncode(cols[i].autoincrement) + \"</td><td class=\'column-readonly\'>\" + mirorel.htmlEncode(cols[i].isreadonly) + \"</td><td class=\'column-search\'>\" + mirorel.htmlEncode(cols[i].search) + \"</td></tr>\");\r\n" +
                        "          }\r\n" +
                        "          _tbColumns.find(\"tr\").click(_selectColumnRow);\r\n" +
                        "          _tbColumns.find(\"input\").click(_columnSelectedChanged);\r\n" +
                        "          mirorel.forEach([\"direction\", \"alias\", \"datatype\", \"size\", \"key\", \"nullable\", \"description\", \"internalcolumnname\", \"autoincrement\", \"readonly\", \"search\"], function(c) {\r\n" +
                        "            if ($.inArray(c, _props.visibleColumnColumns) >= 0) {\r\n" +
                        "              _tbColumnsHeaders.find(\".column-\" + c).removeClass(\"hidden\");\r\n" +
                        "              _tbColumns.parent().find(\".column-\" + c).removeClass(\"hidden\");\r\n" +
                        "            } else {\r\n" +
                        "              _tbColumnsHeaders.find(\".column-\" + c).addClass(\"hidden\");\r\n" +
                        "              _tbColumns.parent().find(\".column-\" + c).addClass(\"hidden\");\r\n" +
                        "            }\r\n" +
                        "          });\r\n" +
                        "          if (_props.columnEditable) _tbColumns.find(\"td.editable\").click(_editCell);\r\n" +
                        "          if (checkAll) {\r\n" +
                        "            _chkAllColumns.attr(\"checked\", \"checked\");\r\n" +
                        "          } else {\r\n" +
                        "            _chkAllColumns.removeAttr(\"checked\");\r\n" +
                        "          }\r\n" +
                        "          _btnGen.removeAttr(\"disabled\");\r\n" +
                        "          if (_props.skipEditor) {\r\n" +
                        "            if (_txtTemplNameCol.val().length == 0) {\r\n" +
                        "              _txtTemplNameCol.val(name.replace(/[<|>|&|\\\\|\\s|\\||\\/|:|*|?|.]+/g, \'_\').replace(/[\"|\'|\\[|\\]|`]+/g, \'\'));\r\n" +
                        "            }\r\n" +
                        "            if (_selectedTableType == \"VIEW\") {\r\n" +
                        "              _txtTemplDescCol.val(desc || (_props.defaultViewDescription + name.replace(/[\"|\'|\\[|\\]|`]+/g, \'\')));\r\n" +
                        "            } else {\r\n" +
                        "              _txtTemplDescCol.val(desc || (_props.defaultDescription + name.replace(/[\"|\'|\\[|\\]|`]+/g, \'\')));\r\n" +
                        "            }\r\n" +
                        "            if (_selectedTableType == \"TABLE\" || _selectedTableType == \"VIEW\" || args[\"operation\"]) {\r\n" +
                        "              if (args[\"operation\"]) {\r\n" +
                        "                // Load from schema\r\n" +
                        "                _divOperations.find(\"input\").prop(\"checked\", false);\r\n" +
                        "                var enabledMessage = false;\r\n" +
                        "                var parts = args[\"operation\"].split(\";\");\r\n" +
                        "                for (var i in parts) {\r\n" +
                        "                  var idx = parts[i].indexOf(\":\");\r\n" +
                        "                  if (idx > -1) {\r\n" +
                        "                    var method = parts[i].substring(0, idx);\r\n" +
                        "                    var op = parts[i].substring(idx + 1);\r\n" +
                        "                    var opParts = op.split(\",\");\r\n" +
                        "                    for (var j in opParts) {\r\n" +
                        "                      if (opParts[j].includes(\"apiMessage\")) {\r\n" +
                        "                        enabledMessage = true;\r\n" +
                        "                      }\r\n" +
                        "                    }\r\n" +
                        "                    if (method.toUpperCase().includes(\"GET\")) {\r\n" +
                        "                      _divOperations.find(\".checkbox-opGET\").prop(\"checked\", true);\r\n" +
                        "                    }\r\n" +
                        "                    if (method.toUpperCase().includes(\"POST\")) {\r\n" +
                        "                      _divOperations.find(\".checkbox-opPOST\").prop(\"checked\", true);\r\n" +
                        "                    }\r\n" +
                        "                    if (method.toUpperCase().includes(\"PUT\")) {\r\n" +
                        "                      _divOperations.find(\".checkbox-opPUT\").prop(\"checked\", true);\r\n" +
                        "                    }\r\n" +
                        "                    if (method.toUpperCase().includes(\"DELETE\")) {\r\n" +
                        "                      _divOperations.find(\".checkbox-opDELETE\").prop(\"checked\", true);\r\n" +
                        "                    }\r\n" +
                        "                  }\r\n" +
                        "                }\r\n" +
                        "                if (enabledMessage) {\r\n" +
                        "                  _divOperations.find(\".checkbox-genmsg\").prop(\"checked\", true);\r\n" +
                        "                }\r\n" +
                        "              } else {\r\n" +
                        "                // Create new schema\r\n" +
                        "                if (_selectedTableType == \"VIEW\") {\r\n" +
                        "                  _divOperations.find(\".checkbox-opGET\").prop(\"checked\", true);\r\n" +
                        "                  _divOperations.find(\".checkbox-opPOST, .checkbox-opPUT, .checkbox-opDELETE, .checkbox-genmsg\").prop(\"checked\", false);\r\n" +
                        "                } else {\r\n" +
                        "                  _divOperations.find(\"input\").prop(\"checked\", true);\r\n" +
                        "                  _divOperations.find(\".checkbox-genmsg\").prop(\"checked\", false);\r\n" +
                        "                }\r\n" +
                        "              }\r\n" +
                        "              _divOperations.removeClass(\"hidden\");\r\n" +
                        "            } else {\r\n" +
                        "              _divOperations.addClass(\"hidden\");\r\n" +
                        "            }\r\n" +
                        "            _txtTemplNameCol.closest(\"div.template-input-group\").removeClass(\"hidden\");\r\n" +
                        "            _txtTemplNameCol.closest(\".panel-body\").outerHeight(\"370px\");\r\n" +
                        "          }\r\n" +
                        "          _switchTemplateView(\'.columns-view\');\r\n" +
                        "          if (_props.useSaveGenerateButton) {\r\n" +
                        "            _btnGen.find(\".gene-text\").addClass(\"hidden\");\r\n" +
                        "            _btnGen.find(\".save-text\").removeClass(\"hidden\");\r\n" +
                        "          } else {\r\n" +
                        "            _btnGen.find(\".gene-text\").removeClass(\"hidden\");\r\n" +
                        "            _btnGen.find(\".save-text\").addClass(\"hidden\");\r\n" +
                        "          }\r\n" +
                        "          if (columns) {\r\n" +
                        "            _editor.find(\"#templateeditormodal_btn_back.columns-view\").addClass(\"hidden\");\r\n" +
                        "            if (columns.length) mirorel.templateEditorFrom.enableButton(_btnGen);\r\n" +
                        "          } else {\r\n" +
                        "            _allColumnsChanged();\r\n" +
                        "          }\r\n" +
                        "        } else {\r\n" +
                        "          _btnGen.click();\r\n" +
                        "        }\r\n" +
                        "      });\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    // List Columns\r\n" +
                        "    _btnNext.click(function () {\r\n" +
                        "      _initColumnsView(_selectedConnection, _selectedTable, _selectedTable, null, _args);\r\n" +
                        "    });\r\n" +
                        "\r\n" +
                        "    // Generate\r\n" +
                        "    _btnGen.click(function () {\r\n" +
                        "      var cols = [];\r\n" +
                        "      _tbColumns.find(\"input:checked\").each(function () {\r\n" +
                        "        var col = {};\r\n" +
                        "        var tdElems = $(this).parent().nextAll(\'td\');\r\n" +
                        "        col.name = mirorel.trimStr($(tdElems[0]).text());\r\n" +
                        "        col.direction = mirorel.trimStr($(tdElems[1]).text());\r\n" +
                        "        col.alias = mirorel.trimStr($(tdElems[2]).text());\r\n" +
                        "        col.type = mirorel.trimStr($(tdElems[3]).text());\r\n" +
                        "        col.size = mirorel.trimStr($(tdElems[4]).text());\r\n" +
                        "        col.key = mirorel.trimStr($(tdElems[5]).text());\r\n" +
                        "        col.isnullable = mirorel.trimStr($(tdElems[6]).text());\r\n" +
                        "        col.description = mirorel.trimStr($(tdElems[7]).text());\r\n" +
                        "        col.internalcolumnname = mirorel.trimStr($(tdElems[8]).text());\r\n" +
                        "        col.autoincrement = mirorel.trimStr($(tdElems[9]).text());\r\n" +
                        "        col.isreadonly = mirorel.trimStr($(tdElems[10]).text());\r\n" +
                        "        col.search = mirorel.trimStr($(tdElems[11]).text());\r\n" +
                        "        cols.push(col);\r\n" +
                        "      });\r\n" +
                        "      _args[\"resourcetype\"] = _selectedTableType;\r\n" +
                        "      var opStr = [\"POST\", \"GET\", \"PUT\", \"DELETE\"];\r\n" +
                        "      var operation = \"\";\r\n" +
                        "      for (var i = 0; i < 4 ; i++) {\r\n" +
                        "        if (_divOperations.find(\".checkbox-op\" + opStr[i]).prop(\"checked\")) {\r\n" +
                        "          operation += opStr[i];\r\n" +
                        "        }\r\n" +
                        "      }\r\n" +
                        "      _args[\"operation\"] = operation;\r\n" +
                        "      _args[\"restrictUser\"] = _restrictUser.val();\r\n" +
                        "      _args[\"genMsg\"] = _divOperations.find(\".checkbox-genmsg\").prop(\"checked\");\r\n" +
                        "      _props.generate(_selectedConnection, _selectedTable, _txtTemplDescCol.val(), cols, _args, function(template, templateName) {\r\n" +
                        "        if (_props.skipEditor) {\r\n" +
                        "          _txtTemplName.val(_txtTemplNameCol.val());\r\n" +
                        "          _templateEditor.editor.setCode(\"\");\r\n" +
                        "        } else if (_txtTemplName.val().length == 0) {\r\n" +
                        "          _txtTemplName.val(templateName || _selectedTable);\r\n" +
                        "        }\r\n" +
                        "        if (_templateEditor.cursorCoords() == null) {\r\n" +
                        "          _templateEditor.editor.setCode(_templateEditor.editor.getCode() + template);\r\n" +
                        "        } else {\r\n" +
                        "          _templateEditor.replaceSelection(template);\r\n" +
                        "        }\r\n" +
                        "        if (_props.skipEditor) {\r\n" +
                        "          _save();\r\n" +
                        "        } else {\r\n" +
                        "          _switchTemplateView(\'.editor-view\');\r\n" +
                        "        }\r\n" +
                        "      });\r\n" +
                        "    });\r\n" +
                        "\r\n" +
                        "    var _closeTemplateModal = function(e) {\r\n" +
                        "      mirorel.stopPropagation(e);\r\n" +
                        "      if (_isEdit && (_curView != \'.editor-view\' || _templateEditor.historySize().undo > 0\r\n" +
                        "                     && !confirm(\'変更が保存されていません。\'+ \"\\n\\n\" + \'本当に保存せずに移動しますか？\'))) {\r\n" +
                        "        if (_curView != \'.editor-view\') {\r\n" +
                        "          _switchTemplateView(\'.editor-view\');\r\n" +
                        "        }\r\n" +
                        "      } else {\r\n" +
                        "        _editor.modal(\'hide\');\r\n" +
                        "      }\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _switchTemplateView = function(to) {\r\n" +
                        "      _btnYes.addClass(\'hidden\');\r\n" +
                        "      if (_curView) {\r\n" +
                        "       _editor.find(_curView).addClass(\'hidden\');\r\n" +
                        "      }\r\n" +
                        "      if (to == \".editor-view\") {\r\n" +
                        "        _title.html(_props.editorTitle);\r\n" +
                        "        _isEdit = true;\r\n" +
                        "      } else if(to == \".columns-view\") {\r\n" +
                        "        _title.html(_props.editorTitle);\r\n" +
                        "      } else {\r\n" +
                        "        _title.html(_props.wizardTitle);\r\n" +
                        "        if (_props.skipEditor && !_txtTemplNameCol.hasClass(\'hidden\')) {\r\n" +
                        "          _txtTemplNameCol.val(\'\');\r\n" +
                        "        }\r\n" +
                        "      }\r\n" +
                        "      _editor.find(to).removeClass(\'hidden\');\r\n" +
                        "      _curView = to;\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _baseCallback = function(result, _table, selectRowCallback, startRowIndex, sortName, descName) {\r\n" +
                        "      _barStatus.empty();\r\n" +
                        "      _table.off(\"click\", \"tr\");\r\n" +
                        "      _table.empty();\r\n" +
                        "      if (result && result.length && result[0][\"mirorel:emessage\"]) {\r\n" +
                        "        mirorel.showResult(_pResult, result[0][\"mirorel:emessage\"], false);\r\n" +
                        "        return false;\r\n" +
                        "      } else {\r\n" +
                        "        _pResult.addClass(\'hidden\');\r\n" +
                        "        result.sort(function(lhs, rhs) { return lhs[sortName].localeCompare(rhs[sortName]); });\r\n" +
                        "        for (var i = 0; i < result.length; i++, startRowIndex++) {\r\n" +
                        "          var text = mirorel.htmlEncode(result[i][sortName]);\r\n" +
                        "          if (descName) {\r\n" +
                        "            text += \" (\" + mirorel.htmlEncode(result[i][descName])+ \")\";\r\n" +
                        "          }\r\n" +
                        "          if(result[i][\"type\"]) {\r\n" +
                        "            _table.append(\"<tr><td data-type=\'\" + result[i][\"type\"].toUpperCase() + \"\'>\" + text + \"</td></tr>\");\r\n" +
                        "          } else {\r\n" +
                        "            _table.append(\"<tr><td>\" + text + \"</td></tr>\");\r\n" +
                        "          }\r\n" +
                        "        }\r\n" +
                        "        _table.find(\"tr\").click(selectRowCallback);\r\n" +
                        "        return true;\r\n" +
                        "      }\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _selectRow = function(row, _table, _btn) {\r\n" +
                        "      if (!row.hasClass(\'api-security-selected-row\')) {\r\n" +
                        "        _table.find(\'tr.api-security-selected-row\').removeClass(\'api-security-selected-row\');\r\n" +
                        "        row.addClass(\'api-security-selected-row\');\r\n" +
                        "        mirorel.templateEditorFrom.enableButton(_btn);\r\n" +
                        "        return mirorel.trimStr(row.find(\"td:eq(0)\").text());\r\n" +
                        "      } else {\r\n" +
                        "        row.removeClass(\'api-security-selected-row\');\r\n" +
                        "        mirorel.templateEditorFrom.disableButton(_btn);\r\n" +
                        "        return null;\r\n" +
                        "      }\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _selectConnectionRow = function(e) {\r\n" +
                        "      var conn = _selectRow($(this), _tbConnections, _btnListTables);\r\n" +
                        "      _setSelectedConnection(conn);\r\n" +
                        "      $.cookie(\'selectedConnectionName\', conn);\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _setSelectedConnection = function (conn) {\r\n" +
                        "      _selectedConnection = !conn || conn.substring(0, conn.lastIndexOf(\" (\"));\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _selectTableRow = function(e) {\r\n" +
                        "      _selectedTable =  _selectRow($(this), _tbTables, _btnNext);\r\n" +
                        "      _selectedTableType = $(this).find(\"td:eq(0)\").attr(\"data-type\");\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _selectColumnRow = function(e) {\r\n" +
                        "      var cb = $(this).find(\'input\');\r\n" +
                        "      cb.attr(\"checked\", !cb.attr(\"checked\"));\r\n" +
                        "      _updateColumnSelect(cb);\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _columnSelectedChanged = function(e) {\r\n" +
                        "      mirorel.stopPropagation(e);\r\n" +
                        "      _updateColumnSelect($(this));\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _editCell = function (e) {\r\n" +
                        "      mirorel.stopPropagation(e);\r\n" +
                        "      var elem = $(this);\r\n" +
                        "      _startEditCell(elem);\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _startEditCell = function (elem) {\r\n" +
                        "      if (elem.hasClass(\"edit\")) return;\r\n" +
                        "      elem.html($(\"<input onclick=\'mirorel.stopPropagation(event);\' onfocus=\'this.value=this.value;\' type=\'text\' />\").val(elem.text()));\r\n" +
                        "      elem.find(\"input\").on(\"focusout\", _stopEditCell).focus().on(\"keyup\", function(e) {\r\n" +
                        "        if (e.keyCode == 27 || e.keyCode == 13) _stopEditCell();\r\n" +
                        "      });\r\n" +
                        "      elem.addClass(\"edit\");\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _stopEditCell = function () {\r\n" +
                        "      _tbColumns.find(\"td.edit\").each(function() {\r\n" +
                        "        $(this).removeClass(\"edit\");\r\n" +
                        "        var input = $(this).find(\"input\");\r\n" +
                        "        if (input) {\r\n" +
                        "          input.off(\"focusout\").off(\"keyup\");\r\n" +
                        "          $(this).text(input.val());\r\n" +
                        "        }\r\n" +
                        "      });\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _updateColumnSelect = function(cb) {\r\n" +
                        "      if (cb.attr(\'checked\')) {\r\n" +
                        "        mirorel.templateEditorFrom.enableButton(_btnGen);\r\n" +
                        "        if (_tbColumns.find(\"input:checked\").length == _tbColumns.find(\"input\").length) {\r\n" +
                        "          _chkAllColumns.attr(\'checked\', \'checked\');\r\n" +
                        "        }\r\n" +
                        "      } else {\r\n" +
                        "        _chkAllColumns.removeAttr(\"checked\");\r\n" +
                        "        if (_tbColumns.find(\"input:checked\").length == 0) {\r\n" +
                        "          mirorel.templateEditorFrom.disableButton(_btnGen);\r\n" +
                        "        }\r\n" +
                        "      }\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _allColumnsChanged = function(e) {\r\n" +
                        "      var isChecked = _chkAllColumns.attr(\"checked\") == \"checked\";\r\n" +
                        "      _tbColumns.find(\"input\").attr(\"checked\", isChecked);\r\n" +
                        "      if (isChecked) {\r\n" +
                        "        mirorel.templateEditorFrom.enableButton(_btnGen);\r\n" +
                        "      } else {\r\n" +
                        "        mirorel.templateEditorFrom.disableButton(_btnGen);\r\n" +
                        "      }\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _loadConnectionCookie = function(_tbConnections) {\r\n" +
                        "      if($.cookie(\"selectedConnectionName\") != null) {\r\n" +
                        "        for(var i=0;i<_tbConnections.find(\"td\").length;i++) {\r\n" +
                        "          var connectionName = _tbConnections.find(\"td\").eq(i).text();\r\n" +
                        "          if(connectionName == $.cookie(\"selectedConnectionName\")) {\r\n" +
                        "            _selectRow(_tbConnections.find(\"tr\"", 600, 'ɡ');
            // This piece finishes _loadConnectionCookie, which selects the row whose text equals
            // the selectedConnectionName cookie, then defines the public entry points. edit opens
            // the dialog and calls load. With skipEditor, it then calls props.getSchemaInfo, which
            // has no default in DEFAULTS and so must come from the caller, and goes to the columns
            // view with the stored columns. Without skipEditor, it opens the editor. code always
            // opens the editor. wizard lists connections or tables. A string from
            // listDataConnections shows a message box whose yes button navigates to that string.
            ___anonymous_variable___0000 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(___anonymous_variable___0000, ").eq(i), _tbConnections, _btnListTables);\r\n" +
                        "          }\r\n" +
                        "        }\r\n" +
                        "      }\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _showMessageBox = function(message, yesFunc) {\r\n" +
                        "      _editor.addClass(\"messagebox\");\r\n" +
                        "      _editor.find(\".modal-dialog\").removeClass(\"modal-lg\");\r\n" +
                        "      _viewStatus.html(message);\r\n" +
                        "      _btnYes.removeClass(\"hidden\").one(\"click\", function() {\r\n" +
                        "        _editor.modal(\'hide\');\r\n" +
                        "        if (yesFunc) yesFunc();\r\n" +
                        "      });\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    // Edit API & Load\r\n" +
                        "    this.edit = function(name, args) {\r\n" +
                        "      _edit(name, args, _props.skipEditor);\r\n" +
                        "    };\r\n" +
                        "\r\n" +
                        "    this.code = function(name, args) {\r\n" +
                        "      _edit(name, args, false);\r\n" +
                        "    }\r\n" +
                        "\r\n" +
                        "    var _edit = function(name, args, skipEditor) {\r\n" +
                        "      _args = $.extend(_args, args);\r\n" +
                        "      _editor.modal();\r\n" +
                        "      _title.html(_props.editorTitle);\r\n" +
                        "      _txtTemplName.val(name);\r\n" +
                        "      _txtTemplOName.val(name);\r\n" +
                        "      _txtTemplNameCol.val(name);\r\n" +
                        "      _txtTemplONameCol.val(name);\r\n" +
                        "      if (!_props.templateNameEditable) {\r\n" +
                        "        _txtTemplName.attr(\"disabled\", \"disabled\");\r\n" +
                        "        _txtTemplNameCol.attr(\"disabled\", \"disabled\");\r\n" +
                        "      }\r\n" +
                        "      _viewStatus.html(_props.retrieveTemplateInfo + \"...&nbsp;<i class=\'fa fa-spinner fa-pulse\'/>\");\r\n" +
                        "      _viewStatus.removeClass(\'hidden\');\r\n" +
                        "      _props.load(name, args, function(result) {\r\n" +
                        "        if (result && result.length && result[0][\"mirorel:emessage\"]) {\r\n" +
                        "          var errorMsg = result[0][\"mirorel:emessage\"];\r\n" +
                        "          mirorel.showResult(_pResult, errorMsg, false);\r\n" +
                        "          _viewStatus.html(errorMsg);\r\n" +
                        "        } else {\r\n" +
                        "          if (result[0][\"content\"]) {\r\n" +
                        "            _templateEditor.editor.setCode(result[0][\"content\"]);\r\n" +
                        "          }\r\n" +
                        "          _templateEditor.clearHistory();\r\n" +
                        "          _templateChanged();\r\n" +
                        "          _viewStatus.empty();\r\n" +
                        "          if (skipEditor) {\r\n" +
                        "            _props.getSchemaInfo(name, args, function(connection, table, desc, result) {\r\n" +
                        "              if (!connection || !table) {\r\n" +
                        "                mirorel.showResult(_pResult, \"Connection or resource does not exist.\", false);\r\n" +
                        "                _viewStatus.html(errorMsg);\r\n" +
                        "              } else if (result && result.length && result[0][\"mirorel:emessage\"]) {\r\n" +
                        "                var errorMsg = result[0][\"mirorel:emessage\"];\r\n" +
                        "                mirorel.showResult(_pResult, errorMsg, false);\r\n" +
                        "                _viewStatus.html(errorMsg);\r\n" +
                        "              } else {\r\n" +
                        "                _selectedConnection = connection;\r\n" +
                        "                _selectedTable = table;\r\n" +
                        "                args[\"restrictUser\"] = _args[\"restrictUser\"];\r\n" +
                        "                _initColumnsView(connection, name, table, desc, args, result);\r\n" +
                        "              }\r\n" +
                        "            });\r\n" +
                        "          } else {\r\n" +
                        "            _switchTemplateView(\'.editor-view\');\r\n" +
                        "          }\r\n" +
                        "        }\r\n" +
                        "      });\r\n" +
                        "    };\r\n" +
                        "\r\n" +
                        "    // Wizard API & List Table\r\n" +
                        "    this.wizard = function(args, inEditor) {\r\n" +
                        "      _args = $.extend(_args, args);\r\n" +
                        "      var infoHtml = (_props.hasDataConnections ? _props.retrieveDataConnectInfo : _props.retrieveTableInfo) + \"...&nbsp;<i class=\'fa fa-spinner fa-pulse\'/>\";\r\n" +
                        "      if (inEditor) {\r\n" +
                        "        _barStatus.html(infoHtml);\r\n" +
                        "      } else {\r\n" +
                        "        _editor.modal();\r\n" +
                        "        if (!_props.templateNameEditable) {\r\n" +
                        "          _txtTemplName.removeAttr(\"disabled\");\r\n" +
                        "          _txtTemplNameCol.removeAttr(\"disabled\");\r\n" +
                        "        }\r\n" +
                        "        _viewStatus.html(infoHtml);\r\n" +
                        "        _viewStatus.removeClass(\'hidden\');\r\n" +
                        "      }\r\n" +
                        "      if (_props.hasDataConnections) {\r\n" +
                        "        _props.listDataConnections(args, function(result) {\r\n" +
                        "          mirorel.templateEditorFrom.disableButton(_btnListTables);\r\n" +
                        "          if (typeof result === \"string\") {\r\n" +
                        "            _showMessageBox(\'リソースを追加する前に接続を作成する必要があります。今から行いますか？\', function(){ window.location.href = result; });\r\n" +
                        "          } else {\r\n" +
                        "            _viewStatus.empty();\r\n" +
                        "            if (_baseCallback(result, _tbConnections, _selectConnectionRow, 1, \"name\", \"providername\")) {\r\n" +
                        "              _viewStatus.empty();\r\n" +
                        "              _loadConnectionCookie(_tbConnections);\r\n" +
                        "              _switchTemplateView(\".connections-view\");\r\n" +
                        "            } else {\r\n" +
                        "              _switchTemplateView(\'.editor-view\');\r\n" +
                        "            }\r\n" +
                        "          }\r\n" +
                        "        });\r\n" +
                        "      } else {\r\n" +
                        "        _props.listTables(null, args, function(result) {\r\n" +
                        "          _viewStatus.empty();\r\n" +
                        "          if (_baseCallback(result, _tbTables, _selectTableRow, 1, \"tablename\")) {\r\n" +
                        "            if (inEditor) {\r\n" +
                        "              mirorel.templateEditorFrom.disableButton(_btnNext);\r\n" +
                        "            } else {\r\n" +
                        "              _viewStatus.empty();\r\n" +
                        "            }\r\n" +
                        "            _switchTemplateView(result.length > 0 ? \'.tables-view\' : \'.editor-view\');\r\n" +
                        "          } else {\r\n" +
                        "            if (!inEditor) {\r\n" +
                        "              _switchTemplateView(\'.editor-view\');\r\n" +
                        "            }\r\n" +
                        "          }\r\n" +
                        "        });\r\n" +
                        "      }\r\n" +
                        "    };\r\n" +
                        "\r\n" +
                        "    // add events handler\r\n" +
                        "    _editor.find(\"button.close\").click(_closeTemplateModal);\r\n" +
                        "    _editor.find(\"#templateeditormodal_btn_close\").click(_closeTemplateModal);\r\n" +
                        "    _chkAllColumns.change(_allColumnsChanged);\r\n" +
                        "    if (_props.hasAddTableBtn) {\r\n" +
                        "      var _wizard = this.wizard;\r\n" +
                        "      _editor.find(\"#templateeditormodal_btn_addtable\").removeClass(\'hidden\').click(function(){ _wizard(_args, true); });\r\n" +
                        "    }\r\n" +
                        "    _btnBack.click(function(){ _switchTemplateView(\'.connections-view\'); });\r\n" +
                        "    _editor.find(\"#templateeditormodal_btn_back\").click(function(){ _switchTemplateView(\'.tables-view\'); });\r\n" +
                        "\r\n" +
                        "    return this;\r\n" +
                        "  };\r\n" +
                        "\r\n" +
                        "  mirorel.templateEditorFrom.enableButton = function(btn) {\r\n" +
                        "    $(btn).removeAttr(\"disabled\");\r\n" +
                        "    $(btn).addClass(\"btn-primary\");\r\n" +
                        "  }\r\n" +
                        "\r\n" +
                        "  mirorel.templateEditorFrom.disableButton = function (btn) {\r\n" +
                        "    $(btn).attr(\"disabled\", \"disabled\");\r\n" +
                        "    $(btn).removeClass(\"btn-primary\");\r\n" +
                        "  }\r\n" +
                        "  \r\n" +
                        "  $(function () {\r\n" +
                        "    $(\'#templateEditorModal [data-toggle=\"popover\"]\').popover()\r\n" +
                        "  })\r\n" +
                        "</script>\r\n", 299, 'Ē');
            // In the joined script, _initColumnsView merges stored columns with the listed ones by
            // upper-cased name. Stored columns come first and checked; listed ones not yet stored
            // are added unchecked and clear the select-all box. Rows sort with INPUT direction
            // first, OUTPUT last, then key columns, then by name: a key column ID plus B and A
            // come out ID, A, B. Generate reads a checked row's cells by position, so cell order
            // must match. It joins ticked operations with no separator in POST, GET, PUT, DELETE
            // order, so GET plus DELETE becomes "GETDELETE".
            PrintTagHandler.WriteOutput(new PrintTagHandler(___anonymous_variable___0000, false, true), ctx);
        }
        
        /// <summary>
        /// Satisfies IMirorelPage by returning this same instance, so the page serves as its own
        /// root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord() {
            KeywordBase ___o___ = this;
            return ___o___;
        }
        
        /// <summary>
        /// Entry point for IMirorelPage callers. It passes this instance and ctx to KeywordBase.B
        /// and does not call Exec itself here.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
    }
}
