using System;

namespace MelmeTro
{
    public partial class MIRORELHttpModule
    {
        /// <summary>Call proxy: parses a date; false when the text is not one.</summary>
        internal static bool TryParseDate<T0>(T0 text, ref DateTime value, int key1, int key2) where T0 : class
        {
            return DateTime.TryParse((string)(object)text, out value);
        }
    }
}
