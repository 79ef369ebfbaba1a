/*
 * Passes session events and output from the RemoteSession base on to a target object, but only
 * when that target implements IBufferWriter2. Without such a target every event is dropped. A few
 * public methods expose base getters and setters under other names.
 */
namespace Asn1Codec
{
    using nsoftware.core;

    internal sealed class ForwardingSink : RemoteSession
    {
        public const int ChunkSize = 512;

        /// <summary>
        /// Keeps the target only when it implements IBufferWriter2. It then applies ChunkSize in
        /// the same way ResetState does.
        /// </summary>
        public ForwardingSink(object target, object owner) : base(owner)
        {
            this.CallbackHandler = null;
            if (target is IBufferWriter2)
            {
                this.CallbackHandler = (IBufferWriter2)target;
            }
            this.ApplyDefaults();
        }

        public override void ResetState()
        {
            this.ApplyDefaults();
        }

        /// <summary>
        /// Passes ChunkSize to Rt. A PgpException from that call is ignored, so construction and
        /// ResetState still finish.
        /// </summary>
        private void ApplyDefaults()
        {
            try
            {
                this.Rt(ChunkSize);
            }
            catch (PgpException)
            {
            }
        }

        public string GetConnectionTimeout()
        {
            return this.GetHostName() as string;
        }

        public void SetSourcePath(string path)
        {
            this.SetText(path);
        }

        public string IsIndenting()
        {
            return this.GetState() as string;
        }

        public void SetInputString(string value)
        {
            this.SetUserName(value);
        }

        public override void OnConnected(int code, string text)
        {
            if (this.CallbackHandler != null)
            {
                this.CallbackHandler.K(code, text);
            }
        }

        public override void OnMessageEvent(string name, int code, string text, string extra)
        {
            if (this.CallbackHandler != null)
            {
                this.CallbackHandler.v(name, code, text);
            }
        }

        /// <summary>
        /// CurrentCommand is cleared after the target is told, and it is cleared even when there is
        /// no target.
        /// </summary>
        public override void OnDisconnected(int code, string text)
        {
            if (this.CallbackHandler != null)
            {
                this.CallbackHandler.I(code, text);
            }
            this.CurrentCommand = "";
        }

        public override void OnOutputReceived(byte[] data, bool final)
        {
            if (this.CallbackHandler != null)
            {
                this.CallbackHandler.W(data, final);
            }
        }

        /// <summary>
        /// Unlike the other events, the base also keeps this output after the target has seen it.
        /// </summary>
        public override void StoreOutput(byte[] data, bool final)
        {
            if (this.CallbackHandler != null)
            {
                this.CallbackHandler.F(data, final);
            }
            base.StoreOutput(data, final);
        }

        public override void ReportMessage(int code, string text)
        {
            if (this.CallbackHandler != null)
            {
                this.CallbackHandler.e(code, text);
            }
        }
    }
}
