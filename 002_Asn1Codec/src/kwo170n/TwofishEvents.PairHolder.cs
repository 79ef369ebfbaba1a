namespace kwo170n
{
	internal abstract partial class TwofishEvents
	{
		internal sealed class x
		{
			internal Xj jsd;

			internal Xj y;

			internal bool k;
		}
	}
}
