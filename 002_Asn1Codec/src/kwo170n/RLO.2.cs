namespace kwo170n
{
internal sealed partial class RLO
{
	internal sealed class k
	{
		internal Rdj e;

		internal k()
		{
		}
	}
}
}
