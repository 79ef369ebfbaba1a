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
	internal sealed partial class UshortKeyEncryptor
	{
        internal static string ReadErrorMessage<T0>(T0 exception, int key1, int key2) where T0 : MelmeTro.MIRORELException
        {
            return exception.GetMessage();
        }
        internal static string FormatValue<T0>(ref System.DateTime value, T0 format, int key1, int key2) where T0 : class
        {
            return value.ToString((string)(object)format);
        }
        internal static int GetLarger(int first, int second, int key1, int key2)
        {
            return System.Math.Max(first, second);
        }
        internal static void StampLastWrite<T0>(T0 info, System.DateTime time, int key1, int key2) where T0 : System.IO.FileSystemInfo
        {
            info.LastWriteTime = time;
        }
	}
}
