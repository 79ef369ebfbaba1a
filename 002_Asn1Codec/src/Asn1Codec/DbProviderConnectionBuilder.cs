/*
 * Describes an ADO.NET provider's connection settings by reflecting over the connection string
 * builder of the provider factory registered under driverClass. InitializeProperties turns each
 * builder property into a ConnectionSettings4 entry, filled from the property's DisplayName,
 * Category, Description and DefaultValue attributes. It keeps only entries that are marked for
 * display or are known keys of the builder, and adds them to the inherited driverProperties stack.
 * OnUrlParsed rewrites parsed user input for DB2 and Oracle, splitting combined host values into
 * separate keys. CloneDriver builds a fresh instance from the driver name and class and copies the
 * remaining state across.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Reflection;
using MelmeTro;

namespace Asn1Codec
{
  /// <summary>
  /// Connection string builder for ADO.NET data providers.
  /// </summary>
  public class DbProviderConnectionBuilder : DriverInfo
  {
    /// <summary>
    /// Constructor with driver name and driver class.
    /// </summary>
    /// <param name="driverName">Driver name.</param>
    /// <param name="driverClass">Driver class.</param>
    public DbProviderConnectionBuilder(string driverName, string driverClass)
      : this(driverName, driverClass, null)
    {
    }

    /// <summary>
    /// Constructor with driver information and driver properties.
    /// </summary>
    /// <param name="driverName">Driver name.</param>
    /// <param name="driverClass">Driver class.</param>
    /// <param name="driverProperties">Driver properties.</param>
    public DbProviderConnectionBuilder(string driverName, string driverClass, TypedStack<ConnectionSettings4> driverProperties)
      : base(driverName, 2, driverClass, driverProperties)
    {
    }

    /// <summary>
    /// Initialize driver properties.
    /// </summary>
    protected override void InitializeProperties()
    {
      // Declared outside the try so the resolved factory is still in scope after the catch.
      object factory = null;

      try
      {
        // GetFactory resolves the provider by its invariant name, so driverClass must be a
        // registered invariant name for the lookup to succeed.
        factory = DbProviderFactories.GetFactory(driverClass);
      }
      catch (Exception dce)
      {
        // Any failure to resolve the factory becomes an MIRORELException, so callers see one error for
        // an unregistered or unloadable provider.
        throw new MIRORELException("InitProperties", "The ADO.NET driver was not found. Failed to find or load the registered .Net Framework Data Provider.", dce);
      }

      DbProviderFactory providerFactory = factory as DbProviderFactory;
      // The builder is the only source of the property list; its concrete provider type determines
      // which keyword properties are reflected below.
      DbConnectionStringBuilder connBuilder = providerFactory.CreateConnectionStringBuilder();
      if (connBuilder == null)
      {
        throw new LocalizedException("Unable to load the DbConnectionStringBuilder for provider " + driverName + "(" + driverClass + ") to list the connection properties.");
      }

      // Public properties of the builder's concrete type, including those inherited from
      // DbConnectionStringBuilder, become candidates; the keep test further down drops those that
      // are not connection keywords.
      PropertyInfo[] properties =
        connBuilder.GetType().GetProperties();
      if (properties != null && properties.Length > 0)
      {
        // connKeys holds the keyword names the builder reports in Keys, and is one of the tests an
        // entry must pass to be kept.
        HashSet<String> connKeys = new HashSet<String>();
        foreach (string key in connBuilder.Keys) connKeys.Add(key);
        // alwaysDisplay is checked against the upper-cased display name and forces an entry to be
        // kept and marked Primary; aliases is keyed by the lower-cased display name and maps it to
        // the name passed to Initialize.
        HashSet<String> alwaysDisplay = new HashSet<String>();
        Dictionary<String, String> aliases = new Dictionary<String, String>();
        // Set only for SqlClientProvider, where each kept entry's DataSource is replaced by its
        // display name before the key is built.
        bool isV2DataSourceAndInitialCatalog = false;

        alwaysDisplay.Add("USER");
        alwaysDisplay.Add("USER ID");
        alwaysDisplay.Add("USERID");
        alwaysDisplay.Add("USERNAME");
        alwaysDisplay.Add("PASSWORD");
        // Every spelling of the user keyword maps to UserKey, so the providers' different user
        // keywords end up under one name.
        aliases.Add("user", UserKey);
        aliases.Add("user id", UserKey);
        aliases.Add("userid", UserKey);
        aliases.Add("username", UserKey);
        aliases.Add("password", "Password");

        if (StringUtil.EqualsIgnoreCase(driverClass, "MySql.Data.MySqlClient"))
        {
          alwaysDisplay.Add("SERVER");
          alwaysDisplay.Add("PORT");
          alwaysDisplay.Add("DATABASE");
        }
        else if (StringUtil.EqualsIgnoreCase(driverClass, "Npgsql"))
        {
          // Npgsql's core keywords are added by hand, so entries with these display names pass the
          // keep test even when the builder's Keys does not list them.
          connKeys.Add("Host");
          connKeys.Add("Database");
          connKeys.Add("Username");
          connKeys.Add("Password");
          alwaysDisplay.Add("HOST");
          alwaysDisplay.Add("PORT");
          alwaysDisplay.Add("DATABASE");
        }
        else if (StringUtil.EqualsIgnoreCase(driverClass, SqlClientProvider))
        {
          alwaysDisplay.Add("DATA SOURCE");
          alwaysDisplay.Add("INITIAL CATALOG");
          // SqlClient's Data Source and Initial Catalog are aliased to Server and Database.
          aliases.Add("data source", "Server");
          aliases.Add("initial catalog", "Database");
          isV2DataSourceAndInitialCatalog = true;
        }
        else if (StringUtil.EqualsIgnoreCase(driverClass, "IBM.Data.DB2"))
        {
          alwaysDisplay.Add("SERVER");
          alwaysDisplay.Add("DATABASE");
        }

        foreach (PropertyInfo prop in properties)
        {
          // Both constructor arguments are the property name; Kind is reset to empty so it stays
          // empty when no CategoryAttribute is present.
          ConnectionSettings4 dp = new ConnectionSettings4(prop.Name.ToString(), prop.Name.ToString());
          dp.Kind = "";

          // Each recognised attribute fills one field: DisplayName into Original, Category into
          // Kind, Description into Database, and DefaultValue as text into Category. Other
          // attributes are ignored, and a later attribute of the same kind overwrites an earlier
          // one.
          object[] attributes = prop.GetCustomAttributes(true);
          if (attributes != null && ((object[])attributes).Length > 0)
          {
            foreach (object attribute in attributes)
            {
              if (attribute is DisplayNameAttribute)
              {
                dp.Original = ((DisplayNameAttribute)attribute).DisplayName;
              }
              else if (attribute is CategoryAttribute)
              {
                dp.Kind = ((CategoryAttribute)attribute).Category;
              }
              else if (attribute is DescriptionAttribute)
              {
                try
                {
                  // A failure while reading the description is swallowed, leaving Database
                  // unchanged.
                  dp.Database = ((DescriptionAttribute)attribute).Description;
                }
                catch (Exception e)
                {
                }
              }
              else if (attribute is DefaultValueAttribute)
              {
                dp.Category = StringUtil.ToText(((DefaultValueAttribute)attribute).Value);
              }
            }
          }

          // The match is on the upper-cased display name, so "User ID" matches USER ID.
          if (alwaysDisplay.Contains(dp.Original.ToUpper()))
          {
            dp.Primary = true;
          }

          // An entry is kept only if it is Primary, its display name is in connKeys, or the
          // builder reports the display name as a key.
          if (dp.Primary || connKeys.Contains(dp.Original) || connBuilder.ContainsKey(dp.Original))
          {
            if (isV2DataSourceAndInitialCatalog)
            {
              dp.DataSource = dp.Original;
            }

            // Example for SqlClient with display name "Data Source": DataSource becomes "Data
            // Source", Catalog "Data Source=", Schema ";", Key the normalized DataSource, and the
            // alias lookup on "data source" calls Initialize("Server").
            dp.Catalog = dp.DataSource + "=";
            dp.Key = ConnectionSettings4.Normalize(dp.DataSource);
            dp.Schema = ";";
            if (aliases.ContainsKey(dp.Original.ToLower()))
            {
              dp.Initialize(aliases[dp.Original.ToLower()]);
            }

            // Entries are added in the order GetProperties returns the properties.
            driverProperties.Add(dp);
          }
        }
      }
    }

    /// <summary>
    /// Check whether the driver is not an Oracle provider.
    /// </summary>
    /// <returns>False if the driver is an Oracle provider. Otherwise, true.</returns>
    protected override bool IsLoaded()
    {
      // Returns false for both Oracle provider names, compared ignoring case, and true for every
      // other driver class.
      return !StringUtil.EqualsIgnoreCase(driverClass, OracleProvider)
        && !StringUtil.EqualsIgnoreCase(driverClass, "System.Data.OracleClient");
    }

    /// <summary>
    /// Update driver properties with user input.
    /// </summary>
    /// <param name="url">User input.</param>
    /// <param name="inProps">Driver properties.</param>
    protected override void OnUrlParsed(string url, TypedHashtable<string, string> inProps)
    {
      if (StringUtil.EqualsIgnoreCase(driverClass, "IBM.Data.DB2"))
      {
        // The split runs only when no port input exists, so an explicit port is never overwritten.
        if (inProps.ContainsKey("server") && !inProps.ContainsKey("port"))
        {
          /*
          DB2: 
          server - string	[Required.] The host:port combination of the server to which you want to connect. For example:
          myServerAddress:6789
          */
          String val = inProps.Get2("server");

          if (!StringUtil.IsNullOrEmpty(val))
          {
            // Splits at the first colon, so "myServerAddress:6789" becomes server
            // "myServerAddress" and port "6789"; a value with no colon is left as it is.
            int pos = val.IndexOf(":");
            if (pos != -1)
            {
              inProps.Put("server", val.Substring(0, pos));
              inProps.Put("port", val.Substring(pos + 1));
            }
          }
        }
      }
      else if (StringUtil.EqualsIgnoreCase(driverClass, OracleProvider)
        || StringUtil.EqualsIgnoreCase(driverClass, "System.Data.OracleClient"))
      {
        if (inProps.ContainsKey("host"))
        {
          /*
          Oracle
          host - string A connection URL. For example:
          (DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=XXX.XXX.XXX.XXX)(PORT=XXXX)))(CONNECT_DATA=(SERVICE_NAME=XXXX)))
          */
          String val = inProps.Get2("host");

          if (!StringUtil.IsNullOrEmpty(val))
          {
            // host is reset to localhost before parsing, so a descriptor with no HOST entry yields
            // localhost.
            inProps.Put("host", "localhost");
            // Splitting on both parentheses leaves fragments such as "PROTOCOL=TCP" and
            // "HOST=..."; fragments like "ADDRESS=" carry an unrecognised key and are skipped, and
            // pos > 0 drops empty fragments and those starting with '='.
            string[] values = val.Split('(', ')');
            foreach (string s in values)
            {
              int pos = s.IndexOf("=");
              if (pos > 0)
              {
                string key = s.Substring(0, pos);
                string value = s.Substring(pos + 1);
                // Keys are matched ignoring case, with SID stored as sid and SERVICE_NAME as
                // service; if a key appears more than once, the last occurrence wins.
                if (ByteConverter.EqualsOrdinalIgnoreCase(key, "Host"))
                {
                  inProps.Put("host", value);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "Port"))
                {
                  inProps.Put("port", value);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "SID"))
                {
                  inProps.Put("sid", value);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "SERVICE_NAME"))
                {
                  inProps.Put("service", value);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Create new <see cref="DriverInfo" /> for this driver.
    /// </summary>
    /// <returns>New <see cref="DriverInfo" /> for this driver.</returns>
    protected override DriverInfo CloneDriver()
    {
      // A new instance with the same name and class takes the rest of its state from this one
      // through CopyAllFrom, and the result is cast back to DriverInfo.
      object newInstance = new DbProviderConnectionBuilder(driverName, driverClass).CopyAllFrom(this);
      return newInstance as DriverInfo;
    }
  }
}
