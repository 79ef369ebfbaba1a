/*
 * Runs one TFTP transfer at a time over the base class's UDP connection, either from a local file
 * or a supplied stream, or into one. BeginOperation marks the session busy, sets the ports and
 * runs Transfer, which drives the packet exchange. SendRequest, SendDataPacket and ReceivePacket
 * build packets in sendBuffer and wait. OnDataReceived copies each accepted packet into
 * receiveBuffer, records its opcode and sets the reply flag that ends the wait. Block number,
 * packet lengths, opcode and state sit in inherited fields shared by both sides, and progress goes
 * to the optional Logger.
 */
using System;
using System.IO;
using System.Threading;

namespace Asn1Codec
{
    internal sealed class TftpSession : UdpRequestBase
    {
        public const int BaseServerPort = 8000;
        public const int ErrPacketTooLarge = 122;
        public const int ErrWrongResponse = 123;
        public const int ErrServerError = 124;
        public const int ErrInvalidResponse = 125;
        public const int ErrMissingLocalFile = 126;
        public const int ErrOpenLocalFile = 127;
        public const int ErrLocalWrite = 128;
        public const int ErrLocalRead = 129;
        public const int ErrBusy = 130;
        public const int ErrUnknownBlockSize = 131;
        public const int ErrUnknown = 8127;
        private const string BlockSizeOption = "blksize";
        private const string RollOverOption = "rollover";
        private const int DefaultPort = 69;
        private const int StateIdle = 0;
        private const int StateGet = 1;
        private const int StatePut = 2;
        /// <summary>
        /// SetBlockSize accepts sizes from 8 to 65464; MaxPacketSize 65468 is MaxBlockSize 65464
        /// plus the 4-byte opcode and block-number header, so both buffers hold the largest packet
        /// possible.
        /// </summary>
        private const int MaxBlockSize = 65464;
        private const int MinBlockSize = 8;
        private const int DefaultBlockSize = 512;
        private const int HeaderSize = 4;
        private const int MaxPacketSize = 65468;
        /// <summary>
        /// TFTP opcodes, written as the second of two leading packet bytes whose first byte is 0.
        /// </summary>
        private const byte OpReadRequest = 1;
        private const byte OpWriteRequest = 2;
        private const byte OpData = 3;
        private const byte OpAck = 4;
        private const byte OpError = 5;
        private const byte OpOptionAck = 6;
        /// <summary>
        /// Values allowed for the block number that follows 65535, as used by AdvanceBlockNumber.
        /// </summary>
        private const int RollOverToZero = 0;
        private const int RollOverToOne = 1;

        private int blockSize;
        private StreamAdapter sourceStream;
        private StreamAdapter targetStream;
        /// <summary>
        /// When false, streams supplied by the caller stay open after a transfer; streams opened
        /// here from the local file name are closed either way.
        /// </summary>
        private bool closeStreamAfterTransfer;
        private byte[] receiveBuffer;
        private byte[] sendBuffer;
        /// <summary>
        /// Number of resends ReceivePacket makes after timeouts; timeoutSeconds is the wait allowed
        /// for each send.
        /// </summary>
        private int retryCount;
        private int timeoutSeconds;
        /// <summary>
        /// Holds the local file name in Source, the remote file name in Target, the server port in
        /// Start, and in IsEmpty whether a reply matching the outstanding packet has been accepted.
        /// </summary>
        private EvdeFen.Functions.LDQUARTER.DateSlot settings;

        public TftpSession(object context, object connection) : base(context, connection)
        {
            blockSize = DefaultBlockSize;
            Timeout = StateIdle;
            sourceStream = null;
            targetStream = null;
            closeStreamAfterTransfer = true;
            receiveBuffer = new byte[MaxPacketSize];
            sendBuffer = new byte[MaxPacketSize];
            MaxRetries = 0;
            ReadOffset2 = 0;
            WriteOffset2 = 0;
            Logger = null;
            settings.Source = "";
            settings.Target = "";
            retryCount = 3;
            settings.Start = DefaultPort;
            timeoutSeconds = 5;
            settings.IsEmpty = false;
            Attempts = 0;
            BufferSize = 0;
            Flags = 0;
            IsClosed2 = false;
            Generation = 0;

            // Only a ConnectionWrapperBase context gets progress and error notifications; any
            // other context leaves Logger null, and the notify methods then do nothing.
            if (context is ConnectionWrapperBase)
                Logger = (ConnectionWrapperBase)context;

            this.Reset();
        }

