/*
 * Base type for replication jobs keyed by TableName. ExclusiveReplicationJob implements Execute as
 * claiming a per-table slot within a timeout and Reset as releasing it.
 */
namespace Asn1Codec
{
	//abstract class used by derived classes which perform replication operations
	public abstract partial class ReplicationJob
	{
		/// <summary>
		/// Set by derived constructors; ExclusiveReplicationJob uses it as its slot key.
		/// </summary>
		internal string TableName;

		internal sealed class JobOptions
		{
			internal int StartIndex;

			internal int Length;

			internal int EndIndex;

			internal bool IsQuoted;

			internal string Token;

			internal bool IsOptional;

			internal string Text;

			internal int Depth;

			internal string Prefix;

			internal bool IsNested;

			internal bool IsComplete;

			internal EntryList Owner;

			internal int Level;

			internal string Suffix;

			internal string Alias;

			internal string Raw;

			internal bool IsDirty;

			internal IOptionSink Command;

			internal bool IsActive;
		}

		public abstract void Execute(int timeout);

		public abstract void Reset();

		protected ReplicationJob()
		{
		}
	}
}
