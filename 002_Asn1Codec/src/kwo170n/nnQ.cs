/*
 * Wraps a feed element as a script item. Reads pass the name or index through to the element, and
 * most name-based reads and the name listing also receive the D flag. The value writers first
 * throw ZY unless the y flag marks the wrapper editable. A prefix set through r is joined with ":"
 * to unqualified names in eA, f, xz and lU. Values and children can also be copied from another
 * wrapper of the same kind, and ToString renders every value as an HTML table.
 */
namespace kwo170n
{
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class nnQ : IScriptItem
{
  /// <summary>
  /// Null until r sets it; once set, the writers named above prefix any name that has no ':'.
  /// </summary>
  private string keyPrefix;
  private IFeedElement    item;
  /// <summary>
  /// y is checked by the value writers, which throw ZY when it is false; D is handed to the
  /// name-based reads. Both constructors start with D true.
  /// </summary>
  private RYZ.aix flags;

  /// <summary>
  /// Maps each name to its first value; a name whose read throws is skipped instead of failing the
  /// whole map.
  /// </summary>
  public Dictionary<string, string> K
  {
    get
    {
      Dictionary<string, string> values = new Dictionary<string, string>();
      string[] names = this.YY();
      for (int index = 0; index < names.Length; ++index)
      {
        string value;
        try
        {
          // Position 0 means the first value, since xV adds one before calling lY.
          value = this.xV(names[index], 0);
        }
        catch (Exception)
        {
          continue;
        }
        values.Add(names[index], value);
      }
      return values;
    }
  }

  public nnQ(IFeedElement source)
  {
    this.flags = new RYZ.aix();
    this.keyPrefix = (string) null;
    bool editable = false;
    this.flags.y = editable;
    bool flag = true;
    this.flags.D = flag;
    this.item = source;
  }

  /// <summary>
  /// Starts from the same defaults as the other constructor, then sets y from editable.
  /// </summary>
  public nnQ(IFeedElement source, bool editable)
  {
    this.flags = new RYZ.aix();
    this.keyPrefix = (string) null;
    bool flag1 = false;
    this.flags.y = flag1;
    bool flag2 = true;
    this.flags.D = flag2;
    this.item = source;
    bool flag3 = editable;
    this.flags.y = flag3;
  }

  public void f(bool value)
  {
    this.flags.D = value;
  }

  public void eA(string name, string value)
  {
    if (!this.flags.y)
      throw new ZY();
    // A name that already contains ':' counts as qualified and is left alone, e.g. with prefix
    // "dc" the name "title" becomes "dc:title" while "rss:title" is unchanged.
    if (this.keyPrefix != null && name.IndexOf(':') == -1)
      name = this.keyPrefix + ":" + name;
    this.item.xR(name, value);
  }

  public void f(string name, p values)
  {
    if (!this.flags.y)
      throw new ZY();
    if (this.keyPrefix != null && name.IndexOf(":") == -1)
      name = this.keyPrefix + ":" + name;
    this.item.m(name, values);
  }

  public void el(string name, ArrayList values)
  {
    // A null list is ignored. Any other list is used directly if it is already a p and otherwise
    // built into a new p, then written through f with its prefix and edit checks.
    if (values == null)
      return;
    p list = values is p ? (p) values : new p((ICollection) values);
    this.f(name, list);
  }

  /// <summary>
  /// Same as YU with a null name, so the edit check applies here too.
  /// </summary>
  public void u()
  {
    this.YU((string) null);
  }

  public void YU(string name)
  {
    if (!this.flags.y)
      throw new ZY();
    this.item.RW(name);
  }

  public void YW(IScriptItem other)
  {
    if (!this.flags.y)
      throw new ZY();
    // Both sides must be nnQ wrappers, and the XOR rejects copying between an item whose g() is
    // true and one whose g() is false.
    if (!(other is nnQ))
      throw new ua("mirorel:item", "The item specified to copy the values from is not an MelmeTro item.");
    IFeedElement source = ((nnQ) other).L();
    if (source.g() ^ this.Yk())
      throw new ua("mirorel:item", "You can only copy from similar items.");
    if (source.g())
    {
      // For g() items, the table from P and the list from i are set on this element and the
      // source's children are appended. The same child objects then sit in both lists, and the
      // identity check stops a list from being appended to itself.
      this.item.Q(source.P());
      this.item.Z(source.i());
      p targetChildren = (p) this.item.Iz();
      p sourceChildren = (p) source.Iz();
      if ((object) targetChildren != (object) sourceChildren)
      {
        for (int index = 0; index < sourceChildren.R(); ++index)
        {
          IFeedElement child = (IFeedElement) sourceChildren.e(index);
          targetChildren.Add(child);
        }
      }
    }
    else
    {
      this.item.xY(source, true);
    }
  }

  public int Yq(string name)
  {
    return this.item.u(name);
  }

  public string YY(string name)
  {
    return this.item.xk(name, this.flags.D) as string;
  }

  public string xV(string name, int index)
  {
    // Callers pass a zero-based position and lY receives it one-based, so position 0 asks for
    // value 1.
    return this.item.lY(name, this.flags.D, index + 1) as string;
  }

  public string YY(int index)
  {
    return this.item.D(index) as string;
  }

  public string xV(int index, int position)
  {
    return this.item.xk(index, position) as string;
  }

  public int Yk(string name)
  {
    return this.item.xt(name, this.flags.D);
  }

  public int Yk(int index)
  {
    return this.item.L(index);
  }

  public IFeedElement L()
  {
    return this.item;
  }

  public string YR(string name)
  {
    return this.item.Rn(name) as string;
  }

  public bool i()
  {
    return this.flags.y;
  }

  public string[] YY()
  {
    return this.Yt((string) null);
  }

  public string[] Yt(string filter)
  {
    p names = (p) this.item.xp(filter, this.flags.D);
    string[] strArray = new string[names.R()];
    for (int index = 0; index < names.R(); ++index)
      strArray[index] = (string) names.e(index);
    return strArray;
  }

  public void xz(string name, string value)
  {
    if (!this.flags.y)
      throw new ZY();
    if (this.keyPrefix != null && name.IndexOf(':') == -1)
      name = this.keyPrefix + ":" + name;
    this.item.xo(name, value);
  }

  public void lU(string name, string value, int index)
  {
    if (!this.flags.y)
      throw new ZY();
    if (this.keyPrefix != null && name.IndexOf(':') == -1)
      name = this.keyPrefix + ":" + name;
    // For g() items the position goes straight to lk. Otherwise it is encoded in the name as "#"
    // plus the one-based position, e.g. "title" with index 0 is written as "title#1".
    if (this.item.g())
      this.item.lk(name, value, index);
    else
      this.item.xo(name + "#" + (object) (index + 1), value);
  }

  public void xz(int index, string value)
  {
    if (!this.flags.y)
      throw new ZY();
    this.item.xo(index, value);
  }

  public void lU(int index, string value, int position)
  {
    if (!this.flags.y)
      throw new ZY();
    this.item.lk(index, value, position);
  }

  public void r(string prefix)
  {
    // r(null) leaves any earlier prefix in place.
    if (prefix == null)
      return;
    this.keyPrefix = prefix;
  }

  public void X(IFeedElement source)
  {
    this.item = source;
  }

  /// <summary>
  /// Unlike the other name writers, xF applies no key prefix.
  /// </summary>
  public void xF(string name, string value)
  {
    if (!this.flags.y)
      throw new ZY();
    this.item.xG(name, value);
  }

  public void L(bool editable)
  {
    this.flags.y = editable;
  }

  public override string ToString()
  {
    // Labels and values go into the cells as they are. A name with several values gets one row per
    // value, labelled "name#1", "name#2" and so on, while a single value keeps the plain name.
    string html = "<table>";
    string[] names = this.YY();
    for (int index = 0; index < names.Length; ++index)
    {
      // If a read throws, the rows already added for that name are kept and the loop moves on to
      // the next name.
      try
      {
        int count = this.Yk(names[index]);
        for (int position = 0; position < count; ++position)
        {
          string label = names[index];
          if (count > 1)
            label = label + "#" + (position + 1);
          string value = this.xV(names[index], position);
          html = html + "<tr>";
          html = html + "<td>" + label + "</td>";
          html = html + "<td>" + value + "</td>";
          html = html + "</tr>";
        }
      }
      catch (Exception)
      {
      }
    }
    return html + "</table>";
  }

  /// <summary>
  /// Unlike the value writers, this method and the setters Yn and Yo do not check the y flag.
  /// </summary>
  public void Yp(bool value)
  {
    this.item.K(value);
  }

  public bool Yk()
  {
    return this.item.g();
  }

  public Hashtable Yt()
  {
    return (Hashtable) this.item.P();
  }

  public void Yn(Hashtable values)
  {
    // An nk is passed on as it is; any other Hashtable is used to construct a new nk.
    nk table = values is nk ? (nk) values : new nk(values);
    this.item.Q(table);
  }

  public ArrayList YU()
  {
    return (ArrayList) this.item.i();
  }

  public void Yo(ArrayList values)
  {
    // Same rule as el: a p is reused and any other list is built into a new p.
    p list = values is p ? (p) values : new p((ICollection) values);
    this.item.Z(list);
  }
}
}
