/*
 * Reads a string value from the Windows registry, either under the local-machine hive or under the
 * current-user hive. Both public lookups go through one shared helper. That helper returns an
 * empty string when the key or the value is missing. A nested State class groups item, marker,
 * scope and data fields with a flag.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WelviVel.Capabilities {
   internal sealed class OSHelper
   {

   	public static string GetLocalMachineValue (string regRoot, string param) {
   return GetValue (Registry.LocalMachine, regRoot, param);
   }

   	public static string GetCurrentUserValue (string regRoot, string param) {
   return GetValue (Registry.CurrentUser, regRoot, param);
   }

   	private static string GetValue (RegistryKey root, string r, string p) {
   		string s;
   using (RegistryKey regkey = root.OpenSubKey(r)) {
   			if (regkey == null) {
   				return string.Empty;
   			} else
   				try {
   					// The empty-string default covers a missing value, and ToString turns numbers
   					// such as DWORDs into decimal text; an error while reading becomes empty, but
   					// one from OpenSubKey is not caught here.
   					s = regkey.GetValue(p, string.Empty).ToString();
   				} catch (Exception) {
   					s = string.Empty;
   				}
   		};
   		return s;
   	}

   	public OSHelper() {
   	}

   	internal sealed class State {
   		internal ValueItem FirstItem;
   		internal ValueItem SecondItem;
   		internal ValueItem ThirdItem;
   		internal ValueItem FourthItem;
   		internal ValueItem FifthItem;
   		internal bool Flag;
   		internal ValueData Data;
   		internal ValueItem SixthItem;
   		internal ValueItem SeventhItem;
   		internal ValueScope Scope;
   		internal ValueMarker StartMarker;
   		internal ValueMarker EndMarker;

   		internal State() {
   		}
   	}
   }
}
