/*
 * Runs database commands and exposes their results as DataNode objects. DbCommandBase keeps
 * command text, type, timeout and an ordered CommandParameter list. On each call it builds an
 * IDbCommand on the inner connection of a DbConnectionWrapper and binds the parameters through the
 * abstract BindParameter. ExecuteReader3 returns either one DataReaderNode over the main reader or
 * a NodeCursor whose children wrap reader-valued output parameters. ReadOutputs then reads output
 * values from that same Command into a node's name/value fields, so it has to run after
 * ExecuteReader3. DbConnectionBase owns the inner connection, and IdentifierFormatter wraps
 * identifiers in a quote pair.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;

using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// Base for every result source DbCommandBase hands out. It holds a name/value field list
    /// filled by AddField; Children and Position are used here only by NodeCursor.
    /// </summary>
    public abstract class DataNode
    { //All providers must implement
        //======================= Fields ======================//
        private string text = null;
        /// <summary>
        /// Set to true by AddField and never cleared in this class; HasData reports it.
        /// </summary>
        protected bool dataSet = false;

        /// <summary>
        /// names and values are parallel lists. Entry i of names labels entry i of values, and they
        /// stay aligned because AddField appends to both.
        /// </summary>
        protected ObjectStack2 names = new ObjectStack2();
        protected ObjectStack2 values = new ObjectStack2();

        internal ObjectStack2 Children = null;

        /// <summary>
        /// Backing flag for the base Close and IsClosed; both subclasses override those two methods
        /// and do not consult it.
        /// </summary>
        internal protected bool finished = false;
        internal int Position = 0;
        //======================== Properties ================//
        public virtual string GetText()
        {
            return text;
        }
        public virtual void SetText(string value)
        {
            text = value;
        }
        //======================== Properties ================//
        public int GetNameCount()
        {
            return names.GetCount();
        }
        public string GetNameAt(int index)
        {
            return (string)names.ReadAt(index);
        }

        public object GetValueAt(int index)
        {
            return values.ReadAt(index);
        }
        /// <summary>
        /// Appends the name and the value at matching indexes and marks the node as holding data;
        /// ReadOutputs fills its output node this way.
        /// </summary>
        public void AddField(string name, Object value)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(names, name, 932, 'β');
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, value, 431, 'ƹ');

            this.dataSet = true;
        }

        public bool HasData()
        {
            return dataSet;
        }

        //======================= Methods ======================//
        public virtual bool IsClosed()
        {
            return finished;
        }
        public virtual void Close()
        {
            finished = true;
        }

        public abstract bool Read();

        /// <summary>
        /// A plain node has a single result; NodeCursor and DataReaderNode override this to move
        /// on.
        /// </summary>
        public virtual bool NextResult()
        {
            return false;
        }

        public abstract int GetFieldCount();
        public abstract string GetName(int index);
        public abstract object GetValue(int index);
        public abstract string GetString(int index);
        public abstract string GetDataTypeName(int index);
    }
    internal sealed partial class NodeCursor : DataNode
    {
        /// <summary>
        /// Starts at child 0 with no child list. Children is created by the first AddChild call, so
        /// IsEmpty stays true until then.
        /// </summary>
        public NodeCursor()
        {
            Children = null;
            Position = 0;
        }

        public void AddChild(DataNode to)
        {
            if (Children == null)
            {
                Children = new ObjectStack2();
            }

            // A null child is skipped, but the list was already created above, so AddChild(null)
            // alone still makes IsEmpty false.
            if (to != null)
            {
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(Children, to, 930, 'δ');
            }
        }
        /// <summary>
        /// Every reading member forwards to the child at Position. When Position falls outside the
        /// list, they return false, 0 or null instead.
        /// </summary>
        public override bool Read()
        {
            DataNode current = GetCurrent();

            return current != null ? current.Read() : false;
        }

        public override int GetFieldCount()
        {
            DataNode current = GetCurrent();

            return current != null ? current.GetFieldCount() : 0;
        }
        public override string GetName(int index)
        {
            DataNode current = GetCurrent();

            return current != null ? current.GetName(index) : null;
        }

        public override object GetValue(int index)
        {
            DataNode current = GetCurrent();

            return current != null ? current.GetValue(index) : null;
        }

        public override string GetString(int index)
        {
            DataNode current = GetCurrent();

            return current != null ? current.GetString(index) : null;
        }

        public override string GetDataTypeName(int index)
        {
            DataNode current = GetCurrent();

            return current != null ? current.GetDataTypeName(index) : null;
        }

        /// <summary>
        /// Returns the current child's text, which in ExecuteReader3 is the output parameter name.
        /// This node's own text field is never read here, so SetText on a cursor is not visible
        /// through GetText.
        /// </summary>
        public override string GetText()
        {
            DataNode current = GetCurrent();

            return current != null ? current.GetText() : null;
        }
        /// <summary>
        /// Reports the state of the first non-null child only. With no list, or with only null
        /// entries, the result stays true.
        /// </summary>
        public override bool IsClosed()
        {
            bool result = true;

            if (Children != null)
            {
                for (int i = 0; i < Children.GetCount(); i++)
                {
                    DataNode f = (DataNode)Children.ReadAt(i);

                    if (f != null)
                    {
                        return f.IsClosed();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Closes every non-null child in list order; Position and this node's own finished flag
        /// are left unchanged.
        /// </summary>
        public override void Close()
        {
            if (Children != null)
            {
                for (int i = 0; i < Children.GetCount(); i++)
                {
                    DataNode f = (DataNode)Children.ReadAt(i);

                    if (f != null)
                    {
                        f.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Valid positions run from 0 to count - 1. With three children, Position 3 gives null.
        /// Children must already exist, which holds for a cursor from ExecuteReader3 because that
        /// method returns a cursor only when it is not empty.
        /// </summary>
        private DataNode GetCurrent()
        {
            if (Position > -1 && Position < Children.GetCount())
            {
                return Children.ReadAt(Position) as DataNode;
            }

            return null;
        }

        /// <summary>
        /// Moves to the next child without closing the previous one. With two children, the first
        /// call sets Position to 1 and returns true; a second call returns false and leaves
        /// Position at 1.
        /// </summary>
        public override bool NextResult()
        {
            if (Position + 1 < Children.GetCount())
            {
                Position++;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True only before the first AddChild call; ExecuteReader3 uses this to choose between the
        /// cursor and the main reader.
        /// </summary>
        public bool IsEmpty()
        {
            return Children == null;
        }
    }
    /// <summary>
    /// Wraps one IDataReader. The reader may be null, because ExecuteReader3 passes null when an
    /// output parameter is missing or its value is not a reader; members then answer false, 0, null
    /// or true.
    /// </summary>
    internal sealed class DataReaderNode : DataNode
    {
        private IDataReader reader = null;

        public DataReaderNode(IDataReader d)
        {
            reader = d;
        }

        /// <summary>
        /// The reader is dropped after closing, so later calls take the null branches and a second
        /// Close does nothing.
        /// </summary>
        public override void Close()
        {
            if (reader != null)
            {
                reader.Close();
            }
            reader = null;
        }

        public override bool Read()
        {
            if (reader == null)
            {
                return false;
            }

            return reader.Read();
        }

        public override bool IsClosed()
        {
            if (reader == null)
            {
                return true;
            }
            return reader.IsClosed;
        }

        public override int GetFieldCount()
        {
            if (reader == null)
            {
                return 0;
            }
            return reader.FieldCount;
        }
        public override string GetName(int index)
        {
            if (reader == null)
            {
                return null;
            }
            return reader.GetName(index);
        }

        /// <summary>
        /// For a column whose type name compares equal to "CLOB", a string value is passed through
        /// EncodeBytes with the encoding from CryptoHelper2.SelectEncoding. Any non-string CLOB
        /// value, DBNull included, gives null. Every other column type returns the reader's value
        /// as is, which for ADO.NET readers is DBNull.Value for a database null.
        /// </summary>
        public override object GetValue(int index)
        {
            if (reader == null)
            {
                return null;
            }

            object rsvalue;

            string t = reader.GetDataTypeName(index);
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(t, "CLOB", 139, 246))
            {
                object v = reader.GetValue(index);
                if (v is string)
                {
                    rsvalue = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(CryptoHelper2.SelectEncoding('ʹ', 'ˀ'), (v as string), 686, 678);
                }
                else
                {
                    rsvalue = null;
                }
            }
            else
            {
                rsvalue = reader.GetValue(index);
            }

            return rsvalue;
        }

        public override string GetString(int index)
        {
            if (reader == null)
            {
                return null;
            }

            // A database null becomes string.Empty here, while a missing reader gives null, so
            // callers can tell the two cases apart.
            return reader.IsDBNull(index) ? string.Empty : reader.GetString(index);
        }

        public override string GetDataTypeName(int index)
        {
            if (reader == null)
            {
                return null;
            }

            return reader.GetDataTypeName(index);
        }
        public override bool NextResult()
        {
            return reader.NextResult();
        }
    }
    /// <summary>
    /// One parameter to bind. BindParameters binds only ordinals 1 and 2, and ExecuteReader3 treats
    /// ordinal 2 with size 13 as a reader-valued output. The As... methods turn the stored value
    /// into a typed value and return null when the value is null.
    /// </summary>
    public class CommandParameter
    {
        private int ordinal = 0;
        private int size = 0;

        private ObjectPair.PairEntry entry = new ObjectPair.PairEntry();

        /// <summary>
        /// Arguments are stored as follows: t is the ordinal, n the name, d the value, dt the size
        /// and c the direction.
        /// </summary>
        public CommandParameter(int t, String n, Object d, int dt, int c)
        {
            ordinal = t;

            entry.Key = n;
            entry.Value = d;

            size = dt;
            entry.Index = c;
        }
        public int GetOrdinal()
        {
            return ordinal;
        }

        public string GetParamName()
        {
            return entry.Key;
        }

        public object GetParamValue()
        {
            return entry.Value;
        }

        /// <summary>
        /// Returns the constructor's last argument. Binding and cursor detection decide from
        /// GetOrdinal and GetSize, not from this value.
        /// </summary>
        public int GetDirection()
        {
            return entry.Index;
        }

        public int GetSize()
        {
            return size;
        }

        /// <summary>
        /// Only a string or null passes. Any other type fails the cast, and the failure is rethrown
        /// as a LocalizedException naming the parameter.
        /// </summary>
        public string AsString()
        {
            if (entry.Value == null)
            {
                return null;
            }

            try
            { //it is typed value
                return (string)entry.Value;
            }
            catch (Exception)
            {
                throw new LocalizedException("The value of parameter '" + entry.Key + "' is not a valid string value.");
            }
        }

        /// <summary>
        /// Checks run in order: a typed int is returned boxed, a value matching the empty string
        /// gives null, and anything else must be a string to parse. A non-string such as a long 5
        /// fails the cast inside the try and surfaces as a LocalizedException.
        /// </summary>
        public object AsInt()
        {
            if (entry.Value == null)
            {
                return null;
            }

            if (entry.Value is int)
            { //it is typed value
                return (int)entry.Value;
            }
            else if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>("", entry.Value, 82, 45))
            { //it is omitted.
                return null;
            }
            else
            {
                try
                {
                    return IntParser.A<string>(((string)this.GetParamValue()), 'ϡ', 990);
                }
                catch (Exception)
                {
                    throw new LocalizedException("The value of parameter '" + entry.Key + "' is not a valid integer value.");
                }
            }
        }

        /// <summary>
        /// A boxed int is not a long, so an int value of 5 skips the typed branch, fails the string
        /// cast and ends in a LocalizedException.
        /// </summary>
        public object AsLong()
        {
            if (entry.Value == null)
            {
                return null;
            }

            if (entry.Value is long)
            { //it is typed value
                return (long)entry.Value;
            }
            else if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>("", entry.Value, 409, 486))
            { //it is omitted.
                return null;
            }
            else
            {
                try
                {
                    return EvdeFen.Functions.TOSTRING.ParseLong<string>((string)this.GetParamValue(), 456, 'Ǎ');
                }
                catch (Exception)
                {
                    throw new LocalizedException("The value of parameter '" + entry.Key + "' is not a valid long value.");
                }
            }
        }

        /// <summary>
        /// The same pattern for float. A boxed double 1.5 is not a float, so it reaches the string
        /// cast and fails with a LocalizedException.
        /// </summary>
        public object AsFloat()
        {
            if (entry.Value == null)
            {
                return null;
            }

            if (entry.Value is float)
            { //it is typed value
                return (float)entry.Value;
            }
            else if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>("", entry.Value, 480, 415))
            { //it is omitted.
                return null;
            }
            else
            {
                try
                {
                    return TimeoutGuard.ParseFloatValue<string>(((string)this.GetParamValue()), 940, 943);
                }
                catch (Exception)
                {
                    throw new LocalizedException("The value of parameter '" + entry.Key + "' is not a valid float value.");
                }
            }
        }

        /// <summary>
        /// The same pattern for double. A boxed float or int is rejected the same way, because only
        /// an exact double or a string is accepted.
        /// </summary>
        public object AsDouble()
        {
            if (entry.Value == null)
            {
                return null;
            }

            if (entry.Value is double)
            { //it is typed value
                return (double)entry.Value;
            }
            else if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>("", entry.Value, 348, 291))
            { //it is omitted.
                return null;
            }
            else
            {
                try
                {
                    return AsnNull.ParseDouble<string>(((string)this.GetParamValue()), 745, 734);
                }
                catch (Exception)
                {
                    throw new LocalizedException("The value of parameter '" + entry.Key + "' is not a valid double value.");
                }
            }
        }

        /// <summary>
        /// No text conversion happens here; any value other than a byte array throws.
        /// </summary>
        public byte[] AsBytes()
        {
            if (entry.Value == null)
            {
                return null;
            }

            if (entry.Value is byte[])
            { //it is typed value
                return (byte[])entry.Value;
            }
            else
            {
                throw new LocalizedException("The value of parameter '" + entry.Key + "' is not a valid binaray data.");
            }
        }

        public string AsDateTime(string f)
        {
            if (entry.Value == null)
            {
                return null;
            }

            // The empty check runs before the type check, so an empty value gives null rather than
            // an exception.
            if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(entry.Value, "", 299, 340))
            {
                return null;
            }

            // Only a typed DateTime is accepted; a date held as a string is rejected, not parsed.
            // The DateTime and the pattern f go to StringUtil.ex, and its result is returned.
            if (entry.Value is DateTime)
            { //it is typed value
                DateTime t = (DateTime)entry.Value;
                return StringUtil.ex(t, f);
            }
            else
            {
                throw new LocalizedException("The value of parameter '" + entry.Key + "' is not a valid datetime data.");
            }
        }
    }

    /// <summary>
    /// A subclass supplies how one parameter is attached (BindParameter) and how an output value is
    /// read back (ReadOutput). Command text, type, timeout, transaction and parameters are plain
    /// settings that each execute call applies to a new IDbCommand.
    /// </summary>
    public abstract class DbCommandBase
    {
        /// <summary>
        /// The command built by the last ExecuteReader3. It is kept so that ReadOutputs can read
        /// output values, disposed and replaced on the next ExecuteReader3, and released by
        /// ReleaseCommand.
        /// </summary>
        public IDbCommand Command = null;

        protected IDbTransaction Transaction = null;
        protected internal DbConnectionWrapper connectionSource;

        private string commandText;

        private int commandType = 0;
        /// <summary>
        /// Created by the first AddParameter; ParamCount and GetParameter treat null as an empty
        /// list.
        /// </summary>
        private ObjectStack2 parameters = null;
        /// <summary>
        /// Used as the size of the RETURN_VALUE parameter that BindParameters adds when binding by
        /// name.
        /// </summary>
        private int paramSize = 2;
        protected internal bool keepOpen = false;

        /// <summary>
        /// Holds two settings. Position is the timeout, where -1 means 30 seconds at execution.
        /// IsComplete is the flag that turns on named binding with RETURN_VALUE and the "retvalue"
        /// field.
        /// </summary>
        private MelmeTro.Formatters.json_max.MaxState options = new MelmeTro.Formatters.json_max.MaxState();

        protected abstract void BindParameter(IDbCommand nA, CommandParameter nB, int index);
        protected abstract object ReadOutput(IDbCommand nA, string nE);

        protected internal DbCommandBase(DbConnectionWrapper c)
        {
            Command = null;
            Transaction = null;

            options.Position = -1;  //command time out pass '-1' to get the default.
            this.paramSize = 2;
            keepOpen = false;

            connectionSource = c;
            options.IsComplete = true;  //default.
        }

        /// <summary>
        /// True by default. When it is true, stored procedures get a RETURN_VALUE parameter and
        /// ReadOutputs adds a "retvalue" field.
        /// </summary>
        public bool GetFlag()
        {
            return options.IsComplete;
        }

        public void SetFlag(bool value)
        {
            options.IsComplete = value;
        }

        public int GetParamSize()
        {
            return this.paramSize;
        }

        public void SetParamSize(int value)
        {
            this.paramSize = value;
        }
        public string GetCommandText()
        {
            return commandText;
        }
        public void SetCommandText(string value)
        {
            commandText = value;
        }
        public int GetCommandType()
        {
            return commandType;
        }

        public void SetCommandType(int value)
        {
            commandType = value;
        }

        /// <summary>
        /// Returns the stored value, which is -1 when unset, not the 30 seconds actually applied.
        /// </summary>
        public int GetTimeout()
        {
            return options.Position;
        }
        public void SetTimeout(int value)
        {
            options.Position = value;
        }
        public DbConnectionWrapper GetConnection()
        {
            return connectionSource;
        }
        public void SetConnection(DbConnectionWrapper value)
        {
            connectionSource = value;
        }

        /// <summary>
        /// Both execute paths call this each time, so an override can rewrite the text per
        /// execution.
        /// </summary>
        protected virtual string ResolveCommandText()
        {
            return commandText;
        }

        /// <summary>
        /// 101 and 5 are mapped; any other value is cast unchanged to CommandType. For example, 4
        /// becomes StoredProcedure and 1 becomes Text, because those are the System.Data enum
        /// values.
        /// </summary>
        private CommandType ResolveCommandType()
        {
            if (commandType == 101)
            {
                return CommandType.StoredProcedure;
            }
            else if (commandType == 5)
            {
                return CommandType.Text;
            }
            else
            {
                return (CommandType)commandType;
            }
        }

        public void SetTransaction(IDbTransaction value)
        {
            Transaction = value;
        }

        public void SetKeep(bool set_or_not)
        {
            keepOpen = set_or_not;
        }

        /// <summary>
        /// Any previous Command is disposed first, so output values of an earlier call can no
        /// longer be read through ReadOutputs.
        /// </summary>
        public DataNode ExecuteReader3()
        {
            if (Command != null)
            {
                Command.Dispose();
                Command = null;
            }

            // The wrapper's inner connection must already be set; the command is created on it.
            IDbConnection conn = connectionSource.GetInnerConnection();
            Command = conn.CreateCommand();

            if (Transaction != null)
            {
                Command.Transaction = Transaction;
            }

            Command.CommandText = ResolveCommandText();
            Command.CommandType = ResolveCommandType();

            // ADO.NET timeouts are in seconds. -1 becomes 30, while any other value, 0 included,
            // is passed through as is.
            Command.CommandTimeout = options.Position == -1 ? 30 : options.Position;

            // Checked on the resolved type, so commandType 101 and commandType 4 both reach the
            // named-binding branch.
            if (Command.CommandType == CommandType.StoredProcedure)
            {
                BindParameters(Command, options.IsComplete);
            }
            else
            {
                BindParameters(Command, false);  //Don't bind by named for text mode.
            }

            NodeCursor cursor = new NodeCursor();
            IDataReader rs = Command.ExecuteReader();

            try
            {
                if (Command.CommandType == CommandType.StoredProcedure)
                { //if binding by name, we can get output value.
                    // The cursor's children follow parameter order. With A (ordinal 1), B (2, size
                    // 13) and C (2, size 13), the children are B then C, and the cursor starts at
                    // B.
                    for (int i = 0; i < ParamCount(); ++i)
                    {
                        CommandParameter tp = GetParameter(i);

                        if (tp != null && tp.GetOrdinal() == 2 &&
                            tp.GetSize() == 13)
                        {
                            DbParameter data_object = Command.Parameters[tp.GetParamName()] as DbParameter;
                            // res is null when no parameter has that name or its value is not an
                            // IDataReader; the node is still added and then answers as empty.
                            IDataReader res = data_object == null ? null : ByteStream2.GetParameterValue<DbParameter>(data_object, 244, 244) as IDataReader;

                            DataReaderNode node = new DataReaderNode(res);
                            node.SetText(tp.GetParamName());
                            cursor.AddChild(node);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The main reader is closed before rethrowing so that it is not left open. Readers
                // already wrapped in the cursor are not closed here.
                rs.Close();

                throw;
            }

            // When any cursor was found, the main reader is closed instead of being wrapped or
            // returned, and the cursor nodes are read in the order their parameters were added.
            if (!cursor.IsEmpty())
            {
                rs.Close();
            }
            // Without reader-valued outputs, the caller gets the main reader itself wrapped in a
            // single node.
            return !cursor.IsEmpty() ? (DataNode)cursor : new DataReaderNode(rs);
        }
        /// <summary>
        /// Reads from Command, so it must follow ExecuteReader3 on the same object;
        /// ExecuteNonQuery2 does not set Command. With the flag on, B (2, size 13) and D (2, size
        /// 4) give the fields retvalue, B = "(Result Set)" and D = ReadOutput(Command, "D").
        /// </summary>
        public void ReadOutputs(DataNode output)
        {
            if (options.IsComplete)
            {
                output.AddField("retvalue", ReadOutput(Command, "RETURN_VALUE"));
            }

            for (int i = 0; i < ParamCount(); ++i)
            {
                CommandParameter out_parm = GetParameter(i);

                if (out_parm != null && out_parm.GetOrdinal() == 2)
                {
                    Object vl = null;
                    if (out_parm.GetSize() == 13)
                    {
                        vl = ResultSetMarker;
                    }
                    else
                    {
                        vl = ReadOutput(Command, out_parm.GetParamName());
                    }

                    output.AddField(out_parm.GetParamName(), vl);
                }
            }
        }

        /// <summary>
        /// Uses its own short-lived command and leaves Command untouched. Parameters always bind by
        /// position; as in ExecuteReader3, 101 and 5 map to StoredProcedure and Text.
        /// </summary>
        public int ExecuteNonQuery2()
        {
            // The using block disposes this command on return or on an exception. No RETURN_VALUE
            // is ever bound on this path.
            IDbConnection conn = connectionSource.GetInnerConnection();
            using (IDbCommand cmd = conn.CreateCommand())
            {
                if (Transaction != null)
                {
                    cmd.Transaction = Transaction;
                }

                cmd.CommandText = ResolveCommandText();
                cmd.CommandType = ResolveCommandType();
                cmd.CommandTimeout = options.Position == -1 ? 30 : options.Position;

                BindParameters(cmd, false);  //Don't bind by named for text mode.

                // Returns the provider's affected-row count.
                return cmd.ExecuteNonQuery();

            } //using.
        }

        public void ClearParameters()
        {
            if (parameters != null)
            {
                TableInfoCollection.ClearList<ArrayList>(parameters, 971, 1004);
            }
        }

        public int ParamCount()
        { //If no parm was set to bind.
            if (parameters == null)
            {
                return 0;
            }

            return parameters.GetCount();
        }

        public CommandParameter GetParameter(int index)
        {
            if (parameters == null)
            {
                return null;
            }

            return (CommandParameter)parameters.ReadAt(index);
        }

        /// <summary>
        /// Insertion order matters: it sets both the bind positions and the order of cursor
        /// children.
        /// </summary>
        public void AddParameter(CommandParameter br)
        {
            if (parameters == null)
            {
                parameters = new ObjectStack2();
            }

            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(parameters, br, 533, 'ȃ');
        }

        protected internal virtual string GetDateTimeFormat()
        {
            return "yyyy-MM-dd HH:mm:ss.SSS";
        }

        protected internal virtual string GetUsDateTimeFormat()
        {
            return ("MM/dd/yyyy HH:mm:ss");
        }

        protected internal virtual string GetDateFormat()
        {
            return "yyyy-MM-dd";
        }

        protected internal virtual string GetTimeFormat()
        {
            return "HH:mm:ss";
        }
        //======================= Internal ======================//

        private void BindInput(IDbCommand cmd, CommandParameter d, int p)
        {
            BindParameter(cmd, d, p);
        }

        private void BindOutput(IDbCommand cmd, CommandParameter d, int p)
        {
            BindParameter(cmd, d, p);
        }

        /// <summary>
        /// Binds the return value first, then the listed parameters in order. The by_name flag only
        /// decides whether RETURN_VALUE is added.
        /// </summary>
        private void BindParameters(IDbCommand cmd, bool by_name)
        { //Named.

            // Looks up a public instance property named BindByName on the command's type. When it
            // exists, it is set to true whatever by_name is.
            PropertyInfo it = SshEcdsaWireKey.M<Type, string>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(cmd, 228, '½'), "BindByName", BindingFlags.Instance | BindingFlags.Public, 945, 930) as PropertyInfo;

            if (it != null)
            {
                EventSinkBase.SetPropertyValue<object, object, PropertyInfo>(it, cmd, (object)true, new object[0], 987, 1002);
            }

            int index = 0;

            if (by_name)
            {
                // Bound with index -1 and before the loop, so it never takes one of the numbered
                // positions.
                BindParameter(cmd, new CommandParameter(6, "RETURN_VALUE", null, paramSize, -1), -1);
            }

            if (parameters != null)
            {
                // Only ordinals 1 and 2 take positions, counted from 1. Ordinals 1, 3 and 2 in
                // that order get positions 1 and 2, and the ordinal 3 entry is skipped.
                for (int i = 0; i < parameters.GetCount(); ++i)
                {
                    CommandParameter p = (CommandParameter)parameters.ReadAt(i);

                    if (p.GetOrdinal() == 1)
                    {
                        BindInput(cmd, p, ++index);
                    }
                    else if (p.GetOrdinal() == 2)
                    {
                        BindOutput(cmd, p, ++index);
                    }
                }
            }
        }
        /// <summary>
        /// Null or empty input, or a connection with no query text, returns the input unchanged.
        /// Otherwise the query text picks a provider that rebuilds the parsed SQL in its own
        /// dialect, and any failure is rethrown as an MIRORELException.
        /// </summary>
        protected internal string NormalizeSql(string input)
        {
            if (StringUtil.aR(input))
            {
                return input;
            }

            // The connection's query text picks the provider; when it is empty, the SQL is
            // returned unchanged.
            string t = GetConnection().GetQueryText();
            if (!StringUtil.aR(t))
            {
                try
                {
                    Object parser = ConnectionProvider.Create(MelmeTro.unauth_rst.NormalizeName<string>(t, 945, 999));

                    // If the created object is not a ConnectionProvider, the input passes through
                    // untouched.
                    if (parser is ConnectionProvider)
                    {
                        SqlParser n = SqlParser.Parse(input) as SqlParser;
                        input = (parser as ConnectionProvider).BuildStatement(n);
                    }
                }
                catch (Exception iP)
                {
                    // Parse and build failures are rethrown with the cause passed through
                    // StringUtil.cP.
                    throw new MIRORELException("normalizeSQL", StringUtil.cP(iP));
                }
            }

            return input;
        }

        /// <summary>
        /// Placeholder that ReadOutputs stores for reader-valued outputs instead of calling
        /// ReadOutput.
        /// </summary>
        private static string ResultSetMarker = "(Result Set)";
        /// <summary>
        /// Dispose errors are swallowed, and Command is cleared in every case, so a later
        /// ReadOutputs gets a null command.
        /// </summary>
        public void ReleaseCommand()
        {
            try
            {
                if (Command != null)
                {
                    Command.Dispose();
                }
            }
            catch (Exception)
            { }

            Command = null;
        }
    }
    /// <summary>
    /// Holds a single inner IDbConnection plus descriptive strings; CreateCommand supplies the
    /// matching DbCommandBase subclass.
    /// </summary>
    public abstract class DbConnectionBase : DbConnectionWrapper
    {
        private string queryText = null;
        private string description = null;
        private string title = null;

        protected IDbConnection innerConnection = null;

        /// <summary>
        /// Backs GetSchemaName and GetNestingLevel.
        /// </summary>
        private OutputWindow.CommandInfo info = new OutputWindow.CommandInfo();

        public DbConnectionBase()
        {
            info.a = 0;
        }

        public string GetQueryText()
        {
            return queryText;
        }
        public void SetQueryText(string value)
        {
            queryText = value;
        }
        public string GetDescription()
        {
            return description;
        }
        public void SetDescription(string value)
        {
            description = value;
        }
        public string GetTitle()
        {
            return title;
        }
        public void SetTitle(string value)
        {
            title = value;
        }
        public string GetSchemaName()
        {
            return info.y;
        }
        public void SetSchemaName(string value)
        {
            info.y = value;
        }
        public int GetNestingLevel()
        {
            return info.a;
        }
        public void SetNestingLevel(int value)
        {
            info.a = value;
        }

        public abstract DbCommandBase CreateCommand();

        /// <summary>
        /// Gives null when no inner connection is set.
        /// </summary>
        public string GetDatabaseName()
        {
            if (innerConnection != null)
            {
                return innerConnection.Database;
            }

            return null;
        }
        public virtual void OnOpened()
        {
        }
        /// <summary>
        /// Closing also clears the connection, so SetInnerConnection can then accept a new one. The
        /// nesting level drops back to 0 even when no connection was set.
        /// </summary>
        public void CloseConnection()
        {
            if (innerConnection != null)
            {
                innerConnection.Close();
                innerConnection = null;
            }

            info.a = 0;
        }
        public IDbConnection GetInnerConnection()
        {
            return innerConnection;
        }
        /// <summary>
        /// A connection can be set only once until CloseConnection runs. Setting null while none is
        /// held is accepted.
        /// </summary>
        public void SetInnerConnection(IDbConnection value)
        {
            if (innerConnection != null)
            {
                throw new MIRORELException("setInnerConnection", "A existing inner connection is used already.");
            }

            innerConnection = value;
        }
    }
    public partial class IdentifierFormatter
    {
        protected internal bool skipValidation;  //tells the inner to use quote or not.
        protected internal char[] quotePair;

        /// <summary>
        /// When true, QuoteName wraps every name whatever IsValidIdentifier returns. The
        /// constructor sets it to true.
        /// </summary>
        protected internal bool isUnrestricted;
        /// <summary>
        /// Each character of this string counts as its own trigger for quoting; the default is a
        /// single space.
        /// </summary>
        protected internal string delimiter;  //black space;

        public void SetSkipValidation(bool value)
        {
            skipValidation = value;
        }
        public bool GetSkipValidation()
        {
            return skipValidation;
        }
        public char[] GetQuotePair()
        {
            return quotePair;
        }

        public void SetQuotePair(char[] value)
        {
            quotePair = value;
        }

        public string GetDelimiter()
        {
            return delimiter;
        }
        public void SetDelimiter(string value)
        {
            delimiter = value;
        }

        public void SetUnrestricted(bool value)
        {
            isUnrestricted = value;
        }

        public bool IsUnrestricted()
        {
            return isUnrestricted;
        }

        //================================= Method ====================================//

        public virtual string QuoteName(string input)
        {
            // Defaults turn "Name" into "[Name]". With isUnrestricted false and validation on,
            // "Name" stays unchanged and "Order Id" becomes "[Order Id]". IsValidIdentifier runs
            // first in the condition, so empty input throws even when isUnrestricted is true.
            object input_copy = input;

            if (IsValidIdentifier(input) || isUnrestricted)
            {
                input_copy = WrapWithQuotes(input, quotePair);
            }

            return input_copy as string;
        }

        public virtual string WrapName(string input)
        {
            // Ignores isUnrestricted and concatenates directly instead of calling WrapWithQuotes,
            // so overriding WrapWithQuotes changes QuoteName only.
            object input_copy = input;

            if (IsValidIdentifier(input))
            {

                input_copy = quotePair[0] + (input_copy as string) + quotePair[1];
            }

            return input_copy as string;
        }

        /// <summary>
        /// A true result means the name gets quotes. It is true when skipValidation is set or when
        /// the input holds any character from delimiter. Null or empty input throws before either
        /// check.
        /// </summary>
        protected internal virtual bool IsValidIdentifier(string input)
        {
            if (input == null || input.Length == 0)
            {
                throw new LocalizedException("identifier: Identifier name not specified in query.");
            }

            if (skipValidation)
            {
                return true;
            }
            else
            {
                char[] temp_i = delimiter.ToCharArray();
                for (int i = 0; i < temp_i.Length; ++i)
                {
                    // Each delimiter character is searched for in input. With the delimiter " -",
                    // both "a b" and "a-b" return true.
                    if (ResponseState.FindCharIndex<string>(input, temp_i[i], 'Ȅ', 'ȸ') != -1)
                    {
                        return true;  //Just quote it with "" if you want to quote such that contains blank spaces.
                    }
                }
            }

            return false;
        }

        protected virtual string WrapWithQuotes(string input, char[] bounds)
        {
            return bounds[0] + input + bounds[1];
        }

        public virtual string NormalizeName(string input)
        {
            return input;
        }

        /// <summary>
        /// The defaults quote every name with square brackets and use a single space as the
        /// delimiter.
        /// </summary>
        public IdentifierFormatter()
        {
            skipValidation = false;
            isUnrestricted = true; //initial as handling the identifier.

            char[] temp = new char[] { '[', ']' };
            quotePair = (char[])temp;

            delimiter = " ";
        }
    }
}
