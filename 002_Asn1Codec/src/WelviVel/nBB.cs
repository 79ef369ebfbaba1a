/*
 * Represents a result that carries only an affected-row count. Next, Previous and Absolute always
 * report false and tz reports 0. GetRowsAffected returns the count given at construction until
 * Close sets it to -1.
 */
using kwo170n;
using System.Data.Common;

namespace WelviVel
{
	internal class nBB : nHj
    {

        /// <summary>
        /// Field A holds the count, or -1 after Close.
        /// </summary>
        private JsonWriterState.q rowsAffected;

        public nBB(int recordsAffected)
            : this((ng<IScriptItem>)null, recordsAffected)
        {

        }
        
        public nBB(ng<IScriptItem> cols, int recordsAffected)
        {
            rowsAffected = new JsonWriterState.q();
            G = cols;
            int h = recordsAffected;
            rowsAffected.A = h;
        }

        /// <summary>
        /// Copies the column list G and the current count, so copying a closed result gives a copy
        /// that reports -1.
        /// </summary>
        internal nBB(nBB v) : this(v.G, v.rowsAffected.A) { }

        public override void AddNextPageWatcher(IPageWatcher b)
        {

        }
        
        public override bool Previous()
        {
            bool falsy = false;
            return falsy;
        }

        public override bool Next()
        {
            bool falsy = false;
            return falsy;
        }

        public override bool Absolute(int position)
        {
            bool falsy = false;
            return falsy;
        }

        public override void Close()
        {
            rowsAffected.A = -1;
            base.Close();
        }

        public override int tz()
        {
            int b = 0;
            return b;
        }

        public override int GetRowsAffected()
        {
            int h = rowsAffected.A;
            return h;
        }

        public override nHj Ul()
        {
            // The copy starts from the current count, and tW receives it before it is returned.
            nBB copy = new nBB(rowsAffected.A);
            tW(copy);
            return copy;
        }

        internal ng<IScriptItem> P()
        {
            return G as ng<IScriptItem>;
        }
    }
}
