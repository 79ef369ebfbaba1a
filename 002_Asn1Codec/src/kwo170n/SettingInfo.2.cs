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

			internal nkH Node;

			internal vj Data;

			internal bool Enabled;
		}
	}
}
