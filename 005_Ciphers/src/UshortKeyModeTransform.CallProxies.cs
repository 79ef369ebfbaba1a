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
	internal sealed partial class UshortKeyModeTransform
	{
        internal static char ToUpperChar(char c, int key1, int key2)
        {
            return char.ToUpper(c);
        }
	}
}
