namespace Asn1Codec
{
    public partial class ByteBuffer3
    {
        // The names the XML signature classes (DigestPipe, TransformPipe, KeyInfoBuilder) call them by.
        public string GetValue() { return this.o(); }
        public ByteBuffer3 Set(string text) { return this.x(text); }
        public bool Matches(string text) { return this.J(text); }
        /// <summary>Keeps the first count bytes.</summary>
        public ByteBuffer3 Truncate(int count) { return this.e(0, System.Math.Min(count, this.length)); }
    }
}
