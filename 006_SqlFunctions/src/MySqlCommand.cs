using System;

namespace SqlFunctions
{
    /// <summary>
    /// One statement on an open ServerConnection: kind 1 is SQL text, kind 4 calls the stored
    /// procedure the text names. Parameters are bound into the text by the statement ("?" by
    /// position, "@name" by name) before it is sent.
    /// </summary>
    internal class MySqlCommand
    {
        private string commandText;
        private int kind;
        private ServerConnection connection;
        private PreparedStatement statement;

        public MySqlCommand(string commandText, int kind, ServerConnection connection)
        {
            this.commandText = commandText;
            this.kind = kind;
            this.connection = connection;
            this.statement = kind == 4 ? new CallStatement() : new PreparedStatement();
        }

        /// <summary>
        /// An input parameter (direction 1) with its MySQL field type and its value as text.
        /// </summary>
        public void SetParameter(string name, int type, string value)
        {
            statement.AddParameter(1, type, name, value);
        }

        /// <summary>
        /// An output parameter (direction 2); a procedure call reads it back as @name.
        /// </summary>
        public void setOutputParameter(string name)
        {
            statement.AddParameter(2, 254, name, null);
        }

        private void Initialize()
        {
            statement.Initialize(connection.GetCapabilities(), commandText, connection.GetLogger());
        }

        private MySqlResultSet CreateResult()
        {
            MySqlResultSet result = new MySqlResultSet(this, connection.GetSessionContext());
            result.SetConvertDates(connection.GetZeroDatesToNull());
            return result;
        }

        /// <summary>
        /// Runs the statement and returns its result positioned before the first row.
        /// </summary>
        public MySqlResultSet ExecuteQuery()
        {
            Initialize();
            MySqlResultSet result = CreateResult();
            statement.Execute(result);
            return result;
        }

        /// <summary>
        /// Runs the statement and returns the rows it changed; any rows it returned are read and
        /// dropped.
        /// </summary>
        public int ExecuteUpdate()
        {
            MySqlResultSet result = ExecuteQuery();
            int rows = result.GetRowsAffected();
            result.Close();
            return rows;
        }

        /// <summary>
        /// Prepares the statement on the server; the result holds the statement id and the
        /// parameter and column definitions.
        /// </summary>
        public MySqlResultSet PrepareStatement()
        {
            Initialize();
            MySqlResultSet result = CreateResult();
            statement.Prepare(result);
            return result;
        }

        public void PrepareBatch()
        {
            Initialize();
        }

        /// <summary>
        /// Sends every argument set of the batch and records each one's affected rows in it.
        /// </summary>
        public void AddBatch(BatchExecution batch)
        {
            statement.ExecuteBatch(batch);
        }
    }
}
