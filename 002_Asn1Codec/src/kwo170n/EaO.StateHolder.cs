namespace kwo170n
{
	internal partial class EaO
	{
		internal sealed class ahm
		{
			internal RQH t;

			internal string f;

			internal string P;

			internal string W;

			internal string D;

			internal int h;

			internal int V;

			internal int Y;

			internal int o;

			internal int b;

			internal AtomDocument E;

			internal Rpg x;

			internal ObjectVector r;

			internal int l;

			internal ahm()
			{
			}
		}
	}
}
