namespace Ciphers
{
	internal sealed partial class ReaderAdapter
	{
        internal static object V(System.Reflection.AssemblyName name, int key1, int key2)
        {
            return System.Reflection.Assembly.Load(name);
        }
	}
}
