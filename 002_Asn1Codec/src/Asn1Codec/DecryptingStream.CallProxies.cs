using System.Data;
using System.Data.Common;

namespace Asn1Codec
{
	internal sealed partial class DecryptingStream
	{
		/// <summary>Call proxy: copies length elements from source at sourceIndex into destination at destinationIndex.</summary>
		internal static void k<T0, T1>(T0 source, int sourceIndex, T1 destination, int destinationIndex, int length, int key1, int key2)
		{
			System.Array.Copy((System.Array)(object)source, sourceIndex, (System.Array)(object)destination, destinationIndex, length);
		}

		internal static DataTable ReadSchemaTable<T0, T1>(T0 connection, T1 collectionName, int key1, int key2) where T0 : DbConnection where T1 : class
		{
			return connection.GetSchema(collectionName as string);
		}
	}
}
