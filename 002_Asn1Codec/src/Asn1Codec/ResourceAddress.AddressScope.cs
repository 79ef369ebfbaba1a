namespace Asn1Codec
{
	internal sealed partial class ResourceAddress
	{
		internal sealed class AddressScope
		{
			internal ThreadedPagedQuery Slot;
		}
	}
}
