namespace EvdeFen.Sql
{
	/// <summary>
	/// A statement being executed that hands out the data access its parts read through
	/// (BaseDataStatement and the other statement bases implement it).
	/// </summary>
	public interface IDataStatement
	{
		IDataAccess CreateDataContextChain(DataAccessOptions options);
	}
}
