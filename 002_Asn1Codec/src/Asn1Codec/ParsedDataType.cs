namespace Asn1Codec
{
    /// <summary>
    /// A column type as read from SQL: its name and the sizes between the parentheses after it
    /// (length or precision, then scale).
    /// </summary>
    public sealed class ParsedDataType
    {
        private readonly string dataType;
        private readonly string[] sizes;

        public ParsedDataType(string dataType, string[] sizes)
        {
            this.dataType = dataType;
            this.sizes = sizes;
        }

        public string GetDataType()
        {
            return dataType;
        }

        public string[] GetSizes()
        {
            return sizes;
        }

        public string J()
        {
            return GetDataType();
        }

        public string[] P()
        {
            return GetSizes();
        }
    }
}
