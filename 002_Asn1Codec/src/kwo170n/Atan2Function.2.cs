namespace kwo170n
{
	public partial class Atan2Function
	{
		internal sealed class State
		{
			internal int Index;

			internal RdX Row;

			internal FSp Source;

			internal string Name;

			internal bool Done;
		}
	}
}
