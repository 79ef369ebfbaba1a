namespace kwo170n {
    internal partial class EwT {
        internal static bool t<T0, T1>(T0 first, T1 second, int key, int check) {
            return first.Equals(second);
        }
    }
}
