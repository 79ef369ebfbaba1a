namespace Asn1Codec
{
    internal static partial class SymmetricCipher3
    {
        internal static void RunStateMachine(int key1, int key2) {
            System.GC.Collect();
        }
    }
}
