/*
 * Exposes user records as a REST resource. The constructor attaches operation metadata: a title,
 * the user attributes and the allowed methods. Exec works in three stages. When a web request is
 * present, it answers 403 and stops if the referer header is empty or does not match the host. It
 * then adds an X-Frame-Options: SAMEORIGIN header and builds four keywords, for get, post,
 * put/merge/patch and delete. Each runs one named statement and pushes results through the "out"
 * variable, and each is handed in turn to KeywordBase.B.
 */
using System;
using Asn1Codec;

namespace MelmeTro.src
{
    internal sealed class users_rsd : KeywordBase, IMirorelPage
    {
        /// <summary>
        /// Metadata is built once per instance and stored with SetInfo; Exec never reads it
        /// directly.
        /// </summary>
        public users_rsd() : base((string)null, (string)null, (string)null, "*")
        {
            // 5 :info
            OperationInfo __info1 = new OperationInfo("users.rsd");
            // Set before the info string is loaded; every attr in that string then states
            // required="False" explicitly.
            __info1.SetDefaultRequired(true);
            // Attribute names stay exactly as written, including the trailing # on Privileges# and
            // the lower-case maxrequest and maxconcurrent.
            string __infoStr1 = "<mirorel:info title=\"Users\" description=\"Retrieves users that can access the API.\" treatas=\"list\" >\n<attr name=\"User\" description=\"The user identifier.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"Authtoken\" description=\"The authtoken of the user.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"Active\" description=\"The user active.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"Privileges#\" description=\"The HTTP methods the user is allowed to access.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"maxrequest\" description=\"The Max request the user is allowed to access.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"maxconcurrent\" description=\"The Max concurrent that are allowed for this user.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"NewUser\" description=\"The new user identifier when update user info.\" xs:type=\"string\" required=\"False\" />\n</mirorel:info>";
            __info1.LoadFromString(__infoStr1);
            // Lists the same methods Exec binds keywords for, so a method added in one place needs
            // a matching change in the other.
            __info1.SetMethods("get, post, put,merge,patch, delete");
            SetInfo(__info1);
        }

