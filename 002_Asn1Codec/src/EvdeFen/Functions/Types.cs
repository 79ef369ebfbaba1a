namespace EvdeFen.Functions
{
	/// <summary>
	/// Return data type codes the functions name, as kwo170n.ESn holds them.
	/// </summary>
	internal static class Types
	{
		public const int Double = kwo170n.ESn.DOUBLE;
		public const int Int = kwo170n.ESn.INTEGER;
		public const int Long = kwo170n.ESn.BIGINT;
		public const int String = kwo170n.ESn.STRING;
		public const int DateTime = kwo170n.ESn.DATETIME;
		public const int Any = kwo170n.ESn.ANY;
	}

	internal static class DataTypes
	{
		public const int DATETIME = kwo170n.ESn.DATETIME;
		public const int CHAR = kwo170n.ESn.STRING;
	}
}
