#nullable disable
namespace kwo170n
{
  /// <summary>
  /// This is the mirorel:unset keyword. It removes an attribute from an item, or removes a whole item.
  /// </summary>
  internal sealed class nRd : uH
  {
    private nkH itemName;
    private nkH attrName;
    private nkH nsName;
    private vj node;

    public nRd(vj element)
    {
      this.node = element;
      a attributesEnumerator = (a) this.node.B.GetItemIterator();
      while (attributesEnumerator.l())
      {
        vH current = (vH) attributesEnumerator.A();
        string name = current.K();
        string value = current.C();
        if (name == "item")
          this.itemName = new nkH(value, this.node);
        else if (name == "attr")
          this.attrName = new nkH(value, this.node);
        else if (name == "ns")
          this.nsName = new nkH(value, this.node);
        else
          throw new uQ("mirorel:unset", "Unknown attribute \"" + name + "\".", this.node);
      }
    }

    public void Is(nnH context)
    {
      context.T();
      context.yh(this.node.bfc);
      nRd.v(this, context);
    }

    public static void v(nRd keyword, nnH context)
    {
      IFeedElement attrib = (IFeedElement) null;
      string str = (string) null;
      // Without an item name, the default item from bm is used.
      if (keyword.itemName != null)
        attrib = context.ys(keyword.itemName.v(context));
      else
        attrib = context.bm();
      if (keyword.attrName != null)
      {
        str = keyword.attrName.v(context);
        // With a dotted attr such as "input.name", the part before the dot picks the item and the
        // rest is the attribute. This overrides any item attribute.
        int num = str.IndexOf('.');
        if (num != -1)
        {
          attrib = context.ys(Ek.M(str, 0, num));
          str = Ek.n(str, num + 1);
        }
      }
      if (keyword.nsName != null)
      {
        // A namespace value that parses is applied to the selected item, when there is one,
        // before anything is removed.
        switch (new CX(keyword.nsName.v(context)))
        {
          case CX cx when cx.e != null:
            if (attrib != null)
              attrib.xd(cx.e, cx.j);
            break;
          default:
            throw new uQ("mirorel:unset", "Invalid namespace declaration: " + keyword.nsName.v(context), keyword.node);
        }
      }
      if (!(attrib is IFeedElement))
        return;
      // With an attribute name, only that attribute is removed. Otherwise the whole named item is
      // deleted. When neither item nor attr is given, nothing happens.
      if (str is string)
      {
        attrib.RW(str);
      }
      else
      {
        if (keyword.itemName == null)
          return;
        // The exact name "_" cannot be deleted.
        if (keyword.itemName.v(context) == "_")
          throw new uQ("mirorel:unset", "You cannot delete an item whose name start with _ :" + keyword.itemName.v(context), keyword.node);
        context.C(keyword.itemName.v(context));
      }
    }

    public nRd(string item, string attr, string ns)
    {
      if (item != null)
        this.itemName = new nkH(item, (vj) null);
      if (attr != null)
        this.attrName = new nkH(attr, (vj) null);
      if (ns == null)
        return;
      this.nsName = new nkH(ns, (vj) null);
    }

    public void Ih(Cp writer)
    {
      if (writer is CT)
        this.WriteJava((CT) writer);
      else
        writer.SR("mirorel:unset");
    }

    private void WriteJava(CT writer)
    {
      if (this.node != null)
        writer.v(this.node).w();
      writer.S("MIRORELUnsetKeyWord.Exec(");
      writer.L("MIRORELUnsetKeyWord", new object[] { (object) this.itemName, (object) this.attrName, (object) this.nsName }).S(", ");
      writer.N().S(")").O();
    }

    internal static bool f<T0>(T0 text, ref int result, char key1, char key2) where T0 : class
    {
      return int.TryParse((string) (object) text, out result);
    }
  }
}
