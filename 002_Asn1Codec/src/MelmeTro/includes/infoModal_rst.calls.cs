namespace MelmeTro.includes
{
    partial class infoModal_rst
    {
        internal static string GetPathPart<T0>(object value, int key1, int key2) {
            return ((string)value).ToLower();
        }
    }
}
