/*
 * Statement node derived from ERE that holds a single text value in the inherited field j, which
 * a() returns. The parsing constructor drops one token, requires the keyword QUERY, and stores the
 * G text of the next token as j. nY clones through the context constructor and WM, which copies
 * the base state before j. WG does nothing with the visitor. The file also holds small static
 * helpers and the nested struct o.
 */
namespace kwo170n
{
    public class EFH : ERE
    {
        public EFH(njv context)
        : base(context)
        {
        }

        public string a()
        {
            return j;
        }

        public override void WG(nSg visitor)
        {
        }

        public EFH(EgS parser, njv context)
        : base(context)
        {
            // The result of this first S call is discarded, so only the tokens after it reach the
            // QUERY check.
            parser.S();
            parser.u("QUERY");
            // The G of the token returned by this S call becomes j.
            j = parser.S().G;
        }

        public override object nY()
        {
            // A null context is passed here; WM then copies the base state and j from this
            // instance.
            EFH copy = new EFH((njv)null);
            copy.WM(this);
            return copy;
        }

        protected override void WM(ERE source)
        {
            base.WM(source);
            EFH other = (EFH)source;
            j = other.j;
        }

        internal static System.DateTime m<T0>(T0 certificate, short key, char seed) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate2
        {
            return certificate.NotBefore;
        }

        internal static void W<T0, T1>(T1 command, T0 transaction, char key, short seed) where T0 : System.Data.Common.DbTransaction where T1 : System.Data.Common.DbCommand
        {
            command.Transaction = transaction;
        }

        /// <summary>
        /// Plain decimal division, so a zero divisor throws DivideByZeroException.
        /// </summary>
        internal static decimal r(decimal dividend, decimal divisor, short key, int seed)
        {
            return dividend / divisor;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct o
        {
            internal FdE b;
            internal ROi a;
            internal byte[] L;
            internal byte[] h;
            internal RSS i;
            internal ObjectVector W;
            internal System.Security.Cryptography.HashAlgorithm f;
            internal System.Security.Cryptography.HashAlgorithm v;
            internal System.Security.Cryptography.HashAlgorithm e;
            internal int y;
            internal byte[] n;
            internal string P;
            internal bool r;
        }
    }
}
