using System;

namespace execmodel {

    public class Value : BaseValue, IValue {

        internal IOperator ParentOperator;
        internal String OperatorName;

        internal long IntegerValue;
        
        public Value(Object value) : this(value, -99) {
        }
        
        /// <summary>
        /// The type code defaults to -99 when no type is given, and EvdefenType returns it
        /// unchanged.
        /// </summary>
        public Value(Object value, int evdefenType) : base(value) {
            this.dataTypeCode = evdefenType;
        }

        public override int EvdefenType() {
            int tmpValue_ = dataTypeCode;
            return tmpValue_;
        }
    }
}
