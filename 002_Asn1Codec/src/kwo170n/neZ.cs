/*
 * Implements the set keyword. It writes a value to an attribute of a context item, sets a
 * namespace on that item, or copies another item into it. Settings come either from the node's
 * item, attr, value, ns and copyfrom attributes or from the string constructor. Init then requires
 * an item or an attr and forbids combining a copy with an attr. At run time S does the work and YF
 * derives the value, while Ih and D emit matching code through a CT writer. Subclasses change the
 * tag name through Yh and the value through YF.
 */
using System;

namespace kwo170n {
internal class nEZ : uH {
  private nkH sourceItem;
  private nkH itemName;
  protected internal vj R;
  protected internal string cwa;

  private FHu.a parts;

  public nEZ(vj node) {
    R = node;

    string item = null;
    string attr = null;
    string value = null;
    string ns = null;
    string copyFrom = null;

    for (a attributes = (a)R.B.GetItemIterator(); attributes.l(); ) {
      vH attribute = (vH)attributes.A();
      string name = (string)attribute.K();
      string text = (string)attribute.C();

      if (StringEqualsProxy.Q<string, string>(name, "item", 773, 831)) {
        item = text;
        continue;
      }

      if (StringEqualsProxy.Q<string, string>(name, "attr", 693, 655)) {
        attr = text;
        continue;
      }

      if (StringEqualsProxy.Q<string, string>(name, "value", 865, 859)) {
        value = text;
        continue;
      }

      if (StringEqualsProxy.Q<string, string>(name, "ns", 928, 922)) {
        ns = text;
        continue;
      }

      if (StringEqualsProxy.Q<string, string>(name, "copyfrom", 945, 907)) {
        copyFrom = text;
        continue;
      }

      // Yh is virtual, so the error names the subclass's tag.
      throw new uQ(Yh(), RvB.J<string, string, string>("Unknown attribute \"", name, "\".", 'ǯ', 473), R);
    }

    Init(item, attr, value, ns, copyFrom);
  }

  public nEZ(string item, string attr, string value, string ns, string copyFrom) {
    Init(item, attr, value, ns, copyFrom);
  }

  /// <summary>
  /// When called from the string constructor, R is still null, so every nkH expression is built
  /// without a node.
  /// </summary>
  private void Init(string item, string attr, string value, string ns, string copyFrom) {
    if (item != null) {
      itemName = new nkH(item, R);
    }

    if (attr != null) {
      this.parts.r = new nkH(attr, R);
    }

    if (value != null) {
      cwa = value;
    }

    if (ns != null) {
      this.parts.C = new nkH(ns, R);
    }

    if (copyFrom != null) {
      sourceItem = new nkH(copyFrom, R);
    }

    if (this.parts.r == null && itemName == null) {
      throw new uQ(Yh(),
       "The 'attr' or the 'item' parameter  must be specified.", R);
    }

    if (sourceItem != null && this.parts.r != null) {
      throw new uQ(Yh(), "You cannot copy an item into an attribute.", R);
    }
  }

  public void Is(nnH context) {
    context.T();
    context.yh(R.bfc);

    S(this, context);
  }

  public static void S(nEZ setter, nnH context) {
    IFeedElement item;

    if (setter.itemName != null) {
      item = context.yy(setter.itemName.v(context)) as IFeedElement;
    } else {
      // Without an item name the target is context.bm(). That same item also receives the
      // namespace and the copy.
      item = context.bm() as IFeedElement;
    }

    string attr = null;
    if (setter.parts.r != null) {
      attr = setter.parts.r.v(context);
    }

    if (attr != null) {
      string value = setter.YF(context);
      int dot = StringIndexOfProxy.V<string>(attr, '.', '͇', 778);

      // An item can be named only once. For example, item="a" with attr="b.c" throws, while
      // attr="b.c" alone sets c on item b.
      if (setter.itemName != null && dot != -1) {
        string[] message = new string[] {
          "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is ",
          setter.itemName.v(context),
          " and attr parameter specified is ",
          attr, "."};
        throw new uQ(setter.Yh(), EkR.f(message, 'ʕ', 691), setter.R);
      }

      if (dot != -1) {
        IFeedElement target = context.yy(Ek.M(attr, 0, dot)) as IFeedElement;
        target.xo(Ek.n(attr, dot + 1), value);
      }
      else {
        item.xo(attr, value);
      }
    }

    if (setter.parts.C != null) {
      CX ns = new CX(setter.parts.C.v(context));
      item.xG(ns.e, ns.j);
    }

    // The source is found through context.yx, not the yy used for the target. A missing source
    // throws; otherwise xY is called with true.
    if (setter.sourceItem != null) {
      IFeedElement source = context.yx(setter.sourceItem.v(context)) as IFeedElement;

      if (source == null) {
        throw new uQ(setter.Yh(),
          RvB.J<string, string, string>("The item ", setter.sourceItem.v(context), " does not exist.", 'ȍ', 571), setter.R);
      }
      item.xY(source, true);
    }
  }

