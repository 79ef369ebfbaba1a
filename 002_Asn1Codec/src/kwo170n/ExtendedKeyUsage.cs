#pragma warning disable

namespace kwo170n {
    /// <summary>
    /// SEQUENCE OF object identifiers, one for each key purpose.
    /// </summary>
    internal sealed class ExtendedKeyUsage : RgZ {
        public ExtendedKeyUsage() {
            x = 48;
        }
        public override void GF(RdF output) {
            RdF content = new RdF();
            for (int index = 0; index < K.v(); index++) {
                // Every item must be an identifier (RgB); any other type throws code 222.
                if (!(K.r(index) is RgB)) {
                    throw new RjR(222, "Type validation error in ExtKeyUsage.");
                }
                ((RgB)K.r(index)).GF(content);
            }
            content.Hc(x);
            output.HY(content.Jt());
        }
        protected internal override RgT jF() {
            return new RgB();
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ByteData {
            internal byte[] Bytes;
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct LookupData {
            internal nn<string, IComputedColumn> Map;
        }
    }
}
