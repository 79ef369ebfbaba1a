/*
 * Preparation does nothing, execution returns nBB(0), and tl returns its argument unchanged.
 */
namespace kwo170n {
  internal sealed class npS : nLX {
    protected internal override void tp() {
    }

    protected internal IResultCursor tl(IResultCursor c) {
      return (object)c as IResultCursor;
    }

    protected internal override IResultCursor td() {
      return (IResultCursor)new nBB(0);
    }
  }
}
