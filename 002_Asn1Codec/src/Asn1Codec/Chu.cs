namespace Asn1Codec
{
	/// <summary>
	/// Defined nowhere: the result holder of MultipleResultSet (its batch and current result) and
	/// the integer parse behind ApiServerConnectionBase's timeout setting.
	/// </summary>
	internal static class Chu
	{
		internal static int i<T>(T text, int key1, int key2) where T : class
		{
			return int.Parse((string)(object)text);
		}

		internal sealed class ResultSetHolder
		{
			internal StatementBatch P;

			internal EvdeFen.Sql.IResultSet s;
		}
	}
}
