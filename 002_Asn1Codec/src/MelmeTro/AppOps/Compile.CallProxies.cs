namespace MelmeTro.AppOps
{
	public partial class Compile
	{
		/// <summary>Call proxy: closes a stream (the 005 runtime's file and codec streams).</summary>
		internal static void CloseStream<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			stream.Close();
		}
	}
}
