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
		// The batch processor's temp table and the replicator's backup table are fit to the name length.
		public int MaxTableNameLength { get { return ColumnNameMaxLength; } }
		public int drl { get { return ColumnNameMaxLength; } }
		public int UpdateBatchSize { get { return BatchSizeDefault; } }
		// A temp table left over is dropped, not merged, when the data is truncated or no temp table is used.
		public bool UseDelete { get { return WithTruncateEnabled; } }
		public bool Direct { get { return !TempTableEnabled; } }
	}
}
