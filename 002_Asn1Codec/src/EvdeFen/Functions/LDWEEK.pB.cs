using Asn1Codec;

namespace EvdeFen.Functions
{
    public partial class LDWEEK
    {
        /// <summary>What a BDC model writer holds: the current item and the title read from it.</summary>
        internal struct WeekContext
        {
            internal FeedElement Zone;
            internal string Label;
        }
    }
}
