namespace MelmeTro.help.odata
{
    partial class CalviLia_p_Logfile_rst
    {
        internal static void SuppressFinalization<T0>(object obj, int key1, int key2) {
            System.GC.SuppressFinalize(obj);
        }
    }
}
