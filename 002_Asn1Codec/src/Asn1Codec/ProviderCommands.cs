/*
 * Static entry points that hand a context on to TrialInfo. The one-argument Execute supplies a
 * one-slot string array and a one-slot byte-array array, each slot left null. ShouldSkip always
 * returns false, and QueryState holds a key, a value and a page.
 */
using System;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class ProviderCommands
    {
        public static void Execute(MelmeTro.MIRORELContext c)
        {
            ProviderCommands.Execute(c, new string[1], new byte[1][]);
        }

        public static void Execute(MelmeTro.MIRORELContext c, string[] d, byte[][] e)
        {
            TrialInfo.w(c, 0, null, new int[1], d, e, true);
        }

        internal static bool ShouldSkip()
        {
            return false;
        }

        public static void ExecuteByName(MelmeTro.MIRORELContext c, string d)
        {
            TrialInfo.U(c, 0, (Type)null, d);
        }

        public ProviderCommands()
        {
        }

        internal sealed class QueryState
        {
            internal string Key;

            internal string Value;

            internal IMirorelPage Plan;

            internal QueryState()
            {
            }
        }
    }
}
