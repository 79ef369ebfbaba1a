namespace kwo170n
{
  internal sealed class RaR : Asn1Codec.KeyBase
  {
    private REQ.h declaration;

    public RaR()
    {
      this.declaration = new REQ.h()
      {
        F = "1.0",
      };
      this.N = "utf-8";
      this.declaration.g = true;
    }

    public RaR(string version, string encoding, bool flag)
    {
      this.declaration = new REQ.h()
      {
        F = "1.0",
      };
      this.N = "utf-8";
      this.declaration.g = true;
      this.declaration.F = version;
      this.N = encoding;
      this.declaration.g = flag;
    }

    public void S()
    {
      this.declaration.F = "1.0";
      this.N = "utf-8";
      this.declaration.g = true;
    }

    public string D()
    {
      return (string)this.declaration.F;
    }

    public void r(string version)
    {
      this.declaration.F = ((version != null) ? version : "");
    }

    public string v()
    {
      return (string)this.N;
    }

    public void C(string encoding)
    {
      this.N = ((encoding != null) ? encoding : "");
    }

    public bool T()
    {
      return this.declaration.g;
    }

    public void H(bool flag)
    {
      this.declaration.g = flag;
    }

    public bool X()
    {
      return this.declaration.F.Length <= 0;
    }

    public override object Clone()
    {
      return base.MemberwiseClone();
    }
  }
}
