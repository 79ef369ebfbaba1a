/*
 * Holds one attribute's name, value, prefix and namespace text, matches it against a plain or
 * prefixed name, and prints it as a name followed by quoted text. Equals accepts either a name
 * string, checked through MatchesQualifiedName, or another AttributeNode, compared by value and
 * name. Clone gives a shallow copy.
 */
using System;
using System.IO.Compression;
using SqlFunctions;

namespace SqlFunctions
{
  internal sealed class AttributeNode : CloneableBase 
  {
    internal String name;
  
    internal String value;
  
    internal String prefix;
  
    internal String namespaceUri;
  
    public AttributeNode (String name, String value, String prefix, String namespaceUri)
    {
      this.name = name;
      this.value = value;
      this.prefix = prefix;
      this.namespaceUri = namespaceUri;
    }
  
    /// <summary>
    /// Every field starts as an empty string, so the getters and MatchesQualifiedName never see
    /// null on a node built this way.
    /// </summary>
    public AttributeNode ()
    {
      this.name = "";
      this.value = "";
      this.prefix = "";
      this.namespaceUri = "";
    }
  
    public String GetName ()
    {
      String result;
  
      result = this.name;
      return result;
    }
  
    public String GetValue ()
    {
      String result;
  
      result = this.value;
      return result;
    }
  
    public void SetValue (String newValue)
    {
      this.value = newValue;
    }
  
    public String GetPrefix ()
    {
      String result;
  
      result = this.prefix;
      return result;
    }
  
    public String GetNamespaceUri ()
    {
      String result;
  
      result = this.namespaceUri;
      return result;
    }
  
    public Boolean MatchesQualifiedName (String qualifiedName)
    {
      Boolean matches;
  
      // A colon after the first character selects the prefixed form: "x:id" is compared with
      // prefix + ":" + name, while "id" or ":id" is compared with the bare name only.
      if (qualifiedName.IndexOf (":") > 0) {
        matches = qualifiedName.Equals (this.prefix + ":" + this.name);
      }
      else {
        matches = qualifiedName.Equals (this.name);
      }
      return matches;
    }
  
    public override Boolean Equals (Object other)
    {
      Boolean equal;
      AttributeNode attribute;
  
      // A String argument is treated as a qualified name rather than compared as an object, so
      // node.Equals("x:id") can be true.
      if (other is String) {
        equal = this.MatchesQualifiedName ((String) other);
      }
      else if (other is AttributeNode) {
        attribute = (AttributeNode) other;
        equal = this.value.Equals (attribute.value) && this.name.Equals (attribute.name);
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
      Char quote;
      String text;
  
      writer = new SpecWriter ();
      // The prefix and its colon are written only when the prefix is non-empty.
      if (this.prefix.Length > 0) {
        writer.Append (this.prefix + ":");
      }
      // If the quoted text holds a double quote anywhere past its first character, single quotes
      // surround it; otherwise double quotes are used.
      quote = this.namespaceUri.IndexOf ("\"") > 0 ? '\'' : '"';
      writer.Append (this.name + "=" + quote + this.namespaceUri + quote);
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
