namespace Asn1Codec
{
	/// <summary>The names the OData service (MelmeTro.BeldeVio.DataServices) uses for the item's members.</summary>
	internal partial class FeedElement
	{
		public string GetAttr(string name, bool fromHierarchy) { return FindFirstValue(name, fromHierarchy); }
		public string GetAttrValue(string name) { return GetValue(name); }
		public ObjectStack2 FindAttrs(string pattern) { return SelectItems(pattern, false); }
		public void RemoveAttrs(string pattern) { RemoveAttribute(pattern); }
		public void MergeFrom(FeedElement item) { MergeChildren(item, false); }
	}
}
