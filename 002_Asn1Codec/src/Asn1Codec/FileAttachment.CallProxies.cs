namespace Asn1Codec
{
    internal sealed partial class FileAttachment
    {
        internal static object GetListItem<T0>(T0 list, int index, int key1, int key2) {
            return ((System.Collections.ArrayList)(object)list)[index];
        }

        internal static System.Text.StringBuilder h<T0>(T0 builder, long value, int key1, int key2) {
            return ((System.Text.StringBuilder)(object)builder).Append(value);
        }
    }
}
