/*
 * Buffers a single transfer notice for an RLS owner so that it can be delivered later in one call.
 * w, P, r and Q store the arguments and the kind of event. S hands the event to the owner's ds, f,
 * cc or dh method and then calls HashtableProxy.S on the cookie. There is only one slot, so an
 * event stored before S runs replaces the earlier one, and D tells whether the slot is empty.
 */
namespace kwo170n
{
    internal sealed class RLv
    {
        private const int EventNone = 0;
        private const int EventStartTransfer = 1;
        private const int EventDirEntry = 2;
        private const int EventTransfer = 3;
        private const int EventEndTransfer = 4;

        private RLS m_owner;
        private object m_cookie;
        private int m_pendingEvent;
        private int m_direction;
        private string m_entryTime;
        private bool m_entryIsDir;
        private long m_entrySize;
        private long m_bytesTransferred;
        private string m_entryLine;
        /// <summary>
        /// j holds the entry file name, and t holds the data passed with a transfer event, starting
        /// as ComponentCore.gfr.
        /// </summary>
        private MelmeTro.OdataOps.WebEnd.T m_values;

        internal RLv(RLS owner, object cookie)
        {
            m_values = new MelmeTro.OdataOps.WebEnd.T();
            m_owner = null;
            m_cookie = null;
            m_pendingEvent = EventNone;
            m_direction = 0;
            m_values.j = "";
            m_entryTime = "";
            m_entryIsDir = false;
            m_entrySize = 0;
            m_bytesTransferred = 0;
            m_values.t = ComponentCore.gfr;
            m_entryLine = "";
            m_owner = owner;
            m_cookie = cookie;
        }

        /// <summary>
        /// The slot is cleared before dispatch, so an event stored from inside the owner's handler
        /// stays pending rather than being wiped afterwards. HashtableProxy.S on the cookie runs
        /// even when nothing was pending.
        /// </summary>
        internal void S()
        {
            int pendingEvent = m_pendingEvent;
            m_pendingEvent = EventNone;
            switch (pendingEvent)
            {
                case EventStartTransfer:
                    {
                        m_owner.ds(m_direction);
                        break;
                    }

                case EventDirEntry:
                    {
                        m_owner.f(m_values.j, m_entryTime, m_entryIsDir, m_entrySize, m_entryLine);
                        break;
                    }

                case EventTransfer:
                    {
                        m_owner.cc(m_direction, m_bytesTransferred, m_values.t);
                        break;
                    }

                case EventEndTransfer:
                    {
                        m_owner.dh(m_direction);
                        break;
                    }
            }

            HashtableProxy.S(m_cookie);
        }

        internal bool D()
        {
            return m_pendingEvent == EventNone;
        }

        internal void w(int direction)
        {
            m_direction = direction;
            m_pendingEvent = EventStartTransfer;
        }

        /// <summary>
        /// Stores every argument of a directory entry, so S passes them to the owner's f in the
        /// same order.
        /// </summary>
        internal void P(string fileName, string entryTime, bool isDir, long entrySize, string entryLine)
        {
            m_values.j = fileName;
            m_entryTime = entryTime;
            m_entryIsDir = isDir;
            m_entrySize = entrySize;
            m_entryLine = entryLine;
            m_pendingEvent = EventDirEntry;
        }

        internal void r(int direction, long bytesTransferred, byte[] data)
        {
            m_direction = direction;
            m_bytesTransferred = bytesTransferred;
            // Only the array reference is kept, so S delivers the array as it stands at that time.
            m_values.t = data;
            m_pendingEvent = EventTransfer;
        }

        internal void Q(int direction)
        {
            m_direction = direction;
            m_pendingEvent = EventEndTransfer;
        }
    }
}
