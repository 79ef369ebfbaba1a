/*
 * Holds product constants, a formatting helper that works only when its check arguments match, and
 * two nested classes that group a few fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Resources;
using System.Net.Sockets;
using System.Net.Security;
using System.Web;
using System.Windows.Forms;
using System.Data.Common;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace Ciphers
{
	/// <summary>
	/// This class contains static information about the product being built.
	/// </summary>
    internal static partial class NativeHelpers
    {
	

        /// <summary>The product version.</summary>
        public const System.String ProductVersion = "17.0.6667.0";

        /// <summary>The product name.</summary>
        public const System.String ApiServerName = "APIServer";

		/// <summary>The name of the manufacturer for the product.</summary>
		public const System.String EvdeFenMarker = "EvdeFen";
	
		#region Helper methods


		/// <summary>
		/// Returns null unless check XOR the key's char code is exactly 78. For example, key 'A'
		/// (65) with check 15 gives 65^15=78, so errorCode is 0 and value is formatted. The format
		/// is cast to string, so a T that is not a string throws InvalidCastException.
		/// </summary>
		internal static string FormatLongValue<T>(ref long value, T format, char key, int check) where T : class
		{
			int errorCode = (check ^ key) - 78;
			if (errorCode != 0)
				return null;
			return value.ToString((string)(object)format);
		}

		#endregion

		/// <summary>
		/// Wraps one bool, false until set, in a reference type.
		/// </summary>
		internal sealed class FlagHolder
		{
			internal bool IsEnabled;

			internal FlagHolder()
			{
			}
		}

		/// <summary>
		/// Pairs a connection flag that starts false with a Handler reference that starts null.
		/// </summary>
		internal sealed class ConnectionContext
		{
			internal bool IsConnected;

			internal HuffmanTree2 Handler;

			internal ConnectionContext()
			{
			}
		}
	}
}
