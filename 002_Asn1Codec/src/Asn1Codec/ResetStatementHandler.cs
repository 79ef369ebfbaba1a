/*
 * Handles a reset statement. When the statement asks for the schema cache to be reset, the shared
 * cache registry is reset and the connection's catalog cache is replaced with a fresh
 * MetadataCache. Either way it returns an empty result with zero rows affected.
 */
namespace Asn1Codec {
	internal sealed class ResetStatementHandler : BaseDataStatement {

	protected internal override EvdeFen.Sql.IResultSet CreateResultSet () {
		EvdeFen.Sql.SqlStatement statement = Parser.GetReset ();
		object schemaCache = ConnectionContext.GetSchemaCache ();

		if ((statement as EvdeFen.Sql.SqlResetStatement).GetResetSchemaCache ())
		{
			ConnectionObserver.ResetTable<System.Collections.Hashtable> (SqlCacheManager.cacheRegistry, 478, 386);
			(schemaCache as SqlCacheManager).catalogCache = new MetadataCache (ConnectionContext);
		}

		object result = new EmptyResultSet (0);
		return (EvdeFen.Sql.IResultSet) ( result as EmptyResultSet ) ;
	}

		/// <summary>
		/// Sets one attribute on an XML element, with the name and value each cast to string.
		/// </summary>
		internal static void SetXmlAttribute<T0, T1, T2> (T2 element, T0 name, T1 value, short n, int p) where T0 : class where T1 : class where T2 : System.Xml.XmlElement {
			((System.Xml.XmlElement) element).SetAttribute ((string) (object) name, (string) (object) value);
		}

	}

	}
