namespace MelmeTro.help.odata
{
    partial class MirorelAdvancedHelpPage
    {
        internal static System.Text.StringBuilder F<T0>(object builder, char[] chars, int key1, int key2) {
            return ((System.Text.StringBuilder)builder).Append(chars);
        }
    }
}
