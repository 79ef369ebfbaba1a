namespace kwo170n
{
	/// <summary>
	/// A computed column: kU gives its value at the current row of the result set (null where
	/// there is none).
	/// </summary>
	public interface IComputedColumn
	{
		object kU(IResultCursor resultSet);
	}
}
