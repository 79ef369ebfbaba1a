namespace kwo170n
{
	/// <summary>
	/// Receives the items of a result one by one.
	/// </summary>
	public interface IItemCallback
	{
		void kx(IScriptItem item);
	}
}
