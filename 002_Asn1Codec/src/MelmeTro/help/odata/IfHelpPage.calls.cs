namespace MelmeTro.help.odata
{
    partial class IfHelpPage
    {
        internal static string NormalizeValue<T0>(T0 value, int key1, int key2) {
            return ((string)(object)value).Trim();
        }
    }
}
