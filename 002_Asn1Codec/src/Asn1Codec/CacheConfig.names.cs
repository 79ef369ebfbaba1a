namespace Asn1Codec
{
	public partial class CacheConfig
	{
		// The names the batch processor, column mapper and replicator read these options by.
		public bool AlterSchema { get { return AlterSchemaEnabled; } }
		public int CommandTimeout { get { return CommandTimeoutSeconds; } }
		public int BatchSize { get { return BatchSizeLimit; } }
		public bool drf { get { return AutoTruncateStringsEnabled; } }
		public bool dro { get { return ReplaceInvalidDatesEnabled; } }
	}
}
