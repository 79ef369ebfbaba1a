/*
 * Pairs a namespace uri with the prefix it is declared under; ElementNode.FindNamespaceUri reads
 * these from an element's attribute list. Equals also accepts a string, ToString prints the pair
 * as a declaration fragment, and Clone gives a shallow copy.
 */
using System;
using System.IO.Compression;
using SqlFunctions;

namespace SqlFunctions
{
  internal sealed class NamespaceDeclaration2 : CloneableBase 
  {
    private String uri;
  
    private String prefix;
  
    /// <summary>
    /// Both fields default to empty strings rather than null.
    /// </summary>
    public NamespaceDeclaration2 () : this ("", "")
    {
    }
  
    public NamespaceDeclaration2 (String uri, String prefix)
    {
      this.uri = uri;
      this.prefix = prefix;
    }
  
    public String GetUri ()
    {
      String result;
  
      result = this.uri;
      return result;
    }
  
    public String GetDeclaredPrefix ()
    {
      String result;
  
      result = this.prefix;
      return result;
    }
  
    public override Boolean Equals (Object other)
    {
      String text;
      Boolean equal;
  
      if (other is String) {
        text = (String) other;
        // Both branches compare the given text with the uri; text with a colon after its first
        // character has the same prefix prepended to each side first.
        if (text.IndexOf (":") > 0) {
          equal = (this.prefix + ":" + text).Equals (this.prefix + ":" + this.uri);
        }
        else {
          equal = text.Equals (this.uri);
        }
      }
      else {
        equal = base.Equals (other);
      }
      return equal;
    }
  
    public override Int32 GetHashCode ()
    {
      Int32 hash;
  
      hash = base.GetHashCode ();
      return hash;
    }
  
    public override String ToString ()
    {
      SpecWriter writer;
      String text;
  
      writer = new SpecWriter ();
      writer.Append ("");
      // A prefix of "xmlns" is left out; otherwise a colon and the prefix come first, so uri "u"
      // with prefix "p" prints :p="u".
      if (! this.prefix.Equals ("xmlns")) {
        writer.Append (":" + this.prefix);
      }
      writer.Append ("=\"" + this.uri + "\"");
      text = writer.GetText ();
      return text;
    }
  
    public override Object Clone ()
    {
      Object copy;
  
      copy = this.MemberwiseClone ();
      return copy;
    }
  }
}
