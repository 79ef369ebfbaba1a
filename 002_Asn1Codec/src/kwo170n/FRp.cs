/*
 * Reads bytes from an FRL source through a 131072-byte buffer. bM hands out one byte at a time and
 * refills the buffer through y when it runs dry, and cY and jR build block reads on top of bM. K
 * is the next read position and H the number of valid bytes, so K >= H means the buffer is spent.
 */
using System;
using kwo170n;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security;
using System.Windows.Forms;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.Hosting;

namespace kwo170n
{
    internal sealed class FRp : StreamWrapperBase
    {
        public override int bM()
        {
            int o = -1;
            if ((K >= H))
            {
                y();

                // After a refill, H is 0 only when the source returned nothing, and that ends the
                // data.
                if (H == 0) return o;
            }

            // Masking with 255 keeps data bytes in 0..255, so -1 can only mean end of data.
            return jbn[K++ ] & 255;
        }

        public override int jR(byte[] buff)
        {
            int ret = cY(buff, 0, buff.Length);

            return ret;
        }

        public override int cY(byte[] buff, int offset, int len)
        {
            int b;

            if (buff == null) throw new NullReferenceException();
            if ((offset < 0) || (len < 0) || (len > buff.Length - offset)) throw new Exception();
            if (len == 0) return 0;

            b = bM();

            if (b == -1) return -1;

            buff[offset] = (byte)b;

            int i = 1;
            // An IOException after the first byte ends the loop and returns the count read so far.
            // For example, len 5 with only 3 bytes left returns 3.
            try
            {
                for (; i < len; i++)
                {
                    b = bM();

                    if (b == -1) break;

                    buff[offset + i] = (byte)b;
                }
            }
            catch (IOException) { }

            return i;
        }

        internal FRp(FRL _stream)
        {
            m_stream = _stream;
        }

        // vars
        FRL m_stream = null;

        // methods
        protected internal void y()
        {
            // A null source throws CodedException 0x69 with FgL.pH's message instead of reporting
            // end of data.
            if (m_stream == null)
            {
                throw new CodedException(0x69, FgL.pH(0x69));
            }

            K = 0;
            H = 0;
            // Reads at most 131072 bytes, the full buffer. K and H are zeroed first, so an empty
            // or failed read leaves the buffer spent.
            int n = m_stream.Q(jbn, 131072);
            if (n > 0)
            {
                H = n;
            }
        }

        protected internal byte[] jbn = new byte[131072];

        protected internal int K = 0;

        protected internal int H = 0;

        [StructLayout(LayoutKind.Auto)]
        internal struct akp
        {
            internal UInt32 K;

            internal UInt32 H;
        }

        /// <summary>
        /// Formats only when check ^ key equals 52 and returns null otherwise. The update to
        /// SaslPlainMechanism.S runs in both cases.
        /// </summary>
        internal static string T<T0, T1>(T1 format, T0 argument, char check, char key) where T1 : class
        {
            string result = null;

            if (((check ^ key) - 52) == 0)
            {
                result = String.Format((string)(object)format, (object)argument);
            }

            SaslPlainMechanism.S[124] = (SaslPlainMechanism.S[124] | SaslPlainMechanism.S[31]) & 211;
            return result;
        }
    }
}
