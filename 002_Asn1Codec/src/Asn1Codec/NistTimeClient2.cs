using System;
using System.IO;
using System.Collections;

namespace Asn1Codec
{
/// <summary>
/// Base for listeners that receive events from NistTimeClient2. The two static helpers just pass
/// through to ControlCollection.GetEnumerator and DisplayNameAttribute.DisplayName; their extra
/// numeric parameters are not used.
/// </summary>
public abstract class CollectionHelperBase : LayoutRef
{
        void LayoutRef.OnError(int code, string message) { this.OnEvent(code, message); }
        public virtual void OnEvent(int code, string message){}

        protected CollectionHelperBase() {}

        internal static System.Collections.IEnumerator EnumerateCollection<T0>(T0 collection, int first, short second) where T0 : System.Web.UI.ControlCollection
        {
                return collection.GetEnumerator();
        }

        internal static string ReadDisplayName<T0>(T0 attribute, short first, short second) where T0 : System.ComponentModel.DisplayNameAttribute
        {
                return attribute.DisplayName;
        }
}

/// <summary>
/// Wraps a NistTimeClient, which gets this object for both callback arguments. Its events are
/// forwarded through WriteLabelText. The constants Time and Sntp match the codes that
/// SetProtocolCode accepts and ReadProtocol maps.
/// </summary>
public class NistTimeClient2 : ILabelSink, IDisposable
{
        public const int Time = 0;
        public const int Sntp = 1;

        private NistTimeClient client;
        private MetadataQuery.LayoutHolder holder;

        public NistTimeClient2() : this(null) {}
        public NistTimeClient2(CollectionHelperBase listener)
        {
                client = null;
                // The listener is stored before the client is built, so events raised during setup
                // can reach it.
                holder.Layout = null;
                holder.Layout = listener;
                // Defaults are protocol mode 0 (Time), a timeout of 60, and host "time.nist.gov".
                // An OpmlException is swallowed. If it is thrown by the constructor, client stays
                // null; if by a setter, the settings after that setter are not applied.
                try 
                {
                        client = new NistTimeClient(this,this);
                        client.SetProtocolMode(0);
                        client.SetTimeoutValue(60);
                        client.SetRecordFile("time.nist.gov");
                } 
                catch(OpmlException) 
                {
                }
        }

        /// <summary>
        /// Disposing twice is harmless, because client is set to null after the first call.
        /// </summary>
        public void Dispose()
        {
                bool hasClient = client != null;
                if(hasClient == true)
                {
                        client.Dispose();
                        client = null;
                }
        }

        public void SetListener(CollectionHelperBase listener)
        {
                holder.Layout = listener;
        }

        public bool IsBusy()
        {
                return client.IsIdle();
        }

        public string ReadServerLabel()
        {
                return client.GetLocalHost();
        }

        public void SetServer(string value)
        {
                try
                {
                        client.SetLocalHost(value);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadLocalAddress()
        {
                return client.GetQosFlags();
        }

        public int ReadPollInterval()
        {
                return client.IsMasterThreadEnabled();
        }

        /// <summary>
        /// Maps the code from ReadPollInterval to a name: 0 gives "TIME" and 1 gives "SNTP". Any
        /// other code throws OpmlException inside the try block, so the caller sees an
        /// AgentWrapperException.
        /// </summary>
        public string ReadProtocol()
        {
                try
                {
                        int value = ReadPollInterval();
                        switch(value)
                        {
                        case 0:
                                return "TIME";
                        case 1:
                                return "SNTP";
                        default:
                                throw new OpmlException("The Enum value '"+value+"' is invalid."); 
                        }
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void SetProtocolCode(int value)
        {
                try
                {
                        client.SetProtocolMode(value);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void SetProtocol(string value)
        {
                try
                {
                        // Null is rejected before normalization, so NormalizeName never sees null.
                        if(value==null)
                        {
                                throw new OpmlException("The Enum string value can't be null."); 
                        }
                        // The switch compares the normalized form, so only inputs that normalize
                        // to "TIME" or "SNTP" are accepted. The error message quotes the caller's
                        // original value, not the normalized one.
                        string normalized = MelmeTro.unauth_rst.NormalizeName<string>(value,456,414);
                        switch(normalized)
                        {
                        case "TIME":
                                // This goes through SetProtocolCode, which wraps its own
                                // OpmlException. That exception is a different type, so it passes
                                // through the outer catch without being wrapped twice.
                                this.SetProtocolCode(0); 
                                break;
                        case "SNTP":
                                this.SetProtocolCode(1); 
                                break;
                        default:
                                throw new OpmlException("The Enum string value '"+value+"' is invalid."); 
                        }
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadServerName()
        {
                return client.GetLastError();
        }

        public int ReadTimeout()
        {
                return client.IsRunningOnMono();
        }

        public void SetTimeoutSeconds(int value)
        {
                try
                {
                        client.SetTimeoutValue(value);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public int ReadRetries()
        {
                return client.GetPort();
        }

        public void SetRetries(int value)
        {
                try
                {
                        client.SetPort(value);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadAddress()
        {
                return client.AreEventsSynchronized();
        }

        public void SetHost(string value)
        {
                try
                {
                        client.SetRecordFile(value);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public string ReadOption(string name)
        {
                try
                {
                        return client.QueryProperty(name);
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void ResetClient()
        {
                try
                {
                        client.WaitBriefly();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Close()
        {
                try
                {
                        client.GetSyncRoot();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Open()
        {
                try
                {
                        client.UpdateDeadline();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Shutdown()
        {
                try
                {
                        client.Interrupt();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        public void Release()
        {
                try
                {
                        client.ResetOptions();
                }
                catch(OpmlException ex){ throw new AgentWrapperException(ex); }
        }

        /// <summary>
        /// Forwarded only while a listener is set; otherwise the event is dropped.
        /// </summary>
        public virtual void WriteLabelText(int code, string message)
        {
                if(holder.Layout != null)
                        holder.Layout.OnEvent(code, message);
        }
}
}
