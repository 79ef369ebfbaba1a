/*
 * Models one user account (name, method, auth token, active flag, request and concurrency limits,
 * group flag) and saves it through whatever storage object DatabaseConnector.CreateStorage returns
 * for the context's port id. When that object is a DatabaseSettingsStorage, the static methods run
 * SQL against the app_users table. Otherwise they read and write "User" entries keyed by user
 * name, whose value is six fields joined with "|": method, auth token, active, max request, max
 * concurrent, group flag. Each static operation opens the storage, does its work and closes it in
 * a finally block. QueryUsers and LoadAllUsers rebuild accounts by writing the private fields
 * directly, so the setter checks are bypassed, and the lookup methods are built on them. On the
 * database path the SQL needs app_users, which InitializeStorage creates when its probe query
 * fails.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.Collections;

namespace Asn1Codec
{
    /// <summary>
    /// Keeps one account's settings in memory. The instance setters and getters touch only memory,
    /// and nothing is stored until one of the static methods is called with the account.
    /// </summary>
    public class UserAccount
    {
        /// <summary>
        /// Marker for an unset limit. New accounts start with it, the readers pass it to
        /// StringUtil.rW alongside the stored limit text, and CountUsers returns it when the query
        /// yields no row.
        /// </summary>
        public const int DefaultLimit = -1;
        /// <summary>
        /// Kept outside row. It is saved as the authtoken column or the second "|" field, and
        /// FindUserByAuthToken matches on it.
        /// </summary>
        private string authToken;
        /// <summary>
        /// Same -1 value as DefaultLimit under a second name.
        /// </summary>
        public const int NoValue = DefaultLimit;

        /// <summary>
        /// Saved as the maxrequest column or the fourth field; it is -1 when unset.
        /// </summary>
        private int maxRequest;

        /// <summary>
        /// Saved as the maxconcurrent column or the fifth field; it is -1 when unset.
        /// </summary>
        private int maxConcurrent;

        /// <summary>
        /// Written as 1 or 0. It is read back as true only when StringUtil.rW returns more than
        /// zero for the stored text, so a stored negative number also reads as false.
        /// </summary>
        private bool isGroup;

        /// <summary>
        /// Holds the user name (UserName), method (Role), active flag (IsActive) and pending new name (DisplayName).
        /// </summary>
        private AsnPrimitive.UserRow row;
        
        /// <summary>
        /// These are the defaults the readers start from. A stored account that lacks a column or
        /// field keeps an active flag of true, limits of -1 and a group flag of false.
        /// </summary>
        public UserAccount()
        {
            row.IsActive = true;
            maxRequest = DefaultLimit;
            maxConcurrent = DefaultLimit;
            isGroup = false;
        }

        /// <summary>
        /// Rejects a name that StringUtil.aR flags, by throwing MIRORELException before the row is
        /// touched.
        /// </summary>
        public void SetUserName(string userName)
        {
            // On failure the exception is thrown first, so the current name is left unchanged.
            if (!IsValidUserName(userName))
            {
                throw new MIRORELException("SetUserName", "Invalid user name.");
            }

            row.UserName = userName;
        }

        /// <summary>
        /// Unlike the name setters, this does no check on the token. The CREATE TABLE text in
        /// CreateUserTable declares authtoken NOT NULL.
        /// </summary>
        public void SetAuthToken(string token)
        {
            authToken = token;
        }

        public void SetActive(bool active)
        {
            row.IsActive = active;
        }

        /// <summary>
        /// The method is kept in the row's Role slot and saved as the method column or the first
        /// field.
        /// </summary>
        public void SetMethod(string method)
        {
            row.Role = method;
        }

        public void SetMaxRequest(int value)
        {
            maxRequest = value;
        }

        public void SetMaxConcurrent(int value)
        {
            maxConcurrent = value;
        }

        /// <summary>
        /// Sets only the rename target. GetUserName keeps returning the current name, which
        /// UpdateUser uses to find the stored record before it writes this new one.
        /// </summary>
        public void SetNewUserName(string userName)
        {
            if (!IsValidUserName(userName))
            {
                throw new MIRORELException("SetNewUserName", "Invalid user name.");
            }
            
            row.DisplayName = userName;
        }

        public void SetIsGroup(bool value)
        {
            isGroup = value;
        }

        public string GetUserName()
        {
            return row.UserName;
        }

        public string GetAuthToken()
        {
            return authToken;
        }

        public bool IsActive()
        {
            return row.IsActive;
        }

        public string GetMethod()
        {
            return row.Role;
        }

        public int GetMaxRequest()
        {
            return maxRequest;
        }

        public int GetMaxConcurrent()
        {
            return maxConcurrent;
        }

        public string GetNewUserName()
        {
            return row.DisplayName;
        }

        public bool IsGroup()
        {
            return isGroup;
        }

        /// <summary>
        /// Instance method that ignores the instance. It returns true only when StringUtil.aR
        /// returns false for the name and StringUtil.rP returns true for it against "melmetro_api"
        /// or "evdefen_api". The name setters do not consult it.
        /// </summary>
        public bool IsReservedUserName(string userName)
        {
            return ( !StringUtil.aR(userName) && (StringUtil.rP(userName, "melmetro_api") || StringUtil.rP(userName, "evdefen_api")) );
        }

        /// <summary>
        /// Derives the port id from the context the same way every other static method does, so the
        /// table is created in the storage they later open.
        /// </summary>
        public static void InitializeStorage(MIRORELContext context)
        {
            CreateUserTable(context, DatabaseConnector.GetPortId(context));
        }
        /// <summary>
        /// Does anything only when CreateStorage returns a DatabaseSettingsStorage; for any other
        /// storage the method returns without opening it.
        /// </summary>
        public static void CreateUserTable(MIRORELContext context, string portId)
        {
            object storage = DatabaseConnector.CreateStorage(context, portId);

            if (storage is DatabaseSettingsStorage)
            {
                try
                {
                    (storage as ApiSession).Open();

                    // The connection is taken after Open. The inner finally closes it before the
                    // outer finally closes the storage.
                    DbConnection2 connection = (storage as DatabaseSettingsStorage).GetConnection();
                    // The provider is cast to ConnectionProvider at each use, both to quote
                    // identifiers and to supply the column type texts.
                    object provider = DatabaseConnector.GetDbFactory(connection);

                    try
                    {
                        // WHERE 0=1 matches no rows, so this query only checks that app_users can
                        // be read. If it succeeds, the only other step is the EnsureColumn call
                        // for isgroup.
                        connection.QueryRows("SELECT * FROM [app_users] WHERE 0=1").Close();
                        DatabaseConnector.EnsureColumn(connection, provider as ConnectionProvider, "app_users", "isgroup", ((ConnectionProvider)provider).GetCatalogPrefix());
                    }
                    catch (Exception)
                    {
                        // Reached when the probe or EnsureColumn throws. The exception is
                        // discarded and the table is created, with auto-commit off around the
                        // CREATE and switched back on after it.
                        connection.SetAutoCommit(false);

                        // Builds CREATE TABLE for app_users with seven columns, in the order the
                        // SELECT queries read them. username, method and authtoken are NOT NULL
                        // with a FormatParameter type of length 250. active uses length 10.
                        // maxrequest, maxconcurrent and isgroup take the GetCatalogPrefix text.
                        // Every name is quoted by the provider's rebuild options.
                        object createTable = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
					{
						"CREATE TABLE ",
                        (provider as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("app_users"),
                        " (",
                        (provider as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("username"),
                        " ",
                        (provider as ConnectionProvider).FormatParameter(false, 250),
						" NOT NULL,",
                        (provider as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("method"),
                        " ",
                        (provider as ConnectionProvider).FormatParameter(false, 250),
						" NOT NULL,",
                        (provider as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("authtoken"),
                        " ",
                        (provider as ConnectionProvider).FormatParameter(false, 250),
						" NOT NULL,",
                        (provider as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("active"),
                        " ",
                        (provider as ConnectionProvider).FormatParameter(false, 10),
						",",
                        (provider as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("maxrequest"),
                        " ",
                        (provider as ConnectionProvider).GetCatalogPrefix(),
						",",
                        (provider as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("maxconcurrent"),
                        " ",
                        (provider as ConnectionProvider).GetCatalogPrefix(),
						",",
                        (provider as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("isgroup"),
                        " ",
                        (provider as ConnectionProvider).GetCatalogPrefix(),
						")"
					}, 307, 302);

                        // The ConcatStrings result is used as the statement text. A failure here
                        // reaches the caller only after both finally blocks have closed the
                        // connection and the storage.
                        connection.ExecuteNonQuery(createTable as string);

                        connection.SetAutoCommit(true);
                    }
                    finally
                    {
                        // Runs whether the table already existed or was just created.
                        connection.Close();
                    }
                }
                finally
                {
                    (storage as ApiSession).Close();
                }

            }
        }
        /// <summary>
        /// Writes one new record; nothing here looks for an existing record with the same name
        /// first. For entry storage the value for a method "basic", token "t1" and a non-group
        /// account begins "basic|t1|" and ends "|0", with the active text from
        /// StringUtil.BoolToString and the two StringUtil.RG limit texts between.
        /// </summary>
        public static void InsertUser(MIRORELContext context, UserAccount user)
        {
            // The storage is opened before the type test so both branches work on an open storage.
            // The finally closes it even when the write throws.
            object storage = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));

            try
            {

                (storage as ApiSession).Open();

                if (storage is DatabaseSettingsStorage)
                {

                    DatabaseSettingsStorage database = (storage as DatabaseSettingsStorage);

                    EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();

                    // sql variables.
                    char[] query =
					{
						'I',
						'N',
						'S',
						'E',
						'R',
						'T',
						' ',
						'I',
						'N',
						'T',
						'O',
						' ',
						'[',
						'a',
						'p',
						'p',
						'_',
						'u',
						's',
						'e',
						'r',
						's',
						']',
						'(',
						'[',
						'm',
						'e',
						't',
						'h',
						'o',
						'd',
						']',
						',',
						' ',
						'[',
						'a',
						'u',
						't',
						'h',
						't',
						'o',
						'k',
						'e',
						'n',
						']',
						',',
						' ',
						'[',
						'a',
						'c',
						't',
						'i',
						'v',
						'e',
						']',
						',',
						' ',
						'[',
						'm',
						'a',
						'x',
						'r',
						'e',
						'q',
						'u',
						'e',
						's',
						't',
						']',
						',',
						' ',
						'[',
						'm',
						'a',
						'x',
						'c',
						'o',
						'n',
						'c',
						'u',
						'r',
						'r',
						'e',
						'n',
						't',
						']',
						',',
						' ',
						'[',
						'u',
						's',
						'e',
						'r',
						'n',
						'a',
						'm',
						'e',
						']',
						',',
						' ',
						'[',
						'i',
						's',
						'g',
						'r',
						'o',
						'u',
						'p',
						']',
						')',
						' ',
						'V',
						'A',
						'L',
						'U',
						'E',
						'S',
						' ',
						'(',
						'@',
						'm',
						'e',
						't',
						'h',
						'o',
						'd',
						',',
						' ',
						'@',
						'a',
						'u',
						't',
						'h',
						't',
						'o',
						'k',
						'e',
						'n',
						',',
						' ',
						'@',
						'a',
						'c',
						't',
						'i',
						'v',
						'e',
						',',
						' ',
						'@',
						'm',
						'a',
						'x',
						'r',
						'e',
						'q',
						'u',
						'e',
						's',
						't',
						',',
						' ',
						'@',
						'm',
						'a',
						'x',
						'c',
						'o',
						'n',
						'c',
						'u',
						'r',
						'r',
						'e',
						'n',
						't',
						',',
						' ',
						'@',
						'u',
						's',
						'e',
						'r',
						'n',
						'a',
						'm',
						'e',
						',',
						' ',
						'@',
						'i',
						's',
						'g',
						'r',
						'o',
						'u',
						'p',
						')'
					};

                    // The INSERT text names the columns method, authtoken, active, maxrequest,
                    // maxconcurrent, username and isgroup, each with an @ placeholder of the same
                    // name. Every parameter name added here must match one of those placeholders.
                    parameters.Add(new QueryParameter("method", user.GetMethod()));
                    parameters.Add(new QueryParameter("authtoken", user.GetAuthToken()));
                    // Active is stored as the text StringUtil.BoolToString gives, and the readers
                    // pass that text to StringUtil.rg.
                    parameters.Add(new QueryParameter("active", StringUtil.BoolToString(user.IsActive())));
                    // The two limits and the group flag are bound as numbers. A group is written
                    // as 1 and any other account as 0.
                    parameters.Add(new QueryParameter("maxrequest", 11, user.GetMaxRequest()));
                    parameters.Add(new QueryParameter("maxconcurrent", 11, user.GetMaxConcurrent()));

                    parameters.Add(new QueryParameter("username", user.GetUserName()));

                    parameters.Add(new QueryParameter("isgroup", 11, user.IsGroup() ? 1 : 0));

                    database.ExecuteUpdate(new string(query), parameters);
                }
                else
                {
                    (storage as ApiSession).Add("User", user.GetUserName(), StringUtil.Join("|", new string[]
					{
						user.GetMethod(),
						user.GetAuthToken(),
						StringUtil.BoolToString(user.IsActive()),
						StringUtil.RG(user.GetMaxRequest()),
						StringUtil.RG(user.GetMaxConcurrent()),
                        user.IsGroup() ? "1" : "0"
					}));
                }
            }
            finally
            {
                (storage as ApiSession).Close();
            }

        }

        /// <summary>
        /// Removes the record whose user name equals the account's current name. A pending new name
        /// is ignored, and groups are removed the same way as users.
        /// </summary>
        public static void DeleteUser(MIRORELContext context, UserAccount user)
        {
            object storage = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));

            try
            {

                (storage as ApiSession).Open();

                if (storage is DatabaseSettingsStorage)
                {

                    DatabaseSettingsStorage database = (storage as DatabaseSettingsStorage);

                    EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();


                    // sql variables.
                    char[] query =
					{
						'D',
						'E',
						'L',
						'E',
						'T',
						'E',
						' ',
						'F',
						'R',
						'O',
						'M',
						' ',
						'[',
						'a',
						'p',
						'p',
						'_',
						'u',
						's',
						'e',
						'r',
						's',
						']',
						' ',
						'W',
						'H',
						'E',
						'R',
						'E',
						' ',
						'[',
						'u',
						's',
						'e',
						'r',
						'n',
						'a',
						'm',
						'e',
						']',
						'=',
						'@',
						'u',
						's',
						'e',
						'r',
						'n',
						'a',
						'm',
						'e'
					};

                    // The DELETE text matches [username]=@username, so this is the only parameter.
                    parameters.Add(new QueryParameter("username", user.GetUserName()));


                    database.ExecuteUpdate(new string(query), parameters);

                }
                else
                {

                    (storage as ApiSession).Remove("User", user.GetUserName());
                }
            }
            finally
            {
                (storage as ApiSession).Close();
            }
        }

        /// <summary>
        /// Used by LoadAllUsers to refuse database storage.
        /// </summary>
        private static bool IsDatabaseStorage(ApiSession storage)
        {
            return (storage is DatabaseSettingsStorage);
        }

        /// <summary>
        /// Writes every stored field of the account over the record found by its current name, and
        /// renames that record when a different new name is pending.
        /// </summary>
        public static void UpdateUser(MIRORELContext context, UserAccount user)
        {
            // Both names are read before the storage opens. The old name is the lookup key on both
            // back ends.
            string oldname = user.GetUserName();
            string newname = user.GetNewUserName();

            // A rename is detected when a new name is set and StringUtil.rP reports the current
            // and new names as different. Only then are the SET clause and the matching parameter added.
            bool bnamechange = (newname != null && !StringUtil.rP(oldname, newname));

            object storage = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));

            try
            {

                (storage as ApiSession).Open();

                if (storage is DatabaseSettingsStorage)
                {

                    DatabaseSettingsStorage database = (storage as DatabaseSettingsStorage);

                    EvdeFen.Sql.QueryParameterCollection parameters;

                    // The statement is built in pieces: the SET keyword plus a Separator space,
                    // the six fixed assignments, an optional rename assignment, then the WHERE
                    // clause. Each literal ends in a space where the next piece needs one. With a
                    // rename, the text ends "[isgroup]=@isgroup ,[username]=@newusername WHERE
                    // [username]=@username".
                    object query = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("UPDATE [app_users] SET", Separator, 498, 'ǋ');
                    query = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(query as string, "[method]=@method,[authtoken]=@authtoken,[active]=@active,[maxrequest]=@maxrequest,[maxconcurrent]=@maxconcurrent,[isgroup]=@isgroup ", 429, 'Ɣ');

                    if (bnamechange)
                    {
                        // Added only on a rename, under the same test that later binds
                        // @newusername, so the placeholder and its parameter stay in step.
                        query = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(query as string, ",[username]=@newusername ", 68, '}');
                    }
                    query = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(query as string, "WHERE [username]=@username", 811, '̒');

                    parameters = new EvdeFen.Sql.QueryParameterCollection();

                    parameters.Add(new QueryParameter("method", user.GetMethod()));
                    parameters.Add(new QueryParameter("authtoken", user.GetAuthToken()));
                    parameters.Add(new QueryParameter("active", StringUtil.BoolToString(user.IsActive())));
                    parameters.Add(new QueryParameter("maxrequest", 11, user.GetMaxRequest()));
                    parameters.Add(new QueryParameter("maxconcurrent", 11, user.GetMaxConcurrent()));

                    parameters.Add(new QueryParameter("isgroup", 11, user.IsGroup() ? 1 : 0));

                    if (bnamechange)
                    {
                        parameters.Add(new QueryParameter("newusername", user.GetNewUserName()));
                    }

                    // The WHERE key is the old name, because SetNewUserName does not change
                    // GetUserName. On a rename both @username and @newusername are bound.
                    parameters.Add(new QueryParameter("username", user.GetUserName()));


                    database.ExecuteUpdate(query as string, parameters);

                }
                else
                {
                    // Builds the same six-field value that InsertUser writes, so LoadAllUsers
                    // reads it back in the same positions.
                    string values = StringUtil.Join("|", new string[]
					{
						user.GetMethod(),
						user.GetAuthToken(),
						StringUtil.BoolToString(user.IsActive()),
						StringUtil.RG(user.GetMaxRequest()),
						StringUtil.RG(user.GetMaxConcurrent()),
                        user.IsGroup() ? "1" : "0"
					});

                    // The entry key is the name, so a rename moves the entry: the old key is
                    // removed and the value is added under the new key. Otherwise the value is
                    // replaced in place. On both paths the account object still reports the old
                    // name afterwards.
                    if (bnamechange)
                    {
                        (storage as ApiSession).Remove("User", oldname);
                        (storage as ApiSession).Add("User", newname, values);
                    }
                    else
                    {
                        (storage as ApiSession).Update("User", oldname, values);
                    }

                }
            }
            finally
            {
                (storage as ApiSession).Close();
            }
        }

        /// <summary>
        /// Single space placed after SET in UpdateUser.
        /// </summary>
        private const string Separator = " ";

        /// <summary>
        /// Runs any SELECT whose columns follow the app_users order and returns every row as an
        /// account. The storage is opened and closed here even when the caller has already opened
        /// it. Any failure is rethrown as an MIRORELException tagged "UserSelect".
        /// </summary>
        public static TypedStack<UserAccount> QueryUsers(DatabaseSettingsStorage storage, string query, EvdeFen.Sql.QueryParameterCollection parameters)
        {

            // Checked before the try, so this error is not wrapped by the catch below and the
            // storage is never opened.
            if (storage == null)
            {
                throw new MIRORELException("UserSelect", "The storage must be set.");
            }

            TypedStack<UserAccount> users = new TypedStack<UserAccount>();

            DataNode reader = null;
            try
            {

                // Opened here even if the caller has already opened it; GetGroupUsers and the two
                // Find methods do so.
                storage.Open();

                // Parameters may be null; GetGroupUsers passes null for its fixed query.
                reader = storage.ExecuteReader(query, parameters);

                // A null reader gives an empty result rather than an error.
                while (reader != null && reader.Read())
                {

                    UserAccount user = new UserAccount();

                    // Columns are read by position 0 to 6 in the order username, method,
                    // authtoken, active, maxrequest, maxconcurrent, isgroup. A null column keeps
                    // the constructor default, so a null maxrequest stays -1 and a null isgroup
                    // stays false.
                    if (reader.GetValue(0) != null)
                    {
                        user.row.UserName = ValueHelper2.ConvertToString<object>(reader.GetValue(0), 'ϑ', 1010);
                    }

                    if (reader.GetValue(1) != null)
                    {
                        user.row.Role = ValueHelper2.ConvertToString<object>(reader.GetValue(1), '˹', 730);
                    }

                    if (reader.GetValue(2) != null)
                    {
                        user.authToken = ValueHelper2.ConvertToString<object>(reader.GetValue(2), 'Ϫ', 969);
                    }

                    if (reader.GetValue(3) != null)
                    {
                        // The active text goes to StringUtil.rg with true as the second argument,
                        // the same value the constructor starts from.
                        user.row.IsActive = StringUtil.rg(ValueHelper2.ConvertToString<object>(reader.GetValue(3), '˟', 764), true);
                    }

                    if (reader.GetValue(4) != null)
                    {
                        // DefaultLimit is passed with the text, as the readers do for both limits.
                        user.maxRequest = StringUtil.rW(ValueHelper2.ConvertToString<object>(reader.GetValue(4), '̤', 775), DefaultLimit);
                    }

                    if (reader.GetValue(5) != null)
                    {
                        user.maxConcurrent = StringUtil.rW(ValueHelper2.ConvertToString<object>(reader.GetValue(5), '\u0016', 53), DefaultLimit);
                    }

                    if (reader.GetValue(6) != null)
                    {
                        // The group flag is true only when StringUtil.rW returns more than zero
                        // for the column text, with 0 as its second argument.
                        user.isGroup = StringUtil.rW(ValueHelper2.ConvertToString<object>(reader.GetValue(6), '̉', 810), 0) > 0;

                    }

                    // Accounts are added in reader order, so ReadAt(0) is the first row returned.
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(users, user, 754, 'ˤ');

                }


            }
            catch (Exception ex)
            {

                // The original exception is turned into text, so callers only ever see
                // MIRORELException from this method.
                throw new MIRORELException("UserSelect", MimeCodecException.GetExceptionText(ex));
            }
            finally
            {
                // The reader is closed before the storage, on success and on error alike.
                if (reader != null)
                {
                    reader.Close();
                }

                storage.Close();
            }

            return users;

        }

        /// <summary>
        /// Reads every "User" entry from non-database storage. A null storage and a database
        /// storage are both refused with the same message.
        /// </summary>
        public static TypedStack<UserAccount> LoadAllUsers(ApiSession storage)
        {
            if (storage == null || IsDatabaseStorage(storage))
            {
                throw new MIRORELException("UserSelect", "The user storage is Database.");
            }

            TypedStack<UserAccount> users = new TypedStack<UserAccount>();

            try
            {
                // Opened and closed here even when the caller, such as GetGroupUsers, has opened
                // it already.
                storage.Open();

                // The LoadFiltered result is cast to a name-to-value table whose keys are user
                // names and whose values are the "|"-joined fields.
                TypedHashtable<string, string> entries = (TypedHashtable<string, string>)storage.LoadFiltered("User", false);

                for (ArrayListEnumerator keys = (ArrayListEnumerator)StringUtil.Fl<string, string>(entries); keys.HasNext(); )
                {

                    string keyname = (string)keys.Next();
                    UserAccount user = new UserAccount();

                    // The name comes from the key, not from the value, which carries no name
                    // field.
                    user.row.UserName = keyname;

                    string value = entries.Get2(keyname);


                    // A null value still yields an account, with the name set and every other
                    // field at its constructor default.
                    if (value != null)
                    {

                        // Empty fields are kept, so each field stays at its position (an empty method stays the first).
                        string[] fields = StringUtil.Split(value, '|');

                        if (fields != null)
                        {

                            // Each field is taken only when present, so a short value leaves the
                            // rest at their defaults. For example, "basic|t1" gives method basic,
                            // token t1, active true, both limits -1 and not a group.
                            if (fields.Length > 0)
                            {
                                user.row.Role = fields[0];
                            }

                            if (fields.Length > 1)
                            {
                                user.authToken = fields[1];
                            }

                            if (fields.Length > 2)
                            {
                                user.row.IsActive = StringUtil.rg(fields[2], true);
                            }

                            if (fields.Length > 3)
                            {
                                user.maxRequest = StringUtil.rW(fields[3], DefaultLimit);
                            }

                            if (fields.Length > 4)
                            {
                                user.maxConcurrent = StringUtil.rW(fields[4], DefaultLimit);
                            }

                            if (fields.Length > 5)
                            {
                                // Same rule as the database path: true only when StringUtil.rW
                                // returns more than zero.
                                user.isGroup = StringUtil.rW(fields[5], 0) > 0;
                            }
                        }
                    }

                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(users, user, 49, '\'');

                }
            }
            catch (Exception ex)
            {

                // Any failure, including a failed cast of the loaded table, is rethrown as
                // MIRORELException tagged "UserSelect".
                throw new MIRORELException("UserSelect", MimeCodecException.GetExceptionText(ex));
            }
            finally
            {

                storage.Close();

            }

            return users;
        }

        /// <summary>
        /// Returns the group accounts from either back end, in the order the back end yields them.
        /// </summary>
        public static TypedStack<UserAccount> GetGroupUsers(MIRORELContext context)
        {
            object storage = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));

            try
            {

                (storage as ApiSession).Open();

                if (storage is DatabaseSettingsStorage)
                {


                    // sql variables.
                    char[] query =
					{
						'S',
						'E',
						'L',
						'E',
						'C',
						'T',
						' ',
						'[',
						'u',
						's',
						'e',
						'r',
						'n',
						'a',
						'm',
						'e',
						']',
						',',
						' ',
						'[',
						'm',
						'e',
						't',
						'h',
						'o',
						'd',
						']',
						',',
						' ',
						'[',
						'a',
						'u',
						't',
						'h',
						't',
						'o',
						'k',
						'e',
						'n',
						']',
						',',
						' ',
						'[',
						'a',
						'c',
						't',
						'i',
						'v',
						'e',
						']',
						',',
						' ',
						'[',
						'm',
						'a',
						'x',
						'r',
						'e',
						'q',
						'u',
						'e',
						's',
						't',
						']',
						',',
						' ',
						'[',
						'm',
						'a',
						'x',
						'c',
						'o',
						'n',
						'c',
						'u',
						'r',
						'r',
						'e',
						'n',
						't',
						']',
						',',
						' ',
						'[',
						'i',
						's',
						'g',
						'r',
						'o',
						'u',
						'p',
						']',
						' ',
						'F',
						'R',
						'O',
						'M',
						' ',
						'[',
						'a',
						'p',
						'p',
						'_',
						'u',
						's',
						'e',
						'r',
						's',
						']',
						' ',
						'W',
						'H',
						'E',
						'R',
						'E',
						' ',
						'[',
						'i',
						's',
						'g',
						'r',
						'o',
						'u',
						'p',
						']',
						' ',
						'<',
						'>',
						' ',
						'0'
					};

                    // The query text selects the seven columns in QueryUsers order where isgroup
                    // <> 0. Rows whose isgroup is NULL are left out, because an SQL comparison
                    // with NULL is not true. QueryUsers opens and closes this storage itself
                    // before the finally below runs.
                    TypedStack<UserAccount> groups = QueryUsers((storage as DatabaseSettingsStorage), new string(query), null);

                    return groups;

                }
                else
                {

                    TypedStack<UserAccount> groups = new TypedStack<UserAccount>();

                    // The entry path loads every account and keeps, in load order, those whose
                    // group flag is true.
                    TypedStack<UserAccount> allUsers = LoadAllUsers(storage as ApiSession);

                    for (int index = 0; index < allUsers.GetCount(); ++index)
                    {

                        object entry = allUsers.ReadAt(index);

                        if ((entry as UserAccount).IsGroup())
                        {
                            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(groups, (UserAccount)entry, 445, 'ƫ');

                        }
                    }

                    return groups;

                }

            }
            finally
            {
                (storage as ApiSession).Close();
            }
        }

        /// <summary>
        /// Looks up a non-group account by name. It returns the first match, or null when none is
        /// found on either back end.
        /// </summary>
        public static UserAccount FindUserByName(MIRORELContext context, string userName)
        {
            object storage = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));

            try
            {
                (storage as ApiSession).Open();

                if (storage is DatabaseSettingsStorage)
                {


                    // sql variables.
                    char[] query =
					{
						'S',
						'E',
						'L',
						'E',
						'C',
						'T',
						' ',
						'[',
						'u',
						's',
						'e',
						'r',
						'n',
						'a',
						'm',
						'e',
						']',
						',',
						' ',
						'[',
						'm',
						'e',
						't',
						'h',
						'o',
						'd',
						']',
						',',
						' ',
						'[',
						'a',
						'u',
						't',
						'h',
						't',
						'o',
						'k',
						'e',
						'n',
						']',
						',',
						' ',
						'[',
						'a',
						'c',
						't',
						'i',
						'v',
						'e',
						']',
						',',
						' ',
						'[',
						'm',
						'a',
						'x',
						'r',
						'e',
						'q',
						'u',
						'e',
						's',
						't',
						']',
						',',
						' ',
						'[',
						'm',
						'a',
						'x',
						'c',
						'o',
						'n',
						'c',
						'u',
						'r',
						'r',
						'e',
						'n',
						't',
						']',
						',',
						' ',
						'[',
						'i',
						's',
						'g',
						'r',
						'o',
						'u',
						'p',
						']',
						' ',
						'F',
						'R',
						'O',
						'M',
						' ',
						'[',
						'a',
						'p',
						'p',
						'_',
						'u',
						's',
						'e',
						'r',
						's',
						']',
						' ',
						'W',
						'H',
						'E',
						'R',
						'E',
						' ',
						'(',
						'[',
						'i',
						's',
						'g',
						'r',
						'o',
						'u',
						'p',
						']',
						' ',
						'i',
						's',
						' ',
						'n',
						'u',
						'l',
						'l',
						' ',
						'O',
						'R',
						' ',
						'[',
						'i',
						's',
						'g',
						'r',
						'o',
						'u',
						'p',
						']',
						' ',
						'=',
						' ',
						'0',
						')',
						' ',
						'A',
						'N',
						'D',
						' ',
						'[',
						'u',
						's',
						'e',
						'r',
						'n',
						'a',
						'm',
						'e',
						']',
						' ',
						'=',
						' ',
						'@',
						'u',
						's',
						'e',
						'r',
						'n',
						'a',
						'm',
						'e'
					};




                    QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();

                    // The username parameter is bound only when StringUtil.aR returns false for
                    // the name.
                    if (!StringUtil.aR(userName))
                    {
                        parameters.Add(new QueryParameter("username", userName));

                    }



                    // The query text selects the seven columns in QueryUsers order from rows whose
                    // isgroup is NULL or 0 and whose username equals @username, so a group is
                    // never returned here.
                    var found = QueryUsers((storage as DatabaseSettingsStorage), new string(query), parameters);

                    // Only the first row is used; any further rows with the same name are ignored.
                    if (found is TypedStack<UserAccount> && found.GetCount() > 0)
                    {

                        return found.ReadAt(0);

                    }

                }
                else
                {

                    TypedStack<UserAccount> allUsers = LoadAllUsers(storage as ApiSession);

                    for (int index = 0; index < allUsers.GetCount(); ++index)
                    {

                        object entry = allUsers.ReadAt(index);

                        // The entry path returns the first account for which StringUtil.ru returns
                        // true against userName and which is not a group.
                        if (StringUtil.ru(userName, (entry as UserAccount).GetUserName()) && !(entry as UserAccount).IsGroup())
                        {

                            return entry as UserAccount;


                        }

                    }

                }
            }
            finally
            {

                (storage as ApiSession).Close();

            }

            // Reached when neither path returned an account.
            return null;
        }

        /// <summary>
        /// Runs caller-supplied SQL and returns a number taken from the first column of the first
        /// row. On entry storage the query and parameters are not used, and the result is the count
        /// of all entries, groups included.
        /// </summary>
        public static int CountUsers(MIRORELContext context, string query, EvdeFen.Sql.QueryParameterCollection parameters)
        {

            object storage = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));

            DataNode reader = null;

            try
            {

                (storage as ApiSession).Open();

                if (storage is DatabaseSettingsStorage)
                {

                    DatabaseSettingsStorage database = (storage as DatabaseSettingsStorage);

                    reader = database.ExecuteReader(query, parameters);

                    // The body returns on its first pass, so only the first row's first column
                    // matters; its text is handed to StringUtil.Re.
                    while (reader != null && reader.Read())
                    {
                        return StringUtil.Re(ValueHelper2.ConvertToString<object>(reader.GetValue(0), 'Ω', 906));
                    }

                }
                else
                {

                    return LoadAllUsers(storage as ApiSession).GetCount();

                }
            }
            catch (Exception ex)
            {

                // Errors from both paths, including those thrown by LoadAllUsers, are rethrown
                // tagged "GetUserCount".
                throw new MIRORELException("GetUserCount", MimeCodecException.GetExceptionText(ex));

            }
            finally
            {

                if (reader != null)
                {
                    reader.Close();
                }

                (storage as ApiSession).Close();

            }


            // Reached only on the database path, when the reader is null or has no rows, which
            // gives -1.
            return DefaultLimit;

        }

        /// <summary>
        /// Looks up an account by token. Unlike FindUserByName, neither path filters on the group
        /// flag, so a group can be returned.
        /// </summary>
        public static UserAccount FindUserByAuthToken(MIRORELContext context, string token)
        {
            object storage = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));


            try
            {
                (storage as ApiSession).Open();

                if (storage is DatabaseSettingsStorage)
                {


                    // sql variables.
                    char[] query =
					{
						'S',
						'E',
						'L',
						'E',
						'C',
						'T',
						' ',
						'[',
						'u',
						's',
						'e',
						'r',
						'n',
						'a',
						'm',
						'e',
						']',
						',',
						' ',
						'[',
						'm',
						'e',
						't',
						'h',
						'o',
						'd',
						']',
						',',
						' ',
						'[',
						'a',
						'u',
						't',
						'h',
						't',
						'o',
						'k',
						'e',
						'n',
						']',
						',',
						' ',
						'[',
						'a',
						'c',
						't',
						'i',
						'v',
						'e',
						']',
						',',
						' ',
						'[',
						'm',
						'a',
						'x',
						'r',
						'e',
						'q',
						'u',
						'e',
						's',
						't',
						']',
						',',
						' ',
						'[',
						'm',
						'a',
						'x',
						'c',
						'o',
						'n',
						'c',
						'u',
						'r',
						'r',
						'e',
						'n',
						't',
						']',
						',',
						' ',
						'[',
						'i',
						's',
						'g',
						'r',
						'o',
						'u',
						'p',
						']',
						' ',
						'F',
						'R',
						'O',
						'M',
						' ',
						'[',
						'a',
						'p',
						'p',
						'_',
						'u',
						's',
						'e',
						'r',
						's',
						']',
						' ',
						'W',
						'H',
						'E',
						'R',
						'E',
						' ',
						'[',
						'a',
						'u',
						't',
						'h',
						't',
						'o',
						'k',
						'e',
						'n',
						']',
						' ',
						'=',
						' ',
						'@',
						'a',
						'u',
						't',
						'h',
						't',
						'o',
						'k',
						'e',
						'n'
					};

                    QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();

                    // The token parameter is bound only when StringUtil.aR returns false for it.
                    if (!StringUtil.aR(token))
                    {
                        parameters.Add(new QueryParameter("authtoken", token));
                    }

                    // The query text selects the seven columns in QueryUsers order where authtoken
                    // equals @authtoken.
                    var found = QueryUsers((storage as DatabaseSettingsStorage), new string(query), parameters);

                    // Only the first matching row is returned.
                    if (found is TypedStack<UserAccount> && found.GetCount() > 0)
                    {

                        return found.ReadAt(0);

                    }

                }
                else
                {

                    TypedStack<UserAccount> allUsers = LoadAllUsers(storage as ApiSession);

                    // allUsers is tested for null on each pass; the loop returns the first account
                    // for which StringUtil.ru returns true against the token.
                    for (int index = 0; allUsers != null && index < allUsers.GetCount(); ++index)
                    {

                        object entry = allUsers.ReadAt(index);

                        if (StringUtil.ru(token, (entry as UserAccount).GetAuthToken()))
                        {

                            return entry as UserAccount;


                        }

                    }

                }
            }
            finally
            {

                (storage as ApiSession).Close();

            }

            // Reached when neither path returned an account.
            return null;
        }


        /// <summary>
        /// Shared check for SetUserName and SetNewUserName: a name passes only when StringUtil.aR
        /// returns false for it.
        /// </summary>
        private static bool IsValidUserName(string userName)
        {
            return (!StringUtil.aR(userName));
        }

    }
}
