/*
 * Reads string values from the registry under either the local machine or the current user hive,
 * turning every failure into an empty string. A key that cannot be opened gives "". An exception
 * while fetching or converting the value is caught and also gives "".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Ciphers
{
    internal sealed class RegistryReader
    {
        public static string ReadLocalMachineValue(string baseKey, string valueName)
        {
            return RegistryReader.ReadValue(Microsoft.Win32.Registry.LocalMachine, baseKey, valueName);
        }

        public static string ReadCurrentUserValue(string baseKey, string valueName)
        {
            return RegistryReader.ReadValue(Microsoft.Win32.Registry.CurrentUser, baseKey, valueName);
        }
        
        private static string ReadValue(Microsoft.Win32.RegistryKey root, string keyPath, string valueName)
        {
            System.IConvertible s0;
            // When opening keyPath under root yields no key, the result is an empty string.
            System.IDisposable id0 = PairEncoder.M<string, Microsoft.Win32.RegistryKey>(root, keyPath, 'ʨ', 678);
            System.Collections.Generic.IEnumerable<char> ec0;
            
            bool bo0 = !((object)id0 as Microsoft.Win32.RegistryKey == null);
            if (!bo0)
            {
                ec0 = System.String.Empty;
            }
            else
            {
                try
                {
                    // The value is requested with an empty string as its default and then
                    // converted to text.
                    s0 = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(EdmxWriter.T<string, object, Microsoft.Win32.RegistryKey>((Microsoft.Win32.RegistryKey)(object)id0, valueName, System.String.Empty, 'I', 16), 495, 496);
                }
                catch (System.Exception)
                {
                    s0 = System.String.Empty;
                }
                
                ec0 = s0 as System.String;
            }

            return ec0 as System.String;
        }

        /// <summary>
        /// Returns the assembly's name object; key1 and key2 play no part.
        /// </summary>
        internal static System.Reflection.AssemblyName GetAssemblyName<T0>(T0 assembly, short key1, int key2) where T0 : System.Reflection.Assembly
        {
            return assembly.GetName();
        }
    }
}
