/*
 * Keeps every ReleasableResult that is added and calls Uo on the oldest ones, so that at most
 * memoryLimit entries from index O onward stay unreleased. O is the first index not yet released.
 * Entries are never removed, so C counts all of them and B can still return released ones.
 */
namespace kwo170n
{
    internal sealed class QueryResultList
    {
        private int memoryLimit = 0;

        private Lp.PendingQueryResults queryState = null;

        public QueryResultList()
        {
            this.queryState = new Lp.PendingQueryResults();
            this.memoryLimit = ProcessOptions.A.v(OptionKey.FV, 5);
            this.queryState.h = new ng<ReleasableResult>();
            this.queryState.O = 0;
        }

        public int w()
        {
            return this.queryState.O;
        }

        /// <summary>
        /// A new limit is applied at once, so lowering it releases older entries during this call.
        /// </summary>
        public void r(int b)
        {
            this.memoryLimit = b;
            ReleaseOldResults();
        }

        public int Q()
        {
            return this.memoryLimit;
        }

        public void D(ReleasableResult b)
        {
            this.queryState.h.Add(b);
            ReleaseOldResults();
        }

        public ReleasableResult B(int b)
        {
            return this.queryState.h.Get(b);
        }

        public int C()
        {
            return this.queryState.h.h();
        }

        private void ReleaseOldResults()
        {
            if (this.memoryLimit <= 0)
            {
                return;
            }
            // Example: with a limit of 5, eight entries and O at 0, indices 0 to 2 get Uo and O
            // becomes 3. A limit of 0 or less turns release off.
            for (int i = this.queryState.O; i < this.C() - this.memoryLimit; i++)
            {
                this.queryState.h.Get(i).Uo();
                this.queryState.O = i + 1;
            }
        }
    }
}
