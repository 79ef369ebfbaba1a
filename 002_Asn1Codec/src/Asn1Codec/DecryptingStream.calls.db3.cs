using System.Data;
using System.Data.Common;

namespace Asn1Codec
{
	internal sealed partial class DecryptingStream
	{
		internal static DataTable ReadSchemaTable<T0, T1>(T0 connection, T1 collectionName, int key1, int key2) where T0 : DbConnection where T1 : class
		{
			DataTable result = connection.GetSchema(collectionName as string);
			return result;
		}
	}
}
