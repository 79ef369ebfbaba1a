using System;

namespace execmodel {

    /// <summary>
    /// A value that SetValue cannot change: literals and parameters of a statement, and the shared
    /// NULL. FixConstant still stores a converted form of the same value (for example the date a
    /// string parses to), so later comparisons need not convert it again.
    /// </summary>
    public class Constant : Value {

        private string signature;

        public Constant(object value, string signature) : this(value, signature, -99) {
        }

        public Constant(object value, string signature, int evdefenType) : base(value, evdefenType) {
            this.signature = signature;
        }

        public override void SetValue(object value) {
        }

        public override void FixConstant(object value) {
            base.SetValue(value);
        }

        /// <summary>
        /// The text the constant was given as; with none, the text of NULL.
        /// </summary>
        public override string ToString() {
            string result = signature == null ? NullValue.signature : signature;
            return result;
        }

        /// <summary>
        /// Shared by every caller, as the NULL of an outer join's missing side or of an empty
        /// sub-query result.
        /// </summary>
        public static Constant NullValue = new Constant(null, "<null>");

        /// <summary>
        /// The literal 1 that a COUNT(*) feeds for every row.
        /// </summary>
        public static Constant PositiveOne = new Constant(1, "1");
    }
}
