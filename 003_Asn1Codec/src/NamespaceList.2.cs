using System;
using System.Text;
using System.Collections;

namespace Asn1Codec
{
  /// <summary>Class that represents an array.</summary>
  internal class NamespaceList : ArrayList
  {
    public NamespaceList()
       : base() { }

    public NamespaceList(ICollection a)
       : base(a) { }

    public NamespaceList(Int32 a)
       : base(a) { }

    internal Int32 ItemCount()
    {
      return this.Count;
    }

    internal void TruncateTo(Int32 a)
    {
      if (a < this.Count)
      {
        this.RemoveRange(a, this.Count - a);
      }
      else
      {
        while (a > this.Count)
          this.Add(null);
      }
    }

    internal virtual void InsertItem(Object a, Int32 d)
    {
      this.Insert(d, a);
    }

    internal virtual void AddItem(Object a)
    {
      this.Add(a);
    }

    internal new virtual void AddRange(ICollection a)
    {
      base.AddRange(a);
    }

    internal virtual void InsertAt(Int32 a, Object d)
    {
      this.InsertItem(d, a);
    }

    internal virtual void SetItem(Object a, Int32 d)
    {
      this[d] = a;
    }

    internal Object GetLast()
    {
      if (this.Count == 0)
        throw new Exception();
      return this[Count - 1];
    }

    internal Boolean IsEmpty()
    {
      return this.Count == 0;
    }

    internal Object GetItem(Int32 a)
    {
      return this[a];
    }

    internal Object GetItemAt(Int32 a)
    {
      return this[a];
    }

    internal virtual Boolean RemoveItem(Object a)
    {
      Int32 d = this.IndexOf(a);
      Boolean b = d != -1;
      if (b)
        this.RemoveAt(this.IndexOf(a));
      return b;
    }

    internal virtual void RemoveAtIndex(Int32 a)
    {
      this.RemoveAt(a);
    }

    public override String ToString()
    {
      StringBuilder a = new StringBuilder();
      a.Append('[');
      for (Int32 d = 0; d < this.Count; ++d)
      {
        if (d > 0)
          a.Append(", ");
        a.Append(Convert.ToString(this[d]));
      }
      a.Append(']');
      return a.ToString();
    }

    public override Object Clone()
    {
      return new NamespaceList((ICollection)this);
    }
  }
}
