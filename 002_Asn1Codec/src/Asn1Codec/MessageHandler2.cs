using System.Windows.Forms;
using System.Web;
using System.Xml.Xsl;
using System.ComponentModel.Design;
using System.Security.Principal;
using System.Windows.Forms.Design;
using Microsoft.Win32;

namespace Asn1Codec
{
    /// <summary>
    /// Abstract with every hook empty and virtual, so a subclass overrides only the notifications
    /// it handles and the rest are silently ignored. Nothing here reads or checks arguments, so
    /// null strings or arrays pass through untouched.
    /// </summary>
    public abstract class MessageHandler2 : ISettingsOwner
	{
        public virtual void OnCodeText(int sessionId, string info)
        {
        }

        public virtual void OnNameCount(string serverType, int apiVersion, string standards)
        {
        }

        public virtual void OnIndexText(int connectionId, string filename)
        {
        }

        public virtual void OnIndex(int connectionId)
        {
        }

        public virtual void OnTagText(int connectionId, string catalog)
		{
		}

		public virtual void OnQuadFields(string catalog, string schema, string table, string query)
		{
		}

		public virtual void OnPair(string statement, string expression)
        {
        }

		public virtual void OnLabelValue(string statement, string expression)
        {
        }

        public virtual void OnIdText(int connectionId, string catalog, string linkedStatement)
		{
		}

        public virtual void OnFlags(string statement, bool[] visibleColumns)
        {
        }

        public virtual void OnSixFields(string catalog, string schema, string table, string query, string cube, bool includeIfValid)
		{
		}

        /// <summary>
        /// The two arrays arrive unvalidated; any length match between visibleColumns and columns
        /// in xmlarray is up to the override.
        /// </summary>
        public virtual void OnPayload(byte[] xmlarray, string catalog, string schema, string table, bool[] visibleColumns)
        {
        }

        public virtual void OnName(string query)
        {
        }

		public virtual void OnCode(int connectionId)
		{
		}

		public virtual void OnNameIndex(string query, int iterations, string columns)
		{
		}

		/// <summary>
		/// rowCount is long while columnCount is int, so row totals may exceed the int range.
		/// </summary>
		public virtual void OnBinaryRecord(int connectionId, long rowCount, int columnCount, byte[] metadata)
		{
		}
    }
}
