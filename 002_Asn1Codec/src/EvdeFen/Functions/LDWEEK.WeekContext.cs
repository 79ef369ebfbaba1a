using Asn1Codec;

namespace EvdeFen.Functions
{
    public partial class LDWEEK
    {
        /// <summary>What a BDC model writer holds: the current item, the title read from it, the
        /// settings parsed from its odata:sharepoint value, the operation's info and its key
        /// attributes by name.</summary>
        internal struct WeekContext
        {
            internal FeedElement Zone;
            internal string Label;
            internal TypedHashtable<string, string> Lookup;
            internal OperationInfo Sorter;
            internal ObjectHashtable Unit;
        }
    }
}
