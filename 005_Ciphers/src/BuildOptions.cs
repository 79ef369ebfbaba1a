/*
 * Holds build settings as public fields with defaults. Target starts null, Pattern starts as "*",
 * and the other text options start empty. Strict and Cache start true, while Verbose, Recursive
 * and Enabled start false. MaxDepth starts at -1, and Attributes and Settings start as new
 * instances.
 */
namespace Ciphers
{
  internal sealed class BuildOptions
  {
    public bool Recursive;
    public bool Enabled;
    public string Target = (string) null;
    public string Prefix = "";
    public string Suffix = "";
    public string Pattern = "*";
    public string Separator = "";
    public bool Verbose = false;
    public string Filter = "";
    public string RootPath = "";
    public string Directory = "";
    public string Extension = "";
    public string Header = "";
    public string Footer = "";
    public string Encoding = "";
    public string Namespace = "";
    public string Assembly = "";
    public ObjectList Attributes = new ObjectList();
    public bool Strict = true;
    public bool Cache = true;
    public int MaxDepth = -1;
    public ArgumentTable Settings = new ArgumentTable();
  }
}
