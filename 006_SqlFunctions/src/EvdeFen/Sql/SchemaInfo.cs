/*
 * Describes a schema by its catalog and schema name plus extra named values. The constructor
 * copies the given extra values into a map of its own with upper-cased keys. GetExtraInfo returns
 * a fresh copy of that map, or, given a name, upper-cases it and returns the matching value. Clone
 * builds a new instance through the same constructor.
 */
using System;
using SqlFunctions;

namespace EvdeFen.Sql
{

    public sealed class SchemaInfo
    {
        public readonly string _catalogName;
        public readonly string _schemaName;
        public readonly ExtraInfoMap _extraInfo;

        public SchemaInfo(string catalogName, string schemaName, ExtraInfoMap extraInfo)
        {
            _catalogName = catalogName;
            _schemaName = schemaName;
            // A null extraInfo leaves the map empty, and every key is stored upper-cased.
            _extraInfo = new ExtraInfoMap();
            if (extraInfo != null)
            {
				ListEnumerator name=extraInfo.GetKeyList(); 
                while (name.HasMore())
                {
                    string key=(string) name.NextItem();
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
        /// Returns null for a null or unknown name; any other name is upper-cased before the
        /// lookup.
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
                    list.Add((string)name.NextItem());
                }
            }
            return (string[])list.ToTypedArray(typeof(string));
        }

        /// <summary>
        /// The constructor copies _extraInfo again, so the clone gets its own map.
        /// </summary>
        public SchemaInfo Clone()
        {
            SchemaInfo s = new SchemaInfo(
                _catalogName,
                _schemaName,
                _extraInfo);
            return s;

        }
    }
}
