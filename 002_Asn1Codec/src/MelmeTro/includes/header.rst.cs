/*
 * Renders the shared page header: the doctype, a head with scripts and stylesheets, a body tag
 * with license-dependent classes, and the top navigation bar. Exec runs its steps in a fixed
 * order, writing literal template text that carries bracketed expressions over context values such
 * as app.*, page.* and _request.*. The navigation branches on help-page isolation,
 * page.shownavbar, authentication and app.target. For the mft target, a portListPorts call passes
 * each result row to RenderAdminPort or RenderGuestPort, which add API port links and set
 * tmp.hasAPIPort, while catch-all error handlers let the header finish if the call fails. The row
 * and error delegates are cached in static fields on first use and shared by every render.
 */
namespace MelmeTro.includes
{
    using System;
    using System.Net.Sockets;
    using System.Web;
    using MelmeTro;

    using Asn1Codec;

    internal sealed partial class header_rst : KeywordBase, IMirorelPage
    {
        /// <summary>
        /// Row callback for the tab enumeration, built on first use and reused by later renders.
        /// </summary>
        private static ContextAction tabAction;
        /// <summary>
        /// Row callback for the port list in the authenticated mft dropdown. Each such callback
        /// field is created once, and its null check runs on every render.
        /// </summary>
        private static ContextAction adminPortAction;
        /// <summary>
        /// Error callback for the authenticated port-list call; see HandleAdminPortError.
        /// </summary>
        private static ErrorHandler adminPortErrorHandler;
        /// <summary>
        /// Row callback for the port list in the unauthenticated mft dropdown.
        /// </summary>
        private static ContextAction guestPortAction;
        private static ErrorHandler guestPortErrorHandler;
        public header_rst() : base(null, null, null, "*")
        {
        }