        public override void ResetOptions()
        {
            Reset();
        }

        /// <summary>
        /// Returns every transfer setting except blockSize and Logger to its default and
        /// reallocates both packet buffers; unlike the constructor's matching assignments it also
        /// passes 60 to SetTimeoutValue.
        /// </summary>
        private void Reset()
        {
            Timeout = StateIdle;
            sourceStream = null;
            targetStream = null;
            closeStreamAfterTransfer = true;
            receiveBuffer = new byte[MaxPacketSize];
            sendBuffer = new byte[MaxPacketSize];
            MaxRetries = 0;
            ReadOffset2 = 0;
            WriteOffset2 = 0;
            settings.Source = "";
            settings.Target = "";
            retryCount = 3;
            settings.Start = DefaultPort;
            timeoutSeconds = 5;
            settings.IsEmpty = false;
            Attempts = 0;
            BufferSize = 0;
            Flags = 0;
            IsClosed2 = false;
            Generation = 0;
            SetTimeoutValue(60);
        }

        /// <summary>
        /// GetSyncRoot runs the StateGet transfer, which sends a read request and writes received
        /// blocks locally, and BeginDownload runs StatePut, which sends a write request and local
        /// data; both return only when the transfer ends or throws.
        /// </summary>
        public void GetSyncRoot()
        {
            BeginOperation(StateGet);
        }

        public void BeginDownload()
        {
            BeginOperation(StatePut);
        }

        /// <summary>
        /// A non-null stream clears the local file name, and SetLocalFileName clears both streams
        /// when given a non-empty name, so whichever was set last decides; StateGet writes to
        /// targetStream and StatePut reads from sourceStream.
        /// </summary>
        public void SetUploadStream(StreamAdapter stream)
        {
            targetStream = stream;
            if (stream != null)
                settings.Source = "";
        }

        public void SetDownloadStream(StreamAdapter stream)
        {
            sourceStream = stream;
            if (stream != null)
                settings.Source = "";
        }

        /// <summary>
        /// For each property name matched with r.r, a true r.i() returns the current value as text;
        /// otherwise the value from r.a() or r.c() goes through the setter, some of which throw on
        /// out-of-range values, and "" is returned. Other names go to the base class.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader r)
        {
            if (r.r("CloseStreamAfterTransfer"))
            {
                if (r.i())
                    return ColumnVisitor.ConcatToString<object, object>("", closeStreamAfterTransfer, 409, 469);
                this.closeStreamAfterTransfer = r.a();
            }
            else if (r.r("TransferMode"))
            {
                if (r.i())
                    return ColumnVisitor.ConcatToString<object, object>("", this.GetTimeout2(), 1018, 950);
                this.SetTransferMode(r.c());
            }
            else if (r.r("BlockSize"))
            {
                if (r.i())
                    return ColumnVisitor.ConcatToString<object, object>("", this.GetBlockSize(), 749, 673);
                this.SetBlockSize(r.c());
            }
            else if (r.r("RollOverNumber"))
            {
                if (r.i())
                    return ColumnVisitor.ConcatToString<object, object>("", this.GetRollOverCount(), 287, 339);
                this.SetRollOverNumber(r.c());
            }
            else if (r.r("SendRolloverOption"))
            {
                if (r.i())
                    return ColumnVisitor.ConcatToString<object, object>("", this.GetRollOverOption(), 158, 210);
                this.SetRollOverOption(r.a());
            }
            else
            {
                return base.ApplyConfigProperty(r);
            }

            return "";
        }

        public string GetLocalFileName()
        {
            return settings.Source;
        }

