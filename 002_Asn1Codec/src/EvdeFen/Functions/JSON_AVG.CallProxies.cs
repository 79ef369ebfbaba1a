namespace EvdeFen.Functions
{
    public partial class JSON_AVG
    {
        internal static System.TimeSpan GetUtcOffsetSpan<T0>(object zone, System.DateTime time, int key1, int key2) {
            return ((System.TimeZone)zone).GetUtcOffset(time);
        }
    }
}
