namespace kwo170n
{
	public partial class nMu : nvi
	{
		internal sealed class acs
		{
			internal Rui t;

			internal FTT v;
		}
	}
}
