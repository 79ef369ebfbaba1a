namespace MelmeTro.help.odata
{
    partial class IfHelpPage
    {
        internal static string NormalizeValue(object value) {
            return ((string)value).Trim();
        }
    }
}