        protected internal override void Exec(RequestContext ctx)
        {
            // 5 Http Headers
            WebContext webCtx = ContextHolder.GetCurrent();
            // The referer check runs only under the same guard as the frame header; with no web
            // context or no request object it is skipped, and every method keyword still runs.
            if (webCtx != null && ctx.output.V.E() <= 1)
            {
                HttpRequestWrapper req = webCtx.GetRequest();
                if (req != null)
                {
                    string _refereer = req.GetHeader("referer");
                    // A missing host header is passed on as an empty string rather than null.
                    string _host = req.GetHeader("host");
                    // The referer is parsed, and its authority must be the host: a referer that
                    // only embeds "://host" in its text, for example in a query string, is refused.
                    if (Utilities2.IsEmpty(_refereer) || !Asn1Codec.Utilities2.RefererMatchesHost(_refereer, _host == null ? "" : _host))
                    {
                        // With no response writer no status can be set, but the return below still
                        // stops the request.
                        ResponseWriter res__ = webCtx.GetResponse();

                        if (res__ != null)
                        {
                            res__.SetStatusCode(403);
                        }
                        // Returning here skips the frame header and all four method keywords, so a
                        // refused request runs no statement. For example, a request without a
                        // referer header gets 403 and empty output.
                        return;
                    }
                }
            }
            // 5 Http Headers
            WebContext resCtx = ContextHolder.GetCurrent();
            if (resCtx != null && ctx.output.V.E() <= 1)
            {
                ResponseWriter restHeader = resCtx.GetResponse();
                restHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // 7 GET
            KeywordBase __get1 = new KeywordBase("get", (string)null, (string)null, "*", new ContextAction(delegate (RequestContext ctx1)
            {// 9 Query
                // The statement name is the only thing that differs among the four keyword bodies;
                // keep the rest of them in step.
                string statementTypeVar = "appGetUsers";
                string outputVarVar = "out";
                string metaVarVar = "_meta";
                // Despite their names, these carry the script path and script name into the
                // argument positions they fill in the call below.
                string defTimeoutVar = GetScriptPath();
                string defCacheVar = GetScriptName();
                // Passed as false, so the call runs with result tracking off.
                bool trackResultsBoolVar = false;
                // Given to the call keyword as one of its delegates; it writes the "out" item, the
                // same name passed as the output variable, to the page output.
                ContextAction batchDelegate = delegate (RequestContext ctx2)
                {// 10 OutputPipe
                    PushElement.WriteItem(new PushElement("out", (string)null, (string)null, (string)null, (string)null, null), ctx2);
                };
                MirorelCallKeyword outerKeyword_45 = new MirorelCallKeyword(statementTypeVar, (string)null, outputVarVar, metaVarVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, defTimeoutVar, defCacheVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, trackResultsBoolVar, (ContextAction)null, batchDelegate, (ContextAction)null, (ContextAction)null, (ErrorHandler)null);
                // Runs the statement in ctx1, the context the get keyword passes to its body.
                MirorelCallKeyword.Run(outerKeyword_45, ctx1);
            }), (ErrorHandler)null, (ContextAction)null);
            // Path and directory are set before the keyword is handed on, so it runs with this
            // script's name and folder.
            __get1.SetPath(GetScriptName());
            __get1.SetDirectory(GetScriptPath());
            // All four keywords are handed to KeywordBase.B the same way; the first constructor
            // argument of each holds its method list.
            KeywordBase.B(__get1, ctx);
            // 7 POST
            KeywordBase __post1 = new KeywordBase("post", (string)null, (string)null, "*", new ContextAction(delegate (RequestContext ctx1)
            {// 9 Query
                // Same body as the get keyword, with appCreateUser as the statement.
                string statementTypeVar = "appCreateUser";
                string outputVarVar = "out";
                string metaVarVar = "_meta";
                string defTimeoutVar = GetScriptPath();
                string defCacheVar = GetScriptName();
                bool trackResultsBoolVar = false;
                ContextAction batchDelegate = delegate (RequestContext ctx2)
                {// 10 OutputPipe
                    PushElement.WriteItem(new PushElement("out", (string)null, (string)null, (string)null, (string)null, null), ctx2);
                };
                MirorelCallKeyword outerKeyword_47 = new MirorelCallKeyword(statementTypeVar, (string)null, outputVarVar, metaVarVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, defTimeoutVar, defCacheVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, trackResultsBoolVar, (ContextAction)null, batchDelegate, (ContextAction)null, (ContextAction)null, (ErrorHandler)null);
                MirorelCallKeyword.Run(outerKeyword_47, ctx1);
            }), (ErrorHandler)null, (ContextAction)null);
            __post1.SetPath(GetScriptName());
            __post1.SetDirectory(GetScriptPath());
            KeywordBase.B(__post1, ctx);
            // 7 PUT,MERGE,PATCH
            KeywordBase __put1 = new KeywordBase("put,merge,patch", (string)null, (string)null, "*", new ContextAction(delegate (RequestContext ctx1)
            {// 9 Query
                // One keyword covers put, merge and patch, so all three run appUpdateUser.
                string statementTypeVar = "appUpdateUser";
                string outputVarVar = "out";
                string metaVarVar = "_meta";
                string defTimeoutVar = GetScriptPath();
                string defCacheVar = GetScriptName();
                bool trackResultsBoolVar = false;
                ContextAction batchDelegate = delegate (RequestContext ctx2)
                {// 10 OutputPipe
                    PushElement.WriteItem(new PushElement("out", (string)null, (string)null, (string)null, (string)null, null), ctx2);
                };
                MirorelCallKeyword outerKeyword_45 = new MirorelCallKeyword(statementTypeVar, (string)null, outputVarVar, metaVarVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, defTimeoutVar, defCacheVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, trackResultsBoolVar, (ContextAction)null, batchDelegate, (ContextAction)null, (ContextAction)null, (ErrorHandler)null);
                MirorelCallKeyword.Run(outerKeyword_45, ctx1);
            }), (ErrorHandler)null, (ContextAction)null);
            __put1.SetPath(GetScriptName());
            __put1.SetDirectory(GetScriptPath());
            KeywordBase.B(__put1, ctx);
            // 7 DELETE
            KeywordBase __delete1 = new KeywordBase("delete", (string)null, (string)null, "*", new ContextAction(delegate (RequestContext ctx1)
            {// 9 Query
                // Same body again, running appDeleteUser.
                string statementTypeVar = "appDeleteUser";
                string outputVarVar = "out";
                string metaVarVar = "_meta";
                string defTimeoutVar = GetScriptPath();
                string defCacheVar = GetScriptName();
                bool trackResultsBoolVar = false;
                ContextAction batchDelegate = delegate (RequestContext ctx2)
                {// 10 OutputPipe
                    PushElement.WriteItem(new PushElement("out", (string)null, (string)null, (string)null, (string)null, null), ctx2);
                };
                MirorelCallKeyword outerKeyword_47 = new MirorelCallKeyword(statementTypeVar, (string)null, outputVarVar, metaVarVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, defTimeoutVar, defCacheVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, trackResultsBoolVar, (ContextAction)null, batchDelegate, (ContextAction)null, (ContextAction)null, (ErrorHandler)null);
                MirorelCallKeyword.Run(outerKeyword_47, ctx1);
            }), (ErrorHandler)null, (ContextAction)null);
            __delete1.SetPath(GetScriptName());
            __delete1.SetDirectory(GetScriptPath());
            // Last of the four keywords; nothing follows it in Exec.
            KeywordBase.B(__delete1, ctx);
        }

        /// <summary>
        /// The resource is its own root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord()
        {
            return this;
        }

        /// <summary>
        /// Passes the resource and the context to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
