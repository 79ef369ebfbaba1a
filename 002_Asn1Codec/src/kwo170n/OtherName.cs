#pragma warning disable

namespace kwo170n {
    /// <summary>
    /// Other-name SEQUENCE: type identifier, then a value wrapped in explicit tag 0xA0.
    /// </summary>
    internal sealed class OtherName : RgT {
        internal RgB TypeId = new RgB();
        internal ROM Value = new ROM(160);
        public OtherName() {
            x = 48;
        }
        public override void GF(RdF output) {
            RdF content = new RdF();
            this.TypeId.GF(content);
            Value.GF(content);
            content.Hc(x);
            output.HY(content.Jt());
        }
        protected internal override int Yc(byte[] data, int offset) {
            offset = this.TypeId.Ye(data, offset);
            if (!this.TypeId.P) {
                return offset;
            }
            // The error built for an unknown identifier is never thrown, so decoding still goes on
            // through E.
            object error = null;
            // The identifier decides which element type the wrapped value is read into.
            if (Fkj.Q<string, string>(this.TypeId.R, "1.3.6.1.4.1.311.20.2.3", 1016, 962)) {
                offset = Value.a(data, offset, new Rgi());
                if (!Value.P) {
                    return offset;
                }
            } else if (Fkj.Q<string, string>(this.TypeId.R, "1.3.6.1.4.1.311.25.1", 470, 492)) {
                offset = Value.a(data, offset, new RgM());
                if (!Value.P) {
                    return offset;
                }
            } else {
                error = new RjR(224, FLZ.B<string, string>("Unrecognized Content-Type object identifier ", this.TypeId.R, 'Ȱ', 544));
            }
            return this.E(data, offset);
        }
    }
}
