/*
 * Takes its behaviour from niu, overriding only pe to report the Npgsql provider name and ne to
 * create a RedshiftDialect.
 */
namespace kwo170n
{
    internal sealed class RedshiftDialect : niu
    {
        public const string DatabaseName = "redshift";
        public const string ProviderName = "Npgsql";
        public override string pe()
        {
            object d = ProviderName;
            return (string)d;
        }
        protected internal override nij ne()
        {
            object next = new RedshiftDialect();
            return (nij)next;
        }
        public RedshiftDialect()
        {
        }
    }
}
