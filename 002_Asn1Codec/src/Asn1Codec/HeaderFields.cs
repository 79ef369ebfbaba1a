namespace Asn1Codec
{
    /// <summary>
    /// The values of one tar entry (TarHeader): name (u), size (v), effective size (b), mode (x) and
    /// its octal digits (i), owner name and group (F, h), the raw header block (q), the entry data
    /// (P), the content stream (c) and three flags (J, T: writable, M: open).
    /// </summary>
    internal sealed class HeaderFields
    {
        internal string u;
        internal long v;
        internal long b;
        internal int x;
        internal byte[] i;
        internal string F;
        internal string h;
        internal byte[] q;
        internal byte[] P;
        internal StreamAdapter c;
        internal bool J;
        internal bool T;
        internal bool M;
    }
}
