/*
 * A sealed nTw subclass whose Ud() returns a new ERF built on the same i() value.
 */
using kwo170n;
namespace kwo170n
{
internal sealed class ERF : nTw {
    public ERF(njv schema) : base(schema) {
        dgg.Ds(EEi.dou.g());
    }
    public override nTw Ud() {
        return new ERF(this.i()) as nTw;
    }
}
}
