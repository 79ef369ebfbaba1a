namespace MelmeTro
{
    public partial class MIRORELData
    {
        internal static void CloseReader<T0>(object reader, int key1, int key2) {
            ((System.Data.Common.DbDataReader)reader).Close();
        }

        internal static string FormatNumber<T0>(ref int value, string format, int key1, int key2) {
            return value.ToString(format);
        }
    }
}
