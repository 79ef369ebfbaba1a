namespace MelmeTro.core
{
	public partial class CloseHttpConnection
	{
		/// <summary>The XML component's parser (Asn1Codec.ConnectionOptions6), null until it is built.</summary>
		internal sealed class CloseConnectionState
		{
			internal Asn1Codec.XmlParser F;
		}
	}
}
