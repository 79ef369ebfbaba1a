using System;
using System.Net;
using System.Security.Cryptography;


namespace Asn1Codec
{
    internal sealed partial class Md4Hash
    {
        /// <summary>
        /// A step loop whose transitions are read from shared tables. The timeout is assigned only
        /// in step 8, and the method returns only from step 3 or step 6.
        /// </summary>
        internal static void SetReadWriteTimeout<T0>(T0 request, int timeout, short seed, int key) where T0 : HttpWebRequest
        {
            int counter = 0, check = 0;
            byte[] payload = MelmeTro.AppOps.PersistOAuthSettings.Payload;
            char[] charBuffer = MelmeTro.src.listProceduresParameters_mirorel.CharBuffer;
            byte[] sharedBuffer = MelmeTro.BeldeVio.ListFeeds.SharedBuffer;
            byte[] cachedBytes = RsaRawKey.CachedBytes;
            int step = 0;
            while (true)
            {
                switch (step)
                {
                    case 1:
                        // Picks the next step from the parity of check, which is seed * seed +
                        // seed.
                        step = check % 2 != 0 ? 7 : 6;
                        break;
                    case 2:
                    case 4:
                        step = sharedBuffer[223] * 9;
                        break;
                    case 3:
                    case 6:
                        return;
                    case 7:
                        // Step 8 is taken only when ((key ^ seed) - 95) ^ counter is zero.
                        step = (((key ^ seed) - 95) ^ counter) == 0 ? 8 : charBuffer[126] - 38967;
                        break;
                    case 8:
                        request.ReadWriteTimeout = timeout;
                        // Goes on to the shared counter update after the timeout has been set.
                        goto case 5;
                    case 5:
                    case 9:
                        counter++;
                        check = seed * seed;
                        check = seed + check;
                        step = cachedBytes[31] - 179;
                        break;
                    default:
                        // counter starts again from 0 whenever this default step runs.
                        counter = 0;
                        step = payload[96] - 222;
                        break;
                }
            }
        }
    }
}
