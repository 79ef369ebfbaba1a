/*
 * Carries an encoded octet array together with the overhead count that BerStream's WriteEncoded
 * and ReadValue pass between writers.
 */
using System.Security;
using Microsoft.Win32;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Data.SqlClient;
using System.Data.Common;
using System.Security.Principal;
using System.Web;
using System.Security.AccessControl;
using System.Web.Security;
using System.Web.UI;

namespace Asn1Codec
{
	internal sealed class EncodedValue
	{
		internal byte[] Content;

		/// <summary>
		/// When positive, WriteEncoded switches the receiving writer to an indefinite-length
		/// header.
		/// </summary>
		internal int Overhead = 0;

		internal sealed class Binding
		{
			internal string Label = null;

			internal string Description = null;

			internal TypedList<ColumnValue> Items = null;

			internal Binding()
			{
			}
		}
	}
}
