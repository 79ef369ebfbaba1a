/*
 * Adapts a session listener into a base class whose overridable methods are all empty, so a
 * subclass handles only the events it needs. Each explicit ISessionListener method forwards its
 * arguments unchanged, in the same order, to one virtual method. The target is chosen per line,
 * not by matching names, so the line for an interface event shows which override receives it. Two
 * small nested types group reader and data-access state for code in the same assembly.
 */
namespace Asn1Codec {
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;
using EvdeFen;
/// <summary>
/// Abstract, so it must be subclassed to be used; nothing shown holds state or orders the
/// callbacks.
/// </summary>
public abstract class DataAccessHandler : ISessionListener {
   /// <summary>
   /// Connection notifications arrive in OnErrorRaised, and disconnections (next line) in
   /// OnWarningRaised; to react to either, override those targets.
   /// </summary>
   void ISessionListener.OnConnected(int code, string message) { this.OnErrorRaised(code, message); }
   void ISessionListener.OnDisconnected(int code, string message) { this.OnWarningRaised(code, message); }
   void ISessionListener.OnEndTransfer(int code) { this.OnCodeReceived(code); }
   void ISessionListener.OnTrace(string message) { this.OnMessageReceived(message); }
   void ISessionListener.OnEntry(string table, string column, string oldValue, string newValue) { this.OnRecordWritten(table, column, oldValue, newValue); }
   void ISessionListener.OnError(int index, string value) { this.OnFieldSet(index, value); }
   void ISessionListener.OnHeader(string name, string value) { this.OnParameterBound(name, value); }
   void ISessionListener.OnLog(int rowIndex, string key, string value) { this.OnRowUpdated(rowIndex, key, value); }
   void ISessionListener.OnRedirect(string name, string value, bool result) { this.OnValueChecked(name, value, result); }
   void ISessionListener.OnSetCookie(string name, string table, string mode, string owner, string state, bool flag) { this.OnTransactionBegun(name, table, mode, owner, state, flag); }
   /// <summary>
   /// The byte and flag arrays are handed on as the same references the caller passed.
   /// </summary>
   void ISessionListener.OnSslServerAuthentication(byte[] data, string name, string table, string column, bool[] nullFlags) { this.OnBlobLoaded(data, name, table, column, nullFlags); }
   void ISessionListener.OnSslStatus(string name) { this.OnNameResolved(name); }
   void ISessionListener.OnStartTransfer(int state) { this.OnStateChanged(state); }
   void ISessionListener.OnStatus(string name, int position, string table) { this.OnIndexCreated(name, position, table); }
   void ISessionListener.OnTransfer(int id, long offset, int length, byte[] data) { this.OnBinaryReceived(id, offset, length, data); }
   #region callbacks

    /// <summary>
    /// Every callback in this region is an empty default, so any event not overridden is ignored.
    /// </summary>
    public virtual void OnErrorRaised(int code, String message) {
    }
    
    public virtual void OnWarningRaised(int code, String message) {
    }
    
    public virtual void OnCodeReceived(int code) {
    }
    
    public virtual void OnMessageReceived(String message) {
    }
    
    public virtual void OnRecordWritten(String table, String column, String oldValue, String newValue) {
    }
    
    public virtual void OnFieldSet(int index, String value) {
    }
    
    public virtual void OnParameterBound(String name, String value) {
    }
    
    public virtual void OnRowUpdated(int rowIndex, String key, String value) {
    }
    
    public virtual void OnValueChecked(String name, String value, bool result) {
    }
    
    public virtual void OnTransactionBegun(String name, String table, String mode, String owner, String state, bool flag) {
    }
    
    public virtual void OnBlobLoaded(byte[] data, String name, String table, String column, bool[] nullFlags) {
    }
    
    public virtual void OnNameResolved(String name) {
    }
    
    public virtual void OnStateChanged(int state) {
    }
    
    public virtual void OnIndexCreated(String name, int position, String table) {
    }
    
    public virtual void OnBinaryReceived(int id, long offset, int length, byte[] data) {
    }
    
   #endregion
   
   #region internal_logic

   /// <summary>
   /// A sealed holder of reader state: the result set, its row and dirty flags, a parameter table
   /// and the owning session.
   /// </summary>
   internal sealed class ReaderFlags {
      internal EvdeFen.Sql.IResultSet Results = null;
      internal bool HasRows = false;
      /// <summary>
      /// Without an initializer this starts false, like its neighbours.
      /// </summary>
      internal bool IsDisposed;
      internal bool IsDirty = false;
      internal System.Collections.Hashtable Parameters = null;
      internal CacheDataAccess Session;
   }

   /// <summary>
   /// LayoutKind.Auto lets the runtime reorder these fields, so the struct cannot be marshalled to
   /// unmanaged code as a fixed layout.
   /// </summary>
   [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
   internal struct DataAccessHandle {
      internal execmodel.IDataAccessExt Access;
      internal bool IsActive;
   }

   #endregion
   
}
}
