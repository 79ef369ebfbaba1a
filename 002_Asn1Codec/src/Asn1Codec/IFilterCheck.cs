namespace Asn1Codec {
    internal interface IFilterCheck {
        bool Matches(FileNode p0, string p1);
    }
}
