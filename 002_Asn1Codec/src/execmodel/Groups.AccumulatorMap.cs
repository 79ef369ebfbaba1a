/*
 * Maps group keys to their accumulating rows, ordering the keys through ColumnListComparer. A null
 * group key is replaced by a shared empty key whose hash is 0.
 */
namespace execmodel {
    using System.Collections;
    using kwo170n;
    using System.Diagnostics;
    using System.Collections.Generic;

    public class Groups : nX<ColumnList, IRow> {
        private static readonly ColumnList NullGroupKey;

        #region Constructors

        public Groups() : base(new Groups.ColumnListComparer()) { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only the first accumulator stored for a key is kept; later calls with an equal key
        /// change nothing.
        /// </summary>
        public void SetAccumulatingRow(ColumnList groupKey, IRow groupAccumulator) {
            if (groupKey == null) {
                groupKey = NullGroupKey;
            }

            if (!ContainsKey(groupKey)) {
                x(groupKey, groupAccumulator);
            }
        }

        public IRow GetAccumulatingRow(ColumnList groupKey) {
            if (groupKey == null) {
                groupKey = NullGroupKey;
            }

            Debug.Assert(ContainsKey(groupKey));

            return x(groupKey) as IRow;
        }
        #endregion

        static Groups() {
            NullGroupKey = new Groups.PseudoNullKey();
        }

        private sealed class PseudoNullKey : ColumnList {
            public PseudoNullKey() : base("pseudonull", (IOperator)null) { }

            public override int GetHashCode() {
                return 0;
            }
        }

        public class ColumnListComparer : IComparer<ColumnList> {
            #region IComparer<ColumnList> Members

            /// <summary>
            /// Two null keys are equal, and a null first key sorts below any other. Otherwise the
            /// ordering is CompareToList's, so non-unique keys with equal values but different ids
            /// form separate groups.
            /// </summary>
            public int Compare(ColumnList l1, ColumnList l2) {
                int result = l1 == null ? l2 == null ? 0 : -2147483647 : l1.CompareToList(l2);

                return result;
            }
            #endregion

        }
    }
}
