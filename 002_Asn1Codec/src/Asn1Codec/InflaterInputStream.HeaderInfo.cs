namespace Asn1Codec
{
	internal sealed partial class InflaterInputStream
	{
		/// <summary>
		/// Two names and a flag held together (ExpectSession: the thread culture, the thread UI
		/// culture and whether a GUI is present; Relationship: its Id, Type and external flag).
		/// </summary>
		internal sealed class HeaderInfo
		{
			internal string Comment;
			internal string Name;
			internal bool IsPresent;

			internal HeaderInfo()
			{
			}
		}
	}
}
