/*
 * Derives SHA-224 from Sha256Algorithm, reusing its block processing and padding. It replaces the
 * eight starting words and sets a 224-bit size, so the base HashFinal emits only 28 bytes. The two
 * static helpers set a request's proxy and return the current culture.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;

namespace Ciphers

{
    internal sealed partial class Sha224Algorithm : Sha256Algorithm
    {
        public Sha224Algorithm()
        {
            HashSizeValue = 224;

            try
            {
                // Any exception from this call is swallowed.
                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 572, '\u0215');
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Building a Sha224Algorithm keeps the 224-bit size, since CopyTo copies only hashing
        /// state.
        /// </summary>
        public override object Clone()
        {
            object clone = new Sha224Algorithm();
            CopyTo((Sha224Algorithm)clone);
            return (Sha224Algorithm)clone;
        }

        public override void Initialize()
        {
            // The base call resets counters and flags; all eight words are then overwritten.
            base.Initialize();

            HashWords[0x0] = 0xC1059ED8;
            HashWords[0x1] = 0x367CD507;
            HashWords[0x2] = 0x3070DD17;
            HashWords[0x3] = 0xF70E5939;
            HashWords[0x4] = 0xFFC00B31;
            HashWords[0x5] = 0x68581511;
            HashWords[0x6] = 0x64F98FA7;
            HashWords[0x7] = 0xBEFA4FA4;
        }

        internal static void ApplyProxy<T0, T1>(T1 webRequest, T0 value, int i, char c) where T0 : IWebProxy where T1 : WebRequest
        {
            webRequest.Proxy = value;
        }



        internal static CultureInfo GetCulture(int i, short s)
        {
            return CultureInfo.CurrentCulture;
        }
    }
}
