/*
 * Prefers the cached execution path and falls back to direct execution. CreateResultSet uses the
 * cache unless CacheMode is 1 or CanUseCache refuses. An exception from the cached path is
 * recorded on the context as a 'Cache failed' message, and the query then runs directly.
 */
using System;

#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;

    internal sealed class FallbackCachingCommand : QueryCommandBase
    {
        /// <summary>
        /// Results are passed through without wrapping.
        /// </summary>
        protected internal override IResultSet WrapResult(IResultSet rs)
        {
            IResultSet results = rs;
            return results;
        }

        protected internal override IResultSet CreateResultSet()
        {
            IResultSet results;

            // Cache mode 1 and non-cacheable queries always go direct.
            if(CacheMode != 1 && CanUseCache())
            {
                try
                {
                    results = ExecuteCachedQuery();
                }
                catch(Exception ex)
                {
                    Context.SetAttribute(MessageCatalog.Format("Cache failed: {0}", new object[] { Utilities.GetMessage(ex) }), 1);
                    results = ExecuteDirect();
                }
            }
            else
                results = ExecuteDirect();

            return results;
        }
    }
}
