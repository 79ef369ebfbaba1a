namespace Asn1Codec
{
	/// <summary>
	/// The names the item's callers use for its members (the callers were named apart from this
	/// class). Each forwards to the member that does the work, so overrides in subclasses apply.
	/// </summary>
	internal partial class FeedElement
	{
		public static FeedElement a(FeedElement item, bool recursive) { return CloneItem(item, recursive); }
		public static FeedElement x(FeedElement item, bool recursive) { return CreateCopy(item, recursive); }
		public void U(FeedElement item, bool recursive) { CopyFrom(item, recursive); }

		public string Y(string attrName) { return GetValue(attrName); }
		public string GetAttr(string attrName) { return GetValue(attrName); }
		public string GetText(string attrName) { return GetValue(attrName); }

		public string nt(string name, bool fromHierarchy) { return FindFirstValue(name, fromHierarchy); }
		public string GetAttrValue(string name, bool fromHierarchy) { return FindFirstValue(name, fromHierarchy); }
		public string GetChildText(string name, bool fromHierarchy) { return FindFirstValue(name, fromHierarchy); }

		public ObjectStack2 nE(string name, bool fromHierarchy) { return FindValues(name, fromHierarchy); }
		public ObjectStack2 FindAttr(string name, bool fromHierarchy) { return FindValues(name, fromHierarchy); }
		public ObjectStack2 SelectNodes(string name, bool fromHierarchy) { return FindValues(name, fromHierarchy); }

		public ObjectStack2 nH(string name, bool fromHierarchy) { return SelectItems(name, fromHierarchy); }
		public ObjectStack2 GetNames(string name, bool fromHierarchy) { return SelectItems(name, fromHierarchy); }
		public ObjectStack2 SelectNodeList(string name, bool fromHierarchy) { return SelectItems(name, fromHierarchy); }

		public ObjectStack2 P(string name) { return FindMatchingItems(name); }
		public ObjectStack2 GetAttrList(string name) { return FindMatchingItems(name); }

		public int B(string attrName) { return CountValues(attrName); }
		public string w(string attrName, int index) { return GetValueAt(attrName, index); }

		public void AG(string attrName, string value) { SetAttribute(attrName, value); }
		public void SetAttr(string attrName, string value) { SetAttribute(attrName, value); }
		public void SetHeader(string attrName, string value) { SetAttribute(attrName, value); }

		public void An(string attrName, string value) { AssignAttribute(attrName, value); }
		public void ReplaceAttr(string attrName, string value) { AssignAttribute(attrName, value); }

		public bool nZ(string attrName, string value) { return TrySetAttribute(attrName, value); }
		public bool AddAttr(string attrName, string value) { return TrySetAttribute(attrName, value); }

		public void ys(string key) { RemoveAttribute(key); }
		public void ClearAttr(string key) { RemoveAttribute(key); }

		public ObjectHashtable GetNamespaces() { return GetAttributeTable(); }
		public string GetPrefix(string key) { return LookupAttribute(key); }
		public string GetUnsetValue(string key) { return LookupAttribute(key); }

		public void yk(FeedElement child) { RemoveChild(child); }
		public ObjectStack2 yp() { return EnsureChildren(); }
	}
}
