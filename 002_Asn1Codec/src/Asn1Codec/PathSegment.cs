/*
 * Classifies one segment of a slash-separated JSON path. JsonWriter2 uses the kind to decide
 * whether the segment opens an array, writes a property name inside an object, or stays a
 * top-level name that never needs closing.
 */
namespace Asn1Codec
{
    internal sealed class PathSegment : KeyBase
    {
        private string text;

        public PathSegment(string text, bool nested)
        {
            this.kind = new ProviderLimits.ValueHolder();
            this.text = "";
            // The starting kind of 5 is always replaced by DetermineKind before the constructor
            // ends.
            int initialKind = 5;
            this.kind.Value = initialKind;
            this.text = text;
            int detectedKind = PathSegment.DetermineKind(text, nested);
            this.kind.Value = detectedKind;
        }

        public string GetText3()
        {
            return this.text;
        }

        public int GetKind()
        {
            return this.kind.Value;
        }

        public bool IsIndexed()
        {
            return this.kind.Value == 1;
        }

        public bool IsNamed()
        {
            return this.kind.Value == 0;
        }

        /// <summary>
        /// Text whose first character is '[' and that has ']' after position zero gives 1, indexed.
        /// Otherwise a segment from a path of more than one segment gives 0, named, and a
        /// single-segment name gives 2, which neither opens nor closes a container.
        /// </summary>
        private static int DetermineKind(string text, bool nested)
        {
            if (!BufferHelper.IsNullOrEmpty(text) && ColumnVisitor.ReadCharAt<string>(text, 0, '\u03A2', 'ύ') == '[' && ResponseState.FindCharIndex<string>(text, ']', '˕', '\u02e9') > 0)
            {
                return 1;
            }
            return nested ? 0 : 2;
        }

        private ProviderLimits.ValueHolder kind;
    }
}
