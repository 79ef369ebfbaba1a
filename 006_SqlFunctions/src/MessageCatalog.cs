/*
 * Maps message keys to display text for one culture and formats messages through a shared
 * instance. The constructor fills a string-to-string table once. Translate looks a key up in that
 * table only when the requested culture equals Localizer.JapaneseCulture, and otherwise returns
 * the key itself. The static Format passes the shared Instance, the key and the arguments to
 * Localizer.Translate, so callers need no catalog object of their own. Instance is built by the
 * constructor during type initialization, so the table is filled before any lookup through it.
 */
using System;
using System.Linq;

namespace SqlFunctions
{
  internal class MessageCatalog : ITranslator
  {
    /// <summary>
    /// Key-to-text table; the keys are the composite-format strings callers pass in, and each value
    /// keeps the same {n} placeholders so the formatted arguments still fit.
    /// </summary>
    private TypedHashtable<string, string> messages = null;

    protected internal MessageCatalog()
    {
      // Each entry below uses the message text as its key; most values equal their key, some add
      // or drop surrounding spaces, and one rewrites the wording.
      this.messages = new TypedHashtable<string, string>();
      this.messages.Replace("Page successful: {0} results ({1} ms).", "Page successful: {0} results ({1} ms).");
      this.messages.Replace("Success: {0} results ({1} ms).", "Success: {0} results ({1} ms).");
      this.messages.Replace("Success: ({0} ms).", "Success: ({0} ms).");
      this.messages.Replace("NextPage: [{0}].", "NextPage: [{0}]. ");
      this.messages.Replace("Executed query: [{0}].", "Executed query: [{0}].");
      this.messages.Replace("Executing query: [{0}].", "Executing query: [{0}].");
      this.messages.Replace("Mode: [Schema Only].", " Mode: [Schema Only].");
      this.messages.Replace("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
      this.messages.Replace("Opened {0} connection. Version: {1}.", "Opened {0} connection. Version: {1}.");
      this.messages.Replace("Edition: [{0}].", "Edition: [{0}].");
      this.messages.Replace("Connection String: {0}", "Connection String: {0}");
      this.messages.Replace("Executed table schema query: Table: [{0}],", "Executed table schema query: Table: [{0}], ");
      this.messages.Replace("Executing table schema query: [{0}].", "Executing table schema query: [{0}]. ");
      this.messages.Replace("Executed column schema query: [{0}],", "Executed column schema query: [{0}], ");
      this.messages.Replace("Executing column schema query: [{0}].", "Executing column schema query: [{0}]. ");
      this.messages.Replace("Executed procedure schema query: [{0}],", "Executed procedure schema query: [{0}], ");
      this.messages.Replace("Executed procedure parameters schema query: [{0}].", "Executed procedure parameters schema query: [{0}]. ");
      this.messages.Replace("Executed indexes schema query: [{0}],", "Executed indexes schema query: [{0}],");
      this.messages.Replace("Executing indexes schema query: [{0}].", "Executing indexes schema query: [{0}].");
      this.messages.Replace("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
      this.messages.Replace("Executed cache query: [{0}]", "Executed cache query: [{0}] ");
      this.messages.Replace("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
      this.messages.Replace("Args: [{0}].", "Args: [{0}].");
      this.messages.Replace("Error: {0}", "Error: {0}");
      this.messages.Replace("Cache failed: {0}", "Cache failed: {0}");
      this.messages.Replace("Warning: {0}", "Warning: {0}");
      this.messages.Replace("Invalid object name '{0}'.", "Invalid object name '{0}'.");
      this.messages.Replace("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
      this.messages.Replace("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
      this.messages.Replace("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
      this.messages.Replace("Packet parsing error", "Packet parsing error");
      this.messages.Replace("Connection: PreLogin", "Connection: PreLogin");
      this.messages.Replace("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
      this.messages.Replace("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
      this.messages.Replace("Connection: Application Data", "Connection: Application Data");
      this.messages.Replace("Connection: Login", "Connection: Login");
      this.messages.Replace("SQL Batch: {0}", "SQL Batch: {0}");
      this.messages.Replace("RPCBatch: {0}", "RPCBatch: {0}");
      this.messages.Replace("Parameter: {0}", "Parameter: {0}");
      this.messages.Replace("Parameter: {0} - {1}", "Parameter: {0} - {1}");
      this.messages.Replace("SMP Request Raw: ", "SMP Request Raw: ");
      this.messages.Replace("SMP Request: {0}", "SMP Request: {0}");
      this.messages.Replace("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
      this.messages.Replace("TDS Request Raw:", "TDS Request Raw: ");
      this.messages.Replace("TDS Request: {0}", "TDS Request: {0} ");
      this.messages.Replace("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
      // Here the value differs from the key: under the Japanese culture, "[Parameter Column:{0},
      // DataType:{1}, Value:{2}]" comes back as "Param @{0}: DataType: {1}, Value: {2}.", with the
      // same three placeholders in the same order.
      this.messages.Replace("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
      this.messages.Replace("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
      this.messages.Replace("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");
      this.messages.Replace("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
      this.messages.Replace("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
    }

    /// <summary>
    /// Explicit ITranslator member that forwards both arguments unchanged to Translate.
    /// </summary>
    string ITranslator.v(string culture, string text) { return Translate(culture, text); }
    /// <summary>
    /// Returns the catalog text for key, or the key itself; culture must not be null because Equals
    /// is called on it.
    /// </summary>
    public string Translate(string culture, string key)
    {
      // Starting from the key makes every miss fall back to it: a non-Japanese culture, or a key
      // absent from the table such as "Unknown", returns the input string unchanged.
      string result = key;
      string found;
      // Only this culture consults the table; string equality here is ordinal and case-sensitive,
      // so a culture name that differs only in letter case takes the fallback.
      if (culture.Equals(Localizer.JapaneseCulture))
      {
        found = this.messages.Get(key);
        // A null from Get is treated as a missing key, which leaves result as the key.
        if (found != null)
        {
          result = found;
        }
      }
      string translated = result;
      return translated;
    }

    /// <summary>
    /// Static entry point that hands the shared Instance as the translator to Localizer.Translate,
    /// along with key and args, and returns whatever string that call yields.
    /// </summary>
    public static string Format(string key, params object[] args)
    {
      string formatted = Localizer.Translate(MessageCatalog.Instance, key, args);
      return formatted;
    }

    /// <summary>
    /// Public mutable static field created during type initialization, so its table is populated
    /// before Format can reach it; reassigning it changes which catalog Format uses.
    /// </summary>
    public static MessageCatalog Instance = new MessageCatalog();
  }
}
