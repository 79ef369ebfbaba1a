/*
 * Produces the statement's result set, reading from the cache when caching applies and otherwise
 * running the select directly.
 */
using System;
using EvdeFen.Sql;

namespace Asn1Codec
{
    internal sealed partial class CachedResultTable : StandardStatement
    {
        protected internal override IResultSet CreateResultSet()
        {
            if (CacheMode != Passthrough && ShouldCache())
            {
                try
                {
                    return FetchFromCache();
                }
                catch (Exception e)
                {
                    // A cache failure is logged and swallowed, so control falls through to
                    // ExecuteSelect and the query still returns rows.
                    ConnectionContext.LogMessage(TraceMessages.FormatMessage("Cache failed: {0}", new object[] { StringUtil.cP(e) }), 1);
                }
            }

            return ExecuteSelect();
        }

        /// <summary>
        /// collect result
        /// </summary>
        /// <returns></returns>
        protected internal override IResultSet WrapResultSet(IResultSet preset)
        {
            // Returns the given result set as is; nothing is wrapped here.
            IResultSet temp = preset;
            return temp;
        }
    }
}
