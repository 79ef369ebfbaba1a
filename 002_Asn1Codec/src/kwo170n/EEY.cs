namespace kwo170n {
    public sealed class EEY : EEp {
        /// <summary>
        /// The all flag is always true; only distinctRow varies.
        /// </summary>
        public EEY(CloneableList<ColumnDeclaration> defines, bool distinctRow) : base(ERn.B, defines, false, true, distinctRow) {}
    }
}
