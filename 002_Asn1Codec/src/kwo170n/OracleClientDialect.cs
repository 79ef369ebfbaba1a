/*
 * Inherits everything from OracleDialect except two members: pe reports System.Data.OracleClient,
 * and ne creates an OracleClientDialect.
 */
namespace kwo170n
{
    internal sealed class OracleClientDialect : OracleDialect
    {
        public const string ProviderName = "System.Data.OracleClient";
        public override string pe()
        {
            object c = "System.Data.OracleClient";
            return c as string;
        }
        protected internal override nij ne()
        {
            object next = new OracleClientDialect();
            return (nij)next;
        }
        public OracleClientDialect()
        {
        }
    }
}
