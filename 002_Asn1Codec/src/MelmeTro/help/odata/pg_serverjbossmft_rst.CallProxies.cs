namespace MelmeTro.help.odata
{
	internal sealed partial class pg_serverjbossmft_rst
	{
		/// <summary>
		/// Both arguments are ignored. Each call creates a new empty file on disk and returns its
		/// path, so the caller must delete it. It throws IOException if no unique name can be made.
		/// </summary>
		internal static string CreateTempFilePath(int key1, int key2) {
			return System.IO.Path.GetTempFileName();
		}
	}
}
