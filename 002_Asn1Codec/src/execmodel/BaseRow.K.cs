namespace execmodel {
    public partial class BaseRow {
        /// <summary>Puts the value in at the index, moving the later values up.</summary>
        protected void K(int index, IValue value) {
            Insert(index, value);
        }
    }
}
