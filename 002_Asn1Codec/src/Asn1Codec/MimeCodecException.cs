using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal class MimeCodecException : Exception
    {
        #region Error code constants

        public const int UnknownCode = -1;
        public const int DefaultCode = 0;

        public const int InvalidDataCode = 699;

        public const int GenericErrorCode = 700;
        #endregion

        private int m_iErrorID = 0;

        public static string GetExceptionText(Exception objE)
        {
            return objE.Message;
        }

        /// <summary>
        /// Trims only space, tab, CR and LF from both ends, and only when bDisplayMsg is true. A
        /// message of nothing but whitespace becomes "".
        /// </summary>
        public static string TrimMessage(Exception objE, bool bDisplayMsg)
        {
            string strMsg = GetExceptionText(objE);
            if (strMsg != null && bDisplayMsg)
            {
                int snipStart = 0;
                int snipEnd = strMsg.Length - 1;
                for (; snipStart <= snipEnd; ++snipStart)
                {
                    char ch = strMsg[snipStart];
                    if (ch != ' ' && ch != '\t' && ch != '\r' && ch != '\n')
                    {
                        break;
                    }
                }

                for (; snipStart <= snipEnd; --snipEnd)
                {
                    char ch = strMsg[snipEnd];
                    if (ch != ' ' && ch != '\t' && ch != '\r' && ch != '\n')
                    {
                        break;
                    }
                }

                if (snipStart > snipEnd)
                {
                    strMsg = "";
                }
                else
                {
                    strMsg = ByteConverter.Substring(strMsg, snipStart, snipEnd + 1);
                }
            }

            return strMsg;
        }

        public static int ErrorCodeOf(Exception a)
        {
            return ResolveErrorCode(a);
        }

        /// <summary>
        /// A MimeCodecException keeps its own code and a SocketException gives its socket error
        /// code. Any other exception maps to GenericErrorCode (700).
        /// </summary>
        private static int ResolveErrorCode(Exception a)
        {
            int bByte;

            if (a is MimeCodecException)
            {
                bByte = ((MimeCodecException)a).GetErrorCode();
            }
            else if (a is SocketException)
            {
                bByte = ((SocketException)a).ErrorCode;
            }
            else
            {
                bByte = GenericErrorCode;
            }
            return bByte;
        }

        private static string GetOriginalErrorMassage(Exception a)
        {
            string bByte;

            if (a is MimeCodecException)
            {
                bByte = ((MimeCodecException)a).GetErrorMessage();
            }
            else
            {

                bByte = "System error: " + GetExceptionText(a);
            }

            return bByte;
        }

        public MimeCodecException(Exception e, int iErrorId, string strDispMsg) : base(strDispMsg, e)
        {
            this.m_iErrorID = iErrorId;
        }

        public MimeCodecException(int iErrorId, string strDispMsg) : this(null, iErrorId, strDispMsg)
        {
        }

        /// <summary>
        /// Error ID 0 equals DefaultCode.
        /// </summary>
        public MimeCodecException(string strDispMsg) : this(0, strDispMsg)
        {
        }

        public MimeCodecException(Exception e, string strDispMsg) : this(e, ResolveErrorCode(e), strDispMsg)
        {
        }

        public MimeCodecException(Exception e) : this(e, GetOriginalErrorMassage(e))
        {
        }

        public virtual int GetErrorCode()
        {
            return m_iErrorID;
        }

        public virtual string GetErrorMessage()
        {
            return Message;
        }
    }
}
