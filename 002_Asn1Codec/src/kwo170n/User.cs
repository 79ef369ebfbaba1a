using System;
using System.Collections;

namespace kwo170n
{
  /// <summary>
  /// Summary description for User.
  /// </summary>
  public class User
  {
    #region Constants

    /// <summary>
    /// Both constants are -1 and mark a quota with no limit. Reads also fall back to this value
    /// when stored text cannot be parsed.
    /// </summary>
    public const int USER_NOLIMIT = -1;

    public const int USER_UNLIMITED = -1;

    #endregion Constants

    #region Fields

    /// <summary>
    /// Authentication method.
    /// </summary>
    private string m_method;

    private int m_maxRequest;

    private bool m_isGroup;

    /// <summary>
    /// Name, new name, credentials, active state and max concurrent requests.
    /// </summary>
    private nQv.ach m_account;

    /// <summary>
    /// A single space used as the separator when the UPDATE statement is joined.
    /// </summary>
    private static string m_space = " ";

    #endregion Fields

    #region Constructors and Destructors

    /// <summary>
    /// Default constructor.
    /// </summary>
    public User()
    {
      // initialize properties
      m_account.W = true;
      // A new user starts active, with no request limits and not a group, which are also the
      // defaults for fields missing from storage.
      m_maxRequest = USER_NOLIMIT;
      m_account.n = USER_NOLIMIT;
      m_isGroup = false;
    }

    #endregion Constructors and Destructors

    #region Public Methods

    public bool IsGroupUser(string user)
    {
      // An empty name is never a group user. Any other name is one only when it matches one of
      // these two fixed names.
      return !StringTools.jd(user) && (StringTools.Fg(user, "melmetro_api") || StringTools.Fg(user, "evdefen_api"));
    }

    #endregion Public Methods

    #region Public Static Methods

    /// <summary>
    /// Checks for the existance of the user table in the setting storage.
    /// </summary>
    /// <param name="sender">Setting Storage.</param>
    public static void CreateTable(IOperationContext sender)
    {
      CreateTable(sender, ELw.v(sender));
    } // End of Function

