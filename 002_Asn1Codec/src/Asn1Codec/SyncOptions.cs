/*
 * Holds flag masks and settings for a sync run: three bit sets, ModeFlags, OpenFlags and
 * ErrorFlags, which are tested with the constants declared here, plus counters and labels. The
 * constructor sets ModeFlags to read plus write (3) and ErrorFlags to busy, done and locked
 * (0x1A), and Clone copies every field into a new instance.
 */
namespace Asn1Codec
{
	public partial class SyncOptions
	{
		public const int FlagRead = 0x001;
		public const int FlagWrite = 0x002;
		public const int FlagSeek = 0x004;
		public const int StateIdle = 0x001;
		public const int StateBusy = 0x002;
		public const int StateFailed = 0x004;
		public const int StateDone = 0x008;
		public const int StateLocked = 0x010;
		public const int StateClosed = 0x020;
		public const int ScanNormal = 1;
		public const int ScanDeep = 2;
		public const int ScanQuick = 4;
		public const int OrderAscending = 1;
		public const int OrderDescending = 2;
		public int ModeFlags;
		public int OpenFlags;
		public int ErrorFlags;
		public bool IsEnabled;
		public bool IsLocked;
		public int RetryCount;
		public int BatchLimit;
		public int Offset;
		public int IntervalSeconds;
		public string Label;
		public string Prefix;
		public bool IsCompressed;
		public int Priority;
		public bool IsActive;
		public bool IsVerbose;

		public SyncOptions()
		{
			ModeFlags = FlagRead | FlagWrite;
			OpenFlags = 0;
			ErrorFlags = StateBusy | StateDone | StateLocked;
			IsEnabled = true;
			IsLocked = false;
			RetryCount = 0;
			BatchLimit = 100;
			Offset = -1;
			IntervalSeconds = 300;
			Label = null;
			Prefix = null;
			IsCompressed = false;
			Priority = -1;
			IsActive = true;
			IsVerbose = false;
		}

		/// <summary>
		/// Any shared bit makes the result true, so a combined mask asks whether at least one of
		/// its flags is set. With the default ModeFlags of 3, HasMode(FlagSeek) computes 3 &amp; 4
		/// = 0 and returns false.
		/// </summary>
		public bool HasMode(int flag)
		{
			return (this.ModeFlags & flag) > 0;
		}

		public bool HasState(int flag)
		{
			return (ErrorFlags & flag) > 0;
		}

		public bool HasOpenFlag(int flag)
		{
			return (OpenFlags & flag) > 0;
		}

		/// <summary>
		/// Copies field by field; Label and Prefix refer to the same string instances as the
		/// source.
		/// </summary>
		public SyncOptions Clone()
		{
			var copy = new SyncOptions();
			copy.ModeFlags = this.ModeFlags;
			copy.OpenFlags = OpenFlags;
			copy.ErrorFlags = ErrorFlags;
			copy.IsEnabled = this.IsEnabled;
			copy.IsLocked = IsLocked;
			copy.RetryCount = RetryCount;
			copy.BatchLimit = this.BatchLimit;
			copy.Offset = Offset;
			copy.IntervalSeconds = this.IntervalSeconds;
			copy.Label = this.Label;
			copy.Prefix = Prefix;
			copy.IsCompressed = IsCompressed;
			copy.Priority = Priority;
			copy.IsActive = this.IsActive;
			copy.IsVerbose = IsVerbose;
			return copy;
		}
	}
}
