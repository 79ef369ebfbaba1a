/*
 * Sets up a CipherEngine with the fixed value 6 and a key size of 2048.
 */
namespace Asn1Codec
{
    internal sealed class TimedLockHelper: CipherEngine
    {
        public TimedLockHelper(object owner, object context): base(owner, context, 6)
        {
            SetKeySize(2048);
        }
    }
}
