using System;
using System.IO;
using System.Collections;

namespace Asn1Codec{
/// <summary>
/// Base for listeners that receive events from SessionClient2. Every handler is an empty virtual,
/// so a subclass overrides only the events it cares about.
/// </summary>
public abstract class FeedListenerBase : FeedListener
{
        void FeedListener.OnError(int code, string message) { this.OnMessage(code, message); }
        void FeedListener.OnData(int code, string name, byte[] data) { this.OnBlock(code, name, data); }
        void FeedListener.OnComplete(int code) { this.OnStatus(code); }
        public virtual void OnMessage(int code, string message){}
        public virtual void OnBlock(int code, string name, byte[] data){}
        public virtual void OnStatus(int code){}

        protected FeedListenerBase() {}

        internal sealed class RequestState
        {
                internal int Attempts;
                internal int TimeoutMs;
                internal IRowCache Payload;

                internal RequestState() {}
        }
}


/// <summary>
/// Base for listeners that receive events from ConnectionClient. Every handler is an empty virtual.
/// </summary>
public abstract partial class RecordListenerBase2 : ConnectionListener2
{
        void ConnectionListener2.OnError(int code, string message) { this.OnNotice(code, message); }
        void ConnectionListener2.OnResponse(int code, string name, string value, int first, int second, int third, string text, bool flag) { this.OnRecord(code, name, value, first, second, third, text, flag); }
        public virtual void OnNotice(int code, string message){}
        public virtual void OnRecord(int code, string name, string value, int first, int second, int third, string text, bool flag){}

        protected RecordListenerBase2() {}
}

/// <summary>
/// Wraps a DnsResolver, which gets this object for both callback arguments. Events are forwarded
/// through WriteBoundsTag and WriteBoundsRecord.
/// </summary>
public class ConnectionClient : IBoundsSink, IDisposable
{
        private ConnectionListener2 listener;
        private MelmeTro.src.connectionInfo_rsd.ContextHolder context;

        public ConnectionClient() : this(null) {}
        public ConnectionClient(ConnectionListener2 listener)
        {
                // The context is created outside the try block, so Dispose can test
                // context.Provider even when creating the resolver failed.
                context = new MelmeTro.src.connectionInfo_rsd.ContextHolder();
                context.Provider = null;

                this.listener = null;
                this.listener = listener;
                try
                {
                        context.Provider = new DnsResolver(this,this);
                        context.Provider.SetTimeoutValue(60);
                }
                catch(OpmlException) {}
        }

        /// <summary>
        /// Disposing twice is harmless, because Provider is set to null after the first call. Later
        /// calls on other members throw NullReferenceException.
        /// </summary>
        public void Dispose()
        {
                if(context.Provider != null)
                {
                        context.Provider.Dispose();
                        context.Provider = null;
                }
        }

        public void SetListener(ConnectionListener2 listener)
        {
                this.listener = listener;
        }

        public int ReadTimeout()
        {
                return context.Provider.GetSyncRoot();
        }

        public void SetTimeout(int value)
        {
                try { context.Provider.SetInBufferSize(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadLabel()
        {
                return context.Provider.IsMasterThreadEnabled();
        }

        public void SetLabel(string value)
        {
                try { context.Provider.AddNameServer(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public bool IsReady()
        {
                return context.Provider.IsAbsoluteTimeout();
        }

        public string ReadStatus()
        {
                return context.Provider.GetLocalHost();
        }

        public void ApplyConfig(string value)
        {
                try { context.Provider.SetLocalHost(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadVersion()
        {
                return context.Provider.AcquireMasterThread();
        }

        public int ReadPort()
        {
                return context.Provider.IsRunningOnMono();
        }

        public void SetPort(int value)
        {
                try { context.Provider.SetRequestId(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadServerName()
        {
                return context.Provider.GetStatusMessage();
        }

        public int ReadRetryCount()
        {
                // This reads through a cast to ScriptSession. The cast throws InvalidCastException
                // if the resolver does not derive from it.
                int result = ((ScriptSession)context.Provider).IsRunningOnMono();
                return result;
        }

        public void SetTimeoutSeconds(int value)
        {
                try { context.Provider.SetTimeoutValue(value); }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadValue(string name)
        {
                try
                {
                        return context.Provider.QueryProperty(name);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void ResetConnection()
        {
                try
                {
                        context.Provider.WaitBriefly();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void FlushBuffers()
        {
                try
                {
                        context.Provider.Interrupt();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Disconnect()
        {
                try
                {
                        context.Provider.ResetOptions();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        /// <summary>
        /// The query string goes to SendQuery unchanged. Only OpmlException is wrapped.
        /// </summary>
        public void Connect(string query)
        {
                try
                {
                        context.Provider.SendQuery(query);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        /// <summary>
        /// Both resolver callbacks forward only while a listener is set. With none set, the events
        /// are dropped.
        /// </summary>
        public virtual void WriteBoundsTag(int code, string message)
        {
                if(listener != null)
                        listener.OnError(code, message);
        }

        public virtual void WriteBoundsRecord(int code, string name, string value, int first, int second, int third, string text, bool flag)
        {
                if(listener != null)
                        listener.OnResponse(code, name, value, first, second, third, text, flag);
        }
}

/// <summary>
/// Base for response listeners. Both handlers are empty virtuals.
/// </summary>
public abstract partial class ResponseListenerBase : IListener
{
        void IListener.OnError(int code, string message) { this.OnResponse(code, message); }
        void IListener.OnComplete(int code) { this.OnClose(code); }
        public virtual void OnResponse(int code, string message){}
        public virtual void OnClose(int code){}

        protected ResponseListenerBase() {}
}
}
