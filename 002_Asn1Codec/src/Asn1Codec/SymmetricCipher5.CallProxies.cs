namespace Asn1Codec
{
    public partial class SymmetricCipher5
    {
        /// <summary>Call proxy: the milliseconds since the system started.</summary>
        internal static int GetElapsedTicks(int key1, int key2) {
            return System.Environment.TickCount;
        }
    }
}
