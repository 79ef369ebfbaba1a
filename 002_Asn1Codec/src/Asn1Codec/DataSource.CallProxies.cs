namespace Asn1Codec
{
	internal sealed partial class DataSource
	{
		internal static System.Threading.SynchronizationContext GetSynchronizationContext(char key, short seed)
		{
			return System.Threading.SynchronizationContext.Current;
		}

		internal static bool ReaderHasRows<T0>(T0 reader, char key1, int key2) where T0 : System.Data.Common.DbDataReader
		{
			return reader.HasRows;
		}
	}
}
