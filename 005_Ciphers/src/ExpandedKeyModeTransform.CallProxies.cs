using MelmeTro;
using Microsoft.Win32;
using System.Management;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using System;

namespace Ciphers
{
	internal sealed partial class ExpandedKeyModeTransform
	{
        internal static int ParseInt<T0>(T0 text, System.Globalization.NumberStyles style, int key1, int key2) where T0 : class
        {
            return int.Parse((string)(object)text, style);
        }
	}
}
