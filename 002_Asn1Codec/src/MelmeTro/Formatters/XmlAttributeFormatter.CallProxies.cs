namespace MelmeTro.Formatters
{
    internal static partial class XmlAttributeFormatter
    {
        /// <summary>Writes an attribute of the element an XML writer has open.</summary>
        internal static void WriteAttribute<T0, T1, T2>(object writer, object name, object value, char key1, char key2) {
            ((System.Xml.XmlWriter)writer).WriteAttributeString((string)name, (string)value);
        }
    }
}
