namespace kwo170n
{
	/// <summary>
	/// Watches a paged result: Un is called before each next page is read.
	/// </summary>
	public interface IPageWatcher
	{
		void Un();
	}
}
