namespace kwo170n
{
	/// <summary>
	/// A result set: a cursor over rows with their column metadata.
	/// </summary>
	public interface IResultCursor
	{
		bool Next();

		bool Previous();

		bool Absolute(int row);

		void AddNextPageWatcher(IPageWatcher watcher);

		ColumnDescription[] GetMetadata();

		int GetColumnCount();

		object GetValue(int column);

		object GetValue(int column, int type);

		int GetRowsAffected();

		void Close();
	}
}
