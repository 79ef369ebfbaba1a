using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security;
using System.Timers;
using System.Web.Security;

namespace Ciphers
{
	internal sealed partial class ArgumentList
	{
        [StructLayout(LayoutKind.Auto)]
        internal struct ParseInfo {
            internal int Start;

            internal int End;

            internal string Value;
        }

        internal static System.Text.StringBuilder AppendChar<T0>(T0 builder, char c, int key1, int key2)
        {
            return ((System.Text.StringBuilder)(object)builder).Append(c);
        }
	}
}
