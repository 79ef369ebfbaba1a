/*
 * Passes reads through to an inner stream and copies every byte read to a trace target under a
 * stage name. Before any data, the constructor writes the stage's MIME header to the same target.
 * Tracing happens only while the target's T() returns true. Two static helpers follow: one closes
 * or disposes a stream, and one assigns a data adapter's select command. Both run as state loops
 * keyed by their int and char arguments.
 */
using System.IO;
namespace kwo170n
{
    internal sealed class Fdn : StreamWrapperBase
    {
        private FdB trace;
        private EdY.SharedText traceSettings;
        /// <summary>
        /// Sets the inner stream (gnb) and the trace target before WriteHeader, because WriteHeader
        /// relies on both. A null stage name is stored as an empty string.
        /// </summary>
        public Fdn(StreamWrapperBase inner, FdB traceTarget, string stageName, string header)
        {
            traceSettings = new EdY.SharedText();
            traceSettings.F = "";
            trace = null;
            gnb = null;
            gnb = inner;
            trace = traceTarget;
            if (stageName == null)
            {
                stageName = "";
            }

            traceSettings.F = stageName;
            WriteHeader(header);
        }

        public override int bh()
        {
            return gnb.bh();
        }

        public override int bM()
        {
            // A value of -1 means end of stream and is returned without tracing. Any other value
            // is traced as its low byte.
            int value = gnb.bM();
            if (value != -1)
            {
                byte[] buffer = new byte[1];
                buffer[0] = (byte) (value & 255);
                WriteTrace(buffer, 0, 1);
            }

            return value;
        }

        public override int cY(byte[] buffer, int offset, int count)
        {
            // count is replaced by the number of bytes actually read. Only a positive result is
            // traced, so end of stream and empty reads write nothing.
            count = gnb.cY(buffer, offset, count);
            if (count > 0)
            {
                WriteTrace(buffer, offset, count);
            }

            return count;
        }

        public override void bF()
        {
            gnb.bF();
        }

        /// <summary>
        /// Writes nothing when tracing is off, when the header is null, or when aR.h reports 0 for
        /// it. If the header fails the "\r\n\r\n" check, it gets one CRLF when the "\r\n" check
        /// passes and two otherwise. The header is then converted to bytes and traced under the
        /// stage name.
        /// </summary>
        private void WriteHeader(string header)
        {
            if (trace == null || !trace.T())
            {
                return;
            }

            if (header == null || aR.h<string>(header, 'V', '3') == 0)
            {
                return;
            }

            if (!FRC.F<string, string>(header, "\r\n\r\n", 315, 257))
            {
                if (FRC.F<string, string>(header, "\r\n", 509, 455))
                {
                    header = TwoPartConcatProxy.B<string, string>(header, "\r\n", 'ǎ', 478);
                }
                else
                {
                    header = TwoPartConcatProxy.B<string, string>(header, "\r\n\r\n", 'ÿ', 239);
                }
            }

            byte[] bytes = (byte[]) TextByteUtil.HP(header);
            trace.h(traceSettings.F, bytes, 0, bytes.Length);
        }

        private void WriteTrace(byte[] buffer, int offset, int count)
        {
            if (trace != null && trace.T())
            {
                trace.h(traceSettings.F, buffer, offset, count);
            }
        }

        /// <summary>
        /// Starts in the default state, which resets the counter and moves to state 0. There the
        /// value ((check ^ key) - 1) ^ counter picks the branch. With counter 0, check ^ key == 2
        /// leads to state 7 and Dispose. A value of 0 or any other value takes its next state from
        /// a table entry.
        /// </summary>
        internal static void i<T0>(T0 stream, int key, int check) where T0 : Stream
        {
            int counter = 0;
            int limit, step;
            byte[] keyTable = wF.y;
            char[] charTable = nXQ.DK;
            int[] intTable = SaslPlainMechanism.S;
            int state = 9;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        switch ((check ^ key) - 1 ^ counter)
                        {
                            case 0:
                                state = keyTable[161] - 92;
                                break;
                            case 1:
                                state = 7;
                                break;
                            default:
                                state = 2;
                                break;
                        }

                        break;
                    case 1:
                    case 3:
                    case 4:
                        state = 0;
                        break;
                    case 2:
                        state = charTable[282] - 62855;
                        break;
                    case 5:
                        stream.Close();
                        state = 8;
                        break;
                    case 6:
                    case 10:
                        return;
                    case 7:
                        stream.Dispose();
                        state = 8;
                        break;
                    case 8:
                        counter++;
                        step = 58;
                        limit = 735;
                        // 735 - 58 * 5 = 445, which is below 3675, so this always moves to state 6
                        // and returns. At most one Close or Dispose happens per call.
                        state = 3675 > limit - step * 5 ? 6 : intTable[43] - 50270;
                        break;
                    default:
                        counter = 0;
                        state = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Begins with counter 0 and state 0, since keyTable[22] minus itself is 0. When (key ^
        /// check) - 37 is 0, state 4 assigns command as the adapter's SelectCommand. Otherwise the
        /// next state comes from keyTable[87].
        /// </summary>
        internal static void C<T0, T1>(T1 adapter, T0 command, int key, char check) where T0 : System.Data.Common.DbCommand where T1 : System.Data.Common.DbDataAdapter
        {
            int counter = 0, parity = 0;
            byte[] keyTable = wF.y;
            char[] charTable = nnu.DF;
            int state = 6;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        switch ((key ^ check) - 37 ^ counter)
                        {
                            case 0:
                                state = 4;
                                break;
                            default:
                                state = keyTable[87];
                                break;
                        }

                        break;
                    case 1:
                    case 4:
                        adapter.SelectCommand = command;
                        state = 8;
                        break;
                    case 2:
                        state = keyTable[142] - 83;
                        break;
                    case 3:
                    case 5:
                    case 9:
                        return;
                    case 7:
                        state = parity % 2 != 0 ? 0 : 3;
                        break;
                    case 8:
                        counter++;
                        // parity ends as check * check + check, a product of two consecutive
                        // integers. It is always even, and int wrap-around keeps it even. So
                        // whenever state 7 is reached, it goes to state 3 and returns.
                        parity = check * check;
                        // Rewrites an entry of the shared wF.y table, which both helpers here also
                        // read, as a side effect of every pass through this state.
                        wF.y[39] = (byte) ((wF.y[39] | Rgd.DG[145]) & 106);
                        parity = check + parity;
                        state = charTable[307] - 14522;
                        break;
                    default:
                        counter = 0;
                        state = keyTable[22] - keyTable[22];
                        break;
                }
            }
        }
    }
}
