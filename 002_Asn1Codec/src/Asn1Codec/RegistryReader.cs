using System;

namespace Asn1Codec
{
	internal sealed class RegistryReader
	{
		public static string ReadLocalMachineValue(string keyPath, string valueName)
		{
			return RegistryReader.ReadValue(Microsoft.Win32.Registry.LocalMachine, keyPath, valueName);
		}

		public static string ReadCurrentUserValue(string keyPath, string valueName)
		{
			return RegistryReader.ReadValue(Microsoft.Win32.Registry.CurrentUser, keyPath, valueName);
		}

		/// <summary>
		/// A missing key, or any failure while reading the value, gives an empty string rather than
		/// null or an exception.
		/// </summary>
		private static string ReadValue(Microsoft.Win32.RegistryKey root, string keyPath, string valueName)
		{
			Microsoft.Win32.RegistryKey registryKey = DynamicTempItem.U<Microsoft.Win32.RegistryKey, string>(root, keyPath, '˥', 645);
			string result;
			bool flag = registryKey == null;
			if (flag)
			{
				result = string.Empty;
			}
			else
			{
				try
				{
					result = ValueHelper2.ConvertToString<object>(SysTablesEnumerable.t<object, Microsoft.Win32.RegistryKey, string>(registryKey, valueName, string.Empty, 738, '˒'), '˙', 762);
				}
				catch (Exception)
				{
					result = string.Empty;
				}
			}
			return result;
		}
	}
}
