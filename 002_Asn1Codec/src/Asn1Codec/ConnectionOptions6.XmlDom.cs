namespace Asn1Codec
{
  public partial class ConnectionOptions6
  {
    // The XML document calls of HttpRequest2's request check, on a parser's DOM of their own
    // (apart from the component's own parser in state.F).
    private XmlParser dom;
    private XmlParser Dom { get { return dom ?? (dom = new XmlParser()); } }
    public string hl(string setting) { return Dom.ReadProperty(setting); }
    public void hi(string text) { Dom.SetBuildDom(true); Dom.WriteText(text); }
    public void J(string xpath) { Dom.CheckXPath(xpath); }
    public string yx() { return Dom.GetXPathValue(); }
    public string T() { return Dom.GetNodeKey(); }
    public string yU() { return Dom.GetNodeInfo(); }
    public int F() { return Dom.GetNodeCount(); }
    public string yg() { return Dom.GetNodeContent(); }
    public int S() { return Dom.GetCurrentNodes().GetCount(); }
    public string T(int index) { return Dom.GetNodeName(index); }
    public string F(int index) { return ((SettingEntry)Dom.GetCurrentNodes().ReadAt(index)).GetOperatingSystemMajor(); }
    public string w(int index) { return Dom.GetNodeValue(index); }
    public void yv() { dom = null; }
    public void h(bool buildDom) { Dom.SetBuildDom(buildDom); }
    public string Y(int index) { return Dom.GetElementNode(index).GetNamespaceValue(); }
    public string c(int index) { return Dom.GetElementNode(index).textBuffer.ToString(); }
  }
}
