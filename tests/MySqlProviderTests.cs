using System;
using System.Collections.Generic;
using System.Data.CData.MySQL;
using System.Net.Sockets;
using System.Text;
using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// Part 006 (SqlFunctions): the MySQL provider's wire protocol against the local MariaDB
  /// (127.0.0.1:3306, database melmetro_test, user melmetro / melmetro-pw with mysql_native_password).
  /// The provider's connection (MySQLConnection, on 002's EvdeFen.ADO and statement/cache classes)
  /// refuses to open without a licence, so these tests drive the classes under it: MySQLCommand's
  /// parameters, the provider's messenger (NetworkConnection over ServerSession and the TCP client), the socket
  /// channel (SocketChannel) and the protocol classes (PacketHelpers, ProtocolHelper, the packet
  /// readers and writers) as ServerConnection, PreparedStatement and MySqlResultSet call them; and
  /// the cache connection's SQL dialects for MySQL (against the same server), SQL Server and Oracle.
  /// </summary>
  public class MySqlProviderTests
  {
    private const string Host = "127.0.0.1";
    private const int Port = 3306;
    private const string Database = "melmetro_test";
    private const string User = "melmetro";
    private const string Password = "melmetro-pw";

    // ServerConnection's client flags (763525) with 8 added because a database is named.
    private const int ClientFlags = 763525 | 8;

    /// <summary>
    /// The channel's events as the socket client receives them; Wait blocks on the shared lock as
    /// the client's wait loop does, and delivers queued events with Reset.
    /// </summary>
    private sealed class Channel : SocketChannel
    {
      public readonly object Lock;
      public bool Connected;
      public AuthException ConnectError;
      public bool Closed;
      public AuthException CloseError;
      public readonly List<byte[]> Pieces = new List<byte[]>();
      public readonly List<bool> Lines = new List<bool>();

      public Channel(object syncRoot) : base(null, null, syncRoot)
      {
        Lock = syncRoot;
      }

      public override void OnFault(AuthException error) { ConnectError = error; Connected = error == null; }
      public override void OnCancel(AuthException error) { Closed = true; CloseError = error; }
      public override void OnData(byte[] data, bool last) { Pieces.Add(data); Lines.Add(last); }
      public override void OnClose(AuthException error) { CloseError = error; }
      public override void OnConnected() { }
      public override void OnDisconnected() { }
      public override void OnFrame(int code, byte[] data) { }

      public void Wait(Func<bool> done)
      {
        DateTime deadline = DateTime.UtcNow.AddSeconds(10);
        lock (Lock)
        {
          while (!done())
          {
            if (DateTime.UtcNow > deadline)
              throw new TimeoutException("The channel did not deliver in time.");
            System.Threading.Monitor.Wait(Lock, 20);
            Reset();
          }
        }
      }

      public static Channel Connect(string host, int port)
      {
        Channel channel = new Channel(new object());
        channel.SetTitle(host);
        channel.SetOrdinal(port);
        channel.SetModes(true, true);
        channel.Wait(() => channel.Connected || channel.ConnectError != null);
        return channel;
      }
    }

    /// <summary>One open session: the channel, the server's capabilities and the greeting.</summary>
    private sealed class Session : IDisposable
    {
      public Channel Channel;
      public PayloadPacket Handshake = new PayloadPacket();
      public int Capabilities;
      private readonly List<byte> received = new List<byte>();
      private int taken;

      public void Dispose()
      {
        try
        {
          PacketWriter2 quit = new PacketWriter2();
          PacketHelpers.WriteQuitCommand(quit);
          Send(quit.BuildHeaderedPacket(0));
        }
        catch (Exception)
        {
        }
        Channel.SetModes(false, false);
      }

      public void Send(byte[] packet)
      {
        Channel.WriteBuffer(packet, 0, packet.Length);
      }

      /// <summary>One packet with its 4-byte header, as the response queue hands it over.</summary>
      public byte[] Read()
      {
        byte[] header = Take(4);
        int length = header[0] | header[1] << 8 | header[2] << 16;
        byte[] packet = new byte[4 + length];
        Array.Copy(header, packet, 4);
        Array.Copy(Take(length), 0, packet, 4, length);
        return packet;
      }

      private byte[] Take(int count)
      {
        Channel.Wait(() =>
        {
          for (; taken < Channel.Pieces.Count; taken++)
            received.AddRange(Channel.Pieces[taken]);
          if (received.Count < count && Channel.Closed)
            throw new InvalidOperationException("The server closed the connection.");
          return received.Count >= count;
        });
        byte[] data = received.GetRange(0, count).ToArray();
        received.RemoveRange(0, count);
        return data;
      }
    }

    private static Session Open(string password, out byte[] loginResponse)
    {
      Session session = new Session();
      session.Channel = Channel.Connect(Host, Port);
      Assert.Null(session.Channel.ConnectError);
      byte[] greeting = session.Read();
      PacketHelpers.ReadHandshake(greeting, greeting.Length, session.Handshake);
      session.Capabilities = session.Handshake.GetStartIndex();

      PacketWriter2 login = new PacketWriter2();
      byte[] scramble = session.Handshake.GetPayload();
      PacketHelpers.WriteLoginRequest(session.Handshake.GetText(), scramble, scramble.Length, session.Capabilities,
        ClientFlags, (int)ProtocolHelper.MaxPacketSize, User, password, Database, login);
      session.Send(login.BuildHeaderedPacket(1));
      loginResponse = session.Read();
      return session;
    }

    private static Session Open()
    {
      byte[] response;
      Session session = Open(Password, out response);
      Assert.Equal(0, PacketHelpers.ReadMarkerByte(response, response.Length));
      return session;
    }

    /// <summary>The provider's MySQL data access, connected to the local MariaDB.</summary>
    private static MySqlDataAccess ConnectDataAccess()
    {
      var connection = new Asn1Codec.PooledConnection("MySQL");
      connection.SetConnectionProperty("server", Host);
      connection.SetConnectionProperty("port", Port.ToString());
      connection.SetConnectionProperty("database", Database);
      connection.SetConnectionProperty("user", User);
      connection.SetConnectionProperty("password", Password);
      var access = new MySqlDataAccess();
      access.SetConnection(connection);
      access.Connect();
      return access;
    }

    /// <summary>COM_QUERY of a statement without a result set; returns its OK packet.</summary>
    private static ResultSetInfo Execute(Session session, string sql)
    {
      PacketWriter2 query = new PacketWriter2();
      PacketHelpers.WriteQuery(sql, null, query);
      session.Send(query.BuildHeaderedPacket(0));
      byte[] response = session.Read();
      int status = PacketHelpers.ReadMarkerByte(response, response.Length);
      if (status == 255)
        throw new InvalidOperationException(ProtocolHelper.ReadErrorPacket(new ByteArrayReader(response), session.Capabilities, Encoding.UTF8).GetColumnName());
      return ProtocolHelper.ReadOkPacket(new ByteArrayReader(response), session.Capabilities, Encoding.UTF8);
    }

    /// <summary>Reads column definitions up to the EOF packet that ends them.</summary>
    private static List<ColumnMetadata> ReadColumns(Session session, int count)
    {
      List<ColumnMetadata> columns = new List<ColumnMetadata>();
      for (int i = 0; i < count; i++)
        columns.Add(ProtocolHelper.ReadColumnDefinition(new ByteArrayReader(session.Read()), Encoding.UTF8, false));
      Assert.Equal(254, PacketHelpers.ReadMarkerByte(session.Read(), 0));
      return columns;
    }

    /// <summary>COM_QUERY of a SELECT in the text protocol; each row's values as strings.</summary>
    private static List<string[]> Query(Session session, string sql, out List<ColumnMetadata> columns)
    {
      PacketWriter2 query = new PacketWriter2();
      PacketHelpers.WriteQuery(sql, null, query);
      session.Send(query.BuildHeaderedPacket(0));
      byte[] header = session.Read();
      int count = PacketHelpers.ReadLengthEncodedInt(header, header.Length);
      columns = ReadColumns(session, count);
      List<string[]> rows = new List<string[]>();
      ParameterBuffer buffer = new ParameterBuffer();
      buffer.Allocate(count);
      while (true)
      {
        byte[] row = session.Read();
        if (PacketHelpers.ReadMarkerByte(row, row.Length) == 254 && row.Length < 13)
          break;
        ProtocolHelper.SetColumnOffsets(buffer, row, count);
        string[] values = new string[count];
        for (int i = 0; i < count; i++)
        {
          ColumnBuffer column = buffer.Parameters[i];
          values[i] = column.dataLength < 0 ? null : Encoding.UTF8.GetString(row, column.dataOffset, column.dataLength);
        }
        rows.Add(values);
      }
      return rows;
    }

    /// <summary>COM_STMT_PREPARE; returns the statement id, parameter and column counts.</summary>
    private static StatusPacket Prepare(Session session, string sql)
    {
      PacketWriter writer = new PacketWriter();
      ProtocolHelper.WriteStatementPrepare(writer, sql, Encoding.UTF8);
      session.Send(ProtocolHelper.BuildPacket(writer.ToArray(), 0));
      byte[] response = session.Read();
      Assert.Equal(0, ProtocolHelper.ReadPacketStatus(response));
      StatusPacket prepared = ProtocolHelper.ReadHandshake(new ByteArrayReader(response));
      // The parameter count comes back as the server status and the column count as the warnings.
      if (prepared.GetServerStatus() > 0)
        ReadColumns(session, prepared.GetServerStatus());
      if (prepared.GetWarnings() > 0)
        ReadColumns(session, prepared.GetWarnings());
      return prepared;
    }

    /// <summary>COM_STMT_EXECUTE of a prepared statement with the engine's parameters.</summary>
    private static byte[] ExecutePrepared(Session session, StatusPacket prepared, params object[] values)
    {
      QueryParameterCollection parameters = new QueryParameterCollection();
      for (int i = 0; i < values.Length; i++)
        parameters.Add(new QueryParameter("p" + i, values[i]));
      PacketWriter execute = new PacketWriter();
      ProtocolHelper.WriteStatementExecute(execute, prepared.GetAffectedRows(), parameters, Encoding.UTF8);
      session.Send(ProtocolHelper.BuildPacket(execute.ToArray(), 0));
      return session.Read();
    }

    private static void CreateTable(Session session, string table)
    {
      Execute(session, "DROP TABLE IF EXISTS " + table);
      Execute(session, "CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(40))");
      Execute(session, "INSERT INTO " + table + " VALUES (1, 'alpha'), (2, 'beta'), (3, 'gamma')");
    }

    [Fact]
    public void ConnectionStringGivesTheServerSettings()
    {
      MySQLConnectionStringBuilder settings = new MySQLConnectionStringBuilder(
        "Server=127.0.0.1; Port=3306; User=melmetro; Password='pa;ss=word'; Database=melmetro_test; Timeout=15");
      Assert.Equal("127.0.0.1", settings.Server);
      Assert.Equal("3306", settings.Port);
      Assert.Equal("melmetro", settings.User);
      Assert.Equal("pa;ss=word", settings.Password);
      Assert.Equal("melmetro_test", settings.Database);
      Assert.Equal(15, settings.Timeout);

      MySQLConnectionStringBuilder copy = new MySQLConnectionStringBuilder(settings.ConnectionString);
      Assert.Equal("pa;ss=word", copy.Password);
      Assert.Equal("melmetro_test", copy.Database);
    }

    [Fact]
    public void ConnectionStringSetAgainKeepsNoKeyOfTheOldOne()
    {
      MySQLConnectionStringBuilder settings = new MySQLConnectionStringBuilder("Server=127.0.0.1; Database=melmetro_test");
      settings.ConnectionString = "Server=db2";
      Assert.Equal("db2", settings.Server);
      Assert.Equal("", settings.Database);
      Assert.False(settings.ContainsKey("Database"));
      Assert.DoesNotContain("database", settings.ConnectionString);
    }

    [Fact]
    public void ConnectionStringRefusesAnUnknownKey()
    {
      Assert.Throws<ArgumentException>(() => new MySQLConnectionStringBuilder("Server=127.0.0.1;Colour=blue"));
    }

    [Fact]
    public void ParametersAreFoundByNameWithOrWithoutTheirAtSign()
    {
      MySQLParameterCollection parameters = new MySQLParameterCollection();
      parameters.Add("@Id", 7);
      parameters.Add("name", "alpha");
      Assert.Equal(7, parameters["id"].Value);
      Assert.Equal("alpha", parameters["@NAME"].Value);
      Assert.Equal(System.Data.DbType.Int32, parameters["id"].DbType);
      Assert.Equal(System.Data.DbType.String, parameters[1].DbType);
      Assert.Throws<IndexOutOfRangeException>(() => parameters["missing"]);
    }

    [Fact]
    public void ByteArrayValueIsKeptWholeWithoutASize()
    {
      MySQLParameter parameter = new MySQLParameter("data", new byte[] { 1, 2, 3 });
      Assert.Equal(System.Data.DbType.Binary, parameter.DbType);
      Assert.Equal(3, ((System.IO.Stream)(StreamWrapper)parameter.Value).Length);
    }

    [Fact]
    public void HandshakeV10AndNativePasswordLoginAreAccepted()
    {
      using (Session session = Open())
      {
        Assert.Equal("mysql_native_password", session.Handshake.GetText());
        Assert.Equal(20, session.Handshake.GetPayload().Length);
        List<ColumnMetadata> columns;
        List<string[]> rows = Query(session, "SELECT CURRENT_USER(), DATABASE()", out columns);
        Assert.Single(rows);
        Assert.StartsWith("melmetro@", rows[0][0]);
        Assert.Equal(Database, rows[0][1]);
      }
    }

    [Fact]
    public void WrongPasswordIsRefusedWithTheServersAccessDeniedError()
    {
      byte[] response;
      using (Session session = Open("not-the-password", out response))
      {
        Assert.Equal(255, PacketHelpers.ReadMarkerByte(response, response.Length));
        ColumnDescriptor error = ProtocolHelper.ReadErrorPacket(new ByteArrayReader(response), session.Capabilities, Encoding.UTF8);
        Assert.Equal("1045", error.GetTableName());
        Assert.Contains("Access denied", error.GetColumnName());
      }
    }

    [Fact]
    public void QueryReadsColumnsAndRowsIncludingNull()
    {
      using (Session session = Open())
      {
        CreateTable(session, "mysql_rows");
        Execute(session, "INSERT INTO mysql_rows VALUES (4, NULL)");
        List<ColumnMetadata> columns;
        List<string[]> rows = Query(session, "SELECT id, name FROM mysql_rows ORDER BY id", out columns);
        Assert.Equal(new[] { "id", "name" }, columns.ConvertAll(c => c.Name).ToArray());
        Assert.Equal("mysql_rows", columns[0].Table);
        Assert.Equal(4, rows.Count);
        Assert.Equal(new[] { "2", "beta" }, rows[1]);
        Assert.Null(rows[3][1]);
      }
    }

    [Fact]
    public void ColumnTypesAndLongValuesAreReadAsTheServerSendsThem()
    {
      using (Session session = Open())
      {
        Execute(session, "DROP TABLE IF EXISTS mysql_types");
        Execute(session, "CREATE TABLE mysql_types (id INT UNSIGNED NOT NULL PRIMARY KEY, note VARCHAR(400), data BLOB)");
        string note = new string('x', 300);
        Execute(session, "INSERT INTO mysql_types VALUES (7, '" + note + "', 'abc')");

        PacketWriter2 query = new PacketWriter2();
        PacketHelpers.WriteQuery("SELECT id, note, data FROM mysql_types", null, query);
        session.Send(query.BuildHeaderedPacket(0));
        byte[] header = session.Read();
        Assert.Equal(3, PacketHelpers.ReadLengthEncodedInt(header, header.Length));
        List<ColumnMetadata> columns = new List<ColumnMetadata>();
        for (int i = 0; i < 3; i++)
          columns.Add(ProtocolHelper.ReadColumnDefinition(new ByteArrayReader(session.Read()), Encoding.UTF8, false));
        // The EOF packet after the column definitions, read as MySqlResultSet reads it.
        CapabilityFlags eof = new CapabilityFlags();
        PacketHelpers.ReadOkPacket(session.Read(), -1, eof);

        Assert.Equal(503, columns[0].GetMappedType());
        Assert.True(columns[0].IsNotNull());
        Assert.True(columns[0].IsPrimaryKey());
        Assert.Equal(253, columns[1].GetMappedType());
        Assert.Equal(252, columns[2].ColumnType);
        Assert.True(columns[2].IsBlob());

        byte[] row = session.Read();
        ParameterBuffer buffer = new ParameterBuffer();
        buffer.Allocate(3);
        ProtocolHelper.SetColumnOffsets(buffer, row, 3);
        Assert.Equal("7", Encoding.ASCII.GetString(row, buffer.Parameters[0].dataOffset, buffer.Parameters[0].dataLength));
        Assert.Equal(note, Encoding.ASCII.GetString(row, buffer.Parameters[1].dataOffset, buffer.Parameters[1].dataLength));
        Assert.Equal("abc", Encoding.ASCII.GetString(row, buffer.Parameters[2].dataOffset, buffer.Parameters[2].dataLength));
        PacketHelpers.ReadOkPacket(session.Read(), -1, eof);
      }
    }

    [Fact]
    public void QueryWithAParameterReturnsTheMatchingRows()
    {
      using (Session session = Open())
      {
        CreateTable(session, "mysql_param");
        StatusPacket prepared = Prepare(session, "SELECT name FROM mysql_param WHERE id > ? ORDER BY id");
        Assert.Equal(1, (int)prepared.GetServerStatus());
        byte[] header = ExecutePrepared(session, prepared, 1);
        Assert.Equal(1, PacketHelpers.ReadLengthEncodedInt(header, header.Length));
        ReadColumns(session, 1);
        List<string> names = new List<string>();
        while (true)
        {
          byte[] row = session.Read();
          if (PacketHelpers.ReadMarkerByte(row, row.Length) == 254 && row.Length < 13)
            break;
          // Binary row: 0, a one-byte NULL bitmap, then the length-prefixed text.
          names.Add(Encoding.UTF8.GetString(row, 7, row[6]));
        }
        Assert.Equal(new[] { "beta", "gamma" }, names.ToArray());
      }
    }

    [Fact]
    public void InsertUpdateDeleteWithParametersReportTheAffectedRows()
    {
      using (Session session = Open())
      {
        CreateTable(session, "mysql_dml");
        StatusPacket insert = Prepare(session, "INSERT INTO mysql_dml (id, name) VALUES (?, ?)");
        byte[] response = ExecutePrepared(session, insert, 10, "delta");
        Assert.Equal(1, ProtocolHelper.ReadOkPacket(new ByteArrayReader(response), session.Capabilities, Encoding.UTF8).GetRowCount());

        StatusPacket update = Prepare(session, "UPDATE mysql_dml SET name = ? WHERE id >= ?");
        response = ExecutePrepared(session, update, "changed", 3);
        Assert.Equal(2, ProtocolHelper.ReadOkPacket(new ByteArrayReader(response), session.Capabilities, Encoding.UTF8).GetRowCount());

        StatusPacket delete = Prepare(session, "DELETE FROM mysql_dml WHERE name = ?");
        response = ExecutePrepared(session, delete, "changed");
        Assert.Equal(2, ProtocolHelper.ReadOkPacket(new ByteArrayReader(response), session.Capabilities, Encoding.UTF8).GetRowCount());

        List<ColumnMetadata> columns;
        List<string[]> rows = Query(session, "SELECT id FROM mysql_dml ORDER BY id", out columns);
        Assert.Equal(new[] { "1", "2" }, rows.ConvertAll(r => r[0]).ToArray());
      }
    }

    [Fact]
    public void OkPacketCarriesLargeRowCountsAndTheInsertId()
    {
      using (Session session = Open())
      {
        Execute(session, "DROP TABLE IF EXISTS mysql_counts");
        Execute(session, "CREATE TABLE mysql_counts (id INT AUTO_INCREMENT PRIMARY KEY, n INT)");
        // 300 needs the two-byte length-encoded form, 70000 the three-byte one.
        Assert.Equal(300, Execute(session, "INSERT INTO mysql_counts (n) SELECT seq FROM seq_1_to_300").GetRowCount());
        Assert.Equal(70000, Execute(session, "INSERT INTO mysql_counts (n) SELECT seq FROM seq_1_to_70000").GetRowCount());
        // The last insert id comes back as the column count.
        int insertId = Execute(session, "INSERT INTO mysql_counts (n) VALUES (0)").GetColumnCount();
        List<ColumnMetadata> columns;
        Assert.Equal(Query(session, "SELECT LAST_INSERT_ID()", out columns)[0][0], insertId.ToString());
        Assert.True(insertId > 70300);
        Assert.Equal(70301, Execute(session, "DELETE FROM mysql_counts").GetRowCount());
      }
    }

    [Fact]
    public void SqlErrorComesBackWithItsCodeAndMessage()
    {
      using (Session session = Open())
      {
        PacketWriter2 query = new PacketWriter2();
        PacketHelpers.WriteQuery("SELECT * FROM mysql_no_such_table", null, query);
        session.Send(query.BuildHeaderedPacket(0));
        byte[] response = session.Read();
        Assert.Equal(255, PacketHelpers.ReadMarkerByte(response, response.Length));
        ColumnDescriptor error = ProtocolHelper.ReadErrorPacket(new ByteArrayReader(response), session.Capabilities, Encoding.UTF8);
        Assert.Equal("1146", error.GetTableName());
        Assert.Equal(1146, (int)error.GetLength());
        Assert.Contains("mysql_no_such_table", error.GetColumnName());
      }
    }

    [Fact]
    public void ChannelReportsTheServersCloseAfterQuit()
    {
      using (Session session = Open())
      {
        PacketWriter2 quit = new PacketWriter2();
        PacketHelpers.WriteQuitCommand(quit);
        session.Send(quit.BuildHeaderedPacket(0));
        session.Channel.Wait(() => session.Channel.Closed);
        Assert.Null(session.Channel.CloseError);
        Assert.Null(session.Channel.GetValue());
      }
    }

    [Fact]
    public void ChannelReportsARefusedConnect()
    {
      System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      Channel channel = Channel.Connect(Host, port);
      Assert.False(channel.Connected);
      Assert.NotNull(channel.ConnectError);
      Assert.Throws<AuthException>(() => channel.WriteBuffer(new byte[1], 0, 1));
    }

    /// <summary>Sends the bytes from a local listener through a channel set up by setUp; returns the pieces.</summary>
    private static List<KeyValuePair<string, bool>> Receive(string text, Action<Channel> setUp)
    {
      System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      try
      {
        Channel channel = new Channel(new object());
        setUp(channel);
        channel.SetTitle(Host);
        channel.SetOrdinal(((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
        channel.SetModes(true, true);
        using (TcpClient peer = listener.AcceptTcpClient())
        {
          byte[] data = Encoding.ASCII.GetBytes(text);
          peer.GetStream().Write(data, 0, data.Length);
        }
        channel.Wait(() => channel.Closed);
        List<KeyValuePair<string, bool>> pieces = new List<KeyValuePair<string, bool>>();
        for (int i = 0; i < channel.Pieces.Count; i++)
          pieces.Add(new KeyValuePair<string, bool>(Encoding.ASCII.GetString(channel.Pieces[i]), channel.Lines[i]));
        return pieces;
      }
      finally
      {
        listener.Stop();
      }
    }

    [Fact]
    public void ChannelSplitsLinesAtTheEndOfLineBytesAndHandsOverTheRestAtClose()
    {
      List<KeyValuePair<string, bool>> pieces = Receive("one\r\ntwo\r\nthr", c => c.SetData(new byte[] { 13, 10 }));
      Assert.Equal(new[] { "one", "two", "thr" }, pieces.ConvertAll(p => p.Key).ToArray());
      Assert.Equal(new[] { true, true, false }, pieces.ConvertAll(p => p.Value).ToArray());
    }

    [Fact]
    public void ChannelCutsALineLongerThanTheMaximumLength()
    {
      List<KeyValuePair<string, bool>> pieces = Receive("abcdefg\r\n", c => { c.SetData(new byte[] { 13, 10 }); c.SetWidth(4); });
      Assert.Equal(new[] { "abcd", "efg" }, pieces.ConvertAll(p => p.Key).ToArray());
      Assert.Equal(new[] { false, true }, pieces.ConvertAll(p => p.Value).ToArray());
    }

    [Fact]
    public void ChannelInSingleLineModeEndsLinesAtLineFeedWithOrWithoutCarriageReturn()
    {
      List<KeyValuePair<string, bool>> pieces = Receive("a\nb\r\n", c => c.SetDeleted(true));
      Assert.Equal(new[] { "a", "b" }, pieces.ConvertAll(p => p.Key).ToArray());
    }

    [Fact]
    public void ChannelHoldsIncomingDataWhileReadingIsPausedAndDeliversItAfter()
    {
      System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      try
      {
        Channel channel = new Channel(new object());
        channel.SetRetained(false);
        channel.SetTitle(Host);
        channel.SetOrdinal(((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
        channel.SetModes(true, true);
        using (TcpClient peer = listener.AcceptTcpClient())
        {
          peer.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
          channel.Wait(() => channel.Connected);
          System.Threading.Thread.Sleep(300);
          lock (channel.Lock)
            Assert.Empty(channel.Pieces);
          channel.SetRetained(true);
          channel.Wait(() => channel.Pieces.Count > 0);
          Assert.Equal(new byte[] { 1, 2, 3 }, channel.Pieces[0]);
        }
        channel.Wait(() => channel.Closed);
      }
      finally
      {
        listener.Stop();
      }
    }

    /// <summary>
    /// The provider's own messenger as ServerConnection opens it: NetworkConnection over
    /// ServerSession and the TCP client connects, takes the greeting, logs in, and hands a query's
    /// answer over as whole packets, a row longer than one socket read included.
    /// </summary>
    [Fact]
    public void NetworkConnectionLogsInAndHandsOverTheAnswerAsWholePackets()
    {
      NetworkConnection network = new NetworkConnection(Host, Port);
      try
      {
        network.SetTimeoutSeconds(10);
        network.SetMode("NONE");
        network.SetKeepAlive(true);
        network.ReceiveResponse();
        byte[] greeting = network.GetResponseQueue().Read(false);
        PayloadPacket handshake = new PayloadPacket();
        PacketHelpers.ReadHandshake(greeting, greeting.Length, handshake);
        Assert.Equal("mysql_native_password", handshake.GetText());

        PacketWriter2 login = new PacketWriter2();
        byte[] scramble = handshake.GetPayload();
        PacketHelpers.WriteLoginRequest(handshake.GetText(), scramble, scramble.Length, handshake.GetStartIndex(),
          ClientFlags, (int)ProtocolHelper.MaxPacketSize, User, Password, Database, login);
        byte[] ok = network.Send(login.BuildHeaderedPacket(1), true).Read(true);
        Assert.Equal(0, PacketHelpers.ReadMarkerByte(ok, ok.Length));

        PacketWriter2 query = new PacketWriter2();
        PacketHelpers.WriteQuery("SELECT REPEAT('x', 70000) AS v", null, query);
        PacketQueue answer = network.Send(query.BuildHeaderedPacket(0), true);
        byte[] header = answer.Read(true);
        Assert.Equal(1, PacketHelpers.ReadLengthEncodedInt(header, header.Length));
        Assert.Equal("v", ProtocolHelper.ReadColumnDefinition(new ByteArrayReader(answer.Read(true)), Encoding.UTF8, false).Name);
        Assert.Equal(254, PacketHelpers.ReadMarkerByte(answer.Read(true), 0));
        byte[] row = answer.Read(true);
        // 4 header bytes, 0xFD and a 3-byte length, then the value.
        Assert.Equal(4 + 4 + 70000, row.Length);
        Assert.Equal((byte)'x', row[row.Length - 1]);
        Assert.Equal(254, PacketHelpers.ReadMarkerByte(answer.Read(true), 0));
      }
      finally
      {
        network.SetKeepAlive(false);
        network.Dispose();
      }
    }

    /// <summary>
    /// The messenger's packet assembler: a read that ends inside the next packet's 3-byte length
    /// leaves the answer incomplete, as a read that ends inside a packet's body does.
    /// </summary>
    [Fact]
    public void PacketAssemblerWaitsForAPacketLengthSplitAcrossReads()
    {
      PacketAssembler assembler = new PacketAssembler();
      // A whole packet (length 1, sequence 0, body 00), then two bytes of the next one's length.
      assembler.Append(new byte[] { 1, 0, 0, 0, 0, 1, 0 });
      Assert.False(assembler.IsPacketComplete());
      assembler.Append(new byte[] { 0, 1, 0xFE });
      Assert.True(assembler.IsPacketComplete());
    }

    [Fact]
    public void NetworkConnectionReportsARefusedConnectAndAnUnknownSslModeAsProviderErrors()
    {
      System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      NetworkConnection network = new NetworkConnection(Host, port);
      try
      {
        network.SetTimeoutSeconds(5);
        network.SetKeepAlive(true);
        // The greeting never comes: the wait hands on the client's connect error.
        ProviderException error = Assert.Throws<ProviderException>(() => network.ReceiveResponse());
        Assert.Contains("refused", error.Message, StringComparison.OrdinalIgnoreCase);
        Assert.Throws<ProviderException>(() => network.SetMode("SOMETIMES"));
      }
      finally
      {
        network.Dispose();
      }
    }

    [Fact]
    public void CacheMySqlDialectIsFoundByProviderNameAndMergesRowsInMariaDb()
    {
      ProviderBase provider = ProviderBase.ForProviderName("mysql.data.mysqlclient");
      Assert.IsType<MySqlDialect2>(provider);
      Assert.Equal("`a``b`", provider.FormatValue("a`b"));
      // Strings over 255 characters become longtext unless the length is to be kept.
      Assert.Equal("longtext", provider.GetStringTypeName(false, 300));
      Assert.Equal("varchar(300)", provider.GetStringTypeName(true, 300));
      Assert.Equal("varchar(50)", provider.GetStringTypeName(false, 50));
      using (System.Data.Common.DbConnection connection = provider.CreateConnection2("Server=" + Host + ";Port=" + Port + ";Database=" + Database + ";User ID=" + User + ";Password=" + Password + ";"))
      {
        // The provider makes the connection through the factory registered under its name; the
        // cache session opens it.
        connection.Open();
        Action<string> run = sql =>
        {
          using (System.Data.Common.DbCommand command = connection.CreateCommand())
          {
            command.CommandText = sql;
            command.ExecuteNonQuery();
          }
        };
        run("DROP TABLE IF EXISTS p006_cache_target, p006_cache_source, p006_cache_renamed");
        run("CREATE TABLE p006_cache_target (id INT PRIMARY KEY, name VARCHAR(20))");
        run("CREATE TABLE p006_cache_source (id INT PRIMARY KEY, name VARCHAR(20))");
        run("INSERT INTO p006_cache_target VALUES (1, 'old'), (2, 'kept')");
        run("INSERT INTO p006_cache_source VALUES (1, 'new'), (3, 'added')");
        ExpressionList<string> columns = new ExpressionList<string>();
        columns.Add("id");
        columns.Add("name");
        // The merge updates the row whose key is there and adds the other.
        run(provider.BuildIndexSql(provider.FormatValue("p006_cache_target"), provider.FormatValue("p006_cache_source"), columns, new int[] { 0 }));
        run(provider.BuildRenameTableSql(provider.FormatValue("p006_cache_target"), provider.FormatValue("p006_cache_renamed")));
        List<string> rows = new List<string>();
        using (System.Data.Common.DbCommand command = connection.CreateCommand())
        {
          command.CommandText = "SELECT id, name FROM p006_cache_renamed ORDER BY id";
          using (System.Data.IDataReader reader = command.ExecuteReader())
          {
            while (reader.Read())
            {
              rows.Add(reader.GetInt32(0) + "=" + reader.GetString(1));
            }
          }
        }
        run("DROP TABLE IF EXISTS p006_cache_target, p006_cache_source, p006_cache_renamed");
        Assert.Equal(new[] { "1=new", "2=kept", "3=added" }, rows.ToArray());
      }
    }

    [Fact]
    public void CacheSqlServerAndOracleDialectsPageRenameAndMergeInTheirSql()
    {
      ExpressionList<string> columns = new ExpressionList<string>();
      columns.Add("id");
      columns.Add("name");
      ProviderBase sqlServer = ProviderBase.ForProviderName("system.data.sqlclient");
      Assert.IsType<SqlServerDialect2>(sqlServer);
      Assert.Equal("[a]]b]", sqlServer.FormatValue("a]b"));
      Assert.Equal("SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY [a] ASC ) AS RowNum, [a] FROM t WHERE [b] = 1) AS RowConstrainedResult WHERE RowNum >= 11 AND RowNum < 16 ORDER BY RowNum",
        sqlServer.BuildStatement(SqlParser.Parse("SELECT a FROM t WHERE b = 1 ORDER BY a LIMIT 5 OFFSET 10", sqlServer.GetDialect())));
      Assert.Equal("MERGE [t] AS A USING [s] AS B ON (A.[id]=B.[id]) WHEN MATCHED THEN UPDATE SET A.[name]=B.[name] WHEN NOT MATCHED THEN INSERT ([id],[name]) VALUES (B.[id],B.[name]);",
        sqlServer.BuildIndexSql("[t]", "[s]", columns, new int[] { 0 }));
      Assert.Equal("sp_rename [t],[u]", sqlServer.BuildRenameTableSql("[t]", "[u]"));
      // A date before 1753 is an error, or null where the cache is enabled.
      Assert.ThrowsAny<Exception>(() => sqlServer.ConvertParameterValue(new DateTime(1700, 1, 1), System.Data.DbType.DateTime));
      sqlServer.SetCacheEnabled(true);
      Assert.Null(sqlServer.ConvertParameterValue(new DateTime(1700, 1, 1), System.Data.DbType.DateTime));
      Assert.Equal(1, sqlServer.ConvertParameterValue(true, System.Data.DbType.Boolean));

      ProviderBase oracle = ProviderBase.ForProviderName("oracle.dataaccess.client");
      Assert.IsType<OracleDialect>(oracle);
      Assert.Equal("\"NAME\"", oracle.FormatValue("name"));
      Assert.Equal("VARCHAR2(50 CHAR)", oracle.GetStringTypeName(false, 50));
      Assert.Equal("CLOB", oracle.GetStringTypeName(false, 5000));
      Assert.Equal("MERGE INTO T A USING S B ON (A.\"ID\"=B.\"ID\") WHEN MATCHED THEN UPDATE SET A.\"NAME\"=B.\"NAME\" WHEN NOT MATCHED THEN INSERT (\"ID\",\"NAME\") VALUES (B.\"ID\",B.\"NAME\")",
        oracle.BuildIndexSql("T", "S", columns, new int[] { 0 }));
      Assert.Equal("SELECT * FROM ( SELECT sql.*, rownum row_number FROM (SELECT \"a\" FROM \"t\") sql ) WHERE row_number > 10 and row_number <= 15",
        oracle.BuildStatement(SqlParser.Parse("SELECT a FROM t LIMIT 5 OFFSET 10", oracle.GetDialect())));
      // A kind of cache database whose provider name is unknown.
      Assert.IsType<SqlServerDialect2>(ProviderBase.ForProviderType(Asn1Codec.CacheDbType.SqlServer));
      Assert.IsType<MySqlDialect2>(ProviderBase.ForProviderType(Asn1Codec.CacheDbType.MySql));
    }

    /// <summary>
    /// The EvdeFen.Sql rules the provider's cache statements use: a selected column's table must be
    /// one of FROM's tables or aliases; the MySQL rebuild with the '?' pattern writes positional parameters; a
    /// procedure name written in one quoted piece reads as schema and name.
    /// </summary>
    [Fact]
    public void CacheStatementSqlRules()
    {
      SqlUtilities.CheckTableReference(SqlParser.Parse("SELECT o.id, t.name, 1 FROM orders o JOIN t ON o.id = t.id").GetSelect());
      Assert.ThrowsAny<Exception>(() => SqlUtilities.CheckTableReference(SqlParser.Parse("SELECT x.id FROM orders o").GetSelect()));

      SqlBuilder builder = SqlBuilder.CreateBuilder("MySQL");
      RebuildOptions options = RebuildOptions.MySQL.Clone();
      options.SetParaNamePattern("?");
      builder.SetBuildOptions(options);
      string sql = builder.Build(SqlParser.Parse("SELECT a FROM t WHERE b = @b AND c = @c").GetStatement());
      Assert.DoesNotContain("@", sql);
      Assert.Equal(2, sql.Split('?').Length - 1);
      Assert.Contains("@b", SqlBuilder.CreateBuilder("MySQL").Build(SqlParser.Parse("SELECT a FROM t WHERE b = @b").GetStatement()));

      SqlTable proc = new SqlTable("dbo.sp_list").Resolve();
      Assert.Equal("dbo", proc.GetSchema());
      Assert.Equal("sp_list", proc.GetName());
      Assert.Equal("p", new SqlTable(null, "s", "p", "a").Resolve().GetName());
      Assert.False(new SqlTable(null, "s", "p", "a").Resolve().HasAlias());
    }

    /// <summary>
    /// A CACHE statement's column aliases with no size limit (ColumnNameMaxSize not set): a name
    /// that clashes with one the table already has gets a number.
    /// </summary>
    [Fact]
    public void CacheColumnAliasThatClashesGetsANumberWithoutASizeLimit()
    {
      SqlTable table = new SqlTable("people");
      var names = new Asn1Codec.TypedHashtable<string, string>();
      string first = Asn1Codec.ColumnResolver.ResolveColumnName(names, table, "Name", -1, true);
      names.Put(Asn1Codec.StringUtil.ToKey(table.GetFullName() + "[Name]"), first);
      Assert.Equal("Nm", first);
      Assert.Equal("N0", Asn1Codec.ColumnResolver.ResolveColumnName(names, table, "Nome", -1, true));
    }

    /// <summary>
    /// An updategram's batched delete: the statement that deletes the rows staged in the #Temp
    /// table is one the parser reads.
    /// </summary>
    [Fact]
    public void UpdategramBatchedDeleteIsReadByTheParser()
    {
      var changes = new Asn1Codec.ChangeSet();
      foreach (string id in new[] { "1", "2" })
      {
        Asn1Codec.RowChange row = changes.AddRow();
        row.tableName = "people";
        row.afterColumns.Add(new Asn1Codec.ColumnValue("id", id));
      }
      var groups = Asn1Codec.MergeStatementBuilder.GroupCommands(changes);
      Assert.Equal(1, groups.GetCount());
      SqlParser parser = SqlParser.Parse(groups.Get(0).BuildStatement());
      Assert.Null(parser.GetFailedParseException());
      Assert.IsType<SqlDeleteStatement>(parser.GetStatement());
    }

    /// <summary>
    /// An updategram's update whose new values equal the old ones is still an UPDATE the parser
    /// reads.
    /// </summary>
    [Fact]
    public void UpdategramUpdateWithUnchangedValuesIsReadByTheParser()
    {
      var changes = new Asn1Codec.ChangeSet();
      Asn1Codec.RowChange row = changes.AddRow();
      row.tableName = "people";
      row.afterColumns.Add(new Asn1Codec.ColumnValue("id", "1"));
      row.beforeColumns.Add(new Asn1Codec.ColumnValue("id", "1"));
      SqlParser parser = SqlParser.Parse(row.BuildSqlStatement(false));
      Assert.Null(parser.GetFailedParseException());
      Assert.IsType<SqlUpdateStatement>(parser.GetStatement());
    }

    /// <summary>
    /// REPLICATE's lock on a table: a caller that waited for the table holds it once it is free,
    /// so the next caller is told the table is busy.
    /// </summary>
    [Fact]
    public void ReplicationWaiterHoldsTheTableOnceItIsFree()
    {
      string name = "t" + Guid.NewGuid().ToString("N");
      Asn1Codec.ReplicationJob first = Asn1Codec.ReplicationJobFactory.CreateJob(name, Asn1Codec.LockMode.Exclusive);
      first.Execute(1000);
      Exception waited = null;
      var waiter = new System.Threading.Thread(() =>
      {
        try { Asn1Codec.ReplicationJobFactory.CreateJob(name, Asn1Codec.LockMode.Exclusive).Execute(10000); }
        catch (Exception e) { waited = e; }
      });
      waiter.Start();
      System.Threading.Thread.Sleep(300);
      first.Reset();
      Assert.True(waiter.Join(15000));
      Assert.Null(waited);
      Assert.Throws<Asn1Codec.ReplicationBusyException>(() => Asn1Codec.ReplicationJobFactory.CreateJob(name, Asn1Codec.LockMode.Exclusive).Execute(200));
    }
      /// <summary>
    /// The provider's job as far as its licence check lets it: a query through the project's own
    /// provider name (registered in melmetro.exe.config) against the local MariaDB is refused, as
    /// no licence is installed.
    /// </summary>
    [Fact]
    public void ProviderQueryIsRefusedByItsLicenceCheck()
    {
      var r = Melmetro.Run("dbQuery", "-driver", "System.Data.CData.MySQL",
        "-conn", "Server=" + Host + ";Port=" + Port + ";Database=" + Database + ";User=" + User + ";Password=" + Password + ";",
        "-query", "SELECT 1 AS a");
      Assert.Equal(1, r.code);
      Assert.Contains("No licence is installed", r.output + r.error);
    }

    /// <summary>
    /// Behind the licence check, the provider's MySQL data access (MySqlDataAccess over its
    /// ServerConnection, on a cache connection of the statement/cache cycle) runs a query with a
    /// parameter against the local MariaDB and reads the row.
    /// </summary>
    [Fact]
    public void DataAccessRunsAQueryWithAParameter()
    {
      var access = ConnectDataAccess();
      try
      {
        var parameters = new QueryParameterCollection();
        parameters.Add(new QueryParameter("n", (int)System.Data.DbType.Int32, 0, 41));
        IResultSet rows = access.ExecuteQuery(new SQLQuery(SqlParser.Parse("SELECT @n + 1 AS v"), 1), parameters, 0);
        Assert.Equal("v", rows.GetMetadata()[0].GetColumnName());
        Assert.True(rows.Next());
        Assert.Equal(42L, Convert.ToInt64(rows.GetValue(0)));
        Assert.False(rows.Next());
      }
      finally
      {
        access.Disconnect();
      }
    }

    /// <summary>
    /// TIME values read through the data access: a fraction of a second is read as such, and a
    /// negative time under an hour keeps its sign.
    /// </summary>
    [Fact]
    public void DataAccessReadsTimeFractionsAndNegativeTimes()
    {
      var access = ConnectDataAccess();
      try
      {
        IResultSet rows = access.ExecuteQuery(new SQLQuery(SqlParser.Parse("SELECT SEC_TO_TIME(45005.5) AS a, SEC_TO_TIME(-1805) AS b"), 1), new QueryParameterCollection(), 0);
        Assert.Equal("a", rows.GetMetadata()[0].GetColumnName());
        Assert.True(rows.Next());
        Assert.Equal(new TimeSpan(0, 12, 30, 5, 500), rows.GetValue(0));
        Assert.Equal(new TimeSpan(0, 0, -30, -5), rows.GetValue(1));
      }
      finally
      {
        access.Disconnect();
      }
    }

    /// <summary>
    /// A command run with no connection is refused with the provider's error before anything is
    /// parsed or sent.
    /// </summary>
    [Fact]
    public void CommandWithoutConnectionIsRefused()
    {
      var error = Assert.Throws<MySQLException>(() => new MySQLCommand("SELECT 1").ExecuteNonQuery());
      Assert.Contains("You must specify a connection object before executing the command.", error.Message);
    }

    /// <summary>
    /// How MySQLCommand hands its parameters to the statement: directions as 0 input, 2
    /// input-output and 1 for output and return value; DBNull as a null value of type 13; an
    /// Object type taken from the value's runtime type; a date wrapped in DateValue.
    /// </summary>
    [Fact]
    public void CommandParametersTakeTheStatementsForm()
    {
      var cmd = new MySQLCommand("SELECT name FROM t WHERE id = @id");
      cmd.Parameters.Add(new MySQLParameter { ParameterName = "@id", Value = 5 });
      cmd.Parameters.Add(new MySQLParameter { ParameterName = "@n", Value = DBNull.Value, Direction = System.Data.ParameterDirection.InputOutput });
      cmd.Parameters.Add(new MySQLParameter { ParameterName = "@r", Direction = System.Data.ParameterDirection.ReturnValue });
      cmd.Parameters.Add(new MySQLParameter { ParameterName = "@d", Value = new DateTime(2024, 2, 29) });
      QueryParameterCollection qp = cmd.CurrentParameters();
      Assert.Equal(4, qp.Size());
      Assert.Equal(0, qp.Get(0).GetDirection());
      Assert.Equal((int)System.Data.DbType.Int32, qp.Get(0).GetDataType());
      Assert.Equal(2, qp.Get(1).GetDirection());
      Assert.Null(qp.Get(1).GetOriginalValue());
      Assert.Equal(13, qp.Get(1).GetDataType());
      Assert.Equal(1, qp.Get(2).GetDirection());
      Assert.IsType<DateValue>(qp.Get(3).GetOriginalValue());
    }

    [Fact]
    public void DesignerDialogsOpenWithTheirEmbeddedResources()
    {
      XDisplay.Ensure();
      string loadError = null;
      System.Threading.ThreadExceptionEventHandler onError = (sender, e) => loadError = e.Exception.Message;
      System.Windows.Forms.Application.ThreadException += onError;
      try
      {
        // The connection string dialog's grid reads ShowAllButton.png and ShowRequiredButton.png;
        // the table dialog's texts come from DefineNewTableForm.resources.
        using (var form = new ConnectionStringForm(true)) { form.Show(); Assert.True(form.Visible); form.Close(); }
        using (var form = new DefineTableForm()) { form.Show(); Assert.True(form.Visible); form.Close(); }
        // Nothing can hand the table dialog its procedures (a private list), so its Load refuses.
        Assert.Contains("No procedure to create the schema was found.", loadError);
      }
      finally
      {
        System.Windows.Forms.Application.ThreadException -= onError;
      }
    }
  }
}
