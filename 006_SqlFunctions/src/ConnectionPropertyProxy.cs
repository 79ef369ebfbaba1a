/*
 * Exposes a CacheDataConnection's properties by name, adding a few underscore-prefixed
 * pseudo-properties, and lets only underscore-prefixed names other than "_hashcode" be written
 * back.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Connection property proxy
  /// </summary>
  internal class ConnectionPropertyProxy : IStringSource {

    internal CacheDataConnection connection;
    
    public ConnectionPropertyProxy(CacheDataConnection connection) {
      this.connection = connection;
    }

    #region IStringSource Members

    public string GetAlias(string propertyName) {
      string value = null;
      if(propertyName.Equals("_hashcode"))
        value = connection.GetInstanceId();
      else if(StringUtil.n(propertyName, "connectionobject"))
        value = connection.GetConnectionString(false);
      else if(propertyName.Equals("_defaultlocation")) {
        // _defaultlocation prefers the Location property and, if that is null or empty, the
        // directory of the connection's default location; a failure there is swallowed and leaves
        // the null or empty value.
        value = connection.GetConnectionProperty("Location");
        if(value == null || value.Length == 0) {
          try { value = new FileHandle(connection.GetDefaultLocation()).GetDirectory(); } catch(Exception) {}
        }
      }
      else
        value = connection.GetConnectionProperty(propertyName);
      return value;
    }
    
    public string Substitute(string propertyName, string propertyValue) {
      string value;
      // Writable names must start with an underscore and not be "_hashcode"; the value is stored
      // and echoed back, while other names return null and change nothing.
      if(propertyName.StartsWith("_") && !propertyName.Equals("_hashcode")) {
        connection.SetProperty(propertyName, (object)propertyValue);
        value = propertyValue;
      }
      else {
        value = null;
      }
      return value;
    }

    public string[] GetNames() {
      ExpressionList<string> list = connection.ListConnectionPropertyNames();
      list.Add("connectionobject");
      string[] names = list.ToTypedArray(typeof(string));
      return names;
    }

    public string GetText() {
      string name = ("_connection");
      return name;
    }
    
    #endregion
  }
}
