namespace MelmeTro.OdataOps
{
    public partial class ListSchemaColumns
    {
        internal static void R<T0, T1>(object command, object text, int key1, int key2) {
            ((System.Data.Common.DbCommand)command).CommandText = (string)text;
        }
    }
}
