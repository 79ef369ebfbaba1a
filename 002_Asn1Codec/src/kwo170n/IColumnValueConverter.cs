namespace kwo170n
{
	/// <summary>
	/// A computed column: kU gives its value at the current row of the result set (null where
	/// there is none).
	/// </summary>
	public interface IColumnValueConverter
	{
		object kU(IResultCursor resultSet);
	}
}
