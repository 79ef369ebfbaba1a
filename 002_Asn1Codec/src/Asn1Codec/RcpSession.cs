/*
 * Runs rcp file copies over a rexec or rsh style SocketSession: a download starts the remote rcp
 * -f and writes the announced number of bytes to a local file, and an upload starts rcp -t, sends
 * a C header and then the file. RunAction is the single path for both: it claims currentAction
 * under SyncRoot and drives the exchange of null-byte acknowledgements. On the way out it closes
 * the local file, resets the connection and currentAction, then rethrows any recorded error.
 * RaiseDataReceived writes the file body while remainingBytes is not -1, and stderr text collected
 * by OnPayloadChunk feeds the error messages.
 */
using System;

namespace Asn1Codec
{
    internal sealed class RcpSession : SocketSession
    {
        // Error codes
        public const int ErrorActionBusy = 305;
        public const int ErrorLocalFileMissing = 306;
        public const int ErrorRemoteFileMissing = 307;
        public const int ErrorTransferFailed = 309;
        public const int ErrorProtocol = 311;
        public const int ErrorFileWrite = 310;
        public const int ErrorTimeout = 344;
        public const int ErrorCancelled = 345;

        // Actions
        private const int ActionNone = 0;
        private const int ActionDownload = 1;
        private const int ActionUpload = 2;
        // Protocols
        private const int ProtocolRexec = 0;
        private const int ProtocolRsh = 1;
        /// <summary>
        /// Holds everything arriving on the stderr channel during one action; it is reset when each
        /// action starts and quoted when the server's reply is not a C header.
        /// </summary>
        private ByteBuilder stderrBuffer;
        /// <summary>
        /// settings.h is the remote path, settings.d the protocol number, and settings.x the
        /// optional sink for status, error and close events.
        /// </summary>
        private RcpSessionHolders.SessionSettings settings;

        public RcpSession(object ac, object ad) : base(ad)
        {
            this.fileMode = "0600";
            this.remainingBytes = 0;

            bool af;
            Object aj;
            aj = "";
            this.settings.h = aj as string;
            this.stderrBuffer = new ByteBuilder();
            this.localFile = null;
            int an;
            an = 0;
            this.settings.d = an;
            this.currentAction = 0;
            Object ap;
            ap = null;
            this.settings.x = (IGroupSink)ap;

            // ac becomes the event sink only if it implements IGroupSink; otherwise events are
            // dropped.
            af = !(ac is IGroupSink);
            if (!af)
            {
                RcpSession ax;
                Object @as;
                ax = this;
                @as = (IGroupSink)ac;
                ax.settings.x = @as as IGroupSink;
            }
            ResetFields();
        }

        public override void ResetState()
        {
            this.ResetFields();
        }

        /// <summary>
        /// Returns the per-action fields to idle: mode 0600, no remote file, protocol 0, no local
        /// file and no action; the event sink is kept.
        /// </summary>
        private void ResetFields()
        {
            this.fileMode = "0600";
            this.remainingBytes = 0;
            RcpSession af;
            Object ac;
            af = this;
            ac = "";
            af.settings.h = (string)ac;
            this.stderrBuffer = new ByteBuilder();
            this.localFile = null;
            RcpSession aj;
            int ad;
            aj = this;
            ad = 0;
            aj.settings.d = ad;
            this.currentAction = 0;
        }

        public void BeginDownload()
        {
            this.StartAction(1);
        }

        /// <summary>
        /// Starts an upload, action code 2.
        /// </summary>
        public void UpdateDeadline()
        {
            this.StartAction(2);
        }

        /// <summary>
        /// Returns the current action code: 0 idle, 1 download, 2 upload.
        /// </summary>
        public int IsAbsoluteTimeout()
        {
            return this.currentAction;
        }

        public string AcquireMasterThread()
        {
            return this.fileMode;
        }

