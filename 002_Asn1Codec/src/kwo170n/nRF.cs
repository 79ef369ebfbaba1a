#nullable disable
using System.Diagnostics;

namespace kwo170n
{
  /// <summary>
  /// This is the mirorel:throw keyword. It raises a script error built from code, desc/mes and details.
  /// </summary>
  internal sealed class nRF : uH
  {
    private vj node;
    private EFv.adj attributes = new EFv.adj();

    public nRF(vj element)
    {
      this.node = element;
      a attributesEnumerator = (a) this.node.B.GetItemIterator();
      while (attributesEnumerator.l())
      {
        vH current = (vH) attributesEnumerator.A();
        string name = current.K();
        string value = current.C();
        // The names desc and mes both set the same message, so the last one given wins.
        if (name == "code")
          this.attributes.x = new nkH(value, this.node);
        else if (name == "desc" || name == "mes")
          this.attributes.k = new nkH(value, this.node);
        else if (name == "details")
          this.attributes.y = new nkH(value, this.node);
        else
          throw new uQ("mirorel:throw", "Unknown attribute " + name + ".", this.node);
      }
      // Only code is required. A missing message or details defaults to an empty string, so
      // evaluating them later never meets null.
      if (this.attributes.x == null)
        throw new uQ("mirorel:throw", "Attribute code must be specified.", this.node);
      if (this.attributes.k == null)
        this.attributes.k = new nkH("", this.node);
      if (this.attributes.y == null)
        this.attributes.y = new nkH("", this.node);
    }

    public void Is(nnH context)
    {
      context.T();
      context.yh(this.node.bfc);
      nRF.a(this, context);
    }

    public static void a(nRF keyword, nnH context)
    {
      // Each attribute is evaluated against the current context when the error is thrown, not when
      // it is parsed.
      uQ exception = new uQ(keyword.attributes.x.v(context), keyword.attributes.k.v(context), keyword.node);
      exception.S(keyword.attributes.y.v(context));
      throw exception;
    }

    /// <summary>
    /// This overload creates no node and fills no defaults. Attributes that are not passed stay
    /// null.
    /// </summary>
    public nRF(string code, string mes, string details)
    {
      if (code != null)
        this.attributes.x = new nkH(code, (vj) null);
      if (mes != null)
        this.attributes.k = new nkH(mes, (vj) null);
      if (details == null)
        return;
      this.attributes.y = new nkH(details, (vj) null);
    }

    public void Ih(Cp writer)
    {
      if (writer is CT)
        this.WriteJava((CT) writer);
      else
        writer.SR("mirorel:throw");
    }

    private void WriteJava(CT writer)
    {
      // When a source node exists, the Java output first records it, then emits the Exec call.
      if (this.node != null)
        writer.v(this.node).w();
      writer.S("MIRORELThrowKeyWord.Exec(");
      writer.L("MIRORELThrowKeyWord", new object[] { (object) this.attributes.x, (object) this.attributes.k, (object) this.attributes.y }).S(", ");
      writer.N().S(")").O();
    }

    internal static StackFrame l<T0>(T0 trace, int index, short key1, int key2) where T0 : StackTrace
    {
      return trace.GetFrame(index);
    }
  }
}
