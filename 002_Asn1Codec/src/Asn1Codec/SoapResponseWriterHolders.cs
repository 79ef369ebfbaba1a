namespace Asn1Codec
{
	internal static partial class SoapResponseWriterHolders
	{
		/// <summary>What a SOAP response writer holds: the namespace declaration, the operation it answers and the error to report.</summary>
		internal sealed class ErrorContext
		{
			internal XmlNamespaceDeclaration Record;
			internal OperationInfo Source;
			internal MelmeTro.MIRORELException Error;
		}
	}
}
