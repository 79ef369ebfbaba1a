/*
 * Holds a switch read by the factory's CanCreateDataSourceEnumerator; IsDisabled always returns
 * false.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

using MelmeTro;

namespace Ciphers {
    internal static class Flags {
        public static bool IsDisabled() {
            bool fip = false;
            return fip;
        }
    }
}
