using Microsoft.Win32;
using System;

namespace Asn1Codec {
	/// <summary>This is a private utility class not intended to used directly</summary>
	internal sealed class RegistryReader {
		public static string ReadLocalMachineValue(string keyPath, string valueName) {
			object obj = RegistryReader.ReadValue(Registry.LocalMachine, keyPath, valueName);
			return (string)obj;
		}

		public static string ReadCurrentUserValue(string keyPath, string valueName) {
			object obj = RegistryReader.ReadValue(Registry.CurrentUser, keyPath, valueName);
			return (string)obj;
		}

		/// <summary>
		/// Always yields a string: an absent key, absent value or read failure all give an empty
		/// string, so callers cannot tell them apart.
		/// </summary>
		private static string ReadValue(RegistryKey root, string keyPath, string valueName) {
			object result;
			object registryKey = RegistryKeyOpener.h<string, RegistryKey>(root, keyPath, 363, 297);
			if ((RegistryKey)registryKey == null) {
				result = string.Empty;
				return (string)result;
			}
			object value;
			try {
				// The empty string is the default returned when the value name does not exist
				// under the key.
				value = PrimaryChannel.ConvertToString<object>(StringByteReader.q<RegistryKey, string, object>(registryKey as RegistryKey, valueName, string.Empty, 621, 570), 1019, 'ΰ');
			} catch (Exception) {
				value = string.Empty;
			}
			result = value;
			return result as string;
		}

		public RegistryReader() {
		}

		internal static DateTime GetLastAccessTime<T0>(T0 fileInfo, int seed, int check) where T0 : System.IO.FileSystemInfo
		{
			DateTime result;
			if ((seed ^ check) - 30 == 0) {
				result = default(DateTime);
				return result;
			}
			result = fileInfo.LastAccessTime;
			return result;
		}
	}
}
