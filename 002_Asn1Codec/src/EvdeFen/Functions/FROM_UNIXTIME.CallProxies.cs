namespace EvdeFen.Functions {
    public partial class FROM_UNIXTIME {
        internal static bool IsAfter(System.DateTime date, System.DateTime bound, int key1, int key2) {
            return date > bound;
        }
    }
}
