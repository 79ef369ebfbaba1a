using System;

namespace kwo170n
{
  /// <summary>
  /// Summary description for UserConnection.
  /// </summary>
  public class UserConnection
  {
    #region Fields

    private string m_userName;

    private string m_connection;

    private string m_newUserName;

    private string m_newConnection;

    private EdY.SharedText m_connectionData = new EdY.SharedText();

    private static string m_space = " ";

    #endregion Fields

    #region Public Methods

    public void SetUserName(String value)
    {
      m_userName = value;
    } // End of Function

    public void SetConnection(String value)
    {
      m_connection = value;
    } // End of Function

    public void SetConnectionString(String value)
    {
      m_connectionData.F = value;
    } // End of Function

    public String GetUserName()
    {
      return m_userName;
    } // End of Function

    public String GetConnection()
    {
      return m_connection;
    } // End of Function

    public String GetConnectionString()
    {
      return m_connectionData.F;
    } // End of Function

    public String GetNewUserName()
    {
      return m_newUserName;
    } // End of Function

    public String GetNewConnection()
    {
      return m_newConnection;
    } // End of Function

    public void SetNewUserName(String value)
    {
      m_newUserName = value;
    } // End of Function

    public void SetNewConnection(String value)
    {
      m_newConnection = value;
    } // End of Function

    #endregion Public Methods

    #region Public Static Methods

    /// <summary>
    /// Checks for the presence of the table app_user_connections in the storage. If not found, it will create
    /// one.
    /// </summary>
    /// <param name="sender">The storage.</param>
    public static void CreateTable(IOperationContext sender)
    {
      // This overload passes a null table name, unlike the other methods, which pass the storage's
      // own table.
      ISettingsStorage storage = ELw.C(sender, (string)null) as ISettingsStorage;
      try
      {
        // lock
        storage.on();
        // check
        if (!IsDbStorage(storage))
        {
          // Connection records exist only in database storage, so every method in this class
          // throws for file storage.
          throw new ua("CreateUserConnectionTable", "User Connection only available in DB Storage.");
        } // End of If
        // prepare
        ETg command = (ETg)((ELL)storage).J();
        try
        {
          try
          {
            // check if exist
            command.vj("SELECT * FROM [app_user_connections] WHERE 0=1").qY();
          } // End of try
          catch (Exception)
          {
            nij schema = (nij)ELw.Ke(command);
            // create the table
            String[] parts = new String[]
            {
              "CREATE TABLE ", schema.nA().P("app_user_connections"), " (",
              schema.nA().P("username"), " ", schema.ce(false, 250), " NOT NULL,",
              schema.nA().P("connectionname"), " ", schema.ce(false, 250), " NOT NULL,",
              schema.nA().P("connectionstring"), " ", schema.ce(false, 2000), ")"
            };
            // The connection string column allows 2000 characters, while names are limited to 250.
            String sql = EkR.f(parts, 'ǽ', 475);
            command.v(false);
            command.vI(sql);
            command.v(true);
          } // End of catch
        } // End of try
        finally
        {
          command.m();
        } // End of finally
      } // End of try
      finally
      {
        // unlock
        storage.oo();
      } // End of finally
    } // End of Function

    /// <summary>
    /// Appends a new record.
    /// </summary>
    /// <param name="sender">The storage.</param>
    /// <param name="connection">The user connection.</param>
    public static void Create(IOperationContext sender, UserConnection connection)
    {
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      try
      {
        // lock
        storage.on();
        // check
        if (!IsDbStorage(storage))
        {
          throw new ua("Create", "User Connection only available in DB Storage.");
        } // End of If
        // create a new record
        ELL dbase = (ELL)storage;
        StatementParameterList args = new StatementParameterList();
        String sql = "INSERT INTO [app_user_connections]([username], [connectionname], [connectionstring]) VALUES (@username, @connectionname, @connectionstring)";
        args.Add(new StatementParameter("username", connection.m_userName));
        args.Add(new StatementParameter("connectionname", connection.m_connection));
        args.Add(new StatementParameter("connectionstring", connection.m_connectionData.F));
        dbase.P(sql, args);
      } // End of try
      finally
      {
        // unlock
        storage.oo();
      } // End of finally
    } // End of Function

    /// <summary>
    /// Delete a record.
    /// </summary>
    /// <param name="sender">The storage.</param>
    /// <param name="conn">The user connection.</param>
    public static void Delete(IOperationContext sender, UserConnection conn)
    {
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      try
      {
        // lock
        storage.on();
        // check
        if (!IsDbStorage(storage))
        {
          throw new ua("Delete", "User Connection only available in DB Storage.");
        } // End of If
        // delete the record
        ELL dbase = (ELL)storage;
        String sql = "DELETE FROM [app_user_connections] WHERE [username]=@username AND [connectionname]=@connectionname";
        StatementParameterList args = new StatementParameterList();
        args.Add(new StatementParameter("username", conn.GetUserName()));
        args.Add(new StatementParameter("connectionname", conn.GetConnection()));
        dbase.P(sql, args);
      } // End of try
      finally
      {
        // unlock
        storage.oo();
      } // End of finally
    } // End of Function

