namespace kwo170n
{
  using Microsoft.VisualBasic.CompilerServices;
  using MelmeTro.OdataOps;
  using System;

  internal sealed class Rag : Asn1Codec.KeyBase
  {
    public Rag()
      : this("", "")
    {
    }

    private gR.Q data = new gR.Q();

    public Rag(string value, string prefix)
    {
      this.data.K = value;
      this.data.H = prefix;
    }

    public string f()
    {
      return (string)this.data.K;
    }

    public string K()
    {
      return (string)this.data.H;
    }

    public bool E()
    {
      return this.data.c;
    }

    public void T(string value)
    {
      this.data.K = value;
    }

    public void B(string prefix)
    {
      this.data.H = prefix;
    }

    public void L(bool flag)
    {
      this.data.c = flag;
    }

    public override bool Equals(object obj)
    {
      bool result;
      if (obj is string)
      {
        string text = (string)obj;
        if (text.IndexOf(":") > 0)
        {
          result = (this.data.H + ":" + text) == (this.data.H + ":" + this.data.K);
        }
        else
        {
          result = text.Equals(this.data.K);
        }
      }
      else
      {
        result = base.Equals(obj);
      }
      return result;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public override string ToString()
    {
      Riw builder = new Riw();
      builder.Fz("");
      if (this.data.H != "xmlns")
      {
        builder.Fz(":" + this.data.H);
      }
      builder.Fz("=\"" + this.data.K + "\"");
      return builder.B();
    }

    public override object Clone()
    {
      return base.MemberwiseClone();
    }

    public bool u(string value)
    {
      return TextByteUtil.Be(this.data.K, value);
    }
  }
}
