/*
 * Declares a public XPath contract: get and set a path, test for and read a node by path, get a
 * name, and move to a path.
 */
namespace Asn1Codec
{
  public interface IXPathHandler
  {
    string GetXPath ();

    void SetXPath (string path);

    bool HasNode (string path);

    string GetNodeValue (string path);
    string GetNodeName();
    bool MoveTo(string path);
  }
}
