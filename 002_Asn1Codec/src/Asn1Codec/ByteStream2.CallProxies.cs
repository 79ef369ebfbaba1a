namespace Asn1Codec
{
	internal sealed partial class ByteStream2
	{
		internal static System.Text.RegularExpressions.Match MatchPattern<T0, T1>(T0 regex, T1 input, short check1, short check2) where T0 : System.Text.RegularExpressions.Regex where T1 : class {
			return regex.Match((string)(object)input);
		}

		internal static System.Xml.XmlElement GetDocumentElement<T0>(T0 document, int key1, char key2) where T0 : System.Xml.XmlDocument
		{
			return document.DocumentElement;
		}

		/// <summary>Call proxy: the value of an ADO.NET parameter.</summary>
		internal static object GetParameterValue<T0>(T0 parameter, int key1, int key2) where T0 : System.Data.Common.DbParameter {
			return parameter.Value;
		}
	}
}
