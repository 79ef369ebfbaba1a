using System;
using System.Data.Common;
using MelmeTro;
using MelmeTro.OdataOps;

namespace Asn1Codec
{
    /// <summary>
    /// Builds request items and sends them to the "db" operations (dbQuery, dbListTables and the
    /// rest), then collects the resulting items.
    /// </summary>
    public class SqliteQueries
    {
        public const int EnforceParameterized = 1;
        public const int DefaultMode = 0;
        public const int ParameterizedMode = 1;
        public const int NonParameterizedMode = 2;

        // database agent connection input
        public const string ConnectionInputInfo = "<input name='conn' desc='The connection string' />";
        public const string ConnectionKey = "conn";

        public const string DefaultProvider = "System.Data.SQLite";
        public const string SqliteProviderName = "System.Data.SQLite";

        // database agent provider input
        public const string ProviderInputInfo = "<input name='provider' desc='The database provider' default='System.Data.SQLite' />";
        public const string ProviderKey = "provider";

        public static MIRORELItem[] RunQuery(MIRORELContext ctx, String providerClass, String connection, String query, String transactionid)
        {
            return RunQueryWithItem(ctx, providerClass, connection, query, transactionid, null);
        }

        public static MIRORELItem[] RunQueryWithItem(MIRORELContext ctx, String providerClass, String connection, String query, String transactionid, MIRORELItem parameters)
        {
            return RunQueryCore(ctx, providerClass, connection, query, transactionid, parameters, DefaultMode);
        }

        public static MIRORELItem[] RunQueryCore(MIRORELContext ctx, String providerClass, String connection, String query, String transactionid, MIRORELItem parameters, int parameterized)
        {
            String CONST_CALL = "Query";
            MIRORELItem item = ctx.CreateItem();
            SetItemAttr(item, providerClass, connection, transactionid, parameters, parameterized);
            item.SetAttr("query", query);
            return ExecOp(ctx, CONST_CALL, item, ctx.CreateItem(), ctx.CreateItem());
        }

        public static MIRORELItem[] GetItems(MIRORELContext ctx, String connection, String query, int caching)
        {
            return GetItemsWithParent(ctx, connection, query, caching, null);
        }

        public static MIRORELItem[] GetItemsWithParent(MIRORELContext ctx, String connection, String query, int caching, MIRORELItem parameters)
        {
            return GetItemsCore(ctx, connection, query, caching, parameters, DefaultMode);
        }

        public static MIRORELItem[] GetItemsCore(MIRORELContext ctx, String connection, String query, int caching, MIRORELItem parameters, int parameterized)
        {
            // With an empty provider, SetItemAttr falls back to SQLite, and there is no
            // transaction.
            return RunQueryCore(ctx, "", connection, query, "", parameters, parameterized);
        }

        public static MIRORELItem[] BeginTransaction(MIRORELContext ctx, string providerClass, String connection, String transactionid)
        {
            // Transactions are only sent for the SQLite provider while it is available; any other
            // case returns null instead of items.
            if (providerClass == null
                || !string.Equals(providerClass.ToLower(), SqliteProviderName.ToLower())
                || !IsCacheEnabled())
            {
                return null;
            }
            String CONST_CALL = "BeginTransaction";
            MIRORELItem item = ctx.CreateItem();
            SetItemAttr(item, providerClass, connection, transactionid, null, NonParameterizedMode);
            return ExecOp(ctx, CONST_CALL, item, ctx.CreateItem(), ctx.CreateItem());
        }

        public static MIRORELItem[] EndTransaction(MIRORELContext ctx, string providerClass, String connection, String transactionid, bool commit)
        {
            if (providerClass == null
                || !string.Equals(providerClass.ToLower(), SqliteProviderName.ToLower())
                || !IsCacheEnabled())
            {
                return null;
            }

            String CONST_CALL = "EndTransaction";
            MIRORELItem item = ctx.CreateItem();
            SetItemAttr(item, providerClass, connection, transactionid, null, NonParameterizedMode);
            if (commit)
            {
                item.SetAttr("transactionaction", "commit");
            }
            else
            {
                item.SetAttr("transactionaction", "rollback");
            }
            return ExecOp(ctx, CONST_CALL, item, ctx.CreateItem(), ctx.CreateItem());
        }

        public static MIRORELItem[] ListTables(MIRORELContext ctx, String providerClass, String connection)
        {
            String CONST_CALL = "ListTables";
            MIRORELItem item = ctx.CreateItem();
            SetItemAttr(item, providerClass, connection, "", null, NonParameterizedMode);
            return ExecOp(ctx, CONST_CALL, item, ctx.CreateItem(), ctx.CreateItem());
        }

        public static MIRORELItem[] ListTablesDefault(MIRORELContext ctx, String connection, int caching)
        {
            // A null provider falls back to SQLite in SetItemAttr; the caching argument is not
            // used.
            MIRORELItem[] items = ListTables(ctx, null, connection);
            return items;
        }

        static void SetItemAttr(MIRORELItem item, string providerClass, String connection, String transactionid, MIRORELItem parameters, int parameterized)
        {
            // A null or empty provider becomes the SQLite provider, so every call names one.
            if (StringUtil.IsNullOrEmpty(providerClass))
            {
                providerClass = "System.Data.SQLite";
            }
            item.SetAttr("provider", providerClass);
            item.SetAttr("database", "");
            item.SetAttr(ConnectionKey, connection);
            item.SetAttr("username", "");
            item.SetAttr("password", "");
            item.SetAttr("transactionid", transactionid);
            if (parameters != null)
            {
                // Parameters are copied by index, so paramname[i] stays paired with paramvalue[i].
                int c = parameters.GetAttrCount("paramname");
                for (int i = 0; i < c; i++)
                {
                    item.SetAttr("paramname", parameters.GetAttr("paramname", i), i);
                    item.SetAttr("paramvalue", parameters.GetAttr("paramvalue", i), i);
                }
            }
            // DefaultMode sets no flag at all, which leaves the server's own policy in force.
            switch (parameterized)
            {
                case ParameterizedMode:
                    item.SetAttr("enforceparameterizedquery", "true");
                    break;
                case NonParameterizedMode:
                    item.SetAttr("enforceparameterizedquery", "false");
                    break;
                default:
                    // do nothing, server mode.
                    break;
            }
        }

