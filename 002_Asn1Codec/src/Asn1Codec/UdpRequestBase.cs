using Microsoft.Win32;

namespace Asn1Codec
{
    internal class UdpRequestBase : UdpControl
    {
        private ProtocolSessionBase.SessionState2 handle;
        internal int ActiveRequest;
        internal string StatusText;
        internal string ServerName;
        internal int RetryCount2;
        internal string ZoneName;
        internal bool IsEnabled;
        internal ILabelSink Observer;
        internal int Timeout;
        internal int MaxRetries;
        internal int ReadOffset2;
        internal int WriteOffset2;
        internal ConnectionWrapperBase Logger;
        internal int Attempts;
        internal int BufferSize;
        internal int Flags;
        internal bool IsClosed2;
        internal int Generation;
        internal UdpRequestBase(object owner, object options) : base(options)
        {
            bool flag = owner is ConnectionHandle;
            if (flag)
            {
                this.handle.Value = (ConnectionHandle)owner;
            }
        }
        protected override string GetDefaultLocalHost()
        {
            return "";
        }
        protected override void Open()
        {
            base.Open();
            bool flag = this.qosTrafficType == 0 && this.sharedPort == 0;
            if (!flag)
            {
                ConnectionOps.M(null, this.socket, ref this.nativeHandle, this.qosTrafficType, ref this.connectionCounter, this.sharedPort);
            }
        }
        protected override void CloseSocket()
        {
            bool flag = this.qosTrafficType == 0 && this.sharedPort == 0;
            if (!flag)
            {
                ConnectionOps.M(this.socket, null, ref this.nativeHandle, this.qosTrafficType, ref this.connectionCounter, this.sharedPort);
            }
            base.CloseSocket();
        }
        protected internal override string ApplyConfigProperty(IConfigReader reader)
        {
            bool flag = reader.r("UseConnection");
            string result;
            if (flag)
            {
                flag = !reader.i();
                if (flag)
                {
                    this.SetConnected(reader.a());
                    result = "";
                }
                else
                {
                    result = "" + this.GetThreadCulture();
                }
            }
            else
            {
                result = base.ApplyConfigProperty(reader);
            }
            return result;
        }
        public override void OnDataReceived(byte[] data, string host, int port)
        {
            bool flag = this.handle.Value == null || this.PendingError != null;
            if (!flag)
            {
                this.handle.Value.NotifyBytes(data, host, port);
            }
        }
        public override void OnErrorReported(int code, string description)
        {
            bool flag = this.handle.Value == null;
            if (!flag)
            {
                this.handle.Value.NotifyText(code, description);
            }
        }
        public override void OnWritable()
        {
            bool flag = this.handle.Value == null || this.PendingError != null;
            if (!flag)
            {
                this.handle.Value.NotifyComplete();
            }
        }
    }
}
