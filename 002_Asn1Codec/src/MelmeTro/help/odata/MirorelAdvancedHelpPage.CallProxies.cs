namespace MelmeTro.help.odata
{
    partial class MirorelAdvancedHelpPage
    {
        internal static System.Text.StringBuilder F<T0>(object builder, char[] chars, int key1, int key2) {
            return ((System.Text.StringBuilder)builder).Append(chars);
        }

        /// <summary>
        /// The two char parameters are ignored.
        /// </summary>
        internal static System.Xml.XmlNodeType ReadNodeType<T0>(T0 reader, char key1, char key2) where T0 : System.Xml.XmlReader {
          return reader.NodeType;
        }
    }
}
