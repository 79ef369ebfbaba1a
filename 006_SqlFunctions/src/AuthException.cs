using System;

namespace SqlFunctions
{
    /// <summary>
    /// The coded exception of this runtime's network, TLS and certificate classes; it is the
    /// codec's OpmlException (code next to message) under the names these classes call.
    /// </summary>
    internal class AuthException : Asn1Codec.OpmlException
    {
        public AuthException(Exception e, int code, string message) : base(e, code, message)
        {
        }

        public AuthException(int code, string message) : base(code, message)
        {
        }

        public AuthException(string message) : base(message)
        {
        }

        public AuthException(Exception e, string message) : base(e, message)
        {
        }

        public AuthException(Exception e) : base(e)
        {
        }

        public static string D(Exception e)
        {
            return GetErrorText(e);
        }

        public static string GetMessage(Exception e)
        {
            return GetErrorText(e);
        }

        public string GetDescription()
        {
            return FormatMessage();
        }
    }
}
