namespace MelmeTro.AppOps
{
    public partial class BuildConnectionString
    {
        /// <summary>
        /// The rule texts of an Asn1Codec.ConnectionOptions: the recurrence rule (M), the exception
        /// rule (x), the dates (u) and the exception dates (F).
        /// </summary>
        internal sealed class ConnectionData
        {
            internal string M;
            internal string x;
            internal string u;
            internal string F;
        }
    }
}
