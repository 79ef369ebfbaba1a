namespace MelmeTro.help.odata
{
    partial class IfHelpPage
    {
        internal static string NormalizeValue<T0>(object value, int key1, int key2) {
            return ((string)value).Trim();
        }

        internal static string NormalizeValue(object value, int key1, int key2) {
            return ((string)value).Trim();
        }

        internal static string NormalizeValue(object value) {
            return ((string)value).Trim();
        }
    }
}
