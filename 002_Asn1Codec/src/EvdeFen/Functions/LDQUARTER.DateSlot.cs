namespace EvdeFen.Functions
{
    public partial class LDQUARTER
    {
        /// <summary>The endpoint of a proxy setting (HttpAuthSettings keeps it here).</summary>
        internal struct DateSlot
        {
            /// <summary>Password.</summary>
            internal string Source;
            /// <summary>Port.</summary>
            internal int Start;
            /// <summary>Host.</summary>
            internal string Target;
            /// <summary>Prefer SSL.</summary>
            internal bool IsEmpty;
        }
    }
}
