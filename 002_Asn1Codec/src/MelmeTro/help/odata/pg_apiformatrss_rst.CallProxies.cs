namespace MelmeTro.help.odata
{
    partial class pg_apiformatrss_rst
    {
        internal static void WriteNewLines<T0>(object writer, int key1, int key2) {
            ((System.IO.TextWriter)writer).WriteLine();
        }
    }
}
