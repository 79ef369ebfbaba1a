/*
 * Execution passes a non-empty string from the statement's FC() result to nQY.N, then returns
 * nBB(0); tp does nothing and tl returns its argument.
 */
namespace kwo170n {
  internal sealed class npL : nLX {
    internal static char[] P;

    protected internal override void tp() {
    }

    protected internal IResultCursor tl(IResultCursor c) {
      return (object)c as IResultCursor;
    }

    protected internal override IResultCursor td() {
      object a = ((EFH)(object)this.R.FC()).a();
      if (!StringTools.jd(a as string))
        nQY.N(a as string, false);
      return new nBB(0) as IResultCursor;
    }
  }
}
