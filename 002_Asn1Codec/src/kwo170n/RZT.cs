/*
 * Groups one JWS token's working parts: q holds the header object, V the payload bytes and U the
 * signature bytes, and v clears all three so the token can be reused.
 */
using System.Data.Common;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace kwo170n
{
    internal sealed class RZT
    {
        /// <summary>
        /// Called from the owning component's Reset, so header, payload and signature always start
        /// empty together.
        /// </summary>
        public void v()
        {
            q.VW();
            V.D();
            U.D();
        }

        public FET q = new FET();
        public GrowableByteBuffer V = new GrowableByteBuffer();
        public GrowableByteBuffer U = new GrowableByteBuffer();

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct m
        {
            internal char M;
            internal char h;
            internal EF V;
            internal EF t;
            internal string f;
            internal bool c;
            internal bool g;
            internal string j;
            internal int l;
            internal bool y;
            internal bool S;
            internal bool E;
            internal bool U;
        }
    }
}
