namespace kwo170n
{
	internal sealed partial class CH
	{
		/// <summary>
		/// Holder of one flag its owner keeps behind a field.
		/// </summary>
		internal sealed class w
		{
			internal bool o;
		}
	}
}
