namespace Asn1Codec
{
	internal partial class XmlParser
	{
		// The document object of the XML cache RssXmlCache, by the names it calls.
		public XmlParser() : this(null, new object()) { SetBuildDom(true); }
		public void SetMemoryOnly(bool value) { SetBuildDom(value); }
		public void SetValidate(bool value) { SetDocumentFlag(value); }
		public string Config(string setting) { return ReadProperty(setting); }
		public void LoadXml(string text) { WriteText(text); }
		public void LoadFile(string path) { WriteText(System.IO.File.ReadAllText(path)); }
		public bool HasPath(string xpath) { return FindNode(xpath) != null; }
		public void SetPath(string xpath) { CheckXPath(xpath); }
		public string GetCurrentValue() { return GetNodeContent(); }
		public string GetAttribute(string name) { return GetAttributeText(name); }
		public string GetAttributeKey(int index) { return ((SettingEntry)attributeList.GetAt(index)).GetOperatingSystemMajor(); }
		public string GetAttributeNamespace(int index) { return ((SettingEntry)attributeList.GetAt(index)).GetCategory(); }
		public int GetChildCount() { return GetNodeCount(); }
		public string GetNodeNamespace(int index) { return GetElementNode(index).GetText(); }
		public string GetNodeText(int index) { return GetElementNode(index).GetNamespaceValue(); }
		public string GetInnerXml() { return GetNodeBaseName(); }
		public string GetOuterText() { return GetNodeQName(); }
		public string GetDocumentText() { return contentBuffer == null ? "" : contentBuffer.ToString(); }
		public string GetCurrentPath() { return GetXPathValue(); }
		public string GetRawText() { return IsSecurityBypassed(); }
		public int GetTotalNodes() { return GetNamespaceCount(); }
		public string GetNameAt(int index) { return GetNamespaceNode(index).GetProductLabel(); }
		public string GetValueAt(int index) { return GetNamespaceNode(index).GetValue(); }
	}
}
