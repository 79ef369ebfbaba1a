namespace EvdeFen.Functions
{
    public partial class ASIN
    {
        internal sealed class TextParts
        {
            internal string First;
            internal string Second;
            internal string Label;

            internal TextParts()
            {
            }
        }
    }
}
