namespace Asn1Codec
{
	internal sealed partial class MaskGenAlgorithm2
	{
		// The holder SmsGateway keeps its event sink in.
		internal sealed class Parameters
		{
			internal Asn1Value Value;
		}
	}
}
