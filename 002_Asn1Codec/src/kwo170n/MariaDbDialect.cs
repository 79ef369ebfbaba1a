/*
 * Reuses MySqlDialect for everything except two members: pe reports the DriverName string, and ne
 * returns a new MariaDbDialect so that copies keep this subtype. The nested DriverEntry class and
 * the Handles struct only hold fields.
 */
using System.Runtime.InteropServices;
namespace kwo170n
{
    internal sealed class MariaDbDialect : MySqlDialect
    {
        public const string DriverName = "org.mariadb.jdbc.Driver";
        public override string pe()
        {
            object d = DriverName;
            return (string)d;
        }
        protected internal override nij ne()
        {
            object next = new MariaDbDialect();
            return (nij)next;
        }
        public MariaDbDialect()
        {
        }
        internal sealed class DriverEntry
        {
            internal GrowableByteBuffer Driver;
            internal int Index;
            internal bool Enabled;
            internal DriverEntry() { }
        }
        [StructLayout(LayoutKind.Auto)]
        internal struct Handles
        {
            internal Asn1Codec.BigNumber First;
            internal Asn1Codec.BigNumber Second;
            internal Asn1Codec.BigNumber Third;
            internal Asn1Codec.BigNumber Fourth;
            internal Asn1Codec.BigNumber Fifth;
            internal Asn1Codec.BigNumber Sixth;
        }
    }
}
