namespace Asn1Codec {
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;
using EvdeFen;
/// <summary>
/// Base class whose hooks do nothing until overridden, so a subclass only needs to override the
/// events it cares about.
/// </summary>
public abstract class DataAccessHandler : ISessionListener {
   #region callbacks

    /// <summary>
    /// Hooks are empty, so an error reported here is dropped unless a subclass overrides this
    /// method.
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
    
    /// <summary>
    /// The data and nullFlags arrays are handed over as they are, so a subclass that keeps them
    /// past this call should not assume they stay unchanged.
    /// </summary>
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
   /// Fields start false or null, and IsDisposed relies on the default false.
   /// </summary>
   internal sealed class ReaderFlags {
      internal EvdeFen.Sql.IResultSet Results = null;
      internal bool HasRows = false;
      internal bool IsDisposed;
      internal bool IsDirty = false;
      internal System.Collections.Hashtable Parameters = null;
      internal CacheDataAccess Session;
   }

   /// <summary>
   /// Auto layout lets the runtime order the fields, so this struct must not be passed to native
   /// code.
   /// </summary>
   [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
   internal struct DataAccessHandle {
      internal execmodel.IDataAccessExt Access;
      internal bool IsActive;
   }

   #endregion
   
}
}
