namespace Asn1Codec
{
        /// <summary>The numeric names the option handlers (ApplyOption) call.</summary>
        public partial class ConnectionOptions7
        {
                public int H() { return ParseInt(); }
                public long c() { return ParseLong(); }
        }
}
