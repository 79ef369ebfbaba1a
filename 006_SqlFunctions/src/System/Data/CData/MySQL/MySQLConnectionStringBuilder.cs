/*
 * Holds the connection options of a MySQL data provider as typed properties and turns them to and
 * from a connection string. Each property setter stores a typed backing field and also writes the
 * text form into the base DbConnectionStringBuilder entries, and those entries decide which keys
 * the ConnectionString getter emits. Reading and writing by key go through TryGetValue and
 * TrySetValue. Both strip whitespace from the key and compare it ignoring case, so "Pool Max Size"
 * and "poolmaxsize" name the same option. Beside the 23 named keys, a fixed list of hidden option
 * names is accepted, and their values are kept as strings in a separate dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using SqlFunctions;
namespace System.Data.CData.MySQL{
/// <summary>
/// These attributes, with those on each property, tell a property grid how to group, label and edit
/// the options; Server is the property it selects by default.
/// </summary>
[TypeConverter(typeof(MySQLConnectionStringBuilderPropertySorter))]
[DefaultProperty("Server")]
public class MySQLConnectionStringBuilder: DbConnectionStringBuilder {
  /// <summary>
  /// Passes an empty string to the other constructor, so a new builder starts with every backing
  /// field at its default and no entries set.
  /// </summary>
  public MySQLConnectionStringBuilder() : this("") {}
  /// <summary>
  /// Cached list of the 23 documented key names, built on the first read of Keys; the list never
  /// changes, so Clear does not reset it.
  /// </summary>
  private ReadOnlyCollection<string> _validKeyWords = null;
  /// <summary>
  /// Case-insensitive ordinal comparer that Remove, TryGetValue and TrySetValue use to match key
  /// names.
  /// </summary>
  private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
  /// <summary>
  /// Clear runs first so that the backing fields hold their defaults even when connString is empty
  /// and the assignment below sets nothing.
  /// </summary>
  public MySQLConnectionStringBuilder(string connString) {
    Clear();
    ConnectionString = connString;
  }
  /// <summary>
  /// Builds the string from the base entries rather than from the backing fields, so only options
  /// set by a property, the indexer or a parsed string appear; options still at the Clear defaults
  /// are left out.
  /// </summary>
  public string ConnectionString {
    get {
      ConnectionStringBuilder builder = new ConnectionStringBuilder();
      // Keys yields the spaced names in a fixed order, and the output follows it; e.g. after
      // Server = "db1" and Timeout = 60 the pairs come out as server, then timeout.
      foreach (string key in this.Keys) {
        // The lowercased name still works with ShouldSerialize, which looks up base entries by
        // key, and with TryGetValue, which drops the spaces before comparing ignoring case.
        string lowercaseKey = key.ToLowerInvariant();
        if (this.ShouldSerialize(lowercaseKey)) {

            object value;
            if (TryGetValue(lowercaseKey, out value)) {

               // Values are formatted with the invariant culture, so Timeout 60 becomes "60" and a
               // bool becomes "True" or "False"; a null value is passed on as null.
               builder.AppendPair(lowercaseKey, (this[lowercaseKey] == null) ? null : Convert.ToString(this[lowercaseKey], System.Globalization.CultureInfo.InvariantCulture));
            }
        }
      }
      // Hidden options come after the named ones, in the order of the fixed list, and only those
      // given a value in UndocumentedProperties are written.
      foreach (string key in this.ProviderUndocumentedPropertyList) {
        string lowercaseKey = key.ToLowerInvariant();
        if (this.UndocumentedProperties.ContainsKey(lowercaseKey)) {
          builder.AppendPair(lowercaseKey, this.UndocumentedProperties[lowercaseKey]);
        }
      }
      string connectionString = builder.BuildString();
      return connectionString;
    }
    set {
      // A null or empty string goes straight to the base setter, which leaves the builder with no
      // entries.
      if (string.IsNullOrEmpty(value)) {
        base.ConnectionString = value;
        return;
      }
      // The parser splits the input into key and value tokens and the builder joins them again, so
      // the base setter receives the normalized form.
      ConnectionStringParser parser = new ConnectionStringParser(value);
      ConnectionStringBuilder builder = new ConnectionStringBuilder();
      ConnectionStringToken token;
      // ReadNextPair returns null once the input is used up, which ends the loop.
      while ((token = parser.ReadNextPair()) != null) {
        builder.AppendPair(token.Key, token.Value);
      }
      // The base setter clears the builder, which runs the overridden Clear, and then assigns each
      // pair through the overridden indexer. A key that TrySetValue does not know throws
      // ArgumentException, and a bad bool or number throws FormatException from Convert.
      base.ConnectionString = builder.BuildString();
    }
  }
  /// <summary>
  /// Typed backing fields, one per documented key. The getters read these, so the fields must stay
  /// in step with the base entries, which the setters, Clear and Remove each update.
  /// </summary>
  string _Database;
  bool _IntegratedSecurity;
  string _Location;
  string _Logfile;
  string _MaxLogFileSize;
  bool _Offline;
  string _Other;
  string _Password;
  string _PoolIdleTimeout;
  string _PoolMaxSize;
  string _PoolWaitTime;
  string _Port;
  bool _QueryPassthrough;
  bool _Readonly;
  string _RTK;
  string _Server;
  string _Tables;
  int _Timeout;
  bool _UseConnectionPooling;
  string _User;
  string _Verbosity;
  string _Views;
  bool _ZeroDatesToNull;
  [DefaultValue("")]
  [MyBrowsable()]
  [Description("MySQL データベースの名前。")]
  [Category("Authentication")]
  [DisplayName("Database")]
  [RefreshProperties(RefreshProperties.All)]
  public string Database {
    get {
      return _Database;
    }
    // Every property setter follows this pattern: it stores the typed value, then writes its text
    // form into the base entries under the spaced key, which marks the option for output in
    // ConnectionString.
    set {
      _Database = value;
      SetValue("Database", value);
    }
  }
  [Description("Windows 認証で認証するかしないか。")]
  [DefaultValue(false)]
  [Category("Authentication")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Integrated Security")]
  public bool IntegratedSecurity {
    get {
      return _IntegratedSecurity;
    }
    // Bool options reach the base entries as "True" or "False" through SetValue.
    set {
      _IntegratedSecurity = value;
      SetValue("Integrated Security", value);
    }
  }
  /// <summary>
  /// The Editor attribute names the UITypeEditor a property grid uses to pick this folder path;
  /// Logfile below does the same with a file picker.
  /// </summary>
  [DisplayName("Location")]
  [DefaultValue("")]
  [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
  [RefreshProperties(RefreshProperties.All)]
  [Description("テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。")]
  [Category("Schema")]
  public string Location {
    get {
      return _Location;
    }
    set {
      _Location = value;
      SetValue("Location", value);
    }
  }
  [DefaultValue("")]
  [DisplayName("Logfile")]
  [Category("Logging")]
  [Description("ログファイルへのパス。")]
  [RefreshProperties(RefreshProperties.All)]
  [Editor(typeof(FileSelector), typeof(UITypeEditor))]
  public string Logfile {
    get {
      return _Logfile;
    }
    set {
      _Logfile = value;
      SetValue("Logfile", value);
    }
  }
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("Max Log File Size")]
  [Category("Logging")]
  [Description("ログファイルの最大バイトサイズ（例：10MB）を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成されます。")]
  public string MaxLogFileSize {
    get {
      return _MaxLogFileSize;
    }
    set {
      _MaxLogFileSize = value;
      SetValue("Max Log File Size", value);
    }
  }
  [Description("オフラインモードを使用して、ライブソースではなくキャッシュからデータを取得します。")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Offline")]
  [DefaultValue(false)]
  [Category("Caching")]
  public bool Offline {
    get {
      return _Offline;
    }
    set {
      _Offline = value;
      SetValue("Offline", value);
    }
  }
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("Other")]
  [Description("ユーザー名やパスワードなど、データソースへの接続に必要なその他のパラメータ（該当する場合）。")]
  [Category("")]
  public string Other {
    get {
      return _Other;
    }
    set {
      _Other = value;
      SetValue("Other", value);
    }
  }
  [DefaultValue("")]
  [MyBrowsable()]
  [DisplayName("Password")]
  [RefreshProperties(RefreshProperties.All)]
  [PasswordPropertyText(true)]
  [Description("MySQL サーバーとの認証に必要なパスワード。")]
  [Category("Authentication")]
  public string Password {
    get {
      return _Password;
    }
    set {
      _Password = value;
      SetValue("Password", value);
    }
  }
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [Description("接続に許容されたアイドル時間。")]
  [DisplayName("Pool Idle Timeout")]
  [DefaultValue("")]
  public string PoolIdleTimeout {
    get {
      return _PoolIdleTimeout;
    }
    set {
      _PoolIdleTimeout = value;
      SetValue("Pool Idle Timeout", value);
    }
  }
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [DisplayName("Pool Max Size")]
  [Description("プールの最大接続数。")]
  [DefaultValue("100")]
  public string PoolMaxSize {
    get {
      return _PoolMaxSize;
    }
    set {
      _PoolMaxSize = value;
      SetValue("Pool Max Size", value);
    }
  }
  [Description("使用可能な接続を待機する最大秒数。")]
  [DisplayName("Pool Wait Time")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  public string PoolWaitTime {
    get {
      return _PoolWaitTime;
    }
    set {
      _PoolWaitTime = value;
      SetValue("Pool Wait Time", value);
    }
  }
  [DisplayName("Port")]
  [Category("Authentication")]
  [DefaultValue("3306")]
  [Description("MySQL サーバーのポート。")]
  [MyBrowsable()]
  [RefreshProperties(RefreshProperties.All)]
  public string Port {
    get {
      return _Port;
    }
    set {
      _Port = value;
      SetValue("Port", value);
    }
  }
  [DisplayName("Query Passthrough")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(true)]
  [Category("")]
  [Description("このオプションは、クエリをMySQL にas-is で渡します。")]
  public bool QueryPassthrough {
    get {
      return _QueryPassthrough;
    }
    set {
      _QueryPassthrough = value;
      SetValue("Query Passthrough", value);
    }
  }
  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Readonly")]
  [Description("このプロパティを使用して、provider からMySQL へのアクセスを読み取り専用に設定できます。")]
  [DefaultValue(false)]
  public bool Readonly {
    get {
      return _Readonly;
    }
    set {
      _Readonly = value;
      SetValue("Readonly", value);
    }
  }
  [RefreshProperties(RefreshProperties.All)]
  [Description("ライセンス供与で使用されるruntime key。")]
  [DisplayName("RTK")]
  [DefaultValue("")]
  [Category("")]
  public string RTK {
    get {
      return _RTK;
    }
    set {
      _RTK = value;
      SetValue("RTK", value);
    }
  }
  [RefreshProperties(RefreshProperties.All)]
  [MyBrowsable()]
  [DisplayName("Server")]
  [Description("サーバーのホストネームまたはIP アドレス。")]
  [Category("Authentication")]
  [DefaultValue("")]
  public string Server {
    get {
      return _Server;
    }
    set {
      _Server = value;
      SetValue("Server", value);
    }
  }
  [Category("Schema")]
  [Description("レポートされたテーブルを使用可能なテーブルのサブセットに制限します。例：Tables=TableA,TableB,TableC")]
  [DefaultValue("")]
  [DisplayName("Tables")]
  [RefreshProperties(RefreshProperties.All)]
  public string Tables {
    get {
      return _Tables;
    }
    set {
      _Tables = value;
      SetValue("Tables", value);
    }
  }
  [Description("The value in seconds until the connection timeout error is thrown.")]
  [DisplayName("Timeout")]
  [DefaultValue(30)]
  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  public int Timeout {
    get {
      return _Timeout;
    }
    set {
      _Timeout = value;
      SetValue("Timeout", value);
    }
  }
  [Description("コネクションプーリングを有効にします。")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
  [DisplayName("Use Connection Pooling")]
  [Category("")]
  public bool UseConnectionPooling {
    get {
      return _UseConnectionPooling;
    }
    set {
      _UseConnectionPooling = value;
      SetValue("Use Connection Pooling", value);
    }
  }
  [Description("MySQL に接続する場合の、認証するユーザー。")]
  [MyBrowsable()]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("User")]
  [DefaultValue("")]
  [Category("Authentication")]
  public string User {
    get {
      return _User;
    }
    set {
      _User = value;
      SetValue("User", value);
    }
  }
  [DisplayName("Verbosity")]
  [Description("ログファイルに含まれる詳細の量を決定するメッセージレベル。")]
  [DefaultValue("1")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Logging")]
  public string Verbosity {
    get {
      return _Verbosity;
    }
    set {
      _Verbosity = value;
      SetValue("Verbosity", value);
    }
  }
  [Description("レポートされたビューを使用可能なテーブルのサブセットに制限します。次に例を示します。Views=ViewsA,ViewsB,ViewsC")]
  [DefaultValue("")]
  [DisplayName("Views")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Schema")]
  public string Views {
    get {
      return _Views;
    }
    set {
      _Views = value;
      SetValue("Views", value);
    }
  }
  [DefaultValue(false)]
  [DisplayName("Zero Dates To Null")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [Description("Whether or not to return Date and DateTime values consisting of all zeros as NULL.")]
  public bool ZeroDatesToNull {
    get {
      return _ZeroDatesToNull;
    }
    set {
      _ZeroDatesToNull = value;
      SetValue("Zero Dates To Null", value);
    }
  }
  /// <summary>
  /// Keys are accepted in any case and with any spacing; a key that no branch recognizes raises the
  /// ArgumentException from InvalidKeyword instead of returning null.
  /// </summary>
  public override object this[string key] {
    get {
      object value = null;
      // A known key returns its current backing value even if it was never set; e.g. this["Port"]
      // gives "3306" after Clear.
      if(TryGetValue(key, out value)) {
        return value;
      } else {
        throw InvalidKeyword(key);
      }
    }
    set {
      // Returning false from TrySetValue means the key is unknown, so the assignment fails as a
      // whole and stores nothing.
      if( !TrySetValue(key, value) ) {
        throw InvalidKeyword(key);
      }
    }
  }
  /// <summary>
  /// This resets the base collection, the backing fields and the hidden option store, setting each
  /// field to the same default as its DefaultValue attribute. Setting the store to null lets
  /// UndocumentedProperties create a fresh dictionary on its next read.
  /// </summary>
  public override void Clear() {
    base.Clear();
    _Database = "";
    _IntegratedSecurity = false;
    _Location = "";
    _Logfile = "";
    _MaxLogFileSize = "";
    _Offline = false;
    _Other = "";
    _Password = "";
    _PoolIdleTimeout = "";
    _PoolMaxSize = "100";
    _PoolWaitTime = "";
    _Port = "3306";
    _QueryPassthrough = true;
    _Readonly = false;
    _RTK = "";
    _Server = "";
    _Tables = "";
    _Timeout = 30;
    _UseConnectionPooling = false;
    _User = "";
    _Verbosity = "1";
    _Views = "";
    _ZeroDatesToNull = false;
    _undocumentedProperties = null;
  }
  /// <summary>
  /// Lists only the documented names with their spaces; hidden option names are never included, and
  /// this order sets the output order of ConnectionString.
  /// </summary>
  public override ICollection Keys {
    get {
      // Built once and then cached. A new key must also be added to Remove, Clear, TryGetValue and
      // TrySetValue with the same default.
      if( _validKeyWords == null ) {
        List<string> list = new List<string>();
        list.Add("Database");
        list.Add("Integrated Security");
        list.Add("Location");
        list.Add("Logfile");
        list.Add("Max Log File Size");
        list.Add("Offline");
        list.Add("Other");
        list.Add("Password");
        list.Add("Pool Idle Timeout");
        list.Add("Pool Max Size");
        list.Add("Pool Wait Time");
        list.Add("Port");
        list.Add("Query Passthrough");
        list.Add("Readonly");
        list.Add("RTK");
        list.Add("Server");
        list.Add("Tables");
        list.Add("Timeout");
        list.Add("Use Connection Pooling");
        list.Add("User");
        list.Add("Verbosity");
        list.Add("Views");
        list.Add("Zero Dates To Null");
        _validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
      }
      return _validKeyWords;
    }
  }
  /// <summary>
  /// Matches the spaced name ignoring case but, unlike TryGetValue, does not strip whitespace, so
  /// "MaxLogFileSize" is not removed. A field is reset only when the base entries held the key;
  /// otherwise every later branch fails too and false is returned. Hidden options have no branch,
  /// so removing one returns false and leaves its value in UndocumentedProperties.
  /// </summary>
  public override bool Remove(string key) {
    if(_comparer.Compare(key, "Database") == 0 && base.Remove(key)) {
      _Database = "";
       return true;
    } else if(_comparer.Compare(key, "Integrated Security") == 0 && base.Remove(key)) {
      _IntegratedSecurity = false;
       return true;
    } else if(_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
      _Location = "";
       return true;
    } else if(_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
      _Logfile = "";
       return true;
    } else if(_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
      _MaxLogFileSize = "";
       return true;
    } else if(_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
      _Offline = false;
       return true;
    } else if(_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
      _Other = "";
       return true;
    } else if(_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
      _Password = "";
       return true;
    } else if(_comparer.Compare(key, "Pool Idle Timeout") == 0 && base.Remove(key)) {
      _PoolIdleTimeout = "";
       return true;
    } else if(_comparer.Compare(key, "Pool Max Size") == 0 && base.Remove(key)) {
      _PoolMaxSize = "100";
       return true;
    } else if(_comparer.Compare(key, "Pool Wait Time") == 0 && base.Remove(key)) {
      _PoolWaitTime = "";
       return true;
    } else if(_comparer.Compare(key, "Port") == 0 && base.Remove(key)) {
      _Port = "3306";
       return true;
    } else if(_comparer.Compare(key, "Query Passthrough") == 0 && base.Remove(key)) {
      _QueryPassthrough = true;
       return true;
    } else if(_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
      _Readonly = false;
       return true;
    } else if(_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
      _RTK = "";
       return true;
    } else if(_comparer.Compare(key, "Server") == 0 && base.Remove(key)) {
      _Server = "";
       return true;
    } else if(_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
      _Tables = "";
       return true;
    } else if(_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
      _Timeout = 30;
       return true;
    } else if(_comparer.Compare(key, "Use Connection Pooling") == 0 && base.Remove(key)) {
      _UseConnectionPooling = false;
       return true;
    } else if(_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
      _User = "";
       return true;
    } else if(_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
      _Verbosity = "1";
       return true;
    } else if(_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
      _Views = "";
       return true;
    } else if(_comparer.Compare(key, "Zero Dates To Null") == 0 && base.Remove(key)) {
      _ZeroDatesToNull = false;
       return true;
    } else {
       return false;
    }
  }
  /// <summary>
  /// Strips all whitespace from the key and compares it ignoring case with each name; e.g. "Zero
  /// Dates To Null" becomes "ZeroDatesToNull", which matches "zerodatestonull". A null key makes
  /// Regex.Replace throw ArgumentNullException.
  /// </summary>
  public override bool TryGetValue(string key, out object value) {
    key = Regex.Replace(key, @"\s+", string.Empty);
    value = null;
    if(_comparer.Compare(key, "database") == 0) {
      value = Database;
       return true;
    } else if(_comparer.Compare(key, "integratedsecurity") == 0) {
      value = IntegratedSecurity;
       return true;
    } else if(_comparer.Compare(key, "location") == 0) {
      value = Location;
       return true;
    } else if(_comparer.Compare(key, "logfile") == 0) {
      value = Logfile;
       return true;
    } else if(_comparer.Compare(key, "maxlogfilesize") == 0) {
      value = MaxLogFileSize;
       return true;
    } else if(_comparer.Compare(key, "offline") == 0) {
      value = Offline;
       return true;
    } else if(_comparer.Compare(key, "other") == 0) {
      value = Other;
       return true;
    } else if(_comparer.Compare(key, "password") == 0) {
      value = Password;
       return true;
    } else if(_comparer.Compare(key, "poolidletimeout") == 0) {
      value = PoolIdleTimeout;
       return true;
    } else if(_comparer.Compare(key, "poolmaxsize") == 0) {
      value = PoolMaxSize;
       return true;
    } else if(_comparer.Compare(key, "poolwaittime") == 0) {
      value = PoolWaitTime;
       return true;
    } else if(_comparer.Compare(key, "port") == 0) {
      value = Port;
       return true;
    } else if(_comparer.Compare(key, "querypassthrough") == 0) {
      value = QueryPassthrough;
       return true;
    } else if(_comparer.Compare(key, "readonly") == 0) {
      value = Readonly;
       return true;
    } else if(_comparer.Compare(key, "rtk") == 0) {
      value = RTK;
       return true;
    } else if(_comparer.Compare(key, "server") == 0) {
      value = Server;
       return true;
    } else if(_comparer.Compare(key, "tables") == 0) {
      value = Tables;
       return true;
    } else if(_comparer.Compare(key, "timeout") == 0) {
      value = Timeout;
       return true;
    } else if(_comparer.Compare(key, "useconnectionpooling") == 0) {
      value = UseConnectionPooling;
       return true;
    } else if(_comparer.Compare(key, "user") == 0) {
      value = User;
       return true;
    } else if(_comparer.Compare(key, "verbosity") == 0) {
      value = Verbosity;
       return true;
    } else if(_comparer.Compare(key, "views") == 0) {
      value = Views;
       return true;
    } else if(_comparer.Compare(key, "zerodatestonull") == 0) {
      value = ZeroDatesToNull;
       return true;
    } else if(ProviderUndocumentedPropertyList.Contains(key)) {
      value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
       return true;
    } else {
       return false;
    }
  }
  
  /// <summary>
  /// Builds the exception that the indexer throws for an unknown key, with the key text in its
  /// message.
  /// </summary>
  private Exception InvalidKeyword(string keyword) {
    return new ArgumentException(ErrorFactory.Format(@"Keyword not supported: '{0}'", new object[] { keyword }));
  }
  
  /// <summary>
  /// Stores the text form under the spaced key, formatted with the current culture, unlike the
  /// invariant formatting in the ConnectionString getter.
  /// </summary>
  private void SetValue(string key, object value) {
    base[key] = (value == null) ? null : System.Convert.ToString(value);
  }

  /// <summary>
  /// Values of hidden options, keyed by the whitespace-stripped key passed to TrySetValue. The
  /// dictionary uses the default case-sensitive comparer, is created on first read and is dropped
  /// by Clear.
  /// </summary>
  private Dictionary<string, string> _undocumentedProperties;
  internal Dictionary<string,string> UndocumentedProperties {
    get {
      if (_undocumentedProperties == null) 
        _undocumentedProperties = new Dictionary<string,string>();

      return _undocumentedProperties;
    }
  }

  private List<String> _providerUndocumentedPropertyList;
  /// <summary>
  /// Holds the fixed list of accepted hidden names, created on first use; Clear leaves it in place
  /// because it never changes.
  /// </summary>
  private List<String> ProviderUndocumentedPropertyList {
    get {
      if (_providerUndocumentedPropertyList == null)
        _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();

      return _providerUndocumentedPropertyList;
    }
  }

  /// <summary>
  /// Names are lowercase with no spaces because lookups compare them exactly against the
  /// whitespace-stripped key, so a new name must follow that form to be matched.
  /// </summary>
  private static List<String> GetDefaultUndocumentedPropertyList() {
    return new List<string>( new string[] { 
      "allowreadonlycolumnsinupdate"
      , "batchsize"
      , "booleanasbit"
      , "cachecommandtimeout"
      , "cacheoptions"
      , "cachetransactionsize"
      , "charset"
      , "checkpromptmode"
      , "clientculture"
      , "connectionstring"
      , "connectonopen"
      , "connecttimeout"
      , "contentbidiformatstr"
      , "convertdatetimetogmt"
      , "culture"
      , "defaultcolumnsize"
      , "enableforeignkeydetection"
      , "enablemultipesyncs"
      , "encalgo"
      , "enciv"
      , "enckey"
      , "enckeylen"
      , "excludeembeddedschemas"
      , "executestoredprocforschema"
      , "fulltextsearchmode"
      , "ignoretypeerrors"
      , "ignoretypes"
      , "includedualtable"
      , "limitkeysize"
      , "maptoint"
      , "maptolongvarchar"
      , "maptowvarchar"
      , "maximumcolumnsize"
      , "maxprecision"
      , "maxthreads"
      , "metadatabidiformatstr"
      , "minimumdatetime"
      , "oauthtokenleasetime"
      , "odadriverclass"
      , "odajndiname"
      , "odapassword"
      , "odapropertyconfigid"
      , "odaurl"
      , "odauser"
      , "preloaddatalocation"
      , "querycache"
      , "replaceinvaliddateswithnull"
      , "replaceinvalidtypeswithnull"
      , "replicateignoredeletederrors"
      , "replicateinterval"
      , "replicatestartdate"
      , "schemacacheduration"
      , "setbigstringtryclob"
      , "sslcert"
      , "supportaccesslinkedmode"
      , "uppercaseidentifiers"
      , "url"
      , "usecacheinaccesslinkedmode"
    });
  }

  /// <summary>
  /// Matches keys the same way as TryGetValue but assigns through the property setters, so each
  /// accepted value updates both its field and the base entries. Strings use Convert.ToString,
  /// which turns null into an empty string. Bools use Convert.ToBoolean, which accepts "true" or
  /// "False" in any case and throws FormatException on "yes". Timeout uses Convert.ToInt32.
  /// </summary>
  private bool TrySetValue(string key, object value) {
    key = Regex.Replace(key, @"\s+", string.Empty);
    if(_comparer.Compare(key, "database") == 0 ) {
      Database = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "integratedsecurity") == 0 ) {
      IntegratedSecurity = Convert.ToBoolean(value);
      return true;
    } else if(_comparer.Compare(key, "location") == 0 ) {
      Location = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "logfile") == 0 ) {
      Logfile = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "maxlogfilesize") == 0 ) {
      MaxLogFileSize = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "offline") == 0 ) {
      Offline = Convert.ToBoolean(value);
      return true;
    } else if(_comparer.Compare(key, "other") == 0 ) {
      Other = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "password") == 0 ) {
      Password = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "poolidletimeout") == 0 ) {
      PoolIdleTimeout = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "poolmaxsize") == 0 ) {
      PoolMaxSize = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "poolwaittime") == 0 ) {
      PoolWaitTime = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "port") == 0 ) {
      Port = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "querypassthrough") == 0 ) {
      QueryPassthrough = Convert.ToBoolean(value);
      return true;
    } else if(_comparer.Compare(key, "readonly") == 0 ) {
      Readonly = Convert.ToBoolean(value);
      return true;
    } else if(_comparer.Compare(key, "rtk") == 0 ) {
      RTK = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "server") == 0 ) {
      Server = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "tables") == 0 ) {
      Tables = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "timeout") == 0 ) {
      Timeout = Convert.ToInt32(value);
      return true;
    } else if(_comparer.Compare(key, "useconnectionpooling") == 0 ) {
      UseConnectionPooling = Convert.ToBoolean(value);
      return true;
    } else if(_comparer.Compare(key, "user") == 0 ) {
      User = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "verbosity") == 0 ) {
      Verbosity = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "views") == 0 ) {
      Views = Convert.ToString(value);
      return true;
    } else if(_comparer.Compare(key, "zerodatestonull") == 0 ) {
      ZeroDatesToNull = Convert.ToBoolean(value);
      return true;
    } else if(ProviderUndocumentedPropertyList.Contains(key)) {
      // Hidden options bypass SetValue, so they never enter the base entries and reach
      // ConnectionString only through the second loop of its getter; setting one again overwrites
      // the earlier value.
      if (UndocumentedProperties.ContainsKey(key))
        UndocumentedProperties[key] = System.Convert.ToString(value);
      else
        UndocumentedProperties.Add(key, System.Convert.ToString(value));
      return true;
    } else {
      // Returning false makes the indexer setter throw the keyword exception.
      return false;
    }
  }
}
}