        /// <summary>
        /// Writes the header in document order, so every step appends to the output at the point it
        /// runs. On return the html, body and, unless page.nowrap has a value, the two wrap divs
        /// are still open, because this method writes none of their closing tags.
        /// </summary>
        protected internal override void Exec(RequestContext ctx)
        {
            // The frame header is added only when a web context is present and ctx.output.V.E()
            // returns at most 1. With no web context, the header is skipped and rendering goes on.
            WebContext webContext = ContextHolder.J();
            ResponseWriter response;
            if(((webContext != null) && (ctx.output.V.E() <= 1)))
            {
                response = webContext.GetResponse();
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Tests isolateHelpPage, which defaults to 'false'. When the check passes, every
            // _input value is mapped into app using the "*=*" rule.
            if(CheckStatement.EvaluateCheck(new CheckStatement(null, null, "hasvalue", null, null, null, @"[isolateHelpPage | def('false')]"), ctx))
            {
                MapDirective.ApplyMapping(new MapDirective("_input", "app", "*=*"), ctx);
            }
            PrintTagHandler.WriteOutput(new PrintTagHandler("<!DOCTYPE html>", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"


<html xmlns=""http://www.w3.org/1999/xhtml"">
  <head>", false, false), ctx);
            // Saves the current buffer, swaps in a fresh ContextState, and reads the state
            // straight back to build the page value. The finally block puts the saved buffer back
            // even if the copy throws, so later output is never written into the temporary state.
            OutputStream previousBuffer = null;
            try
            {
                ContextState state = new ContextState();
                previousBuffer = ctx.GetBuffer();
                ctx.SetBuffer(state);
                string pageValue = StringUtil.cH(state.O());
                SetElement.ApplyTo(new SetCopyElement("page", null, pageValue, null, null), ctx);
            }
            finally
            {
                ctx.SetBuffer(previousBuffer);
            }
            // Sets page.linkbase from its own value through def. Every asset and nav link below is
            // prefixed with [page.linkbase].
            SetElement.ApplyTo(new SetElement(null, "page.linkbase", "[page.linkbase | def]", null, null), ctx);
            // Favicon, main.js, app.js, main.css and app.css URLs carry a query string built from
            // the file's modification time under the approot. Body classes come from app.isfree
            // (verfree or verpaid) and from an expression that is true only for a subscription
            // with 1 to 29 expiry days (licwarn or licnowarn). For example, app.issub true with 10
            // days gives licwarn, while 0 or 30 days gives licnowarn.
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
    <meta http-equiv=""Content-Type"" content=""text/html; charset=utf8"" />
    <meta http-equiv=""X-UA-Compatible"" content=""IE=Edge,chrome=1"">
    <meta name=""viewport"" content=""width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=0"">

    <title>[app.title]</title>

    <link rel=""icon"" type=""image/gif"" href=""[page.linkbase]favicon.ico?[_about.approot | pathcombine('favicon.ico') | filemtime | tofiletime]"">

    
    <script src=""[page.linkbase]ui/common/js/jquery-1.8.3.min.js""></script>
    <script src=""[page.linkbase]ui/common/js/jquery.cookie.js""></script>

    
    <script src=""[page.linkbase]ui/common/js/main.js?[_about.approot | pathcombine('ui/common/js/main.js') | filemtime | tofiletime]""></script>
    <script src=""[page.linkbase]ui/app/js/app.js?[_about.approot | pathcombine('ui/app/js/app.js') | filemtime | tofiletime]""></script>

    
    <link type=""text/css"" href=""[page.linkbase]ui/bootstrap/css/bootstrap.min.css"" rel=""stylesheet"" />

    
    <link type=""text/css"" href=""[page.linkbase]ui/datatables/css/dataTables.bootstrap.css"" rel=""stylesheet"" />

    
    <link type=""text/css"" href=""[page.linkbase]ui/fontawesome/css/font-awesome.min.css"" rel=""stylesheet"" />

    
    <script src=""[page.linkbase]ui/timepicker/js/bootstrap-timepicker.min.js""></script>
    <link type=""text/css"" href=""[page.linkbase]ui/timepicker/css/bootstrap-timepicker.min.css"" rel=""stylesheet"" />

    
    <link type=""text/css"" href=""[page.linkbase]ui/common/css/main.css?[_about.approot | pathcombine('ui/common/css/main.css') | filemtime | tofiletime]"" rel=""stylesheet"" />
    <link type=""text/css"" href=""[page.linkbase]ui/app/css/app.css?[_about.approot | pathcombine('ui/app/css/app.css') | filemtime | tofiletime]"" rel=""stylesheet"" />
  </head>
  <body class=""[app.isfree | def('true') | iftrue('verfree', 'verpaid')] [_| expr('[app.issub|def(false)] && [app.expiredays|def(0)]>0 && [app.expiredays|def(0)]<30') | iftrue('licwarn', 'licnowarn')]"">
    <div class=""navbar navbar-default navbar-static-top navbar-fixed-top"" role=""navigation"">
      <div id=""browserreminder"" class=""hidden reminder"">WARNING:サポートされていないウェブブラウザが発見されました。IE8+、Chrome 10+、およびFirefox 4+ より古いブラウザでは、管理コンソールのいくつかの機能がサポートされていない場合があります。</a></div>
      <div id=""editionreminder"" class=""reminder"">あなたは現在、[app.namewiththe] の制限された無償ライセンスを利用しています。 <a href=""http://www.[app.companyshort|tolower].com"">フル機能製品にアップグレードする。</a></div>
      <div id=""sublicreminder"" class=""reminder"">あなたのサブスクリプションは、あと<b>[app.expiredays | def(0)]</b> 日で期限が切れます。サブスクリプションの更新には、sales@[app.companyshort|tolower].co.jp までご連絡ください。</a></div>
      <div class=""container"">
        <div class=""navbar-header"">
          <button type=""button"" class=""navbar-toggle collapsed"" data-toggle=""collapse"" data-target="".navbar-collapse"">
            <span class=""sr-only"">トグルナビゲーション</span>
            <span class=""icon-bar""></span>
            <span class=""icon-bar""></span>
            <span class=""icon-bar""></span>
          </button>
          <a id=""header-logo"" class=""navbar-brand"" href=""[page.linkbase][_request.auth:isauthenticated | iftrue('status.rst','api.rst')]"">", false, false), ctx);
            // Brand markup from brand.rst is written inside the logo anchor. The anchor's href
            // points to status.rst or api.rst, chosen by whether the request is authenticated.
            IncludeTag.ExecuteScript(new IncludeTag("~/includes/brand.rst", null, GetScriptPath()), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
          </a>
        </div>
", false, false), ctx);
            // The whole navbar body is rendered only when page.shownavbar, which defaults to true,
            // passes the notnull test. Otherwise the header closes with only the logo.
            if(IfStatement.EvaluateCondition(new IfStatement(null, null, "notnull", null, "[page.shownavbar | def('true') | iftrue]", null), ctx))
            {
                PrintTagHandler.WriteOutput(new PrintTagHandler(@"
        <div id=""navbar-body"" class=""navbar-collapse collapse"">", false, false), ctx);
                // This branch is left empty on purpose in the template: when isolateHelpPage has a
                // value, the navbar body opens and closes with no menus.
                if(CheckStatement.EvaluateCheck(new CheckStatement(null, null, "hasvalue", null, null, null, @"[isolateHelpPage | def('false')]"), ctx))
                {
                }
                else
                {
                    // Authenticated users get app tabs, the API menu and a sign-out menu. Anyone
                    // else gets only the API entry and a login link.
                    if(IfStatement.EvaluateCondition(new IfStatement(null, "_request.auth:isauthenticated", "equalsignorecase", "true", null, null), ctx))
                    {
                        PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                <ul class=""nav navbar-nav"">", false, false), ctx);
                        {
                            string tabsName = "app.tabs";
                            bool tabsFlag = true;
                            if((tabAction == null))
                            {
                                tabAction = new ContextAction(RenderTab);
                            }
                            // Calls RenderTab once for each entry in app.tabs. RenderTab looks up
                            // app.tablinks by _index, so the two lists must line up entry for
                            // entry.
                            EnumKeyword.Enumerate(new EnumKeyword(null, tabsName, null, null, null, null, null, null, tabsFlag, null, tabAction, null), ctx);
                        }
                        PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                </ul>
                <ul id=""navbar-api"" class=""nav navbar-nav navbar-right"">", false, false), ctx);
                        // The notnull test is given a string comparison. Only an app.target equal
                        // to mft gives 'true' == 'true', which turns the API entry into a dropdown
                        // of ports.
                        if(IfStatement.EvaluateCondition(new IfStatement(null, null, "notnull", null, @"'[app.target | equals('mft') | tolower]' == 'true'", null), ctx))
                        {
                            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                    <li class=""main-nav [_request.server:URL | tolower | contains('api.rst','active', '')]"" style=""margin-bottom:0px;"">
                      <a href="""" data-toggle=""dropdown"" aria-haspopup=""true"" aria-expanded=""true"">API <span class=""caret""></span></a>
                      <ul class=""dropdown-menu"">
                        <li><a href=""[page.linkbase]api.rst""><i class=""fa fa-lock""></i> &nbsp;ADMIN</a></li>
                        <li role=""separator"" class=""divider""></li>", false, false), ctx);
                            // The flag is reset before the call. RenderAdminPort then sets it to
                            // true for each API-type row.
                            SetElement.ApplyTo(new SetElement(null, "tmp.hasAPIPort", "false", null, null), ctx);
                            {
                                string operationName = "portListPorts";
                                string outputName = "out1";
                                string metaName = "_meta";
                                string sourceName = GetScriptPath();
                                string sourceKey = GetScriptName();
                                bool callFlag = false;
                                if((adminPortAction == null))
                                {
                                    adminPortAction = new ContextAction(RenderAdminPort);
                                }
                                ContextAction rowAction = adminPortAction;
                                if((adminPortErrorHandler == null))
                                {
                                    adminPortErrorHandler = new ErrorHandler(HandleAdminPortError);
                                }
                                // Runs portListPorts with rows bound as out1 and metadata as
                                // _meta, and passes this script's path and name as its source.
                                // rowAction runs for each row, and adminPortErrorHandler receives
                                // any MIRORELException from the call.
                                MirorelCallKeyword.Run(new MirorelCallKeyword(operationName, null, outputName, metaName, null, null, null, null, null, null, null, null, null, null, null, null, null, sourceName, sourceKey, null, null, null, null, null, null, callFlag, null, rowAction, null, null, adminPortErrorHandler), ctx);
                            }
                            // The divider before Add API depends on tmp.hasAPIPort, as left by the
                            // row callbacks.
                            if(CheckStatement.EvaluateCheck(new CheckStatement(null, null, "hasvalue", null, null, null, "[tmp.hasAPIPort]"), ctx))
                            {
                                PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                          <li role=""separator"" class=""divider""></li>", false, false), ctx);
                            }
                            // On the ports page itself, Add API opens the create modal through
                            // script. On any other page it links to ports.rst with createport=API.
                            if(CheckStatement.EvaluateCheck(new CheckStatement(null, null, "hasvalue", null, null, null, @"[_request.server:URL | tolower | contains('ports.rst')]"), ctx))
                            {
                                PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                          <li><a onclick=""mirorel.connect.createPortModal('API')""><i class=""fa fa-plus""></i> &nbsp;Add API</a></li>", false, false), ctx);
                            }
                            else
                            {
                                PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                            <li><a href=""[page.linkbase]ports.rst?createport=API""><i class=""fa fa-plus""></i> &nbsp;Add API</a></li>", false, false), ctx);
                            }
                            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                      </ul>
                    </li>", false, false), ctx);
                        }
                        else
                        {
                            // For targets other than mft, a plain API link is shown unless
                            // app.target equals odata, in which case no API entry is written.
                            if(IfStatement.EvaluateCondition(new IfStatement(null, null, "notnull", null, @"'[app.target | equals('odata') | tolower]' == 'false'", null), ctx))
                            {
                                PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                        <li class=""main-nav [_request.server:URL | tolower | contains('api.rst','active', '')]"" style=""margin-bottom:0px;"">
                          <a href=""[page.linkbase]api.rst"">API</a>
                        </li>", false, false), ctx);
                            }
                        }
                        // The user menu shows REMOTE_USER. The sign-out target is picked by
                        // comparing the lowercased _about.env with 'net', choosing between
                        // Logout.aspx and logout.jsp. One menu is written for larger screens and a
                        // separate link for extra-small screens.
                        PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                  <li id=""logout"" class=""hidden-xs"">
                    <div id=""user-options"" data-toggle=""dropdown"" >
                      <a href="""" >
                        <i class=""fa fa-user""></i> [_request.server:REMOTE_USER] <i class=""fa fa-caret-down""></i>
                      </a>
                    </div>
                    <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""user-options"">
                      <li role=""presentation""><a role=""menuitem"" tabindex=""-1"" href=""[page.linkbase][_about.env | tolower | equals('net','Logout.aspx','logout.jsp')]"">サインアウト</a></li>
                    </ul>
                  </li>
                  <li class=""visible-xs-block"">
                    <a href=""[page.linkbase][_about.env | tolower | equals('net','Logout.aspx','logout.jsp')]"">サインアウト</a>
                  </li>
                </ul>
", false, false), ctx);
                    }
                    else
                    {
                        PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                  <ul id=""navbar-api"" class=""nav navbar-nav navbar-right"">
                    <li class=""main-nav [_request.server:URL | tolower | contains('api.rst','active', '')]"" style=""margin-bottom:0px;"">", false, false), ctx);
                        // Without a login, the plain API link is written for every target except
                        // mft. The mft target gets the same port dropdown but without the closing
                        // divider and the Add API item.
                        if(IfStatement.EvaluateCondition(new IfStatement(null, null, "notnull", null, @"'[app.target | equals('mft') | tolower]' == 'false'", null), ctx))
                        {
                            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                        <a href=""[page.linkbase]api.rst"">API</a>", false, false), ctx);
                        }
                        else
                        {
                            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                          <a href="""" data-toggle=""dropdown"" aria-haspopup=""true"" aria-expanded=""true"">API <span class=""caret""></span></a></a>
                          <ul class=""dropdown-menu"">
                            <li><a href=""[page.linkbase]api.rst""><i class=""fa fa-lock""></i> &nbsp;ADMIN</a></li>
                            <li role=""separator"" class=""divider""></li>", false, false), ctx);
                            // The flag is reset the same way as in the authenticated branch.
                            // RenderGuestPort sets it, and this branch does not read it
                            // afterwards.
                            SetElement.ApplyTo(new SetElement(null, "tmp.hasAPIPort", "false", null, null), ctx);
                            {
                                string operationName = "portListPorts";
                                string outputName = "out1";
                                string metaName = "_meta";
                                string sourceName = GetScriptPath();
                                string sourceKey = GetScriptName();
                                bool callFlag = false;
                                if((guestPortAction == null))
                                {
                                    guestPortAction = new ContextAction(RenderGuestPort);
                                }
                                ContextAction rowAction = guestPortAction;
                                if((guestPortErrorHandler == null))
                                {
                                    guestPortErrorHandler = new ErrorHandler(HandleGuestPortError);
                                }
                                // Same port-list call as the authenticated branch, but with the
                                // guest row and error callbacks.
                                MirorelCallKeyword.Run(new MirorelCallKeyword(operationName, null, outputName, metaName, null, null, null, null, null, null, null, null, null, null, null, null, null, sourceName, sourceKey, null, null, null, null, null, null, callFlag, null, rowAction, null, null, guestPortErrorHandler), ctx);
                            }
                            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                          </ul>", false, false), ctx);
                        }
                        PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                    </li>
                    <li id=""login"" class=""hidden-xs"">
                      <span><a href='default.rst'><i class='fa fa-sign-in'></i> ログイン </a></span>
                    </li>
                    <li class=""visible-xs-block"">
                      <a href='default.rst'>ログイン</a>
                    </li>
                  </ul>", false, false), ctx);
                    }
                }
                PrintTagHandler.WriteOutput(new PrintTagHandler(@"
        </div>", false, false), ctx);
            }
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
      </div>
    </div>
", false, false), ctx);
            // If page.nowrap has a value, nothing is written here. Otherwise #wrap and
            // #wrap-inside are opened for the page content that follows.
            if(CheckStatement.EvaluateCheck(new CheckStatement(null, "page.nowrap", "hasvalue", null, null, null, null), ctx))
            {
            }
            else
            {
                PrintTagHandler.WriteOutput(new PrintTagHandler(@"
    <div id=""wrap"">
      <div id=""wrap-inside"" class=""container"">", false, false), ctx);
            }
        }

        /// <summary>
        /// Returns the page itself as its root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord()
        {
            return this;
        }

        /// <summary>
        /// Hands this page and the context to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }

        /// <summary>
        /// Writes one nav item for the current tab. The item is marked active when the request URL
        /// contains '/' plus the lowercased link. Its id is the link with '.rst' removed plus
        /// '-link'. The href appends the result of an endswith('/') test on the link, whose two
        /// outcomes are default.rst and empty. For example, tablinks entry "Status.rst" with value
        /// "status" gives id status-link and label STATUS.
        /// </summary>
        private static void RenderTab(RequestContext ctx1)
        {
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                    <li class=""[_request.server:URL | tolower | contains('/[app.tablinks#[_index] | tolower]','active', '')]"" style=""margin-bottom:0px;"">
                      <a id=""[app.tablinks#[_index] | replace('.rst','') | tolower]-link"" href=""[page.linkbase][app.tablinks#[_index]][app.tablinks#[_index] | endswith('/','default.rst','')]"">[_value | toupper]</a>
                    </li>", false, false), ctx1);
        }

        /// <summary>
        /// Only rows whose porttype equals API (ignoring case) produce a link to api.rst with the
        /// row's portid. Any other row type is skipped without output.
        /// </summary>
        private static void RenderAdminPort(RequestContext ctx1)
        {
            if(IfStatement.EvaluateCondition(new IfStatement(null, "out1.porttype", "equalsignorecase", "API", null, null), ctx1))
            {
                SetElement.ApplyTo(new SetElement(null, "tmp.hasAPIPort", "true", null, null), ctx1);
                PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                            <li><a href=""[page.linkbase]api.rst?portid=[out1.portid]""><i class=""fa fa-cloud""></i> &nbsp;[out1.portid]</a></li>", false, false), ctx1);
            }
        }

        /// <summary>
        /// A catch-all handler for the port-list call. Every MIRORELException is matched and finished,
        /// and true is returned so the page keeps rendering. The throw is reached only if the
        /// handler does not match.
        /// </summary>
        private static bool HandleAdminPortError(MIRORELException exr, RequestContext ctx1)
        {
            bool handled = false;
            CatchStatement handler = new CatchStatement("*");
            bool result;
            if((handled || CatchStatement.HandleException(handler, exr, ctx1)))
            {
                handled = true;
                try
                {
                }
                finally
                {
                    CatchStatement.FinishCatch(handler, ctx1);
                }
            }
            if((handled == false))
            {
                throw exr;
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Matches RenderAdminPort but writes with the guest dropdown's indentation. The same out1
        /// row fields are read.
        /// </summary>
        private static void RenderGuestPort(RequestContext ctx1)
        {
            if(IfStatement.EvaluateCondition(new IfStatement(null, "out1.porttype", "equalsignorecase", "API", null, null), ctx1))
            {
                SetElement.ApplyTo(new SetElement(null, "tmp.hasAPIPort", "true", null, null), ctx1);
                PrintTagHandler.WriteOutput(new PrintTagHandler(@"
                                <li><a href=""[page.linkbase]api.rst?portid=[out1.portid]""><i class=""fa fa-cloud""></i> &nbsp;[out1.portid]</a></li>", false, false), ctx1);
            }
        }

        /// <summary>
        /// Same catch-all shape as HandleAdminPortError: the "*" catch matches and is finished in
        /// the finally block, and returning true lets the guest header keep rendering.
        /// </summary>
        private static bool HandleGuestPortError(MIRORELException exr, RequestContext ctx1)
        {
            bool handled = false;
            CatchStatement handler = new CatchStatement("*");
            bool result;
            if((handled || CatchStatement.HandleException(handler, exr, ctx1)))
            {
                handled = true;
                try
                {
                }
                finally
                {
                    CatchStatement.FinishCatch(handler, ctx1);
                }
            }
            if((handled == false))
            {
                throw exr;
            }
            result = true;
            return result;
        }
    }
}
