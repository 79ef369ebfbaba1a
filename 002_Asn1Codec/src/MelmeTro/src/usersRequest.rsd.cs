/*
 * Serves a read-only list of users. The constructor attaches metadata with two inputs,
 * includeExternalUsers and externalUsersFilter, six user attributes, and get as the only method.
 * Exec refuses with 403 any request whose referer is empty or does not match the host, then adds
 * an X-Frame-Options: SAMEORIGIN header. It then binds a get keyword that copies the two inputs
 * into _input and runs the appGetUsers statement, pushing results through "out".
 */
using System;
using Asn1Codec;

namespace MelmeTro.src
{
    internal sealed class usersRequest_rsd : KeywordBase, IMirorelPage
    {
        public usersRequest_rsd() : base((string)null, (string)null, (string)null, "*")
        {
            // 5 :info
            OperationInfo __info1 = new OperationInfo("usersRequest.rsd");
            __info1.SetDefaultRequired(true);
            // includeExternalUsers declares default="false"; externalUsersFilter declares no
            // default, and Exec supplies one in its expression.
            string __infoStr1 = "<mirorel:info title=\"Request Users\" description=\"Retrieves request Users for the application.\" treatas=\"list\" >\n<input name=\"includeExternalUsers\" description=\"\" default=\"false\" xs:type=\"string\" required=\"False\" />\n<input name=\"externalUsersFilter\" description=\"\" xs:type=\"string\" required=\"False\" />\n<attr name=\"UserName\" description=\"The name of user.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"AuthToken\" description=\"The authToken of user.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"Active\" description=\"The user active.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"Privileges\" description=\"The privileges of user.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"maxrequest\" description=\"The max count of request that the user can access API.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"maxconcurrent\" description=\"The max concurrent of request that the user can access API.\" xs:type=\"string\" required=\"False\" />\n</mirorel:info>";
            __info1.LoadFromString(__infoStr1);
            // Only get is listed, matching the single keyword Exec builds.
            __info1.SetMethods("get");
            SetInfo(__info1);
        }

        protected internal override void Exec(RequestContext ctx)
        {
            // 5 Http Headers
            WebContext webCtx = ContextHolder.GetCurrent();
            // Same guard as in users.rsd: with no web context or no request object the referer
            // check is skipped.
            if (webCtx != null && ctx.output.V.E() <= 1)
            {
                HttpRequestWrapper req = webCtx.GetRequest();
                if (req != null)
                {
                    string _refereer = req.GetHeader("referer");
                    string _host = req.GetHeader("host");
                    // An empty referer is refused before any match is tried; a missing host is
                    // compared as an empty string.
                    if (Utilities2.IsEmpty(_refereer) || !Asn1Codec.Utilities2.RefererMatchesHost(_refereer, _host == null ? "" : _host))
                    {
                        ResponseWriter res__ = webCtx.GetResponse();

                        if (res__ != null)
                        {
                            res__.SetStatusCode(403);
                        }
                        // Returning here skips the frame header and the get keyword, so a refused
                        // request runs no statement.
                        return;
                    }
                }
            }
            // 5 Http Headers
            WebContext resCtx = ContextHolder.GetCurrent();
            // Fetched again and null-checked separately from webCtx.
            if (resCtx != null && ctx.output.V.E() <= 1)
            {
                ResponseWriter restHeader = resCtx.GetResponse();
                restHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // 5 GET
            KeywordBase __get1 = new KeywordBase("get", (string)null, (string)null, "*", new ContextAction(delegate (RequestContext ctx1)
            {// 7 SetVar
                // The two SetVar steps copy the inputs into _input before the statement runs; the
                // filter expression falls back to an empty string through def(''), while the
                // includeExternalUsers expression has no fallback.
                SetElement.ApplyTo(new SetElement((string)null, "_input.includeExternalUsers", "[includeExternalUsers]", (string)null, (string)null), ctx1);
                // 7 SetVar
                SetElement.ApplyTo(new SetElement((string)null, "_input.externalUsersFilter", "[externalUsersFilter | def('')]", (string)null, (string)null), ctx1);
                // 9 Query
                string statementTypeVar = "appGetUsers";
                // Uses the same appGetUsers statement as users.rsd, but unlike that page this one
                // sets the two _input values first.
                string outputVarVar = "out";
                string metaVarVar = "_meta";
                // As in users.rsd, the script path and script name fill the positions these
                // variables occupy in the call.
                string defTimeoutVar = GetScriptPath();
                string defCacheVar = GetScriptName();
                bool trackResultsBoolVar = false;
                // Writes the "out" item, the name given as the output variable, to the page
                // output.
                ContextAction batchDelegate = delegate (RequestContext ctx2)
                {// 10 OutputPipe
                    PushElement.WriteItem(new PushElement("out", (string)null, (string)null, (string)null, (string)null, null), ctx2);
                };
                MirorelCallKeyword outerKeyword_45 = new MirorelCallKeyword(statementTypeVar, (string)null, outputVarVar, metaVarVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, defTimeoutVar, defCacheVar, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, trackResultsBoolVar, (ContextAction)null, batchDelegate, (ContextAction)null, (ContextAction)null, (ErrorHandler)null);
                MirorelCallKeyword.Run(outerKeyword_45, ctx1);
            }), (ErrorHandler)null, (ContextAction)null);
            __get1.SetPath(GetScriptName());
            __get1.SetDirectory(GetScriptPath());
            // The only method keyword here; post, put and delete have none.
            KeywordBase.B(__get1, ctx);
        }

        /// <summary>
        /// The page is its own root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord()
        {
            return this;
        }

        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
