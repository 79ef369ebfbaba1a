#nullable disable
namespace kwo170n
{
  /// <summary>
  /// This is the mirorel:validate keyword. It fails when the named item or attribute is missing or
  /// empty.
  /// </summary>
  internal sealed class nRS : uH
  {
    protected internal vj A;
    protected internal nkH i = (nkH) null;
    protected internal nkH p = (nkH) null;
    protected internal nkH Q = (nkH) null;
    protected internal nkH u = (nkH) null;

    public nRS(vj element)
    {
      this.A = element;
      a attributesEnumerator = (a) this.A.B.GetItemIterator();
      while (attributesEnumerator.l())
      {
        vH current = (vH) attributesEnumerator.A();
        string name = current.K();
        string value = current.C();
        // Attribute names are lowercased, so ITEM and item are treated the same.
        name = name.ToLowerInvariant();
        switch (name)
        {
          case "item":
            this.i = new nkH(value, this.A);
            break;
          case "attr":
            this.p = new nkH(value, this.A);
            break;
          case "code":
            this.Q = new nkH(value, this.A);
            break;
          case "desc":
          case "mes":
            this.u = new nkH(value, this.A);
            break;
          default:
            throw new uQ("mirorel:validate", "Unknown attribute " + name + ".", this.A);
        }
      }
      // At least one of item and attr is required.
      if (this.p == null && this.i == null)
        throw new uQ("mirorel:validate", "Attribute 'item' or 'attr' must be specified for mirorel:validate.", this.A);
    }

    public void Is(nnH context)
    {
      context.T();
      context.yh(this.A.bfc);
      nRS.ec(this, context);
    }

    public static void ec(nRS keyword, nnH context)
    {
      bool flag = true;
      string str1 = "";
      string str2 = "";
      IFeedElement zc = (IFeedElement) null;
      int index;
      if (keyword.i != null)
      {
        str2 = keyword.i.v(context);
        zc = context.ys(str2);
      }
      if (keyword.p != null)
      {
        str1 = keyword.p.v(context);
        index = str1.IndexOf('.');
        // With a dotted attr such as "a.b", the item "a" and the attribute "b" are checked. This
        // overrides any item attribute.
        if (index >= 0)
        {
          str2 = Ek.M(str1, 0, index);
          zc = context.ys(str2);
          str1 = Ek.n(str1, index + 1);
        }
        else if (keyword.i == null)
          zc = context.bA();
      }
      if (flag && zc == null)
        flag = false;
      // When no attribute name is given, only the existence of the item is checked.
      if (flag && !CO.m(str1))
      {
        // The attribute must have at least one value, and its value must not be empty.
        if (zc.O(str1) <= 0)
          flag = false;
        if (flag)
          flag = !CO.m(zc.S(str1));
      }
      if (flag)
        return;
      string V = "mirorel:validate";
      if (keyword.Q != null)
        V = keyword.Q.v(context);
      string str3 = "The ";
      // The default message names the attribute when there is one, otherwise the item, for example
      // "The a setting is required.".
      string str4 = !CO.m(str1) ? str3 + str1 : str3 + str2;
      string str5 = str4 + " setting is required.";
      if (keyword.u != null)
        str5 = keyword.u.v(context);
      throw new uQ(V, str5, keyword.A);
    }

    public nRS(string item, string attr, string code, string mes)
    {
      if (item != null)
        this.i = new nkH(item, (vj) null);
      if (attr != null)
        this.p = new nkH(attr, (vj) null);
      if (code != null)
        this.Q = new nkH(code, (vj) null);
      if (mes == null)
        return;
      this.u = new nkH(mes, (vj) null);
    }

    public void Ih(Cp writer)
    {
      if (writer is CT)
        this.WriteJava((CT) writer);
      else
        writer.SR("mirorel:validate");
    }

    private void WriteJava(CT writer)
    {
      if (this.A != null)
        writer.v(this.A).w();
      writer.S("MIRORELValidateKeyWord.Exec(");
      writer.L("MIRORELValidateKeyWord", new object[] { (object) this.i, (object) this.p, (object) this.Q, (object) this.u }).S(", ");
      writer.N().S(")").O();
    }

    internal sealed class t
    {
      internal nvL f;

      internal t()
      {
      }
    }
  }
}
