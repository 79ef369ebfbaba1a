/*
 * Holds the version, encoding and standalone values of a markup declaration, with defaults "1.0",
 * "utf-8" and true that ResetDefaults restores; Clone returns a shallow copy.
 */
using System;
using System.IO.Compression;
using SqlFunctions;

namespace SqlFunctions
{
  internal sealed class XmlDeclaration : CloneableBase 
  {
    private String version = "1.0";
  
    private String encoding = "utf-8";
  
    private Boolean standalone = true;
  
    public XmlDeclaration ()
    {
    }
  
    public void ResetDefaults ()
    {
      this.version = "1.0";
      this.encoding = "utf-8";
      this.standalone = true;
    }
  
    public override Object Clone ()
    {
      Object copy;
  
      copy = this.MemberwiseClone ();
      return copy;
    }
  }
}
