namespace execmodel {
    /// <summary>
    /// The state the column list's members read: its name, parent operator, uniqueness flag, sort
    /// mask (1 ascending, -1 descending per column) and target rank; each list takes the next row
    /// id from the class counter R.
    /// </summary>
    public partial class ColumnList {
        private string N;
        private IOperator a;
        private bool m;
        private int[] Q;
        private int F;
        private static int R;

        internal ColumnList(string name, IOperator parentOperator, bool unique, int[] ascendingMask) : base(R++) {
            N = name;
            a = parentOperator;
            m = unique;
            Q = ascendingMask;
        }
    }
}
