using System;

namespace kwo170n
{
  /// <summary>
  /// This class contains information about an EncryptedKey or EncryptedData element.
  /// </summary>
  internal sealed class FkQ : FkS, ICloneable
  {
    public bool G;
    public Fpd l;
    public Fpd p;
    public Fpd Y;
    public Fpd d;
    public Fka n;
    public Fpd e;
    public Fpd o;
    public Fpd x;
    public Fpd b;
    public Fpv R;
    public Fpd V;

    public FkQ()
    {
      l = new Fpd();
      this.p = new Fpd();
      this.Y = new Fpd();
      this.d = new Fpd();
      this.n = new Fka();
      this.e = new Fpd();
      this.o = new Fpd();
      this.x = new Fpd();
      this.b = new Fpd();
      this.R = new Fpv();
      this.V = new Fpd();
      this.Fe();
    }

    /// <summary>
    /// Reset properties of this class.
    /// </summary>
    public override void Fe()
    {
      this.l.D();
      this.Y.D();
      this.p.D();
      this.d.D();
      this.e.D();
      this.V.D();
      this.n.Fe();
      this.x.D();
      this.b.D();
      this.R.C();
      this.G = false;
    }

    /// <summary>
    /// Reads the EncryptedKey or EncryptedData element from the given xml.
    /// </summary>
    public void i(string xml, bool isKey)
    {
      this.G = isKey;
      object prefix = new Fpd();
      if (isKey)
        (prefix as Fpd).m("/EncryptedKey{0}");
      else
        (prefix as Fpd).m("/EncryptedData{0}");
      object reader = new RYQ(null, new object());
      (reader as RYQ).DK(true);
      ((RYQ) reader).DD(xml);
      N(reader as RYQ, wD((prefix as Fpd).i(), ""), "Id", this.l);
      N(reader as RYQ, wD((prefix as Fpd).i(), ""), "Type", this.d);
      if (!isKey)
        N(reader as RYQ, wD((prefix as Fpd).i(), ""), "MimeType", this.o);
      N(reader as RYQ, wD((prefix as Fpd).i(), "/EncryptionMethod"), "Algorithm", this.Y);
      if (isKey)
      {
        N(reader as RYQ, wD((prefix as Fpd).i(), "/EncryptionMethod/DigestMethod"), "Algorithm", this.p);
        N(reader as RYQ, wD((prefix as Fpd).i(), "/EncryptionMethod/MGF"), "Algorithm", this.x);
        m(reader as RYQ, wD((prefix as Fpd).i(), "/EncryptionMethod/OAEPparams"), this.b);
      }
      this.n.v(null, (RYQ) reader, xml, wD((prefix as Fpd).i(), ""), null, false);
      m(reader as RYQ, wD((prefix as Fpd).i(), "/CipherData/CipherValue"), this.e);
      if (isKey && ((RYQ) reader).Xy("/EncryptedKey/ReferenceList/DataReference"))
      {
        (reader as RYQ).XX("/EncryptedKey/ReferenceList");
        int count = (reader as RYQ).pX();
        int index = 0;
        while (index < count)
        {
          object uri = new Fpd();
          N((reader as RYQ), wb("/EncryptedKey/ReferenceList/[{0}]", index + 1), "URI", (uri as Fpd));
          if ((uri as Fpd).O() > 0)
          {
            if ((uri as Fpd).Sp(0) == '#')
              (uri as Fpd).Sk(1);
            this.R.C((uri as Fpd).i());
          }
          ++index;
        }
      }
    }

