using System;

namespace Ciphers
{
	/// <summary>
	/// The GCM state GcmMode works on: the hash, counter and block buffers, the phase (0 IV, 1
	/// associated data, 2 payload), the bit counts, the H tables and the block cipher's key schedule
	/// and rounds; the tag is kept after the final block. Phase starts at -1 and Has96BitIv at true;
	/// GcmMode.Reset sets the rest.
	/// </summary>
	internal sealed class GcmState
    {
        public  byte[]   Ghash = null;
        public  byte[]   Counter = null;
        public  byte[]   InitialCounter = null;
        public  byte[]   Block = null;
        public  byte[]   PendingData = null;
        public  byte[]   Tag = null;
        public  int      CounterLimit = 0;
        public  int      Rounds = 0;
        public  bool     Has96BitIv = true;
        public  long     HeaderBits = 0;
        public  long     PayloadBits = 0;
        public  ulong[]  LowTable = null;
        public  ulong[]  HighTable = null;
        public  uint[]   KeySchedule = null;
        public  int      BlockOffset = 0;
        public  int      Phase = -1;


        public GcmState()
        {
        }

        /// <summary>
        /// text must be a string, or the cast throws. int.Parse throws on non-numeric or
        /// out-of-range text.
        /// </summary>
        internal static int ParseInteger<T0>(T0 text, int key, short salt) where T0 : class
        {
            return int.Parse((string)(object)text);
        }

        /// <summary>
        /// result must come from BeginGetResponse on this same request.
        /// </summary>
        internal static System.Net.WebResponse ReadResponse<T0, T1>(T1 request, T0 result, char key, int salt) where T0 : IAsyncResult where T1 : System.Net.WebRequest
        {
            return request.EndGetResponse(result);
        }
        internal static int w<T0>(T0 text, int key1, int key2) where T0 : class
        {
            return int.Parse((string)(object)text);
        }
    }
}
