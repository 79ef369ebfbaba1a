/*
 * Exception type built on MIRORELException that passes a message, a message id and optional
 * details to its base, plus a string helper that returns the last index of one text inside
 * another.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Security.Principal;
using System.IO.Compression;
using MelmeTro;

namespace Ciphers
{
    internal sealed class MelmeTroFault : MIRORELException
    {
        internal MelmeTroFault(string message, string messageId) : base(message, messageId)
        {
        }

#pragma warning disable 1591
        internal MelmeTroFault(string message, string messageId, string details) : base(message, messageId, details)
        {
        }

        /// <summary>
        /// Builds a new fault from another exception's message, id and details; a null e throws
        /// NullReferenceException.
        /// </summary>
        internal MelmeTroFault(MIRORELException e) : base(e.Message, e.MessageId, e.GetDetails())
        {
        }
#pragma warning restore 1591

        internal static int LastIndexOfText<TText, TValue>(TText inputString, TValue valueToCheck, char h, char d) where TText : class where TValue : class
        {
            // Both arguments must be strings at runtime, or the cast throws InvalidCastException;
            // the result is -1 when the value is not found.
            return ((string)(object)inputString).LastIndexOf((string)(object)valueToCheck);
        }
    }
}
