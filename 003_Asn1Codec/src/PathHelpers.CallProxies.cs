using System.Reflection;

namespace Asn1Codec
{
	internal partial class PathHelpers
	{
		/// <summary>Call proxy: an assembly's file.</summary>
		internal static string GetAssemblyLocation<T0>(T0 assembly, int key1, int key2) where T0 : Assembly
		{
			return assembly.Location;
		}
	}
}
