namespace MelmeTro.OdataOps
{
    public partial class DeleteTable
    {
        internal static int t<T0, T1>(object value, object part, int key1, int key2) {
            return ((string)value).IndexOf((string)part);
        }

        /// <summary>
        /// The seed and salt arguments are not used; the result is the assembly's CodeBase.
        /// </summary>
        internal static string GetAssemblyCodeBase<T0>(T0 assembly, short seed, int salt)
        where T0 : System.Reflection.Assembly {
            object obj = assembly.CodeBase;
            return (string)obj;
        }
    }
}
