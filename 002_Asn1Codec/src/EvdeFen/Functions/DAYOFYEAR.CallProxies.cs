namespace EvdeFen.Functions
{
    public partial class DAYOFYEAR
    {
        internal static string GetAssemblyFullName<T0>(object assembly, int key1, int key2) {
            return ((System.Reflection.Assembly)assembly).FullName;
        }
    }
}
