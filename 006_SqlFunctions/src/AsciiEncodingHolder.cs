/*
 * Holds a private static reference to the .NET ASCII text encoding.
 */
namespace SqlFunctions
{
    internal class AsciiEncodingHolder
    {
        public AsciiEncodingHolder()
        {
        }
        private static readonly System.Text.Encoding mEncoding = System.Text.Encoding.ASCII;
    }
}
