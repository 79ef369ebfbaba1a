/*
 * Exposes metadata by casting Source to MetadataForwarder in each method and forwarding the call
 * to one of its members. Source must be assigned before any call. The pairing comes from the code,
 * not the names: GetTableName returns GetSchema, GetSchemaName returns GetSeparator, and
 * GetErrorMessage returns GetNamePattern. Each call reads the forwarder directly, so results
 * reflect its state at call time.
 */
namespace SqlFunctions
{
	/// <summary> Exposes the metadata held by the underlying source. </summary>
	internal class ResultSetAccessor
	{
		/// <summary>
		/// If this is null, any call throws NullReferenceException; if it holds another type, the
		/// cast throws InvalidCastException.
		/// </summary>
		protected internal object Source;

		protected internal ResultSetAccessor() { }

		/// <summary>
		/// Row count comes from the forwarder's index count, while GetColumnCount comes from its
		/// parameter count.
		/// </summary>
		public virtual int GetRowCount()
		{
			int resp = ((MetadataForwarder)this.Source).GetIndexCount();
			return resp;
		}


		/// <summary>
		/// The four index getters from here to GetColumnValueAt read the index name, type, flag and
		/// kind, in that order.
		/// </summary>
		public virtual string GetColumnNameAt(int index)
		{
			string resp = ((MetadataForwarder)this.Source).GetIndexName(index);
			return resp;
		}


		public virtual string GetColumnTypeAt(int index)
		{
			string resp = ((MetadataForwarder)this.Source).GetIndexType(index);
			return resp;
		}


		public virtual string GetColumnLabelAt(int index)
		{
			string resp = ((MetadataForwarder)this.Source).GetIndexFlag(index);
			return resp;
		}


		public virtual string GetColumnValueAt(int index)
		{
			string resp = ((MetadataForwarder)this.Source).GetIndexKind(index);
			return resp;
		}


		public virtual int GetColumnCount()
		{
			int resp = ((MetadataForwarder)this.Source).GetParameterCount();
			return resp;
		}


		/// <summary>
		/// The four parameter getters read the parameter name, default, mode and size, in that
		/// order.
		/// </summary>
		public virtual string GetParameterNameAt(int index)
		{
			string resp = ((MetadataForwarder)this.Source).GetParameterName(index);
			return resp;
		}


		public virtual string GetParameterValueAt(int index)
		{
			string resp = ((MetadataForwarder)this.Source).GetParameterDefault(index);
			return resp;
		}


		public virtual string GetAttributeAt(int index)
		{
			string resp = ((MetadataForwarder)this.Source).GetParameterMode(index);
			return resp;
		}


		public virtual string GetCellAt(int index)
		{
			string resp = ((MetadataForwarder)this.Source).GetParameterSize(index);
			return resp;
		}


		public virtual string GetSourceName()
		{
			string resp = ((MetadataForwarder)this.Source).GetCatalog();
			return resp;
		}


		public virtual string GetTableName()
		{
			string resp = ((MetadataForwarder)this.Source).GetSchema();
			return resp;
		}


		public virtual string GetSchemaName()
		{
			string resp = ((MetadataForwarder)this.Source).GetSeparator();
			return resp;
		}


		public virtual string GetCatalogName()
		{
			string resp = ((MetadataForwarder)this.Source).GetQuoteChar();
			return resp;
		}


		/// <summary>
		/// Writes through to the forwarder's catalog, which GetSourceName then returns.
		/// </summary>
		public virtual void SetSourcePath(string header)
		{
			((MetadataForwarder)this.Source).SetCatalog(header);
		}


		public virtual bool ContainsXPath(string tableName)
		{
			// Sends 'HasXPath=' plus the table name, so 'orders' sends 'HasXPath=orders', and
			// reads the reply with ParseBool, defaulting to false.
			bool resp = Utilities.ParseBool(((MetadataForwarder)this.Source).GetMetadataFor("HasXPath=" + tableName), false);
			return resp;
		}


		public virtual string GetErrorMessage()
		{
			string resp = ((MetadataForwarder)this.Source).GetNamePattern();
			return resp;
		}


		public virtual string GetDescription()
		{
			string resp = ((MetadataForwarder)this.Source).GetIdentifierCase();
			return resp;
		}


		public virtual string GetTitle()
		{
			string resp = ((MetadataForwarder)this.Source).GetEscapeChar();
			return resp;
		}


		/// <summary>
		/// The key getters read the key name, key count and key value, in that order.
		/// </summary>
		public virtual string GetHeaderAt(int hierarchy)
		{
			string resp = ((MetadataForwarder)this.Source).GetKeyName(hierarchy);
			return resp;
		}


		public virtual int GetPageCount()
		{
			int resp = ((MetadataForwarder)this.Source).GetKeyCount();
			return resp;
		}


		public virtual string GetFooterAt(int index)
		{
			string resp = ((MetadataForwarder)this.Source).GetKeyValue(index);
			return resp;
		}


		private string[] mSortParameters = null;
		private bool mSortFlag = false;
		private string mMetaNamespaceURL = "http://www.w3.org/XML/melmetro/namespace/";
		public static string PathSeparator = "/";
	}
}
