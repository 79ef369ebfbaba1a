/*
 * An OLE DB dialect that changes only the reported provider name and clones to its own type.
 */
namespace SqlFunctions
{
    internal sealed class JetOleDbDialect : OleDbDialect
    {
        public override string GetDefaultConnectionString()
        {
            return "Microsoft.Jet.OLEDB.4.0";
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new JetOleDbDialect();
        }

    }
}
