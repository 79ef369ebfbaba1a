namespace MelmeTro.includes
{
    partial class uiInputBox_rst
    {
        internal static bool HasKey<T0, T1>(T0 table, T1 key, int code, short tag) where T0 : System.Collections.Hashtable {
            return table.ContainsKey((object)key);
        }
    }
}