        /// <summary>
        /// fileMode is the permission text placed in the upload header; null is stored as an empty
        /// string.
        /// </summary>
        public void SetThreadCulture(string ac)
        {
            this.fileMode = ((ac != null) ? ac : "");
        }

        /// <summary>
        /// Returns the remote path, not the local path that RunAction reads through the
        /// FileTransferClient cast.
        /// </summary>
        public string GetRecordFile()
        {
            return this.settings.h;
        }

        public void SetRemoteFile(string ac)
        {
            RcpSession af;
            System.Collections.Generic.IEnumerable<char> ad;
            af = this;
            ad = ((ac != null) ? ac : "");
            af.settings.h = (string)ad;
        }

        /// <summary>
        /// These members pass through to SocketSession's sourceName and statusText, which become
        /// the second and third null-terminated fields of the command message.
        /// </summary>
        public string ReceiveLoop()
        {
            return this.GetSourceName();
        }

        public void SetSourceNameText(string ac)
        {
            this.SetThreadUICulture(ac);
        }

        public string GetPendingLength()
        {
            return base.ReceiveLoop();
        }

        public void ParseNumber(string ac)
        {
            this.SetStatusText(ac);
        }

        public int IsSslEnabled()
        {
            return this.settings.d;
        }

        /// <summary>
        /// Protocol 0 selects port 512 and protocol 1 selects port 514, the standard rexec and rsh
        /// ports; the number is stored only after the port is set, so an invalid value throws 202
        /// and leaves both unchanged.
        /// </summary>
        public void SetProtocol(int ac)
        {
            int ad = ac;
            int en;
            en = ad;

            switch (en)
            {
                case 0:
                    this.SetRemotePort(512);
                    break;
                case 1:
                    this.SetRemotePort(514);
                    break;
                default:
                    throw new OpmlException(202, "Invalid protocol.");
            }
            RcpSession aj;
            int af;
            aj = this;
            af = ac;
            aj.settings.d = af;
        }

        public bool IsNoAction()
        {
            return (this.currentAction == 0);
        }

        public void StartAction(int ac)
        {
            this.RunAction(ac);
        }

