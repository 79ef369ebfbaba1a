/*
 * Gives implementations of IHttpTransferEvents a base in which every callback is virtual and
 * empty, so a subclass overrides only the events it handles and the rest do nothing. Two static
 * helpers work on any DbCommand: one runs the command as a reader, the other reads its timeout.
 * The class keeps no state and needs no order of calls.
 */
using System;
using System.Data;
using System.Data.Common;

namespace kwo170n
{
    internal abstract class HttpTransferEvents : IHttpTransferEvents
    {
        public virtual void Rc(int index, string value)
        {
        }
        public virtual void eU(string name, int index, string value)
        {
        }
        public virtual void RI(int index, string value)
        {
        }

        public virtual void oc(int index)
        {
        }

        public virtual void RR(int index, string value)
        {
        }

        public virtual void RY(string name, string value)
        {
        }
        public virtual void eW(int index, string name, string value)
        {
        }
        public virtual void Rk(string name, bool[] flags)
        {
        }

        public virtual void I(string name, string type, string value, string schema, string table, bool enabled)
        {
        }
        public virtual void F(byte[] data, string name, string type, string value, bool[] flags)
        {
        }
        public virtual void oI(string name)
        {
        }

        public virtual void oR(int index)
        {
        }
        public virtual void ep(string name, int index, string value)
        {
        }
        public virtual void le(int index, long position, int length, byte[] data)
        {
        }


        /// <summary>
        /// Protected, so only a derived class can create an instance.
        /// </summary>
        protected HttpTransferEvents()
        {
        }



        internal static DbDataReader A<T0>(T0 command, CommandBehavior behavior, short firstKey, short secondKey) where T0 : DbCommand
        {
            // Held as MarshalByRefObject and cast back with as, so a returned value that is not a
            // DbDataReader becomes null instead of throwing.
            MarshalByRefObject reader = command.ExecuteReader(behavior);
            return (object)reader as DbDataReader;
        }
        internal static int b<T0>(T0 command, char firstKey, char secondKey) where T0 : DbCommand
        {
            // Timeout is in seconds, and 0 means ADO.NET waits without limit.
            return command.CommandTimeout;
        }
    }
}
