namespace Ciphers
{
	/// <summary>
	/// Call helper for file existence, and the payload of a queued dispatcher operation.
	/// </summary>
	internal sealed class SchemaDefinitions
	{
		internal static bool PathExists<T0>(T0 info, int key1, int key2) where T0 : System.IO.FileSystemInfo
		{
			return info.Exists;
		}

		internal sealed class Payload
		{
			internal byte[] Bytes;
			internal string Key;
			internal string Text;
		}
	}
}
