/*
 * Encodes a list of CertificateExtension items and names CertificateExtension as the element jF
 * supplies, plus two static helpers gated on key pairs. GF walks the items in index order and
 * throws code 222 at the first item of another type. Only after the loop does it call Hc and pass
 * the buffer on.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed class ExtensionList : CollectionElement {
        public ExtensionList() {
            base.x = 48;
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            for (int index = 0; index < base.K.v(); index++) {
                if (!(base.K.r(index) is CertificateExtension)) {
                    throw new CodedException(222, "Type validation error in Extensions.");
                }
                ((CertificateExtension)base.K.r(index)).GF(content);
            }
            content.Hc(base.x);
            output.HY(content.Jt());
        }
        protected internal override BerElement jF() {
            return new CertificateExtension();
        }
        /// <summary>
        /// Returns the result of Contains only when key1 XOR key2 is 54; otherwise returns false
        /// without searching.
        /// </summary>
        internal static bool ListContains<T0, T1>(T0 list, T1 item, char key1, int key2) where T0 : System.Collections.ArrayList {
            bool found = false;
            if ((key2 ^ key1) - 54 == 0) {
                found = list.Contains(item);
            }
            return found;
        }
        /// <summary>
        /// Sets the table's primary key only when key1 XOR key2 is 104.
        /// </summary>
        internal static void SetPrimaryKey<T0>(T0 table, System.Data.DataColumn[] columns, char key1, char key2) where T0 : System.Data.DataTable {
            if ((key1 ^ key2) - 104 == 0) {
                table.PrimaryKey = columns;
            }
        }
    }
}
