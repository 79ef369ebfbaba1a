/*
 * Ties a connection and a runner index to a runner id, and holds an attached result cursor, a
 * column-description callback table and a response table for that runner. Ids are either supplied
 * by the caller or drawn from a counter that all instances share under a lock.
 */
namespace kwo170n {
    public class ESa {
        private IResultCursor agent;
        private string runnerId = "";
        /// <summary>
        /// The connection is kept in b, the runner index in a and the callback table in L, and the
        /// getters cast them back out.
        /// </summary>
        private Rku.X state = new Rku.X();
        private nn<string, object> responses;
        private static int runnerCounter = 0;
        private static object counterLock = new object();

        public ESa(EFX connection, int runnerIndex) {
            state.b = connection;
            state.a = runnerIndex;
            this.runnerId = NextRunnerId();
        }

        public ESa(EFX connection, int runnerIndex, string runnerID) {
            state.b = connection;
            state.a = runnerIndex;
            // When StringTools.jd reports true for the supplied id, a fresh counter id is used
            // instead.
            if (StringTools.jd(runnerID)) {
                this.runnerId = NextRunnerId();
            } else {
                this.runnerId = runnerID;
            }
        }

        public EFX y() {
            return (EFX)state.b;
        }

        public int P() {
            return state.a;
        }

        public IResultCursor a() {
            return agent;
        }

        public nn<string, ng<ColumnDescription>> L() {
            // The as cast yields null when y(agent, callBack) has not run.
            return (state.L as nn<string, ng<ColumnDescription>>);
        }

        public void y(IResultCursor agent, nn<string, ng<ColumnDescription>> callBack) {
            this.agent = agent;
            state.L = callBack;
        }

        public void y(nn<string, object> respDictionary) {
            this.responses = respDictionary;
        }

        public nn<string, object> C() {
            return responses;
        }

        public bool m() {
            return agent != null;
        }

        public string B() {
            return TwoPartConcatProxy.B<string, string>(this.runnerId, "", '˽', 749);
        }

        private string NextRunnerId() {
            string nextId;
            lock (counterLock) {
                // The id is built from the count read before the wrap check. At 32767 the id uses
                // 32767, the counter resets to 0 and is incremented to 1, and the next id uses 1.
                int currentCount = runnerCounter;
                if (runnerCounter >= 32767) {
                    runnerCounter = 0;
                }
                runnerCounter++;
                nextId = ConcatProxy.K<object, object>(currentCount, "", 'Ϲ', 'Ά') as string;
            }
            return nextId;
        }
    }
}
