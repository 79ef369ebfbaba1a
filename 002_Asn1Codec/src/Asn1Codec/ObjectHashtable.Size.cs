namespace Asn1Codec
{
    public partial class ObjectHashtable
    {
        public int Size() { return Count; }
    }
}
