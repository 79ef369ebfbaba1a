/*
 * Generic base collection that keeps items in list dex plus a name-to-index map dey, which m
 * builds lazily from each item's name tj. Name lookups rebuild dey when it is null. Sorting,
 * filtering, removal and the collection-merging adds reset it because positions or contents
 * change. T filters items by match type, and subclasses supply the ordering eo and the names tj.
 */
using System;
using System.Collections;

namespace kwo170n {
  public abstract partial class npT<npj> {
    /// <summary>
    /// Match types for T: 1 to 5 are handled inline, while 0 and any other value go to o, which
    /// accepts every item unless overridden.
    /// </summary>
    public const int F = 0;
    public const int g = 1;
    public const int H = 2;
    public const int dev = 3;
    public const int dew = 4;
    public const int r = 5;
    private nn<string, int> dey;

    protected internal npT(npj[] b) {
      this.dex = new ng<npj>();
      foreach (npj item in b)
        this.dex.Add(item);
    }

    protected internal npT(npj b) {
      this.dex = new ng<npj>();
      this.dex.Add(b);
    }

    public int y() {
      return this.dex.h();
    }

    public void P() {
      this.dex.O(new Comparison<npj>(this.eo));
      this.a();
    }

    public void C(int b, string c) {
      this.T(b, c, (string)null);
    }

    /// <summary>
    /// A null c compares as empty. With e given, keys come from ed, which returns null in this
    /// class, so every item is dropped unless a subclass overrides ed.
    /// </summary>
    public void T(int b, string c, string e) {
      if (c == null)
        c = "";
      string str1 = Http2ConnectionState.T<string>(c, 93, 'z');
      object f = (object)new ng<npj>();
      object q = (object)this.dex.x();
      try {
        while ((q as nS<npj>).MoveNext()) {
          npj item = (q as nS<npj>).i;
          object t = e == null ? this.tj(item) : this.ed(item, e);
          if ((string)t != null) {
            string str2 = StringTools.Kb((string)t);
            bool flag;
            switch (b) {
              case 1:
                flag = Ek.p(str2, str1);
                break;
              case 2:
                flag = Fwa.K<string, string>(str2, str1, 'ɤ', 551);
                break;
              case 3:
                // Type 3 compares against the raw key; the other types use the value from StringTools.Kb.
                flag = FRC.F<string, string>((string)t, str1, 759, 717);
                break;
              case 4:
                flag = FRH.f<string, string>(str2, str1, 521, 'ɖ');
                break;
              case 5:
                flag = StringTools.Qg(str1, str2);
                break;
              default:
                flag = this.o(item, b, str1, e);
                break;
            }
            if (flag)
              (f as ng<npj>).Add(item);
          }
        }
      }
      finally {
        if ((q as nS<npj>) != null)
          ((System.IDisposable)(nS<npj>)q).Dispose();
      }
      // The filtered list replaces dex, so removed items are gone for good, and the stale map is
      // dropped.
      this.dex = f as ng<npj>;
      this.a();
    }

    public void m(npT<npj> b) {
      this.Q(b, (string)null);
    }

    /// <summary>
    /// With c given, only this collection's own item named c is appended, nothing is appended when
    /// v(c) fails, and b is ignored; without c, all of b's items are appended.
    /// </summary>
    public void Q(npT<npj> b, string c) {
      if (c != null) {
        if (!this.v(c))
          return;
        this.dex.Add(this.X(c));
        this.dey = (nn<string, int>)null;
      }
      else {
        this.dex.N(b.dex);
        this.dey = (nn<string, int>)null;
      }
    }

    /// <summary>
    /// Appends this collection's own item at index c; b is not read, and an out-of-range c reaches
    /// tG, which throws by default.
    /// </summary>
    public void N(npT<npj> b, int c) {
      this.dex.Add(this.P(c));
      this.dey = (nn<string, int>)null;
    }

    public void N(npj b) {
      this.dex.Add(b);
    }

    public void u(npj b) {
      this.dex.Remove(b);
      this.a();
    }

    public virtual string eq(int b, string c) {
      throw new ua("ColumnCollection", "Not Implemented.");
    }

    public virtual string eq(string b, string c) {
      throw new ua("ColumnCollection", "Not Implemented.");
    }

