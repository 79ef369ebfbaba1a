/*
 * Exception that carries an integer code. The message comes from EXw. The parameterless form
 * leaves the code at 0.
 */
namespace kwo170n
{
    using System;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EMB : Exception
    {
        internal sealed class t
        {
            internal IResultCursor T;
            internal ColumnDescription[] B;
            internal RowValues[] x;
        }
        

        private int errorCode = 0;
        /// <summary>
        /// If EXw.fV does not return a string, the as-cast passes null, and Exception then reports
        /// its default message.
        /// </summary>
        public EMB(int code) : base(EXw.fV(code) as string)
        {
            this.errorCode = code;
        }

        public EMB() : base(EXw.w() as string)
        {
        }

        public int r()
        {
            return this.errorCode;
        }
    }
}
