namespace Asn1Codec
{
	/// <summary>The stream ReadOnlyStreamAdapter reads from (the rest of the class is in Asn1Codec.ListenersAndBaseTypes.cs).</summary>
	public partial class ReadOnlyStreamAdapter
	{
		private OutputStream source;
	}

	/// <summary>The stream WriteOnlyStreamAdapter writes to (the rest of the class is in Asn1Codec.ListenersAndBaseTypes.cs).</summary>
	public partial class WriteOnlyStreamAdapter
	{
		private OutputStream target;
	}
}
