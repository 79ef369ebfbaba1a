namespace EvdeFen.Functions
{
	/// <summary>
	/// Return data type codes the functions name, as kwo170n.ColumnDescription holds them.
	/// </summary>
	internal static class Types
	{
		public const int Double = kwo170n.ColumnDescription.DOUBLE;
		public const int Int = kwo170n.ColumnDescription.INTEGER;
		public const int Long = kwo170n.ColumnDescription.BIGINT;
		public const int String = kwo170n.ColumnDescription.STRING;
		public const int DateTime = kwo170n.ColumnDescription.DATETIME;
		public const int Any = kwo170n.ColumnDescription.ANY;
	}

	internal static class DataTypes
	{
		public const int DATETIME = kwo170n.ColumnDescription.DATETIME;
		public const int CHAR = kwo170n.ColumnDescription.STRING;
	}
}
