/*
 * Adapts the RecordListener callbacks to virtual methods with empty bodies, so a subclass
 * overrides only the events it handles. Each explicit interface member passes its arguments
 * unchanged and in the same order to one virtual method. The names do not match one to one:
 * OnConnected goes to OnRecordStart, OnDisconnected to OnWarning, OnRedirect to OnNullFlags,
 * OnSetCookie to OnTableInfo and OnSSLServerAuthentication to OnBlob. The class keeps no state and
 * sets no call order of its own.
 */
using System.Web;
using MelmeTro;

namespace Asn1Codec
{
public abstract class RecordObserver : RecordListener
{
    /// <summary>
    /// Read this mapping from interface event to handler before overriding, since a handler's name
    /// says little about which RecordListener event reaches it.
    /// </summary>
    void RecordListener.OnConnected(int index, string name) { this.OnRecordStart(index, name); }
    void RecordListener.OnConnectionStatus(string name, int type, string description) { this.OnColumnInfo(name, type, description); }
    void RecordListener.OnItem(string name, string type, string direction, string defaultValue, string description, string owner) { this.OnParameterInfo(name, type, direction, defaultValue, description, owner); }
    void RecordListener.OnDisconnected(int code, string message) { this.OnWarning(code, message); }
    void RecordListener.OnEndTransfer(int count) { this.OnRowCount(count); }
    void RecordListener.OnHeader(string name, string message) { this.OnNotice(name, message); }
    void RecordListener.OnLog(int code, string name, string value) { this.OnResultInfo(code, name, value); }
    void RecordListener.OnRedirect(string name, bool[] flags) { this.OnNullFlags(name, flags); }
    void RecordListener.OnParameter(string tag, string value) { this.OnTagValue(tag, value); }
    void RecordListener.OnSetCookie(string catalog, string schema, string table, string type, string description, bool isView) { this.OnTableInfo(catalog, schema, table, type, description, isView); }
    /// <summary>
    /// The byte array and the flag array are passed by reference, so a handler that changes their
    /// contents changes the caller's arrays.
    /// </summary>
    void RecordListener.OnSSLServerAuthentication(byte[] data, string name, string type, string encoding, bool[] flags) { this.OnBlob(data, name, type, encoding, flags); }
    void RecordListener.OnSSLStatus(string text) { this.OnMessageText(text); }
    void RecordListener.OnStartTransfer(int status) { this.OnStatusCode(status); }
    void RecordListener.OnStatus(string name, int code, string detail) { this.OnDetail(name, code, detail); }
    void RecordListener.OnTransfer(int index, long offset, int length, byte[] data) { this.OnBinaryChunk(index, offset, length, data); }
    /// <summary>
    /// No argument is checked on the way through; null strings or arrays reach the handler as
    /// given.
    /// </summary>
    public virtual void OnRecordStart(int index, string name)
    {
    }

    public virtual void OnColumnInfo(string name, int type, string description)
    {
    }

    public virtual void OnParameterInfo(string name, string type, string direction, string defaultValue, string description, string owner)
    {
    }

    public virtual void OnWarning(int code, string message)
    {
    }

    public virtual void OnRowCount(int count)
    {
    }

    public virtual void OnError(int code, string message)
    {
    }

    public virtual void OnNotice(string name, string message)
    {
    }

    public virtual void OnResultInfo(int code, string name, string value)
    {
    }

    public virtual void OnNullFlags(string name, bool[] flags)
    {
    }

    public virtual void OnTagValue(string tag, string value)
    {
    }

    public virtual void OnTableInfo(string catalog, string schema, string table, string type, string description, bool isView)
    {
    }

    public virtual void OnBlob(byte[] data, string name, string type, string encoding, bool[] flags)
    {
    }

    public virtual void OnMessageText(string text)
    {
    }

    public virtual void OnStatusCode(int status)
    {
    }

    public virtual void OnDetail(string name, int code, string detail)
    {
    }

    public virtual void OnBinaryChunk(int index, long offset, int length, byte[] data)
    {
    }
}
}