    /// <summary>
    /// Checks for the existance of the user table in the setting storage.
    /// </summary>
    /// <param name="sender">Setting Storage.</param>
    /// <param name="table">Storage Table</param>
    public static void CreateTable(IOperationContext sender, String table)
    {
      ISettingsStorage storage = ELw.C(sender, table) as ISettingsStorage;
      // check the storage type
      if (IsDbStorage(storage))
      {
        try
        {
          // lock storage
          storage.on();
          // prepare
          ETg command = (ETg)((ELL)storage).J();
          nij schema = (nij)ELw.Ke(command);
          try
          {
            try
            {
              // check if exist
              command.vj("SELECT * FROM [app_users] WHERE 0=1").qY();
              // add the isgroup property column
              ELw.h(command, schema, "app_users", "isgroup", schema.pk());
            } // End of try
            catch (Exception)
            {
              // The create statement runs between v(false) and v(true) calls, which wrap it as one
              // unit.
              command.v(false);
              // create the table
              String[] parts = new String[]
              {
                "CREATE TABLE ", schema.nA().P("app_users"), " (",
                schema.nA().P("username"), " ", schema.ce(false, 250), " NOT NULL,",
                schema.nA().P("method"), " ", schema.ce(false, 250), " NOT NULL,",
                schema.nA().P("authtoken"), " ", schema.ce(false, 250), " NOT NULL,",
                schema.nA().P("active"), " ", schema.ce(false, 10), ",",
                schema.nA().P("maxrequest"), " ", schema.pk(), ",",
                schema.nA().P("maxconcurrent"), " ", schema.pk(), ",",
                schema.nA().P("isgroup"), " ", schema.pk(), ")"
              };
              // The parts array is joined into a single statement. The column order here matches
              // the reads by position in Select.
              String sql = EkR.f(parts, 'Ɂ', 615);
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
          // unlock storage
          storage.oo();
        } // End of finally
      } // End of If
    } // End of Function

    /// <summary>
    /// Appends a new user record.
    /// </summary>
    /// <param name="sender">Storage.</param>
    /// <param name="user">The user.</param>
    public static void Create(IOperationContext sender, User user)
    {
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      // lock the storage
      try
      {
        storage.on();
        // check
        if (IsDbStorage(storage))
        {
          // add new authentication record
          ELL dbase = (ELL)storage;
          StatementParameterList arguments = new StatementParameterList();
          String sql = "INSERT INTO [app_users]([method], [authtoken], [active], [maxrequest], [maxconcurrent], [username], [isgroup]) VALUES (@method, @authtoken, @active, @maxrequest, @maxconcurrent, @username, @isgroup)";
          arguments.Add(new StatementParameter("method", user.GetMethod()));
          arguments.Add(new StatementParameter("authtoken", user.GetCredentials()));
          // Active is stored as text, matching the ten-character active column, and read back with
          // true as its default.
          arguments.Add(new StatementParameter("active", StringTools.KC(user.GetActive())));
          arguments.Add(new StatementParameter("maxrequest", 11, user.GetMaxRequest()));
          arguments.Add(new StatementParameter("maxconcurrent", 11, user.GetMaxConcurrentRequest()));
          arguments.Add(new StatementParameter("username", user.GetUserName()));
          // The isgroup flag is stored as 1 or 0. Readers treat any value above 0 as a group.
          arguments.Add(new StatementParameter("isgroup", 11, user.GetIsGroup() ? 1 : 0));
          dbase.P(sql, arguments);
        } // End of If
        else
        {
          // use the settings file storage
          String[] values = new String[]
          {
            user.GetMethod(), user.GetCredentials(), StringTools.KC(user.GetActive()),
            StringTools.KZ(user.GetMaxRequest()), StringTools.KZ(user.GetMaxConcurrentRequest()),
            user.GetIsGroup() ? "1" : "0"
          };
          // add it to the file
          storage.xW("User", user.GetUserName(), StringTools.Kl("|", values, true));
        } // End of If
      } // End of try
      finally
      {
        // unlock the storage
        storage.oo();
      } // End of finally
    } // End of Function

    /// <summary>
    /// Deleting a user record.
    /// </summary>
    /// <param name="sender">Storage.</param>
    /// <param name="user">User.</param>
    public static void Delete(IOperationContext sender, User user)
    {
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      // lock
      try
      {
        storage.on();
        // check
        if (IsDbStorage(storage))
        {
          // delete a data row
          ELL dbase = (ELL)storage;
          String sql = "DELETE FROM [app_users] WHERE [username]=@username";
          StatementParameterList arguments = new StatementParameterList();
          arguments.Add(new StatementParameter("username", user.GetUserName()));
          dbase.P(sql, arguments);
        } // End of If
        else
        {
          // use the settings file storage
          storage.ch("User", user.GetUserName());
        } // End of If
      } // End of try
      finally
      {
        // unlock
        storage.oo();
      } // End of finally
    } // End of Function

    private static bool IsDbStorage(ISettingsStorage obj)
    {
      // Database storage is recognised only by its type. Every other storage is handled as a
      // settings file.
      return obj is ELL;
    }

    /// <summary>
    /// Updating.
    /// </summary>
    /// <param name="sender">Storage.</param>
    /// <param name="user">User.</param>
    public static void Update(IOperationContext sender, User user)
    {
      String userName = user.GetUserName();
      String newUserName = user.GetNewUserName();
      // The rename path is taken only when a new name is set and differs from the current one.
      // Both the SQL and the file branch below depend on this flag.
      bool bname = !StringTools.jd(newUserName) && !StringTools.Fg(userName, newUserName);
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      // lock storage
      try
      {
        storage.on();
        // check
        if (IsDbStorage(storage))
        {
          // update the user
          ELL dbase = (ELL)storage;
          // The statement is built from fixed fragments, and only values go through parameters.
          String sql = TwoPartConcatProxy.B<string, string>("UPDATE [app_users] SET", m_space, 'ʹ', 868);
          // update the auth method, credentials, active state, quota properties and isgroup property
          sql = TwoPartConcatProxy.B<string, string>(sql, "[method]=@method,[authtoken]=@authtoken,[active]=@active,[maxrequest]=@maxrequest,[maxconcurrent]=@maxconcurrent,[isgroup]=@isgroup ", 'ʶ', 678);
          // The rename clause starts with a comma because it follows the fixed SET list. The
          // statement only stays valid while that list is always emitted first.
          if (bname)
          {
            // update the name
            sql = TwoPartConcatProxy.B<string, string>(sql, ",[username]=@newusername ", 'ã', 243);
          }
          // A space ends each SET fragment so that the WHERE text joins correctly.
          sql = TwoPartConcatProxy.B<string, string>(sql, "WHERE [username]=@username", 'Ş', 334);
          // add the arguments
          StatementParameterList args = new StatementParameterList();
          args.Add(new StatementParameter("method", user.GetMethod()));
          args.Add(new StatementParameter("authtoken", user.GetCredentials()));
          args.Add(new StatementParameter("active", StringTools.KC(user.GetActive())));
          args.Add(new StatementParameter("maxrequest", 11, user.GetMaxRequest()));
          args.Add(new StatementParameter("maxconcurrent", 11, user.GetMaxConcurrentRequest()));
          args.Add(new StatementParameter("isgroup", 11, user.GetIsGroup() ? 1 : 0));
          // The parameter is added only when the clause above was added. These two conditions must
          // stay in step so the command never has a missing or unused parameter.
          if (bname)
          {
            args.Add(new StatementParameter("newusername", user.GetNewUserName()));
          }
          // The WHERE clause matches on the old name, so this value must be the name the record
          // currently has, not the new one.
          args.Add(new StatementParameter("username", user.GetUserName()));
          // execute
          dbase.P(sql, args);
        } // End of If
        else
        {
          // join the values
          String[] values = new String[]
          {
            user.GetMethod(), user.GetCredentials(), StringTools.KC(user.GetActive()),
            StringTools.KZ(user.GetMaxRequest()), StringTools.KZ(user.GetMaxConcurrentRequest()),
            user.GetIsGroup() ? "1" : "0"
          };
          String val = StringTools.Kl("|", values, true);
          // use the settings file storage
          if (bname)
          {
            // delete the previous user record
            storage.ch("User", userName);
            // new user
            storage.xW("User", newUserName, val);
          } // End of If
          else
          {
            // store user
            storage.xU("User", userName, val);
          } // End of If
        } // End of If
      } // End of try
      finally
      {
        // unlock storage
        storage.oo();
      } // End of finally
    } // End of Function

    /// <summary>
    /// Selects the user records returned by a query.
    /// </summary>
    /// <param name="sender">Storage.</param>
    /// <param name="condition">Condition</param>
    /// <param name="arguments">Arguments.</param>
    /// <returns>Collection.</returns>
    public static T<User> Select(ELL sender, string condition, StatementParameterList arguments)
    {
      // Only database storage is accepted here. File storage goes through the other overload.
      if (sender == null)
      {
        throw new ua("UserSelect", "The storage must be set.");
      }
      // create collection to return
      T<User> collection = new T<User>();
      // we use a cursor to get all records
      EpH cursor = null;
      try
      {
        try
        {
          sender.on();
          // fetch records
          cursor = sender.y(condition, arguments) as EpH;
          // A null cursor is treated as an empty result rather than an error.
          while (cursor != null && cursor.qe())
          {
            // new user object
            User user = new User();
            // check fields for possible null-values
            if (cursor.pF(0) != null)
            {
              user.m_account.v = nXk.Y<object>(cursor.pF(0), 994, 'ί');
            } // End of if
            if (cursor.pF(1) != null)
            {
              user.m_method = nXk.Y<object>(cursor.pF(1), 286, 'œ');
            } // End of if
            if (cursor.pF(2) != null)
            {
              user.m_account.g = nXk.Y<object>(cursor.pF(2), 296, 'ť');
            } // End of if
            if (cursor.pF(3) != null)
            {
              user.m_account.W = StringTools.FV(nXk.Y<object>(cursor.pF(3), 853, '̘'), true);
            } // End of if
            if (cursor.pF(4) != null)
            {
              // A null or unparsable quota keeps the no-limit default of -1.
              user.m_maxRequest = StringTools.FK(nXk.Y<object>(cursor.pF(4), 462, 'ƃ'), USER_NOLIMIT);
            } // End of if
            if (cursor.pF(5) != null)
            {
              user.m_account.n = StringTools.FK(nXk.Y<object>(cursor.pF(5), 199, '\u008A'), USER_NOLIMIT);
            } // End of if
            if (cursor.pF(6) != null)
            {
              // Null or non-numeric values count as not a group.
              user.m_isGroup = StringTools.FK(nXk.Y<object>(cursor.pF(6), 745, 'ʤ'), 0) > 0;
            } // End of if
            // add to collection
            ListAddProxy.R<object, ArrayList>(collection, user, 672, 707);
          } // End of while
        } // End of try
        catch (Exception ex)
        {
          // Any read failure is rethrown as a UserSelect error. The finally block still closes the
          // cursor and unlocks the storage.
          throw new ua("UserSelect", vk.L(ex));
        } // End of catch
      } // End of try
      finally
      {
        // always close a cursor
        if (cursor != null)
        {
          cursor.qY();
        } // End of if
        // clean
        sender.oo();
      } // End of finally
      // done
      return collection;
    } // End of Function

    /// <summary>
    /// Returns all users of a settings file storage.
    /// </summary>
    /// <param name="sender">The Storage object.</param>
    /// <returns>Collection.</returns>
    public static T<User> Select(ISettingsStorage sender)
    {
      // This overload reads only settings files. A null storage is rejected with the same message
      // as database storage.
      if (sender == null || IsDbStorage(sender))
      {
        throw new ua("UserSelect", "The user storage is Database.");
      }

      // selection
      T<User> collection = new T<User>();
      try
      {
        try
        {
          sender.on();

          // fetch file records
          nn<string, string> cfg = (nn<string, string>)sender.cs("User", false);
          a it = (a)StringTools.Fb<string, string>(cfg);

          // fetch each one
          while (it.l())
          {
            String username = (String)it.A();
            String value;
            String[] columns;
            // create user
            User user = new User();
            user.m_account.v = username;
            // fetch credential
            value = cfg.e(username) as String;
            // A name whose entry has no value is still returned, with the default field values.
            if (value != null)
            {
              // split by pipe |
              columns = StringTools.y(value, false, '|', true) as String[];
              if (columns != null)
              {
                // check method
                if (columns.Length > 0)
                {
                  // Fields are filled only while the entry has enough columns, so shorter entries
                  // from older files keep the defaults for the missing fields.
                  user.m_method = columns[0];
                } // End of If

                // check credential
                if (columns.Length > 1)
                {
                  user.m_account.g = columns[1];
                } // End of If

                // check active
                if (columns.Length > 2)
                {
                  user.m_account.W = StringTools.FV(columns[2], true);
                } // End of If

                // check max request
                if (columns.Length > 3)
                {
                  user.m_maxRequest = StringTools.FK(columns[3], USER_NOLIMIT);
                } // End of If
                // check max concurrent request
                if (columns.Length > 4)
                {
                  user.m_account.n = StringTools.FK(columns[4], USER_NOLIMIT);
                } // End of If

                // check is group
                if (columns.Length > 5)
                {
                  user.m_isGroup = StringTools.FK(columns[5], 0) > 0;
                } // End of if
              } // End of If
            } // End of If

            // add to list
            ListAddProxy.R<object, ArrayList>(collection, user, 855, 820);
          } // End of while
        } // End of try
        catch (Exception ex)
        {
          throw new ua("UserSelect", vk.L(ex));
        } // End of catch
      } // End of try
      finally
      {
        // unlock
        sender.oo();
      } // End of finally

      // return
      return collection;
    } // End of Function

    /// <summary>
    /// Returns a collection of group user instances.
    /// </summary>
    /// <param name="sender">The Storage object.</param>
    /// <returns>Collection.</returns>
    public static T<User> SelectGroup(IOperationContext sender)
    {
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      // selection
      T<User> collection;
      try
      {
        storage.on();
        // check
        if (IsDbStorage(storage))
        {
          // Only rows with a nonzero isgroup are returned. Rows whose isgroup is null are left
          // out.
          String condition = "SELECT [username], [method], [authtoken], [active], [maxrequest], [maxconcurrent], [isgroup] FROM [app_users] WHERE [isgroup] <> 0";
          collection = Select((ELL)storage, condition, null);
        } // End of If
        else
        {
          // extract group users
          collection = new T<User>();
          // Select(storage) locks the storage again while this method already holds the lock from
          // above.
          T<User> users = Select(storage);
          for (int i = 0; i < users.x(); i = i + 1)
          {
            User user = (User)users.x(i);
            if (user.GetIsGroup())
            {
              ListAddProxy.R<object, ArrayList>(collection, user, 692, 727);
            } // End of If
          } // End of for
        } // End of If
      } // End of try
      finally
      {
        // unlock
        storage.oo();
      } // End of finally
      // done
      return collection;
    } // End of Function

    public static User Find(IOperationContext sender, String username)
    {
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      // lock user storage
      try
      {
        storage.on();
        // check
        if (IsDbStorage(storage))
        {
          // Group accounts are excluded, so a group name never resolves to a user. A row whose
          // isgroup is null counts as a normal user, which covers rows written before the column
          // existed.
          String condition = "SELECT [username], [method], [authtoken], [active], [maxrequest], [maxconcurrent], [isgroup] FROM [app_users] WHERE ([isgroup] is null OR [isgroup] = 0) AND [username] = @username";
          StatementParameterList arguments = new StatementParameterList();
          // An empty name adds no parameter, so the query runs with @username unbound.
          if (!StringTools.jd(username))
          {
            arguments.Add(new StatementParameter("username", username));
          } // End of If

          // select
          T<User> xuser = Select((ELL)storage, condition, arguments);
          if (xuser != null && xuser.x() > 0)
          {
            return (User)xuser.x(0);
          } // End of if
        } // End of if
        else
        {
          T<User> xuser = Select(storage);
          for (int i = 0; i < xuser.x(); i = i + 1)
          {
            User o = (User)xuser.x(i);
            // compare user
            if (StringTools.Fb(username, o.GetUserName()) && !o.GetIsGroup())
            {
              return o;
            } // End of if
          } // End of for
        } // End of if
      } // End of try
      finally
      {
        storage.oo();
      } // End of finally
      // not found
      return null;
    } // End of Function

    public static int GetCount(IOperationContext sender, String condition, StatementParameterList arguments)
    {
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      // selection
      int value = -1;
      EpH result = null;
      try
      {
        try
        {
          storage.on();
          // check
          if (IsDbStorage(storage))
          {
            result = ((ELL)storage).y(condition, arguments) as EpH;
            // Only the first column of the first row is used. The condition is expected to be a
            // count query.
            while (result != null && result.qe())
            {
              value = StringTools.Kn(nXk.Y<object>(result.pF(0), 53, 'x'));
              break;
            } // End of while
          } // End of If
          else
          {
            // For file storage the condition and arguments are ignored, and every user, groups
            // included, is counted.
            value = Select(storage).x();
          } // End of If
        } // End of try
        catch (Exception ex)
        {
          throw new ua("GetUserCount", vk.L(ex));
        } // End of catch
      } // End of try
      finally
      {
        if (result != null)
        {
          result.qY();
        } // End of If
        storage.oo();
      } // End of finally
      return value;
    } // End of Function

    /// <summary>
    /// Retrieves a user record by its authentication token.
    /// </summary>
    /// <param name="sender">Storage.</param>
    /// <param name="token">Authentication Token.</param>
    /// <returns>New Instance of User.</returns>
    public static User FindByToken(IOperationContext sender, String token)
    {
      ISettingsStorage storage = ELw.C(sender, ELw.v(sender)) as ISettingsStorage;
      // lock user storage
      try
      {
        storage.on();
        // check
        if (IsDbStorage(storage))
        {
          String condition = "SELECT [username], [method], [authtoken], [active], [maxrequest], [maxconcurrent], [isgroup] FROM [app_users] WHERE [authtoken] = @authtoken";
          StatementParameterList arguments = new StatementParameterList();
          // An empty token adds no parameter, so the query runs with @authtoken unbound.
          if (!StringTools.jd(token))
          {
            arguments.Add(new StatementParameter("authtoken", token));
          } // End of If

          // select
          T<User> xuser = Select((ELL)storage, condition, arguments);
          // Only the first matching row is returned. Unlike Find, the lookup does not filter group
          // accounts.
          if (xuser != null && xuser.x() > 0)
          {
            return (User)xuser.x(0);
          } // End of if
        } // End of if
        else
        {
          T<User> xuser = Select(storage);
          for (int i = 0; xuser != null && i < xuser.x(); i = i + 1)
          {
            User o = (User)xuser.x(i);
            // The file branch scans every user and returns the first whose credentials match the
            // token, including group users.
            if (StringTools.Fb(token, o.GetCredentials()))
            {
              return o;
            } // End of if
          } // End of for
        } // End of if
      } // End of try
      finally
      {
        storage.oo();
      } // End of finally
      // not found
      return null;
    } // End of Function

    /// <summary>
    /// A name is valid when it is not empty. SetUserName and SetNewUserName throw otherwise.
    /// </summary>
    private static bool IsValidName(String value)
    {
      return !StringTools.jd(value);
    } // End of Function

    #endregion Public Static Methods

    #region Public Instance Properties

    /// <summary>
    /// User name.
    /// </summary>
    public void SetUserName(String value)
    {
      if (!IsValidName(value))
      {
        throw new ua("SetUserName", "Invalid user name.");
      } // End of if
      m_account.v = value;
    } // End of Function

    /// <summary>
    /// Credentials
    /// </summary>
    public void SetCredentials(String value)
    {
      m_account.g = value;
    } // End of Function

    /// <summary>
    /// Account Status.
    /// </summary>
    public void SetActive(bool value)
    {
      m_account.W = value;
    } // End of Function

    /// <summary>
    /// Authentication Method.
    /// </summary>
    public void SetMethod(String value)
    {
      m_method = value;
    } // End of Function

    public void SetMaxRequest(int value)
    {
      m_maxRequest = value;
    } // End of Function

    public void SetMaxConcurrentRequest(int value)
    {
      m_account.n = value;
    } // End of Function

    public void SetNewUserName(String value)
    {
      if (!IsValidName(value))
      {
        throw new ua("SetNewUserName", "Invalid user name.");
      } // End of if
      m_account.S = value;
    } // End of Function

    public void SetIsGroup(bool value)
    {
      m_isGroup = value;
    }

    public String GetUserName()
    {
      return m_account.v;
    } // End of Function

    public String GetCredentials()
    {
      return m_account.g;
    } // End of Function

    public bool GetActive()
    {
      return m_account.W;
    } // End of Function

    public String GetMethod()
    {
      return m_method;
    } // End of Function

    public int GetMaxRequest()
    {
      return m_maxRequest;
    } // End of Function

    public int GetMaxConcurrentRequest()
    {
      return m_account.n;
    } // End of Function

    public String GetNewUserName()
    {
      return m_account.S;
    } // End of Function

    public bool GetIsGroup()
    {
      return m_isGroup;
    } // End of Function

    #endregion Public Instance Properties
  } // End of Class User
} // End of Namespace
