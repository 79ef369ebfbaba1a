using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
	/// <summary>
	/// An empty cursor: every move reports false and there are no records. Statements return it
	/// where nothing is to be read (offline cache loads, a create that already exists).
	/// </summary>
	internal partial class ColumnLookup : ResultSetBase
	{
		public ColumnLookup()
		{
		}

		public override bool Previous()
		{
			return false;
		}

		public override bool Next()
		{
			return false;
		}

		public override bool Absolute(int rowIdx)
		{
			return false;
		}

		public override int GetRecordCount()
		{
			return 0;
		}

		/// <summary>
		/// The copy takes the shared state through CopyStateTo.
		/// </summary>
		public override ResultSetBase Clone()
		{
			ColumnLookup copy = new ColumnLookup();
			CopyStateTo(copy);
			return copy;
		}

		/// <summary>
		/// Nothing is ever delivered, so watchers are dropped.
		/// </summary>
		public override void AddNextPageWatcher(INextPageWatcher p)
		{
		}
	}
}
