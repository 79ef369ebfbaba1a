using System.IO;

namespace Asn1Codec
{
	// The call proxies the statement/cache layer calls (the log flusher, the connection pool,
	// the scripted data access and the replicator), each the one library call its callers show.

	public abstract partial class WhoisResponseHandler
	{
		internal static void WriteLine<T0, T1>(T0 writer, T1 text, int key1, int key2) where T0 : TextWriter where T1 : class
		{
			writer.WriteLine((string)(object)text);
		}
	}

	internal sealed partial class BreakOutsideLoopException
	{
		internal static FileInfo[] K<T0, T1>(T1 directory, T0 pattern, char key1, int key2) where T0 : class where T1 : class
		{
			return ((DirectoryInfo)(object)directory).GetFiles((string)(object)pattern);
		}
	}

	internal static partial class ArrayCopyHelper
	{
		internal static object Et(System.Type type)
		{
			return System.Activator.CreateInstance(type);
		}
	}

	internal sealed partial class NameValidator
	{
		internal static bool IsDirectory<T0>(T0 path, int key1, char key2) where T0 : class
		{
			return Directory.Exists((string)(object)path);
		}
	}

	internal static partial class ArrayCopyHelper
	{
		internal static string H<T0>(T0 assembly, int key1, int key2) where T0 : System.Reflection.Assembly
		{
			return assembly.Location;
		}
	}

	internal sealed partial class TripleDesHelper
	{
		internal static void H<T0>(T0 timer, int key1, char key2) where T0 : class
		{
			((System.Threading.Timer)(object)timer).Dispose();
		}
	}
}

namespace MelmeTro.Formatters
{
	public partial class endswith
	{
		/// <summary>
		/// The current folder, against which ApiServerConnectionBase resolves relative paths first.
		/// </summary>
		internal static string GetCurrentLocation(char key1, int key2)
		{
			return Directory.GetCurrentDirectory();
		}
	}
}
