namespace Asn1Codec
{
	internal sealed partial class Bzip2InputStream
	{
		/// <summary>
		/// Plain field holder with a no-argument constructor; HeaderParser keeps its position in
		/// the line it splits in one.
		/// </summary>
		internal sealed class HeaderLineCursor
		{
			internal int M;
			internal int x;
			internal char[] u;

			internal HeaderLineCursor()
			{
			}
		}
	}
}
