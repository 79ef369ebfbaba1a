namespace kwo170n
{
	/// <summary>
	/// Converts a row into a column value: kU gives the value at the current row of the result set (null where
	/// there is none).
	/// </summary>
	public interface IColumnValueConverter
	{
		object kU(IResultCursor resultSet);
	}
}
