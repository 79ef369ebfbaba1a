/*
 * Event data with a read-only connection and column array, plus public settable fields for one
 * RowValues, a ColumnDescription array and a RowValues array.
 */
using System;

namespace kwo170n {
    public sealed partial class RowTransformEventArgs : System.EventArgs {
        public readonly EFX F;
        public readonly ColumnDescription[] E;
        public RowValues i;
        public ColumnDescription[] b;
        public RowValues[] S;

        public RowTransformEventArgs(EFX conn, ColumnDescription[] blobs) {
            F = conn;
            this.E = blobs;
        }

        internal static void y<T0, T1>(T1 list, int index, T0 item, char firstKey, char secondKey) where T1 : System.Collections.ArrayList {
            // ArrayList.Insert throws ArgumentOutOfRangeException when index is negative or
            // greater than Count.
            list.Insert(index, item);
        }

        internal sealed class N {
            internal EFX x;
            internal int y;

            internal N() {
            }
        }
    }
}
