namespace Asn1Codec
{
    internal static partial class RsaEncryptor
    {
        internal static System.Xml.XmlNode I<T0, T1>(System.Xml.XmlNode node, T1 xpath, char key1, char key2) where T1 : class
        {
            return node.SelectSingleNode(xpath as string);
        }
    }
}
