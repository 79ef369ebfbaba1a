/*
 * Serves one data connection for an owning RLS object b. It copies listen settings from the owner,
 * accepts a single incoming socket, and then either sends a local stream or routes received bytes
 * by the operation code set through B. Operation 2 sends from gwz inside YY. Operation 3 writes
 * received bytes to the stream given to f(StreamWrapperBase), 1 passes raw bytes to the owner, and
 * 4 to 6 pass decoded text. Progress, start and end notices and log text go back to the owner. An
 * optional FSp object from K(bool, int) converts data in both directions and makes text arrive as
 * whole lines.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace kwo170n
{
    internal sealed class RLH : RLL
    {
        /// <summary>
        /// Running byte count reported to the owner. It is set by K(long) and grows with each sent
        /// chunk or received buffer.
        /// </summary>
        private long m_bytesTransferred;
        /// <summary>
        /// Q is the operation code and W the destination stream. t is the optional converter, J the
        /// unfinished last line held between received chunks, and i the keep-polling flag used
        /// while sending.
        /// </summary>
        private nOF.acj m_state;

        public RLH(RLS owner, object cookie)
            : base(cookie)
        {
            m_state = new nOF.acj();
            b = null;
            m_bytesTransferred = 0;
            m_state.Q = 0;
            gwz = null;
            m_state.W = null;
            gxa = false;
            m_state.t = null;
            m_state.J = null;
            m_state.i = false;
            // N is the wait handed to RdQ.B during sending; r and a read and change it.
            base.N = 1;
            b = owner;
            WN(true);
            FG(ComponentCore.b);
        }

        /// <summary>
        /// Prepares listening from the owner's settings without calling the base jp. The backlog is
        /// copied only when b.Q() holds, and the local host only when TextByteUtil.ca is false for
        /// the owner's W. gxa is then raised, so YY holds off while it stays set.
        /// </summary>
        public void f()
        {
            this.YB(b.w());
            if (b.Q())
            {
                this.i(b.K());
            }

            r(b.X());
            if (!TextByteUtil.ca(((RdL)b).W))
            {
                this.dn(b.bo());
            }

            Fh(false);
            gxa = true;
            v(true, false);
        }

        /// <summary>
        /// Uses the same settings as f, except that the local host is always copied. gxa is raised
        /// only when activating, and base.jp then creates, binds and starts the listener.
        /// </summary>
        public override void jp(bool value)
        {
            this.YB(b.w());
            if (b.Q())
            {
                this.i(b.K());
            }

            r(b.X());
            this.dn(b.bo());
            Fh(false);
            if (value)
            {
                gxa = true;
            }

            base.jp(value);
        }

        /// <summary>
        /// Clearing gxa releases the wait loop at the start of YY.
        /// </summary>
        public void P()
        {
            gxa = false;
        }

        public override void de(int value)
        {
            base.de(value);
        }

        public void L(StreamWrapperBase file)
        {
            gwz = file;
        }

        public void f(StreamWrapperBase file)
        {
            m_state.W = file;
        }

        public void K(long bytesTransferred)
        {
            m_bytesTransferred = bytesTransferred;
        }

        /// <summary>
        /// A null exception is dropped; any other exception goes to the owner.
        /// </summary>
        public override void dl(Exception ex)
        {
            if (ex != null)
            {
                b.dl(ex);
            }
        }

        public int D()
        {
            return m_state.Q;
        }

        /// <summary>
        /// Codes 1 to 3 and codes 4 to 6 switch WN and Fr in opposite ways. Any other code is
        /// stored without changing them.
        /// </summary>
        public void B(int operation)
        {
            m_state.Q = operation;
            switch (operation)
            {
                case 1:
                case 2:
                case 3:
                    WN(false);
                    Fr(ComponentCore.gfr);
                    break;
                case 4:
                case 5:
                case 6:
                    Fr(ComponentCore.U);
                    WN(true);
                    break;
            }
        }

        public void K(bool enableConversion, int lineLength)
        {
            if (enableConversion)
            {
                m_state.t = new FSp();
                // The converter gets two thirds of lineLength; for example, 90 gives 60. Enabling
                // also discards any held partial line.
                m_state.t.i((int)(lineLength / 9d * 6d));
                WN(false);
                Fr(ComponentCore.gfr);
                m_state.J = null;
            }
            else
            {
                // Disabling calls y on the converter and drops it, so later data passes through
                // unchanged.
                if (m_state.t != null)
                {
                    m_state.t.y();
                    m_state.t = null;
                }
            }
        }

        public bool E()
        {
            return m_state.i;
        }

        public void u(bool value)
        {
            m_state.i = value;
        }

        public int r()
        {
            return base.N;
        }

        public void a(int value)
        {
            base.N = value;
        }

        /// <summary>
        /// Decodes bytes with the owner's gfz and passes text to b.u with the operation code. With
        /// a converter active, the text is cut at CRLF and only finished lines go out. A last piece
        /// that FRC.F does not mark as closed waits in J and is joined to the front of the next
        /// chunk's first piece. For example, "ab" held, followed by "cd\r\n", yields "abcd".
        /// </summary>
        private void FireTextLines(byte[] data, int operation)
        {
            string text = b.gfz.K(data);
            if (m_state.t != null)
            {
                string[] lines = (string[])TextByteUtil.Bv(text, "\r\n");
                for (int index = 0; index < lines.Length; index++)
                {
                    if (index == lines.Length - 1 && !FRC.F<string, string>(text, "\r\n", 612, 606))
                    {
                        // A chunk that is only an unfinished piece extends the held text instead
                        // of replacing it.
                        if (index == 0 && m_state.J != null)
                        {
                            m_state.J = m_state.J + lines[index];
                        }
                        else
                        {
                            m_state.J = lines[index];
                        }
                    }
                    else
                    {
                        if (index == 0 && m_state.J != null)
                        {
                            lines[index] = TwoPartConcatProxy.B<string, string>(m_state.J, lines[index], 'è', 248);
                            m_state.J = null;
                        }

                        b.u(lines[index], operation);
                    }
                }
            }
            else
            {
                b.u(text, operation);
            }
        }

        /// <summary>
        /// A new client is accepted only while mI() is false.
        /// </summary>
        protected internal override bool ss()
        {
            return !mI();
        }

        /// <summary>
        /// Records the client's remote host and hands the socket over. It then stops the listener,
        /// so no further clients are accepted. Returning true keeps the accept loop from closing
        /// the socket.
        /// </summary>
        protected internal override bool jn(Socket socket)
        {
            string remoteHost = HashtableProxy.SR(socket) as string;
            // When the peer matches b.mh() but not b.mV(), and b.Q() holds, b.mV() is recorded as
            // the remote host instead.
            if (StringEqualsProxy.Q<string, string>(remoteHost, b.mh(), 524, 566) && !StringEqualsProxy.Q<string, string>(remoteHost, b.mV(), 405, 431) && b.Q())
            {
                this.Fk(b.mV());
            }
            else
            {
                this.Fk(remoteHost);
            }

            FP(HashtableProxy.SS(socket));
            // This resolves to the inherited L(bool) with wait false. The call runs on the
            // listener thread, which clears R only after its loop ends, so waiting here would
            // never finish.
            this.L(false);
            FW(socket);
            v(true, false);
            return true;
        }

        public override void YY(int code, string description)
        {
            // Spins on tK while gxa is set and mI() holds, until P clears gxa.
            while (gxa && mI())
            {
                tK();
            }

            if (!mI())
            {
                if (code != 0)
                {
                    m_state.Q = 0;
                }
            }
            else if (br() == 2 && hn == 0)
            {
                hn = 2;
                this.YQ(0);
            }
            else if (b != null)
            {
                // Operation 2 sends the gwz stream here and returns after its end notice. Other
                // operations only announce the start with ds(1) and leave the data to Yk.
                if (m_state.Q == 2)
                {
                    try
                    {
                        try
                        {
                            b.ds(0);
                            // The chunk size comes from gV(), falling back to ComponentCore.b when
                            // gV() is zero.
                            byte[] buffer = new byte[gV() == 0 ? ComponentCore.b : gV()];
                            int bytesRead = 0;
                            RdQ timer = new RdQ().B(base.N);
                            bool keepWaiting = false;
                            do
                            {
                                // Reading goes on until the stream yields nothing or mI() turns
                                // false. Each chunk is converted first when t is set and then sent
                                // with D(..., 3).
                                while ((bytesRead = gwz.cY(buffer, 0, buffer.Length)) > 0)
                                {
                                    if (!mI())
                                    {
                                        break;
                                    }

                                    if (m_state.t != null)
                                    {
                                        byte[] converted = m_state.t.g(buffer, 0, bytesRead);
                                        D(converted, 0, converted.Length, 3);
                                    }
                                    else
                                    {
                                        D(buffer, 0, bytesRead, 3);
                                    }

                                    // The count grows by bytes read from the stream, not by the
                                    // converted bytes sent, and the owner gets -1 instead while i
                                    // is set. The timer restarts after each chunk, so N counts
                                    // from the last data.
                                    m_bytesTransferred += bytesRead;
                                    b.cc(0, m_state.i ? -1L : m_bytesTransferred, ComponentCore.gfr);
                                    timer = new RdQ().B(base.N);
                                }

                                // With i set, an empty read does not end sending. The owner's tK
                                // runs and the stream is read again until the timer started at the
                                // last chunk runs out.
                                keepWaiting = m_state.i && bytesRead <= 0 && timer.vt(RdQ.T()) > 0;
                                if (keepWaiting)
                                {
                                    b.tK();
                                }
                            }
                            while (keepWaiting);
                        }
                        catch (IOException ex)
                        {
                            // A read error becomes a CodedException with code ComponentCore.c and
                            // goes to the owner instead of propagating.
                            string message = TwoPartConcatProxy.B<string, string>("Could not read LocalFile: ", CodedException.P(ex), 'ņ', 342);
                            b.dl(new CodedException(ComponentCore.c, message));
                        }
                        catch (Exception ex)
                        {
                            b.dl(ex);
                        }
                    }
                    finally
                    {
                        // The end of direction 0 is reported and v(false, false) runs even after
                        // an error.
                        b.dh(0);
                        v(false, false);
                    }

                    return;
                }

                b.ds(1);
                Fh(true);
            }
        }

        /// <summary>
        /// Reports the end for direction 1 unless operation 2, whose sending path already sent
        /// dh(0). It then releases the converter and resets the operation to 0.
        /// </summary>
        public override void YU(int code, string description)
        {
            if (m_state.Q != 2)
            {
                b.dh(1);
            }

            if (m_state.t != null)
            {
                m_state.t.y();
                m_state.t = null;
            }

            m_state.Q = 0;
        }

        /// <summary>
        /// Converts each received buffer when t is set and counts the converted size before routing
        /// by operation code. Codes outside 1 and 3 to 6 only add to the count.
        /// </summary>
        public override void Yk(byte[] data, bool more)
        {
            if (m_state.t != null)
            {
                data = m_state.t.m(data, 0, data.Length);
            }

            m_bytesTransferred += data.Length;
            switch (m_state.Q)
            {
                case 3:
                    try
                    {
                        m_state.W.ck(data, 0, data.Length);
                        b.cc(1, m_bytesTransferred, ComponentCore.gfr);
                    }
                    catch (IOException ex)
                    {
                        string message = TwoPartConcatProxy.B<string, string>("Can't write to LocalFile: ", CodedException.P(ex), 'ˋ', 731);
                        // A write error is thrown to the caller as CodedException 304 rather than
                        // going through dl.
                        throw new CodedException(304, message);
                    }

                    break;
                case 1:
                    b.cc(1, m_bytesTransferred, data);
                    break;
                case 4:
                case 5:
                case 6:
                    FireTextLines(data, m_state.Q);
                    break;
            }
        }

        /// <summary>
        /// Log and status text from this connection reaches the owner with the prefix "[DI] ".
        /// </summary>
        public override void YI(int errorCode, string description)
        {
            b.YI(errorCode, TwoPartConcatProxy.B<string, string>("[DI] ", description, 'ɣ', 627));
        }

        /// <summary>
        /// Forwards to the owner before the base handling.
        /// </summary>
        public override void dc(int value)
        {
            b.dc(value);
            base.dc(value);
        }

        public override void nU(string message)
        {
            b.nU(TwoPartConcatProxy.B<string, string>("[DI] ", message, 'ͯ', 895));
        }
    }
}
