/*
 * Wraps one row as an object array, held by reference and not copied.
 */
namespace kwo170n {
    public sealed class RowValues {
        public object[] l;

        public RowValues(object[] results) {
            l = results;
        }
    }
}
