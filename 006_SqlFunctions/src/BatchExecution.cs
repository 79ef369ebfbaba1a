using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// One statement of a batch with its argument sets; after it ran, the affected rows (or the
    /// failure) of each set, in the order the sets were added.
    /// </summary>
    internal class BatchExecution
    {
        private MySqlCommand statement;
        private SqlParser parser;
        private List<QueryParameterCollection> arguments = new List<QueryParameterCollection>();
        private List<int> affectedRows = new List<int>();
        private List<Exception> failures = new List<Exception>();

        public BatchExecution(MySqlCommand statement, SqlParser parser)
        {
            this.statement = statement;
            this.parser = parser;
        }

        public MySqlCommand GetStatement()
        {
            return statement;
        }

        public SqlParser GetBindParser()
        {
            return parser;
        }

        public void AddArgument(QueryParameterCollection parameters)
        {
            arguments.Add(parameters);
        }

        public int GetNumArgument()
        {
            return arguments.Count;
        }

        /// <summary>
        /// The affected rows of the index-th argument set; its failure is thrown instead.
        /// </summary>
        public int GetAffectedRows(int index)
        {
            if (failures[index] != null)
                throw failures[index];
            return affectedRows[index];
        }

        /// <summary>
        /// The failure of the index-th argument set, null where it ran.
        /// </summary>
        public Exception GetError(int index)
        {
            return failures[index];
        }

        // The statement reads the sets and reports each result through these.

        public int g()
        {
            return arguments.Count;
        }

        public QueryParameterCollection n(int index)
        {
            return arguments[index];
        }

        public void B(int rows, Exception failure)
        {
            affectedRows.Add(rows);
            failures.Add(failure);
        }
    }
}
