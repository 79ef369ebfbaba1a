namespace MelmeTro.includes
{
    partial class infoModal_rst
    {
        internal static string GetPathPart(object value, int key1, int key2) {
            return GetPathPart<string>(value, key1, key2);
        }
    }
}
