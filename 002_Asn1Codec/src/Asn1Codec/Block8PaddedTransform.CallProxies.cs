namespace Asn1Codec
{
    internal sealed partial class Block8PaddedTransform
    {
        internal static System.Collections.IEnumerator GetNodeEnumerator<T0>(T0 nodes, char key1, int key2) where T0 : System.Xml.XmlNodeList
        {
            return nodes.GetEnumerator();
        }
    }
}
