namespace MelmeTro
{
    partial class publish_rst
    {
        internal static System.Data.DataRow GetRowAt<T0>(object rows, int index, int key1, int key2) {
            return ((System.Data.DataRowCollection)rows)[index];
        }

        internal static System.Data.DataRow J<T0>(object rows, int index, int key1, int key2) {
            return ((System.Data.DataRowCollection)rows)[index];
        }
    }
}
