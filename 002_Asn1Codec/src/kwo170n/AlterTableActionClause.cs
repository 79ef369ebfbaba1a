/*
 * Holds an alter-table action's kind, its column declaration list and three flags, all set by
 * subclass constructors. The kind and flags are fixed once the object is built, while the list can
 * be replaced through a.
 */
namespace kwo170n {
    public abstract class AlterTableActionClause : AlterTableClause {
        protected readonly AlterTableActionKind dor;
        protected readonly bool i;
        protected readonly bool l;
        protected readonly bool j;
        protected CloneableList<ColumnDeclaration> M;

        protected AlterTableActionClause(AlterTableActionKind kind, CloneableList<ColumnDeclaration> define, bool distinct, bool all, bool distinctRow) {
            this.dor = kind;
            this.M = define;
            this.i = distinct;
            this.l = all;
            this.j = distinctRow;
        }

        /// <summary>
        /// This kind-only form starts with a new empty list and every flag false.
        /// </summary>
        protected AlterTableActionClause(AlterTableActionKind kind) : this(kind, new CloneableList<ColumnDeclaration>(), false, false, false) { }

        public CloneableList<ColumnDeclaration> K() {
            return M;
        }

        public bool m() {
            return this.i;
        }

        public bool f() {
            return this.j;
        }

        public bool C() {
            return this.l;
        }

        public AlterTableActionKind S() {
            return this.dor;
        }

        /// <summary>
        /// Replaces the list that K returns; the kind and flags stay as they are.
        /// </summary>
        public void a(CloneableList<ColumnDeclaration> defs) {
            this.M = defs;
        }
    }
}
