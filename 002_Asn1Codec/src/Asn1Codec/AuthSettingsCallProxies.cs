using System;
using Microsoft.Win32;

namespace Asn1Codec
{
	internal sealed partial class HttpTransport
	{
		/// <summary>AuthSettings' proxy options: the auto-logon mode, the user name and the auto-detect flag.</summary>
		internal sealed class ConnectionSettings
		{
			internal int OptionsMode;
			internal string UserName;
			internal bool OptionsFlag;
		}
	}

	internal sealed partial class DynamicTempItem
	{
		/// <summary>Call proxy: opens a registry subkey for reading; null when it is missing.</summary>
		internal static T0 OpenSubKey<T0, T1>(T0 root, T1 path, char key1, int key2) where T0 : class where T1 : class
		{
			return (T0)(object)((RegistryKey)(object)root).OpenSubKey((string)(object)path);
		}
	}

	internal sealed partial class SysTablesEnumerable
	{
		/// <summary>Call proxy: a registry value, or the default when it is missing.</summary>
		internal static T0 GetValue<T0, T1, T2>(T1 key, T2 name, T0 defaultValue, int key1, char key2) where T0 : class where T1 : class where T2 : class
		{
			return (T0)((RegistryKey)(object)key).GetValue((string)(object)name, defaultValue);
		}
	}
}
