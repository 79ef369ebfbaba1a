using System.Web;

namespace Asn1Codec
{
	internal static partial class SSF
	{
		/// <summary>Call proxy: store a value in the application state under a name.</summary>
		internal static void s<T0, T1, T2>(T0 state, T1 name, T2 value, int key1, int key2) where T0 : class where T1 : class
		{
			((HttpApplicationState)(object)state).Set((string)(object)name, value);
		}

		/// <summary>Tells a compiled page the folder and path of the script it was compiled from.</summary>
		internal static void h(RequestContext context, IMirorelPage page, string directory, string path)
		{
			CompiledPage.SetLocation(context, page, directory, path);
		}
	}
}
