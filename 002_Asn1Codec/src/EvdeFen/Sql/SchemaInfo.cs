/*
 * Holds a catalog name, a schema name and a table of extra named values. The constructor copies
 * the table passed in, so that table is not kept. GetExtraInfo with no argument returns a fresh
 * copy. Clone rebuilds the object through the constructor, which does the copying.
 */
using System;
using System.Collections;
using Asn1Codec;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Object that stores user schema values.
	/// </summary>
	public sealed partial class SchemaInfo
	{
		public readonly string _catalogName;
		public readonly string _schemaName;
		public readonly ObjectHashtable _extraInfo;

		public SchemaInfo(
			string catalogName,
			string schemaName,
			ObjectHashtable extraInfo)
		{
			_catalogName = catalogName;
			_schemaName = schemaName;
			_extraInfo = new ObjectHashtable();

			// A null table leaves the copy empty. Values are copied by reference, so mutable
			// values stay shared.
			if (extraInfo != null)
			{
				foreach (string infoName in extraInfo.Keys)
				{
					_extraInfo[infoName] = extraInfo[infoName];
				}
			}

		}

		public String GetCatalogName()
		{
			return _catalogName;
		}

		public String GetSchemaName()
		{
			return _schemaName;
		}

		public ObjectHashtable GetExtraInfo()
		{
			ObjectHashtable extraInfo = new ObjectHashtable();
			ObjectHashtable exInfo = _extraInfo;
			foreach (string infoName in exInfo.Keys)
			{
				extraInfo[infoName] = _extraInfo[infoName];
			}
			return extraInfo;
		}

		/// <summary>
		/// Returns null for a null name or a missing key. A stored value that is not a string makes
		/// the cast throw.
		/// </summary>
		public String GetExtraInfo(string infoName)
		{
			if (_extraInfo != null && infoName != null && _extraInfo.ContainsKey(infoName))
			{
				return (string) _extraInfo[infoName];
			}
			return null;
		}

		public String[] ListExtraInfoNames()
		{
			ArrayList names = new ArrayList();
			if (_extraInfo != null)
			{
				foreach (string name in _extraInfo.Keys)
				{
					names.Add(name);
				}
			}
			return (string[]) names.ToArray(typeof(string));
		}

		public SchemaInfo Clone()
		{
			return new SchemaInfo(
				_catalogName,
				_schemaName,
				_extraInfo);
		}
	}
}