        static MIRORELItem[] ExecOp(MIRORELContext ctx, String action, MIRORELItem item, MIRORELItem input, MIRORELItem output)
        {
            string conn = "db";
            item.SetAttr(ConnectionKey, HandleConn(item.GetAttr("provider"), item.GetAttr(ConnectionKey)));
            ItemCollector2 rc = new ItemCollector2(ctx, conn);
            // The action name gets the "db" prefix, for example "Query" becomes "dbQuery".
            ctx.Call(conn + action, item, rc, input, output);
            return rc.ToItemArray();
        }

        static String HandleConn(String providerClass, String conn)
        {
            if (string.Equals(SqliteProviderName, providerClass, StringComparison.CurrentCultureIgnoreCase) &&
                conn != null)
            {
                // A lowercased copy is used so that the IndexOf checks below match any
                // casing; the string itself, file paths included, keeps its case.
                string lowerConn = conn.ToLower();
                if (IsCacheEnabled())
                {
                    // A setting already in the string is kept; only missing keys are appended.
                    if (lowerConn.IndexOf("synchronous=") < 0)
                    {
                        // https://sqlite.org/pragma.html#pragma_synchronous
                        // It is either NORMAL or OFF (1 or 0). The values FULL (2) and EXTRA (3) are also allowed. 
                        // When synchronous is OFF (0), SQLite continues without syncing as soon as it has handed data off to the operating system. 
                        // If the application running SQLite crashes, the data will be safe, but the database might become corrupted 
                        // if the operating system crashes or the computer loses power before that data has been written to the disk surface. 
                        // On the other hand, commits can be orders of magnitude faster with synchronous OFF.
                        conn += ";synchronous=normal;";
                    }
                    if (lowerConn.IndexOf("journal mode=") < 0)
                    {
                        // https://sqlite.org/pragma.html#pragma_journal_mode
                        // Write transactions are very fast since they only involve writing the content once (versus twice for rollback-journal transactions) and because the writes are all sequential. 
                        // Further transactions are typically faster since the WAL file will have already been created and there is no need to repeatedly open and close the WAL file. 
                        // WAL does have disadvantages: 
                        // A disk read is required in order to begin a read transaction (to create the read-mark). 
                        // With the legacy journal mode, read transactions begin with a single system call - usually an fstat() to verify that the rollback journal file does not exist. WAL mode adds one additional system call - another fstat() to verify that the WAL file is unchanged. 
                        conn = conn + ";journal mode=WAL;";
                    }
                }
            }
            return conn;
        }

        /// <summary>
        /// The provider lookup happens once and the result is cached in static fields; a lookup
        /// that fails or throws disables SQLite for the rest of the process.
        /// </summary>
        static bool IsCacheEnabled()
        {
            if (IsCache)
            {
                return ICache;
            }

            try
            {
                if (DbProviderFactories.GetFactory("System.Data.SQLite") == null)
                {
                    ICache = false;
                }
            }
            catch
            {
                ICache = false;
            }

            IsCache = true;
            return ICache;
        }

        static bool ICache = true;
        static bool IsCache = false;
    }

    #region Result

    /// <summary>
    /// Receives items from a db operation and stores copies with the "db:" prefix removed from
    /// attribute names.
    /// </summary>
    internal sealed partial class ItemCollector2 : MIRORELCallback
    {
        ReadSchema.ReadState state;

        public ItemCollector2(MIRORELContext ctx, string conn)
        {
            state = new ReadSchema.ReadState();
            state.Handler = new ObjectStack2();
            state.Context = ctx;
            state.Name = conn;
        }

        public void FireItem(MIRORELItem item)
        {
            MIRORELItem extItem = state.Context.CreateItem();
            // Only attributes carrying the connection prefix are copied, so a name like "db:id"
            // becomes "id".
            string[] itemSysAttrs = item.ListAttrs(state.Name + ":*");
            int l = itemSysAttrs.Length;

            // copy all prefixed attributes from source item to destination one, without the prefix.
            for (int i = 0; i < l; i++)
            {
                string name = itemSysAttrs[i];
                string name2 = name;
                if (name.IndexOf(":") >= 0)
                {
                    name2 = name.Substring(name.IndexOf(":") + 1);
                }

                extItem.SetAttr(name2, item.GetAttr(name));
            }

            // The transaction id is carried over separately, since it has no prefix and callers
            // need it for EndTransaction.
            if (!StringUtil.IsNullOrEmpty(item.GetAttr("transactionid")))
            {
                extItem.SetAttr("transactionid", item.GetAttr("transactionid"));
            }

            state.Handler.Add(extItem);
        }

        public MIRORELItem[] ToItemArray()
        {
            MIRORELItem[] items = new MIRORELItem[state.Handler.GetCount()];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = (MIRORELItem)state.Handler.ReadAt(i);
            }
            return items;
        }

        internal sealed class CollectorState
        {
            internal TypedStack<string> AttributeNames;
            internal TypedHashtable<string, MIRORELItem> ItemMap;
            internal bool IsReady;
        }
    }
    #endregion
}
