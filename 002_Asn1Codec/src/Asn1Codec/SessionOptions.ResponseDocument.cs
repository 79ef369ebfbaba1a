namespace Asn1Codec
{
	internal sealed partial class SessionOptions
	{
		/// <summary>The response's whole body, already encoded, when the request writes one document (info, wsdl, ...).</summary>
		public object M = null;

		/// <summary>The extension parsed from the location of the script being run.</summary>
		public string Extension = null;
	}
}
