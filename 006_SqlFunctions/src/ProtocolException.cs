/*
 * An exception that keeps an integer error code alongside its message.
 */
namespace SqlFunctions
{
    using System;

    internal class ProtocolException : System.Exception
    {
        private int errorCode;

        public ProtocolException(int code, string message) : base(message)
        {
            this.errorCode = code;
        }
    }
}