    public virtual string[] eG(int b, string c) {
      throw new ua("ColumnCollection", "Not Implemented.");
    }

    public virtual string[] tq(string b) {
      throw new ua("ColumnCollection", "Not Implemented.");
    }

    public abstract int eo(npj p0, npj p1);
    protected internal abstract string tj(npj p0);

    /// <summary>
    /// Any exception while building or searching dey yields false instead of propagating.
    /// </summary>
    public bool v(string b) {
      try {
        this.m();
        return OrdinalKeyList.b<object, System.Collections.Hashtable>(this.dey, b == null ? "" : ResultColumn.F<string>(b, 199, 'ú'), 79, 'K');
      }
      catch (Exception ex) {
        return false;
      }
    }

    public void a() {
      this.dey = (nn<string, int>)null;
    }

    /// <summary>
    /// An unknown name calls td, which throws by default; -1 comes back only when an override
    /// returns.
    /// </summary>
    public int Q(string b) {
      this.m();
      object obj = b == null ? (object)"" : (object)ResultColumn.F<string>(b, 856, 'ͥ');
      if (OrdinalKeyList.b<object, System.Collections.Hashtable>(this.dey, obj as string, 425, 'ƭ'))
        return this.dey.e(obj as string);
      this.td(b);
      return -1;
    }

    /// <summary>
    /// True when dex is null or holds no items.
    /// </summary>
    public bool L() {
      if (this.dex != null)
        return this.dex.h() <= 0;
      return true;
    }

    /// <summary>
    /// Valid indexes run from 0 to count minus 1. Outside that tG is called, and the default value
    /// is returned only if an override returns.
    /// </summary>
    public npj P(int b) {
      if (b > -1 && b < this.dex.h())
        return this.dex.Get(b);
      this.tG(b);
      return default (npj);
    }

    internal ng<npj> C() {
      return this.dex as ng<npj>;
    }

    protected internal virtual void tG(int b) {
      throw new ua("Collection", StringConcatProxy.K<object, object, object>("The index '", (object)b, "' is out of range.", 'ͫ', 827));
    }

    protected internal virtual void td(string b) {
      throw new ua("Collection", RvB.J<string, string, string>("The key '", b, "' can't be found in the collection", 'ų', 325));
    }

    protected internal virtual string ed(npj b, string c) {
      return (string)null;
    }

    /// <summary>
    /// Same lookup as Q(string), but returns the item itself.
    /// </summary>
    protected internal npj X(string b) {
      this.m();
      object obj1 = b == null ? (object)"" : (object)ResultColumn.F<string>(b, 640, 'ʽ');
      if (OrdinalKeyList.b<object, System.Collections.Hashtable>(this.dey, obj1 as string, 906, 'Ύ')) {
        int index = this.dey.e((string)obj1);
        return this.dex.Get(index);
      }
      this.td(b);
      return default (npj);
    }

    /// <summary>
    /// Null sorts first: (null, x) gives -1, (x, null) gives 1, and (null, null) gives 0.
    /// </summary>
    protected internal int i(string b, string c) {
      if (b == null)
        return c == null ? 0 : -1;
      if (c == null)
        return 1;
      return HY.f<string, string>(Http2ConnectionState.T<string>(b, 214, 'ñ'), Http2ConnectionState.T<string>(c, 303, 'Ĉ'), 589, 'ɷ');
    }

    protected internal virtual bool o(npj b, int c, string e, string f) {
      return true;
    }

    /// <summary>
    /// The counter advances for every item, so items with empty names keep their position but get
    /// no map entry; for names x, empty and z, the entries hold indexes 0 and 2.
    /// </summary>
    private void m() {
      if (this.dey != null)
        return;
      this.dey = new nn<string, int>();
      int num = -1;
      object obj = (object)this.dex.x();
      try {
        while ((obj as nS<npj>).MoveNext()) {
          npj item = (obj as nS<npj>).i;
          ++num;
          object t = this.tj(item);
          if (!StringTools.jd(t as string)) {
            object t1 = ResultColumn.F<string>(t as string, 705, '˼');
            this.dey.t(t1 as string, num);
          }
        }
      }
      finally {
        if ((obj as nS<npj>) != null)
          ((System.IDisposable)(nS<npj>)obj).Dispose();
      }
    }
  }
}
