using System.Data;

namespace Asn1Codec
{
	internal sealed partial class ProcessState
	{
		/// <summary>
		/// The column name is cast with "as string", so a non-string name becomes null before the
		/// row lookup.
		/// </summary>
		internal static object ReadColumnValue<T0, T1>(T1 row, T0 columnName, int code, int seed)
		where T0 : class where T1 : DataRow
		{
			return row[columnName as string];
		}
	}
}
