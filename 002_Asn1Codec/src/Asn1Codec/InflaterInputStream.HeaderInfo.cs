namespace Asn1Codec
{
	internal partial class InflaterInputStream
	{
		/// <summary>Two texts and a flag for their holder: a relationship's id, type and external flag; a session's
		/// culture names and GUI presence.</summary>
		internal sealed class HeaderInfo
		{
			internal bool IsPresent;
			internal string Comment;
			internal string Name;
		}
	}
}
