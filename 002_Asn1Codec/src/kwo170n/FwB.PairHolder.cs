namespace kwo170n
{
	internal abstract partial class FwB
	{
		internal sealed class x
		{
			internal Xj jsd;

			internal Xj y;

			internal bool k;
		}
	}
}
