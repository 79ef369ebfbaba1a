namespace Asn1Codec
{
	public partial class SyncOptions
	{
		// The names the replicator sets these options by (ReplicateCommand2).
		public bool Enabled { get { return IsEnabled; } set { IsEnabled = value; } }
		/// <summary>The cache key the writer counts the rows under (ResultCacheManager).</summary>
		public string CacheKey { get { return Label; } set { Label = value; } }
		public bool Incremental { get { return IsLocked; } set { IsLocked = value; } }
		/// <summary>The timestamp column the writer checks the rows by.</summary>
		public string CheckColumn { get { return Prefix; } set { Prefix = value; } }
		/// <summary>Bit 1: drop the existing table.</summary>
		public int TableFlags { get { return ErrorFlags; } set { ErrorFlags = value; } }
		/// <summary>Bit 1: truncate the table's data.</summary>
		public int DataFlags { get { return OpenFlags; } set { OpenFlags = value; } }
	}
}
