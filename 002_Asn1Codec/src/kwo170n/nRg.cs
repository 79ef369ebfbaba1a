#nullable disable
using System;

namespace kwo170n
{
  /// <summary>
  /// This is the mirorel:try keyword. Child keywords run in order, a failure is offered to each catch
  /// block in turn, and the optional finally block always runs.
  /// </summary>
  internal sealed class nRg : uH, Zk
  {
    private p catchBlocks;
    private uv.x state;

    public nRg(vj element)
    {
      this.state = new uv.x();
      this.state.y = (nkO) null;
      this.state.cpl = element;
      this.catchBlocks = new p();
      // A try element takes no attributes, and any attribute is an error.
      if (element.B != null && element.B.R() > 0)
        throw new uQ("mirorel:try", "mirorel:try should not have any attributes.", this.state.cpl);
    }

    public void Is(nnH context)
    {
      context.T();
      context.yh(this.state.cpl.bfc);
      try
      {
        a childEnumerator = (a) ((p) (object) this.state.cpl.ab()).GetItemIterator();
        while (childEnumerator.l())
        {
          uH child = (uH) ((vj) childEnumerator.A()).t;
          child?.Is(context);
        }
      }
      catch (ua ex)
      {
        this.RunCatchBlocks(ex, context);
      }
      catch (Exception ex)
      {
        // Any exception that is not a ua is wrapped as a ua with code "system", so catch blocks
        // see one error type.
        this.RunCatchBlocks(new ua("system", vk.L(ex)), context);
      }
      finally
      {
        this.state.y?.Is(context);
      }
    }

    private void RunCatchBlocks(ua exception, nnH context)
    {
      bool flag = false;
      // Catch blocks are tried in the order they were added. The first one that reports it handled
      // the error stops the search.
      for (int index = 0; index < this.catchBlocks.R(); ++index)
      {
        ZR catchBlock = (ZR) this.catchBlocks.e(index);
        catchBlock.a(exception);
        catchBlock.Is(context);
        flag = catchBlock.r();
        if (flag)
          break;
      }
      // When no block handled the error, it is rethrown. The finally block still runs, because it
      // is called from Is.
      if (!flag)
        throw exception;
    }

    public void IV(vj child)
    {
      switch (child.t)
      {
        case ZR _:
          // Catch and finally children are passed to FR on the element, so the try body does not
          // run them as ordinary children.
          this.state.cpl.FR(child);
          this.catchBlocks.l(child.t);
          break;
        case nkO _:
          // Only one finally block is allowed. A second one raises an error.
          if (this.state.y != null)
            throw new uQ("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", this.state.cpl);
          this.state.y = (nkO) child.t;
          this.state.cpl.FR(child);
          break;
      }
    }

    public void Ih(Cp writer)
    {
      switch (writer)
      {
        case CT _:
          this.WriteJava((CT) writer);
          break;
        default:
          writer.SR("mirorel:try");
          break;
      }
    }

    private void WriteJava(CT writer)
    {
      writer.D("mirorel:try").w();
      writer.S("try {").w().a();
      a childEnumerator = (a) ((p) (object) this.state.cpl.ab()).GetItemIterator();
      while (childEnumerator.l())
      {
        uH child = (uH) ((vj) childEnumerator.A()).t;
        child?.Ih(writer);
      }
      writer.B().S("} catch(Exception ex) {").w().a();
      // The names generated for exr and caughtEx are released again after the catch section, so
      // nested try blocks can reuse them.
      string exceptionVariable = writer.N("exr");
      writer.S("MIRORELException " + exceptionVariable + " = null").O();
      writer.S("if (ex instanceof MIRORELException) " + exceptionVariable + " = (MIRORELException) ex").O();
      writer.S("else " + exceptionVariable + " = new MIRORELException(\"system\",CoreException.getExceptionMessage(ex))").O().w();
      writer.S("boolean ").S(writer.N("caughtEx")).S(" = false").O();
      if (this.catchBlocks.R() > 0)
      {
        for (int n = 0; n < this.catchBlocks.R(); ++n)
          ((ZR) this.catchBlocks.e(n)).Ih(writer);
      }
      writer.S("if(!").S(writer.y("caughtEx")).S(") throw ").S(writer.y("exr")).O();
      ((Cp) writer).L("caughtEx");
      ((Cp) writer).L("exr");
      writer.B().S("} finally {").w().a();
      this.state.y?.Ih(writer);
      writer.B().S("}").w();
    }

    internal static long b(ref DateTime time, int key1, short key2)
    {
      return time.ToFileTimeUtc();
    }
  }
}
