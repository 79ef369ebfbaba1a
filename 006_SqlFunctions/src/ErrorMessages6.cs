/*
 * Supplies the text for the messages and help strings named by its keys: a constructor fills one
 * key-to-text table, and Translate looks a key up only when the caller's culture equals
 * Localizer.JapaneseCulture, otherwise handing the key back as the text. A single shared instance
 * is created when the type is first used, and the constructor is protected, so code outside this
 * class and its subclasses reaches the table only through Instance. GetMessage is a separate
 * static helper that PacketReaderBase.DecodeString and PacketWriterBase.GetStringBytes use to turn
 * a caught exception into the message of the IOException they throw.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// This class encapsulates a string localization interface.
    /// </summary>
    internal class ErrorMessages6 : ITranslator
    {
        /// <summary>
        /// The private field represents the localized string collection.
        /// </summary>
        private TypedHashtable<string, string> messages = null;

        /// <summary>
        /// Runs once for Instance; every entry is added here, so the table is fixed after
        /// construction.
        /// </summary>
        protected ErrorMessages6(): base()
        {
            // Keys are matched by exact string, so a caller's text must equal a key character for
            // character, including the final period and any {0}/{1} placeholders, or Translate
            // falls back to the key itself.
            messages = new TypedHashtable<string, string>();

            messages.Replace("Cannot read bytes from the stream.",
                "Cannot read bytes from the stream.");
            messages.Replace("Cannot write bytes to the stream.",
                "Cannot write bytes to the stream.");
            // Here the stored text differs from its key, so with the matching culture Translate
            // returns "The request operation is timeout." instead of the key's wording.
            messages.Replace("The request operation timed out.",
                "The request operation is timeout.");
            messages.Replace("This operation is not supported.",
                "The operation is not supported.");
            messages.Replace("The {0} protocol is not supported in this version of {1}.",
                "The {0} protocol is not supported in this version of {1}.");
            messages.Replace("The remoting server can't write to the log file at '{0}'. Error: {1}.",
                "The remoting server can't write to the log file at '{0}'. Error: {1}.");
            messages.Replace("The connection string cannot be empty.",
                "The connection string cannot be empty.");
            messages.Replace("The database [{0}] connection string is {1}.",
                "The database [{0}] connection string is {1}.");
            // The stored text reorders the words, so Translate returns "Test connection
            // successful." for the key "Connection test successful.".
            messages.Replace("Connection test successful.",
                "Test connection successful.");
            messages.Replace("{0} running on port {1}.",
                "{0} remoting server starts.");
            messages.Replace("{0} remoting server is starting.",
                "{0} remoting server is starting.");
            messages.Replace("Local port: {0}.",
                "Local port: {0}.");
            messages.Replace("Error: {0}",
                "Error: {0}");
            messages.Replace("The remoting daemon cannot be started.",
                "The remoting daemon could not be started.");
            messages.Replace("Display this help and exit.", 
                "Display this help and exit.");
            // The key is the whole concatenated string, so a lookup succeeds only if the caller
            // passes the complete sentence, not any single piece.
            messages.Replace("The database that clients will use to connect. If multiple databases are " +
              "specified in the config file, connections are allowed to only the " +
              "database specified on the command line.",
              "The database that clients will use to connect. If multiple databases are " +
              "specified in the config file, connections are allowed to only the " +
              "database specified on the command line.");
            messages.Replace("The user allowed to connect. Use a configuration file to configure " +
              "multiple users. If a user is specified on the command line, then only " +
              "that user is given access.",
              "The user allowed to connect. Use a configuration file to configure " +
              "multiple users. If a user is specified on the command line, then only " +
              "that user is given access.");
            messages.Replace("The password for the user specified with the user option. If both user " +
              "and password are set on the command line, the users section in the config " +
              "file is ignored.",
              "The password for the user specified with the user option. If both user " +
              "and password are set on the command line, the users section in the config " +
              "file is ignored.");
            // The key holds two spaces after "surfaced."; a caller passing a single space there
            // would miss this entry and get its own text back.
            messages.Replace("The connection string used to connect to the data source being " +
              "surfaced.  If no connection string is specified on the command line, the " +
              "connection string is read from the config file.",
              "The connection string used to connect to the data source being " +
              "surfaced.  If no connection string is specified on the command line, the " +
              "connection string is read from the config file.");
            messages.Replace("The port number to use to listen for TCP/IP connections. The default is " +
              "3306.",
              "The port number to use to listen for TCP/IP connections. The default is " +
              "3306.");
            messages.Replace("The maximum number of allowed TCP/IP connections. The default value is " +
              "25 connections.",
              "The maximum number of allowed TCP/IP connections. The default value is " +
              "25 connections.");
            messages.Replace("The session timeout time in seconds. The default is 20.",
              "The session timeout time in seconds. The default is 20.");
            messages.Replace("The path of the configuration file for the daemon.",
              "The path of configuration file for the daemon.");
            // The stored text adds a colon after "options are", so it differs from the key only in
            // punctuation.
            messages.Replace("The protocol used for remoting. The options are MYSQL or TDS. The " +
              "default value is MYSQL.",
              "The protocol used for remoting. The options are: MYSQL or TDS. The " +
              "default value is MYSQL.");
            messages.Replace("The path of the logfile.",
              "The path of the logfile.");
            // The stored text writes "1 (errors only), 2" where the key has "1 (errors only) or
            // 2", so the two differ by one word.
            messages.Replace("The verbosity of the log. The options are 1 (errors only) or " +
              "2 (informational). The default is 1.",
              "The verbosity of the log. The options are 1 (errors only), " +
              "2 (informational). The default is 1.");
            messages.Replace("The database to test the connection with. If this property is not " +
              "specified, the default database is used.",
              "The database to test the connection with. If this property is not " +
              "specified, the default database is used.");
            messages.Replace("Displays the NodeId of this machine.",
              "Displays the NodeId of this machine.");
            messages.Replace("Displays the version of the driver.",
              "Displays the version of the driver.");
            messages.Replace("Installs the license on this machine. This option will prompt you for " +
              "the type of license and other details.",
              "Installs the license on this machine. This option will prompt you for " +
              "the type of license and other details.");
            messages.Replace("Install remoting service.",
              "Install remoting service.");
            messages.Replace("Uninstall remoting service.",
              "Uninstall remoting service.");
            // The stored text inserts a colon after "from", which a caller formatting the result
            // will see.
            messages.Replace("Incoming connection request from {0}:{1}.",
              "Incoming connection request from: {0}:{1}.");
            messages.Replace("User {0} connected from {1}:{2}.",
              "User {0} connected from {1}:{2}.");
            // The stored text rewords the failure message but keeps the single {0} placeholder of
            // the key.
            messages.Replace("The query failed: '{0}'.",
              "The query fails, the reason is '{0}'.");
            messages.Replace("The {0} successful: {1} results ({2} ms).",
              "The {0} successful: {1} results ({2} ms).");
            messages.Replace("The DSN '{0}' does not exist.",
              "The DSN '{0}' does not exist.");
            messages.Replace("The database '{0}' doesn't exist.",
              "The database '{0}' doesn't exist.");
            messages.Replace("Invalid operation.",
              "Invalid operation.");
            
        }

        /// <summary>
        /// Gets the message string corresponding to the specified
        /// localized string key.
        /// </summary>
        /// <param name="c">Culture in which the message is displayed.</param>
        /// <param name="e">Localized string key, also the default text.</param>
        /// <returns>The localized message, or the key when none is found.</returns>
        string ITranslator.v(string culture, string text) { return Translate(culture, text); }
        /// <summary>
        /// c is the culture and e the key; the key doubles as the fallback text.
        /// </summary>
        public string Translate(string c, string e)
        {
            // Starting from the key means any culture other than the Japanese one, or an unknown
            // key, returns e unchanged.
            string txt = e;
            string temp;
            // c is dereferenced here, so a null culture throws a NullReferenceException rather
            // than falling back; string Equals compares ordinally, so the culture name must match
            // exactly.
            if (c.Equals(Localizer.JapaneseCulture))
            {
                // A null result from the table means the key was not added by the constructor, and
                // the key is kept as the text.
                temp = messages.Get(e);
                if (temp != null)
                {
                    txt = temp;
                }
            }
            // Example: for the key "Connection test successful." with the Japanese culture the
            // result is "Test connection successful."; with any other culture it is the key
            // itself.
            string result = txt;
            return result;
        }

        public static string GetMessage(Exception c)
        {
            // The message is returned as is, with no lookup in the table and no culture handling.
            string errMsg = c.Message;
            return errMsg;
        }

        /// <summary>
        /// Created during type initialization, so the table is complete before any code can read
        /// Instance.
        /// </summary>
        public static ErrorMessages6 Instance = new ErrorMessages6();
    }
}
