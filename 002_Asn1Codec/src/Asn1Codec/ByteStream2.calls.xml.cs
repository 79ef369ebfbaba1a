namespace Asn1Codec
{
	internal sealed partial class ByteStream2
	{
		internal static System.Xml.XmlElement GetDocumentElement<T0>(T0 document, int key1, char key2) where T0 : System.Xml.XmlDocument
		{
			return document.DocumentElement;
		}
	}
}
