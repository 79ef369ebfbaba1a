namespace EvdeFen.Functions
{
    using Asn1Codec;

    // Held for path builds only, while HOUR.cs is left out.
    public partial class HOUR
    {
        /// <summary>What a mirorel:enum keyword holds: its range and namespace, the flags of a run and the compiled delegates.</summary>
        internal sealed class HourClosure
        {
            internal FormatParser Target;
            internal FormatParser Source;
            internal bool IsNull;
            internal bool IsEmpty;
            internal ContextAction Left;
            internal ContextAction Right;
            internal ContextAction Result;
        }
    }
}
