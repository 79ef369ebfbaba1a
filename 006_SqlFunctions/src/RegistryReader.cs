/*
 * Reads a named value under the current user's registry hive as text, giving an empty string when
 * the key or value is missing or the read fails.
 */
namespace SqlFunctions {
	using System;
	using Microsoft.Win32;
	
	internal sealed class RegistryReader
	{
		
		public static String ReadRegistryValue(String subKeyPath, String valueName) {
return RegistryReader.ReadFromKey(Registry.CurrentUser, subKeyPath, valueName);
}
		
		private static String ReadFromKey(RegistryKey root, String subKeyPath, String valueName) {
String result = null;
RegistryKey key = root.OpenSubKey(subKeyPath);
if ((key == null)) {
result = string.Empty;
}
else {
try {
result = key.GetValue(valueName, string.Empty).ToString();
}
catch (Exception) {
result = string.Empty;
}
}
return result;
}
	}
}
