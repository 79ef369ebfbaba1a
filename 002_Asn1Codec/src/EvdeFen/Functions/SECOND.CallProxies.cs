namespace EvdeFen.Functions
{
    public partial class SECOND
    {
        internal static string ReadNodeValue<T0>(object node, int key1, int key2) {
            return ((System.Xml.XmlNode)node).Value;
        }
    }
}
