/*
 * Builds a table from message text to its localized form and uses it to localize messages for one
 * culture. Translate returns the table's value only when the culture matches
 * Localizer.JapaneseCulture and the text is a key; in every other case it returns the text
 * unchanged. The static Instance is what Format and CreateException hand to Localizer, and the
 * explicit ITranslator member forwards to Translate, so all these paths share one table.
 */
namespace SqlFunctions
{
    using System;

    internal class ErrorMessages5 : ITranslator
    {
        /// <summary>
        /// Keyed by the exact message text, including punctuation, line breaks and placeholders. A
        /// lookup text that differs by a single character finds nothing, and Translate then falls
        /// back to its input.
        /// </summary>
        private TypedHashtable<string, string> translations = null;

        /// <summary>
        /// Protected, so code outside subclasses reaches the table only through the shared
        /// Instance. Each construction fills a fresh table from scratch.
        /// </summary>
        protected ErrorMessages5()
        {
            this.translations = new TypedHashtable<string, string>();
            // Key and value both keep the {0} placeholder. Translate fills in no placeholders, so
            // the text it looks up must be the unfilled template.
            this.translations.Replace("The remoting daemon can not be started.", "The remoting daemon can not be started.");
            this.translations.Replace("The MySQL Remoting feature is only available with a server license of the {0}.", "The MySQL Remoting feature is only available with the a server license of the {0}.");
            this.translations.Replace("The TDS Remoting feature is only available with an Enterprise server license of the {0}.", "The TDS Remoting feature is only available with an Enterprise server license of the {0}.");
            // From here through the stream-mode entry, each key is the same string that
            // ErrorMessages4 defines under the matching name, apart from the parameter-not-found
            // entry, so those constants can be passed to Translate directly. The values in this
            // block are English, so the Japanese culture also gets these back in English.
            this.translations.Replace("The variable name cannot be empty.", "The variable name cannot be empty.");
            this.translations.Replace("Unknown command.", "Unknown command.");
            this.translations.Replace("The connection is not open.", "The connection is not open.");
            this.translations.Replace("The database name cannot be empty.", "The database name cannot be empty.");
            this.translations.Replace("The connection string cannot be empty.", "The connection string cannot be empty.");
            this.translations.Replace("The provider prefix cannot be empty.", "The provider prefix cannot be empty.");
            this.translations.Replace("The connection cannot be null.", "The connection cannot be null.");
            this.translations.Replace("The property bag cannot be null.", "The property bag cannot be null.");
            this.translations.Replace("The SQL text cannot be null.", "The SQL text cannot be null.");
            this.translations.Replace("The procedure name cannot be null.", "The procedure name cannot be null.");
            this.translations.Replace("The function name cannot be null.", "The function name cannot be null.");
            this.translations.Replace("The parameters cannot be null.", "The parameters cannot be null.");
            this.translations.Replace("The schema database cannot be null.", "The schema database cannot be null.");
            this.translations.Replace("No database selected.", "No database selected.");
            this.translations.Replace("Database Changed.", "Database Changed.");
            this.translations.Replace("No prepared SQL statement.", "No prepared SQL statement.");
            this.translations.Replace("Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)", "Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1,123 \r\ncall myproc(@param1)");
            this.translations.Replace("The type of the parameters specified is not valid.", "The type of the parameters specified is not valid.");
            this.translations.Replace("The number of parameters specified is not valid.", "The number of parameters specified is not valid.");
            // Not among the ErrorMessages4 strings; its {0} means it must be looked up before the
            // parameter name is put in.
            this.translations.Replace("The parameter \'{0}\' could not be found.", "The parameter \'{0}\' could not be found.");
            this.translations.Replace("Handshake is necessary for communication.", "Handshake is necessary for communication.");
            this.translations.Replace("The column index is not supported from nonquery result.", "The column index is not supported from nonquery result.");
            this.translations.Replace("The statement is not prepared.", "The statement is not prepared.");
            this.translations.Replace("No current row.", "No current row.");
            this.translations.Replace("Invalid row packet.", "Invalid row packet.");
            this.translations.Replace("Invalid column count.", "Invalid column count.");
            this.translations.Replace("Invalid packet header.", "Invalid packet header.");
            this.translations.Replace("Invalid packet size.", "Invalid packet size.");
            this.translations.Replace("Invalid handshake authentication packet.", "Invalid handshake authentication packet.");
            this.translations.Replace("The protocol version must greater than 4.1.", "The protocol version must greater than 4.1.");
            this.translations.Replace("The driver supports only version 10 of the protocol.", "The driver supports only version 10 of the protocol.");
            this.translations.Replace("Invalid authentication switch request packet", "Invalid authentication switch request packet");
            this.translations.Replace("Expect an EOF packet.", "Expect an EOF packet.");
            this.translations.Replace("Invalid response packet from server.", "Invalid response packet from server.");
            this.translations.Replace("No expected response packet from server.", "No expected response packet from server.");
            this.translations.Replace("Error creating handshake initialization packet.", "Error creating handshake initialization packet.");
            this.translations.Replace("Error creating EOF packet.", "Error creating EOF packet.");
            this.translations.Replace("Error creating field packet.", "Error creating field packet.");
            this.translations.Replace("Error creating data packet.", "Error creating data packet.");
            this.translations.Replace("Error creating result set header packet.", "Error creating result set header packet.");
            this.translations.Replace("Cannot list fields for table", "Cannot list fields for table");
            this.translations.Replace("The operation is timeout.", "The operation is timeout.");
            this.translations.Replace("Empty statement.", "Empty statement.");
            this.translations.Replace("Syntax error.", "Syntax error.");
            this.translations.Replace("The primary key must be the only criteria of SQL statement.", "The primary key must be the only criteria of SQL statement.");
            this.translations.Replace("LIKE or WHERE clause is missing.", "LIKE or WHERE clause is missing.");
            this.translations.Replace("FROM clause is missing.", "FROM clause is missing.");
            this.translations.Replace("The input parameter counts do not match.", "The input parameter counts do not match.");
            this.translations.Replace("No \'PROCEDURE\' or \'FUNCTION\' defines.", "No \'PROCEDURE\' or \'FUNCTION\' defines.");
            this.translations.Replace("The data packet cannot be null.", "The data packet cannot be null.");
            // PacketReader and PacketWriter2 look these two up by literal text when they raise
            // their IOExceptions. Changing either key here without changing those calls makes the
            // lookup miss, and the message then passes through as given.
            this.translations.Replace("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            this.translations.Replace("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            this.translations.Replace("No parser or statement.", "No parser or statement.");
            this.translations.Replace("The stream mode is expected.", "The stream mode is expected.");
            // Help texts for command-line options follow. Key and value are the same English text
            // in each, so these read alike in every culture.
            this.translations.Replace("Display this help and exit.", "Display this help and exit.");
            this.translations.Replace("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
            this.translations.Replace("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
            this.translations.Replace("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
            this.translations.Replace("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
            this.translations.Replace("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
            this.translations.Replace("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
            this.translations.Replace("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
            this.translations.Replace("The path of configuration file for the daemon.", "The path of configuration file for the daemon.");
            this.translations.Replace("The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
            this.translations.Replace("The path of the logfile.", "The path of the logfile.");
            this.translations.Replace("The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
            this.translations.Replace("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
            this.translations.Replace("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
            this.translations.Replace("Displays the version of the driver.", "Displays the version of the driver.");
            this.translations.Replace("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
            this.translations.Replace("Install remoting service.", "Install remoting service.");
            this.translations.Replace("Uninstall remoting service.", "Uninstall remoting service.");
            this.translations.Replace("Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily", "Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily");
            this.translations.Replace("{0} remoting server starts.", "remoting server starts.");
            // From here the keys are log and status lines with numbered placeholders such as
            // {0}:{1}. They must be looked up as templates, because a line with a port or address
            // already filled in is not a key.
            this.translations.Replace("Local port: {0}.", "Local port: {0}.");
            this.translations.Replace("Test connection successful.", "Test connection successful.");
            this.translations.Replace("The connection string must be specified.", "The connection string must be specified.");
            this.translations.Replace("The connection string is {0}.", "The connection string is {0}.");
            this.translations.Replace("Incoming connection request from: {0}:{1}.", "Incoming connection request from: {0}:{1}.");
            // With three placeholders, a lookup whose {2} is already replaced by a duration misses
            // and returns the input.
            this.translations.Replace("The {0} successful: {1} results ({2} ms).", "The {0} successful: {1} results ({2} ms).");
            // The \' sequences are C# escapes for a plain apostrophe, so callers pass ordinary
            // text with ordinary apostrophes.
            this.translations.Replace("The query failed: \'{0}\'.", "The query failed: \'{0}\'.");
            this.translations.Replace("User {0} connected from {1}:{2}.", "User {0} connected from {1}:{2}.");
            this.translations.Replace("The DSN \'{0}\' does not exist.", "The DSN \'{0}\' does not exist.");
            this.translations.Replace("{0} remoting server is starting.", "{0} remoting server is starting.");
            this.translations.Replace("The remoting server can\'t write to the log file at \'{0}\'. Error: {1}.", "The remoting server can\'t write to the log file at \'{0}\'. Error: {1}.");
            this.translations.Replace("The data format of the value \'{0}\' is invalid for type \'{1}\'.", "The data format of the value \'{0}\' is invalid for type \'{1}\'.");
            this.translations.Replace("The table \'{0}\' doesn\'t exists.", "The table \'{0}\' doesn\'t exists.");
            // From this entry to the end the values are Japanese, so these are the messages that
            // actually change under the Japanese culture; every other culture still gets the
            // English key back.
            this.translations.Replace("The database \'{0}\' already exists.", "データベース\'{0}\'は既に存在しています。");
            this.translations.Replace("A privilege for the database \'{0}\' already exists.", "データベース\'{0}\'用の特権が既に存在しています。");
            this.translations.Replace("Unknown database \'{0}\'.", "不明なデータベース\'{0}\'。");
            this.translations.Replace("Unknown store procedure \'{0}\'.", "不明なストアドプロシージャ \'{0}\'。");
            this.translations.Replace("The packet \'{0}\' is not supported.", "パケット\'{0}\'はサポートされていません。");
            this.translations.Replace("The command \'{0}\' is not supported.", "コマンド\'{0}\'はサポートされていません。");
            this.translations.Replace("The function \'{0}\' is not supported.", "関数\'{0}\'はサポートされていません。");
            this.translations.Replace("The SQL statement \'{0}\' is not supported.", "SQLステートメント\'{0}\'はサポートされていません。");
            this.translations.Replace("Unrecognized keyword: \'{0}\'.", "未知のキーワード：\'{0}\'");
            this.translations.Replace("The variable \'{0}\' cannot be found.", "変数\'{0}\'が見つかりませんでした。");
            this.translations.Replace("The table \'{0}\' cannot be found.", "テーブル\'{0}\'が見つかりませんでした。");
            // The Japanese value names {1} before {0}, so arguments must stay bound by index
            // rather than by their place in the text; reordering them to follow the Japanese
            // wording would put the table name where the column belongs.
            this.translations.Replace("The column \'{0}\' cannot be found in table \'{1}\'.", "テーブル\'{1}\'に列\'{0}\'が見つかりませんでした。");
            this.translations.Replace("The column \'{0}\' cannot be found in result.", "結果に列\'{0}\'が見つかりませんでした。");
            // Here too {1} comes before {0} in the value. The key must match exactly, including
            // that it has no final period.
            this.translations.Replace("There is an error in the SQL syntax; check the manual that corresponds to your \'{0}\' for the right syntax for SQL \'{1}\'", "SQL構文のエラーです。SQL \'{1}\'の正しい構文について、\'{0}\'の製品マニュアルをご参照ください。");
            this.translations.Replace("The index \'{0}\' is out of range.", "インデックス\'{0}\'は範囲外です。");
            this.translations.Replace("The operation \'{0}\' is denied by server.", "操作\'{0}\'はサーバーから却下されました。");
            // In both key and value, {2} sits directly after the period that follows the host,
            // with no space, so whatever goes into it is joined on without a separator.
            this.translations.Replace("Access denied for user \'{0}\'@\'{1}\'.{2}", "ユーザー\'{0}\'@\'{1}\'.{2}に対して、アクセスが却下されました。");
            this.translations.Replace("Failure executing the SQL statement \'{0}\'.", "SQLステートメント\'{0}\'の実行に失敗しました。");
        }

        /// <summary>
        /// Forwards straight to Translate, so calls through ITranslator and direct calls give the
        /// same result.
        /// </summary>
        string ITranslator.v(string culture, string text) { return Translate(culture, text); }
        public string Translate(string culture, string text)
        {
            var result = text;
            // culture is dereferenced, so a null culture throws NullReferenceException. Only an
            // exact match with Localizer.JapaneseCulture lets the table be consulted.
            bool skip = !culture.Equals(Localizer.JapaneseCulture);
            if (!skip)
            {
                // When Get yields null the input stays as the result. For example, a message with
                // its database name already filled in finds nothing, because the key is the
                // template with {0}.
                var translated = this.translations.Get(text);
                skip = translated == null;
                if (!skip)
                {
                    result = translated;
                }
            }
            string output = result;
            return (output);
        }

        /// <summary>
        /// Hands the key, the arguments and the shared Instance to Localizer.Translate and returns
        /// its result. PacketReader and PacketWriter2 call it with an empty argument array.
        /// </summary>
        public static string Format(string key, params object[] args)
        {
            string text = Localizer.Translate(ErrorMessages5.Instance, key, args);
            return (text);
        }

        /// <summary>
        /// Like Format, but returns the NamedException that Localizer.CreateError builds for the
        /// given name instead of a string; it is left to the caller to throw it.
        /// </summary>
        public static NamedException CreateException(string name, string key, params object[] args)
        {
            NamedException exception = Localizer.CreateError(ErrorMessages5.Instance, name, key, args);
            return (exception);
        }

        /// <summary>
        /// Created by the static initializer, so the whole table is built once for the type and
        /// shared by every static caller.
        /// </summary>
        public static ErrorMessages5 Instance = new ErrorMessages5();
    }
}
