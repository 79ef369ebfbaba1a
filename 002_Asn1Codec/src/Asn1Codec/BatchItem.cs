/*
 * Holds one batched statement: the parser for its staging insert, its parameter values, and the
 * result code and error that the batch manager writes back after execution.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace Asn1Codec
{
    public class BatchItem
    {
        private QueryParameterCollection parameters;

        private Exception error;

        /// <summary>
        /// The parse-state object carries both the parser and the result code. Position serves as
        /// the result code and starts at 0.
        /// </summary>
        private NoMoreElementsException.ParseState state = new NoMoreElementsException.ParseState();

        public BatchItem(SqlParser parser, QueryParameterCollection parameters)
        {
            state.Parser = parser;
            this.parameters = parameters;
            state.Position = 0;
        }

        public SqlParser GetParser()
        {
            return state.Parser;
        }

        public void SetResultCode(int resultCode)
        {
            state.Position = resultCode;
        }

        public void SetError(Exception error)
        {
            this.error = error;
        }

        public int GetResultCode()
        {
            return state.Position;
        }

        public Exception GetError()
        {
            return error;
        }

        public QueryParameterCollection GetParameters()
        {
            return parameters;
        }

        /// <summary>
        /// Sets one keyed value on a connection-string builder. The two trailing int arguments are
        /// not read.
        /// </summary>
        internal static void SetConnectionStringValue<T0, T1, T2>(T2 builder, T0 key, T1 value, int check1, int check2) where T0 : class where T2 : DbConnectionStringBuilder
        {
            builder[key as string] = value;
        }
    }
}
