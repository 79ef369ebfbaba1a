namespace Asn1Codec
{
    /// <summary>The short names the mail sessions call the counter's members by.</summary>
    partial class ProgressCounter
    {
        internal long E
        {
            get { return total; }
            set { SetTotal(value); }
        }

        internal int S(long c)
        {
            return ComputePercent(c);
        }
    }
}