    /// <summary>
    /// Writes the start of the element, up to the cipher value.
    /// </summary>
    public void P(Fpd s)
    {
      object tag = new Fpd();
      if (this.G)
        (tag as Fpd).m("EncryptedKey");
      else
        (tag as Fpd).m("EncryptedData");
      object id = (object) new Fpd();
      if (this.l.O() > 0)
        (id as Fpd).m(wD("Id=\"{0}\" ", this.l.i()));
      object type = (object) new Fpd();
      if (this.d.O() > 0)
        (type as Fpd).m(wD("Type=\"{0}\"", this.d.i()));
      s.S(this.v("<{0} {1}", (tag as Fpd).i(), (id as Fpd).i()));
      if ((type as Fpd).O() == 0)
        s.S(wD("xmlns='{0}'", "http://www.w3.org/2001/04/xmlenc#"));
      else
        s.S(this.v("xmlns='{0}' {1}", "http://www.w3.org/2001/04/xmlenc#", (type as Fpd).i()));
      if (!this.G && this.o.O() > 0)
        s.S(wD(" MimeType=\"{0}\"", this.o.i()));
      s.S(" >");
      if (this.Y.O() > 0)
      {
        if (this.G)
        {
          object algorithm = (object) new Fpd();
          (algorithm as Fpd).m(this.Y.i());
          if (FkS.wi(((Fpd) algorithm).i(), cb))
          {
            if (FkS.wi(this.p.i(), FkS.Z) || FkS.wi(this.p.i(), ""))
              ((Fpd) algorithm).m(cV);
            if (this.x.O() > 0 && !FkS.wi(this.x.i(), ""))
              (algorithm as Fpd).m(cV);
          }
          s.S(wD("<EncryptionMethod Algorithm=\"{0}\">", (algorithm as Fpd).i()));
          if (this.p.O() > 0 && !FkS.wi(this.p.i(), Hc))
            s.S(this.v("<ds:DigestMethod xmlns:ds=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2000/09/xmldsig#", this.p.i()));
          if (this.x.O() > 0 && !FkS.wi(this.x.i(), ""))
          {
            object mgf = (object) new Fpd();
            (mgf as Fpd).m(this.v("<xenc11:MGF xmlns:xenc11=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2009/xmlenc11#", this.x.i()));
            s.S((mgf as Fpd).i());
          }
          if (this.b.O() > 0)
            s.S(wD("<OAEPparams>{0}</OAEPparams>", this.b.i()));
          s.S("</EncryptionMethod>");
        }
        else
          s.S(wD("<EncryptionMethod Algorithm='{0}'/>", this.Y.i()));
      }
      object keyInfo = (object) new Fpd();
      this.n.K(keyInfo as Fpd, true);
      s.S(((Fpd) keyInfo).i());
      s.S("<CipherData><CipherValue>");
    }

    /// <summary>
    /// Write footer tag after performing encryption.
    /// </summary>
    public void u(Fpd s)
    {
      object tag = (object) new Fpd();
      if (this.G)
        (tag as Fpd).m("EncryptedKey");
      else
        (tag as Fpd).m("EncryptedData");
      s.S("</CipherValue></CipherData>");
      if (this.G && this.R.r() > 0)
      {
        s.S("<ReferenceList>");
        int index = 0;
        while (index < this.R.r())
        {
          s.S(wD("<DataReference URI=\"#{0}\" />", this.R.w(index)));
          ++index;
        }
        s.S("</ReferenceList>");
      }
      s.S(wD("</{0}>", (tag as Fpd).i()));
    }

    /// <summary>
    /// Writes the whole element, including the cipher value, into the given buffer.
    /// </summary>
    public void L(Fpd s)
    {
      this.P(s);
      s.S(this.e.i());
      this.u(s);
    }

    /// <summary>
    /// Clone this instance.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      object clone = (object) new FkQ();
      (clone as FkQ).l.m(this.l.i());
      (clone as FkQ).Y.m(this.Y.i());
      (clone as FkQ).p.m(this.p.i());
      (clone as FkQ).x.m(this.x.i());
      (clone as FkQ).b.m(this.b.i());
      (clone as FkQ).d.m(this.d.i());
      (clone as FkQ).e.m(this.e.i());
      (clone as FkQ).o.m(this.o.i());
      int index = 0;
      while (index < this.R.r())
      {
        (clone as FkQ).R.C(this.R.w(index));
        ++index;
      }
      (clone as FkQ).V.m(this.V.i());
      (clone as FkQ).G = this.G;
      (clone as FkQ).n.T.m(this.n.T.i());
      (clone as FkQ).n.B.m(this.n.B.i());
      (clone as FkQ).n.x.m(this.n.x.i());
      (clone as FkQ).n.L.m(this.n.L.i());
      (clone as FkQ).n.d.m(this.n.d.i());
      (clone as FkQ).n.u.m(this.n.u.i());
      (clone as FkQ).n.iva.m(this.n.iva.i());
      (clone as FkQ).n.J.m(this.n.J.i());
      (clone as FkQ).n.A.m(this.n.A.i());
      (clone as FkQ).n.F = this.n.F;
      return clone;
    }
  }
}
