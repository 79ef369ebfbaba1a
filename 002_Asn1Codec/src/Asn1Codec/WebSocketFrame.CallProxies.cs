namespace Asn1Codec
{
    internal sealed partial class WebSocketFrame
    {
        /// <summary>Closes an XML writer, so its text reaches the output.</summary>
        internal static void WriteXmlFrame<T0>(object writer, int key1, int key2) {
            ((System.Xml.XmlWriter)writer).Close();
        }
    }
}
