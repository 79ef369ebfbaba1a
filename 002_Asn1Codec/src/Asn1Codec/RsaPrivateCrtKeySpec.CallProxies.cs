using System.Data;

namespace Asn1Codec
{
	internal sealed partial class RsaPrivateCrtKeySpec
	{
		internal static DataRowCollection GetTableRows<T>(T table, int key1, int key2) where T : DataTable
		{
			return table.Rows;
		}
	}
}
