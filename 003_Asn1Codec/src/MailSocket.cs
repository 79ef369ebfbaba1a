/*
 * Replays a recorded exchange in place of a real socket, using the chunks a TraceReader supplies.
 * Chunks of Kind 1 are handed out through BeginSend, which copies their bytes into the caller's
 * buffer. Other chunks are split into lines that Send compares with the bytes the caller writes. A
 * timer that Send starts while a sent partial line is shorter than the expected one holds back
 * chunk loading and queued BeginSend calls until it stops. BeginSend, Send and the timer callback
 * share this state under syncRoot.
 */
namespace Asn1Codec
{
    using System;

    internal sealed class MailSocket : HandleWriter
    {
        /// <summary>
        /// Lower-case prefixes; a complete mismatching line pair is accepted when both lines,
        /// lower-cased, start with the same one.
        /// </summary>
        private string[] ignoredPrefixes;
        /// <summary>
        /// Kind 1 chunk whose payload BeginSend is delivering; worker.Size counts its bytes already
        /// copied out.
        /// </summary>
        private PendingChunk currentChunk;
        /// <summary>
        /// Partial sent line with no trailing LF yet, carried over to the next Send call.
        /// </summary>
        private byte[] sentLine;
        /// <summary>
        /// Holds the recorded chunks (Items), expected lines not yet matched (Pending), a carried
        /// partial expected line (Buffer), queued BeginSend operations (Backlog) and the wait timer
        /// (Ticker).
        /// </summary>
        private TextCodec2.Worker worker;
        private readonly object syncRoot = new object();

