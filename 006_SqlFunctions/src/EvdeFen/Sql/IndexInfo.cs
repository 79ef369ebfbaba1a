/*
 * Describes one column entry of a database index: catalog, schema, table and index names, the
 * column, uniqueness and primary flags, a type code, a sort order, an ordinal and extra named
 * values. The constructor copies the given extra values into a map of its own with upper-cased
 * keys. The extra-info accessors upper-case names, so lookups ignore case. Fields are public and
 * readonly, with getters beside them, and Clone rebuilds through the constructor.
 */
using System;
using SqlFunctions;

namespace EvdeFen.Sql
{

    public sealed class IndexInfo
    {
        public readonly string _catalogName;
        public readonly string _schemaName;
        public readonly string _tableName;
        public readonly string _indexName;
        public readonly string _columnName;
        public readonly string _sortOrder;
        public readonly bool _isUnique;
        public readonly bool _isPrimary;
        /// <summary>
        /// Stored as passed in, without being compared against the INDEX_TYPE codes below.
        /// </summary>
        public readonly int _Type;
        public readonly int _ordinal;
        public readonly ExtraInfoMap _extraInfo;

        public const int INDEX_TYPE_STATISTIC = 0;
        public const int INDEX_TYPE_CLUSTERED = 1;
        public const int INDEX_TYPE_HASHED = 2;
        public const int INDEX_TYPE_OTHER = 3;

        public IndexInfo(String catalogName, String schemaName, String tableName, String indexName, String columnName, bool isUnique, bool isPrimary, int type, String sortOrder, int ordinal, ExtraInfoMap extraInfo)
        {
            _catalogName = catalogName;
            _schemaName = schemaName;
            _tableName = tableName;
            _indexName = indexName;
            _columnName = columnName;
            _isUnique = isUnique;
            _isPrimary = isPrimary;
            _Type = type;
            _sortOrder = sortOrder;
            _ordinal = ordinal;
            // A null extraInfo leaves the map empty; otherwise each key is upper-cased, so "Fill"
            // is stored as "FILL" for later lookups.
            _extraInfo = new ExtraInfoMap();
            if (extraInfo != null)
            {
				ListEnumerator name=extraInfo.GetKeyList(); 
                while (name.HasMore())
                {
                    string key = (string) name.NextItem();
                    _extraInfo.Add(key.ToUpper(), extraInfo.Get(key));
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

        public string GetIndexName()
        {
            return _indexName;
        }

        public string GetColumnName()
        {
            return _columnName;
        }

        /// <summary>
        /// This int-returning method hides object.GetType(). On an IndexInfo-typed reference it
        /// returns _Type, while through an object reference the inherited method returning
        /// System.Type runs.
        /// </summary>
        public int GetType()
        {
            return _Type;
        }

        public string GetSortOrder()
        {
            return _sortOrder;
        }

        public bool GetIsUnique()
        {
            return _isUnique;
        }

        public bool GetIsprimary()
        {
            return _isPrimary;
        }

        public int GetOrdinal()
        {
            return _ordinal;
        }

        /// <summary>
        /// Returns a new map copied from the stored one, so changes to the result do not reach this
        /// index entry.
        /// </summary>
        public ExtraInfoMap GetExtraInfo()
        {
            ExtraInfoMap result = new ExtraInfoMap();

			ListEnumerator name=_extraInfo.GetKeyList();
            while (name.HasMore())
            {
                string key=((string)name.NextItem());
				result.Add(key.ToUpper(), _extraInfo.Get(key));
			}

            return result;
        }

        /// <summary>
        /// A null or unknown name gives null; the name is upper-cased before the lookup.
        /// </summary>
        public string GetExtraInfo(string infoName)
        {
            string result = null;
            if (_extraInfo != null && infoName != null) 
            {
                infoName = infoName.ToUpper();
                if (_extraInfo.ContainsKey(infoName)) 
                {
                    result = (string) _extraInfo.Get(infoName);
                }
            }
            return result;
        }

        public string[] ListExtraInfoNames()
        {
            ExpressionList<string> list = new ExpressionList<string>();
            if (_extraInfo != null)
            {
				ListEnumerator name=_extraInfo.GetKeyList();
                while (name.HasMore())
                {
                    list.Add( (string) name.NextItem());
                }
            }
            return (string[])list.ToTypedArray(typeof(string));
        }


        /// <summary>
        /// The constructor copies _extraInfo into a new map, so the clone and this instance do not
        /// share their map.
        /// </summary>
        public IndexInfo Clone()
        {
            IndexInfo i = new IndexInfo(_catalogName,
                _schemaName,
                _tableName,
                _indexName,
                _columnName, 
                _isUnique,
                _isPrimary,
                _Type,
                _sortOrder,
                _ordinal,
                _extraInfo);
            return i;
        }
    }
}
