using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Functions;

namespace Asn1Codec
{
	/// <summary>
	/// A result with no rows. Moving always fails and the count is zero; only the rows-affected
	/// value is carried.
	/// </summary>
	public class EmptyResultSet : ResultSetBase
	{
		public EmptyResultSet(int f) : this((TypedList<MelmeTro.MIRORELItem>)null, f)
		{
		}

		public EmptyResultSet(TypedList<MelmeTro.MIRORELItem> f, int h)
		{
			PendingItems = f;
			// FetchSize holds the value GetRowsAffected returns, not a page size.
			FetchSize = h;
		}

		/// <summary>
		/// Constructor that takes in another dataset instances.
		/// </summary>
		/// <param name="f"></param>
		internal EmptyResultSet(EmptyResultSet f) : this(f.PendingItems, f.FetchSize)
		{
		}
		
		public override void AddNextPageWatcher(INextPageWatcher f)
		{
			//Remote server doesn't need this watcher to be added. Since everything is in the memory it will be always available.
		}
		
		public override bool Previous()
		{
				return false;
		}

		public override bool Next()
		{
				return false;
		}


		public override bool Absolute(int f)
		{
				return false;
		}

		/// <summary>
		/// Ends this dataset session. Should be called when you are done with the dataset.
		/// </summary>
		public override void Close()
		{
			//Setting the rows affected to -1 makes sure that the caller won't call any method.
			FetchSize = -1;
			base.Close();
		}

		/// <summary>
		/// Returns the number of records.
		/// </summary>
		/// <returns></returns>
		public override int GetRecordCount()
		{
				return 0;

		}

		/// <summary>
		/// Gets the number of rows affected by this execution.
		/// </summary>
		/// <returns>Returns the number of rows affected.</returns>
		public override int GetRowsAffected()
		{
			return FetchSize;
		}
		
		/// <summary>
		/// Returns a copy of this instance.
		/// </summary>
		/// <returns></returns>
		public override ResultSetBase Clone()
		{
			// The new instance starts with the same FetchSize and then receives the rest of the
			// state through CopyStateTo.
			object f = new EmptyResultSet(FetchSize);
			this.CopyStateTo((EmptyResultSet)f);
			return (EmptyResultSet)f;
		}

		/// <summary>
		/// Returns the underlying result set inside this dataset.
		/// </summary>
		/// <returns></returns>
		internal TypedList<MelmeTro.MIRORELItem> GetItems()
		{
				return PendingItems;
		}
	}
}
