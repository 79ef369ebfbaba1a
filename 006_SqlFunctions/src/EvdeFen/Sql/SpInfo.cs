/*
 * Holds a read-only description of one stored procedure: catalog, schema, name, type, description
 * and a map of extra named details. The constructor copies the extra details into a private map
 * with every key uppercased, and each lookup uppercases the requested name, so lookups ignore
 * case. GetExtraInfo() hands out a fresh copy, and Clone runs the constructor again, so neither
 * shares the private map.
 */
using System;

using EvdeFen.Sql;
using SqlFunctions;

namespace EvdeFen.Sql {
	public sealed class SpInfo {

		public readonly String _catalogName;
		public readonly String _schemaName;
		public readonly String _procedureName;
		public readonly String _procedureType;
		public readonly String _description;

		public readonly ExtraInfoMap _extraInfo;

		public SpInfo(String catalogName, 
									String schemaName, 
									String procedureName, 
									String procedureType, 
									String description,
									ExtraInfoMap extraInfo)  {
			
			this._catalogName = catalogName;
			this._schemaName  = schemaName;
			this._procedureName = procedureName;
			this._procedureType = procedureType;
			this._description = description;

			// Copying into a new map keeps later changes to the caller's map out of this instance;
			// keys such as "Owner" and "OWNER" land on the same uppercase key.
			this._extraInfo = new ExtraInfoMap();
			if (extraInfo != null) {
				ListEnumerator keys = extraInfo.GetKeyEnumerator();
				while (keys.HasMore()) {
					String name = (String)keys.NextItem();
					this._extraInfo.Put(name.ToUpper(), extraInfo.Get(name));
				}
			}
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

		public String GetProcedureType() {
			return this._procedureType;
		}

		public String GetDescription() {
			return this._description;
		}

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
		/// Returns null for a null name or an absent key; for example "owner" is found under
		/// "OWNER". A stored value that is not a String makes the cast throw InvalidCastException.
		/// </summary>
		public String GetExtraInfo(String infoName)  {
			if (_extraInfo != null && infoName != null) {
				infoName = infoName.ToUpper();
				if (_extraInfo.ContainsKey(infoName)) {
					return (String)_extraInfo.Get(infoName);
				}
			}
			return null;
		}
		
		public String[] ListExtraInfoNames() {
			ExpressionList<String> names = new ExpressionList<String>();
			if (_extraInfo != null) {
				ListEnumerator keys = _extraInfo.GetKeyEnumerator();
				while (keys.HasMore()) {
					names.Add((String)keys.NextItem());
				}
			}
			return names.ToTypedArray(typeof(System.String));
		}

		public SpInfo Clone() {
			return new SpInfo(_catalogName, 
												_schemaName, 
												_procedureName, 
												_procedureType, 
												_description,
												_extraInfo);
		}
		
	}

}
