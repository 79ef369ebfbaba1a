namespace Asn1Codec
{
    public partial class ColumnMetadataResolver
    {
        internal static void SetParameterValue<T0, T1>(T1 parameter, T0 value, int key1, int key2) where T1 : System.Data.Common.DbParameter {
            parameter.Value = value;
        }
    }
}
