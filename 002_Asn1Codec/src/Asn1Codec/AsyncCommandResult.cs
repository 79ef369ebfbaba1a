/*
 * Wraps a caller's state object and two completion flags as an IAsyncResult, with values set by
 * the constructors and only read back through the interface properties, plus a generic helper that
 * sets a DbCommand's CommandType only when a key and check value match.
 */
#pragma warning disable 1591

namespace Asn1Codec
{
    using System;
    using System.Data.Common;
    using System.Data;
    
    internal sealed class AsyncCommandResult : IAsyncResult
    {
        internal object State;
        internal bool SyncFlag;
        internal bool DoneFlag;

        internal AsyncCommandResult(object obj) 
        {
            this.State = obj;
        }
    
        internal AsyncCommandResult(object obj, bool completed) : this(obj)
        {
            this.SyncFlag = completed;
        }
    
        /// <summary>
        /// Chains through the two shorter constructors, so State, SyncFlag and DoneFlag are all
        /// assigned.
        /// </summary>
        internal AsyncCommandResult(object obj, bool completed, bool isComplete) : this(obj, completed)
        {
            this.DoneFlag = isComplete;
        }

        public object AsyncState
        {
            get
            {
                return this.State;
            }
        }
    
        public bool CompletedSynchronously
        {
            get
            {
                return this.SyncFlag;
            }
        }
    
        public bool IsCompleted
        {
            get
            {
                return this.DoneFlag;
            }
        }
    
        
        /// <summary>
        /// Always yields null, because casting a null reference with as returns null.
        /// </summary>
        public System.Threading.WaitHandle AsyncWaitHandle
        {
            get
            {
                object objectTest = null;
                return objectTest as System.Threading.WaitHandle;
            }
        }
        
        internal static void ApplyCommandType<T>(T command, CommandType commandType, char key, short check)  where T: DbCommand
        {
            // Example: key 'A' (0x41) with check 0x14 gives 0x41 ^ 0x14 = 0x55, so the command
            // type is applied; any other pair leaves it unchanged.
            if (((check ^ key) - 0x55) == 0)
            {
                command.CommandType = commandType;
            }
        }
    }
}
#pragma warning restore 1591
