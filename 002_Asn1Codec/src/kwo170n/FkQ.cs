/*
 * Holds the fields of one EncryptedKey or EncryptedData element, with G telling which of the two
 * it is. i() fills the fields from element XML through RYQ path queries. P() and u() write the
 * element back out around its cipher value, and L() joins them with the stored cipher value e in
 * between. Fe() clears the fields, and Clone() copies each string into fresh buffers.
 */
using System;

namespace kwo170n
{
  /// <summary>
  /// This class contains information about an EncryptedKey or EncryptedData element.
  /// </summary>
  internal sealed class FkQ : FkS, ICloneable
  {
    /// <summary>
    /// True for EncryptedKey and false for EncryptedData; it picks the tag name and which child
    /// fields are read and written.
    /// </summary>
    public bool G;
    /// <summary>
    /// Id attribute.
    /// </summary>
    public GrowableByteBuffer l;
    /// <summary>
    /// DigestMethod Algorithm, read only for keys.
    /// </summary>
    public GrowableByteBuffer p;
    /// <summary>
    /// EncryptionMethod Algorithm.
    /// </summary>
    public GrowableByteBuffer Y;
    /// <summary>
    /// Type attribute.
    /// </summary>
    public GrowableByteBuffer d;
    public Fka n;
    /// <summary>
    /// CipherValue text, written unchanged by L().
    /// </summary>
    public GrowableByteBuffer e;
    /// <summary>
    /// MimeType attribute, read and written only for EncryptedData.
    /// </summary>
    public GrowableByteBuffer o;
    /// <summary>
    /// MGF Algorithm, read only for keys.
    /// </summary>
    public GrowableByteBuffer x;
    /// <summary>
    /// OAEPparams element text, read only for keys.
    /// </summary>
    public GrowableByteBuffer b;
    /// <summary>
    /// DataReference URIs of a key, stored without the leading '#'.
    /// </summary>
    public Fpv R;
    public GrowableByteBuffer V;

    public FkQ()
    {
      l = new GrowableByteBuffer();
      this.p = new GrowableByteBuffer();
      this.Y = new GrowableByteBuffer();
      this.d = new GrowableByteBuffer();
      this.n = new Fka();
      this.e = new GrowableByteBuffer();
      this.o = new GrowableByteBuffer();
      this.x = new GrowableByteBuffer();
      this.b = new GrowableByteBuffer();
      this.R = new Fpv();
      this.V = new GrowableByteBuffer();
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
      object prefix = new GrowableByteBuffer();
      if (isKey)
        (prefix as GrowableByteBuffer).m("/EncryptedKey{0}");
      else
        (prefix as GrowableByteBuffer).m("/EncryptedData{0}");
      object reader = new RYQ(null, new object());
      (reader as RYQ).DK(true);
      ((RYQ) reader).DD(xml);
      // N reads the named attribute at the path into the buffer. The prefix is formatted with a
      // suffix, so wD(prefix, "/EncryptionMethod") on a key yields
      // "/EncryptedKey/EncryptionMethod".
      N(reader as RYQ, wD((prefix as GrowableByteBuffer).i(), ""), "Id", this.l);
      N(reader as RYQ, wD((prefix as GrowableByteBuffer).i(), ""), "Type", this.d);
      if (!isKey)
        N(reader as RYQ, wD((prefix as GrowableByteBuffer).i(), ""), "MimeType", this.o);
      N(reader as RYQ, wD((prefix as GrowableByteBuffer).i(), "/EncryptionMethod"), "Algorithm", this.Y);
      if (isKey)
      {
        N(reader as RYQ, wD((prefix as GrowableByteBuffer).i(), "/EncryptionMethod/DigestMethod"), "Algorithm", this.p);
        N(reader as RYQ, wD((prefix as GrowableByteBuffer).i(), "/EncryptionMethod/MGF"), "Algorithm", this.x);
        m(reader as RYQ, wD((prefix as GrowableByteBuffer).i(), "/EncryptionMethod/OAEPparams"), this.b);
      }
      // Key information under the element root is filled into n by Fka.v.
      this.n.v(null, (RYQ) reader, xml, wD((prefix as GrowableByteBuffer).i(), ""), null, false);
      m(reader as RYQ, wD((prefix as GrowableByteBuffer).i(), "/CipherData/CipherValue"), this.e);
      // The reference list is read only when at least one DataReference exists. Its children are
      // addressed with 1-based indexes, so a child count of 2 queries [1] and [2].
      if (isKey && ((RYQ) reader).Xy("/EncryptedKey/ReferenceList/DataReference"))
      {
        (reader as RYQ).XX("/EncryptedKey/ReferenceList");
        int count = (reader as RYQ).pX();
        int index = 0;
        while (index < count)
        {
          object uri = new GrowableByteBuffer();
          N((reader as RYQ), wb("/EncryptedKey/ReferenceList/[{0}]", index + 1), "URI", (uri as GrowableByteBuffer));
          if ((uri as GrowableByteBuffer).O() > 0)
          {
            // For example, "#d1" is stored as "d1"; a URI with no content is skipped.
            if ((uri as GrowableByteBuffer).Sp(0) == '#')
              (uri as GrowableByteBuffer).Sk(1);
            this.R.C((uri as GrowableByteBuffer).i());
          }
          ++index;
        }
      }
    }

