namespace kwo170n {
    /// <summary>
    /// Wraps an array of results; the array is stored as given, not copied.
    /// </summary>
    public sealed class ESO {
        public object[] l;

        public ESO(object[] results) {
            l = results;
        }
    }
}
