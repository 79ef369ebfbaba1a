using System;

namespace execmodel {

    /// <summary>
    /// The three truth values of a SQL condition: true, false and NULL (unknown).
    /// </summary>
    public class BooleanValue : Constant {

        private BooleanValue() : base(null, null) {
        }

        private BooleanValue(bool truth) : base(truth, truth ? "true" : "false") {
        }

        /// <summary>
        /// AND of two conditions: false when either side is false, true when both are true, NULL
        /// otherwise.
        /// </summary>
        public static BooleanValue AndCompare(IValue left, IValue right) {
            BooleanValue result;
            if (FalseValue.Equals(left) || FalseValue.Equals(right))
                result = FalseValue;
            else if (TrueValue.Equals(left) && TrueValue.Equals(right))
                result = TrueValue;
            else
                result = NullBoolean;
            return result;
        }

        /// <summary>
        /// OR of two conditions: true when either side is true, false when both are false, NULL
        /// otherwise.
        /// </summary>
        public static BooleanValue OrCompare(IValue left, IValue right) {
            BooleanValue result;
            if (TrueValue.Equals(left) || TrueValue.Equals(right))
                result = TrueValue;
            else if (FalseValue.Equals(left) && FalseValue.Equals(right))
                result = FalseValue;
            else
                result = NullBoolean;
            return result;
        }

        public static BooleanValue TrueValue = new BooleanValue(true);
        public static BooleanValue FalseValue = new BooleanValue(false);
        public static BooleanValue NullBoolean = new BooleanValue();
    }
}
