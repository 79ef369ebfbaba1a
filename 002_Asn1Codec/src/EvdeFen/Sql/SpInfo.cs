/*
 * Holds the values that describe a stored procedure: catalog, schema, name, type and description,
 * plus a table of extra named values. The constructor copies the given extra table into a new one,
 * and GetExtraInfo with no argument returns another new copy. Clone passes the internal table back
 * through the constructor, so each instance gets its own table object.
 */
using System;
using System.Collections;
using Asn1Codec;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Object that stores stored procedures value.
	/// </summary>
	public sealed class SpInfo
	{
		public readonly string _catalogName;
		public readonly string _schemaName;
		public readonly string _procedureName;
		public readonly string _procedureType;
		public readonly string _description;
		public readonly ObjectHashtable _extraInfo;

		public SpInfo(
			string catalogName,
			string schemaName,
			string procedureName,
			string procedureType,
			string description,
			ObjectHashtable extraInfo)
		{
			_catalogName = catalogName;
			_schemaName = schemaName;
			_procedureName = procedureName;
			_procedureType = procedureType;
			_description = description;
			_extraInfo = new ObjectHashtable();

			if (extraInfo != null)
			{
				// Each key is cast to string, so a non-string key throws InvalidCastException.
				// Values are copied by reference.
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

		public string GetProcedureName()
		{
			return _procedureName;
		}

		public string GetProcedureType()
		{
			return _procedureType;
		}

		public string GetDescription()
		{
			return _description;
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
		/// A null name or an absent key gives null rather than throwing.
		/// </summary>
		public string GetExtraInfo(string infoName)
		{
			if (_extraInfo != null && infoName != null && _extraInfo.ContainsKey(infoName))
			{
				return (string) _extraInfo[infoName];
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
			// An empty table yields an empty array, not null.
			return (string[]) names.ToArray(typeof(string));
		}

		public SpInfo Clone()
		{
			return new SpInfo(
				_catalogName,
				_schemaName,
				_procedureName,
				_procedureType,
				_description,
				_extraInfo);
		}
	}
}