    private static bool IsDbStorage(ISettingsStorage obj)
    {
      return obj is ELL;
    }

    /// <summary>
    /// Update the record.
    /// </summary>
    /// <param name="sender">The storage.</param>
    /// <param name="connection">The user connection.</param>
    public static void Update(IOperationContext sender, UserConnection connection)
    {
      String userName = connection.GetUserName();
      String newUserName = connection.GetNewUserName();
      String connName = connection.GetConnection();
      String newConnName = connection.GetNewConnection();
      // A connection counts as renamed or moved whenever the new values differ from the current
      // ones. Unset new values leave the current ones in place.
      bool bname = newUserName != null && !StringTools.Fg(userName, newUserName);
      // check
      bool bconn = newConnName != null && !StringTools.Fg(connName, newConnName);
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      try
      {
        storage.on();
        // check
        if (!IsDbStorage(storage))
        {
          throw new ua("Update", "User Connection only available in DB Storage.");
        } // End of If
        // update the connection
        ELL dbase = (ELL)storage;
        // The SET list always starts with connectionstring, so the optional clauses below can each
        // begin with a comma.
        String query = TwoPartConcatProxy.B<string, string>("UPDATE [app_user_connections] SET", m_space, 'ŷ', 359);
        // update the connection string
        query = TwoPartConcatProxy.B<string, string>(query, "[connectionstring]=@connectionstring ", 'Ș', 520);
        if (bname)
        {
          // update the name
          query = TwoPartConcatProxy.B<string, string>(query, ",[username]=@newusername ", 'Ǔ', 451);
        } // End of If
        if (bconn)
        {
          // update the connection name
          query = TwoPartConcatProxy.B<string, string>(query, ",[connectionname]=@newconnectionname ", '~', 110);
        } // End of If
        // Both the old user name and the old connection name identify the row, so the current
        // values must be set even when new ones are given.
        query = TwoPartConcatProxy.B<string, string>(query, "WHERE [username]=@username AND [connectionname]=@connectionname", 'ʉ', 665);
        StatementParameterList args = new StatementParameterList();
        args.Add(new StatementParameter("connectionstring", connection.GetConnectionString()));
        // Each parameter is added only under the same flag as its clause above, and the two must
        // stay in step.
        if (bname)
        {
          args.Add(new StatementParameter("newusername", connection.GetNewUserName()));
        } // End of If
        if (bconn)
        {
          args.Add(new StatementParameter("newconnectionname", connection.GetNewConnection()));
        } // End of If
        args.Add(new StatementParameter("username", connection.GetUserName()));
        args.Add(new StatementParameter("connectionname", connection.GetConnection()));
        // execute
        dbase.P(query, args);
      } // End of try
      finally
      {
        // unlock
        storage.oo();
      } // End of finally
    } // End of Function

    /// <summary>
    /// Retrieves a user-connection record.
    /// </summary>
    /// <param name="sender">The storage.</param>
    /// <param name="userName">The user name.</param>
    /// <param name="connName">The connection name.</param>
    public static UserConnection Find(IOperationContext sender, String userName, String connName)
    {
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      EpH result = null;
      try
      {
        try
        {
          storage.on();
          // check
          if (!IsDbStorage(storage))
          {
            throw new ua("UserConnection", "User Connection only available in DB Storage.");
          } // End of If
          // select
          String condition = "SELECT [username], [connectionname], [connectionstring] FROM [app_user_connections] WHERE [username] = @username AND [connectionname] = @connectionname";
          StatementParameterList args = new StatementParameterList();
          // An empty name or connection adds no parameter, so the query runs with that placeholder
          // unbound.
          if (!StringTools.jd(userName))
          {
            args.Add(new StatementParameter("username", userName));
          } // End of If
          if (!StringTools.jd(connName))
          {
            args.Add(new StatementParameter("connectionname", connName));
          } // End of If
          result = ((ELL)storage).y(condition, args) as EpH;
          // Only the first row is returned. The return inside the loop still runs the finally
          // block, which closes the result and unlocks the storage.
          while (result != null && result.qe())
          {
            UserConnection connection = new UserConnection();
            // check
            if (result.pF(0) != null)
            {
              connection.m_userName = nXk.Y<object>(result.pF(0), 568, 'ɵ');
            } // End of If
            if (result.pF(1) != null)
            {
              connection.m_connection = nXk.Y<object>(result.pF(1), 773, '͈');
            } // End of If
            if (result.pF(2) != null)
            {
              connection.m_connectionData.F = nXk.Y<object>(result.pF(2), 904, 'υ');
            } // End of If
            // Fields whose database value is null stay null in the returned object.
            return connection;
          } // End of While
        } // End of Try
        catch (Exception ex)
        {
          throw new ua("Find", vk.L(ex));
        } // End of Catch
      } // End of Try
      finally
      {
        if (result != null)
        {
          result.qY();
        } // End of If
        storage.oo();
      } // End of Finally
      // Null means no record matched.
      return null;
    } // End of Function

    #endregion Public Static Methods
  } // End of Class UserConnection
} // End of Namespace
