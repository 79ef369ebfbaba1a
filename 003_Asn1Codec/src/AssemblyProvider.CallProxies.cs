using System.Reflection;

namespace Asn1Codec
{
	internal partial class AssemblyProvider
	{
		/// <summary>Call proxy: an assembly's file.</summary>
		internal static string T<T0>(T0 assembly, int key1, int key2) where T0 : Assembly
		{
			return assembly.Location;
		}
	}
}
