/*
 * Decryption counterpart of EZT built on the same 32-word key schedule, plus a guarded byte
 * parser.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace kwo170n
{
    internal sealed class EZj : EuH
    {

        private AttributeTypeIdentifier.F keySchedule;

        internal EZj(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            this.keySchedule = new AttributeTypeIdentifier.F();
            this.keySchedule.m = new uint[32];
            EZw.ce(key, 0, this.keySchedule.m);
            base.fun = true;
            base.fuo = true;
        }

        protected override void dG()
        {
            // CFB and OFB run the block routine forward even when decrypting, so those modes use
            // EZw.w as EZT's dq does; every other mode uses EZw.N.
            if (this.fut != CipherMode.CFB && this.fut != CipherMode.OFB) {
                EZw.N(this.fur, this.keySchedule.m);
                return;
            }
            EZw.w(this.fur, this.keySchedule.m);
        }

        /// <summary>
        /// Returns false without touching result unless check1 ^ check2 equals 34, for example 0
        /// and 34; otherwise byte.TryParse parses text, which must be a string or the cast throws.
        /// </summary>
        internal static bool A<T0, T1>(T1 text, NumberStyles styles, T0 provider, ref byte result, short check1, int check2) where T0 : IFormatProvider where T1 : class
        {
            if ((check1 ^ check2) - 34 != 0) {
                return false;
            }
            return byte.TryParse((string)(object)text, styles, provider, out result);
        }
    }
}
