namespace kwo170n
{
	internal sealed partial class FRu
	{
		/// <summary>
		/// Holder of a flag and a number its owner keeps behind one field.
		/// </summary>
		internal sealed class aks
		{
			internal bool N;

			internal int y;
		}
	}
}
