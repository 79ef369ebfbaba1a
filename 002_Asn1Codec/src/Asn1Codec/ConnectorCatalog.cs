/*
 * Builds an in-memory catalog of connector assemblies, operations and formatters, filled either
 * from loaded assemblies by RegisterTypes or from connector XML fed to an XmlParser whose
 * callbacks arrive through the IItemSink members. BuildConnectorXml turns the entries matching a
 * library-name prefix back into a mirorel:connector document, and SaveAllConnectors writes one
 * such document per prefix to a ".info" file. The three SortedList tables can be stored in and
 * restored from a static Hashtable shared by every instance, keyed by a suffix held in state.U.
 * While parsing, OnElementStart creates currentItem, text callbacks append to its Action, and
 * OnElementEnd fills in its attributes and files it into Operations or Formatters.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Asn1Codec
{
	/* -----------------------------------------------------------------
		ConnectorCatalog
		----------------------------------------------------------------- */

	public class ConnectorCatalog : IItemSink
	{
		/// <summary>
		/// Each explicit IItemSink member forwards to a public handler whose name does not match
		/// the callback; for example OnStartAttribute reaches OnElementStart and ReadInfoElement
		/// reaches OnElementEnd, so a change in one mapping must follow the callback, not the
		/// handler name.
		/// </summary>
		void IItemSink.OnStartElement(string text) { this.AppendItemText(text); }
		void IItemSink.OnEndElement(string text) { this.OnTextStart(text); }
		void IItemSink.ReadInfoElement(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.OnElementEnd(namespaceUri, name, qualifiedName, isEmpty); }
		void IItemSink.OnText(string text) { this.OnProcessingInstruction(text); }
		void IItemSink.OnIndexedValue(int code, string message) { this.OnWarning(code, message); }
		void IItemSink.OnArrayValue(string name, string[] values) { this.OnAttributes(name, values); }
		void IItemSink.OnComment(string text) { this.OnNamespaceStart(text); }
		void IItemSink.OnProcessingInstruction(string text) { this.OnNamespaceEnd(text); }
		void IItemSink.OnDocType(string text) { this.OnEntityReference(text); }
		void IItemSink.OnNamespaceDeclaration(string name, string value) { this.OnEvdeFen(name, value); }
		void IItemSink.OnStartAttribute(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.OnElementStart(namespaceUri, name, qualifiedName, isEmpty); }
		void IItemSink.OnEndAttribute(string name, string value) { this.OnCommentEnd(name, value); }
		/// <summary>
		/// The operation or formatter being assembled between OnElementStart and OnElementEnd; null
		/// outside such an element.
		/// </summary>
		private CallInfo currentItem = null;
		private DiagnosticLogger logger = null;

		/// <summary>
		/// Operations and Formatters are keyed by full type name (Payload); Assemblies is keyed by
		/// the lowercased Owner when filled by RegisterTypes, but by Owner as written when filled
		/// from parsed XML.
		/// </summary>
		public SortedList Operations = new SortedList();
		public SortedList Formatters = new SortedList();
		public SortedList Assemblies = new SortedList();

		private XmlParser parser = null;
		/// <summary>
		/// ParseConnectorFile reads the file in chunks of this size.
		/// </summary>
		private byte[] readBuffer = new byte[1024];

		private UTF8Encoding encoding = new UTF8Encoding();

		/// <summary>
		/// Static, so all instances in the process share it; StoreCaches and RestoreCaches touch it
		/// only inside a lock on cacheLock.
		/// </summary>
		private static Hashtable cache = new Hashtable();

		private static object cacheLock = new Object();
		/// <summary>
		/// In this class state.O holds the stream read by ParseConnectorFile, state.U is appended
		/// to every cache key, and state.c is the loader RegisterTypes asks for assemblies.
		/// </summary>
		private MelmeTro.DbOps.ListColumns.adb state = new MelmeTro.DbOps.ListColumns.adb();

		// -----------------------------------------------------------
		public string BuildConnectorXml(string libraryName)
		{
			// The connector element gets the attributes of the first assembly with a Details key
			// starting with libraryName, compared case-insensitively; with no such assembly the
			// method returns null and no operations or formatters are written.
			bool found = false;
			String xml =
			"<mirorel:connector xmlns:mirorel=\"http://www.connectorops.example/ns?BeldeVio/v2/\"";

			if ( Assemblies.Count != 0 )
			{
				foreach ( string key in Assemblies.Keys )
				{
					ItemAttributes2 attributes = (ItemAttributes2)Assemblies[key];
					// Details keys are namespace prefixes, which RegisterTypes adds from the text
					// before the last dot of each type name.
					foreach ( string module in attributes.Details.GetKeys() ) // assemblies
					{
						if ( module.ToLower().StartsWith( libraryName.ToLower() ) )
						{
							xml = xml + " company=\"" + Utilities2.XmlEscape( attributes.Name ) + "\"";
							xml = xml + " configuration=\"" + Utilities2.XmlEscape( attributes.Banner ) + "\"";
							xml = xml + " copyright=\"" + Utilities2.XmlEscape( attributes.Footer ) + "\"";
							xml = xml + " description=\"" + Utilities2.XmlEscape( attributes.Separator ) + "\"";
							xml = xml + " product=\"" + Utilities2.XmlEscape( attributes.Extra ) + "\"";
							xml = xml + " title=\"" + Utilities2.XmlEscape( attributes.Width ) + "\"";
							xml = xml + " version=\"" + Utilities2.XmlEscape( attributes.Header ) + "\"";
							xml = xml + " platforms=\"" + Utilities2.XmlEscape( attributes.Json ) + "\"";
							// When platforms contains "JAVA", ".dll" in Owner becomes ".jar"; an
							// Owner without ".dll" is used as it is. For example,
							// "Acme.Ftp.dll" becomes "Acme.Ftp.jar".
							if ( attributes.Json.IndexOf( "JAVA" ) >= 0 )
							{
								xml = xml + " jar=\"" + Utilities2.XmlEscape( attributes.Owner.IndexOf( "." + "dll" ) >= 0 ? attributes.Owner.Substring( 0, attributes.Owner.IndexOf( "." + "dll" ) ) + ".jar" : attributes.Owner ) + "\"";
							}
							xml = xml + " library=\"" + Utilities2.XmlEscape( attributes.Owner ) + "\"";
							xml = xml + " keywords=\"" + Utilities2.XmlEscape( attributes.Title ) + "\"";
							xml = xml + " url=\"" + Utilities2.XmlEscape( attributes.Group ) + "\"";
							xml = xml + ">\n";
							found = true;
							// This break leaves only the inner loop; the found check below stops
							// the outer one.
							break;
						}
					}
					if ( found == true )
						break;
				}
			}

			if ( found == false )
				return ( null );

			// Matching is a plain prefix test, so "Acme.Ftp" selects both "Acme.Ftp.Client" and
			// "Acme.FtpX.Reader".
			if ( Operations.Count != 0 )
			{
				foreach ( string key in Operations.Keys )
				{
					CallInfo operation = (CallInfo)Operations[key];
					if ( operation.Payload.ToLower().StartsWith( libraryName.ToLower() ) )
					{
						xml = xml + "<mirorel:operation name=\"" + Utilities2.XmlEscape( operation.Payload ) +
							"\" shortname=\"" + Utilities2.XmlEscape( operation.Operation ) +
							"\" modname=\"" + Utilities2.XmlEscape( operation.Namespace ) + "\">\n";

						// An operation's usage text is reparsed into an OperationInfo and
						// serialized again, while a formatter's Action is inserted unchanged.
						OperationInfo info = new OperationInfo( operation.Payload );
						info.LoadFromString( operation.Action );
						xml = xml + MirorelSupport.ConvertToText( info );
						xml = xml + "\n</mirorel:operation>\n";
					}
				}
			}

			if ( Formatters.Count != 0 )
			{
				foreach ( string key in Formatters.Keys )
				{
					CallInfo formatter = (CallInfo)Formatters[key];
					if ( formatter.Payload.ToLower().StartsWith( libraryName.ToLower() ) )
					{
						xml = xml + "<mirorel:formatter name=\"" + Utilities2.XmlEscape( formatter.Payload ) +
							"\" shortname=\"" + Utilities2.XmlEscape( formatter.Operation ) +
							"\" modname=\"" + Utilities2.XmlEscape( formatter.Namespace ) +
							"\" type=\"" + Utilities2.XmlEscape( formatter.Header ) + "\">\n";
						xml = xml + formatter.Action;
						xml = xml + "\n</mirorel:formatter>\n";
					}
				}
			}

			xml = xml + "</mirorel:connector>\n\n";
			return ( xml );
		}

		/* ---------------------------------------------         */
		private void WriteInfoFile(string directory, string libraryName)
		{
			FileStream stream = null;
			try
			{
				// The directory is created before BuildConnectorXml runs, so it exists even when
				// no file is then written.
				if ( Directory.Exists( directory ) == false )
					Directory.CreateDirectory( directory );
				string xml = this.BuildConnectorXml( libraryName );
				if ( xml == null )
					return;

				// FileMode.Create replaces an existing file of the same name.
				stream = new FileStream( Path.Combine( directory, libraryName + ".info" ),
					System.IO.FileMode.Create, System.IO.FileAccess.Write );

				// GetBytes returns the UTF-8 text without a byte-order mark.
				byte[] bytes = this.encoding.GetBytes( xml );
				stream.Write( bytes, 0, bytes.Length );
			}
			catch ( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if ( stream != null )
					stream.Close( );
			}
		}

		/// <summary>
		/// Returns true only when the whole file was read and handed to the parser; any exception
		/// is swallowed and yields false, with whatever entries were already filed left in the
		/// tables.
		/// </summary>
		public bool ParseConnectorFile( string path )
		{
			bool parsed = false;
			int count = 0;

			try
			{
				parser = new XmlParser( this, this );
				parser.SetContentCapture( true );
				parser.SetBuildDomFlag( true );

				state.O = new FileStream( path, System.IO.FileMode.Open,
					System.IO.FileAccess.Read );

				Decoder decoder = this.encoding.GetDecoder( );
				// Sized for the most characters 1024 bytes can decode to, so one GetChars call
				// always fits.
				char[] chars = new char[this.encoding.GetMaxCharCount( this.readBuffer.Length )];
				while ( ( count = state.O.Read( this.readBuffer, 0, this.readBuffer.Length ) ) != 0 )
				{
					// The Decoder keeps state between calls, so a multi-byte UTF-8 sequence split
					// across two reads is decoded once its remaining bytes arrive.
					int charCount = decoder.GetChars( this.readBuffer, 0, count, chars, 0 );
					// Each decoded chunk goes to the parser, which calls back into the IItemSink
					// members as elements complete.
					parser.WriteName( new string( chars, 0, charCount ) );
				}

				parsed = true;
			}
			catch ( Exception )
			{
			}
			finally
			{
				if ( state.O != null )
					state.O.Close( );
			}

			return ( parsed );
		}

		/// <summary>
		/// Sets defaults: no loader, an empty cache-key suffix, the connector namespace string, and
		/// no open stream.
		/// </summary>
		public ConnectorCatalog( string basePath )
		{
			state.c = null;
			state.U = "";
			state.n = "http://www.connectorops.example/ns?BeldeVio/v2/";
			state.O = null;
		}

		public ConnectorCatalog() : this( null )
		{
		}

		internal ConnectorCatalog( String basePath, CatalogPath loader ) : this( basePath )
		{
			// RegisterTypes needs this loader; with the public constructors state.c stays null.
			state.c = (AssemblyLoader)(object)loader;
		}

		internal ConnectorCatalog( String basePath, CatalogPath loader, DiagnosticLogger logger ) : this( basePath, loader )
		{
			this.logger = logger;
		}

		// ----------- Applications -----------
		internal ConnectorCatalog( String basePath, CatalogPath loader, DiagnosticLogger logger, string cacheKey ) : this( basePath, loader, logger )
		{
			// Catalogs built with different cache keys keep separate entries in the shared cache.
			state.U = cacheKey;
		}

		/// <summary>
		/// Returns how many types were filed; group 1 from r goes to Operations, groups 2, 3 and 4
		/// to Formatters with Header "Attribute", "Item" and "Feed".
		/// </summary>
		public int RegisterTypes()
		{
			int count = 0;

			foreach ( OperationResult assembly in state.c.ReportAssemblies( ) )
			{
				ItemAttributes2 attributes = null;
				try
				{
					attributes = assembly.Xs( );
					// If the attributes cannot be read, or another assembly already has this
					// lowercased Owner, the catch skips every type of this assembly.
					Assemblies.Add( attributes.Owner.ToLower( ), attributes );
				}
				catch ( Exception ex )
				{
					if ( logger != null )
						logger.LogMessage( "error",
							"Failed to get the assembly information of a connector assembly." + ex.Message );
					continue;
				}

				foreach ( FormatterDescriptor type in assembly.r( 1 ) ) // types
				{
					try
					{
						CallInfo info = new CallInfo( );
						info.Payload = type.Formatter;
						info.Operation = type.Id;
						info.Action = type.GetUsageText( );
						info.Namespace = attributes.Quote.ToLower( );
						// SortedList.Add throws on a duplicate name, so a repeated type is logged
						// and not counted.
						Operations.Add( info.Payload, info );
						// For "Acme.Ftp.Client" the prefix "Acme.Ftp" is added to Details; a name
						// with no dot adds nothing.
						int dot = type.Formatter.LastIndexOf( '.' );
						if ( dot != -1 )
						{
							attributes.Details[type.Formatter.Substring( 0, dot )] = type.Formatter.Substring( 0, dot );
						}
						count++;
					}
					catch ( Exception ex )
					{
						if ( logger != null )
							logger.LogMessage( "error",
								"Failed to get the meta data for the type:" + type.Formatter + ". Error: " + ex.Message );
					}
				}

				foreach ( FormatterDescriptor type in assembly.r( 2 ) )
				{
					try
					{
						CallInfo info = new CallInfo( );
						info.Payload = type.Formatter;
						info.Operation = type.Id;
						info.Action = type.GetUsageText( );
						info.Namespace = attributes.Quote.ToLower( );
						info.Header = "Attribute";
						Formatters.Add( info.Payload, info );
						count++;
					}
					catch ( Exception ex )
					{
						if ( logger != null )
							logger.LogMessage( "error",
								"Failed to get the meta data for the type:" + type.Formatter + ". Error: " + ex.Message );
					}
				}

				foreach ( FormatterDescriptor type in assembly.r( 3 ) )
				{
					try
					{
						CallInfo info = new CallInfo( );
						info.Payload = type.Formatter;
						info.Operation = type.Id;
						info.Action = type.GetUsageText( );
						info.Namespace = attributes.Quote.ToLower( );
						info.Header = "Item";
						Formatters.Add( info.Payload, info );
						count++;
					}
					catch ( Exception ex )
					{
						if ( logger != null )
							logger.LogMessage( "error",
								"Failed to get the meta data for the type:" + type.Formatter + ". Error: " + ex.Message );
					}
				}

				foreach ( FormatterDescriptor type in assembly.r( 4 ) )
				{
					try
					{
						CallInfo info = new CallInfo( );
						info.Payload = type.Formatter;
						info.Operation = type.Id;
						info.Action = type.GetUsageText( );
						info.Namespace = attributes.Quote.ToLower( );
						info.Header = "Feed";
						// The indexer replaces an existing entry, so a repeated Feed name
						// overwrites an earlier formatter instead of being logged.
						Formatters[info.Payload] = info;
						count++;
					}
					catch ( Exception ex )
					{
						if ( logger != null )
							logger.LogMessage( "error",
								"Failed to get the meta data for the type:" + type.Formatter + ". Error: " + ex.Message );
					}
				}
			}

			return count;
		}

		public void SaveAllConnectors( string c )
		{
			foreach ( ItemAttributes2 attributes in Assemblies.Values )
			{
				// One ".info" file is written per namespace prefix into the given directory.
				foreach ( string libraryName in attributes.Details.GetKeys( ) )
				{
					// The parameter c is the target directory; each call rebuilds the document
					// from all three tables.
					WriteInfoFile( c, libraryName );
				}
			}
		}

		/* ------------ Metadata cache -------------- */

		public void StoreCaches()
		{
			try
			{
				lock ( cacheLock )
				{
					// Hashtable.Add throws once a key exists, and the swallowed exception leaves
					// the earlier lists in place; the cache stores references, so later changes to
					// these tables show through it.
					cache.Add( "_opcache" + state.U, this.Operations );
					cache.Add( "_formatcache" + state.U, Formatters );
					cache.Add( "_modcache" + state.U, Assemblies );
				}
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// All three tables must be found under the current suffix; otherwise every table is reset
		/// to empty and false is returned.
		/// </summary>
		public bool RestoreCaches()
		{
			Operations = new SortedList();
			Formatters = new SortedList();
			Assemblies = new SortedList();

			int restored = 0;

			try
			{
				lock ( cacheLock )
				{
					SortedList list;

					list = (SortedList)cache["_modcache" + state.U];
					if ( list != null )
					{
						// The restored lists are the same objects the storing instance holds, so
						// changes made through either are shared.
						Assemblies = list;
						restored++;
					}
					list = (SortedList)cache["_opcache" + state.U];
					if ( list != null )
					{
						this.Operations = list;
						restored++;
					}
					list = (SortedList)cache["_formatcache" + state.U];
					if ( list != null )
					{
						Formatters = list;
						restored++;
					}
				}
			}
			catch ( Exception )
			{
			}

			if ( restored != 3 )
			{
				Operations = new SortedList();
				Formatters = new SortedList();
				Assemblies = new SortedList();

				return ( false );
			}
			return ( true );
		}

		/// <summary>
		/// Same as ParseConnectorFile but the whole text is handed to the parser in one call.
		/// </summary>
		public bool LoadFromText( string text )
		{
			bool parsed = false;

			try
			{
				parser = new XmlParser( this, this );
				// Content capture is turned on here as in ParseConnectorFile.
				parser.SetContentCapture( true );
				parser.SetBuildDomFlag( true );
				parser.WriteName( text );
				parsed = true;
			}
			catch ( Exception )
			{
			}

			return ( parsed );
		}

		public void AppendItemText( string text )
		{
			// Text arriving outside an operation or formatter element is dropped.
			if ( currentItem != null )
				currentItem.Action = currentItem.Action + text;
		}

		public void OnTextStart( string c )
		{
		}

		public void OnElementEnd( string prefix, string name, string qualifiedName, bool isEmpty )
		{
			// The root node's conditions are copied into parallel name and value stacks so each
			// attribute can be looked up by name.
			PathNode2 root = parser.rootNode;
			ObjectStack2 names = new ObjectStack2( );
			ObjectStack2 values = new ObjectStack2( );

			for ( int i = 0; i < root.conditions.GetCount( ); i++ )
			{
				SettingEntry entry = (SettingEntry)root.conditions.GetAt( i );
				names.Add( entry.GetKey( ) );
				values.Add( entry.GetValue( ) );
			}

			if ( string.Equals( name, "connector" ) == true )
			{
				ItemAttributes2 attributes = new ItemAttributes2( );
				int v = -1;
				// Both jar and library set Owner; library is read second, so it wins when both are
				// present.
				if ( ( v = names.IndexOf( "jar" ) ) != -1 )
					attributes.Owner = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "library" ) ) != -1 )
					attributes.Owner = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "product" ) ) != -1 )
					attributes.Extra = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "configuration" ) ) != -1 )
					attributes.Banner = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "company" ) ) != -1 )
					attributes.Name = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "copyright" ) ) != -1 )
					attributes.Footer = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "description" ) ) != -1 )
					attributes.Separator = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "title" ) ) != -1 )
					attributes.Width = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "version" ) ) != -1 )
					attributes.Header = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "keywords" ) ) != -1 )
					attributes.Title = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "url" ) ) != -1 )
					attributes.Group = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "platforms" ) ) != -1 )
					attributes.Json = (string)values.GetAt( v );

				if ( attributes.Owner != "" )
					Assemblies.Add( attributes.Owner, attributes );
			}

			// Any name ending in "formatter" is filed here, though OnElementStart creates an item
			// only for exactly "operation" or "formatter".
			if ( string.Equals( name, "operation" ) == true || name.EndsWith( "formatter" ) == true )
			{
				int v = -1;

				if ( ( v = names.IndexOf( "name" ) ) != -1 )
					this.currentItem.Payload = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "shortname" ) ) != -1 )
					this.currentItem.Operation = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "modname" ) ) != -1 )
					this.currentItem.Namespace = (string)values.GetAt( v );
				if ( ( v = names.IndexOf( "type" ) ) != -1 )
					this.currentItem.Header = (string)values.GetAt( v );

				// An "info" child element replaces any usage text gathered through AppendItemText
				// or OnEvdeFen.
				PathNode2 info = root.FindChild( "info" );
				if ( info != null )
					this.currentItem.Action = info.owner.GetNodeSubstring( info.depth, info.index );

				// The indexer replaces an existing entry with the same name.
				if ( name.Equals( "operation" ) == true )
					Operations[this.currentItem.Payload] = this.currentItem;
				else
					Formatters[this.currentItem.Payload] = this.currentItem;

				// Cleared so later text is not appended to an item already filed.
				this.currentItem = null;
			}
		}

		/// <summary>
		/// These callbacks are received but change nothing.
		/// </summary>
		public void OnProcessingInstruction( string c ) { }
		public void OnWarning( int c, string d ) { }
		public void OnAttributes( string c, string[] d ) { }
		public void OnNamespaceStart( string c ) { }
		public void OnNamespaceEnd( string c ) { }
		public void OnEntityReference( string c ) { }

		public void OnEvdeFen( string section, string text )
		{
			// Only the section named "EVDEFEN" is appended to the current item's Action.
			if ( string.Equals( section, "EVDEFEN" ) == true )
				currentItem.Action = currentItem.Action + text;
		}

		public void OnElementStart( string prefix, string name, string qualifiedName, bool isEmpty )
		{
			// Starts a new item for each operation or formatter element, discarding any unfiled
			// one.
			if ( string.Equals( name, "operation" ) == true || string.Equals( name, "formatter" ) == true )
				currentItem = new CallInfo( );
		}

		public void OnCommentEnd( string c, string d )
		{
		}
	}
}
