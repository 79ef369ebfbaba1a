using System;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// Stands in for the application's licence store and online licence check, which are not part
    /// of this code and cannot be had here. No licence is installed: looking one up, and checking a
    /// runtime key, refuse; so no licence token ever reaches the readers below.
    /// </summary>
    internal static class TrialInfo
    {
        /// <summary>
        /// Looks up the installed licence: refuses.
        /// </summary>
        internal static void w(MIRORELContext context, int product, object type, int[] daysLeft, string[] owner, byte[][] token, bool check)
        {
            throw new MIRORELException("CheckLicense", "No licence is installed for this application.");
        }

        /// <summary>
        /// Checks a runtime key: refuses.
        /// </summary>
        internal static void U(MIRORELContext context, int product, Type type, string runtimeKey)
        {
            throw new MIRORELException("CheckLicense", "No licence is installed for this application.");
        }

        /// <summary>
        /// The subscription of the installed licence: refuses, as there is none.
        /// </summary>
        internal static string Q(MIRORELContext context, int product, object type, int[] daysLeft)
        {
            throw new MIRORELException("CheckLicense", "No licence is installed for this application.");
        }

        /// <summary>
        /// Whether a licence token is a time-limited trial: refuses, as there is no token.
        /// </summary>
        internal static bool T(byte[] token)
        {
            throw new MIRORELException("CheckLicense", "No licence is installed for this application.");
        }

        /// <summary>
        /// Whether a licence token is a beta key: refuses, as there is no token.
        /// </summary>
        internal static bool S(byte[] token)
        {
            throw new MIRORELException("CheckLicense", "No licence is installed for this application.");
        }

        /// <summary>
        /// The days a licence token has left: refuses, as there is no token.
        /// </summary>
        internal static int a(byte[] token)
        {
            throw new MIRORELException("CheckLicense", "No licence is installed for this application.");
        }
    }

    /// <summary>
    /// Stands in for the reader of the licence token's feature flags (part of the licence store
    /// above): refuses, as there is no token.
    /// </summary>
    internal static partial class S
    {
        internal static bool e(byte flags)
        {
            throw new MIRORELException("CheckLicense", "No licence is installed for this application.");
        }
    }
}