        public void SetLocalFileName(string value)
        {
            settings.Source = BufferHelper.U(value);
            if (ValueHelper.MeasureStringLength<string>(settings.Source, 1016, 1005) != 0)
            {
                this.targetStream = null;
                this.sourceStream = null;
            }
        }

        public void SetRemoteFileName(string value)
        {
            settings.Target = value != null ? value : "";
        }

        public string GetThreadUICulture()
        {
            return settings.Target;
        }

        public void SetHostName(string value)
        {
            this.SetRemoteHost(value);
        }

        public string IsActive()
        {
            return GetRemoteHost();
        }

        /// <summary>
        /// Negative counts are stored as 0, meaning a single send with no resend;
        /// IsMasterThreadEnabled reads the count back, while SetQosFlags and IsWindowsPlatform set
        /// and read the per-send timeout.
        /// </summary>
        public void SetInBufferSize(int value)
        {
            this.retryCount = value > 0 ? value : 0;
        }

        public int IsMasterThreadEnabled()
        {
            return this.retryCount;
        }

        public void SetQosFlags(int value)
        {
            this.timeoutSeconds = value;
        }

        public int IsWindowsPlatform()
        {
            return this.timeoutSeconds;
        }

        public void SetPort(int value)
        {
            settings.Start = value;
        }

        public int GetPort()
        {
            return settings.Start;
        }

        public int GetTimeout2()
        {
            return Generation;
        }

        /// <summary>
        /// A mode of 1 makes SendRequest ask for netascii; any other value asks for octet.
        /// </summary>
        public void SetTransferMode(int value)
        {
            Generation = value;
        }

        /// <summary>
        /// Timeout holds the running operation's state constant and is StateIdle between transfers.
        /// </summary>
        public bool IsIdle()
        {
            return Timeout == StateIdle;
        }

        public void BeginOperation(int operation)
        {
            this.Transfer(operation);
        }

        /// <summary>
        /// Block numbers must fit two header bytes, so past 65535 the number restarts at the
        /// rollover value: with RollOverNumber 0 the block after 65535 is 0, with 1 it is 1.
        /// </summary>
        private void AdvanceBlockNumber()
        {
            this.BufferSize++;
            if (this.BufferSize > 65535)
            {
                this.BufferSize = GetRollOverCount();
            }
        }

        private void Transfer(int operation)
        {
            // Operation 0 starts nothing and calls RaiseInterrupted instead.
            if (operation == StateIdle)
            {
                RaiseInterrupted();
                return;
            }

            object syncRoot;
            ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, '̄', 876);
            try
            {
                // The busy check and the state change sit in one EnterLock/ExitMonitor section on
                // SyncRoot, so a second call during a transfer throws ErrBusy instead of sharing
                // the buffers.
                if (Timeout != StateIdle)
                {
                    throw new OpmlException(ErrBusy, "Busy performing current action.");
                }
                base.GetSyncRoot();
                Timeout = operation;
            }
            finally
            {
                MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 822, 830);
            }

            if (operation != StateIdle)
            {
                try
                {
                    this.SetLocalPort(0);
                    this.SetRemotePort(settings.Start);
                }
                catch
                {
                    // If the ports cannot be set, the state goes back to idle before the rethrow,
                    // or the session would stay busy.
                    lock (SyncRoot)
                    {
                        Timeout = StateIdle;
                    }
                    throw;
                }
                // Turned on only for the transfer; the outer finally turns it off again.
                SetMasterThreadEnabled(true);
            }

            StreamAdapter localTarget = null;
            StreamAdapter localSource = null;

