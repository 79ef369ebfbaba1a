namespace kwo170n
{
	public partial class CeilingFunction : nvi
	{
		internal sealed class Settings
		{
			internal bool IsSet;

			internal bool IsValid;

			internal bool IsNew;

			internal bool IsPending;

			internal bool IsLocked;

			internal string Key;

			internal ERE Entry;

			internal string Label;
		}
	}
}
