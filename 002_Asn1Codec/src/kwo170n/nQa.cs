/*
 * Holds one registry record: a generated id R, the owner kept in W, the values v and n read from
 * the owner once at construction, the value t, a mutable flag K and a counter o.
 */
using System.Runtime.InteropServices;

namespace kwo170n
{
  internal class nQa
  {
    [StructLayout(LayoutKind.Auto)]
    internal struct x
    {
      internal ML djv;
    }

    public readonly string R;
    public readonly string v;
    public readonly string n;
    public readonly EHa t;
    public bool K;
    public long o;

    private nYM.R W;

    public nQa(nLX ls, EHa aj)
      : this(ls, nQa.NewId(), aj, false, 0L)
    {
    }

    private nQa(nLX ls, string id, EHa aj, bool flag, long amount)
    {
      nLO owner = ls;
      this.W.w = (nLX)(object)owner;
      this.R = id;
      this.t = aj;
      this.K = flag;
      this.o = amount;
      this.v = this.W.w.r().mX();
      this.n = this.W.w.tY().C();
    }

    private static string NewId()
    {
      string t = EHO.t(1007, 950).ToString();
      return t;
    }

    public nLO y()
    {
      object object1;
      object1 = (object)this.W.w;

      return (nLO) object1;
    }

    public nQa P()
    {
      // The copy keeps the same id R and the current K and o, but it is a separate object, so
      // later edits to one don't reach the other.
      object copy = (object) new nQa(this.W.w, this.R, this.t, this.K, this.o);
      return copy as nQa;
    }
  }
}
