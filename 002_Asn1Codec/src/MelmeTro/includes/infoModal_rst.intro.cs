namespace MelmeTro.includes
{
    partial class infoModal_rst
    {
        internal static string GetPathPart(object value) {
            return ((string)value).ToLower();
        }
    }
}
