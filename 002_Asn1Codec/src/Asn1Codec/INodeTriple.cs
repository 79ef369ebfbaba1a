namespace Asn1Codec {
    internal interface INodeTriple {
        BigNumber GetLeft();
        BigNumber GetMiddle();
        BigNumber GetRight();
    }
}
