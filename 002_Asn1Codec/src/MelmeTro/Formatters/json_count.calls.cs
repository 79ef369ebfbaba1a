namespace MelmeTro.Formatters
{
    public partial class json_count
    {
        internal static System.Text.StringBuilder AppendText<T0, T1>(object builder, object text, int key1, int key2) {
            return ((System.Text.StringBuilder)builder).Append((string)text);
        }

        internal static System.Text.StringBuilder l<T0, T1>(object builder, object text, int key1, int key2) {
            return ((System.Text.StringBuilder)builder).Append((string)text);
        }
    }
}
