/*
 * Runs an RCP copy on top of a RemoteSession command. A download starts "rcp -f" with the remote
 * path, answers with null acknowledgements, reads the "C" header for the size and then streams the
 * body into a local FileDataSink. An upload starts "rcp -t", sends a "C" header with the mode, the
 * local source's A value and the remote path, then hands the local path to x. The transfer entry
 * holds the mode text (Label), remote path (Value), remaining byte count (Flags) and current
 * action (Order). Only one action runs at a time, and every outcome ends with the session reset
 * and any recorded PgpException rethrown.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;

    internal sealed class RcpSession : RemoteSession
    {
        public const int ErrorBusy2 = 305;
        public const int ErrorLocalFileMissing = 306;
        public const int ErrorRemoteFileMissing = 307;
        public const int ErrorConnectFailed = 309;
        public const int ErrorProtocol = 311;
        public const int ErrorWriteFailed = 310;
        public const int ErrorSendFailed = 344;
        public const int ErrorReceiveFailed = 345;
        private const int ProtocolRexec = 0;
        private const int ProtocolRsh = 1;
        private const int ActionUpload = 2;
        private const int ActionNone = 0;
        private const int ActionDownload = 1;
        /// <summary>
        /// Holds 0 or 1 and is set only through SetProtocolMode, which also picks the remote port.
        /// </summary>
        private int Protocol;
        internal static byte[] Values;
        /// <summary>
        /// Flags is -1 while control replies are still being exchanged, and otherwise counts the
        /// file bytes still expected; OnReceived routes incoming data by it.
        /// </summary>
        private RdnSequenceListWriter.AttributeEntry transfer;

        /// <summary>
        /// Only a listener implementing IMessageSink2 is kept. Any other object leaves Listener
        /// null, and the callbacks below then do nothing.
        /// </summary>
        public RcpSession(object listener, object owner)
            : base(owner)
        {
            transfer = new RdnSequenceListWriter.AttributeEntry();
            transfer.Label = "0600";
            transfer.Flags = 0;
            transfer.Value = "";
            base.SendBuffer2 = new ByteBuffer3();
            LocalFileWriter = null;
            Protocol = ProtocolRexec;
            transfer.Order = ActionNone;
            base.Listener = null;
            if (listener is IMessageSink2)
            {
                base.Listener = (IMessageSink2)listener;
            }

            ResetFields();
        }

        public override void ResetState()
        {
            ResetFields();
        }

        private void ResetFields()
        {
            transfer.Label = "0600";
            transfer.Flags = 0;
            transfer.Value = "";
            base.SendBuffer2 = new ByteBuffer3();
            LocalFileWriter = null;
            Protocol = ProtocolRexec;
            transfer.Order = ActionNone;
        }

        /// <summary>
        /// Starts a download through PerformTransfer; GetBacklog is the matching upload entry
        /// point.
        /// </summary>
        public void IsFlagSet()
        {
            SetTypeOfService(ActionDownload);
        }

        public void GetBacklog()
        {
            SetTypeOfService(ActionUpload);
        }

        public int GetSyncFlag()
        {
            return transfer.Order;
        }

        public string GetMaxStdOut()
        {
            return transfer.Label;
        }

        /// <summary>
        /// Sets the mode text (Label) placed in the upload header, which defaults to "0600"; null
        /// becomes empty.
        /// </summary>
        public void SetSourcePath(string mode)
        {
            transfer.Label = mode != null ? mode : "";
        }

        public string GetHostName()
        {
            return transfer.Value;
        }

        public void SetRemotePath(string path)
        {
            transfer.Value = path != null ? path : "";
        }

        /// <summary>
        /// Returns the inherited HostName, which SetHost writes through SetText.
        /// </summary>
        public string GetTargetPath()
        {
            return base.GetHostName();
        }

        public void SetHost(string value)
        {
            SetText(value);
        }

        public string GetCompressionId()
        {
            return GetState();
        }

        /// <summary>
        /// Hides the base RunCommand: the value only becomes the user name sent with the next
        /// command, and nothing is executed.
        /// </summary>
        public void RunCommand(string value)
        {
            SetUserName(value);
        }

        public int GetResponseText()
        {
            return Protocol;
        }

        /// <summary>
        /// 0 selects port 512 and 1 selects port 514. Any other value throws code 202 before
        /// Protocol changes, so the previous protocol and port stay in effect.
        /// </summary>
        public void SetProtocolMode(int protocol)
        {
            switch (protocol)
            {
                case ProtocolRexec:
                    SetRemotePort(512);
                    break;
                case ProtocolRsh:
                    SetRemotePort(514);
                    break;
                default:
                    throw new PgpException(202, "Invalid protocol.");
            }

            Protocol = protocol;
        }

        /// <summary>
        /// True only when no upload or download is in progress.
        /// </summary>
        public bool GetSignerCertificate()
        {
            return transfer.Order == ActionNone;
        }

        public void SetTypeOfService(int action)
        {
            PerformTransfer(action);
        }

        private void PerformTransfer(int action)
        {
            // ActionNone cancels by closing the session instead of starting a transfer.
            if (action == ActionNone)
            {
                Close();
            }
            else
            {
                lock (aqf)
                {
                    // Checking Order and claiming it under one lock keeps a second caller from
                    // starting while a transfer runs; that caller gets ErrorBusy2 instead.
                    if (transfer.Order != ActionNone)
                    {
                        throw new PgpException(ErrorBusy2, "Busy performing current action.");
                    }

                    ((SocketTransfer)this).ReadOutputBytes();
                    transfer.Order = action;
                }

                try
                {
                    try
                    {
                        if (string.IsNullOrEmpty(base.GetTargetPath()))
                        {
                            throw new PgpException(ErrorLocalFileMissing, "A valid local file is required for this operation.");
                        }

                        if (string.IsNullOrEmpty(transfer.Value))
                        {
                            throw new PgpException(ErrorRemoteFileMissing, "A valid remote file is required for this operation.");
                        }

                        // Clears the stderr text gathered by StoreOutput, so an error message
                        // shows only this transfer's output. Setting Flags to -1 sends replies to
                        // the base handler until the size is known.
                        base.SendBuffer2.O();
                        SetHttpPolicy(BufferDefaults.R as byte[]);
                        transfer.Flags = -1;
                        switch (action)
                        {
                            case ActionDownload:
                                ExecuteCommand("rcp -f " + transfer.Value, false);
                                SendBytes2(RemoteSession.NullBytes);
                                // A reply matching "D" gets one more null acknowledgement before
                                // the "C" file header is expected.
                                if (TripleDesHelper.MatchStrings(ResponseText, "D", 268, 319))
                                {
                                    SendBytes2(RemoteSession.NullBytes);
                                }

                                if (!TripleDesHelper.MatchStrings(ResponseText, "C", 815, 796))
                                {
                                    // The error text is the server reply when it matches
                                    // NullSeparator, and otherwise whatever arrived on stderr.
                                    string message = "RCP protocol error. " + (TripleDesHelper.MatchStrings(ResponseText, RemoteSession.NullSeparator, 666, 681) ? ResponseText : base.SendBuffer2.a());
                                    throw new PgpException(ErrorProtocol, message);
                                }

                                // The size is the field between the first and second space. For a
                                // reply "C0644 1234 name", start is 6 and end is 10, bracketing
                                // "1234". Any failure to convert it becomes a protocol error.
                                int start = ResponseText.IndexOf(' ') + 1;
                                int end = ResponseText.IndexOf(' ', start);
                                try
                                {
                                    transfer.Flags = KeyStoreEntry.LookupTableIndex(TextCodec3.SubstringRange(ResponseText, start, end), 'ϻ', 910);
                                }
                                catch (Exception)
                                {
                                    throw new PgpException(ErrorProtocol, "RCP protocol error. Invalid server response");
                                }

                                try
                                {
                                    LocalFileWriter = new FileDataSink(base.GetTargetPath());
                                }
                                catch (IOException)
                                {
                                    throw new PgpException(304, "Cannot write to file \"" + base.GetTargetPath() + "\".");
                                }

                                // With Flags now holding the size, OnReceived writes incoming data
                                // to the file instead of passing it to the base class.
                                SetHttpPolicy(BufferDefaults.v as byte[]);
                                SendBytes(RemoteSession.NullBytes);
                                SetSocksEnabled(true);
                                base.GetCompressionId();
                                break;
                            case ActionUpload:
                                ExecuteCommand("rcp -t " + transfer.Value, false);
                                ByteEncoder source = new ByteEncoder(TargetPath);
                                SetHttpPolicy(RemoteSession.NullBytes);
                                // The header is "C", the mode, a space, source.A, a space, the
                                // remote path and a newline. Any non-empty reply afterwards is
                                // treated as a protocol error.
                                SendBytes2(TextCodec3.EncodeDefault(string.Concat(new object[] { "C", transfer.Label, " ", source.A, " ", transfer.Value, "\n" })));
                                if (!string.IsNullOrEmpty(ResponseText))
                                {
                                    throw new PgpException(ErrorProtocol, "RCP protocol error. " + ResponseText + ".");
                                }

                                x(TargetPath, 2, 1, false);
                                SetConnection(false);
                                break;
                        }
                    }
                    catch (PgpException ex)
                    {
                        ReportError(ex);
                    }
                }
                finally
                {
                    // Runs on success and on failure alike. A non-empty LastResponse, taken from
                    // the command's status byte, is reported as a protocol error even when the
                    // copy went through.
                    if (!string.IsNullOrEmpty(LastResponse))
                    {
                        ReportError(new PgpException(ErrorProtocol, "RCP protocol error. " + LastResponse + "."));
                    }

                    lock (aqf)
                    {
                        if (LocalFileWriter != null)
                        {
                            try
                            {
                                LocalFileWriter.Close();
                            }
                            catch (IOException)
                            {
                                ReportError(new PgpException(304, "Cannot write to local file."));
                            }
                        }

                        // The recorded error is captured before O and ReleaseConnection reset the
                        // session, and it is rethrown last. The local file is therefore closed and
                        // Order is back to ActionNone before the caller sees the failure.
                        object error = aqc;
                        O(false, false);
                        transfer.Order = ActionNone;
                        ReleaseConnection();
                        PgpException pending = error as PgpException;
                        if (pending != null)
                        {
                            throw pending;
                        }
                    }
                }
            }
        }

        public override void OnConnected(int code, string text)
        {
            if (base.Listener != null)
            {
                base.Listener.r(code, text);
            }
        }

        public override void OnMessageEvent(string name, int code, string text, string detail)
        {
            if (base.Listener != null)
            {
                base.Listener.Q(name, code, text);
            }
        }

        public override void OnDisconnected(int code, string text)
        {
            if (base.Listener != null)
            {
                base.Listener.M(code, text);
            }
        }

        /// <summary>
        /// While Flags is -1, data is control traffic and goes through RemoteSession's handling;
        /// after that each chunk is appended to the local file. For example, with Flags at 1234,
        /// chunks of 1000 and 234 bring it to 0. That triggers the closing null acknowledgement and
        /// SetConnection(false), with errors from both ignored.
        /// </summary>
        public override void OnReceived(byte[] data, bool final)
        {
            if (transfer.Flags == -1)
            {
                base.OnReceived(data, final);
            }
            else
            {
                try
                {
                    LocalFileWriter.Write(data);
                }
                catch (IOException)
                {
                    // A write failure is reported and the connection is dropped with
                    // O(false,false). Flags is left unchanged, so no final acknowledgement is
                    // sent.
                    ReportError(new PgpException(304, "Cannot write to file."));
                    try
                    {
                        O(false, false);
                    }
                    catch (PgpException)
                    {
                    }

                    return;
                }

                transfer.Flags = transfer.Flags - data.Length;
                if (transfer.Flags <= 0)
                {
                    try
                    {
                        SendBytes(RemoteSession.NullBytes);
                    }
                    catch (PgpException)
                    {
                    }

                    try
                    {
                        SetConnection(false);
                    }
                    catch (PgpException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Every stderr chunk goes into SendBuffer2 without the MaxStdErr limit, for use in
        /// protocol error messages.
        /// </summary>
        public override void StoreOutput(byte[] data, bool final)
        {
            base.SendBuffer2.K(data);
        }
    }
}
