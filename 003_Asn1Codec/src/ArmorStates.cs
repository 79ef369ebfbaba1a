using System.IO;

namespace Asn1Codec
{
    /// <summary>
    /// One SSH channel of a session: its local and remote channel numbers, the flow-control windows
    /// of both directions, the largest packets each side accepts, the idle timeout and deadline, and
    /// whether the channel is closed.
    /// </summary>
    internal class ArmorStates
    {
        private readonly SshSession session;
        private readonly string channelType;
        private readonly string channelId;
        private int localNumber;
        private int localWindow;
        private int localMaxPacket;
        private int remoteNumber;
        private long remoteWindow;
        private int remoteMaxPacket;
        private int idleTimeout;
        private long idleDeadline;
        private int captureMode;
        private MemoryStream captured = new MemoryStream();
        private bool closed;

        internal ArmorStates(SshSession session, string channelType, string channelId)
        {
            this.session = session;
            this.channelType = channelType;
            this.channelId = channelId;
        }

        /// <summary>
        /// The channel type named when the channel was opened, such as "session" or "direct-tcpip".
        /// </summary>
        internal string X()
        {
            return channelType;
        }

        /// <summary>
        /// The id the session keys the channel by in its channel table.
        /// </summary>
        internal string W()
        {
            return channelId;
        }

        internal string GetChannelId()
        {
            return channelId;
        }

        /// <summary>
        /// Sets this side's channel number, receive window and largest packet it accepts.
        /// </summary>
        internal void O(int number, int window, int maxPacket)
        {
            localNumber = number;
            localWindow = window;
            localMaxPacket = maxPacket;
        }

        /// <summary>
        /// This side's channel number (the sender channel of the open messages).
        /// </summary>
        internal int S()
        {
            return localNumber;
        }

        internal int GetId()
        {
            return localNumber;
        }

        /// <summary>
        /// What is left of the window this side granted; each data message received uses it up.
        /// </summary>
        internal int b()
        {
            return localWindow;
        }

        /// <summary>
        /// The largest packet this side accepts.
        /// </summary>
        internal int t()
        {
            return localMaxPacket;
        }

        /// <summary>
        /// Uses up length bytes of this side's window for data that arrived.
        /// </summary>
        internal void t(int length)
        {
            localWindow -= length;
        }

        /// <summary>
        /// Adds the increment this side has just sent in a window adjust message.
        /// </summary>
        internal void f(int increment)
        {
            localWindow += increment;
        }

        /// <summary>
        /// Sets the other side's channel number, the window it granted and the largest packet it
        /// accepts, as its open or open-confirmation message gave them.
        /// </summary>
        internal void r(int number, long window, int maxPacket)
        {
            remoteNumber = number;
            remoteWindow = window;
            remoteMaxPacket = maxPacket;
        }

        /// <summary>
        /// Adds the increment of a window adjust message from the other side.
        /// </summary>
        internal void r(int increment)
        {
            remoteWindow += increment;
        }

        /// <summary>
        /// The other side's channel number (the recipient channel of every channel message sent).
        /// </summary>
        internal int a()
        {
            return remoteNumber;
        }

        internal int GetRemoteId()
        {
            return remoteNumber;
        }

        /// <summary>
        /// How many bytes may still be sent before the other side adjusts its window.
        /// </summary>
        internal long P()
        {
            return remoteWindow;
        }

        /// <summary>
        /// Uses up count bytes of the other side's window for data just sent.
        /// </summary>
        internal void i(int count)
        {
            remoteWindow -= count;
        }

        /// <summary>
        /// The largest packet the other side accepts.
        /// </summary>
        internal int N()
        {
            return remoteMaxPacket;
        }

        /// <summary>
        /// The idle timeout in seconds; 0 means the channel never times out.
        /// </summary>
        internal int K()
        {
            return idleTimeout;
        }

        internal void m(int seconds)
        {
            idleTimeout = seconds;
        }

        /// <summary>
        /// The time after which an idle channel is closed, in the session's clock units; 0 until
        /// set.
        /// </summary>
        internal long Q()
        {
            return idleDeadline;
        }

        internal void X(long deadline)
        {
            idleDeadline = deadline;
        }

        /// <summary>
        /// Above 0 while incoming data is kept in the channel instead of being passed to the
        /// session's data event.
        /// </summary>
        internal int j()
        {
            return captureMode;
        }

        /// <summary>
        /// Sets whether (and how) the channel captures its incoming data instead of raising the
        /// session's data event (the RecordLength setting).
        /// </summary>
        internal void W(int mode)
        {
            captureMode = mode;
        }

        /// <summary>
        /// Keeps incoming data while the channel captures it.
        /// </summary>
        internal void N(byte[] data)
        {
            captured.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Sends a reply that belongs to this channel through its session.
        /// </summary>
        internal void j(ByteBuffer packet)
        {
            session.SendPacket(packet);
        }

        /// <summary>
        /// True once the channel is closed, from either side.
        /// </summary>
        internal bool QU()
        {
            return closed;
        }

        /// <summary>
        /// True while the channel is open, so that window adjustments are still worth sending.
        /// </summary>
        internal bool QK()
        {
            return !closed;
        }

        /// <summary>
        /// Tells the other side this channel is closed; does nothing for a channel already closed.
        /// </summary>
        internal void QY()
        {
            if (closed)
            {
                return;
            }
            ByteBuffer packet = SshSession.CreatePacket(97);
            packet.WriteInt32(remoteNumber);
            session.SendPacket(packet);
        }

        /// <summary>
        /// Marks the channel closed, so a sender waiting for window space stops waiting.
        /// </summary>
        internal void Qi()
        {
            closed = true;
        }
    }
}
