/*
 * Holds a read-only description of one table: catalog, schema, name, type, properties, remark,
 * hidden flag and extra named details whose keys are uppercased on copy. Lookups of extra details
 * first try the uppercased name and then the same name behind the "OTHER:" prefix. Two instances
 * are equal when catalog, schema and table name match ignoring case; the other fields do not
 * count.
 */
using System;

using EvdeFen.Sql;
using SqlFunctions;

namespace EvdeFen.Sql {
	public sealed class TableInfo {

		public readonly String _catalogName;
		public readonly String _schemaName;
		public readonly String _tableName;
		
		public readonly String _tableType;
		public readonly String _properties;
		public readonly String _remark;
		public readonly Boolean _isHidden;

		public readonly ExtraInfoMap _extraInfo;
		
		/// <summary>
		/// Uppercase so that the prefixed name built in GetExtraInfo(String) can match the
		/// uppercased stored keys.
		/// </summary>
		public readonly String PREFIX_OTHER = "OTHER:";

		public TableInfo(String catalogName, 
										 String schemaName,
										 String tableName, 
										 String tableType, 
										 String properties, 
										 String remark, 
										 Boolean isHidden, 
										 ExtraInfoMap extraInfo)  {
			
			this._catalogName = catalogName;
			this._schemaName  = schemaName;
			this._tableName   = tableName;
			this._tableType   = tableType;
			this._properties  = properties;
			this._remark      = remark;
			this._isHidden    = isHidden;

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

		public String GetTableName() {
			return this._tableName;
		}
 
		public String GetTableType() {
			return this._tableType;
		}

		public String GetProperties() {
			return this._properties;
		}

		public String GetRemark() {
			return this._remark;
		}
		
		public Boolean GetIsHidden() {
			return this._isHidden;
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

		public String GetExtraInfo(String infoName)  {
			if (_extraInfo != null && infoName != null) {
				infoName = infoName.ToUpper();
				// Try exact match
				if (_extraInfo.ContainsKey(infoName)) {
					return (String)_extraInfo.Get(infoName);

				// Try with "OTHER:" prefix
				} else if (!(infoName.StartsWith(PREFIX_OTHER, StringComparison.CurrentCultureIgnoreCase))) {
					// Example: "remarks" becomes "REMARKS"; if that key is absent the method
					// retries "OTHER:REMARKS", and because that name already starts with the
					// prefix the retry stops there and returns null if it is also absent.
					return GetExtraInfo(PREFIX_OTHER + infoName);
				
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

		/// <summary>
		/// The clone gets its own copy of the extra-detail map through the constructor.
		/// </summary>
		public TableInfo Clone() {
			return new TableInfo(_catalogName, 
													 _schemaName,
													 _tableName,
													 _tableType, 
													 _properties, 
													 _remark, 
													 _isHidden,
													 _extraInfo);
		}

		/// <summary>
		/// Type, properties, remark, hidden flag and extra details are ignored, so schema "dbo"
		/// with table "Orders" equals schema "DBO" with table "ORDERS" in the same catalog.
		/// </summary>
		public override bool Equals(System.Object obj) {
			
			// If parameter is null return false.
			if (obj == null) {
				return false;
			}

			// If parameter cannot be cast to TableInfo return false.
			TableInfo t = obj as TableInfo;
			if ((System.Object)t == null) {
				return false;
			}

			return EqualIgnoreCase(GetCatalogName(), t.GetCatalogName()) && 
						 EqualIgnoreCase(GetSchemaName(), t.GetSchemaName()) && 
						 EqualIgnoreCase(GetTableName(), t.GetTableName());
		}
		
		/// <summary>
		/// A null first string matches only a null second string; otherwise the comparison goes to
		/// StringUtil.EqualsIgnoreCase.
		/// </summary>
		private bool EqualIgnoreCase(String str1, String str2) {
			if (str1 == null) {
				return str2 == null;
			}
			return StringUtil.EqualsIgnoreCase(str1, str2);
		}
		
	}

}
