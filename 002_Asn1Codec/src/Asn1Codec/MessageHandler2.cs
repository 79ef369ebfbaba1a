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
        void ISettingsOwner.OnConnected(int sessionId, string info) { this.OnCodeText(sessionId, info); }
        void ISettingsOwner.OnConnectionStatus(string serverType, int apiVersion, string standards) { this.OnNameCount(serverType, apiVersion, standards); }
        void ISettingsOwner.OnDisconnected(int connectionId, string filename) { this.OnIndexText(connectionId, filename); }
        void ISettingsOwner.OnEndTransfer(int connectionId) { this.OnIndex(connectionId); }
        void ISettingsOwner.OnError(int connectionId, string catalog) { this.OnTagText(connectionId, catalog); }
        void ISettingsOwner.OnResource(string catalog, string schema, string table, string query) { this.OnQuadFields(catalog, schema, table, query); }
        void ISettingsOwner.OnHeader(string statement, string expression) { this.OnPair(statement, expression); }
        void ISettingsOwner.OnParameter(string statement, string expression) { this.OnLabelValue(statement, expression); }
        void ISettingsOwner.OnLog(int connectionId, string catalog, string linkedStatement) { this.OnIdText(connectionId, catalog, linkedStatement); }
        void ISettingsOwner.OnRedirect(string statement, bool[] visibleColumns) { this.OnFlags(statement, visibleColumns); }
        void ISettingsOwner.OnSetCookie(string catalog, string schema, string table, string query, string cube, bool includeIfValid) { this.OnSixFields(catalog, schema, table, query, cube, includeIfValid); }
        void ISettingsOwner.OnSSLServerAuthentication(byte[] xmlarray, string catalog, string schema, string table, bool[] visibleColumns) { this.OnPayload(xmlarray, catalog, schema, table, visibleColumns); }
        void ISettingsOwner.OnSSLStatus(string query) { this.OnName(query); }
        void ISettingsOwner.OnStartTransfer(int connectionId) { this.OnCode(connectionId); }
        void ISettingsOwner.OnStatus(string query, int iterations, string columns) { this.OnNameIndex(query, iterations, columns); }
        void ISettingsOwner.OnTransfer(int connectionId, long rowCount, int columnCount, byte[] metadata) { this.OnBinaryRecord(connectionId, rowCount, columnCount, metadata); }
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
