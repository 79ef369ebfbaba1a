/*
 * Reads the current user's Internet Settings proxy configuration from the registry and turns it
 * into ProxyEntry objects. GetProxyServers reads ProxyEnable and, unless it compares equal to "0",
 * splits ProxyServer on ';'. FindProxyEntry and GetAllProxyEntries parse each piece with
 * ProxyEntry, and GetProxyHost and GetProxyPort read from the first matching entry. Registry read
 * failures are turned into an empty string by ReadRegistryValue. The remaining static members are
 * thin wrappers over HashAlgorithm, Control, HttpWebRequest and FileSystemInfo, and their extra
 * parameters are unused.
 */
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Asn1Codec {
    internal sealed class ProxySettings2
    {
        private const string InternetSettingsKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";
        internal static string GetProxyHost(string url) {
            ProxyEntry temp = FindProxyEntry(url);
            // When nothing matches, the host is an empty string; GetProxyPort likewise returns 0.
            return  temp != null ? temp.host : "";
        }
        internal static int GetProxyPort(string url) {
            ProxyEntry temp = FindProxyEntry(url);
            return  temp != null ? temp.port : 0;
        }
        private static string ReadRegistryValue(Microsoft.Win32.RegistryKey key, string subKey, string valueName) {
            try
            {
                // Any exception raised while opening the key or reading the value yields an empty
                // string.
                return  PrimaryChannel.ConvertToString<object>(ListConverter.N<string,Microsoft.Win32.RegistryKey>(RegistryKeyOpener.h<string,Microsoft.Win32.RegistryKey>(key,subKey,480,418),valueName,603,540),607,'Ȕ') as string;
            }
            catch
            {
                return  "";
            }
        }
        private static string[] GetProxyServers() {
            // Only a value equal to "0" disables the list. An unreadable ProxyEnable yields "",
            // which falls through to reading ProxyServer.
            if(XmlName.AreEqual<string,string>(ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser,InternetSettingsKey,"ProxyEnable"),"0",651,764)){
                return  new string[0];
            }
            char[] temp = new char[1];
            temp[0] = ';';
            return  AesEncryptStream.SplitString<string>(ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser,InternetSettingsKey,"ProxyServer"),temp,174,'\u0082');
        }
        internal static ProxyEntry FindProxyEntry(string url) {
            string[] servers = GetProxyServers();
            // The argument is lower-cased and then compared with each entry's scheme, so it is
            // matched as a scheme name such as "https". The first entry that matches wins, and
            // null comes back when none does.
            url = FileServer.ToLowerText<string>(url,199,'Ë');
            foreach(string str in servers){
                ProxyEntry proxy = new ProxyEntry(str);
                if(XmlName.AreEqual<string,string>(url,proxy.scheme,432,455)){
                    return  proxy;
                }
            }
            return  null;
        }
        internal static ProxyEntry[] GetAllProxyEntries() {
            string[] servers = GetProxyServers();
            // Holds one entry per ';'-separated piece, in registry order, and is empty when the
            // proxy is disabled.
            ProxyEntry[] temp = new ProxyEntry[servers.Length];
            for(int i = 0;i < servers.Length;++i){
                temp[i] = new ProxyEntry(servers[i]);
            }
            return  temp;
        }
        internal static HashAlgorithm CreateHashAlgorithm<T0>(T0 value, char value2, short value3) where T0:class {
            // A name that is not a string reaches Create as null through as.
            return HashAlgorithm.Create(value as string);
        }
        internal static void SetControlName<T0,T1>(T1 value, T0 value2, int value3, short value4) where T0:class where T1:Control {
            value.Name = value2 as string;
        }
        internal static void SetReadWriteTimeout<T0>(T0 value, int value2, int value3, char value4) where T0:HttpWebRequest {
            value.ReadWriteTimeout = value2;
        }
        internal static bool CheckFileExists<T0>(T0 value, short value2, short value3) where T0:FileSystemInfo {
            return value.Exists;
        }
    }
}
