/*
 * Opens and drives one client session to a MySQL-style server over a NetworkConnection. Initialize
 * and ApplyOption store the settings. Connect then configures the network layer (address family,
 * TLS, firewall), opens the socket and runs the handshake. After that it loads server variables
 * and collations into the CharsetMap, settles the character set, reads the packet size limit and
 * optionally selects a database, in that order, because each step reads what an earlier one
 * stored. Close sends a quit packet and releases the CharsetMap. Stored-procedure parameter lists
 * are parsed from SHOW CREATE output and cached per table.
 */
using System;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace SqlFunctions
{
    class ServerConnection
    {
        private IDataConnection connection;
        private CharsetMap charsetMap;
        private NetworkConnection network;
        private int port;
        private bool useSsl;
        private bool zeroDatesToNull;
        private int maxPacketSize;
        private String sslClientCert;
        private String sslClientCertPassword;
        private String sslClientCertSubject;
        private int sslClientCertType;
        private String sslServerCert;
        private int firewallPort;
        private int firewallType;
        private int timeout;
        /// <summary>
        /// Parameter lists already read, searched linearly by GetProcedureParameters; entries are
        /// only ever added in this class.
        /// </summary>
        private TypedList<ProcedureCacheEntry> procedureCache;
        /// <summary>
        /// Value taken from the server greeting; LoadCharsets uses it to look up a charset name
        /// when no characterset option is set.
        /// </summary>
        private int serverCollation;
        private ConnectionLogger logger;
        /// <summary>
        /// Converter passed to every result set this class creates.
        /// </summary>
        private global::Asn1Codec.SqlValueConverter converter;
        private SqlBuilder2 server = new SqlBuilder2();
        private SqlBuilder2 database = new SqlBuilder2();
        private SqlBuilder2 user = new SqlBuilder2();
        private SqlBuilder2 password = new SqlBuilder2();
        private SqlBuilder2 characterSet = new SqlBuilder2();
        private SqlBuilder2 firewallHost = new SqlBuilder2();
        private SqlBuilder2 firewallUser = new SqlBuilder2();
        private SqlBuilder2 firewallPassword = new SqlBuilder2();


        /// <summary>
        /// The owner is always an ApiServerConnectionBase, so the first branch is the one taken; the
        /// else branch would itself cast connection to ApiServerConnectionBase.
        /// </summary>
        public ServerConnection(global::Asn1Codec.ApiServerConnectionBase owner, String serverName, int serverPort, String databaseName, String userName,
                   String userPassword) {
            connection = owner;
            if (connection is global::Asn1Codec.ApiServerConnectionBase) {
                converter = ((global::Asn1Codec.ApiServerConnectionBase) connection).GetSqlDialect();
            } else {
                converter = global::Asn1Codec.SqlValueConverter.Default.Clone();
                converter.SetCulture(((global::Asn1Codec.ApiServerConnectionBase) connection).GetSettings().GetCulture());
            }
            // Initialize creates the logger, network and CharsetMap objects that every later call
            // uses, so it must run before the instance is usable.
            Initialize(serverName, serverPort, databaseName, userName, userPassword);
        }

        /// <summary>
        /// Resets every setting to its default and builds new CharsetMap, logger, network and cache
        /// objects. Calling it again discards options applied earlier and any cached procedure
        /// parameters.
        /// </summary>
        public void Initialize(String serverName, int serverPort, String databaseName, String userName,
                      String userPassword) {
            server.Set(serverName);
            port = serverPort;
            database.Set(databaseName);
            user.Set(userName);
            password.Set(userPassword);
            characterSet.Clear();
            zeroDatesToNull = false;
            // The packet limit starts at the library maximum; InitializeContext replaces it with
            // the server's max_allowed_packet.
            maxPacketSize = (int) ProtocolHelper.MaxPacketSize;
            sslClientCert = null;
            sslClientCertPassword = null;
            // The subject "*" and store type 2 (what ParseCertStoreType returns for null) stay in
            // effect unless options override them.
            sslClientCertSubject = "*";
            sslClientCertType = ParseCertStoreType(null);
            sslServerCert = "";
            useSsl = false;
            firewallHost.Clear();
            firewallUser.Clear();
            firewallPassword.Clear();
            firewallPort = 0;
            firewallType = 0;
            timeout = 30;
            charsetMap = new CharsetMap();
            // This is the base value onto which Connect ORs extra bits before the handshake sends
            // it.
            charsetMap.SetTimeout(763525);
            charsetMap.SetBufferSize(0);
            serverCollation = 0;
            logger = new ConnectionLogger();
            // The network object is built from the server and port known now; Connect passes the
            // current server text and port to it again before opening.
            network = new NetworkConnection(server.GetText(), port);
            procedureCache = new TypedList<ProcedureCacheEntry>();
        }

        internal CharsetMap GetCapabilities() {
            return charsetMap;
        }

        public global::Asn1Codec.SqlValueConverter GetSessionContext() {
            return converter;
        }

        public String GetDatabase() {
            return database.GetText();
        }

        /// <summary>
        /// Option names are matched ignoring case, and an unknown name is ignored without error.
        /// Numeric options fall back to a default when the value does not parse; e.g. port "abc"
        /// gives 3306 and timeout "x" gives 30.
        /// </summary>
        public void ApplyOption(String name, String value) {
            SqlBuilder2 option = new SqlBuilder2();
            option.Set(name);
            if (option.EqualsIgnoreCase("characterset")) {
                characterSet.Set(value);
            } else if (option.EqualsIgnoreCase("ZeroDatesToNull")) {
                zeroDatesToNull = Utilities.ParseBool(value, false);
            } else if (option.EqualsIgnoreCase("SSLClientCert")) {
                sslClientCert = value;
            } else if (option.EqualsIgnoreCase("SSLClientCertPassword")) {
                sslClientCertPassword = value;
            } else if (option.EqualsIgnoreCase("SSLClientCertSubject")) {
                sslClientCertSubject = value;
            } else if (option.EqualsIgnoreCase("SSLClientCertType")) {
                sslClientCertType = ParseCertStoreType(value);
            } else if (option.EqualsIgnoreCase("SSLServerCert")) {
                sslServerCert = value;
            } else if (option.EqualsIgnoreCase("firewallhost")) {
                firewallHost.Set(value);
            } else if (option.EqualsIgnoreCase("firewalluser")) {
                firewallUser.Set(value);
            } else if (option.EqualsIgnoreCase("firewallpassword")) {
                firewallPassword.Set(value);
            } else if (option.EqualsIgnoreCase("firewallport")) {
                firewallPort = ParseInt(value, 0);
            } else if (option.EqualsIgnoreCase("firewalltype")) {
                SqlBuilder2 kind = new SqlBuilder2();
                kind.Set(value);
                // An unrecognised kind such as "http" falls back to 0, the same as "none".
                if (kind.EqualsIgnoreCase("none")) {
                    firewallType = 0;
                } else if (kind.EqualsIgnoreCase("tunnel")) {
                    firewallType = 1;
                } else if (kind.EqualsIgnoreCase("socks4")) {
                    firewallType = 2;
                } else if (kind.EqualsIgnoreCase("socks5")) {
                    firewallType = 3;
                } else {
                    firewallType = 0;
                }
            } else if (option.EqualsIgnoreCase("timeout")) {
                timeout = ParseInt(value, 30);
            } else if (option.EqualsIgnoreCase("logfile")) {
                // Logging starts only after both a logfile and a positive verbosity are set, as
                // ConnectionLogger.IsEnabled requires both.
                logger.SetLogPath(value);
            } else if (option.EqualsIgnoreCase("verbosity")) {
                logger.SetLevel(ParseInt(value, 0));
            } else if (option.EqualsIgnoreCase("maxlogfilesize")) {
                // This value is stored as the logger's format string, which LogChannel.Acquire
                // receives when the channel is first opened.
                logger.SetLogFormat(value);
            } else if (option.EqualsIgnoreCase("user")) {
                user.Set(value);
            } else if (option.EqualsIgnoreCase("password")) {
                password.Set(value);
            } else if (option.EqualsIgnoreCase("database")) {
                database.Set(value);
            } else if (option.EqualsIgnoreCase("port")) {
                port = ParseInt(value, 3306);
            } else if (option.EqualsIgnoreCase("useSSL")) {
                useSsl = Utilities.ParseBool(value, false);
            } else if (option.EqualsIgnoreCase("server")) {
                server.Set(value);
            }
        }

        /// <summary>
        /// All options must be applied before this call. The network layer is configured from the
        /// current fields, and then the socket, handshake, variable, charset and context steps run
        /// in a fixed order, each relying on state stored by the one before it.
        /// </summary>
        public void Connect() {
            bool secure = useSsl;
            // The network object is attached to the CharsetMap only when no connection is attached
            // yet, so a map that already has one keeps it.
            NetworkConnection current = charsetMap.GetConnection();
            if (current == null) {
                charsetMap.SetConnection(network);
            }
            string host = server.GetText();
            // A colon in the server text is taken as an IPv6 address; e.g. "::1" selects IPv6 and
            // "localhost" does not.
            if (host != null &&
                host.IndexOf(":") > -1) {
                network.Lookup("UseIPv6=true");
            } else {
                network.Lookup("UseIPv6=false");
            }
            network.SetRealm(server.GetText());
            network.SetTimeout(port);
            // The logger is handed to the network layer only when it would actually write
            // anything.
            if (logger.IsEnabled()) {
                network.SetMessenger(logger);
            } else {
                network.SetMessenger(null);
            }
            // A zero or negative timeout falls back to 30 seconds.
            network.SetTimeoutSeconds(timeout > 0 ? timeout : 30);
            // A client certificate turns TLS on even when useSSL is false.
            if (secure || !Utilities.IsNullOrEmpty(sslClientCert)) {
                secure = true;
                network.SetMode("EXPLICIT");
                if (!Utilities.IsNullOrEmpty(sslClientCert)) {
                    network.Write(sslClientCertType, sslClientCert, sslClientCertPassword, sslClientCertSubject);
                }
                network.SetHostNameFilter(sslServerCert);
            } else {
                network.SetMode("NONE");
            }
            // Firewall settings are passed on only when a firewall host is set, and the
            // credentials only when a firewall user is also set.
            if (firewallHost.GetLength() > 0) {
                network.WriteString(firewallHost.GetText());
                network.WriteNumber(firewallPort);
                network.WriteInt(firewallType);
                if (firewallUser.GetLength() > 0) {
                    network.WriteText(firewallUser.GetText());
                    network.WriteLine(firewallPassword.GetText());
                }
            }
            // The CharsetMap value is read by PerformHandshake for the TLS request and the login
            // packet, so these bits must be set first: one when TLS is used, another when a
            // database is named.
            if (secure) {
                int value = charsetMap.GetTimeout();
                charsetMap.SetTimeout(value | 0x800);
            }
            if (database.GetLength() > 0) {
                int value = charsetMap.GetTimeout();
                charsetMap.SetTimeout(value | 8);
            }
            // The steps after the handshake send queries through the CharsetMap, so they can run
            // only once the handshake has succeeded.
            OpenSocket();
            PerformHandshake(secure);
            LoadVariables();
            LoadCharsets();
            InitializeContext();
            // The database is selected last, after the charset is settled, and only when a name is
            // set.
            if (database.GetLength() > 0) {
                UseDatabase(database.GetText());
            }
        }

        /// <summary>
        /// Sends a quit packet if a connection is active, turns keep-alive off, then resets and
        /// releases the CharsetMap. A second call returns early because the map is then null. A
        /// failure while sending is logged and does not stop the cleanup.
        /// </summary>
        public void Close() {
            logger.Log(2, "MySqlClientConnection", "Close");
            if (charsetMap == null) {
                return;
            }
            NetworkConnection active = charsetMap.GetConnection();
            if (active != null) {
                try {
                    PacketWriter2 writer = new PacketWriter2();
                    PacketHelpers.WriteQuitCommand(writer);
                    // The quit command goes out with sequence number 0 and without forcing a
                    // flush.
                    SendPacket(active, writer, (byte) 0, false);
                } catch (Exception ex) {
                    logger.Log(0, "Error", ServerError.GetExceptionMessage(ex));
                }
                active.SetKeepAlive(false);
            }
            charsetMap.Reset();
            charsetMap = null;
        }

        /// <summary>
        /// Builds a packet with its header from the writer's content and the given sequence number,
        /// then sends it, passing the flush flag straight through.
        /// </summary>
        private static void SendPacket(NetworkConnection target, PacketWriter2 writer, byte sequence, bool flush) {
            byte[] packet = writer.BuildHeaderedPacket(sequence);
            target.Send(packet, flush);
        }

        /// <summary>
        /// Runs "SHOW CREATE " plus the kind and the backtick-quoted full table name, then parses
        /// the definition from the third column of the first row.
        /// </summary>
        private void LoadProcedureParameters(SqlTable table, String kind, TypedList<ProcedureParameter> parameters) {
            SqlBuilder2 query = new SqlBuilder2();
            query.Set("SHOW CREATE ");
            query.Append(kind);
            query.Append(" ");
            query.Append(table.GetFullName('`'));

            // The list is cleared before the query, so it never mixes old entries with the new
            // definition.
            parameters.Clear();
            PreparedStatement statement = new PreparedStatement();
            statement.Initialize(charsetMap, query.GetText(), GetActiveLogger());
            MySqlResultSet result = new MySqlResultSet(null, converter);
            result.SetConvertDates(zeroDatesToNull);
            statement.Execute(result);
            // Both a missing row and a row with an empty definition are reported as an unknown
            // procedure.
            if (result.Next()) {
                String definition =
                    (String) result.GetValue(2, 16);
                if (Utilities.IsNullOrEmpty(definition)) {
                    throw ErrorMessages5.CreateException("CallSP",
                                "Unknown store procedure '{0}'.",
                                new object[] { table.GetFullName() });
                }
                ParseProcedureDefinition(definition, parameters);
            } else {
                throw ErrorMessages5.CreateException("CallSP",
                            "Unknown store procedure '{0}'.",
                            new object[] { table.GetFullName() });
            }
        }

        /// <summary>
        /// Returns the list of the first cached entry whose catalog and name match, ignoring case.
        /// Otherwise it loads the parameters, caches them and returns the cached list. The kind is
        /// not part of the match, so a procedure and a function with the same name share one entry.
        /// If loading throws, nothing is added to the cache.
        /// </summary>
        public TypedList<ProcedureParameter> GetProcedureParameters(SqlTable table, string kind) {
            for (int index = 0; index < procedureCache.GetCount(); index++) {
                ProcedureCacheEntry entry = procedureCache.PeekAt(index);
                if (entry.Matches(table)) {
                    return entry.GetParameters();
                }
            }

            TypedList<ProcedureParameter> parameters = new TypedList<ProcedureParameter>();
            ProcedureCacheEntry created = new ProcedureCacheEntry();
            LoadProcedureParameters(table, kind, parameters);
            created.SetParameters(table, parameters);
            procedureCache.Add(created);
            // The entry copied the references into its own list, so the caller receives the cached
            // list rather than the local one.
            return procedureCache.PeekAt(procedureCache.GetCount() - 1).GetParameters();
        }

        public bool GetZeroDatesToNull() {
            return zeroDatesToNull;
        }

        internal ConnectionLogger GetLogger() {
            // Returns null while logging is off, so callers can skip logging with a null check.
            if (logger.IsEnabled()) {
                return logger;
            }
            return null;
        }

        /// <summary>
        /// Turns keep-alive on and waits for the server's first response, which PerformHandshake
        /// then reads as the greeting.
        /// </summary>
        private void OpenSocket() {
            network.SetKeepAlive(true);
            network.ReceiveResponse();
        }

        /// <summary>
        /// Reads the greeting, sends a TLS request if wanted, sends the login packet, answers at
        /// most one authentication switch request and then expects an OK status. Sequence numbers
        /// start at 1 for the client's first packet and advance for each packet sent, and also for
        /// the received switch request.
        /// </summary>
        private void PerformHandshake(bool secure) {
            logger.Log(2, "Connection", "Handshake");
            logger.Log(3, "Handshake", "Start");

            try {
                byte sequence = 1;
                PacketQueue initialQueue = network.GetResponseQueue();
                byte[] greeting = initialQueue.Read(false);
                int greetingLength = greeting.Length;
                logger.Log(3, "Handshake",
                    "Initial handshake packet is received.");

                // A greeting whose fifth byte is 255 is an error packet; the first four bytes are
                // the packet header.
                if (greeting.Length > 5) {
                    byte marker = greeting[4];
                    if (marker == 255) {
                        ColumnDescriptor greetingError =
                            ProtocolHelper.ReadErrorPacket(new ByteArrayReader(greeting), charsetMap.GetBufferSize(),
                                  CharsetInfo.Latin1Encoding);
                        logger.Log(3, "Handshake", greetingError.GetColumnName());
                        throw ErrorMessages5.CreateException("Handshake", greetingError.GetColumnName(), new object[0]);
                    }
                }

                PayloadPacket handshake = new PayloadPacket();
                PacketHelpers.ReadHandshake(greeting, greetingLength, handshake);
                // Two values from the parsed greeting are kept: one in the CharsetMap, and one as
                // serverCollation for LoadCharsets.
                charsetMap.SetBufferSize(handshake.GetStartIndex());
                serverCollation = handshake.GetEndIndex();
                // With TLS, the request packet is sent and the network layer is switched before
                // the login packet, which carries the password, is built and sent.
                if (secure) {
                    PacketWriter2 sslRequest = new PacketWriter2();
                    PacketHelpers.WriteSslRequest(charsetMap.GetTimeout(), maxPacketSize, sslRequest);
                    logger.Log(3, "Handshake",
                        "SSL request packet is sending.");
                    SendPacket(network, sslRequest, sequence++, false);
                    logger.Log(3, "Handshake", "Switching SSL mode.");
                    network.Close();
                    logger.Log(3, "Handshake", "SSL Mode ready.");
                }
                PacketWriter2 login = new PacketWriter2();
                // This scramble is used for the login and is reused if the server later asks for
                // mysql_old_password.
                byte[] scramble = handshake.GetPayload();
                int scrambleLength = scramble.Length;
                PacketHelpers.WriteLoginRequest(handshake.GetText(), scramble, scrambleLength, charsetMap.GetBufferSize(),
                       charsetMap.GetTimeout(), maxPacketSize, user.GetText(), password.GetText(), database.GetText(),
                       login);
                logger.Log(3, "Handshake",
                    "Handshake response packet is sending.");
                SendPacket(network, login, sequence++, true);

                PacketQueue responseQueue = network.GetResponseQueue();
                byte[] response = responseQueue.Read(true);
                int responseLength = response.Length;
                int status = PacketHelpers.ReadMarkerByte(response, responseLength);
                // A status of 254 is handled as an authentication switch. After the 4-byte header
                // and the marker byte the reply holds a plugin name and, for the native plugin, 20
                // bytes of new scramble data. The increment accounts for the received packet.
                if (status == 254) {
                    sequence++;
                    ByteArrayReader reader = new ByteArrayReader(response);
                    reader.Skip(3);
                    reader.Skip(1);
                    reader.Skip(1);

                    String pluginName;
                    pluginName = ProtocolHelper.ReadNullTerminatedString(reader, CharsetInfo.Latin1Encoding, 1);
                    // Only these two plugin names are handled; any other name ends the handshake
                    // with an error.
                    if (Utilities.EqualsIgnoreCase2("mysql_old_password", pluginName)) {
                        sequence =
                            this.SendOldPassword(password.GetText(), scramble,
                                   sequence);
                    } else if (Utilities.EqualsIgnoreCase2("mysql_native_password",
                                     pluginName)) {
                        sequence =
                            this.SendNativePassword(password.GetText(),
                                   reader.ReadBytes(20), sequence);
                    } else {
                        logger.Log(0, "Error",
                            "Unsupported authentication plugin name: " +
                            pluginName);
                        throw ErrorMessages5.CreateException("Handshake",
                                    "Invalid authentication switch request packet", new object[0]);
                    }

                    // The reply to the password replaces the first response.
                    response = network.GetResponseQueue().Read(true);
                    // The status is recomputed from the new reply, so the checks below apply to
                    // it.
                    status = PacketHelpers.ReadMarkerByte(response, response.Length);
                }
                // Any status other than 0 fails. A status of 255 is decoded as an error packet and
                // reported as "[field] message"; anything else is reported as an unexpected
                // packet.
                if (status != 0) {
                    String message;
                    if (status == 255) {
                        ColumnDescriptor loginError =
                            ProtocolHelper.ReadErrorPacket(new ByteArrayReader(response), charsetMap.GetBufferSize(),
                                  CharsetInfo.Latin1Encoding);
                        message = loginError.GetColumnName();
                        logger.Log(0, "Error", message);
                        throw new NamedException("Handshake", "[" +
                                                  loginError.GetTableName() +
                                                  "] " + message);
                    }
                    message = "Response: Unexpected packet from server.";
                    logger.Log(0, "Error", message);
                    throw ErrorMessages5.CreateException("Handshake",
                                "Invalid response packet from server.", new object[0]);
                }
                logger.Log(3, "Handshake", "Handshake OK.");
            } catch (Exception ex) {
                throw new NamedException("Handshake",
                             ServerError.GetExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Requires exactly 20 bytes of scramble data. It sends the scrambled password as one
        /// packet and returns the next sequence number; e.g. called with 3, it sends packet 3 and
        /// returns 4.
        /// </summary>
        private byte SendNativePassword(String secret, byte[] authData, byte sequence) {
            if (authData.Length != 20) {
                logger.LogWithCode(0, "Error",
                    "The authPluginData length should be 20, but found: ",
                    authData.Length);
                throw ErrorMessages5.CreateException("native_password_authentication",
                            "Invalid authentication switch request packet", new object[0]);
            }
            PacketWriter2 writer = new PacketWriter2();
            writer.WriteBytes(PacketHelpers.ScramblePassword(authData, secret));
            SendPacket(network, writer, sequence++, true);
            return sequence;
        }

        /// <summary>
        /// Requires exactly 8 bytes, which are read as ASCII text to form the seed. The scrambled
        /// string is sent as one packet, and the next sequence number is returned. The bytes passed
        /// in are the scramble from the original greeting, not data from the switch request.
        /// </summary>
        private byte SendOldPassword(String secret, byte[] authData, byte sequence) {
            if (authData.Length != 8) {
                logger.LogWithCode(0, "Error",
                    "The authPluginData length should be 8, but found: ",
                    authData.Length);
                throw ErrorMessages5.CreateException("old_password_authentication",
                            "Invalid authentication switch request packet", new object[0]);
            }
            PacketWriter2 writer = new PacketWriter2();
            String seed = Utilities.BytesToEncodedString(authData, 0, 8, "US-ASCII");
            writer.WriteString(this.ScrambleOldPassword(secret, seed), null);
            SendPacket(network, writer, sequence++, true);
            return sequence;
        }

        /// <summary>
        /// A null or empty secret is returned unchanged. Otherwise the seed and the secret are each
        /// hashed into two values, combined by XOR and run through a generator that yields one
        /// character per seed character, in the range 64 to 94. Every character is then XORed with
        /// one more generated value from 0 to 30.
        /// </summary>
        private String ScrambleOldPassword(String secret, string seed) {
            if (!Utilities.IsNullOrEmpty(secret)) {
                long[] seedHash =
                    this.HashOldPassword(Utilities.GetUtf8Bytes(seed));
                long[] secretHash;
                try {
                    secretHash =
                        this.HashOldPassword(Utilities.GetEncodedBytes(
                            Regex.Replace(secret, "\\s", ""), "UTF-8"));
                } catch (Exception) {
                    secretHash = new long[0];
                }
                long modulus = 1073741823L;
                long seed1 =
                    (seedHash[0] ^ secretHash[0]) % modulus;
                long seed2 =
                    (seedHash[1] ^ secretHash[1]) % modulus;

                char[] scrambled = new char[seed.Length];
                for (int index = 0; index < seed.Length; index++) {
                    seed1 = (seed1 * 3L + seed2) % modulus;
                    seed2 = (seed1 + seed2 + 33L) % modulus;
                    double ratio = seed1 / (double) modulus;
                    byte code = (byte) (int) Math.Floor(ratio * 31.0D +
                                                     64.0D);
                    scrambled[index] = (char) code;
                }

                seed1 = (seed1 * 3L + seed2) % modulus;
                double extraRatio = seed1 / (double) modulus;
                byte extra = (byte) (int) Math.Floor(extraRatio * 31.0D);
                for (int position = 0; position < seed.Length; position++) {
                    scrambled[position] =
                        (char) (scrambled[position] ^ extra);
                }

                return new string(scrambled);
            }
            return secret;
        }

        /// <summary>
        /// Folds each byte into two running values and an adder, then masks both results to their
        /// low 31 bits so each is non-negative. An empty array returns the two masked starting
        /// values.
        /// </summary>
        private long[] HashOldPassword(byte[] data) {
            long nr = 1345345333L;
            long nr2 = 305419889L;
            long add = 7L;
            int count = data.Length;
            for (int index = 0; index < count; index++) {
                byte current = data[index];
                long value = 0xFF & current;
                nr ^=
                    ((nr & 0x3F) + add) * value + (nr << 8);
                nr2 += nr2 << 8 ^ nr;
                add += value;
            }

            long[] result = new long[2];
            result[0] = (nr & 0x7FFFFFFF);
            result[1] = (nr2 & 0x7FFFFFFF);
            return result;
        }

        /// <summary>
        /// Stores each SHOW VARIABLES row as a name and value pair in the CharsetMap, where
        /// LoadCharsets and InitializeContext look them up by name. Rows with a null name or value
        /// are skipped.
        /// </summary>
        private void LoadVariables() {
            logger.Log(2, "Connection", "Loading variables.");
            MySqlResultSet result = new MySqlResultSet(null, converter);
            PreparedStatement statement = new PreparedStatement();
            statement.Initialize(charsetMap, "SHOW VARIABLES", logger);
            statement.Execute(result);
            while (result.Next()) {
                string name =
                    (string) result.GetValue(0, 16);
                string value =
                    (string) result.GetValue(1, 16);
                if (name != null && value != null) {
                    charsetMap.AddCharsetNameEntry(name, value);
                }
            }
        }

        /// <summary>
        /// Records each collation id and name, then chooses the session charset: the configured
        /// one, or else the one for the greeting's collation. SET NAMES is issued only when that
        /// choice differs from what the server reported, and character_set_results is always set to
        /// NULL afterwards.
        /// </summary>
        private void LoadCharsets() {
            logger.Log(2, "Connection", "Loading charset.");
            MySqlResultSet result = new MySqlResultSet(null, converter);
            PreparedStatement statement = new PreparedStatement();
            statement.Initialize(charsetMap, "SHOW COLLATION", logger);
            statement.Execute(result);
            while (result.Next()) {
                object collationId =
                    result.GetValue(2, 11);
                string collationName =
                    (string) result.GetValue(1, 16);
                // MariaDB lists collations that belong to no single charset with a NULL id and
                // charset; those rows are skipped like rows without a name.
                if (collationName != null && collationId != null) {
                    charsetMap.AddCollation((int) collationId, collationName);
                }
            }

            SqlBuilder2 charset = new SqlBuilder2();
            charset.Set(characterSet.GetText());
            // An empty characterset option falls back to the charset name of serverCollation.
            if (charset.GetLength() == 0) {
                charset.Set(charsetMap.GetCharsetNameByCollationId(serverCollation));
            }
            string clientCharset = charsetMap.MapCharsetName("character_set_client");
            string connectionCharset = charsetMap.MapCharsetName("character_set_connection");
            string systemCharset = charsetMap.MapCharsetName("character_set_system");

            // SET NAMES is skipped when the server already reports a matching client and
            // connection charset, and a missing variable counts as a match. E.g. if the chosen
            // charset is utf8 and both variables report utf8, nothing is sent; if either reports
            // latin1, the statement runs.
            if (charset.GetLength() > 0 && !((clientCharset == null ||
                                             charset.Matches(clientCharset)) &&
                                            (connectionCharset == null ||
                                             charset.Matches(connectionCharset)))) {
                PreparedStatement namesStatement = new PreparedStatement();
                SqlBuilder2 namesQuery = new SqlBuilder2();
                namesQuery.Set("SET NAMES ");
                namesQuery.Append(QuoteLiteral(charset.GetText()));
                namesStatement.Initialize(charsetMap, namesQuery.GetText(), logger);
                namesStatement.ExecuteCore(null, false);
            }
            PreparedStatement resultsStatement = new PreparedStatement();

            SqlBuilder2 resultsQuery = new SqlBuilder2();
            resultsQuery.Set("SET character_set_results=NULL");
            resultsStatement.Initialize(charsetMap, resultsQuery.GetText(), logger);
            resultsStatement.ExecuteCore(null, false);
            // The chosen charset, possibly empty, is recorded as the client charset, and the
            // server's character_set_system as the result charset.
            charsetMap.SetClientCharset(charset.GetText());

            charsetMap.SetResultCharset(systemCharset);
        }

        /// <summary>
        /// Wraps text in single quotes after doubling backslashes and single quotes, and null
        /// becomes ''. E.g. it's becomes 'it''s'.
        /// </summary>
        private static string QuoteLiteral(string text) {
            return "'" + (text ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Replaces the packet limit with max_allowed_packet from the loaded variables. A missing
        /// or non-numeric value, or one beyond int range, keeps the library maximum.
        /// </summary>
        private void InitializeContext() {
            logger.Log(2, "Connection", "Initializing context.");
            maxPacketSize =
                ParseInt(charsetMap.MapCharsetName("max_allowed_packet"),
                  (int) ProtocolHelper.MaxPacketSize);
        }

        /// <summary>
        /// Quotes the name as an identifier, sends USE and records the quoted name in the
        /// CharsetMap. An empty name sends nothing.
        /// </summary>
        private void UseDatabase(string name) {
            PreparedStatement statement = new PreparedStatement();
            SqlBuilder2 query = new SqlBuilder2();
            SqlBuilder2 quoted = new SqlBuilder2();
            quoted.Set(name);
            if (quoted.GetLength() > 0) {
                PacketHelpers.QuoteIdentifier(quoted);
                query.Set("USE ");
                query.Append(quoted.GetText());
                statement.Initialize(charsetMap, query.GetText(), logger);
                statement.ExecuteCore(null, false);
                charsetMap.SetCharsetName(quoted.GetText());
            }
        }

        /// <summary>
        /// Any parse failure, including null text, overflow or trailing letters, yields the
        /// default; e.g. "42" gives 42 and "4x" gives the default.
        /// </summary>
        private int ParseInt(string text, int defaultValue) {
            try {
                return int.Parse(text);
            } catch (Exception) {
            }
            return defaultValue;
        }

        private ConnectionLogger GetActiveLogger() {
            if (logger.IsEnabled()) {
                return logger;
            }
            return null;
        }

        /// <summary>
        /// Tokenizer errors are wrapped as CallSP exceptions, so parsing a procedure definition
        /// reports a single kind of error.
        /// </summary>
        private SqlToken NextToken(SqlTokenizer tokenizer) {
            try {
                return tokenizer.NextToken();
            } catch (Exception ex) {
                throw new NamedException("CallSP",
                             ServerError.GetExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Scans for the PROCEDURE or FUNCTION keyword, then for the opening parenthesis. It then
        /// reads each parameter as an optional direction, a name, a type, an optional parenthesised
        /// size list and an optional UNSIGNED, until a closing parenthesis ends the list.
        /// </summary>
        private void ParseProcedureDefinition(String definition, TypedList<ProcedureParameter> parameters) {
            SqlTokenizer tokenizer = new SqlTokenizer(definition);

            bool found = false;
            while (!tokenizer.EOF()) {
                SqlToken token = NextToken(tokenizer);
                if (token.Equals("PROCEDURE") || token.Equals("FUNCTION")) {
                    found = true;
                    break;
                }
            }

            if (!found) {
                throw ErrorMessages5.CreateException("CallSP",
                            "No 'PROCEDURE' or 'FUNCTION' defines.", new object[0]);
            }

            found = false;
            while (!tokenizer.EOF()) {
                SqlToken token = NextToken(tokenizer);
                if (token.Equals("(")) {
                    found = true;
                    break;
                }
            }

            // Without an opening parenthesis there is no parameter list, and the list stays empty.
            if (!found) {
                return;
            }

            while (!tokenizer.EOF()) {
                SqlBuilder2 direction = new SqlBuilder2();
                SqlBuilder2 name = new SqlBuilder2();
                SqlBuilder2 type = new SqlBuilder2();
                SqlToken token =
                    NextToken(tokenizer);

                // A parameter without an explicit direction is taken as IN. A ")" in this position
                // ends a list with no parameters, as in "PROCEDURE p()".
                if (token.Equals("IN") || token.Equals("OUT") || token.Equals("INOUT")) {
                    direction.Set(token.Value);
                    token = NextToken(tokenizer);
                } else {
                    if (token.Equals(")")) {
                        break;
                    }
                    direction.Set("IN");
                }

                name.Set(token.Value);

                token = NextToken(tokenizer);
                type.Set(token.Value);
                // The token after the type decides what follows: "(" opens a size list, UNSIGNED
                // sets the flag, and ")" ends the list.
                token = NextToken(tokenizer);

                string size = null;
                string precision = null;
                string scale = null;
                // For DECIMAL(10,2) the token 10 becomes both size and precision, the comma is
                // skipped and 2 becomes scale. For VARCHAR(50) only size and precision are set.
                // For other types, such as INT(11), the tokens are read but not kept.
                if (token.Equals("(")) {
                    int position = -1;
                    while (!tokenizer.EOF()) {
                        position++;
                        token = NextToken(tokenizer);

                        if (position == 0) {
                            if (type.EqualsIgnoreCase(
                                "VARCHAR") ||
                                type.EqualsIgnoreCase(
                                    "DECIMAL")) {
                                size = token.Value;
                                precision = size;
                            }
                        } else if (position == 1) {
                            if (token.Equals(","))
                            {
                                token =
                                    NextToken(
                                        tokenizer);
                            }
                            if (type.EqualsIgnoreCase("DECIMAL") && !token.Equals(")")) {
                                scale =
                                    token.Value;
                            }
                        }

                        if (token.Equals(")")) {
                            break;
                        }
                    }

                    // Reads the token after the closing parenthesis, so the UNSIGNED and
                    // end-of-list checks below see it.
                    token =
                        NextToken(tokenizer);
                }

                bool isUnsigned = false;
                if (token.Equals("UNSIGNED")) {
                    isUnsigned = true;
                    token = NextToken(tokenizer);
                }

                ProcedureParameter parameter =
                    new ProcedureParameter(name.GetText(), ProcedureParameter.ParseDirection(direction.GetText()),
                            type.GetText(), isUnsigned, size, precision, scale);
                parameters.Add(parameter);
                // A ")" after a parameter ends the list. Otherwise the loop starts again with the
                // token after this one, which after a "," is the next parameter's first token.
                if (token.Equals(")"))
                    break;
            }
        }

        /// <summary>
        /// Maps a store type name, ignoring case, to its numeric code. Null or an unknown name
        /// gives 2, the same code as PFXFILE.
        /// </summary>
        private static int ParseCertStoreType(string value) {
            if (value != null) {
                if (StringUtil.EqualsIgnoreCase(value, "USER"))
                    return 0;
                if (StringUtil.EqualsIgnoreCase(value, "MACHINE"))
                    return 1;
                if (StringUtil.EqualsIgnoreCase(value, "PFXFILE"))
                    return 2;
                if (StringUtil.EqualsIgnoreCase(value, "PFXBLOB"))
                    return 3;
                if (StringUtil.EqualsIgnoreCase(value, "JKSFILE"))
                    return 4;
                if (StringUtil.EqualsIgnoreCase(value, "JKSBLOB"))
                    return 5;
                if (StringUtil.EqualsIgnoreCase(value, "PEMKEY_FILE"))
                    return 6;
                if (StringUtil.EqualsIgnoreCase(value, "PEMKEY_BLOB"))
                    return 7;
                if (StringUtil.EqualsIgnoreCase(value, "PUBLIC_KEY_FILE"))
                    return 8;
                if (StringUtil.EqualsIgnoreCase(value, "PUBLIC_KEY_BLOB"))
                    return 9;
                if (StringUtil.EqualsIgnoreCase(value, "SSHPUBLIC_KEY_FILE"))
                    return 13;
                if (StringUtil.EqualsIgnoreCase(value, "SSHPUBLIC_KEY_BLOB"))
                    return 10;
                if (StringUtil.EqualsIgnoreCase(value, "P7BFILE"))
                    return 11;
            }
            return 2;
        }

        private static Object syncRoot = new Object();
    }
}
