namespace kwo170n {
  /// <summary>
  /// Returns an empty result of size 0.
  /// </summary>
  internal sealed class npS : nLX {
    protected internal override void tp() {
    }

    protected internal nLC tl(nLC c) {
      return (object)c as nLC;
    }

    protected internal override nLC td() {
      return (nLC)new nBB(0);
    }
  }
}
