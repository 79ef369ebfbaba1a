namespace Ciphers
{
	internal partial class LocatedMirorelException
	{
		internal sealed class ParseOptions
		{
			internal bool IsInitialized;
			internal bool IsDirty;
			internal bool IsAttribute;
			internal bool IsPrivate;
			internal char Separator;
			internal char[] Characters;
			internal string[] Parts;
		}
	}
}
