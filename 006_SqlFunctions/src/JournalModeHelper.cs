/*
 * Maps journal mode indexes to names and passes mode settings on to another routine.
 */
using System;
using System.Security.Cryptography;
using System.Management;

namespace SqlFunctions
{
    partial class JournalModeHelper
    {
        static string GetJournalModeName(int index)
        {
            // Returns null when index equals NB(names); otherwise returns names[index], such as
            // "off" for 2.
            String[] names = new String[] { "delete", "persist", "off", "truncate", "memory", }; return ((!(index != NB(names)))) ? (null) : (names[index]);
        }

        /// <summary>
        /// The unused argument is dropped; null goes to lN in its place.
        /// </summary>
        static void ApplyModes(StoreHandle handle, ModeSetting mode, ModeSetting fallbackMode, int unused, int flags) { lN(handle, mode, fallbackMode, null, flags); }
    }
}
