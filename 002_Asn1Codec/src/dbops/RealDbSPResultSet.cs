namespace dbops
{
    using System.Data;
    using System.Data.Common;
    using EvdeFen.Sql;

    /// <summary>
    /// The rows of a stored procedure call. The command runs at construction; the values of its
    /// output, input/output and return parameters are written back to the caller's parameters
    /// once the rows are closed, because a provider fills them only then.
    /// </summary>
    public class RealDbSPResultSet : RealDbSingleResultSet
    {
        private DbCommand _command;
        private QueryParameterCollection _parameters;
        private bool _outputRead = false;

        public RealDbSPResultSet(DbCommand command, QueryParameterCollection parameters, RealDbDataAccess dataAccess)
            : base(command.ExecuteReader(), -1, dataAccess)
        {
            this._command = command;
            this._parameters = parameters;
        }

        /// <summary>
        /// After the last row the reader is closed, so the output values are there for the caller
        /// as soon as Next returns false.
        /// </summary>
        public override bool Next()
        {
            if (base.Next())
            {
                return true;
            }
            Close();
            return false;
        }

        public override void Close()
        {
            base.Close();
            if (this._outputRead || this._parameters == null)
            {
                return;
            }
            this._outputRead = true;
            foreach (DbParameter dbParameter in this._command.Parameters)
            {
                if (dbParameter.Direction == ParameterDirection.Input)
                {
                    continue;
                }
                for (int i = 0; i < this._parameters.Size(); i++)
                {
                    QueryParameter p = this._parameters.Get(i);
                    if (p != null && IsSameName(p.GetName(), dbParameter.ParameterName))
                    {
                        p.SetValue(dbParameter.Value is System.DBNull ? null : dbParameter.Value);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Providers may report a parameter with its marker (@, : or ?) in front of the name.
        /// </summary>
        private static bool IsSameName(string name, string parameterName)
        {
            if (name == null || parameterName == null)
            {
                return false;
            }
            return string.Equals(name.TrimStart('@', ':', '?'), parameterName.TrimStart('@', ':', '?'), System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
