namespace Asn1Codec
{
	internal partial class InflaterInputStream
	{
		/// <summary>Two texts and a flag, as their holder reads them (a relationship's id, type and external flag; a
		/// session's recording names and GUI presence).</summary>
		internal sealed class HeaderInfo
		{
			internal bool IsPresent;
			internal string Comment;
			internal string Name;
		}
	}
}
