namespace MelmeTro.TimerOps
{
    public partial class List
    {
        /// <summary>The domain parameters a DSA key of the key factory holds.</summary>
        internal sealed class ContextHolder
        {
            internal Asn1Codec.IDsaParameters Context;
        }
    }
}
