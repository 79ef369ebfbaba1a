namespace kwo170n {
    public sealed class EEj : EEp {
        /// <summary>
        /// Kind u with every flag false.
        /// </summary>
        public EEj(CloneableList<ColumnDeclaration> defines) : base(ERn.u, defines, false, false, false) { }
    }
}
