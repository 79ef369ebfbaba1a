/*
 * Holds a read-only description of one stored-procedure parameter: its position, owning procedure,
 * direction code, data type, size, precision, scale, nullability and a map of extra named details.
 * The constructor copies the extra details with uppercased keys, and lookups uppercase the
 * requested name so they ignore case. The simple getters return their field, GetExtraInfo()
 * returns a fresh copy of the map, and Clone builds a new instance through the constructor.
 */
using System;

using EvdeFen.Sql;
using SqlFunctions;

namespace EvdeFen.Sql {
	public sealed class SpParameterInfo {

		/// <summary>
		/// Direction codes for _paramType. The constructor stores whatever int it receives without
		/// checking it against these values, so GetParamType can return a code outside 0-5.
		/// </summary>
		public const int PROC_PARAM_TYPE_UNKNOWN = 0;
		public const int PROC_PARAM_TYPE_IN 		 = 1;
		public const int PROC_PARAM_TYPE_INOUT 	 = 2;
		public const int PROC_PARAM_TYPE_RESULT  = 3;
		public const int PROC_PARAM_TYPE_OUT 		 = 4;
		public const int PROC_PARAM_TYPE_RETURN  = 5;
		
		public readonly int _ordinal;
		public readonly String _id;
		public readonly String _catalogName;
		public readonly String _schemaName;
		public readonly String _procedureName;
		public readonly String _parameterName;
		public readonly int _paramType;
		public readonly int _dataType;
		public readonly int _columnSize;
		public readonly int _precision;
		public readonly int _scale;
		public readonly Boolean _isNullable;
		public readonly String _dataTypeName;
		public readonly String _description;

		public readonly ExtraInfoMap _extraInfo;

		public SpParameterInfo(int ordinal,
													 String id,
													 String catalogName,
													 String schemaName,
													 String procedureName,
													 String parameterName,
													 int paramType,
													 int dataType,
													 int columnSize,
													 int precision,
													 int scale,
													 Boolean isNullable,
													 String dataTypeName,
													 String description,
													 ExtraInfoMap extraInfo) {
			this._ordinal = ordinal;
			this._id = id;
			this._catalogName = catalogName;
			this._schemaName = schemaName;
			this._procedureName = procedureName;
			this._parameterName = parameterName;
			this._paramType = paramType;
			this._dataType = dataType;
			this._columnSize = columnSize ;
			this._precision = precision ;
			this._scale = scale;
			this._isNullable = isNullable;
			this._dataTypeName = dataTypeName;
			this._description  = description;

			// Each key is uppercased as it is copied, so "Mode" and "MODE" from the caller become
			// one entry, and the new map is not shared with the caller.
			this._extraInfo  = new ExtraInfoMap();
			if (extraInfo != null) {
				ListEnumerator keys = extraInfo.GetKeyEnumerator();
				while (keys.HasMore()) {
					String name = (String)keys.NextItem();
					this._extraInfo.Put(name.ToUpper(), extraInfo.Get(name));
				}
			}
		}
		
		public int GetOrdinal() {
			return this._ordinal;
		}

		public String GetId() {
			return this._id;
		}
		
		public String GetCatalogName() {
			return this._catalogName;
		}

		public String GetSchemaName() {
			return this._schemaName;
		}

		public String GetProcedureName() {
			return this._procedureName;
		}
		
		public String GetParameterName() {
			return this._parameterName;
		}

		public int GetParamType() {
			return this._paramType;
		}
 
		public int GetDataType() {
			return this._dataType;
		}
 
		public int GetColumnSize() {
			return this._columnSize;
		}
		
		public int GetPrecision() {
			return this._precision;
		}
		
		public int GetScale() {
			return this._scale;
		}
 
		public bool GetIsNullable() {
			return this._isNullable;
		}
		
		public String GetDataTypeName() {
			return this._dataTypeName;
		}
 
		public String GetDescription() {
			return this._description;
		}
 
		/// <summary>
		/// Builds a new map on each call; changing it does not alter this parameter's entries. Keys
		/// are already uppercase, so the ToUpper here leaves them as they are.
		/// </summary>
		public ExtraInfoMap GetExtraInfo() {
			ExtraInfoMap temp = new ExtraInfoMap();
			ListEnumerator keys = _extraInfo.GetKeyEnumerator();
			while (keys.HasMore()) {
				String name = (String)keys.NextItem();
				temp.Put(name.ToUpper(), _extraInfo.Get(name));
			}
			return temp;		
		}

		/// <summary>
		/// Uppercasing the name lets "mode" find the stored "MODE"; a null name or an absent key
		/// gives null.
		/// </summary>
		public String GetExtraInfo(String infoName)  {
			if (_extraInfo != null && infoName != null) {
				infoName = infoName.ToUpper();
				// Try exact match
				if (_extraInfo.ContainsKey(infoName)) {
					return (String)_extraInfo.Get(infoName);
				}
			}
			return null;
		}

		/// <summary>
		/// Names come back in their stored uppercase form; with no entries the result is an empty
		/// array.
		/// </summary>
		public String[] ListExtraInfoNames() {
			ExpressionList<String> names = new ExpressionList<String>();
			if ((_extraInfo != null)) {
				ListEnumerator keys = _extraInfo.GetKeyEnumerator();
				while (keys.HasMore()) {
					names.Add((String)keys.NextItem());
				}
			}
			return names.ToTypedArray(typeof(System.String));
		}
 
		/// <summary>
		/// Passing _extraInfo through the constructor gives the clone its own copied map rather
		/// than a shared one.
		/// </summary>
		public SpParameterInfo Clone() {
			return new SpParameterInfo(this._ordinal,
																 this._id,
																 this._catalogName,
																 this._schemaName,
																 this._procedureName,
																 this._parameterName,
																 this._paramType,
																 this._dataType,
																 this._columnSize,
																 this._precision,
																 this._scale,
																 this._isNullable,
																 this._dataTypeName,
																 this._description,
																 this._extraInfo);
		}
	}
}
