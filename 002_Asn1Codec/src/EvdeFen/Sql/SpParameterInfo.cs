/*
 * Holds the description of one stored procedure parameter: its position, names, direction code,
 * data type and size figures, nullability, and a table of extra named values. Every value is set
 * once in the constructor. The extra table is copied into a new one there, and GetExtraInfo with
 * no argument copies it again. Clone passes every field, including the internal table, back
 * through the constructor, so the clone gets its own table holding the same values.
 */
using System;
using System.Collections;
using Asn1Codec;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Object that stores stored procedure parameter values.
	/// </summary>
	public sealed partial class SpParameterInfo
	{
		/// <summary>
		/// Codes for the parameter's direction, kept in _paramType. The constructor accepts any int
		/// and does not check it against these.
		/// </summary>
		public const int PROC_PARAM_TYPE_UNKNOWN	= 0;
		public const int PROC_PARAM_TYPE_IN			= 1;
		public const int PROC_PARAM_TYPE_INOUT		= 2;
		public const int PROC_PARAM_TYPE_RESULT     = 3;
		public const int PROC_PARAM_TYPE_OUT		= 4;
		public const int PROC_PARAM_TYPE_RETURN		= 5;

		/// <summary>
		/// These fields are readonly, so callers can read them directly but cannot reassign them
		/// after construction.
		/// </summary>
		public readonly int _ordinal;
		public readonly string _id;
		public readonly string _catalogName;
		public readonly string _schemaName;
		public readonly string _procedureName;
		public readonly string _parameterName;
		public readonly int _paramType;
		public readonly int _dataType;
		public readonly int _columnSize;
		public readonly int _precision;
		public readonly int _scale;
		public readonly bool _isNullable;
		public readonly string _dataTypeName;
		public readonly string _description;
		public readonly ObjectHashtable _extraInfo;

		public SpParameterInfo(
			int ordinal,
			string id,
			string catalogName,
			string schemaName,
			string procedureName,
			string parameterName,
			int paramType,
			int dataType,
			int columnSize,
			int precision,
			int scale,
			bool isNullable,
			string dataTypeName,
			string description,
			ObjectHashtable extraInfo)
		{
			_ordinal = ordinal;
			_id = id;
			_catalogName = catalogName;
			_schemaName = schemaName;
			_procedureName = procedureName;
			_parameterName = parameterName;
			_paramType = paramType;
			_dataType = dataType;
			_columnSize = columnSize;
			_precision = precision;
			_scale = scale;
			_isNullable = isNullable;
			_dataTypeName = dataTypeName;
			_description = description;
			_extraInfo = new ObjectHashtable();

			// With a null table the copy stays empty. A non-string key makes the foreach cast
			// throw.
			if (extraInfo != null)
			{
				foreach (string infoName in extraInfo.Keys)
				{
					_extraInfo[infoName] = extraInfo[infoName];
				}
			}

		}

		public int GetOrdinal()
		{
			return _ordinal;
		}

		public string GetId()
		{
			return _id;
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

		public string GetParameterName()
		{
			return _parameterName;
		}

		public int GetParamType()
		{
			return _paramType;
		}

		public int GetDataType()
		{
			return _dataType;
		}

		public int GetColumnSize()
		{
			return _columnSize;
		}

		public int GetPrecision()
		{
			return _precision;
		}

		public int GetScale()
		{
			return _scale;
		}

		public bool GetIsNullable()
		{
			return _isNullable;
		}

		public string GetDataTypeName()
		{
			return _dataTypeName;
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
		/// Returns null for a null name or a missing key. A value of another type makes the string
		/// cast throw InvalidCastException.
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
			// ToArray with typeof(string) yields a typed string array, which is empty when the
			// table has no keys.
			return (string[]) names.ToArray(typeof(string));
		}

		/// <summary>
		/// The constructor does the copying of the extra table, so the clone and this instance
		/// never share a table object.
		/// </summary>
		public SpParameterInfo Clone()
		{
			return new SpParameterInfo(
				_ordinal,
				_id,
				_catalogName,
				_schemaName,
				_procedureName,
				_parameterName,
				_paramType,
				_dataType,
				_columnSize,
				_precision,
				_scale,
				_isNullable,
				_dataTypeName,
				_description,
				_extraInfo);
		}
	}
}
