namespace EvdeFen.Sql
{
	/// <summary>
	/// What is known of a selected column once its statement is resolved: the column's details,
	/// the name it had before rewriting, and a formula or constant that gives its value.
	/// </summary>
	public class SqlColumnMeta
	{
		private ColumnInfo _info;

		public string OriginalName;
		public IFormula Formula;
		public bool EvaluateFormula;
		public SqlValue SqlConstant;
		public bool EvaluateConstant;

		public SqlColumnMeta(ColumnInfo info)
		{
			_info = info;
		}

		public ColumnInfo GetInfo()
		{
			return _info;
		}

		public void SetInfo(ColumnInfo info)
		{
			_info = info;
		}
	}

	public abstract partial class SqlColumn
	{
		private SqlColumnMeta _metadata;

		public SqlColumnMeta GetMetadata()
		{
			return _metadata;
		}

		public void SetMetadata(SqlColumnMeta metadata)
		{
			_metadata = metadata;
		}
	}
}
