using System;

namespace Ciphers
{
	/// <summary>
	/// Plain state holder. Index starts at -1 and IsEnabled at true; every other field starts at
	/// zero or null.
	/// </summary>
	internal sealed class GcmState
    {
        public  byte[]   Input = null;
        public  byte[]   Output = null;
        public  byte[]   Buffer = null;
        public  byte[]   Iv = null;
        public  uint     Flags = 0;
        public  int      Length = 0;
        public  bool     IsEnabled = true;
        public ulong Seed = 0;
        public ulong Mask = 0;
        public  ulong[]  Words = null;
        public  ulong[]  Table = null;
        public  byte[]   Checksum = null;
        public  uint[]   State = null;
        public  int      Offset = 0;
        public  int      Index = -1;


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
