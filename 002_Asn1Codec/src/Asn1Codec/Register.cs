/*
 * Provides an ODBC form of DriverInfo and three MIRORELOperation classes that work with data
 * connection and provider configuration. OdbcDriverInfo builds a DSN-style connection string from
 * its NamedSetting and a value table whose keys carry a prefix. ParseConnectionString and
 * PersistOAuthSettings both look up a DriverInfo through DriverInfo.FindDriver and parse a
 * connection string into an option table. The first writes those options out as item attributes;
 * the second merges persist:* inputs into the table, rebuilds the string and saves it with
 * UpdateConnection.SaveConnection. Register edits an XML config file so that a provider has an add
 * entry under /configuration/system.data/DbProviderFactories.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using MelmeTro;
using MelmeTro.ApiOps;
using MelmeTro.help.odata;
using Asn1Codec;

namespace Asn1Codec
{
  /// <summary>
  /// DriverInfo for ODBC data sources. Its connection string comes from Config rather than from
  /// loaded driver properties, which InitializeProperties refuses to load.
  /// </summary>
  public class OdbcDriverInfo : DriverInfo
  {
    /// <summary>
    /// Setting whose Key becomes the Dsn and whose Value becomes the Driver name in
    /// BuildConnectionString. CloneDriver passes this same instance to the copy.
    /// </summary>
    internal NamedSetting Config = null;

    public OdbcDriverInfo(NamedSetting setting, TypedStack<ConnectionSettings4> properties) : base(setting.Key, 4, "System.Data.Odbc", properties) {
      this.Config = setting;
      // When StringUtil.aR(Scope) is false, Scope is looked up as a driver class under driver type
      // 2 and that driver's configuration is copied. Any lookup or copy failure is swallowed, and
      // the instance keeps only what the base constructor set.
      if (!StringUtil.aR(setting.Scope)) {
        try {
          Object driver = DriverInfo.FindDriver(null, 2, setting.Scope);
          if (driver is DriverInfo) {
            this.CopyConfigFrom((DriverInfo)driver);
          }
        } catch (Exception) {}
      }
    }

    /// <summary>
    /// Joins Dsn, Driver, Uid, the password fragment from MaskOrEncryptValue (which receives mode),
    /// a semicolon and the Other text. Each value is read from values under prefix plus the
    /// StringUtil.RD form of the key, through StringUtil.rj with an empty fallback. For example,
    /// Key Sales, Value SQL Server and user u1 start the result as Dsn=Sales;Driver={SQL
    /// Server};Uid=u1.
    /// </summary>
    public override string BuildConnectionString(TypedHashtable<string, string> values, string prefix, int mode, string extra) {
      return new TextBuilder().Append("Dsn=").Append(Config.Key).Append(";Driver={").Append(Config.Value).Append("};Uid=").Append(StringUtil.rj(values.Get2(prefix + StringUtil.RD(UserKey)), "")).Append("").Append(this.MaskOrEncryptValue("Pwd", StringUtil.rj(values.Get2(prefix + StringUtil.RD("Password")), ""), mode)).Append(";").Append(StringUtil.rj(values.Get2(prefix + StringUtil.RD("Other")), "")).ToString();
    }

    /// <summary>
    /// Always throws, so ODBC instances get their properties only from constructor arguments or
    /// from a copied driver configuration.
    /// </summary>
    protected override void InitializeProperties() {
      throw new MelmeTro.MIRORELException("InitProperties", "Unsupported to load driver dynamically for ODBCDriverInfo.");
    }

    /// <summary>
    /// Builds a fresh instance on the same Config with no property stack, then CopyAllFrom copies
    /// this instance's state onto it. The constructor's Scope lookup runs again for the copy.
    /// </summary>
    protected override DriverInfo CloneDriver() {
      return new OdbcDriverInfo(this.Config, null).CopyAllFrom(this);
    }
  }
}
namespace MelmeTro.AppOps
{
  /// <summary>
  /// Operation that splits ConnectionString into named options and emits them as attributes of one
  /// output item.
  /// </summary>
  public class ParseConnectionString
    : MIRORELOperation
  {
        public string Info()
        {
            return "<mirorel:info desc='Parses a connection string.'><input name=DriverName            desc='The driver name.'/><input name=DriverType            desc='The driver type.' values='JDBC,ADONET,ODBC'/><input name=DriverClass           desc='The driver class.'/><input name=ConnectionStringType  desc='The connection string type.'/><input name=ConnectionString      desc='The connection string to parse.' required='true'/><output name='*'                  desc='The connection string options.'/></mirorel:info>";
        }
        public void Exec(MIRORELContext context)
        {
            string driverName = context.GetInput("DriverName");
            int driverType = DriverInfo.ParseDriverType(context.GetInput("DriverType"));
            string driverClass = context.GetInput("DriverClass");
            string connectionString = context.GetInput("ConnectionString");
            try
            {
                // The driver-specific parser is used only when StringUtil.aR is false for both
                // DriverName and DriverClass. Otherwise the generic ConnectionStringParser reads
                // the text with no driver knowledge.
                if (!(StringUtil.aR(driverName) || StringUtil.aR(driverClass)))
                {
                    DriverInfo driver = DriverInfo.FindDriver(driverName, driverType, driverClass);
                    if (driver != null)
                    {
                        TypedHashtable<string, string> options = driver.ParseConnectionUrl(connectionString, context.GetInput("ConnectionStringType"), 4);
                        // A null or empty option table is not an error: the item is still pushed,
                        // with no option attributes.
                        if (options != null && options.GetCount() > 0)
                        {
                            ArrayListEnumerator keys = StringUtil.Fl<string, string>(options);
                            while (keys.HasNext())
                            {
                                string key = (string)keys.Next();
                                context.SetOutput(FormatOptionName(key), options.Get2(key));
                            }
                        }
                    }
                    else
                    {
                        // This exception is raised inside the try block, so the catch below
                        // rewraps its text under the ParseConnectionString name.
                        throw new MIRORELException("GetDriverInfo", string.Concat(new string[] { "Can't find the ", DriverInfo.DriverTypeName(driverType), " driverInfo for [DriverName=", driverName, ", DriverClass=", driverClass, "]." }));
                    }
                }
                else
                {
                    ConnectionStringParser parser = new ConnectionStringParser(connectionString);
                    ConnectionStringEntry entry;
                    while ((entry = parser.NextEntry()) != null)
                    {
                        // Entries with a null value are dropped, so they never appear as outputs.
                        if (entry.Value != null)
                        {
                            context.SetOutput(FormatOptionName(entry.NormalizedKey), entry.Value);
                        }
                    }
                }
                // One item is pushed per successful call, after all options are set.
                context.PushItem();
            }
            catch (Exception ex)
            {
                string message = "Parse connection string failed : " + MimeCodecException.GetExceptionText(ex);
                // When StringUtil.ru matches driverName against Other and StringUtil.aR is false
                // for driverClass, the generic text is replaced by a driver-installation hint. The
                // original exception text is then discarded.
                if (StringUtil.ru(driverName, "Other") && !StringUtil.aR(driverClass))
                {
                    message = "Unable to load driver '" + driverClass + "'. Please make sure the driver is installed into the lib folder and that you have entered the correct driver class name.";
                }
                throw new MIRORELException("ParseConnectionString", message);
            }
        }
        /// <summary>
        /// Output names are option keys with spaces removed and then passed through StringUtil.aF.
        /// For example, User Id and UserId produce the same attribute name.
        /// </summary>
        private string FormatOptionName(string name)
        {
            return StringUtil.aF(ItemCollector2.ReplaceText<string, string, string>(name, " ", "", 716, 644));
        }
  }
}
namespace MelmeTro.AppOps
{
  using EvdeFen.Functions;
  using Asn1Codec;
  using System;
  using System.Collections;
  using System.Xml;

  /// <summary>
  /// Operation that writes refreshed OAuth values back into a stored data connection's connection
  /// string.
  /// </summary>
  public class PersistOAuthSettings : MIRORELOperation
  {
        public string Info()
        {
            return "<mirorel:info desc='Updates the OAuth settings of the data connections.'><input name='persist:*' description='OAuth persist values'/><input name='providerClass' description='Provider class name' required='true'/><input name='connectionString' description='Connection String of the data connection' required='true'/><input name='connectionName' description='Name of the data connection' required='true'/></mirorel:info>";
        }
        public void Exec(MIRORELContext context)
        {
            try
            {
                string[] persistAttrs = context.GetInputItem().ListAttrs("persist:*") as string[];
                // The driver is found only by providerClass under driver type 2. If the lookup or
                // cast yields null, the call on the next line throws, and the catch rewraps that
                // exception.
                DriverInfo driver = DriverInfo.FindDriver(null, 2, context.GetInput("providerClass")) as DriverInfo;
                TypedHashtable<string, string> options = driver.ParseConnectionUrl(context.GetInput("connectionString"), "connectionstringtype", 1) as TypedHashtable<string, string>;
                foreach (string attr in persistAttrs)
                {
                    // Drops the first 8 characters, the length of persist:, so
                    // persist:oauthaccesstoken becomes the option key oauthaccesstoken.
                    string key = ByteConverter.SubstringFrom(attr, 8);
                    // The expiry and timestamp values are stored under other:_persist_ plus the
                    // key instead of as top-level options. Every other key adds or overwrites the
                    // option of the same name.
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(key, "oauthexpiresin", 1012, 905) || MelmeTro.unauth_rst.StringsEqual<string, string>(key, "token_timestamp", 599, 554))
                    {
                        options.Put("other:_persist_" + key, context.GetInput(attr));
                    }
                    else
                    {
                        options.Put(key, context.GetInput(attr));
                    }
                }
                // Rebuilds the string with no prefix and the same 4 that ParseConnectionString
                // passes. The result is saved under the driver's name and the given connection
                // name.
                string connectionString = driver.BuildConnectionString(options, null, 4, null);
                UpdateConnection.SaveConnection(context, connectionString, driver.GetDriverName(), context.GetInput("connectionName"));
            }
            catch (System.Exception ex)
            {
              throw new MIRORELException("PersistOAuthSettings", MimeCodecException.GetExceptionText(ex));
            }
        }
    }
}
namespace MelmeTro.AppOps
{
  /// <summary>
  /// Operation that registers a provider factory in an XML configuration file. Failures are logged
  /// rather than thrown.
  /// </summary>
  public class Register
  : MIRORELOperation
  {
        public string Info()
        {
            return "<mirorel:info desc='Get driver info.'><input name=Operation desc='The operation.' values='reg-provider' def='reg-provider'/><input name=Args#  desc='The arguments.'/></mirorel:info>";
        }

        public void Exec(MIRORELContext context)
        {
            string error = null;
            string provider = null;

            try
            {
                if (StringUtil.aR(ServerBootstrap.GetAppDirectory()))
                {
                    ServerBootstrap.Initialize(context);
                }
                string operation = context.GetInput("Operation");
                string[] args = new string[context.GetInputCount("Args")];
                // Args are copied in input order. The second one is kept as provider so the
                // failure message can name it even when PersistProvider throws.
                for (int i = 0; i < context.GetInputCount("Args"); i++)
                {
                    args[i] = context.GetInput("Args", i);
                    if (i == 1)
                    {
                        provider = args[i];
                    }
                }
                // Any other Operation value does nothing and logs nothing.
                if (StringUtil.rP(operation, "reg-provider"))
                {
                    PersistProvider(context, args);
                }
            }
            catch (System.Exception ex)
            {
                // The exception is turned into text here and reported in finally. Nothing is
                // rethrown, so the caller cannot tell success from failure.
                error = StringUtil.cP(ex);
            }
            finally
            {
                if (error != null)
                {
                    error = StringUtil.FM("Regiseter provider '{0}' failed : {1}", new string[] { provider, error });
                    ((MIRORELLogService)context.GetService("log.service")).LogError(error);
                }
            }
        }

        /// <summary>
        /// Positional arguments: 0 is the config file (default Web.Config), 1 is the provider
        /// invariant name, 2 overrides the factory type, 3 sets both name and description, and 4
        /// overrides only the description. With no provider argument, the SQLite provider values
        /// are used.
        /// </summary>
        private void PersistProvider(MIRORELContext context, string[] strArr)
        {
            string fileName = "Web.Config";
            string provider = null;
            string factoryType = null;
            string providerName = null;
            string description = null;
            bool isOwnProvider = false;
            if (strArr.Length > 0)
            {
                fileName = strArr[0];
            }
            if (strArr.Length > 1)
            {
                provider = strArr[1];
                // Providers whose StringUtil.RD form starts with the fixed prefix get derived
                // values. For example, prefix plus Foo gives the type
                // prefixFoo.FooProviderFactory, prefixFoo, and the name is set to the description
                // text. These providers also get a remove entry before their add.
                if (CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(StringUtil.RD(provider), "system.data.cdata.", 522, 546))
                {
                    isOwnProvider = true;
                    providerName = ByteConverter.SubstringFrom(provider, "system.data.cdata.".Length);
                    description = "CData ADO.NET Provider for " + providerName;
                    factoryType = string.Concat(new string[] { provider, ".", providerName, "ProviderFactory, ", provider });
                    providerName = description;
                }
                else
                {
                    // Other providers take the last dot segment as the factory class. For example,
                    // My.Data gives My.Data.DataFactory, My.Data, and the name and description
                    // both equal the provider.
                    factoryType = ByteConverter.SubstringFrom(provider, provider.LastIndexOf('.') + 1);
                    factoryType = string.Concat(new string[] { provider, ".", factoryType, "Factory, ", provider });
                    description = provider;
                    providerName = provider;
                }
                if (strArr.Length > 2)
                {
                    factoryType = strArr[2];
                    if (strArr.Length > 3)
                    {
                        description = strArr[3];
                        providerName = strArr[3];
                        if (strArr.Length > 4)
                        {
                            description = strArr[4];
                        }
                    }
                }
            }
            else
            {
                provider = "System.Data.SQLite";
                providerName = "SQLite Data Provider";
                description = ".Net Framework Data Provider for SQLite";
                factoryType = "System.Data.SQLite.SQLiteFactory, System.Data.SQLite";
            }
            // A file that fails the StringUtil.P check leads to an exception whose message says
            // the file does not exist.
            if (StringUtil.P(fileName))
            {
                bool found = false;
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // A null XmlResolver stops the document from resolving external entities or DTDs.
                doc.XmlResolver = null;
                KeyOptions.SetupKeyFile<System.Xml.XmlDocument, string>(doc, fileName, 'v', 115);
                System.Xml.XmlNode factories = RsaEncryptor.I<System.Xml.XmlNode, string>(doc, "/configuration/system.data/DbProviderFactories", '\u008E', 'è');
                // When the path is missing, GetParentNode supplies a new, empty
                // DbProviderFactories element.
                if (factories == null)
                {
                    factories = GetParentNode(doc);
                }
                System.Xml.XmlNodeList adds = factories.SelectNodes("add");
                if (adds != null)
                {
                    // The manual enumerator, disposed in finally, does what foreach would do. The
                    // loop stops at the first add whose invariant attribute matches provider under
                    // StringUtil.rP.
                    System.Collections.IEnumerator enumerator = adds.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            System.Xml.XmlNode node = (System.Xml.XmlNode)enumerator.Current;
                            System.Xml.XmlAttribute invariant = node.Attributes != null ? node.Attributes["invariant"] : null;
                            if (invariant != null && StringUtil.rP(EvdeFen.Functions.SECOND.ReadNodeValue<System.Xml.XmlNode>(invariant, 596, 590), provider))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        System.IDisposable disposable = enumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                // An existing entry is left untouched and the file is not saved, even if its type
                // or name differ from the computed ones.
                if (!found)
                {
                    if (isOwnProvider)
                    {
                        // Placing remove with the same invariant before add clears any same-named
                        // entry inherited from a parent configuration before this one registers.
                        System.Xml.XmlElement remove = doc.CreateElement("remove");
                        remove.SetAttribute("invariant", provider);
                        factories.AppendChild(remove);
                    }
                    System.Xml.XmlElement add = doc.CreateElement("add");
                    add.SetAttribute("invariant", provider);
                    add.SetAttribute("type", factoryType);
                    add.SetAttribute("name", providerName);
                    add.SetAttribute("description", description);
                    factories.AppendChild(add);
                    doc.Save(fileName);
                }
            }
            else
            {
                throw new MIRORELException("RegProvider", "The file (" + fileName + ") does not exist.");
            }
        }
        
        /// <summary>
        /// Reuses or creates the configuration and system.data elements, but always appends a new
        /// DbProviderFactories, so it is called only when none was found.
        /// </summary>
        private static System.Xml.XmlNode GetParentNode(System.Xml.XmlDocument doc)
        {
            System.Xml.XmlNode configuration = RsaEncryptor.I<System.Xml.XmlNode, string>(doc, "/configuration", 'í', '\u008B');
            if (configuration == null)
            {
                configuration = doc.CreateElement("configuration");
                doc.AppendChild(configuration);
            }
            System.Xml.XmlNode systemData = RsaEncryptor.I<System.Xml.XmlNode, string>(configuration, "system.data", '͞', '̸');
            if (systemData == null)
            {
                systemData = doc.CreateElement("system.data");
                configuration.AppendChild(systemData);
            }
            System.Xml.XmlNode factories = doc.CreateElement("DbProviderFactories");
            systemData.AppendChild(factories);
            return factories;
        }
    }
}
