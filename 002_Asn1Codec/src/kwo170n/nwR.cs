/*
 * Pairs a command with its parameter list and tracks a status code, 0 at creation, and an
 * exception. Both are written through u and E and read back through f and O.
 */
namespace kwo170n
{
    using System;

    internal class nwR
    {
        private StatementParameterList data;
        private System.Exception error;
        private EFX command;
        /// <summary>
        /// Status starts at 0, and only u changes it.
        /// </summary>
        private int status;

        public nwR(EFX cmd, StatementParameterList parameters)
        {
            this.command = cmd;
            this.data = parameters;
            this.status = 0;
        }

        public EFX Q()
        {
            return this.command;
        }

        public void u(int value)
        {
            this.status = value;
        }

        public void E(System.Exception ex)
        {
            this.error = ex;
        }

        public int f()
        {
            return this.status;
        }

        public System.Exception O()
        {
            return this.error;
        }

        public StatementParameterList i()
        {
            return this.data;
        }
    }
}
