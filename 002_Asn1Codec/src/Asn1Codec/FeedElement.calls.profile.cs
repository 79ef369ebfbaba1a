namespace Asn1Codec
{
	/// <summary>The names MelmeTro.BeldeVio.GetProfile uses for the item's members.</summary>
	internal partial class FeedElement
	{
		public ObjectStack2 ListOptions(string pattern) { return FindMatchingItems(pattern); }
		public string ReadValue(string name) { return GetValue(name); }
	}
}
