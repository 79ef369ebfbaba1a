/*
 * Writes query results into a cache table, first making sure the table exists and matches the
 * source columns. Write creates one ExportState per instance, which carries the column list, a
 * backup handle and the created and truncated flags from PrepareSchema to WriteRows. PrepareSchema
 * reads the existing columns. It then either creates the table or compares it with the source and
 * applies column adds, renames, size changes and drops, through Sqlite-dialect statements or
 * hand-built ALTER text. WriteRows may truncate the table and picks a row writer from the action
 * and the state. If writing fails, it hands the table to the backup before rethrowing.
 */
using System;
using dbops;
namespace kwo170n
{
    //TABLE HELPER
    internal class CacheTableWriter : nuF
    {
        /// <summary>
        /// Row-writing actions. ResolveAction may downgrade the first two to ActionInsertOnly, and
        /// CreateWriter maps each one to its own writer type.
        /// </summary>
        public const int ActionUpsert = 0;
        public const int ActionUpdate = 1;
        public const int ActionInsertOnly = 2;
        protected internal RealDbDataAccess DataAccess;
        protected internal IProviderLog Logger;
        /// <summary>
        /// Null until the first Write; after that it is shared by every later call on this
        /// instance.
        /// </summary>
        protected internal ExportState State;
        /// <summary>
        /// The configured action. WriteRows works on a local copy, so a downgrade never changes
        /// this field.
        /// </summary>
        private int action;
        /// <summary>
        /// Defaults the action to ActionUpsert.
        /// </summary>
        public CacheTableWriter(RealDbDataAccess dataAccess, IProviderLog logger)
            : this(dataAccess, logger, ActionUpsert)
        {
        }
        /// <summary>
        /// Its o value is handed to the row writer on every WriteRows call. The main constructor
        /// sets it to true, and SetWriterOption can change it later.
        /// </summary>
        private CH.w writerOptions = new CH.w();
        public CacheTableWriter(RealDbDataAccess dataAccess, IProviderLog logger, int action)
        {
            DataAccess = dataAccess;
            Logger = logger;
            this.action = action;
            State = null;
            writerOptions.o = true;
        }
        public void SetWriterOption(bool value)
        {
            writerOptions.o = value;
        }
        /// <summary>
        /// Runs in a fixed order. Schema preparation, when options.f(1) is true, must fill
        /// State.Columns before WriteRows runs, because ResolveAction and the writer read that
        /// list. When options.M is 1 or less, no rows are written and a new default nid is
        /// returned.
        /// </summary>
        public virtual nid Write(IResultCursor reader, StatementTable table, niS options)
        {
            // State is created on first use and kept across calls, so TableCreated and TableTruncated
            // carry over to later writes on this instance; a cleaned-up Backup does not.
            if (State == null)
            {
                State = new ExportState();
            }
            nid result = new nid();
            if (options.f(1))
            {
                // Each call with options.f(1) replaces the column list held in State.
                State.Columns = PrepareSchema(State, table, reader.GetMetadata(), options);
            }
            if (options.M > 1)
            {
                result = WriteRows(reader, table, options);
            }
            // When options.b is false, the backup left by PrepareSchema or TruncateTable is passed
            // to v(table) and then dropped, so the next Write starts without one. When options.b
            // is true, the backup is kept for a later call.
            if (!options.b)
            {
                if (State.Backup != null)
                {
                    State.Backup.v(table);
                    State.Backup = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Truncation happens before the try, so a failed truncate is rethrown by TruncateTable
        /// without reaching the catch below.
        /// </summary>
        protected internal virtual nid WriteRows(IResultCursor reader, StatementTable table, niS options)
        {
            int currentAction = action;
            // Only a table not created by this state is truncated, since a freshly created table
            // is already empty. The test reads TableCreated, not TableTruncated, so every call
            // with options.X(1) on an existing table truncates again.
            if (options.X(1) && !State.TableCreated)
            {
                TruncateTable(State, table);
            }
            try
            {
                if (options.f(2))
                {
                    // With options.f(2), the action may be downgraded for this call only; see
                    // ResolveAction.
                    currentAction = ResolveAction(Logger, table, State, currentAction);
                }
                ETv writer = CreateWriter(options, currentAction);
                writer.y(writerOptions.o);
                return writer.M(reader, table, State.Columns, options);
            }
            catch (Exception)
            {
                // On any writer failure, the backup, if one exists, is given the table through nl,
                // and the exception is then rethrown unchanged.
                if (State.Backup != null)
                {
                    State.Backup.nl(table);
                }
                throw;
            }
        }
        /// <summary>
        /// Returns the cache table's column list as it stands after any creation or schema change.
        /// </summary>
        protected internal virtual ColumnDescription[] PrepareSchema(ExportState state, StatementTable table, ColumnDescription[] metadata, niS options)
        {
            object existing;
            // If the column lookup throws, the table is treated as missing, so it is then created.
            try
            {
                existing = DataAccess.GetColumns(table.y(), table.v(), table.f());
            }
            catch (Exception)
            {
                existing = null;
            }
            // An empty or non-array result also counts as no table. For example, a zero-length
            // array leads straight to CreateTable.
            bool tableExists = existing is ColumnDescription[] && ((ColumnDescription[])existing).Length > 0;
            // With options.r(1), an existing table is backed up through ETw and then treated as
            // absent. It is therefore created again from the source metadata, and the TableCreated
            // flag later stops WriteRows from truncating it.
            if (tableExists && options.r(1))
            {
                state.Backup = new ETw(DataAccess, Logger);
                Log(4, "", "Backup the table '{0}'", new string[] { table.L() });
                state.Backup.nA(table);
                tableExists = false;
            }
            bool reload = false;
            if (tableExists)
            {
                if (UpdateSchema(table, metadata, (ColumnDescription[])existing, options))
                {
                    reload = true;
                }
            }
            else
            {
                // CreateTable throws when metadata is null or empty, so source columns must be
                // supplied for this branch.
                table = CreateTable(table, metadata);
                reload = true;
                state.TableCreated = true;
            }
            // Columns are read again after a create or a change, so the returned list matches the
            // real table rather than the source metadata.
            if (reload)
            {
                existing = DataAccess.GetColumns(table.y(), table.v(), table.f());
            }
            return (ColumnDescription[])existing;
        }
        /// <summary>
        /// Reuses a backup already made by PrepareSchema; otherwise it makes an ETY backup before
        /// truncating.
        /// </summary>
        protected internal virtual void TruncateTable(ExportState state, StatementTable table)
        {
            if (state.Backup == null)
            {
                state.Backup = new ETY(DataAccess, Logger);
                Log(4, "", "Backup the table '{0}'", new string[] { table.L() });
                state.Backup.nA(table);
            }
            Log(4, "", "Truncate the table '{0}'.", new string[] { table.L() });
            try
            {
                ETa.m(DataAccess, table);
                // Set only when the truncate succeeds. ResolveAction reads it to switch to
                // insert-only writes.
                state.TableTruncated = true;
            }
            catch (Exception)
            {
                Log(4, "", "Unable to truncate the table '{0}'.", new string[] { table.L() });
                throw;
            }
        }
        /// <summary>
        /// Builds a CREATE TABLE statement object from the column descriptions, renders it in the
        /// Sqlite dialect and runs it. The same table object that came in is returned.
        /// </summary>
        protected internal virtual StatementTable CreateTable(StatementTable table, ColumnDescription[] columns)
        {
            if (table == null || columns == null || columns.Length < 1)
            {
                throw new Exception("Lack of table name or the column information for creating table.");
            }
            CloneableList<ColumnDeclaration> definitions = new CloneableList<ColumnDeclaration>();
            foreach (ColumnDescription column in columns)
            {
                ColumnDeclaration definition = new ColumnDeclaration();
                // The alias r() is used as the column name when present, with P() as the fallback.
                // AddColumn uses the same rule, which fits CompareSchemas matching on r() first.
                definition.R = column.r() == null ? column.P() : column.r();
                definition.p = Egp.r(column.m());
                definition.v = ConcatProxy.K<object, object>("", (object)column.Q(), '\u001C', 'c');
                definition.n = ConcatProxy.K<object, object>("", (object)column.X(), 'Ŧ', 'ę');
                definition.K = column.ai();
                definition.H = column.af();
                definition.c = false;
                // Columns whose av() is true get the AutoIncrement marker; all others get an empty
                // string.
                definition.d = column.av() ? "AutoIncrement" : "";
                definitions.Add(definition);
            }
            ERu statement = new ERu((njv)null);
            statement.Wh(table);
            statement.v(definitions);
            nTw dialect = nTw.K("Sqlite") as nTw;
            ESa query = new ESa(EFX.m(dialect.qf(statement)), 1);
            LogQuery(Logger, 4, query.y(), null);
            object result = null;
            try
            {
                result = DataAccess.ExecuteQuery(query, new StatementParameterList(), 0);
            }
            finally
            {
                // If the query result is a cursor, it is closed here. Errors from Close are
                // swallowed so they cannot replace an exception thrown by ExecuteQuery.
                IResultCursor resultReader = result as IResultCursor;
                if (resultReader != null)
                {
                    try
                    {
                        resultReader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return table;
        }
        /// <summary>
        /// Returns true when a column was added, renamed, resized or dropped.
        /// </summary>
        protected internal virtual bool UpdateSchema(StatementTable table, ColumnDescription[] sourceColumns, ColumnDescription[] cachedColumns, niS options)
        {
            // A null list on either side leaves nothing to compare, so no change is made and false
            // is returned.
            if (sourceColumns == null || cachedColumns == null)
            {
                return false;
            }
            // options.v decides whether column names are matched case-insensitively.
            SchemaDiff diff = CompareSchemas(sourceColumns, cachedColumns, options.v);
            bool modified = false;
            foreach (ColumnDescription column in diff.Added)
            {
                // Unless options.r(2) allows adds, any added column aborts the update with an
                // exception. The check is the same for every column, so the first added column
                // decides.
                if (!options.r(2))
                {
                    throw ProviderMessages.T("", "Unable to cache data. The table schema has been modified.", new object[0]);
                }
                try
                {
                    AddColumn(table, column);
                    if (Logger != null)
                    {
                        Logger.q(RealDbDataAccess.VERBOSITY_INFO, "", "The column [{0}] has been added to the schema.", new string[] { column.r() });
                    }
                    modified = true;
                }
                catch (Exception ex)
                {
                    if (Logger != null)
                    {
                        Logger.q(RealDbDataAccess.VERBOSITY_ERROR, "", "Unable to add the column [{0}] to the schema. {1}", new string[] { column.r(), StringTools.FK(ex) });
                    }
                    // Failures are logged and rethrown. Changes applied in earlier iterations stay
                    // in place.
                    throw;
                }
            }
            foreach (ColumnChange change in diff.Changed)
            {
                if (change.Has(ColumnChange.NameChanged))
                {
                    // Without options.r(8), a name mismatch skips the rest of this change,
                    // including its type and size checks.
                    if (!options.r(8))
                    {
                        continue;
                    }
                    if (Logger != null)
                    {
                        Logger.q(RealDbDataAccess.VERBOSITY_WARNING, "", "Column name '{0}' does not match the name '{1}' found in the cache.", new string[] { change.Source.r(), change.Cached.P() });
                    }
                    try
                    {
                        RenameColumn(table, change.Cached, change.Source);
                        if (Logger != null)
                        {
                            Logger.q(RealDbDataAccess.VERBOSITY_INFO, "", "The column [{0}] has been modify from the schema.", new string[] { change.Source.r() });
                        }
                        modified = true;
                    }
                    catch (Exception ex)
                    {
                        if (Logger != null)
                        {
                            Logger.q(RealDbDataAccess.VERBOSITY_ERROR, "", "Unable to modify the column [{0}] from the schema. {1}", new string[] { change.Source.r(), StringTools.FK(ex) });
                        }
                        throw;
                    }
                }
                // With options.r(32), a type change is only logged: the table is not altered and
                // modified is not set. Because of the else, a size change on the same column is
                // then not applied either.
                if (change.Has(ColumnChange.TypeChanged))
                {
                    if (!options.r(32))
                    {
                        continue;
                    }
                    if (Logger != null)
                    {
                        Logger.q(RealDbDataAccess.VERBOSITY_WARNING, "", "Column {0} datatype '{1}' does not match the datatype found in the cache ({2}).", new string[] { change.Source.r(), change.Source.ab(), change.Cached.ab() });
                    }
                }
                else if (change.Has(ColumnChange.SizeChanged))
                {
                    // Size changes need options.r(16) and are applied through AlterColumn.
                    if (!options.r(16))
                    {
                        continue;
                    }
                    if (Logger != null)
                    {
                        Logger.q(RealDbDataAccess.VERBOSITY_WARNING, "", "Column {0} size ({1}) does not match the column size found in the cache ({2}).", new string[] { change.Source.r(), ConcatProxy.K<object, object>((object)change.Source.Q(), "", '\u0096', 'é'), ConcatProxy.K<object, object>((object)change.Cached.Q(), "", 'Ķ', 'ŉ') });
                    }
                    try
                    {
                        AlterColumn(table, change.Cached, change.Source);
                        if (Logger != null)
                        {
                            Logger.q(RealDbDataAccess.VERBOSITY_INFO, "", "The column [{0}] has been modify from the schema.", new string[] { change.Source.r() });
                        }
                        modified = true;
                    }
                    catch (Exception ex)
                    {
                        if (Logger != null)
                        {
                            Logger.q(RealDbDataAccess.VERBOSITY_ERROR, "", "Unable to modify the column [{0}] from the schema. {1}", new string[] { change.Source.r(), StringTools.FK(ex) });
                        }
                        throw;
                    }
                }
            }
            foreach (ColumnDescription column in diff.Removed)
            {
                // Cached columns that no longer appear in the source are dropped only with
                // options.r(4); otherwise they are left as they are.
                if (options.r(4))
                {
                    try
                    {
                        DropColumn(table, column);
                        modified = true;
                        if (Logger != null)
                        {
                            Logger.q(RealDbDataAccess.VERBOSITY_INFO, "", "The column [{0}] has been drop from the schema.", new string[] { column.r() });
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Logger != null)
                        {
                            Logger.q(RealDbDataAccess.VERBOSITY_ERROR, "", "Unable to drop the column [{0}] from the schema. {1}", new string[] { column.r(), StringTools.FK(ex) });
                        }
                        throw;
                    }
                }
            }
            return modified;
        }
        /// <summary>
        /// Builds one column declaration by the same rules as CreateTable and issues it as an ALTER
        /// TABLE add clause rendered in the Sqlite dialect.
        /// </summary>
        protected internal virtual void AddColumn(StatementTable table, ColumnDescription column)
        {
            if (table == null || column == null)
            {
                throw new Exception("Lack of table name or the column information for adding column.");
            }
            ColumnDeclaration definition = new ColumnDeclaration();
            definition.R = column.r() == null ? column.P() : column.r();
            definition.p = Egp.r(column.m());
            definition.v = ConcatProxy.K<object, object>("", (object)column.Q(), '\u001A', 'e');
            definition.n = ConcatProxy.K<object, object>("", (object)column.X(), '̯', '͐');
            definition.K = column.ai();
            definition.H = column.af();
            definition.c = false;
            definition.d = column.av() ? "AutoIncrement" : "";
            CloneableList<ColumnDeclaration> definitions = new CloneableList<ColumnDeclaration>();
            definitions.Add(definition);
            AddColumnClause addClause = new AddColumnClause(definitions, false, false);
            ERR statement = new ERR(false, (AlterTableActionClause)addClause);
            statement.Wh(table);
            nTw dialect = nTw.K("Sqlite") as nTw;
            ESa query = new ESa(EFX.m(dialect.qf(statement)), 1);
            LogQuery(Logger, 4, query.y(), null);
            object result = null;
            try
            {
                result = DataAccess.ExecuteQuery(query, new StatementParameterList(), 0);
            }
            finally
            {
                IResultCursor resultReader = result as IResultCursor;
                if (resultReader != null)
                {
                    try
                    {
                        resultReader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the add and drop helpers, this builds the SQL text by hand. It emits ALTER TABLE
        /// with the name from table.J('[', ']'), then ALTER COLUMN with the bracketed cached name
        /// P(), then newColumn.ab() followed by Q() and X() in parentheses.
        /// </summary>
        protected internal virtual void AlterColumn(StatementTable table, ColumnDescription oldColumn, ColumnDescription newColumn)
        {
            if (table == null || oldColumn == null || newColumn == null)
            {
                throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
            }
            EF sql = new EF();
            sql.l("ALTER TABLE ").l(table.J('[', ']'));
            sql.l(" ALTER COLUMN [").l(oldColumn.P()).l("] ");
            sql.l(newColumn.ab()).l("(").l(ConcatProxy.K<object, object>("", (object)newColumn.Q(), 'ͪ', '̕')).l(", ").l(ConcatProxy.K<object, object>("", (object)newColumn.X(), 'ƥ', 'ǚ')).l(")");
            ESa query = new ESa(EFX.m(nXk.Y<object>(sql, 469, 'Ƙ')), 1);
            LogQuery(Logger, 4, query.y(), null);
            object result = null;
            try
            {
                result = DataAccess.ExecuteQuery(query, new StatementParameterList(), 0);
            }
            finally
            {
                IResultCursor resultReader = result as IResultCursor;
                if (resultReader != null)
                {
                    try
                    {
                        resultReader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Renames the cached column P() to the source alias r(). Unlike the other schema helpers,
        /// it does not pass its query to LogQuery.
        /// </summary>
        protected internal virtual void RenameColumn(StatementTable table, ColumnDescription oldColumn, ColumnDescription newColumn)
        {
            if (table == null || oldColumn == null || newColumn == null)
            {
                throw new Exception("Lack of the table name or the column information for changing column name.");
            }
            EF sql = new EF();
            sql.l("ALTER TABLE ").l(table.J('[', ']'));
            sql.l(" RENAME COLUMN [").l(oldColumn.P()).l("] TO [").l(newColumn.r()).l("]");
            ESa query = new ESa(EFX.m(nXk.Y<object>(sql, 482, 'Ư')), 1);
            object result = null;
            try
            {
                result = DataAccess.ExecuteQuery(query, new StatementParameterList(), 0);
            }
            finally
            {
                IResultCursor resultReader = result as IResultCursor;
                if (resultReader != null)
                {
                    try
                    {
                        resultReader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// The column is identified by P() alone; a declaration carrying only that name is all the
        /// drop clause is given.
        /// </summary>
        protected internal virtual void DropColumn(StatementTable table, ColumnDescription column)
        {
            string columnName = column.P();
            if (table == null || StringTools.jd(columnName))
            {
                throw new Exception("Lack of the table name or the column name for dropping column.");
            }
            ColumnDeclaration definition = new ColumnDeclaration();
            CloneableList<ColumnDeclaration> definitions = new CloneableList<ColumnDeclaration>();
            definitions.Add(definition);
            definition.R = columnName;
            DropColumnClause dropClause = new DropColumnClause(definitions, false);
            ERR statement = new ERR(false, (AlterTableActionClause)dropClause);
            statement.Wh(table);
            nTw dialect = nTw.K("Sqlite") as nTw;
            ESa query = new ESa(EFX.m(dialect.qf(statement)), 1);
            LogQuery(Logger, 4, query.y(), null);
            object result = null;
            try
            {
                result = DataAccess.ExecuteQuery(query, new StatementParameterList(), 0);
            }
            finally
            {
                IResultCursor resultReader = result as IResultCursor;
                if (resultReader != null)
                {
                    try
                    {
                        resultReader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Compares only the m() values, so any difference there counts as a type change.
        /// </summary>
        protected internal virtual int CompareType(ColumnDescription source, ColumnDescription cached)
        {
            int flags;
            if (source.m() != cached.m())
            {
                flags = ColumnChange.TypeChanged;
            }
            else
            {
                flags = ColumnChange.None;
            }
            return flags;
        }
        protected internal virtual int CompareSize(ColumnDescription source, ColumnDescription cached)
        {
            // Only growth is reported, and only when the source m() is 16. For example, a source
            // Q() of 50 against a cached 30 gives SizeChanged, while 20 against 30 gives None, so
            // a cache column is never shrunk.
            if (source.m() == 16 && source.Q() > cached.Q())
            {
                return ColumnChange.SizeChanged;
            }
            return ColumnChange.None;
        }
        /// <summary>
        /// Flags are OR-combined, so one ColumnChange can carry the name, type and size bits at
        /// once.
        /// </summary>
        protected internal virtual ColumnChange CompareColumn(ColumnDescription source, ColumnDescription cached, bool ignoreCase)
        {
            int flags = ColumnChange.None;
            string sourceName = source.P();
            string sourceAlias = source.r();
            string cachedName = cached.P();
            // A name change is flagged when the cached name matches the source P() but not its
            // alias r(). For example, P() "Price", r() "Cost" and cached "Price" gives
            // NameChanged, and RenameColumn later renames the column to "Cost".
            if (!ETa.f(sourceAlias, cachedName, ignoreCase) && ETa.f(sourceName, cachedName, ignoreCase))
            {
                flags |= ColumnChange.NameChanged;
            }
            flags |= CompareType(source, cached);
            flags |= CompareSize(source, cached);
            return new ColumnChange(source, cached, flags);
        }
        /// <summary>
        /// Does nothing when no logger was supplied.
        /// </summary>
        protected internal void Log(int verbosity, string category, string format, string[] args)
        {
            if (Logger != null)
            {
                Logger.q(verbosity, category, format, args);
            }
        }
        /// <summary>
        /// Produces a comma-separated list of name='value' pairs for the query log.
        /// </summary>
        protected internal static string FormatParameters(StatementParameterList parameters)
        {
            EF text = new EF();
            if (parameters != null)
            {
                int index = 1;
                CloneableListEnumerator<StatementParameter> enumerator = parameters.g() as CloneableListEnumerator<StatementParameter>;
                try
                {
                    while (enumerator.MoveNext())
                    {
                        StatementParameter parameter = enumerator.i;
                        if (text.x > 0)
                        {
                            text.l(",");
                        }
                        // Unnamed parameters get a name built from "p" and the parameter's 1-based
                        // position.
                        object name = parameter.S() == null ? ConcatProxy.K<object, object>("p", (object)index, 'Η', 'Ϩ') : parameter.S();
                        // Any value that is not a string, including null, is shown as NULL.
                        string value = parameter.a() as string;
                        if (value == null)
                        {
                            value = "NULL";
                        }
                        text.l(name as string).l("=").l("'").l(value).l("'");
                        index++;
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            return nXk.Y<object>(text, 670, '˓');
        }
        /// <summary>
        /// Does nothing without a logger or a query. The Args part is added only when the formatted
        /// parameter text passes the StringTools.jd check.
        /// </summary>
        protected internal static void LogQuery(IProviderLog logger, int verbosity, EFX query, StatementParameterList parameters)
        {
            if (logger == null || query == null)
            {
                return;
            }
            EF message = new EF();
            message.l(ProviderLogMessages.E("Executing cache query: [{0}]", new object[] { query.C() }));
            string args = FormatParameters(parameters);
            if (!StringTools.jd(args))
            {
                message.l(" ").l(ProviderLogMessages.E("Args: [{0}].", new object[] { args }));
            }
            logger.xx(verbosity, "", nXk.Y<object>(message, 428, 'ǡ'));
        }
        /// <summary>
        /// Downgrades ActionUpsert or ActionUpdate to ActionInsertOnly when this state created or
        /// truncated the table, or when no column in state.Columns has af() true. ActionInsertOnly
        /// and any other value pass through unchanged. state.Columns must already be set, because
        /// it is iterated without a null check.
        /// </summary>
        private static int ResolveAction(IProviderLog logger, StatementTable table, ExportState state, int action)
        {
            if (action == ActionUpsert || action == ActionUpdate)
            {
                if (state.TableCreated || state.TableTruncated)
                {
                    return ActionInsertOnly;
                }
                bool hasKey = false;
                foreach (ColumnDescription column in state.Columns)
                {
                    if (column.af())
                    {
                        hasKey = true;
                        break;
                    }
                }
                if (!hasKey)
                {
                    if (logger != null)
                    {
                        logger.xx(RealDbDataAccess.VERBOSITY_INFO, "Info", RvB.J<string, string, string>("Optimize the action to Insert Only since there's no primary key found in the table '", table.J('[', ']'), "'", '\u0002', 52));
                    }
                    return ActionInsertOnly;
                }
            }
            return action;
        }
        /// <summary>
        /// Matches each source column to a cached column, first by alias r() and then by P(). Each
        /// matched cached column is taken out of remaining, and whatever is left becomes Removed.
        /// Unmatched source columns become Added, and a match counts as Changed only when at least
        /// one flag is set.
        /// </summary>
        private SchemaDiff CompareSchemas(ColumnDescription[] sourceColumns, ColumnDescription[] cachedColumns, bool ignoreCase)
        {
            ng<ColumnDescription> added = new ng<ColumnDescription>();
            ng<ColumnChange> changed = new ng<ColumnChange>();
            npw remaining = new npw(cachedColumns);
            foreach (ColumnDescription column in sourceColumns)
            {
                int index = ETa.P(cachedColumns, column.r(), ignoreCase);
                if (index == -1)
                {
                    index = ETa.P(cachedColumns, column.P(), ignoreCase);
                }
                if (index > -1)
                {
                    ColumnDescription cached = cachedColumns[index];
                    ColumnChange change = CompareColumn(column, cached, ignoreCase);
                    remaining.u(cached);
                    if (change.Flags > 0)
                    {
                        changed.Add(change);
                    }
                }
                else
                {
                    added.Add(column);
                }
            }
            SchemaDiff diff = new SchemaDiff();
            diff.Added = added.m();
            diff.Changed = changed.m();
            diff.Removed = remaining.S();
            return diff;
        }
        /// <summary>
        /// The action matters only when options.f(2) is true. An unknown action falls back to ETL,
        /// and so does the case where neither f(2) nor f(4) is true.
        /// </summary>
        private ETv CreateWriter(niS options, int action)
        {
            if (options.f(2))
            {
                switch (action)
                {
                    case ActionUpsert:
                        return new ETL(DataAccess, Logger);
                    case ActionUpdate:
                        return new ETH(DataAccess, Logger);
                    case ActionInsertOnly:
                        return new ETp(DataAccess, Logger);
                }
                return new ETL(DataAccess, Logger);
            }
            if (options.f(4))
            {
                return new ETT(DataAccess, Logger);
            }
            return new ETL(DataAccess, Logger);
        }
        /// <summary>
        /// Result of CompareSchemas, which UpdateSchema reads in the order Added, Changed, Removed.
        /// </summary>
        internal sealed class SchemaDiff
        {
            public ColumnDescription[] Added;
            public ColumnDescription[] Removed;
            public ColumnChange[] Changed;
            public SchemaDiff()
            {
            }
        }
        /// <summary>
        /// Per-instance state read and written by Write, PrepareSchema, TruncateTable, WriteRows
        /// and ResolveAction.
        /// </summary>
        internal sealed class ExportState
        {
            /// <summary>
            /// Set by PrepareSchema (ETw) or TruncateTable (ETY). Write clears it after cleanup
            /// when options.b is false.
            /// </summary>
            public ETj Backup;
            public ColumnDescription[] Columns;
            public bool TableCreated;
            public bool TableTruncated;
            public ExportState()
            {
                Backup = null;
                Columns = null;
                TableCreated = false;
                TableTruncated = false;
            }
        }
    }
}
