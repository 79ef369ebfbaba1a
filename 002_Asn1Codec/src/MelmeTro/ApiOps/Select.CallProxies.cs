namespace MelmeTro.ApiOps
{
    public partial class Select
    {
        internal static System.Xml.XmlNodeList SelectNodes<T0, T1>(object node, object xpath, int key1, int key2) {
            return ((System.Xml.XmlNode)node).SelectNodes((string)xpath);
        }
    }
}
