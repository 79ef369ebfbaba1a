namespace Asn1Codec
{
    internal static partial class DataReaderHelper
    {
        internal static bool ReadNext<T0>(T0 reader, int key1, int key2) where T0 : System.Data.Common.DbDataReader {
            return reader.Read();
        }
    }
}