            try
            {
                switch (operation)
                {
                    case StateGet:
                        if (targetStream == null)
                        {
                            if (ValueHelper.MeasureStringLength<string>(settings.Source, 530, 519) == 0)
                            {
                                throw new OpmlException(ErrMissingLocalFile, "A valid local file must be provided for put operations.");
                            }

                            try
                            {
                                localTarget = (StreamAdapter)(Stream)new ByteTable(new FileOutputStream(settings.Source));
                            }
                            catch (IOException e)
                            {
                                throw new OpmlException(ErrOpenLocalFile, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot open local file: ", OpmlException.GetErrorText(e), 978, 'ϫ'));
                            }
                        }
                        else
                        {
                            localTarget = targetStream;
                        }

                        // WriteOffset2 0 lets OnDataReceived adopt the first reply's port as the
                        // server's transfer port, and BufferSize 1 is the block number the first
                        // DATA reply must carry.
                        this.WriteOffset2 = 0;
                        this.BufferSize = 1;
                        this.SendRequest(OpReadRequest);
                        // An option acknowledgement is answered with ACK 0; since that reply was
                        // accepted, SendDataPacket moves BufferSize from 0 to 1 before waiting, so
                        // the next accepted packet is data block 1.
                        if (Attempts == OpOptionAck)
                        {
                            this.BufferSize = 0;
                            this.SendDataPacket(FirstPacket);
                        }
                        if (Attempts != OpData)
                        {
                            throw new OpmlException(ErrWrongResponse, "Wrong response from server.");
                        }

                        ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, '\u0382', 1002);
                        try
                        {
                            this.NotifyOpening(StateGet);
                            ReportProgress(StateGet, 0, 0, SessionBase.EmptyBytes);
                        }
                        finally
                        {
                            MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 468, 476);
                        }

                        while (true)
                        {
                            // Payload length is the received length minus the 4-byte header, from
                            // 0 up to the block size that OnDataReceived enforces.
                            int read = this.ReadOffset2 - HeaderSize;
                            byte[] data;
                            if (localTarget != null)
                            {
                                try
                                {
                                    localTarget.WriteRange(receiveBuffer, HeaderSize, read);
                                    data = SessionBase.EmptyBytes;
                                }
                                catch (IOException e)
                                {
                                    throw new OpmlException(ErrLocalWrite, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot write to local file: ", OpmlException.GetErrorText(e), 234, 'Ó'));
                                }
                            }
                            else
                            {
                                data = new byte[read];
                                ArrayCopier2.CopyArray(receiveBuffer, HeaderSize, data, 0, data.Length);
                            }

                            ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, 'ʅ', 749);
                            try
                            {
                                // Bytes received so far: with block size 512, block 3 carrying 200
                                // bytes reports (3 - 1) * 512 + 200 = 1224; 100 is passed as the
                                // percentage on every block.
                                ReportProgress(StateGet, (this.BufferSize - 1) * GetBlockSize() + read, 100, data);
                            }
                            finally
                            {
                                MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 414, 406);
                            }

                            // A block shorter than the block size is the last one, and its ACK
                            // goes out with more false, so nothing is awaited; a 1024-byte file at
                            // 512 per block therefore ends with an empty block 3.
                            if (read < GetBlockSize())
                            {
                                this.SendDataPacket(!FirstPacket);
                                break;
                            }

                            // ACKs the current block; the accepted flag makes SendDataPacket move
                            // BufferSize on first, so a repeated old block does not end the wait.
                            this.SendDataPacket(FirstPacket);
                            if (Attempts != OpData)
                            {
                                throw new OpmlException(ErrWrongResponse, "Wrong response from server.");
                            }
                        }

                        ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, 'ô', 156);
                        try
                        {
                            this.NotifyComplete(StateGet);
                        }
                        finally
                        {
                            MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 451, 459);
                        }
                        break;
                    case StatePut:
                        long totalLength = 0L;
                        if (sourceStream == null)
                        {
                            if (ValueHelper.MeasureStringLength<string>(settings.Source, 359, 370) == 0)
                            {
                                throw new OpmlException(ErrMissingLocalFile, "A valid local file must be provided for put operations.");
                            }

                            try
                            {
                                localSource = (StreamAdapter)(Stream)new ChunkedStream(new FileStreamReader(settings.Source));
                            }
                            catch (IOException e)
                            {
                                throw new OpmlException(ErrOpenLocalFile, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot open local file: ", OpmlException.GetErrorText(e), 478, 'ǧ'));
                            }
                        }
                        else
                        {
                            localSource = sourceStream;
                        }

                        // A source whose length cannot be read leaves totalLength 0, and every
                        // progress report then gives 100 percent.
                        try
                        {
                            totalLength = localSource.ReadLength();
                        }
                        catch (Exception)
                        {
                            // the length stays unknown
                        }

                        this.WriteOffset2 = 0;
                        // BufferSize 0 lets the server's ACK of block 0 end the wait in
                        // SendRequest; the check below takes that ACK, read as byte 2 * 256 + byte
                        // 3, or an option acknowledgement.
                        this.BufferSize = 0;
                        this.SendRequest(OpWriteRequest);
                        if (!(Attempts == OpOptionAck || Attempts == OpAck && receiveBuffer[2] * 256 + receiveBuffer[3] == 0))
                        {
                            throw new OpmlException(ErrInvalidResponse, "Invalid server response.");
                        }

                        ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, 'ν', 981);
                        try
                        {
                            // Progress on this path is reported with operation code StateIdle (0),
                            // while the StateGet path uses 1.
                            this.NotifyOpening(StateIdle);
                            ReportProgress(StateIdle, 0, 0, SessionBase.EmptyBytes);
                        }
                        finally
                        {
                            MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 29, 21);
                        }

                        // The DATA opcode bytes stay fixed, so only bytes 2 and 3 are rewritten
                        // per block; sent starts at the block size so at least one DATA packet is
                        // sent.
                        sendBuffer[0] = 0;
                        sendBuffer[1] = OpData;
                        int sent = GetBlockSize();
                        this.BufferSize = 1;
                        // The block size is read on every pass, so a size the server set through
                        // an option acknowledgement applies from block 1.
                        while (sent == GetBlockSize())
                        {
                            sendBuffer[2] = (byte)(this.BufferSize / 256);
                            sendBuffer[3] = (byte)(this.BufferSize % 256);

                            try
                            {
                                sent = 0;
                                // Reads until the block is full or ReadBlock returns -1, so short
                                // reads do not end the transfer early.
                                while (sent != GetBlockSize())
                                {
                                    int count = localSource.ReadBlock(sendBuffer, HeaderSize + sent, GetBlockSize() - sent);
                                    if (count == -1)
                                    {
                                        break;
                                    }
                                    sent += count;
                                }
                            }
                            catch (IOException e)
                            {
                                throw new OpmlException(ErrLocalRead, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot read from local file: ", OpmlException.GetErrorText(e), 838, 'Ϳ'));
                            }

                            MaxRetries = HeaderSize + sent;
                            // MaxRetries is the length to send. The wait ends on an error, an
                            // option acknowledgement or a reply carrying BufferSize as its block
                            // number, and anything but an ACK then throws.
                            ReceivePacket(FirstPacket);

                            if (Attempts != OpAck)
                            {
                                throw new OpmlException(ErrInvalidResponse, "Invalid server response.");
                            }

                            byte[] chunk = new byte[sent];
                            ArrayCopier2.CopyArray(sendBuffer, HeaderSize, chunk, 0, chunk.Length);

                            ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, 'Ϳ', 791);
                            try
                            {
                                // With block size 512 and totalLength 2000, a full block 2 gives
                                // done = 1 * 512 + 512 = 1024 and 100 * 1024 / 2000 = 51 percent.
                                long done = (this.BufferSize - 1) * GetBlockSize() + sent;
                                ReportProgress(StateIdle, (int)done, totalLength == 0L ? 100 : (int)(100L * done / totalLength), chunk);
                                WaitForMilliseconds(1);
                            }
                            finally
                            {
                                MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 333, 325);
                            }

                            AdvanceBlockNumber();
                        }

                        ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, '̤', 844);
                        try
                        {
                            this.NotifyComplete(StateIdle);
                        }
                        finally
                        {
                            MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 858, 850);
                        }
                        break;
                }
            }
            finally
            {
                // Streams opened here from the file name are always closed, and caller streams
                // only when closeStreamAfterTransfer is set; a failed close of the write target
                // throws ErrLocalWrite, while a failed close of the read source is ignored.
                if ((targetStream == null || closeStreamAfterTransfer) && localTarget != null)
                {
                    try
                    {
                        localTarget.Close();
                    }
                    catch (IOException e)
                    {
                        throw new OpmlException(ErrLocalWrite, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot write to local file: ", OpmlException.GetErrorText(e), 865, '͘'));
                    }
                }

                if ((sourceStream == null || closeStreamAfterTransfer) && localSource != null)
                {
                    try
                    {
                        localSource.Close();
                    }
                    catch (IOException)
                    {
                    }
                }

                SetMasterThreadEnabled(false);
                // The state returns to idle on every exit before ThrowPendingErrors runs, so an
                // exception from it cannot leave the session busy.
                Monitor.Enter(syncRoot = SyncRoot);
                try
                {
                    Timeout = StateIdle;
                    ThrowPendingErrors();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        public int GetState()
        {
            return Timeout;
        }

        /// <summary>
        /// Appends an option at MaxRetries as name, 0 byte, decimal value text, 0 byte; blksize
        /// 1024 adds the Ux bytes of "blksize" and "1024", each followed by a 0 byte.
        /// </summary>
        private void AppendOption(string name, int value)
        {
            byte[] bytes = BufferHelper.Ux(name) as byte[];
            ArrayCopier2.CopyArray(bytes, 0, sendBuffer, MaxRetries, bytes.Length);
            MaxRetries += bytes.Length;
            sendBuffer[MaxRetries++] = 0;
            bytes = BufferHelper.Ux(ColumnVisitor.ConcatToString<object, object>(value, "", 25, 85));
            ArrayCopier2.CopyArray(bytes, 0, sendBuffer, MaxRetries, bytes.Length);
            MaxRetries += bytes.Length;
            sendBuffer[MaxRetries++] = 0;
        }

        /// <summary>
        /// Builds a read or write request from two opcode bytes, the remote file name, the mode
        /// name and any options, with each string ended by a 0 byte, then waits for the reply. An
        /// ERROR reply becomes an OpmlException with the server's code and the text after the
        /// 4-byte header, minus its last byte.
        /// </summary>
        internal void SendRequest(byte type)
        {
            MaxRetries = 0;
            sendBuffer[MaxRetries++] = 0;
            sendBuffer[MaxRetries++] = type;

            byte[] bytes = BufferHelper.Ux(settings.Target);
            ArrayCopier2.CopyArray(bytes, 0, sendBuffer, MaxRetries, bytes.Length);
            MaxRetries += bytes.Length;
            sendBuffer[MaxRetries++] = 0;

            string mode = this.GetTimeout2() == 1 ? "netascii" : "octet";
            bytes = BufferHelper.Ux(mode) as byte[];
            ArrayCopier2.CopyArray(bytes, 0, sendBuffer, MaxRetries, bytes.Length);
            MaxRetries += bytes.Length;
            sendBuffer[MaxRetries++] = 0;

            // blksize is sent only when the size differs from the 512 default, and rollover only
            // when SendRolloverOption is on.
            if (DefaultBlockSize != GetBlockSize())
            {
                this.AppendOption(BlockSizeOption, GetBlockSize());
            }

            if (GetRollOverOption())
            {
                this.AppendOption(RollOverOption, GetRollOverCount());
            }

            ReceivePacket(FirstPacket);
            if (Attempts == OpError)
            {
                int code = BufferHelper.P(receiveBuffer, 2, 2);
                object message = MessageFormatter.r<object, object, object>("Server error. [", code, "] ", 'ĵ', 'ļ');
                message = StringFormatter.FormatMessage<string, string, string>((string)message, BufferHelper.GF(receiveBuffer, 4, this.ReadOffset2 - 4 - 1), ".", 'µ', 153);
                throw new OpmlException(ErrServerError, message as string);
            }
        }

        /// <summary>
        /// Builds an ACK for the current block, high byte first: block 300 gives bytes 1 and 44.
        /// With more false the ACK is sent without waiting and no ERROR check is made.
        /// </summary>
        internal void SendDataPacket(bool more)
        {
            MaxRetries = 0;
            sendBuffer[MaxRetries++] = 0;
            sendBuffer[MaxRetries++] = OpAck;
            sendBuffer[MaxRetries++] = (byte)(this.BufferSize / 256);
            sendBuffer[MaxRetries++] = (byte)(this.BufferSize % 256);

            // The flag still holds the previous wait's result here, so after an accepted reply the
            // expected block advances once the ACK is built but before ReceivePacket clears the
            // flag.
            if (settings.IsEmpty)
            {
                AdvanceBlockNumber();
            }

            ReceivePacket(more);
            if (more && Attempts == OpError)
            {
                int code = BufferHelper.P(receiveBuffer, 2, 2);
                object message = MessageFormatter.r<object, object, object>("Server error. [", code, "] ", 'ʺ', 'ʳ');
                message = StringFormatter.FormatMessage<string, string, string>(message as string, BufferHelper.GF(receiveBuffer, 4, this.ReadOffset2 - 4), ".", 'ɚ', 630);
                throw new OpmlException(ErrServerError, message as string);
            }
        }

        // Sends the prepared packet and, if requested, waits for the reply
        internal void ReceivePacket(bool more)
        {
            try
            {
                int retries = this.retryCount;
                // Clearing the flag before sending means only a reply to this packet can end the
                // wait.
                settings.IsEmpty = false;

                SendData(sendBuffer, 0, MaxRetries);
                SetReceiveEnabled(true);

                if (settings.IsEmpty)
                    WaitForMilliseconds(1);

                if (!more)
                {
                    return;
                }

                // Each pass checks pending errors and then waits under SyncRoot. Once
                // ArrayCopier2.x() reaches the deadline, the same packet is resent and the
                // deadline restarts. With retryCount 3 the packet goes out at most four times
                // before "Timeout." with code 201 is thrown.
                long deadline = ArrayCopier2.x() + this.timeoutSeconds * 1000;

                while (!settings.IsEmpty)
                {
                    ThrowPendingErrors();

                    object syncRoot;
                    ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, 'ϊ', 930);
                    try
                    {
                        WaitForMilliseconds(this.timeoutSeconds * 1000 + 1);
                    }
                    finally
                    {
                        MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 592, 600);
                    }

                    if (ArrayCopier2.x() >= deadline) // timeout
                    {
                        if (retries <= 0)
                            break;
                        SendData(sendBuffer, 0, MaxRetries);
                        deadline = ArrayCopier2.x() + this.timeoutSeconds * 1000;
                        retries--;
                    }
                }

                if (!settings.IsEmpty)
                    throw new OpmlException(201, "Timeout.");
            }
            finally
            {
                // Receiving is turned off on every exit, including the no-wait return and
                // exceptions.
                SetReceiveEnabled(false);
            }
        }

        public override void OnDataReceived(byte[] data, string source, int port)
        {
            // Data from any host but the remote host is ignored, and packets longer than the
            // 4-byte header plus the current block size are reported and dropped.
            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(source, GetRemoteHost(), 436, 457))
                return;

            if (data.Length > HeaderSize + GetBlockSize())
            {
                this.OnErrorReported(ErrPacketTooLarge, "Packet too large.");
                return;
            }

            // WriteOffset2 is 0 at the start of a transfer, so the first reply's port is stored
            // and made the remote port, and later data from any other port is dropped; a failure
            // to set that port is ignored.
            if (this.WriteOffset2 != port)
            {
                if (this.WriteOffset2 != 0)
                {
                    return;
                }

                this.WriteOffset2 = port;
                try
                {
                    this.SetRemotePort(this.WriteOffset2);
                }
                catch (OpmlException)
                {
                }
            }

            this.ReadOffset2 = data.Length;
            ArrayCopier2.CopyArray(data, 0, receiveBuffer, 0, this.ReadOffset2);
            Attempts = BufferHelper.P(receiveBuffer, 0, 2);
            // A reply is accepted when it is an ERROR, an option acknowledgement, or carries the
            // expected block number BufferSize in bytes 2 and 3.
            settings.IsEmpty = Attempts == OpError || this.BufferSize == BufferHelper.P(receiveBuffer, 2, 2) || Attempts == OpOptionAck;
            // With a non-default size, an option acknowledgement must name blksize in the 7 bytes
            // after the opcode. Its value starts at offset 10 (2 opcode bytes, 7 name bytes, one
            // 0) and is up to 5 digits ending at a 0 byte, so "1024" sets size 1024. An unparsable
            // or out-of-range value withdraws acceptance and reports ErrUnknownBlockSize.
            if (DefaultBlockSize != GetBlockSize() && Attempts == OpOptionAck)
            {
                string option = BufferHelper.z(receiveBuffer, 2, 7) as string;
                if (!BufferHelper.EqualsOrdinal(option, BlockSizeOption))
                {
                    settings.IsEmpty = false;
                    OnErrorReported(ErrUnknownBlockSize, "Unknown blocksize ack package.");
                    return;
                }

                byte[] digits = new byte[5];
                int count = 0;
                for (int i = 0; i < digits.Length; i++)
                {
                    if (receiveBuffer[10 + i] == 0)
                    {
                        break;
                    }
                    count++;
                    digits[i] = receiveBuffer[10 + i];
                }

                try
                {
                    int size = IntParser.A<string>(BufferHelper.z(digits, 0, count), 'Ȣ', 541);
                    this.SetBlockSize(size);
                }
                catch (Exception)
                {
                    settings.IsEmpty = false;
                    this.OnErrorReported(ErrUnknownBlockSize, "Unknown blocksize number.");
                    return;
                }
            }

            // An accepted reply turns receiving off and passes SyncRoot to SocketHelper.J.
            if (settings.IsEmpty)
            {
                SetReceiveEnabled(false);
                SocketHelper.J(SyncRoot);
            }
        }

        /// <summary>
        /// The notify methods forward to Logger when it is set and do nothing otherwise.
        /// </summary>
        public void NotifyOpening(int operation)
        {
            if (this.Logger != null)
                this.Logger.NotifyProgress(operation);
        }

        public void ReportProgress(int operation, int position, int percent, byte[] data)
        {
            if (this.Logger != null)
                this.Logger.NotifyBlock(operation, position, percent, data);
        }

        public void NotifyComplete(int operation)
        {
            if (this.Logger != null)
                this.Logger.NotifyStatus(operation);
        }

        public override void OnErrorReported(int errorCode, string errorMessage)
        {
            if (this.Logger != null)
                this.Logger.NotifyMessage(errorCode, errorMessage);
        }

        public int GetBlockSize()
        {
            return this.blockSize;
        }

        /// <summary>
        /// Values outside 8 to 65464 throw and leave blockSize unchanged; OnDataReceived also calls
        /// this with the size the server acknowledged.
        /// </summary>
        public void SetBlockSize(int value)
        {
            if (value > MaxBlockSize || value < MinBlockSize)
            {
                throw new OpmlException(StringJoiner.a(new object[] { "Block size must be between ", MinBlockSize, " and ", MaxBlockSize, " ." }, 'ì', 229));
            }
            this.blockSize = value;
        }

        public int GetRollOverCount()
        {
            return this.Flags;
        }

        /// <summary>
        /// Only 0 and 1 are accepted; the value is where AdvanceBlockNumber restarts after 65535.
        /// </summary>
        public void SetRollOverNumber(int value)
        {
            if (value != RollOverToZero && value != RollOverToOne)
            {
                throw new OpmlException("RollOverNumber must be 1 or 0 ");
            }
            this.Flags = value;
        }

        public bool GetRollOverOption()
        {
            return this.IsClosed2;
        }

        public void SetRollOverOption(bool value)
        {
            this.IsClosed2 = value;
        }

        /// <summary>
        /// Passed as more to wait for a reply, and negated as !FirstPacket to send without waiting.
        /// </summary>
        private static bool FirstPacket = true;
    }
}
