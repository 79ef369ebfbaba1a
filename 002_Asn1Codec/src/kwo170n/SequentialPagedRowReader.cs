/*
 * Fetches pages one at a time on the caller's thread. Wd runs the query through Provider.x, keeps
 * the page in djf and reads the NextPageKey value of its last row as the next token. WW allows
 * another page only when that token is new. paging.F holds the token still to be used and lastPage
 * holds the one most recently sent. A page that hands back the token already sent therefore ends
 * paging.
 */
namespace kwo170n
{
    internal sealed class SequentialPagedRowReader : PagedRowReader
    {
        private string lastPage;
        private EdY.SharedText paging = new EdY.SharedText();

        public SequentialPagedRowReader(nTv provider, nvL connection, nLX logContext, ESa statement, StatementParameterList context, int behavior, object state, int flags, nTF settings, nk properties)
            : base(provider, connection, logContext, statement, context, behavior, state, flags, settings, properties)
        {
        }

        protected internal override ng<IScriptItem> Wd()
        {
            if (this.djf != null)
            {
                return this.djf;
            }
            nk properties;
            // The first page, or a token already sent, runs with the shared Properties; a new
            // token goes into a copy and is remembered in lastPage.
            if (StringTools.jd(this.paging.F) || StringTools.Fb(this.paging.F, this.lastPage))
            {
                properties = this.Properties;
            }
            else
            {
                properties = CopyProperties(this.Properties);
                properties.R(NextPageKey, this.paging.F);
                this.lastPage = this.paging.F;
            }
            if (this.StartTicks == 0L)
            {
                this.StartTicks = kwo170n.E.T();
            }
            // Cleared before the query, so a page whose last row gives no new token leaves nothing
            // to fetch next.
            this.paging.F = null;
            nQO query = this.Provider.x(this.Statement, this.Context, this.Flags, this.Behavior, this.State, properties, this.Settings) as nQO;
            RunQuery(query);
            this.djf = query.Wl();
            if (this.djf.h() > 0)
            {
                IScriptItem last = this.djf.Get(this.djf.h() - 1);
                this.paging.F = this.ReadNextPage(last);
            }
            this.LogPage(this.paging.F, this.djf.h());
            // Reset after each page so that the next page's time is measured from here.
            this.StartTicks = kwo170n.E.T();
            return this.djf;
        }

        public override bool WW()
        {
            // ColumnFlagBits.K or u limits the result to the first page.
            if (ColumnFlagBits.K(this.Behavior) || ColumnFlagBits.u(this.Behavior))
            {
                return false;
            }
            if (StringTools.jd(this.paging.F) || StringTools.Fb(this.paging.F, this.lastPage))
            {
                return false;
            }
            this.djf = null;
            return true;
        }

        private string ReadNextPage(IScriptItem row)
        {
            string value = row.YY(NextPageKey) as string;
            if (StringTools.jd(value) || (this.paging.F != null && StringEqualsProxy.Q<string, string>(value, this.paging.F, 453, 511)))
            {
                return null;
            }
            return value;
        }

        private void LogPage(string nextPage, int count)
        {
            if (StringTools.jd(nextPage) && this.LogContext != null)
            {
                nLj.J(this.Connection, nextPage, (long)count, this.StartTicks);
                nLj.v(this.Connection, this.Statement.y(), 0, (long)(this.TotalRowCount + count), this.LogContext.b);
            }
            else
            {
                // Pages that hand on a token only add to the running total; the final page logs
                // that total plus its own count.
                this.TotalRowCount += count;
                nLj.J(this.Connection, nextPage, (long)count, this.StartTicks);
            }
        }
    }
}