        private void RunAction(int ac)
        {
            ICloneable ad;
            int af, aj;
            Object @as;
            Exception av;
            // Action 0 is a cancel request: it interrupts the running command instead of starting
            // a new one.
            bool aw = !(ac == 0);
            if (!aw)
            {
                this.RaiseInterrupted();
                return;
            }

            Object ax;
            // The busy check and the claim on currentAction happen together under SyncRoot, so two
            // concurrent calls cannot both start; the lock is released before the network
            // exchange.
            ItemForwarder.EnterLock<System.Object>(ax = this.SyncRoot, 'ǿ', 407);

            try
            {
                aw = this.currentAction == 0;
                if (!aw)
                {
                    throw new OpmlException(305, "Busy performing current action.");
                }

                this.ThrowPendingErrors();
                this.currentAction = ac;
            }
            finally
            {
                MelmeTro.ApiOps.Delete.ExitMonitor<Object>(ax, 624, 632);
            }

            try
            {
                // The cast selects FileTransferClient's GetRecordFile, used here as the local
                // path, not the remote path returned by this class's member of the same name.
                aw = ((FileTransferClient)this).GetRecordFile() != "";
                if (!aw)
                {
                    throw new OpmlException(306, "A valid local file is required for this operation.");
                }

                aw = this.settings.h != "";
                if (!aw)
                {
                    throw new OpmlException(307, "A valid remote file is required for this operation.");
                }

                this.stderrBuffer.Reset();
                this.SetSendPayload(SessionBase.LineFeedBytes);

                // -1 keeps RaiseDataReceived in pass-through mode until the download header
                // supplies the real size.
                this.remainingBytes = -1;

                int az;
                az = ac;

                switch (az)
                {
                    case 1:
                        // Starts the remote rcp -f without waiting, then sends a null byte so the
                        // server sends its first header.
                        this.ExecuteTransfer("rcp -f " + this.settings.h, false);
                        ((FileTransferClient)this).SendBytes2(NullSeparatorBytes);

                        // A reply starting with D gets one more null byte before a C header is
                        // required.
                        aw = !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(this.ResponseText, "D", 607, 631);
                        if (!aw)
                        {
                            ((FileTransferClient)this).SendBytes2(NullSeparatorBytes);
                        }

                        // Any reply other than a C header is error 311; the message is the reply
                        // itself when it starts with a null byte, and the collected stderr text
                        // otherwise.
                        aw = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(this.ResponseText, "C", 347, 371);
                        if (!aw)
                        {
                            ad = ("RCP protocol error. " +
                            (
                                MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(this.ResponseText, NullSeparator, 907, 931) ? this.ResponseText : this.stderrBuffer.ToText()
                            ));
                            throw new OpmlException(311, ad as string);
                        }

                        // af points just past the first space and aj at the next one, so for the
                        // reply "C0644 1234 name" they are 6 and 10; the parsed value becomes
                        // remainingBytes, and any parse failure is reported as error 311.
                        af = this.ResponseText.IndexOf(' ') + 1;
                        aj = this.ResponseText.IndexOf(' ', af);

                        try
                        {
                            this.remainingBytes = Int32.Parse(BufferHelper.o(this.ResponseText, af, aj));
                        }
                        catch (Exception)
                        {
                            throw new OpmlException(311, "RCP protocol error. Invalid server response");
                        }

                        try
                        {
                            // An IOException while creating the local file is mapped to
                            // RecordWriteErrorCode.
                            this.localFile = new FileOutputStream(((FileTransferClient)this).GetRecordFile());
                        }
                        catch (System.IO.IOException)
                        {
                            throw new OpmlException(SessionBase.RecordWriteErrorCode, "Cannot write to file \"" + ((FileTransferClient)this).GetRecordFile() + "\".");
                        }
                        this.SetSendPayload(SessionBase.EmptyBytes);
                        // With an empty send payload, one more null byte tells the server to start
                        // the data; ReceiveLoop then runs while RaiseDataReceived writes the
                        // bytes.
                        this.SendBytesIfAny(NullSeparatorBytes);
                        this.SetReadEnabled(true);
                        ((FileTransferClient)this).ReceiveLoop();
                        break;

                    case 2:
                    {
                        // rcp -t makes the remote side receive. The header carries mode, size and
                        // remote name, so mode 0600 and a 1234-byte file b.txt give "C0600 1234
                        // b.txt" followed by a newline.
                        this.ExecuteTransfer("rcp -t " + this.settings.h, false);

                        @as = new FileNode(this.OutputPath);
                        aw = !(@as as FileNode == null);
                        if (!aw)
                        {
                            throw new OpmlException(305, "Could not open file \"" + this.OutputPath + "\".");
                        }

                        this.SetSendPayload(NullSeparatorBytes);

                        ((FileTransferClient)this).SendBytes2(
                            BufferHelper.Ux(ColumnLookup.a(
                                new object[]
                                {
                                    "C", this.fileMode, " ", ((FileNode)@as).Size, " ", this.settings.h, "\n"
                                }, 'ϩ', 992))
                            );

                        // Any response text after the header is treated as a refusal.
                        aw = this.ResponseText.Length <= 0;

                        if (!aw)
                        {
                            throw new OpmlException(311, "RCP protocol error. " + this.ResponseText + ".");
                        }

                        this.SendFromPath(this.OutputPath, 2, 1, false);
                        this.StartConnection(false);
                        break;
                    }
                }
            }
            catch (OpmlException bt)
            {
                // Errors are recorded rather than thrown here, so the cleanup below runs before
                // the caller sees them.
                this.SetError(bt);
            }
            finally
            {
                // A non-empty lastError holds the text the server sent after a non-zero first
                // byte, and it is recorded as a 311 protocol error.
                aw = (this.lastError.Length <= 0);
                if (!aw)
                {
                    this.SetError(new OpmlException(311, "RCP protocol error. " + this.lastError + "."));
                }

                ItemForwarder.EnterLock<System.Object>(ax = this.SyncRoot, 'ɉ', 545);
                try
                {
                    // The local file is closed under the lock; a failed close is recorded as a
                    // write error.
                    bool bBe = (this.localFile != null);
                    if (bBe)
                    {
                        try
                        {
                            this.localFile.Close();
                        }
                        catch (System.IO.IOException)
                        {
                            this.SetError(new OpmlException(SessionBase.RecordWriteErrorCode, "Cannot write to local file."));
                        }
                    }

                    // The pending error is captured before ProcessConnection and the reset of
                    // currentAction, and it is rethrown only after them, so the session is idle
                    // again when the caller receives it.
                    av = this.PendingError;

                    this.ProcessConnection(false, false);

                    this.currentAction = 0;

                    this.FinishConnectCleanup();

                    aw = (av as OpmlException == null);
                    if (!aw)
                    {
                        throw av as OpmlException;
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(ax);
                }
            }
        }

        /// <summary>
        /// Status, error and close events are forwarded only when an IGroupSink was supplied;
        /// RaiseStatus passes on only its first three arguments.
        /// </summary>
        public override void RaiseConnectionError(int ac, string ad)
        {
            bool af = this.settings.x == null;
            if (!af)
            {
                this.settings.x.WriteGroupLine(ac, ad);
            }
        }

        public override void RaiseStatus(string ac, int ad, string af, string aj)
        {
            bool an = this.settings.x == null;
            if (!an)
            {
                this.settings.x.WriteGroupNamed(ac, ad, af);
            }
        }

        public override void RaiseClosed(int ac, string ad)
        {
            bool af = this.settings.x == null;
            if (!af)
            {
                this.settings.x.WriteGroupKey(ac, ad);
            }
        }

        public override void RaiseDataReceived(byte[] ac, bool ad)
        {
            // A remainingBytes of -1 means no file body is expected, so the data takes
            // SocketSession's normal path.
            bool ap = !(this.remainingBytes == -1);
            if (!ap)
            {
                base.RaiseDataReceived(ac, ad);
            }
            else
            {
                byte[] aw = ac;
                // A chunk longer than the bytes still expected is cut to fit: with 1000 remaining
                // and a 1500-byte chunk, only 1000 bytes are written and the rest is discarded.
                if (ac.Length > this.remainingBytes)
                {
                    aw = new byte[this.remainingBytes];
                    Array.Copy(ac, aw, this.remainingBytes);
                }
                try
                {
                    this.localFile.WriteBytes(aw);
                }
                catch (System.IO.IOException)
                {
                    // A write failure records the error and drops the connection; any error from
                    // dropping it is ignored.
                    this.SetError(new OpmlException(SessionBase.RecordWriteErrorCode, "Cannot write to file."));
                    try
                    {
                        ProcessConnection(false, false);
                    }
                    catch (OpmlException)
                    {
                    }

                    return;
                }
                this.remainingBytes = this.remainingBytes - aw.Length;

                // Once the announced size is reached, a null byte acknowledges the file and
                // StartConnection(false) follows; errors from both calls are ignored.
                ap = (this.remainingBytes > 0);
                if (!ap)
                {
                    try
                    {
                        SendBytesIfAny(NullSeparatorBytes);
                    }
                    catch (OpmlException)
                    {
                    }

                    try
                    {
                        StartConnection(false);
                    }
                    catch (OpmlException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Replaces SocketSession's capped collection into Tracker: every stderr chunk is kept in
        /// full for use in error messages.
        /// </summary>
        public override void OnPayloadChunk(byte[] ac, bool ad)
        {
            this.stderrBuffer.Append(ac);
        }
    }
}
