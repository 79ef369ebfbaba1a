namespace kwo170n {
    public sealed class AlterColumnClause : ColumnAlterClause {
        /// <summary>
        /// Kind u with every flag false.
        /// </summary>
        public AlterColumnClause(CloneableList<ColumnDeclaration> defines) : base(AlterTableActionKind.u, defines, false, false, false) { }
    }
}
