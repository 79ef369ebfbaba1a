/*
 * Encryption transform that expands the key with EZw.ce into a 32-word schedule at construction,
 * then in dq passes the buffer fur with that schedule to EZw.w.
 */
using System.Security.Cryptography;

namespace kwo170n
{
    internal sealed class EZT : Euv
    {

        private MS.A keySchedule;

        internal EZT(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            this.keySchedule = new MS.A();
            this.keySchedule.i = new uint[32];
            EZw.ce(key, 0, this.keySchedule.i);
            base.fun = true;
            base.fuo = true;
        }

        protected override void dq()
        {
            EZw.w(this.fur, this.keySchedule.i);
        }
    }
}
