/*
 * Holds table-level values (names, type, properties, remark, hidden flag) and a table of extra
 * named values. That table is copied on construction and again on each whole-table read. A lookup
 * of a single extra value falls back to a key carrying the "OTHER:" prefix. Equality looks only at
 * the catalog, schema and table names.
 */
using System;
using System.Collections;
using Asn1Codec;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Object that stores table level information.
	/// </summary>
	public sealed class TableInfo
	{
		public readonly string _catalogName;
		public readonly string _schemaName;
		public readonly string _tableName;
		public readonly string _tableType;
		public readonly string _properties;
		public readonly string _remark;
		public readonly bool _isHidden;
		public readonly ObjectHashtable _extraInfo;
		/// <summary>
		/// Prefix that GetExtraInfo(string) tries when a plain key is missing.
		/// </summary>
		public readonly string PREFIX_OTHER = "OTHER:";

		public TableInfo(
			string catalogName,
			string schemaName,
			string tableName,
			string tableType,
			string properties,
			string remark,
			bool isHidden,
			ObjectHashtable extraInfo)
		{
			_catalogName = catalogName;
			_schemaName = schemaName;
			_tableName = tableName;
			_tableType = tableType;
			_properties = properties;
			_remark = remark;
			_isHidden = isHidden;
			_extraInfo = new ObjectHashtable();

			// A null table leaves the copy empty.
			if (extraInfo != null)
			{
				foreach (string infoName in extraInfo.Keys)
				{
					_extraInfo[infoName] = extraInfo[infoName];
				}
			}

		}

		public string GetCatalogName()
		{
			return _catalogName;
		}

		public string GetSchemaName()
		{
			return _schemaName;
		}

		public string GetTableName()
		{
			return _tableName;
		}

		public string GetTableType()
		{
			return _tableType;
		}

		public string GetProperties()
		{
			return _properties;
		}

		public string GetRemark()
		{
			return _remark;
		}

		public bool GetIsHidden()
		{
			return _isHidden;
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

		public string GetExtraInfo(string infoName)
		{
			if (_extraInfo != null && infoName != null)
			{
				if (_extraInfo.ContainsKey(infoName))
				{
					return (string) _extraInfo[infoName];
				}
				else if (!infoName.StartsWith(PREFIX_OTHER))
				{
					// Retries with the prefix. The retried name starts with the prefix, so
					// recursion stops after one level. Example: if "Owner" is missing, the lookup
					// checks "OTHER:Owner", and if that is also missing the call returns null.
					return GetExtraInfo(this.PREFIX_OTHER + infoName);
				}
			}
			return null;
		}
		
		public string[] ListExtraInfoNames()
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

		public TableInfo Clone()
		{
			return new TableInfo(
				_catalogName,
				_schemaName,
				_tableName,
				_tableType,
				_properties,
				_remark,
				_isHidden,
				_extraInfo);
		}

		/// <summary>
		/// Two tables are equal when the catalog, schema and table names all match. Type,
		/// properties, remark, hidden flag and extra values are ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is TableInfo) {
				TableInfo other = (TableInfo)obj;
				return 
					areEqual(this.GetCatalogName(), other.GetCatalogName()) &&
					areEqual(this.GetSchemaName(), other.GetSchemaName()) && 
					areEqual(this.GetTableName(), other.GetTableName());
			}
			return false;
		}

		private bool areEqual(string a, string b) {
			// Null matches only null. Otherwise both strings go to
			// ByteConverter.EqualsOrdinalIgnoreCase.
			return (a == null) ? b == null : ByteConverter.EqualsOrdinalIgnoreCase(a, b);
		}
	}
}
