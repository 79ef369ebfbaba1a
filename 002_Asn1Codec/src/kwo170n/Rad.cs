namespace kwo170n
{
  using Microsoft.VisualBasic.CompilerServices;
  using MelmeTro.OdataOps;
  using System;

  internal sealed class Rad
  {
    public string f;

    public string d;

    public string r;

    public string X;

    public Rad()
    {
      this.f = "";
      this.d = "";
      this.r = "";
      this.X = "";
    }

    public Rad(string name)
    {
      this.f = name;
      this.d = "";
      this.r = "";
      this.X = name;
    }

    public Rad(string prefix, string localName, string namespaceUri)
    {
      this.f = localName;
      this.r = namespaceUri;
      this.P(prefix);
    }

    public Rad(string prefix, string localName, string namespaceUri, string qualifiedName)
    {
      this.f = localName;
      this.d = prefix;
      this.r = namespaceUri;
      this.X = qualifiedName;
    }

    public Rad(Rad other)
    {
      this.f = other.f;
      this.d = other.d;
      this.r = other.r;
      this.X = other.X;
    }

    public string y()
    {
      string name = this.f;
      if (this.r.Length > 0 && !this.r.EndsWith("/"))
      {
        name = "/" + name;
      }
      return this.r + name;
    }

    public void P(string prefix)
    {
      this.d = prefix;
      if (this.d.Length > 0)
      {
        this.X = this.d + ":" + this.f;
      }
      else
      {
        this.X = this.f;
      }
    }

    public void y(string localName)
    {
      this.f = localName;
      this.P(this.d);
    }

    public bool J(string name)
    {
      return TextByteUtil.Be(this.X, name) || TextByteUtil.Be(this.f, name) || TextByteUtil.Be(name, this.y());
    }
  }
}