  protected internal virtual string Yh() {
    return "mirorel:set";
  }

  protected internal virtual string YF(nnH context) {
    string result = "";

    // With no literal value, the children run while the context's output is swapped for a fresh Ev
    // buffer, and the buffered bytes become the value. The finally block restores the previous
    // output even if a child throws.
    if (cwa == null && R != null) {
      Eg previous = null;
      try {
        Ev buffer = new Ev();
        previous = context.bC();

        context.ye(buffer);

        p children = (p)R.ab();

        for (a items = (a)children.GetItemIterator(); items.l(); ) {
          uH child = (uH)((vj)items.A()).t;

          if (child != null) {
            child.Is(context);
          }
        }

        result = Su.ho(buffer.f());
      } finally {
        context.ye(previous);
      }
    } else if (cwa != null) {
      // A literal value is evaluated as an nkH expression against the context on every call.
      result = new nkH(cwa, R).v(context);
    }

    return result;
  }

  public virtual void Ih(Cp writer) {
    CT codeWriter = writer as CT;
    if (codeWriter != null) {
      D(codeWriter, "MIRORELSetKeyWord");
    } else {
      writer.SR("mirorel:set");
    }
  }

  protected internal void D(CT writer, string keyword) {
    if (R != null) {
      writer.v(R).w();
    }

    // The emitted code follows the same path as YF. It swaps in a memory stream, emits the
    // children, turns the bytes into streamVal, and passes streamVal to the setc keyword's Exec.
    // The original stream is restored in a finally block.
    if (cwa == null && R != null) {
      string streamVar = writer.N("");

      writer.S(RvB.J<string, string, string>("OutputStream ", streamVar, " = null", 'ĝ', 299)).O();

      writer.S("try {").w().a();

      writer.S("ByteArrayOutputStream memStream = new ByteArrayOutputStream()").O();

      writer.S(TwoPartConcatProxy.B<string, string>(streamVar, " = ", 'ă', 275));

      writer.N().S(".getTemplateStream()").O();
      writer.N().S(".setTemplateStream(memStream)").O();

      p children = (p)R.ab();

      for (a items = (a)children.GetItemIterator(); items.l(); ) {
        uH child = (uH)((vj)items.A()).t;

        if (child != null) {
          child.Ih(writer);
        }
      }

      CC streamValue = new CC();
      streamValue.t = "streamVal";

      writer.S("String streamVal = Utilities.getString(memStream.toByteArray())").O();

      writer.S("MIRORELSetcKeyWord").S(".Exec(");

      writer.L("MIRORELSetcKeyWord", new object[] { itemName, parts.r, streamValue, parts.C, sourceItem }).S(", ");

      writer.N().S(")").O().B();
      writer.S("} finally {").w().a();
      writer.N().S(RvB.J<string, string, string>(".setTemplateStream(", streamVar, ")", 'ʪ', 668)).O().B();
      writer.S("}").w();
    } else if (cwa != null) {
      writer.S(keyword).S(".Exec(");

      writer.L(keyword, new object[] { itemName, parts.r, cwa, parts.C, sourceItem }).S(", ");

      writer.N().S(")").O();
    }
  }
}
}
