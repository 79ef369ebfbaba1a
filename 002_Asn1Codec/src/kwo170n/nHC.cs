/*
 * Runs a statement that writes to the cache. td chooses the cache connection and checks the query
 * node from nV(). It creates a temporary cache file when no path is set, then passes the statement
 * to the nHk server's s method (EFZ or no node) or T method (EFd). A file created this way is
 * deleted afterwards. tl then logs the affected row count or records it for offline mode, and
 * swaps an nau cursor for an nBB holding that count. cacheInfo carries the file path F and the
 * flag g from td to tl, so tl relies on g having been set by the td call before it.
 */
using System.Text;

namespace kwo170n
{
    /// <summary>
    /// Executes statements that write to the cache.
    /// </summary>
    internal sealed class nHC : nHM
    {
        /// <summary>
        /// F holds the cache file path for one execution; g records whether the statement's FR node
        /// is EFZ or EFd, is written by td and read by tl.
        /// </summary>
        private REQ.h cacheInfo;

        public string y()
        {
            object v = cacheInfo.F;
            return (string)v;
        }

        public void f(string s)
        {
            cacheInfo.F = s;
        }

        /// <summary>
        /// A connection set here in the inherited field d is used by td in place of the server's
        /// default ddt connection.
        /// </summary>
        public void w(nuT c)
        {
            this.d = c;
        }

        // Execute and return Result.
        protected internal override IResultCursor td()
        {
            EFX c = (EFX)base.R;
            // ae is false when FR() returns null, so g is false for statements without that node.
            bool ae = c.FR() != null && (c.FR().nV() is EFZ || c.FR().nV() is EFd);
            cacheInfo.g = ae;
            var cacheDbServer = A.mE();
            // An explicitly assigned connection takes precedence; ddt is only the fallback when d
            // is null.
            object cacheConnection = this.d;
            if (cacheConnection == null)
            {
                cacheConnection = (cacheDbServer as nHk).ddt;
            }

            if (cacheConnection == null)
            {
                throw ProviderMessages.T("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
            }

            ERg query = (ERg)base.R.Q();
            // A query with no nV node is still accepted when ol or ox holds; any other such query
            // is rejected with its text from C().
            if (query.nV() == null)
            {
                if (!(query.ol() || query.ox()))
                {
                    throw ProviderMessages.T("ExecutionException", "Invalid query [{0}].", new object[] { base.R.C() });
                }
            }

            object z;
            string si;
            // A null nV node takes this branch together with EFZ, so both go through s; EFd goes
            // through T, and any other node type is rejected.
            if (query.nV() == null || query.nV() is EFZ)
            {
                si = null;
                try
                {
                    // prepareCacheFile returns a path only when it created the file itself; when a
                    // path was already supplied through f it returns null, so the finally block
                    // leaves that file alone.
                    si = prepareCacheFile();
                    z = (cacheDbServer as nHk).s(cacheInfo.F, cacheConnection as nuT, query, l);
                }
                finally
                {
                    // Only a file created during this call is deleted. F is reset so that the next
                    // execution creates a new file instead of reusing the deleted path.
                    if (!StringTools.jd(si))
                    {
                        nQY.y(si);
                        cacheInfo.F = null;
                    } // if
                } // finally
            } // if
            else if (query.nV() is EFd)
            {
                si = null;
                try
                {
                    si = prepareCacheFile();
                    z = (cacheDbServer as nHk).T(cacheInfo.F, cacheConnection as nuT, query, l);
                }
                finally
                {
                    if (!StringTools.jd(si))
                    {
                        nQY.y(si);
                        cacheInfo.F = null;
                    } // if
                } // finally
            } // else if
            else
            {
                throw ProviderMessages.T("CacheStatement",
                            "Unsupported cache query: {0}",
                            new object[] { nLX.m().qf(query.nV()) });
            } // else

            return (IResultCursor)z;
        } // execute()

        // Process results.
        protected internal override IResultCursor tl(IResultCursor result)
        {
            // The count is read before base.tl runs, because the cursor may be closed and replaced
            // below.
            int count = result.GetRowsAffected();
            // The g flag from td decides the branch: statements marked by g are only logged, and
            // other statements record their row count through nLj.v only when the offline option
            // is on.
            if (cacheInfo.g)
            {
                A.et(ProviderLogMessages.E("Cache: {0} rows inserted or updated.", new object[] { count }), 1);
            }
            else if (A.m("offline", false))
            {
                long rows = nLj.vn(result);
                nLj.v(A, base.R, F, rows, b);
            }

            result = base.tl(result);
            // An nau cursor is closed, and any exception from Close is ignored. It is then
            // replaced by an nBB that carries the count read above.
            if (result is nau)
            {
                try
                {
                    result.Close();
                }
                catch (System.Exception)
                {
                }
                result = new nBB(count);
            }

            return result;
        } // processCmdResult(Result)

        /// <summary>
        /// A new file is created and marked through nQY.N only when F is empty; otherwise the
        /// existing path is kept and null is returned.
        /// </summary>
        private string prepareCacheFile()
        {
            if (StringTools.jd(cacheInfo.F))
            {
                cacheInfo.F = nQY.C(this, EHa.y()) as string;
                // The new file path is stored in cacheInfo.F for this execution and is cleared
                // once the file is deleted.
                nQY.N(cacheInfo.F, true);
                return cacheInfo.F;
            }
            return null;
        }

        /// <summary>
        /// The object starts with no connection and no file path, so td falls back to the server
        /// connection and creates its own file.
        /// </summary>
        public nHC()
        {
            cacheInfo = new REQ.h();
            this.d = null;
            cacheInfo.F = null;
        }

        internal static Encoding T(int c, char e)
        {
            Encoding result = null;
            int square = 0;
            int counter = 0;
            char[] charTable = npL.P;
            byte[] byteTable = wF.y;
            char[] unicodeTable = ndg.Dc;
            char[] parityTable = nBY.o;
            char[] jumpTable = nXQ.DK;
            int state = 2;
            for (;;)
            {
                switch (state)
                {
                    case 0:
                        result = Encoding.Unicode;
                        state = unicodeTable[57] - 9846;
                        break;
                    case 1:
                    case 8:
                        return result;
                    case 2:
                        counter = 0;
                        state = charTable[321] - 14537;
                        break;
                    case 3:
                        result = Encoding.UTF8;
                        state = 10;
                        break;
                    case 4:
                        switch ((e ^ c) - 36 ^ counter)
                        {
                            case 0:
                                state = byteTable[233] / 2;
                                break;
                            case 1:
                                state = 0;
                                break;
                            default:
                                state = 7;
                                break;
                        }
                        break;
                    case 6:
                        state = square % 2 != 0 ? parityTable[50] - 43247 : 8;
                        break;
                    case 7:
                        result = null;
                        state = 10;
                        break;
                    case 9:
                        square = e + square;
                        state = 6;
                        break;
                    case 10:
                        counter++;
                        square = e * e;
                        square = e + square;
                        state = 6;
                        break;
                    case 11:
                        state = 10;
                        break;
                    case 12:
                        state = jumpTable[357] - 27033;
                        break;
                    default:
                        state = 2;
                        break;
                }
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct acd
        {
            internal FSO K;
            internal string x;
            internal MemoryStreamWrapper q;
            internal string h;
        }
    } // nHC
}
