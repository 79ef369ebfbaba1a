/*
 * Holds a row of values with an integer id, a version, and an instance number drawn from a static
 * counter shared by all rows. Appending flattens a nested row by one level. Copying builds a new
 * row with the next version. Joining appends the right row's values and folds its id into this id
 * through a modular squaring mix. GetHashCode depends only on the values, while JoinedHashCode
 * also seeds with the id, so rows with equal values but different ids hash apart.
 */
namespace execmodel {
    using System;

    public partial class BaseRow : kwo170n.ng<IValue>, IRow {
        private kwo170n.JsonWriterState.q versionHolder;
        private int id;
        private int instanceId;

        #region Constructors

        private BaseRow(int id, int version) {
            versionHolder = new kwo170n.JsonWriterState.q();

            // Version stays 1 while the row is being built; the requested version is stored only
            // as the last step.
            versionHolder.A = 1;
            instanceId = instanceCounter++;
            this.id = id;

            versionHolder.A = version;
        }

        public BaseRow(int id) : this(id, 1) { }

        /// <summary>
        /// Copies the source row's values through Append, so a value that is itself a row is
        /// spliced in item by item, and then takes the source's id; the instance number is fresh,
        /// not copied.
        /// </summary>
        protected BaseRow(IRow row, int version) {
            versionHolder = new kwo170n.JsonWriterState.q();

            versionHolder.A = 1;
            instanceId = instanceCounter++;

            foreach (IValue value in row) {
                Append(value);
            }

            id = row.Id();

            versionHolder.A = version;
        }

        #endregion

        #region IRow Interface

        public int Id() {
            return id;
        }

        public int Version() {
            return versionHolder.A;
        }

        /// <summary>
        /// Subclasses override this so that Copy returns their own type; the base copy carries a
        /// version one above this row's.
        /// </summary>
        protected virtual BaseRow CopyInstance() {
            return new BaseRow((IRow)this, versionHolder.A + 1);
        }

        public IRow Copy() {
            return CopyInstance();
        }

        /// <summary>
        /// A row argument contributes its items rather than itself, one level deep only: items that
        /// are rows themselves are added as they are.
        /// </summary>
        public void Append(IValue value) {
            if (value is IRow) {
                foreach (IValue item in (IRow)value) {
                    Add(item);
                }
            }
            else {
                Add(value);
            }
        }

        public void AppendHead(IValue value) {
            K(0, value);
        }

        public override int GetHashCode() {
            int hash = 1;

            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    IValue value = values.i;
                    hash = 31 * hash + (value == null ? 0 : kwo170n.HashCodeProxy.K<object>(value, 'ʋ', 720));
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }

            return hash;
        }

        /// <summary>
        /// Values at or above hashModulus are returned unchanged. Others are squared modulo it, and
        /// the residue is reflected to hashModulus minus residue when the input lies above half the
        /// modulus; for 3 the result is 9.
        /// </summary>
        private long MixHash(long value) {
            if (value >= hashModulus) {
                return value;
            }

            long residue = value * value % hashModulus;

            return value <= hashModulus / 2L ? residue : hashModulus - residue;
        }

        public int JoinedHashCode() {
            int hash = id + 1;

            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    IValue value = values.i;
                    hash = 31 * hash + (value == null ? 0 : kwo170n.HashCodeProxy.K<object>(value, '_', 4));
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }

            return hash;
        }

        public void Join(IRow rightRow) {
            foreach (IValue value in rightRow) {
                Append(value);
            }

            // For a right id of 3, MixHash(3) is 9, and adding 1000000 gives 1000009, whose square
            // 1000018000081 leaves 3585588569 modulo hashModulus; the int cast turns that into
            // -709378727, which is added to id.
            id += (int)MixHash(MixHash(rightRow.Id()) + 1000000L);
        }
        #endregion

        public object GetValue() {
            return kwo170n.HashCodeProxy.K<object>(this, 'ˢ', 697);
        }

        public int InstanceId() {
            return instanceId;
        }

        private static int instanceCounter = 0;
        private static long hashModulus = 4294967291L;
    }
}
