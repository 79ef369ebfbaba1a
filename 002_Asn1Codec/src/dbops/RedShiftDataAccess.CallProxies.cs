namespace dbops
{
    public partial class RedShiftDataAccess
    {
        internal static System.Reflection.Assembly i<T0>(object name, int key1, int key2) {
            return System.Reflection.Assembly.Load((string)name);
        }
    }
}
