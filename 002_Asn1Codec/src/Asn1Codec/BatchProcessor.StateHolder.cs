namespace Asn1Codec
{
	public partial class BatchProcessor
	{
		/// <summary>What a reflection resolver holds: the error info it resolves types through first, when given.</summary>
		internal struct StateHolder
		{
			internal ErrorInfo Value;
		}
	}
}
