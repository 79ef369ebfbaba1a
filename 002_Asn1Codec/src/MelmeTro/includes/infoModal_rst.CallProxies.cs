namespace MelmeTro.includes
{
    partial class infoModal_rst
    {
        // The key pair picks the call: 56 gives the file name of a path, the others the lower-cased value.
        internal static string GetPathPart<T0>(object value, int key1, int key2) {
            return (key1 ^ key2) == 56 ? System.IO.Path.GetFileName((string)value) : ((string)value).ToLower();
        }

        internal static string GetPathPart(object value, int key1, int key2) {
            return GetPathPart<string>(value, key1, key2);
        }

        internal static string GetPathPart(object value) {
            return ((string)value).ToLower();
        }
    }
}
