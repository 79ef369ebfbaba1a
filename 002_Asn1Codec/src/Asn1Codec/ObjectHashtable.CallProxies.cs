namespace Asn1Codec
{
    public partial class ObjectHashtable
    {
        public object J(object key) { return Get(key); }
        public object y(object key, object value) { return Put(key, value); }
        public int w() { return GetCount(); }
        public ArrayListEnumerator h() { return GetKeyList(); }
    }
}
