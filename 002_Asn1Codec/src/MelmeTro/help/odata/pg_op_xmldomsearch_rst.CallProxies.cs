namespace MelmeTro.help.odata
{
	internal sealed partial class pg_op_xmldomsearch_rst
	{
		internal static System.IntPtr AllocateBuffer(int size, int key1, int key2) {
			return System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
		}
	}
}
