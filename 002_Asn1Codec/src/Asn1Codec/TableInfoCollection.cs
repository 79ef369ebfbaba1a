/*
 * Keeps TableInfo objects in a LookupCollection keyed by bare table name, with by-index and by-key
 * accessors that forward to the matching TableInfo getter. Compare orders tables by catalog, then
 * schema, then table name, and FindTableIndex uses it for a three-part search. MatchItem filters
 * out hidden tables for the system type, and a bad index or key raises MIRORELException through
 * the two Throw overrides.
 */
using System;
using System.IO;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
    public partial class TableInfoCollection : LookupCollection<TableInfo>
    {
        /// <summary>
        /// The nType value for which MatchItem leaves hidden tables out.
        /// </summary>
        public const int SystemTableId = 1001;
        public TableInfoCollection(TableInfo[] item) : base(item)
        {
        }
        public TableInfoCollection() : base(new TableInfo[0])
        {
        }

        public TableInfo GetTableByIndex(int i)
        {
            return GetAt(i);
        }
        /// <summary>
        /// Hides the base ContainsKey and returns the TableInfo under the key rather than a bool.
        /// </summary>
        public new TableInfo ContainsKey(string i)
        {
            return GetByKey(i);
        }

        public string GetCatalogNameByIndex(int i)
        {
            return GetAt(i).GetCatalogName();
        }
        /// <summary>
        /// Only reads: it returns the catalog name of the table under key i and takes nothing out
        /// of the collection.
        /// </summary>
        public string Remove(string i)
        {
            return GetByKey(i).GetCatalogName();
        }

        public string GetSchemaNameByIndex(int i)
        {
            return GetAt(i).GetSchemaName();
        }
        public string GetSchemaNameByName(string i)
        {
            return GetByKey(i).GetSchemaName();
        }

        public string GetTableNameByIndex(int i)
        {
            return GetAt(i).GetTableName();
        }
        public string GetTableNameByName(string i)
        {
            return GetByKey(i).GetTableName();
        }

        public string GetTableTypeByIndex(int i)
        {
            return GetAt(i).GetTableType();
        }
        public string GetTableTypeByName(string i)
        {
            return GetByKey(i).GetTableType();
        }

        public string GetPropertiesByIndex(int i)
        {
            return GetAt(i).GetProperties();
        }
        public string GetPropertiesByName(string i)
        {
            return GetByKey(i).GetProperties();
        }

        public bool IsHiddenByIndex(int i)
        {
            return GetAt(i).GetIsHidden();
        }
        public bool IsHiddenByName(string i)
        {
            return GetByKey(i).GetIsHidden();
        }

        public TableInfo[] ToArray()
        {
            return Items.ToArray();
        }

        public int FindTableIndex(string catalog, string schema, string tablename)
        {
            int count = Count();
            // The probe carries only the catalog, schema and table name, which are the three
            // fields Compare reads.
            object newObj = new TableInfo(catalog, schema, tablename, null, null, null, false, null);
            for (int i = 0; i < count; i++)
            {
                // An exception while fetching or comparing one entry skips that entry. The first
                // index that compares equal is returned, or -1 if none does, which includes an
                // empty collection.
                try
                {
                    object obj = GetTableByIndex(i);
                    if (Compare(newObj as TableInfo, (TableInfo)obj) == 0)
                        return i;
                }
                catch (Exception)
                {
                }
            }

            return -1;
        }

        public override string GetKeyName(int nListIndex, string key)
        {
            return GetAt(nListIndex).GetExtraInfo(key);
        }
        public override string GetKeyName(string key, string extarInfo)
        {
            return GetByKey(key).GetExtraInfo(extarInfo);
        }

        public override string[] GetKeys(int nListIndex, string sKey)
        {
            return GetAt(nListIndex).ListExtraInfoNames();
        }
        /// <summary>
        /// Returns the extra-info names of the table under the key, the same list that GetKeys
        /// gives by position.
        /// </summary>
        public override string[] GetValuesFor(string key)
        {
            return GetByKey(key).ListExtraInfoNames();
        }

        public override int Compare(TableInfo obj1, TableInfo obj2)
        {
                // Nulls compare as equal. Otherwise the first non-zero CompareKeys result wins:
                // two tables in one catalog with schemas a and b are ordered by the schema result
                // alone, and their names are never compared.
                if (obj1 != null && obj2 != null)
                {
                    int n = CompareKeys(obj1.GetCatalogName(), obj2.GetCatalogName());
                    if (n != 0)
                    {
                        return n;
                    }
                    else
                    {
                        n = CompareKeys(obj1.GetSchemaName(), obj2.GetSchemaName());
                        if (n != 0)
                        {
                            return n;
                        }
                        return CompareKeys(obj1.GetTableName(), obj2.GetTableName());
                    }
                }
                return 0;
        }
        protected internal override string GetKey(TableInfo a)
        {
            // Catalog and schema play no part in the key, so key lookups see only the table name;
            // FindTableIndex is the search that matches all three.
            return a.GetTableName();
        }
        protected internal override string GetFieldValue(TableInfo a, string  sKey)
        {
            if (StringUtil.ru("CatalogName", sKey))
            {
                return a.GetCatalogName();
            }
            else if (StringUtil.ru("SchemaName", sKey))
            {
                return a.GetSchemaName();
            }
            else if (StringUtil.ru("TableName", sKey))
            {
                return a.GetTableName();
            }
            // Any other sKey also yields the table name.
            return a.GetTableName();
        }
        protected internal override bool MatchItem(TableInfo a, int nType, string sKey, string sName)
        {
            // Only nType and the hidden flag decide the result: with SystemTableId a hidden table
            // fails the match, and any other type accepts every table.
            bool iswantedtable;
            if (nType == SystemTableId)
                 iswantedtable=!a.GetIsHidden();
                else iswantedtable=true;
            return iswantedtable;
        }

        protected internal override void ThrowIndexOutOfRange(int nIndex)
        {
            // Index and key failures raise MIRORELException with category "SqlException".
            throw new MIRORELException("SqlException", ErrorFactory2.a("Invalid table index [{0}].", new object[] { nIndex }));
        }
        protected internal override void ThrowKeyNotFound(string key)
        {
            throw new MIRORELException("SqlException", ErrorFactory2.a("Invalid table name '{0}'", new object[] { key }));
        }

        internal sealed class FileInfoHolder
        {
            internal FileInfo File2;

            internal FileInfoHolder()
            {
            }
        }
    }
}
