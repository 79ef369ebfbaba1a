/*
 * Keeps a private separator, defaulting to an equals sign, and an empty value.
 */
namespace SqlFunctions
{
    internal class PairFormat
    {
        internal PairFormat()
        {
        }

        private string mSeparator = "=";
        private string mValue = "";
    }
}
