/*
 * Builds a page by wrapping one content template between fixed includes. Exec first adds an
 * X-Frame-Options: SAMEORIGIN header when a web context is current. It then runs config.rst and
 * header.rst, renders the template named by the _master.content value, and ends with footer.rst.
 * Errors raised while that template renders go to a local handler that catches any exception ("*")
 * and includes genericError.rst in its place.
 */
using EvdeFen.Sql;
using Asn1Codec;

namespace MelmeTro
{
    internal sealed class _rst : KeywordBase, IMirorelPage
    {
        public _rst() : base((string)null, (string)null, (string)null, "*")
        {
        }

        protected internal override void Exec(RequestContext ctx)
        {
            // 0 HTTP Headersresponse_create
            WebContext webCtx = ContextHolder.GetCurrent();
            // The header is added only when a web context is current and ctx.output.V.E() returns
            // at most 1; otherwise Exec goes straight to the includes.
            if (webCtx != null && ctx.output.V.E() <= 1)
            {
                ResponseWriter restHeader = webCtx.GetResponse();
                restHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // 8 IncludeRSTFile
            IncludeTag.ExecuteScript(new IncludeTag("includes/config.rst", (string)null, GetScriptPath()), ctx);
            // 9 IncludeRSTFile
            IncludeTag.ExecuteScript(new IncludeTag("includes/header.rst", (string)null, GetScriptPath()), ctx);
            // 19 TryRSTCatch
            ErrorHandler safeHtmlErrorHandler29 = (MIRORELException exr, RequestContext ctx1) =>
            {
                // Reset on each invocation, so each error gets at most one catch attempt, and the
                // return value reports whether it was handled.
                bool isCatched = false;
                var __onceTracker = new CatchStatement("*");
                if ((!isCatched) && (CatchStatement.HandleException(__onceTracker, exr, ctx1)))
                {
                    isCatched = true;
                    try
                    {
                        IncludeTag.ExecuteScript(new IncludeTag("includes/genericError.rst", (string)null, GetScriptPath()), ctx1);
                    }
                    finally
                    {
                        // Sits in a finally block so FinishCatch follows every successful
                        // HandleException, even when the error-page include itself throws.
                        CatchStatement.FinishCatch(__onceTracker, ctx1);
                    }
                }
                return isCatched;
            };
            // The handler is passed only to this render call; the includes before and after it are
            // called without one.
            RenderKeyWord.RenderTemplate(new RenderKeyWord("[_master.content | filename]", (string)null, "_input", (string)null, (string)null, (string)null, @"clear", true, GetScriptPath(), safeHtmlErrorHandler29, (ContextAction)null), ctx);
            // 21 IncludeRSTFile
            IncludeTag.ExecuteScript(new IncludeTag("includes/footer.rst", (string)null, GetScriptPath()), ctx);
        }

        public KeywordBase GetRootKeyWord()
        {
            return this;
        }

        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }

        /// <summary>
        /// Holds a query string, its parameters, an owner table and a label; every field starts
        /// null.
        /// </summary>
        internal sealed class QueryContext2
        {
            internal QueryParameterCollection Parameters;
            internal string Query;
            internal ObjectHashtable Owner;
            internal string Label;

            internal QueryContext2()
            {
            }
        }
    }
}
