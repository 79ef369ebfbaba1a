using System;
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// The indexes of a connection's tables (ApiServerConnectionBase.FindIndexes), ordered by index
    /// name. 006's twin is SqlFunctions.IndexInfoList.
    /// </summary>
    public class IndexInfoCollection : LookupCollection<IndexInfo>
    {
        public IndexInfoCollection() : base(new IndexInfo[0])
        {
        }
        public IndexInfoCollection(IndexInfo[] items) : base(items)
        {
        }

        public IndexInfo IndexAt(int i)
        {
            return GetAt(i);
        }

        public override int Compare(IndexInfo a, IndexInfo b)
        {
            if (a != null && b != null)
                return a.GetIndexName().CompareTo(b.GetIndexName());
            return 0;
        }
        /// <summary>
        /// Indexes have no key; lookup by name finds none.
        /// </summary>
        protected internal override string GetKey(IndexInfo a)
        {
            return null;
        }
        protected internal override string GetFieldValue(IndexInfo a, string key)
        {
            if (StringUtil.ru("CatalogName", key))
                return a.GetCatalogName();
            if (StringUtil.ru("SchemaName", key))
                return a.GetSchemaName();
            if (StringUtil.ru("TableName", key))
                return a.GetTableName();
            if (StringUtil.ru("ColumnName", key))
                return a.GetColumnName();
            return a.GetTableName();
        }
    }
}
