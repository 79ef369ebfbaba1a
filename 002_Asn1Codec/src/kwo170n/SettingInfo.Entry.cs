namespace kwo170n
{
	internal partial class SettingInfo
	{
		internal sealed class Entry
		{
			internal Entry()
			{
			}

			internal string Name;

			internal Asn1Codec.FormatParser Node;

			internal Asn1Codec.PathNode2 Data;

			internal bool Enabled;
		}
	}
}
