using MelmeTro;
using System.Data.SqlClient;

namespace Ciphers
{
	internal sealed partial class ItemCallbackForwarder
	{
		internal static System.Reflection.AssemblyName GetAssemblyName<T0>(T0 assembly, int key1, int key2) where T0 : System.Reflection.Assembly
		{
			return assembly.GetName();
		}
	}
}
