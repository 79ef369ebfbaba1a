/*
 * Holds an element's local name, prefix, base uri and path, and decides whether a lookup name
 * refers to it by trying the path, the local name and the joined uri form in turn.
 */
using System;
using System.IO.Compression;
using SqlFunctions;

namespace SqlFunctions
{
  internal sealed class QualifiedName 
  {
    public String localName;
  
    public String namePrefix;
  
    public String baseUri;
  
    public String path;
  
    public QualifiedName ()
    {
      this.localName = "";
      this.namePrefix = "";
      this.baseUri = "";
      this.path = "";
    }
  
    public QualifiedName (String name)
    {
      this.localName = name;
      this.namePrefix = "";
      this.baseUri = "";
      this.path = name;
    }
  
    public QualifiedName (String prefix, String localName, String baseUri, String path)
    {
      this.localName = localName;
      this.namePrefix = prefix;
      this.baseUri = baseUri;
      this.path = path;
    }
  
    /// <summary>
    /// Adds a slash between base and local name only when the base is non-empty and does not
    /// already end with one: "urn:x" or "urn:x/" with "item" both give "urn:x/item", and an empty
    /// base gives just "item".
    /// </summary>
    public String BuildUri ()
    {
      String uri;
      String result;
  
      uri = this.localName;
      if (! (this.baseUri.Length <= 0 || this.baseUri.EndsWith ("/"))) {
        uri = "/" + uri;
      }
      uri = this.baseUri + uri;
      result = uri;
      return result;
    }
  
    public Boolean MatchesName (String name)
    {
      Boolean matches;
  
      // The third test passes the lookup name first and the built uri second, the reverse order of
      // the other two.
      matches = ByteUtils.Matches (this.path, name) || ByteUtils.Matches (this.localName, name) || ByteUtils.Matches (name, this.BuildUri ());
      return matches;
    }
  }
}
