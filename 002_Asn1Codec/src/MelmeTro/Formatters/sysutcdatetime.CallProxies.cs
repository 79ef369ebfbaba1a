namespace MelmeTro.Formatters
{
    public partial class sysutcdatetime
    {
        internal static void WriteStartElementWithPrefix<T0, T1, T2, T3>(object writer, object prefix, object ns, object localName, int key1, int key2) {
            ((System.Xml.XmlWriter)writer).WriteStartElement((string)prefix, (string)localName, (string)ns);
        }
    }
}
