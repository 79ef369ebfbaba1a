namespace EvdeFen.Functions
{
    public partial class SMALLDATETIMEFROMPARTS
    {
        /// <summary>The state of Asn1Codec.OutputWriter: its parser and writer, the listener, the input and output files and streams.</summary>
        internal struct DateParseState
        {
            internal Asn1Codec.XmlParser Owner;
            internal Asn1Codec.IndentingXmlWriter Context;
            internal Asn1Codec.IXmlListener Target;
            internal string Name;
            internal string Label;
            internal Asn1Codec.StreamAdapter FirstKey;
            internal Asn1Codec.StreamAdapter SecondKey;
            internal bool IsActive;
            internal bool IsClosed;
            internal bool IsReady;
        }
    }
}