    /// <summary>
    /// Writes the start of the element, up to the cipher value.
    /// </summary>
    public void P(GrowableByteBuffer s)
    {
      object tag = new GrowableByteBuffer();
      if (this.G)
        (tag as GrowableByteBuffer).m("EncryptedKey");
      else
        (tag as GrowableByteBuffer).m("EncryptedData");
      object id = (object) new GrowableByteBuffer();
      if (this.l.O() > 0)
        (id as GrowableByteBuffer).m(wD("Id=\"{0}\" ", this.l.i()));
      object type = (object) new GrowableByteBuffer();
      if (this.d.O() > 0)
        (type as GrowableByteBuffer).m(wD("Type=\"{0}\"", this.d.i()));
      // With G false, Id "d1" and no Type, this yields "<EncryptedData Id="d1" " followed by the
      // xmlenc namespace declaration and " >". The Id text carries its own trailing space.
      s.S(this.v("<{0} {1}", (tag as GrowableByteBuffer).i(), (id as GrowableByteBuffer).i()));
      if ((type as GrowableByteBuffer).O() == 0)
        s.S(wD("xmlns='{0}'", "http://www.w3.org/2001/04/xmlenc#"));
      else
        s.S(this.v("xmlns='{0}' {1}", "http://www.w3.org/2001/04/xmlenc#", (type as GrowableByteBuffer).i()));
      if (!this.G && this.o.O() > 0)
        s.S(wD(" MimeType=\"{0}\"", this.o.i()));
      s.S(" >");
      if (this.Y.O() > 0)
      {
        if (this.G)
        {
          object algorithm = (object) new GrowableByteBuffer();
          (algorithm as GrowableByteBuffer).m(this.Y.i());
          // For some DigestMethod and MGF settings, an algorithm that matches cb is written out as
          // cV instead.
          if (FkS.wi(((GrowableByteBuffer) algorithm).i(), cb))
          {
            if (FkS.wi(this.p.i(), FkS.Z) || FkS.wi(this.p.i(), ""))
              ((GrowableByteBuffer) algorithm).m(cV);
            if (this.x.O() > 0 && !FkS.wi(this.x.i(), ""))
              (algorithm as GrowableByteBuffer).m(cV);
          }
          s.S(wD("<EncryptionMethod Algorithm=\"{0}\">", (algorithm as GrowableByteBuffer).i()));
          // A DigestMethod child is written only when one is set and it does not match Hc.
          if (this.p.O() > 0 && !FkS.wi(this.p.i(), Hc))
            s.S(this.v("<ds:DigestMethod xmlns:ds=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2000/09/xmldsig#", this.p.i()));
          if (this.x.O() > 0 && !FkS.wi(this.x.i(), ""))
          {
            object mgf = (object) new GrowableByteBuffer();
            (mgf as GrowableByteBuffer).m(this.v("<xenc11:MGF xmlns:xenc11=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2009/xmlenc11#", this.x.i()));
            s.S((mgf as GrowableByteBuffer).i());
          }
          if (this.b.O() > 0)
            s.S(wD("<OAEPparams>{0}</OAEPparams>", this.b.i()));
          s.S("</EncryptionMethod>");
        }
        else
          s.S(wD("<EncryptionMethod Algorithm='{0}'/>", this.Y.i()));
      }
      object keyInfo = (object) new GrowableByteBuffer();
      this.n.K(keyInfo as GrowableByteBuffer, true);
      s.S(((GrowableByteBuffer) keyInfo).i());
      // Output stops right after the opening CipherValue tag, so that the caller or L() can insert
      // the cipher text before u() closes it.
      s.S("<CipherData><CipherValue>");
    }

    /// <summary>
    /// Write footer tag after performing encryption.
    /// </summary>
    public void u(GrowableByteBuffer s)
    {
      object tag = (object) new GrowableByteBuffer();
      if (this.G)
        (tag as GrowableByteBuffer).m("EncryptedKey");
      else
        (tag as GrowableByteBuffer).m("EncryptedData");
      s.S("</CipherValue></CipherData>");
      // The ReferenceList is written only for keys that have references, and the '#' removed by
      // i() is put back on each URI.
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
      s.S(wD("</{0}>", (tag as GrowableByteBuffer).i()));
    }

    /// <summary>
    /// Writes the whole element, including the cipher value, into the given buffer.
    /// </summary>
    public void L(GrowableByteBuffer s)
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
      // Every field is copied as string content into the new instance's own buffers. R is rebuilt
      // entry by entry, and n is rebuilt from its named fields.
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
