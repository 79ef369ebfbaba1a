namespace EvdeFen.Sql
{
	public sealed partial class SpParameterInfo
	{
		/// <summary>Two values held together (an EC public key spec keeps its point and domain parameters here).</summary>
		internal sealed class ParameterPair
		{
			internal object First;
			internal object Second;
		}
	}
}