        /// <summary>
        /// When strict is true, a complete mismatching line pair in Send that no ignored prefix
        /// covers throws.
        /// </summary>
        internal MailSocket(TraceReader reader, bool strict) : base((object)null)
        {
            worker = new TextCodec2.Worker();
            this.ignoredPrefixes = new string[9]
            {
                " ",
                "--boundary",
                "message-id: ",
                "authorization: ",
                "date: ",
                "content-type: ",
                "content-length: ",
                "helo",
                "ehlo"
            };
            this.M = false;
            this.x = false;
            this.y = false;
            this.U = true;
            worker.Pending = new System.Collections.ArrayList();
            this.sentLine = new byte[0];
            worker.Buffer = new byte[0];
            worker.Backlog = new System.Collections.Queue(1);
            base.N = 0;
            // The cast requires ReadMessages to return an ArrayList, and its elements are later
            // read as PendingChunk.
            worker.Items = (System.Collections.ArrayList)reader.ReadMessages();
            // Assigned after the defaults, so it overrides the false set earlier.
            this.M = strict;
            // Prepares the first Kind 1 chunk or the first expected lines before any send or
            // receive.
            this.LoadNextChunk();
        }
        public override void Bind(System.Net.EndPoint localEndPoint)
        {
        }
        public override void Connect(System.Net.EndPoint remoteEndPoint)
        {
        }
        /// <summary>
        /// Completes at once: sets ddd and dde, sets the connected flag and calls the callback
        /// synchronously before returning.
        /// </summary>
        public override System.IAsyncResult BeginConnect(System.Net.EndPoint remoteEndPoint, System.AsyncCallback callback, object state)
        {
            SendOperation operation = new SendOperation(state);
            operation.ddd = (operation.dde = true);
            this.L = true;
            callback(operation);
            return operation as System.IAsyncResult;
        }
        public override void EndConnect(System.IAsyncResult asyncResult)
        {
        }
        /// <summary>
        /// Reports the flag that BeginConnect sets and Close and Shutdown clear.
        /// </summary>
        public override bool Connected
        {
            get
            {
                return this.L;
            }
        }
        /// <summary>
        /// Cuts data[start..end) into pieces that each end with LF, except possibly the last, which
        /// takes whatever remains; for example "a\nbc" gives "a\n" and "bc". An empty range gives
        /// an empty list.
        /// </summary>
        private System.Collections.ArrayList SplitLines(byte[] data, int start, int end)
        {
            System.Collections.ArrayList lines = new System.Collections.ArrayList();
            for (int i = start; i < end; i++)
            {
                if (data[i] == 10 || i + 1 == end)
                {
                    byte[] line = new byte[i + 1 - start];
                    Array.Copy(data, start, (byte[])line, 0, line.Length);
                    // The next piece begins right after this LF or final byte.
                    start = i + 1;
                    lines.Add(line);
                }
            }
            return lines as System.Collections.ArrayList;
        }
        /// <summary>
        /// When first is empty, second itself is returned rather than a copy.
        /// </summary>
        private byte[] Concat(byte[] first, byte[] second)
        {
            object result;
            if (first.Length != 0)
            {
                result = new byte[first.Length + second.Length];
                Array.Copy(first, 0, (byte[])result, 0, first.Length);
                Array.Copy(second, 0, (byte[])result, first.Length, second.Length);
            }
            else
            {
                result = second;
            }
            return (byte[])result;
        }
        /// <summary>
        /// True only when both arrays have the same length and every byte matches.
        /// </summary>
        private bool BytesEqual(byte[] first, byte[] second)
        {
            int length = this.CommonPrefixLength(first, second);
            return length == first.Length && length == second.Length;
        }
        private bool StartsWithBytes(byte[] prefix, byte[] data)
        {
            int length = this.CommonPrefixLength(prefix, data);
            return length == prefix.Length;
        }
        /// <summary>
        /// Compares from the end backwards; a suffix longer than data never matches. Callers pass a
        /// single LF to test for a complete line.
        /// </summary>
        private bool EndsWith(byte[] suffix, byte[] data)
        {
            int offset = data.Length - suffix.Length;
            if (offset < 0)
            {
                return false;
            }
            for (int i = suffix.Length - 1; i >= 0; i--)
            {
                if (suffix[i] != data[offset + i])
                {
                    return false;
                }
            }
            return true;
        }
        private int CommonPrefixLength(byte[] first, byte[] second)
        {
            int i;
            for (i = 0; i < first.Length && i < second.Length; i++)
            {
                if (first[i] != second[i])
                {
                    break;
                }
            }
            return i;
        }
        /// <summary>
        /// True only for exactly "\n" or "\r\n".
        /// </summary>
        private bool IsBlankLine(byte[] line)
        {
            if (line[line.Length - 1] != 10)
            {
                return false;
            }
            if (line.Length != 1 && (line.Length != 2 || line[0] != 13))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Decodes with the encoding PgpVerifier.ResolveEncoding returns for these arguments; used
        /// for the prefix checks and the mismatch message.
        /// </summary>
        private string Decode(byte[] data)
        {
            return PgpVerifier.ResolveEncoding(502, 416).GetString(data, 0, data.Length);
        }
        /// <summary>
        /// Returns false without changes while anything is in flight: all items are used, the
        /// current chunk is not fully copied out, expected lines are pending, or a timer is
        /// running. Otherwise it appends the lines of each non-Kind-1 chunk to Pending and stops at
        /// the next Kind 1 chunk. That chunk becomes current only if Pending is still empty, so
        /// preceding expected lines are matched before the reply is released.
        /// </summary>
        private bool LoadNextChunk()
        {
            // dgb indexes the next unread entry of Items.
            if (this.dgb == worker.Items.Count)
            {
                return false;
            }
            if (this.currentChunk != null && this.currentChunk.Payload.Length != this.worker.Size)
            {
                return false;
            }
            if (worker.Pending.Count != 0)
            {
                return false;
            }
            if (worker.Ticker != null)
            {
                return false;
            }
            while (this.dgb != worker.Items.Count)
            {
                PendingChunk chunk = (PendingChunk)worker.Items[this.dgb];
                if (chunk.Kind == 1)
                {
                    // If expected lines precede it, dgb stays on this chunk so a later call picks
                    // it up once Send has consumed them.
                    if (worker.Pending.Count == 0)
                    {
                        // Resets the copy position for the new payload.
                        this.worker.Size = 0;
                        this.currentChunk = chunk;
                        this.dgb++;
                    }
                    break;
                }
                else
                {
                    worker.Pending.AddRange((System.Collections.ICollection)this.SplitLines(chunk.Payload, 0, chunk.Payload.Length));
                    this.dgb++;
                }
            }
            return true;
        }
        /// <summary>
        /// Copies at most one slice of the current payload into the operation's free space, loading
        /// the next chunk first if the current one is used up. Example: 10 free bytes with a
        /// 25-byte payload at Size 20 copy 5 bytes. Returns true, meaning the operation may
        /// complete, when bytes were copied or nothing is awaited (no timer, no pending expected
        /// lines).
        /// </summary>
        private bool FillBuffer(SendOperation operation)
        {
            while (operation.position != operation.endOffset)
            {
                if (this.currentChunk == null || this.worker.Size == this.currentChunk.Payload.Length)
                {
                    if (!this.LoadNextChunk())
                    {
                        break;
                    }
                    if (this.currentChunk == null || this.worker.Size == this.currentChunk.Payload.Length)
                    {
                        break;
                    }
                }
                int count = Math.Min(operation.endOffset - operation.position, this.currentChunk.Payload.Length - this.worker.Size);
                Array.Copy(this.currentChunk.Payload, this.worker.Size, (byte[])operation.data, operation.position, count);
                this.worker.Size = this.worker.Size + count;
                operation.position += count;
                // Only one slice per call, so a completed operation may hold fewer bytes than
                // requested.
                break;
            }
            return (this.worker.Ticker == null && worker.Pending.Count == 0) || operation.position != operation.startOffset;
        }
        /// <summary>
        /// Completes immediately when FillBuffer allows, first giving queued operations a turn.
        /// Otherwise it queues the operation for ProcessBacklog, which calls the callback later
        /// from Send or the timer.
        /// </summary>
        public override System.IAsyncResult BeginSend(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags socketFlags, System.AsyncCallback callback, object state)
        {
            SendOperation operation = new SendOperation(callback, state, buffer, offset, size);
            lock (this.syncRoot)
            {
                if (this.FillBuffer(operation))
                {
                    this.ProcessBacklog();
                    operation.ddd = (operation.dde = true);
                    callback(operation);
                }
                else
                {
                    this.worker.Backlog.Enqueue(operation);
                }
            }
            return operation as System.IAsyncResult;
        }
        /// <summary>
        /// Number of bytes copied into the caller's buffer; zero if the operation completed with
        /// nothing to deliver.
        /// </summary>
        public override int EndSend(System.IAsyncResult asyncResult)
        {
            SendOperation operation = (SendOperation)asyncResult;
            return operation.position - operation.startOffset;
        }
        /// <summary>
        /// Each 100 ms tick increments N. The timer stops at the 30th tick (about 3 s) or once the
        /// carried sent line is at least as long as the carried expected line, and queued
        /// operations are then retried.
        /// </summary>
        private void OnTimer(object state)
        {
            lock (this.syncRoot)
            {
                // A tick may arrive after the timer was disposed; this check ignores it.
                if (this.worker.Ticker == null)
                {
                    return;
                }
                base.N++;
                if (base.N == 30 || this.sentLine.Length >= worker.Buffer.Length)
                {
                    this.worker.Ticker.Dispose();
                    this.worker.Ticker = null;
                    base.N = 0;
                    this.ProcessBacklog();
                }
            }
        }
        /// <summary>
        /// Retries only the operations queued at entry, so one requeued in this pass is not retried
        /// again in the same call. Zero-length operations complete without copying; others complete
        /// if FillBuffer allows and go back to the queue otherwise.
        /// </summary>
        private void ProcessBacklog()
        {
            int count = worker.Backlog.Count;
            while (count > 0)
            {
                if (worker.Backlog.Count == 0)
                {
                    break;
                }
                var operation = (SendOperation)worker.Backlog.Dequeue();
                if (operation.endOffset == operation.startOffset || this.FillBuffer(operation))
                {
                    operation.dde = true;
                    operation.completion(operation);
                }
                else
                {
                    this.worker.Backlog.Enqueue(operation);
                }
                count--;
            }
        }
        /// <summary>
        /// Compares the written bytes with the expected lines and returns how many bytes were
        /// consumed. Each round joins the carried sent line with new lines up to an LF, and the
        /// carried expected line with Pending lines up to an LF. Matching pairs are dropped.
        /// Complete differing pairs pass under an ignored prefix or when not strict, and otherwise
        /// throw with both texts. Incomplete pairs are carried in sentLine and worker.Buffer for
        /// the next call.
        /// </summary>
        public override int Send(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags socketFlags)
        {
            lock (this.syncRoot)
            {
            int start = offset;
            int end = offset + size;
            System.Collections.ArrayList lines = this.SplitLines(buffer, offset, end);
            while (offset != end)
            {
                // With no expected line queued or partly held, tries to pull more recorded lines;
                // if none come, the rest of the buffer is left unconsumed.
                if (worker.Pending.Count == 0 && !this.EndsWith(new byte[]
                {
                    10
                }, worker.Buffer))
                {
                    this.LoadNextChunk();
                    if (worker.Pending.Count == 0 && worker.Buffer.Length == 0)
                    {
                        break;
                    }
                }
                object sent = this.sentLine;
                this.sentLine = new byte[0];
                while (!this.EndsWith(new byte[]
                {
                    10
                }, (byte[])sent) && lines.Count != 0)
                {
                    sent = this.Concat((byte[])sent, (byte[])lines[0]);
                    // offset advances only by consumed lines, which makes up the return value.
                    offset += ((byte[])lines[0]).Length;
                    lines.RemoveRange(0, 1);
                }
                object expected = worker.Buffer;
                this.worker.Buffer = new byte[0];
                while (!this.EndsWith(new byte[]
                {
                    10
                }, (byte[])expected) && worker.Pending.Count != 0)
                {
                    expected = this.Concat((byte[])expected, (byte[])worker.Pending[0]);
                    worker.Pending.RemoveRange(0, 1);
                }
                // x and y latch to true the first time a blank sent or expected line appears.
                if (!this.x)
                {
                    this.x = this.IsBlankLine((byte[])sent);
                }
                if (!this.y)
                {
                    this.y = this.IsBlankLine((byte[])expected);
                }
                if (!this.BytesEqual((byte[])sent, (byte[])expected))
                {
                    // Only complete lines on both sides are judged; otherwise both halves are
                    // carried over.
                    if (((byte[])sent)[((byte[])sent).Length - 1] == 10)
                    {
                        if (((byte[])expected)[((byte[])expected).Length - 1] == 10)
                        {
                            object sentText = this.Decode((byte[])sent).ToLower();
                            object expectedText = this.Decode((byte[])expected).ToLower();
                            string[] prefixes = this.ignoredPrefixes;
                            for (int i = 0; i < prefixes.Length; i++)
                            {
                                string prefix = prefixes[i];
                                // Both must share the prefix; for example "date: " on both lines
                                // lets differing dates pass.
                                if (((string)sentText).StartsWith(prefix) && ((string)expectedText).StartsWith(prefix))
                                {
                                    sentText = null;
                                    break;
                                }
                            }
                            if (sentText is string && this.M)
                            {
                                string[] parts = new string[5];
                                parts[0] = "Expected:  <";
                                parts[1] = this.Decode((byte[])expected);
                                parts[2] = ">. Received:  <";
                                parts[3] = this.Decode((byte[])sent);
                                parts[4] = ">.";
                                throw new System.Exception(string.Concat(parts));
                            }
                            // The mismatch is accepted and the next pair is compared.
                            continue;
                        }
                    }
                    this.sentLine = (byte[])sent;
                    this.worker.Buffer = (byte[])expected;
                    // Stops this call at a complete sent line whose expected counterpart is still
                    // partial.
                    if (((byte[])sent)[((byte[])sent).Length - 1] == 10)
                    {
                        break;
                    }
                }
            }
            // A running timer is checked at once so it can stop as soon as the sent side catches
            // up; otherwise one starts when the sent partial line is shorter than the expected
            // one.
            if (worker.Ticker != null)
            {
                this.OnTimer(null);
            }
            else
            {
                if (this.sentLine.Length < worker.Buffer.Length)
                {
                    this.worker.Ticker = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnTimer), null, 100, 100);
                }
            }
            // Consuming expected lines may let queued BeginSend operations proceed.
            this.ProcessBacklog();
            return offset - start;
            }
        }
        /// <summary>
        /// Only stores the value; nothing here reads it.
        /// </summary>
        public override bool Blocking
        {
            get
            {
                return this.U;
            }
            set
            {
                this.U = value;
            }
        }
        /// <summary>
        /// Options are not stored: reads return null and writes are ignored.
        /// </summary>
        public override object GetSocketOption(System.Net.Sockets.SocketOptionLevel optionLevel, System.Net.Sockets.SocketOptionName optionName)
        {
            object result = null;
            return result;
        }
        public override System.Net.EndPoint RemoteEndPoint
        {
            get
            {
                object result = null;
                return result as System.Net.EndPoint;
            }
        }
        /// <summary>
        /// Always reports ready, whatever the mode.
        /// </summary>
        public override bool Poll(int microSeconds, System.Net.Sockets.SelectMode mode)
        {
            bool result = true;
            return result;
        }
        public override System.Net.EndPoint LocalEndPoint
        {
            get
            {
                object result = null;
                return result as System.Net.EndPoint;
            }
        }
        public override void SetSocketOption(System.Net.Sockets.SocketOptionLevel optionLevel, System.Net.Sockets.SocketOptionName optionName, int optionValue)
        {
        }
        public override void SetSocketOption(System.Net.Sockets.SocketOptionLevel optionLevel, System.Net.Sockets.SocketOptionName optionName, object optionValue)
        {
        }
        /// <summary>
        /// Clears the connected flag that Connected reports.
        /// </summary>
        public override void Close()
        {
            this.L = false;
        }
        public override void Shutdown(System.Net.Sockets.SocketShutdown how)
        {
            this.L = false;
        }
    }
}
