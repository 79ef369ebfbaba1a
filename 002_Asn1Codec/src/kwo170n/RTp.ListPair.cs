namespace kwo170n
{
	internal static partial class RTp
	{
		/// <summary>
		/// Two lists, held by Rdk.
		/// </summary>
		internal sealed class ain
		{
			internal ObjectVector Y;

			internal ObjectVector v;
		}
	}
}
