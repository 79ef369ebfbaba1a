namespace kwo170n
{
	public partial class nCg : nvi
	{
		internal sealed class A
		{
			internal string f;

			internal ObjectVector Q;

			internal Riw v;

			internal string p;

			internal string x;

			internal byte[] N;

			internal string m;

			internal StreamWrapperBase k;

			internal RYQ c;
		}
	}
}
